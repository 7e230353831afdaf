namespace DataAccess
{
	internal partial class ConnectionBase
	{
		/// <summary>E(): the start of an action whose answer is awaited (ga11f). Read from its callers: XmppClient calls it
		/// before its login, before its logout's exchanges and in ExpectResponse ("Prepares waiting for the response"), the DNS
		/// client in OpenTransport before each query it sends, whose TCP transport names it ConnectBase; ChannelBase answers it
		/// with EnsureIdle (the last errors forgotten, the timeout counted from now); a message component awaits nothing.</summary>
		public virtual void E() { }
	}

	internal partial class ChannelBase
	{
		public override void E() { EnsureIdle(); }
	}
}
