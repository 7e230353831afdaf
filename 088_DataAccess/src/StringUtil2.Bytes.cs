namespace DataAccess
{
	/// <summary>
	/// StringUtil2's names of the protocol components, each as its callers use it: U(separator, parts, start,
	/// count) joins count parts (FtpClient an address's four numbers with ".", SshTransport two name parts with ""); xs a
	/// number as hexadecimal (TlsHandshake logs "0x" + xs(value)); NewUniqueId a new unique text (AS2Sender's Message-ID
	/// parts and MIC seed); GM the four-byte big-endian length at an offset (the SSH and SFTP packet length); Tx a number
	/// as four big-endian bytes (the SSH MAC's sequence number; MultipartMessage's boundary from a random number) and TT
	/// as eight (the SSH counters and UMAC nonce, built from a sequence number); R bytes as base64url without padding (the
	/// DoH "?dns=" query of RFC 8484, the PKCE verifier and S256 challenge of RFC 7636, a JWT's x5t).
	/// </summary>
	internal static partial class StringUtil2
	{
		public static string U(string separator, string[] parts, int start, int count)
		{
			return string.Join(separator ?? "", parts, start, count);
		}

		public static string xs(long value) { return value.ToString("x"); }

		public static string NewUniqueId() { return System.Guid.NewGuid().ToString("N"); }

		public static int GM(byte[] data, int offset) { return ReadBigEndian(data, offset, 4); }

		public static byte[] TT(long value) { return Ge(value, 8); }

		public static string R(byte[] data) { return xh(M(14, data)); }

		/// <summary>A text from an index on (the SMTP client's reply text after its code, as the three-argument form).</summary>
		public static string Substring(string text, int start) { return text.Substring(start); }

		/// <summary>The split (E and M) under its readable name: DigestAuthenticator splits a qop list at "," trimmed,
		/// the certificate code an issuer's names at "," trimmed without empty pieces.</summary>
		public static string[] Split(string text, string separators, bool trim) { return M(text, separators, trim); }

		public static string[] Split(string text, string separators, bool trim, bool keepEmpty) { return E(text, separators, trim, keepEmpty); }

		/// <summary>All of an array as text (the forms of GetString and BytesToString with an offset and count).</summary>
		public static string GetString(byte[] data) { return GetString(data, 0, data.Length); }

		public static string BytesToString(byte[] data) { return BytesToString(data, 0, data.Length); }

		/// <summary>A number as the hex of count bytes, 2 * count digits (LdapSession's hex dump: an offset with 4, a byte with 1;
		/// TlsHandshake a status with 4), upper case when the flag says so.</summary>
		public static string h(long value, int count, bool upperCase)
		{
			string hex = (value & (count >= 8 ? -1L : (1L << (8 * count)) - 1)).ToString(upperCase ? "X" : "x");
			return hex.PadLeft(2 * count, '0');
		}

		/// <summary>Bytes in the PEM form of RFC 7468 under a label (TlsHandshake and CertificateHandle a "CERTIFICATE", the
		/// key code "PRIVATE KEY" and "EC PUBLIC KEY").</summary>
		public static byte[] S(byte[] data, string label) { return System.Text.Encoding.ASCII.GetBytes(new string(System.Security.Cryptography.PemEncoding.Write(label, data)) + "\n"); }

		/// <summary>Bytes as a text in a named charset (DigestAuthenticator's DecodeToString, the inverse of EncodeString).</summary>
		public static string DecodeString(byte[] data, string charset) { return System.Text.Encoding.GetEncoding(charset).GetString(data); }
	}
}
