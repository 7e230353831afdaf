using System;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// Finds the MIME headers at the start of a stream read in blocks (CmsDecryptor, CmsDecryptor2 and MimeContentDecoder
	/// feed it each block): C(data, offset, length) is true while it handles the start, and then f(), n() and i() are the
	/// body bytes to use in place of the block (none while the headers are still being read); once the start is passed
	/// (after the blank line that ends the headers, or at once when the stream does not begin with a header line) it is
	/// false and the blocks are used as they are. C() tells whether the headers gave Content-Transfer-Encoding: base64,
	/// and a() hands back at the end what is still held when the stream ended before the start was passed (the callers
	/// settle it).
	/// </summary>
	internal sealed class MimeHeaderScanner
	{
		private const int MaxHeaderBytes = 65536;
		private bool passed;
		private bool base64;
		private byte[] held = EmptyBytes.hmj;
		private byte[] body = EmptyBytes.hmj;

		public bool C(byte[] data, int offset, int length)
		{
			if (passed)
			{
				return false;
			}
			byte[] all = new byte[held.Length + length];
			Array.Copy(held, 0, all, 0, held.Length);
			Array.Copy(data, offset, all, held.Length, length);
			held = all;
			body = EmptyBytes.hmj;
			int lineEnd = Array.IndexOf(all, (byte)'\n');
			if (!StartsWithHeaderName(all, lineEnd < 0 ? all.Length : lineEnd))
			{
				return Pass(0);
			}
			for (int i = 0; i + 1 < all.Length; i++)
			{
				// the blank line that ends the headers: LF LF or LF CR LF
				if (all[i] == '\n' && (all[i + 1] == '\n' || (all[i + 1] == '\r' && i + 2 < all.Length && all[i + 2] == '\n')))
				{
					ReadHeaders(Encoding.ASCII.GetString(all, 0, i));
					return Pass(i + (all[i + 1] == '\n' ? 2 : 3));
				}
			}
			if (all.Length > MaxHeaderBytes)
			{
				return Pass(0);
			}
			return true;
		}

		public bool C() { return base64; }

		public byte[] f() { return body; }

		public int n() { return 0; }

		public int i() { return body.Length; }

		public byte[] a()
		{
			if (passed || held.Length == 0)
			{
				return null;
			}
			passed = true;
			byte[] rest = held;
			held = EmptyBytes.hmj;
			return rest;
		}

		private bool Pass(int bodyStart)
		{
			passed = true;
			body = new byte[held.Length - bodyStart];
			Array.Copy(held, bodyStart, body, 0, body.Length);
			held = EmptyBytes.hmj;
			return true;
		}

		// a first line of the form "Name:" (RFC 5322 field name: printable ASCII but ':' and space); a partial first line
		// counts while it is all name characters
		private static bool StartsWithHeaderName(byte[] data, int lineLength)
		{
			for (int i = 0; i < lineLength; i++)
			{
				byte b = data[i];
				if (b == ':')
				{
					return i > 0;
				}
				if (b <= 32 || b >= 127)
				{
					return false;
				}
			}
			return lineLength == data.Length && lineLength < 1000;
		}

		private void ReadHeaders(string headers)
		{
			foreach (string line in headers.Replace("\r", "").Split('\n'))
			{
				int colon = line.IndexOf(':');
				if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
				{
					base64 = line.Substring(colon + 1).Trim().Equals("base64", StringComparison.OrdinalIgnoreCase);
				}
			}
		}
	}

	internal sealed partial class Base64Decoder
	{
		private string base64Pending = "";

		// The Base64 decoding that the CMS decryptors and MimeContentDecoder ask of it (Decode is its quoted-printable side):
		// the whole 4-character groups of the text so far, line breaks and other bytes outside the alphabet skipped, the rest
		// kept for the next call (the callers settle it)
		public byte[] Y(byte[] data, int offset, int count)
		{
			StringBuilder text = new StringBuilder(base64Pending);
			for (int i = offset; i < offset + count; i++)
			{
				char c = (char)data[i];
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=')
				{
					text.Append(c);
				}
			}
			int whole = text.Length / 4 * 4;
			base64Pending = text.ToString(whole, text.Length - whole);
			return Convert.FromBase64String(text.ToString(0, whole));
		}
	}

	internal partial class CmsStreamFilter
	{
		// Whether a message's first block is Base64 text rather than DER (CmsDecryptor and CmsDecryptor2 sniff it so before
		// decoding): it does not start with a SEQUENCE tag and its bytes are all of the Base64 alphabet or line breaks (the
		// callers settle it)
		public static bool U(byte[] data, int offset, int length)
		{
			if (length <= 0 || data[offset] == 0x30)
			{
				return false;
			}
			for (int i = offset; i < offset + length; i++)
			{
				char c = (char)data[i];
				if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=' || c == '\r' || c == '\n' || c == ' ' || c == '\t'))
				{
					return false;
				}
			}
			return true;
		}

		// The content cipher's name from its OID (CmsDecryptor2's recipient report): AlgorithmOidMap's name, with "CBC" and the
		// key size for RC2 when its parameters give one, as SmimeMessageBuilder.GetCipherName names its ciphers
		public static string Y(string oid, int keySize)
		{
			string name = AlgorithmOidMap.ToName(oid);
			if (keySize > 0 && name.Equals("RC2"))
			{
				name += "CBC" + keySize;
			}
			return name;
		}
	}
}
