namespace DataAccess
{
	internal partial class ChannelBase
	{
		/// <summary>The Kerberos service principal of a GSSAPI sign-in, as SshServer overrides it with its KerberosSPN
		/// setting; no other component takes that setting, so none is set and XmppClient and the mail session fall back to
		/// their "XMPP/host" and "SMTP/host".</summary>
		public virtual string cs() { return ""; }

		/// <summary>The mail session's name of the same principal.</summary>
		public string GetServicePrincipal() { return cs(); }
	}
}
