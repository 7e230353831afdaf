namespace OAuthClient
{
	/// <summary>
	/// The states OAuthHandler (src/SharePoint_Online_List.cs) reads and compares by name: the state of the held access
	/// token (ComputeRefreshState: no lifetime or time stamp known, no token or a refresh pending, still valid, within the
	/// refresh margin, past its lifetime) and the source of the token values copied (CopyTokenValues: the connection's
	/// settings, the persisted OAuth settings, a token response).
	/// </summary>
	internal partial class OAuthHandler
	{
		internal enum TokenRefreshState
		{
			Unknown,
			Missing,
			Valid,
			ExpiringSoon,
			Expired
		}

		internal enum TokenSourceKind
		{
			Settings,
			Persisted,
			Response
		}
	}

	/// <summary>
	/// An AMQP message delivery as a session (ChannelState of src/System.Data.EvdeFen.REST.decompiled.cs) keeps it: its
	/// delivery id, which the session gives it when it is stored (u) and matches it by (x). The AMQP connection that makes
	/// and sends them (src/AmqpConnection.cs) is out; no other member is called yet.
	/// </summary>
	internal sealed class Delivery
	{
		private long id;

		public void u(long value) { this.id = value; }

		public long x() { return this.id; }
	}

	/// <summary>An AMQP link of a session, found by its handle (V). Its link settings wait on src/AmqpConnection.cs (out).</summary>
	internal sealed class Consumer
	{
		private long handle;

		public long V() { return this.handle; }
	}
}
