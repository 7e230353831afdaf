namespace DataAccess
{
	/// <summary>
	/// The hooks of a component that XmppClient and LdapSession override: a file offered to a remote user (eA) and
	/// the stream that receives a file's data (eP, which XmppClient keeps as its receive stream), which no caller calls on
	/// the base, which offers and keeps nothing, as its other event hooks (OnConnected, OnData) do nothing.
	/// </summary>
	internal partial class ChannelBase
	{
		public virtual void eA(string userId) { }

		public virtual void eP(DataStream stream) { }

		/// <summary>The switch of received data on or off (eF) under the name LdapSession overrides: it passes the switch on
		/// and, once data flows again (Vj()), reads the replies it kept while its reply loop stopped at !Vj().</summary>
		public virtual void OnStateChanged(bool value) { eF(value); }

		/// <summary>Sends a packet whole (LdapSession's WriteRequest sends each encoded LDAP message with E(packet)), as WH.</summary>
		public void E(byte[] data) { WH(data); }
	}
}
