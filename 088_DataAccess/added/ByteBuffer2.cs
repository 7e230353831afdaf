using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// A growable byte buffer that the protocol components use for both bytes and text: each character of a text is
	/// one byte (ISO-8859-1), so binary content read as text and written back keeps its bytes.
	/// M(text) sets the content, x(text)/qN(text) append text, M() gives the bytes and f() the text, k() the
	/// length, l() clears it.
	/// </summary>
	internal sealed partial class ByteBuffer2
	{
		private static readonly Encoding TextEncoding = Encoding.Latin1;

		private byte[] data = new byte[0];
		private int length;

		public ByteBuffer2()
		{
		}

		/// <summary>Replaces the content with the text.</summary>
		public void M(string text)
		{
			l();
			x(text);
		}

		/// <summary>The content as bytes.</summary>
		public byte[] M()
		{
			byte[] r = new byte[length];
			Array.Copy(data, r, length);
			return r;
		}

		/// <summary>The content as text.</summary>
		public string f()
		{
			return TextEncoding.GetString(data, 0, length);
		}

		/// <summary>Decodes the content from base64 in place (a token or parameter received in its text form).</summary>
		public void o()
		{
			b(Convert.FromBase64String(f()));
		}

		/// <summary>Empties the buffer.</summary>
		public void l()
		{
			length = 0;
		}

		/// <summary>The number of bytes held.</summary>
		public int k()
		{
			return length;
		}

		/// <summary>Appends the first count bytes.</summary>
		public void n(byte[] bytes, int count)
		{
			Grow(count);
			Array.Copy(bytes, 0, data, length, count);
			length += count;
		}

		/// <summary>Appends the text.</summary>
		public void x(string text)
		{
			if (text != null)
			{
				q(TextEncoding.GetBytes(text));
			}
		}

		public void qN(string text)
		{
			x(text);
		}

		/// <summary>Appends the bytes.</summary>
		public void q(byte[] bytes)
		{
			if (bytes != null)
			{
				n(bytes, bytes.Length);
			}
		}

		/// <summary>Replaces the content with the first count bytes.</summary>
		public void a(byte[] bytes, int count)
		{
			l();
			n(bytes, count);
		}

		/// <summary>Replaces the content with the bytes.</summary>
		public void b(byte[] bytes)
		{
			l();
			q(bytes);
		}

		/// <summary>Appends the content of another buffer.</summary>
		public void ub(ByteBuffer2 other)
		{
			n(other.data, other.length);
		}

		/// <summary>Appends a number as text.</summary>
		public void R(int value)
		{
			x(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>Appends a character.</summary>
		public void V(char c)
		{
			x(c.ToString());
		}

		/// <summary>Appends one byte.</summary>
		public void g(byte b)
		{
			Grow(1);
			data[length++] = b;
		}

		/// <summary>Replaces the content with the first count characters of the text.</summary>
		public void E(string text, int count)
		{
			M(text.Substring(0, count));
		}

		/// <summary>Whether the content equals the first count bytes.</summary>
		public bool T(byte[] bytes, int count)
		{
			if (count != length)
			{
				return false;
			}
			for (int i = 0; i < count; i++)
			{
				if (data[i] != bytes[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Whether the content equals the bytes.</summary>
		public bool uR(byte[] bytes)
		{
			if (bytes == null || bytes.Length != length)
			{
				return false;
			}
			for (int i = 0; i < length; i++)
			{
				if (data[i] != bytes[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Whether the text starts with the given text.</summary>
		public bool uq(string prefix)
		{
			return f().StartsWith(prefix, StringComparison.Ordinal);
		}

		/// <summary>Whether the text ends with the given text.</summary>
		public bool ux(string suffix)
		{
			return f().EndsWith(suffix, StringComparison.Ordinal);
		}

		/// <summary>The position of a character in the text, or -1.</summary>
		public int uo(char c)
		{
			return f().IndexOf(c);
		}

		/// <summary>Drops the first count bytes (those consumed).</summary>
		public void qR(int count)
		{
			Array.Copy(data, count, data, 0, length - count);
			length -= count;
		}

		/// <summary>The bytes from the given position to the end.</summary>
		public byte[] qx(int start)
		{
			byte[] r = new byte[length - start];
			Array.Copy(data, start, r, 0, r.Length);
			return r;
		}

		/// <summary>The position of a text in the content, or -1.</summary>
		public int uC(string text)
		{
			return f().IndexOf(text, StringComparison.Ordinal);
		}

		/// <summary>Keeps the content from the given position on.</summary>
		public void S(int start)
		{
			qR(start);
		}

		/// <summary>Keeps the content from start up to (not including) end.</summary>
		public void h(int start, int end)
		{
			length = end;
			qR(start);
		}

		/// <summary>Drops the quote character that starts and ends the content.</summary>
		public void uV(char quote)
		{
			if (length >= 2 && data[0] == (byte) quote && data[length - 1] == (byte) quote)
			{
				h(1, length - 1);
			}
		}

		public string GetText() { return f(); }
		public void SetText(string text) { M(text); }
		/// <summary>Whether the content is that text (exactly, or ignoring case).</summary>
		public bool IsEqual(string text) { return f() == text; }
		public bool EqualsIgnoreCase(string text) { return string.Equals(f(), text, StringComparison.OrdinalIgnoreCase); }
		/// <summary>The ordinal order of two texts.</summary>
		public static int Compare(string a, string b) { return StringUtil3.Compare(a, b); }
		public void Append(string text) { x(text); }
		public void AppendChar(char c) { V(c); }
		public void Clear() { l(); }
		public int GetLength() { return k(); }
		public int Length { get { return k(); } }

		public override string ToString()
		{
			return f();
		}

		private void Grow(int count)
		{
			if (length + count > data.Length)
			{
				byte[] n = new byte[Math.Max(data.Length * 2, length + count)];
				Array.Copy(data, n, length);
				data = n;
			}
		}
	}
}
