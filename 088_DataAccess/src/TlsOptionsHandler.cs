namespace DataAccess
{
	internal sealed partial class TlsOptionsHandler
	{
		// NotifyClosed's CloseConnection (the caller settles it): the channel is gone, so no handshake is in progress or held
		public void CloseConnection()
		{
			this.handshakeInProgress = false;
			this.handshake = null;
		}
	}

	// The options a TLS handshake runs under (TlsOptionsHandler and TlsHandshake hold a new one; TlsHandshake.SetOptions
	// replaces it); TlsHandshake settles its members (left to the branch that brings TlsHandshake.cs in).
	internal sealed partial class TlsOptions
	{
	}
}
