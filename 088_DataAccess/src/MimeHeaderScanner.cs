using System;
using System.Text;

namespace DataAccess
{
	// Where MimeContentDecoder (and CmsDecryptor) put the bytes they decode: a piece of content and whether it is the last;
	// tW and tL are MimeContentDecoder's two outputs (chosen by its alternate-output flag), tu CmsDecryptor's. No
	// implementer is in the repo; the callers settle the members.
	internal interface ContentOutput
	{
		void tW(byte[] data, int offset, int count, bool last);
		void tL(byte[] data, int offset, int count, bool last);
		void tu(byte[] data, int offset, int count, bool last);
	}

	// The scanner that MimeContentDecoder, CmsDecryptor and CmsDecryptor2 run over the first bytes of a message (the callers
	// settle it): it holds the start back until it knows whether the message begins with MIME headers (lines "Name: value"
	// up to a blank line) or a PEM line ("-----BEGIN ...-----"), drops them, and then lets the bytes pass. C(data, offset,
	// count) is true when the caller must take f()/n()/i() (the bytes to use, their offset and count; a count of 0 while
	// it still holds the start back) instead of its own; C() tells whether the content is base64 (PEM, or the headers' base64
	// transfer encoding); a() gives the bytes still held back at the end (null when none), which then pass unchanged.
	// A PEM footer ("-----END") and what follows it are dropped.
	internal sealed class MimeHeaderScanner
	{
		private const int MaxHeaderBytes = 65536;
		private byte[] held = new byte[0];
		private bool done;
		private bool pem;
		private bool pemEnded;
		private bool base64;
		private byte[] data = new byte[0];
		private int offset;
		private int count;

		public bool C(byte[] input, int inputOffset, int inputCount)
		{
			if (done)
			{
				return pem && TrimPemFooter(input, inputOffset, inputCount);
			}
			byte[] all = new byte[held.Length + inputCount];
			Array.Copy(held, all, held.Length);
			Array.Copy(input, inputOffset, all, held.Length, inputCount);
			held = all;
			int start = 0;
			while (start < all.Length && (all[start] == 13 || all[start] == 10 || all[start] == 32 || all[start] == 9))
			{
				start++;
			}
			int bodyStart;
			if (StartsWith(all, start, "-----BEGIN"))
			{
				int eol = Array.IndexOf(all, (byte)10, start);
				if (eol < 0)
				{
					return HoldOrPass(all);
				}
				pem = base64 = true;
				bodyStart = eol + 1;
			}
			else if (LooksLikeHeader(all, start))
			{
				int end = FindBlankLine(all, start, out int blankLength);
				if (end < 0)
				{
					return HoldOrPass(all);
				}
				string headers = Encoding.ASCII.GetString(all, start, end - start).ToLowerInvariant();
				base64 = headers.Contains("content-transfer-encoding: base64") || headers.Contains("content-transfer-encoding:base64");
				bodyStart = end + blankLength;
			}
			else
			{
				bodyStart = 0;
			}
			done = true;
			held = new byte[0];
			Set(all, bodyStart, all.Length - bodyStart);
			if (pem)
			{
				TrimPemFooter(data, offset, count);
			}
			return true;
		}

		// whether the content is base64 (PEM, or the headers' transfer encoding)
		public bool C() { return base64; }

		// the bytes to use, their offset and their count after C(data, offset, count) returned true
		public byte[] f() { return data; }

		public int n() { return offset; }

		public int i() { return count; }

		// the bytes still held back when the input ends (null when none): they pass on as they are
		public byte[] a()
		{
			if (done || held.Length == 0)
			{
				done = true;
				return null;
			}
			done = true;
			byte[] rest = held;
			held = new byte[0];
			return rest;
		}

		private bool HoldOrPass(byte[] all)
		{
			if (all.Length < MaxHeaderBytes)
			{
				Set(all, 0, 0);
				return true;
			}
			done = true;
			held = new byte[0];
			Set(all, 0, all.Length);
			return true;
		}

		// keeps what comes before a PEM footer; true when the caller must take f()/n()/i()
		private bool TrimPemFooter(byte[] input, int inputOffset, int inputCount)
		{
			if (pemEnded)
			{
				Set(input, inputOffset, 0);
				return true;
			}
			for (int k = inputOffset; k < inputOffset + inputCount; k++)
			{
				if (input[k] == (byte)'-')
				{
					pemEnded = true;
					Set(input, inputOffset, k - inputOffset);
					return true;
				}
			}
			Set(input, inputOffset, inputCount);
			return true;
		}

		private void Set(byte[] bytes, int bytesOffset, int bytesCount)
		{
			data = bytes;
			offset = bytesOffset;
			count = bytesCount;
		}

		private static bool StartsWith(byte[] bytes, int at, string prefix)
		{
			if (bytes.Length - at < prefix.Length)
			{
				return false;
			}
			for (int k = 0; k < prefix.Length; k++)
			{
				if (bytes[at + k] != prefix[k])
				{
					return false;
				}
			}
			return true;
		}

		// a header name (letters, digits, '-') and a colon before any blank or line end
		private static bool LooksLikeHeader(byte[] bytes, int at)
		{
			int k = at;
			while (k < bytes.Length && (char.IsLetterOrDigit((char)bytes[k]) || bytes[k] == (byte)'-'))
			{
				k++;
			}
			return k > at && k < bytes.Length && bytes[k] == (byte)':';
		}

		// the offset of the blank line that ends the headers (CR LF CR LF or LF LF), -1 when it has not come yet
		private static int FindBlankLine(byte[] bytes, int at, out int length)
		{
			for (int k = at; k < bytes.Length - 1; k++)
			{
				if (bytes[k] == 10 && bytes[k + 1] == 10)
				{
					length = 2;
					return k;
				}
				if (k < bytes.Length - 3 && bytes[k] == 13 && bytes[k + 1] == 10 && bytes[k + 2] == 13 && bytes[k + 3] == 10)
				{
					length = 4;
					return k;
				}
			}
			length = 0;
			return -1;
		}
	}

	internal sealed partial class Base64Decoder
	{
		private readonly StringBuilder quads = new StringBuilder();

		// MimeContentDecoder's and the CMS decryptors' base64 decoding of a message piece by piece (the callers settle it):
		// the base64 characters are kept (line breaks and other characters skipped), whole groups of four are decoded and
		// an unfinished group waits for the next piece
		public byte[] Y(byte[] input, int inputOffset, int inputCount)
		{
			for (int k = inputOffset; k < inputOffset + inputCount; k++)
			{
				char c = (char)input[k];
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=')
				{
					quads.Append(c);
				}
			}
			int whole = quads.Length - quads.Length % 4;
			if (whole == 0)
			{
				return new byte[0];
			}
			string text = quads.ToString(0, whole);
			quads.Remove(0, whole);
			return Convert.FromBase64String(text);
		}
	}
}
