using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	internal static partial class StringUtil
	{
		/// <summary>A file's text (JwtCertificateLoader reads the service account's JSON key file with it).</summary>
		public static string R(string path) { return File.ReadAllText(path); }

		/// <summary>A bool as the log writes it (CertificateValidator's "Accepted: {n}", where 087's twin log line writes the engine's gT).</summary>
		public static string aK(bool value) { return SqlFunctions.StringUtil2.gT(value); }

		/// <summary>Whether two byte arrays hold the same bytes (CertificateValidator matches a server certificate against an authorized one).</summary>
		public static bool aq(byte[] a, byte[] b) { return StringUtil2.z(a, b); }

		/// <summary>The bytes of a key text, as sM gives a text's (EncryptionProvider.DeriveKey copies the first size of them).</summary>
		public static byte[] si(string text) { return Encoding.UTF8.GetBytes(text); }
	}
}
