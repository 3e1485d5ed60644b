// Does Outlook's part for the add-in, and no more: it selects the given mail files in the active
// explorer, loads the add-in, clicks its "SpamCop" button, prints the clipboard and unloads it.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace SpamCopAddin.Example
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application application = Open(args);
			CommandBar standard = application.ActiveExplorer.CommandBars["Standard"];
			Array custom = new object[0];
			Connect connect = new Connect();
			connect.OnConnection(application, ext_ConnectMode.ext_cm_AfterStartup, null, ref custom);
			Trace.Listeners.Add(new ConsoleTraceListener());
			connect.ShowControls(standard.Controls, "Standard");

			((CommandBarButton)standard.Controls["SpamCop"]).Execute();
			Console.WriteLine("Clipboard:\n" + Clipboard.GetText());

			connect.OnDisconnection(ext_DisconnectMode.ext_dm_UserClosed, ref custom);
			Console.WriteLine("Standard bar: [{0}]", string.Join(", ", standard.Controls.Cast<CommandBarControl>().Select(c => c.Caption)));
		}

		// Outlook with the given mail files selected in its active explorer, and an empty "Standard" bar.
		public static Application Open(params string[] mailFiles) => new Application
		{
			ActiveExplorer = new Explorer(new CommandBars(new CommandBar("Standard")), new Selection(mailFiles.Select(ReadMail).ToArray()))
		};

		// Header lines, a blank line, then the body; a file that begins with a blank line has no
		// transport headers, and one whose name ends in .html is an HTML mail.
		private static object ReadMail(string path)
		{
			string text = File.ReadAllText(path).Replace("\r\n", "\n").Replace("\n", "\r\n");
			string headers = null, body = text;
			int end = text.IndexOf("\r\n\r\n");
			if (text.StartsWith("\r\n")) body = text.Substring(2);
			else if (end >= 0) { headers = text.Substring(0, end + 4); body = text.Substring(end + 4); }
			bool html = path.EndsWith(".html", StringComparison.OrdinalIgnoreCase);
			return new MailItem
			{
				MessageClass = "IPM.Note", MAPIOBJECT = new MapiMessage(headers),
				BodyFormat = html ? OlBodyFormat.olFormatHTML : OlBodyFormat.olFormatPlain,
				HTMLBody = html ? body : null, Body = html ? null : body
			};
		}
	}
}
