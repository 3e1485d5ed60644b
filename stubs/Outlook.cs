// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the application, its
// explorer with selection and command bars, mail items and their MAPI object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlBodyFormat { olFormatPlain = 1, olFormatHTML = 2 }

	public class Application
	{
		// A property, so that the late-bound GetProperty call finds it.
		public Explorer ActiveExplorer { get; set; }
	}

	public class Explorer
	{
		public Explorer(CommandBars commandBars, Selection selection) { CommandBars = commandBars; Selection = selection; }
		public CommandBars CommandBars { get; }
		public Selection Selection { get; }
	}

	public class Inspector
	{
	}

	public class Selection : IEnumerable
	{
		private readonly List<object> _items;
		public Selection(params object[] items) { _items = new List<object>(items); }
		public int Count => _items.Count;
		public IEnumerator GetEnumerator() => _items.GetEnumerator();
	}

	public class MailItem
	{
		public string MessageClass { get; set; }
		public object MAPIOBJECT { get; set; }
		public OlBodyFormat BodyFormat { get; set; }
		public string HTMLBody { get; set; }
		public string Body { get; set; }
	}

	// The extended MAPI message interface, reduced to the one call that the native wrapper makes
	// through its vtable: a string property, copied into buffer (at most size characters).
	[ComVisible(true), Guid("00020307-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMessage
	{
		[PreserveSig]
		int GetStringProp(int propTag, IntPtr buffer, int size, out int length);
	}

	// A mail's MAPI object; it answers for its transport headers, which are null for a mail without.
	[ComVisible(true)]
	public class MapiMessage : IMessage
	{
		private const int PR_TRANSPORT_MESSAGE_HEADERS_W = 0x007D001F, MAPI_W_ERRORS_RETURNED = 0x00040380;
		private readonly string _transportHeaders;
		public MapiMessage(string transportHeaders) { _transportHeaders = transportHeaders; }

		public int GetStringProp(int propTag, IntPtr buffer, int size, out int length)
		{
			length = 0;
			if (propTag != PR_TRANSPORT_MESSAGE_HEADERS_W || _transportHeaders == null) return MAPI_W_ERRORS_RETURNED;
			length = _transportHeaders.Length;
			if (buffer != IntPtr.Zero) Marshal.Copy(_transportHeaders.ToCharArray(), 0, buffer, Math.Min(size, length));
			return 0;
		}
	}
}
