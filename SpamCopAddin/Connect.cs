/*
 * Outlook COM add-in that puts a "SpamCop" button on the active explorer's Standard toolbar. When
 * the button is clicked, it copies the selected mail's transport headers, followed by its body, to
 * the clipboard. The host drives it through the IDTExtensibility2 callbacks: OnConnection stores
 * the application object, through which later calls reach the active explorer by reflection,
 * OnStartupComplete builds the button, and OnBeginShutdown deletes it. Headers are read through
 * MAPI rather than the Outlook object model: the mail's MAPIOBJECT is queried for IMessage and
 * handed to two native MapiExWrapper.dll functions, one returning the length and one the text.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Extensibility;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace SpamCopAddin
{
	[GuidAttribute("196B81E9-E6B6-4E52-A5BA-008F93B9A966"), ProgId("SpamCopAddin.Connect")]
	public partial class Connect : Extensibility.IDTExtensibility2
	{
		/// <summary>
		/// Host application object set in OnConnection and cleared in OnDisconnection, so the
		/// toolbar and click code only work between those two calls.
		/// </summary>
		private object applicationObject;
		private object addInInstance;
		/// <summary>
		/// Keeps a reference to the COM button whose Click event is wired to Button_Click; set in
		/// OnStartupComplete and cleared in OnBeginShutdown.
		/// </summary>
		private Microsoft.Office.Core.CommandBarButton _button;

		/// <summary>
		/// Returns the character count of a string property of the IMessage pointer; the caller
		/// sizes the buffer for GetStringProperty from it.
		/// </summary>
		[DllImport("MapiExWrapper.dll", EntryPoint="GetStringPropertyLen")]
		private static extern int GetStringPropertyLen(System.IntPtr pIMessage, int dwPropId);
		/// <summary>
		/// Fills the buffer as UTF-16 text because of CharSet.Unicode; the caller treats a result
		/// above zero as failure.
		/// </summary>
		[DllImport("MapiExWrapper.dll", EntryPoint="GetStringProperty", CharSet=CharSet.Unicode)]  
		private static extern int GetStringProperty(System.IntPtr pIMessage, int dwPropId, System.Text.StringBuilder lpszHeaderText, int dwLen);

		#region "IDTExtensibility2 Implementation"

		public Connect()
		{
		}
        
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			applicationObject = application;
			addInInstance = addInInst;
			Globals.SpamCopAddin = this;

			// On a startup load the host calls OnStartupComplete itself; when the add-in is loaded
			// later the host does not, so it is called here so the button is still created.
			if(connectMode != Extensibility.ext_ConnectMode.ext_cm_Startup)
			{
				this.OnStartupComplete(ref custom);  
			}
		}

		public void OnDisconnection(Extensibility.ext_DisconnectMode
			disconnectMode, ref System.Array custom )
		{
			// Mirrors OnConnection: on host shutdown the host calls OnBeginShutdown itself,
			// otherwise it is called here so the button is removed when only the add-in is
			// unloaded.
			if(disconnectMode != Extensibility.ext_DisconnectMode.ext_dm_HostShutdown)
			{
				this.OnBeginShutdown(ref custom);
			}
			applicationObject = null;
		}
		public void OnAddInsUpdate (ref System.Array custom)
		{
		}

		public void OnStartupComplete(ref System.Array custom)
		{
			object missing = System.Reflection.Missing.Value;

			Explorer objActiveExplorer = null;
			try 
			{
				// ActiveExplorer is read by late binding because applicationObject is typed as
				// object; a failure here stops the setup before any button is added.
				object o = applicationObject.GetType().InvokeMember(
					@"ActiveExplorer",
					BindingFlags.GetProperty,
					null,
					applicationObject,
					null);
				objActiveExplorer = (Explorer)o;
			}
			catch(Exception ex)
			{
				MessageBox.Show(string.Format("Unable to get the explorer: {0}", ex.Message));
				return;
			}
			// The button is added to the "Standard" bar under the caption "SpamCop", by which
			// OnBeginShutdown finds it again.
			CommandBar oStandardBar = objActiveExplorer.CommandBars["Standard"];
			// The final true argument makes the button temporary, so Office does not persist it
			// between sessions.
			_button = (CommandBarButton)oStandardBar.Controls.Add(MsoControlType.msoControlButton, missing, missing, missing, true);
			_button.Caption = "SpamCop";
			_button.Tag = "SpamCop";
			_button.TooltipText = "Copy the selected mail's headers and body to the clipboard";
			_button.Click += Button_Click;
		}

		private void Button_Click(CommandBarButton cmdBarbutton, ref bool cancel) 
		{
			Explorer objActiveExplorer = null;
			try 
			{
				object o = applicationObject.GetType().InvokeMember(
					@"ActiveExplorer",
					BindingFlags.GetProperty,
					null,
					applicationObject,
					null);
				objActiveExplorer = (Explorer)o;
			}
			catch(Exception ex)
			{
				MessageBox.Show(string.Format("Unable to get the explorer: {0}", ex.Message));
				return;
			}
			// We can only work with one selected item
			try
			{
				// With no selection a message is shown and the loop below runs zero times; with
				// more than one item the method returns before any item is read.
				if (objActiveExplorer.Selection.Count == 0)
				{
					MessageBox.Show("A mail item must be selected", "SpamCop Plugin");
				}
				else if (objActiveExplorer.Selection.Count > 1)
				{
					MessageBox.Show("Only one mail item should be selected", "SpamCop Plugin");
					return;
				}

				foreach (object obj in objActiveExplorer.Selection)
				{
					object messageClass = obj.GetType().InvokeMember(
						@"MessageClass",
						BindingFlags.GetProperty,
						null,
						obj,
						null);
					// Only items whose message class is exactly "IPM.Note" are handled; any other
					// item, including a longer class beginning with "IPM.Note.", is skipped
					// without a message.
					if (String.Equals(messageClass.ToString(), "IPM.Note"))
					{
						MailItem mail = (MailItem)obj;

					    // Extract headers
					    string strHeader = "";
					    // Get header
					    // MAPI Enabled
					    try
					    {
						try
						{
						  Microsoft.Office.Interop.Outlook.Application appl = (Microsoft.Office.Interop.Outlook.Application)applicationObject;
						}
						catch (Exception appEx)
						{
						  MessageBox.Show(String.Format("Unable to get the application: {0}", appEx.Message));
						  return;
						}

						Trace.WriteLine("========================================================");
						Trace.WriteLine("About to query exented MAPI interface");
						// GetIUnknownForObject adds a COM reference, which the finally block below
						// releases.
						System.IntPtr pUnk = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(mail.MAPIOBJECT);
						IntPtr pIMessage = System.IntPtr.Zero;
						try
						{
                                            
						  System.Guid IID_IMessage = new Guid(0x20307, 0, 0, 0xC0,
						                                      0, 0, 0, 0,
						                                      0, 0, 0x46);
						  Trace.WriteLine(String.Format("pUnk={0} IID_IMessage={1}", pUnk, IID_IMessage));
						  
						  // The HRESULT is only written to the trace; the finally block releases
						  // pIMessage only when it is non-zero.
						  int hr = System.Runtime.InteropServices.Marshal.QueryInterface(pUnk, ref IID_IMessage, out pIMessage);
						  Trace.WriteLine(String.Format("Retrieved IMessasge interface pointer = 0x{0:X},  return = 0x{1:X}", pIMessage, hr));
						  
						  int lenHdr;
						  // Tag 0x007D001F is the property that the error message below names as
						  // PR_TRANSPORT_MESSAGE_HEADERS_W.
						  lenHdr = GetStringPropertyLen(pIMessage, 0x007D001F);
						  Trace.WriteLine(String.Format("GetStringPropertyLen() returned {0}", lenHdr));
						  
						  // Allows one slot beyond the reported length; for a 500-character header
						  // the builder gets capacity 501, while 500 is passed as the buffer
						  // length.
						  StringBuilder sbHdr = new StringBuilder(lenHdr + 1);
						  int retHdr;
						  retHdr = GetStringProperty(
									     pIMessage, 
									     0x007D001F,
									     sbHdr, 
									     lenHdr);
						  String strHdr;
						  // Cut to exactly lenHdr characters, so the header text ends where the
						  // reported length says.
						  strHdr = sbHdr.ToString().Substring(0, lenHdr);
						  Trace.WriteLine(String.Format("GetStringProperty() returned: {0}, len: {1},{2}", retHdr, sbHdr.Length, strHdr.Length));
						  if (retHdr > 0)
						  {
						    // Error. This happens when trying to process read messages
						    MessageBox.Show(String.Format("GetStringProperty(PR_TRANSPORT_MESSAGE_HEADERS_W) failed: {0}", retHdr));
						    return;
						  }
						  strHeader += strHdr;
						}
						catch (Exception mapiEx)
						{
						  MessageBox.Show(String.Format("MAPI/COM Error: {0}", mapiEx.Message));
						  return;
						}
						finally
						{
						  // Releases the references taken by GetIUnknownForObject and QueryInterface;
						  // it runs on every path out of the try, including the early returns.
						  System.Runtime.InteropServices.Marshal.Release(pUnk);
						  if (pIMessage != System.IntPtr.Zero)
						    System.Runtime.InteropServices.Marshal.Release(pIMessage);
						}
						// Done reading header
					    }
					    catch (Exception ex)
					    {
						MessageBox.Show(String.Format("CDO Error: reading message headers: {0}", ex.Message));
					    }

					    // HTML mails add their HTML source, and all others their plain-text body,
					    // appended directly after the headers with no separator.
					    if (mail.BodyFormat == OlBodyFormat.olFormatHTML)
					    {
						strHeader += mail.HTMLBody;
					    }
					    else
					    {
						strHeader += mail.Body;
					    }
						// Reached after a successful header read, or after an exception caught by
						// the "CDO Error" handler, in which case only the body is copied; every
						// other header failure returns first.
						Clipboard.SetDataObject(strHeader);
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(string.Format("Error reading mail item: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Debug helper that walks a command bar's controls depth-first, tracing each control's
		/// index and type, each button's tag and tooltip, and each popup's caption, then recursing
		/// into the popup with deeper trace indentation. An exception ends the walk at that level
		/// and is only traced.
		/// </summary>
		public void ShowControls(CommandBarControls controls, string name)
		{
			Trace.WriteLine(String.Format("Entered ShowControls({0}) : {1} items", name, controls.Count));
			Trace.IndentLevel++;
			
			int i = 0;
			try
			{
				foreach (object obj in controls)
				{
					object controlType = obj.GetType().InvokeMember(
						@"Type",
						BindingFlags.GetProperty,
						null,
						obj,
						null);
					
					// The late-bound Type value is turned back into MsoControlType through its
					// string form so it can be compared with the enum members.
					MsoControlType iControlType = (MsoControlType) Enum.Parse(typeof(MsoControlType), controlType.ToString(), false);
					
					Trace.WriteLine(String.Format("Control {0} - Type {1}", i, iControlType));
					Trace.IndentLevel++;
					if (iControlType == MsoControlType.msoControlButton)
					{
						CommandBarButton button = obj as CommandBarButton;
						Trace.WriteLine(String.Format("Button: {0} - {1}", button.Tag, button.TooltipText));
					}
					if (iControlType == MsoControlType.msoControlPopup)
					{
						CommandBarPopup popup = obj as CommandBarPopup;
						Trace.WriteLine(String.Format("Popup: {0} - {1}", popup.Caption, popup.DescriptionText));
						Trace.IndentLevel++;
						ShowControls(popup.Controls, "PopupControls");
						Trace.IndentLevel--;
					}
					
					Trace.IndentLevel--;
					i++;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(String.Format("Exception {0}: {1}", ex, ex.Message));
			}

			Trace.IndentLevel--;
		}
		public void OnBeginShutdown (ref System.Array custom)
		{
			object missing = System.Reflection.Missing.Value;

			Explorer objActiveExplorer = null;
			try 
			{
				object o = applicationObject.GetType().InvokeMember(
					@"ActiveExplorer",
					BindingFlags.GetProperty,
					null,
					applicationObject,
					null);
				objActiveExplorer = (Explorer)o;
			}
			catch(Exception ex)
			{
				MessageBox.Show(string.Format("Unable to get the explorer: {0}", ex.Message));
				return;
			}
			CommandBars oCommandBars = objActiveExplorer.CommandBars;

			try
			{
				// If the control is no longer on the bar the lookup throws; the failure is
				// reported, but _button is still cleared below.
				oCommandBars["Standard"].Controls["SpamCop"].Delete(missing);
			}
			catch (Exception ex)
			{

				MessageBox.Show("Unable to tear down UI: " + ex.Message);
			}

		    
			Trace.WriteLine("Deleted CommandBarButton object");
			_button = null;
		}
	}
	#endregion
}
