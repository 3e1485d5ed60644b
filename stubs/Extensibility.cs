// Stand-in for the add-in host interfaces (Extensibility) through which Outlook loads an add-in.
namespace Extensibility
{
	public enum ext_ConnectMode { ext_cm_AfterStartup, ext_cm_Startup }

	public enum ext_DisconnectMode { ext_dm_HostShutdown, ext_dm_UserClosed }

	public interface IDTExtensibility2
	{
		void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom);
		void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom);
		void OnAddInsUpdate(ref System.Array custom);
		void OnStartupComplete(ref System.Array custom);
		void OnBeginShutdown(ref System.Array custom);
	}
}
