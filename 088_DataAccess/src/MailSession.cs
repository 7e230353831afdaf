using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace DataAccess
{
	/// <summary>The SMTP client's members that its file calls and no class holds, like 090's SmtpSession.</summary>
	internal partial class MailSession
	{
		// 090's SmtpSession OnStatusChange sets base.T (Pop3Client and ImapClient set ckf) when the AuthMechanism is 6,
		// Kerberos (GSSAPI); nothing reads it.
		private bool fixedLength;

		// 090's SmtpSession.Send(string) calls TO, the remote host (as its Pop3Client.SetServerHost does): ChannelBase.vX.
		private void ImportMessage(string host) { vX(host); }
	}

	/// <summary>
	/// The Message-ID of a mail: 090's SmtpSession and 089's twin call it (E/c, HashHelper N/H) and no part holds
	/// it, so the one caller settles it: Generate hashes what makes the id unique (the sender object, the time and fresh
	/// random bytes) with algorithm 6 MD5, 7 SHA-1 or 15 SHA-256 (StringUtil2.M's codes) into hex, and Format adds "@" and
	/// the domain of the From address (the local host's name when it has none).
	/// </summary>
	internal static class MessageIdGenerator
	{
		// MailSession.CreateMessageId's unique left part.
		public static string Generate(object owner, int algorithm)
		{
			byte[] nonce = new byte[16];
			RandomNumberGenerator.Fill(nonce);
			string seed = RuntimeHelpers.GetHashCode(owner) + ":" + System.DateTime.UtcNow.Ticks + ":" + StringUtil2.xd(nonce);
			return StringUtil2.xd(StringUtil2.M(algorithm, Encoding.UTF8.GetBytes(seed)));
		}

		// MailSession.CreateMessageId's id "left@domain" (the caller puts the angle brackets around it).
		public static string Format(string id, string from)
		{
			int at = from == null ? -1 : from.LastIndexOf('@');
			string domain = at < 0 ? "" : from.Substring(at + 1).TrimEnd('>', ' ');
			return id + "@" + (domain.Length > 0 ? domain : DictionaryUtil.GetLocalHostName());
		}
	}
}
