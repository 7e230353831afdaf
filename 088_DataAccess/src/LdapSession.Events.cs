namespace DataAccess
{
	/// <summary>
	/// LdapSession's connection events on the names ChannelBase raises them by, one line each, as ComponentMaps.cs
	/// maps the components' error events (LdapSession's OnNotice and OnSecurityEvent are declared without `override`): its
	/// events stand in its owner's order (LdapSessionOwner: KO, tN, KX, KN, then the results), the connection's events in theirs
	/// (connected, connection status, disconnected, error), and the two (code, description) events besides the connection
	/// status (OnServerEvent, ConnectionBase's Xj chain) and the error (OnStatusMessage) are the connect result (yF's chain)
	/// and the close (yA's chain), each passed on after the base's own step. B is the request whose answer SendOperation
	/// awaits (its message id and whether its reply is done), which OnDataReceived marks done.
	/// </summary>
	internal sealed partial class LdapSession
	{
		private PendingLdapRequest B;

		public override void OnConnected(int code, string description) { base.OnConnected(code, description); OnNotice(code, description); }

		public override void OnDisconnected(int code, string description) { base.OnDisconnected(code, description); OnSecurityEvent(code, description); }
	}

	/// <summary>
	/// The request an LDAP client waits for: made with the message id sent (SendOperation), read by the reply loop
	/// (E, the id a reply must carry when IgnoreUnidentifiedPackets is on), and marked done (q(true)) by the reply that ends
	/// the operation, which WriteRequest waits for (q()).
	/// </summary>
	internal sealed class PendingLdapRequest
	{
		private readonly int messageId;
		private volatile bool done;

		public PendingLdapRequest(int messageId) { this.messageId = messageId; }

		public int E() { return messageId; }

		public bool q() { return done; }

		public void q(bool value) { done = value; }
	}

	/// <summary>
	/// The events of LdapSession that its owner takes when it is one, in the order and shapes LdapSession raises
	/// them: connected (KO), connection status (tN), disconnected (KX), error (KN), an operation's result (Nr), a search
	/// entry (Ky) and reference (Kt), a bind's result (Nv), a page of a paged search with its cancel flag (Xr), an extended
	/// operation's response (F), a message sent or received with its dump (ty), and the group, user and computer an Active
	/// Directory listing finds (tt, Xv, Xe).
	/// </summary>
	internal interface LdapSessionOwner
	{
		void KO(int code, string text);
		void tN(string source, int code, string text);
		void KX(int code, string text);
		void KN(int code, string text);
		void Nr(int id, string matched, int code, string description);
		void Ky(int id, string entryDn);
		void Kt(int id, string reference);
		void Nv(int id, string matched, int code, string description);
		void Xr(int id, string matched, int code, string description, bool[] cancel);
		void F(int id, string matched, int code, string description, string name, byte[] value);
		void ty(int direction, string summary, string dump);
		void tt(string name, string description, string distinguishedName);
		void Xv(string name, string description, string lastLogon, string memberOf, string distinguishedName);
		void Xe(string name, string operatingSystem, string lastLogon, int logonCount, string distinguishedName);
	}
}
