using System.Net;
using System.Net.Security;

namespace DataAccess
{
	internal partial class ChannelBase
	{
		private NegotiateAuthentication saslContext;

		/// <summary>b(mechanism, user, password, target, challenge): the next base64 token of an NTLM or Kerberos
		/// sign-in, read from its callers (Pop3Client, ImapClient, XmppClient; the SMTP client names it BuildSaslToken): an
		/// empty challenge starts the exchange (AUTH NTLM's first token, GSSAPI's with the service principal "POP3/host" as
		/// target), the server's base64 challenge continues it. Over .NET's NegotiateAuthentication; with no user the
		/// process's own credentials. A refused step is error 607, the sign-in error XmppClient throws.</summary>
		public string b(string mechanism, string user, string password, string target, string challenge)
		{
			challenge = (challenge ?? "").Trim();
			if (challenge.Length == 0 || saslContext == null)
			{
				saslContext?.Dispose();
				saslContext = new NegotiateAuthentication(new NegotiateAuthenticationClientOptions
				{
					Package = mechanism,
					TargetName = target,
					Credential = string.IsNullOrEmpty(user) ? CredentialCache.DefaultNetworkCredentials : new NetworkCredential(user, password),
				});
			}
			string token = saslContext.GetOutgoingBlob(challenge.Length == 0 ? null : challenge, out NegotiateAuthenticationStatusCode status);
			if (status != NegotiateAuthenticationStatusCode.Completed && status != NegotiateAuthenticationStatusCode.ContinueNeeded)
			{
				throw new EdiException(607, mechanism + " authentication failed: " + status + ".");
			}
			return token ?? "";
		}

		public string BuildSaslToken(string mechanism, string user, string password, string target, string challenge)
		{
			return b(mechanism, user, password, target, challenge);
		}
	}
}
