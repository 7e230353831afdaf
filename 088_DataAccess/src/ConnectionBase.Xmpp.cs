namespace DataAccess
{
	internal partial class ConnectionBase
	{
		// The long that XmppClient resets to 0 after its logout and after each exchange (089's XmppAgent: brn = 0L), that
		// LdapSession tests for non-zero before it tracks the request it awaits and ResponseSink2 for > 0 before it takes the
		// timeout for AUTH TLS; the callers settle its type (a field: an invocation of a() still finds EmptyBytes' methods).
		public long a;
	}
}
