using System;
using System.IO;

namespace DataAccess
{
	/// <summary>
	/// The static helpers that the crypto components call on Base64Encoder: f(bytes, count, target) Base64 and U(text,
	/// target) back (DigestProcessor.GetDigest encodes a raw digest with f and decodes an encoded one with U), S(bytes, offset,
	/// count, target) base64url and V(text, target) back (JoseHeaderBase writes its iv, tag and thumbprints with S, the "iv"
	/// and "tag" of a JOSE header, and reads its raw header with V), x(path) a file's length (DigestProcessor's total for its
	/// progress). Each target is emptied first.
	/// </summary>
	internal sealed partial class Base64Encoder
	{
		/// <summary>Base64 of the first count bytes (DigestProcessor.GetDigest: "Only raw bytes are encoded here").</summary>
		public static void f(byte[] data, int count, ByteBuffer2 target)
		{
			target.l();
			target.x(Convert.ToBase64String(data, 0, count));
		}

		/// <summary>The bytes of Base64 text (DigestProcessor.GetDigest decodes an encoded digest; JoseHeaderBase a thumbprint).</summary>
		public static void U(string text, ByteBuffer2 target)
		{
			target.l();
			target.b(Convert.FromBase64String(text.Trim()));
		}

		/// <summary>base64url without padding (JWS/JWE header fields iv and tag, as JoseHeaderBase writes them).</summary>
		public static void S(byte[] data, int offset, int count, ByteBuffer2 target)
		{
			target.l();
			target.x(Convert.ToBase64String(data, offset, count).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
		}

		/// <summary>The bytes of base64url text, padding optional (JoseHeaderBase.ToString: the raw header "is decoded and returned").</summary>
		public static void V(string text, ByteBuffer2 target)
		{
			string s = text.Trim().Replace('-', '+').Replace('_', '/');
			target.l();
			target.b(Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=')));
		}

		/// <summary>The length of a file (DigestProcessor's total when it reads a file; a failure makes it -1 there).</summary>
		public static long x(string path) { return new FileInfo(path).Length; }
	}
}
