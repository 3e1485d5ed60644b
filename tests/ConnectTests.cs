/*
 * NUnit tests that run the add-in against the stubbed Outlook. Each test builds an Application
 * with Program.Open, loads a fresh Connect through OnConnection, and then checks the Standard bar,
 * the clipboard, the trace output or the per-window collections. Clicks run inside MessageBoxes,
 * which collects and closes any message box, so error texts can be asserted and no box stays open.
 * SetUp puts known text on the clipboard, so a click that must copy nothing can be checked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using NUnit.Framework;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Program = SpamCopAddin.Example.Program;

[assembly: Apartment(ApartmentState.STA)]

namespace SpamCopAddin.Tests
{
	public class ConnectTests
	{
		/// <summary>
		/// This ends in a blank line. ReadMail cuts just after the first \r\n\r\n, so a file
		/// written as Headers + body reads back with transport headers equal to Headers.
		/// </summary>
		private const string Headers = "Received: from mx.example.net\r\nSubject: Win\r\n\r\n";
		private Array _custom = new object[0];

		[SetUp]
		public void SetUp() => Clipboard.SetText("untouched");

		/// <summary>
		/// The file name is fixed inside the temp folder, so tests that reuse a name such as b.html
		/// overwrite the earlier file.
		/// </summary>
		private static string Mail(string name, string text)
		{
			string path = Path.Combine(Path.GetTempPath(), name);
			File.WriteAllText(path, text);
			return path;
		}

		private static CommandBarControls Standard(Application application) => application.ActiveExplorer.CommandBars["Standard"].Controls;

		private Connect Load(Application application, ext_ConnectMode mode)
		{
			Connect connect = new Connect();
			connect.OnConnection(application, mode, null, ref _custom);
			return connect;
		}

		// Runs the action, reading the text of each message box it shows and closing the box.
		private static List<string> MessageBoxes(System.Action action)
		{
			List<string> texts = new List<string>();
			// The WinForms timer ticks on this thread, so its handler runs only while a message
			// loop pumps, such as during a modal box. An action that shows no box finishes before
			// any tick and yields an empty list.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					// Boxes are found by type name and a private field, so this works only where
					// message boxes are managed forms named MessageBoxForm. ToList copies the list
					// first because Close changes OpenForms.
					foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
					{
						texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
						box.Close();
					}
				};
				timer.Start();
				action();
			}
			return texts;
		}

		private List<string> Click(Application application)
		{
			Load(application, ext_ConnectMode.ext_cm_AfterStartup);
			return MessageBoxes(((CommandBarButton)Standard(application)["SpamCop"]).Execute);
		}

		[Test]
		public void LoadingAddsOneSpamCopButton()
		{
			Application application = Program.Open();
			Load(application, ext_ConnectMode.ext_cm_AfterStartup);
			Assert.AreEqual(new[] { "SpamCop" }, Standard(application).Cast<CommandBarButton>().Select(c => c.Caption));

			application = Program.Open();
			Connect connect = Load(application, ext_ConnectMode.ext_cm_Startup);
			Assert.AreEqual(0, Standard(application).Count);
			connect.OnStartupComplete(ref _custom);
			Assert.AreEqual(1, Standard(application).Count);
		}

		[Test]
		public void UnloadingRemovesTheButtonUnlessTheHostShutsDown()
		{
			Application application = Program.Open();
			Connect connect = Load(application, ext_ConnectMode.ext_cm_AfterStartup);
			// HostShutdown leaves the button in place. The next Startup load adds none, yet
			// UserClosed is expected to remove the leftover. A third unload, with no button on the
			// bar, must show a single error box.
			connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref _custom);
			Assert.AreEqual(1, Standard(application).Count);

			connect = Load(application, ext_ConnectMode.ext_cm_Startup);
			connect.OnDisconnection(ext_DisconnectMode.ext_dm_UserClosed, ref _custom);
			Assert.AreEqual(0, Standard(application).Count);

			connect = Load(application, ext_ConnectMode.ext_cm_Startup);
			List<string> boxes = MessageBoxes(() => connect.OnDisconnection(ext_DisconnectMode.ext_dm_UserClosed, ref _custom));
			Assert.That(boxes.Single(), Does.StartWith("Unable to tear down UI: "));
		}

		[Test]
		public void ClickCopiesHeadersAndPlainOrHtmlBody()
		{
			Application application = Program.Open(Mail("spam.txt", Headers + "Cheap pills\n"));
			object mapi = application.ActiveExplorer.Selection.Cast<MailItem>().Single().MAPIOBJECT;
			Assert.IsEmpty(Click(application));
			// The body "Cheap pills\n" becomes "Cheap pills\r\n" through ReadMail's line-ending
			// change, so the clipboard must hold the headers followed by that body.
			Assert.AreEqual(Headers + "Cheap pills\r\n", Clipboard.GetText());
			// GetIUnknownForObject adds one reference and Release drops it, so a result of 0 means
			// the click kept no references to the MAPI object.
			Assert.AreEqual(0, Marshal.Release(Marshal.GetIUnknownForObject(mapi)), "COM references left");

			Assert.IsEmpty(Click(Program.Open(Mail("b.html", Headers + "<p>second</p>"))));
			Assert.AreEqual(Headers + "<p>second</p>", Clipboard.GetText());
		}

		[Test]
		public void ClickLeavesTheClipboardUnlessOneMailWithHeaders()
		{
			Assert.AreEqual(new[] { "A mail item must be selected" }, Click(Program.Open()));
			Assert.AreEqual(new[] { "Only one mail item should be selected" }, Click(Program.Open(Mail("a.txt", Headers + "first"), Mail("b.html", Headers))));
			// The file begins with a blank line, so its headers are null and the stub returns
			// MAPI_W_ERRORS_RETURNED. That value is 0x00040380, which is 263040 in decimal.
			Assert.AreEqual(new[] { "GetStringProperty(PR_TRANSPORT_MESSAGE_HEADERS_W) failed: 263040" },
				Click(Program.Open(Mail("sent.txt", "\nNo headers"))));
			// This item is not an IPM.Note, so the click must show no box and copy nothing, even
			// though the item has headers.
			MailItem meeting = new MailItem { MessageClass = "IPM.Schedule.Meeting.Request", MAPIOBJECT = new MapiMessage(Headers), Body = "meet" };
			Assert.IsEmpty(Click(new Application { ActiveExplorer = new Explorer(new CommandBars(new CommandBar("Standard")), new Selection(meeting)) }));
			Assert.AreEqual("untouched", Clipboard.GetText());
		}

		[Test]
		public void ShowControlsTracesTheTree()
		{
			CommandBar bar = new CommandBar("Standard");
			CommandBarControl button = bar.Controls.Add(MsoControlType.msoControlButton, null, null, null, true);
			button.Tag = "tag";
			button.TooltipText = "tip";
			CommandBarPopup popup = (CommandBarPopup)bar.Controls.Add(MsoControlType.msoControlPopup, null, null, null, true);
			popup.Caption = "Tools";
			popup.DescriptionText = "more";
			popup.Controls.Add(MsoControlType.msoControlButton, null, null, null, true).Tag = "inner";

			StringWriter trace = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(trace);
			Trace.Listeners.Add(listener);
			new Connect().ShowControls(bar.Controls, "Standard");
			Trace.Listeners.Remove(listener);
			listener.Flush();

			// Each nesting level indents by four spaces. A button prints Tag and TooltipText, and
			// a popup prints Caption and DescriptionText, then its children under the name
			// PopupControls. The inner button's unset tooltip prints as nothing.
			Assert.AreEqual("Entered ShowControls(Standard) : 2 items|    Control 0 - Type msoControlButton|        Button: tag - tip|" +
				"    Control 1 - Type msoControlPopup|        Popup: Tools - more|            Entered ShowControls(PopupControls) : 1 items|" +
				"                Control 0 - Type msoControlButton|                    Button: inner - |", trace.ToString().Replace(Environment.NewLine, "|"));
			// ShowControls must undo each Trace.Indent it makes, or later trace output stays
			// indented.
			Assert.AreEqual(0, Trace.IndentLevel);
		}

		private class FormRegion : IFormRegion
		{
		}

		[Test]
		public void FormRegionsAndRibbonsArePerWindow()
		{
			Application application = Program.Open();
			Explorer explorer = application.ActiveExplorer;
			Inspector inspector = new Inspector();
			Connect connect = Load(application, ext_ConnectMode.ext_cm_AfterStartup);
			IFormRegion inExplorer = new FormRegion(), inInspector = new FormRegion();
			connect.ShowFormRegion(explorer, inExplorer);
			connect.ShowFormRegion(inspector, inInspector);

			// The indexer gives only one window's regions, while Count covers the regions of every
			// window.
			Assert.AreEqual(new[] { inExplorer }, Globals.FormRegions[explorer]);
			Assert.AreEqual(new[] { inInspector }, Globals.FormRegions[inspector]);
			Assert.AreEqual(2, Globals.FormRegions.Count);
			Assert.AreSame(explorer, Globals.Ribbons[explorer].Context);
			Assert.AreSame(inspector, Globals.Ribbons[inspector].Context);
		}
	}
}
