using System;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The components' coded byte encodings, by the numbers their callers pass: 1 Base64, 3 URL (%XX, HexCodec's
	/// format 3), 6 MD5, 7 SHA-1, 8 lowercase hex, 14 base64url without padding, 15 SHA-256. CertificateHandle maps the
	/// fingerprint names SHA1, SHA256 and MD5 to 7, 15 and 6; XmppClient's XEP-0078 digest is M(8, M(7, ...)), the hex of
	/// the SHA-1, as its twin in 089 (StringHelper.d, which holds 7, 8 and 14) computes it; Pop3Client's APOP digest is
	/// a(8, a(6, timestamp + password)); OAuthAuthorizer's JWT parts are q(14, json). M (in src/MimeParts.cs) takes and gives bytes (a
	/// digest its raw bytes, an encoding its ASCII text); q encodes a text's UTF-8 bytes (a JWT's JSON), a a text's Latin-1 bytes (so a
	/// digest passed on as a string keeps its bytes, as Pop3Client's APOP does); V decodes (1, 3, 8, 14). h(bytes) and
	/// C(text) are Base64 and back (the WebSocket key, the SOAP digests and nonces, CRAM-MD5's challenge and response);
	/// C also reads base64url and missing padding, as OAuthAuthorizer decodes a JWT's payload with it.
	/// </summary>
	internal static partial class StringUtil2
	{
		public static byte[] Encode(int kind, byte[] data) { return M(kind, data); }

		public static byte[] EncodeBytes(int kind, byte[] data) { return M(kind, data); }

		/// <summary>Whether bytes are not plain text (a byte outside printable ASCII, tab, CR and LF): CertificateManager then
		/// gives an exported certificate as hex (8) and a file's content as Base64 (1).</summary>
		public static bool NeedsEncoding(byte[] data)
		{
			foreach (byte b in data ?? Array.Empty<byte>())
			{
				if ((b < 32 || b > 126) && b != 9 && b != 10 && b != 13) return true;
			}
			return false;
		}

		public static string q(int kind, string text) { return xh(M(kind, Encoding.UTF8.GetBytes(text ?? ""))); }

		public static string a(int kind, string text) { return xh(M(kind, xu(text ?? ""))); }

		public static string V(int kind, string text)
		{
			text = text ?? "";
			switch (kind)
			{
				case 1:
				case 14: return xh(C(text));
				case 3: return xh(UrlDecode(text));
				case 8: return xh(Convert.FromHexString(text.Trim()));
				default: throw new ArgumentOutOfRangeException("kind", kind, "Unknown byte decoding.");
			}
		}

		public static string h(byte[] data) { return Convert.ToBase64String(data ?? Array.Empty<byte>()); }

		public static byte[] C(string text)
		{
			StringBuilder clean = new StringBuilder();
			foreach (char c in text ?? "")
			{
				if (c == '-') clean.Append('+');
				else if (c == '_') clean.Append('/');
				else if (!char.IsWhiteSpace(c) && c != '=') clean.Append(c);
			}
			while (clean.Length % 4 != 0) clean.Append('=');
			return Convert.FromBase64String(clean.ToString());
		}

		private static byte[] UrlDecode(string text)
		{
			System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '%' && i + 2 < text.Length)
				{
					result.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
				{
					result.Add(text[i] == '+' ? (byte)' ' : (byte)text[i]);
				}
			}
			return result.ToArray();
		}
	}
}
