using System.Buffers;
using System.Net.Security;

namespace DataAccess
{
	internal partial class ChannelBase
	{
		/// <summary>V(challenge, user): the last step of a GSSAPI sign-in (RFC 4752 3.1), after the Kerberos tokens of b:
		/// the server's base64 message, unwrapped in the sign-in's security context, offers its security layers; the answer
		/// chooses none (1) with the user as authorization identity, wrapped and in base64. XmppClient sends it as its SASL
		/// response at that step, as the SMTP client sends its AnswerGssapiChallenge(challenge, user). A refused step is error
		/// 607, as b's.</summary>
		public string V(string challenge, string user)
		{
			if (saslContext == null)
			{
				throw new EdiException(607, "GSSAPI authentication failed: no security context.");
			}
			ArrayBufferWriter<byte> offer = new ArrayBufferWriter<byte>();
			NegotiateAuthenticationStatusCode status = saslContext.Unwrap(System.Convert.FromBase64String((challenge ?? "").Trim()), offer, out bool wasEncrypted);
			if (status != NegotiateAuthenticationStatusCode.Completed || offer.WrittenCount < 4)
			{
				throw new EdiException(607, "GSSAPI authentication failed: " + status + ".");
			}
			byte[] identity = System.Text.Encoding.UTF8.GetBytes(user ?? "");
			byte[] answer = new byte[4 + identity.Length];
			answer[0] = 1;
			System.Array.Copy(identity, 0, answer, 4, identity.Length);
			ArrayBufferWriter<byte> wrapped = new ArrayBufferWriter<byte>();
			status = saslContext.Wrap(answer, wrapped, false, out bool isEncrypted);
			if (status != NegotiateAuthenticationStatusCode.Completed)
			{
				throw new EdiException(607, "GSSAPI authentication failed: " + status + ".");
			}
			return System.Convert.ToBase64String(wrapped.WrittenSpan);
		}

		public string AnswerGssapiChallenge(string challenge, string user) { return V(challenge, user); }
	}
}
