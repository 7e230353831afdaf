namespace DataAccess
{
	internal partial class SecureServer
	{
		/// <summary>Whether the server no longer listens: its Shutdown drops every connection first "only while the
		/// server is still running", which TcpListenerBase tells by Listening.</summary>
		protected internal bool serverStopped { get { return !Listening; } }
	}
}
