using System;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// A growable byte buffer. q() is the backing array (it can be longer than the content), g()
	/// and getBytes() a copy of the content, U() its length. Ranges given as (start, end) end before
	/// end. x(charset) sets the charset that C() and GetText() decode with; x() empties the buffer.
	/// </summary>
	internal partial class ByteBuilder
	{
		private byte[] data;
		private int length;
		private string charset = "UTF-8";

		public ByteBuilder() : this(64) { }

		public ByteBuilder(int a) { data = new byte[Math.Max(a, 1)]; }

		private void Grow(int extra)
		{
			if (length + extra > data.Length)
			{
				Array.Resize(ref data, Math.Max(data.Length * 2, length + extra));
			}
		}

		public void Write(byte[] a, int b, int c)
		{
			Grow(c);
			Array.Copy(a, b, data, length, c);
			length += c;
		}

		public void WriteByte(int a) { Grow(1); data[length++] = (byte) a; }
		public void f(byte a) { WriteByte(a); }
		public void D(int a) { WriteByte(a); }
		public void Append(byte[] a, int b, int c) { Write(a, b, c); }
		public void Append(byte[] a) { C(a); }

		/// <summary>The first position from start (below end) where the pattern begins in the data, or -1.</summary>
		public static int x(byte[] data, byte[] pattern, int start, int end)
		{
			for (int i = start; i + pattern.Length <= end; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j]) j++;
				if (j == pattern.Length) return i;
			}
			return -1;
		}

		/// <summary>Whether two byte arrays hold the same bytes (StringUtil2.z).</summary>
		public static bool AreEqual(byte[] a, byte[] b) { return StringUtil2.z(a, b); }

		/// <summary>Whether the bytes end with the suffix.</summary>
		public static bool n(byte[] data, byte[] suffix)
		{
			if (data.Length < suffix.Length) return false;
			for (int i = 0; i < suffix.Length; i++)
			{
				if (data[data.Length - suffix.Length + i] != suffix[i]) return false;
			}
			return true;
		}
		public void appendByte(byte a) { WriteByte(a); }
		public void Append(byte a) { WriteByte(a); }
		public ByteBuilder C(byte[] a) { Write(a, 0, a.Length); return this; }
		public void S(byte[] a, int b, int c) { Write(a, b, c - b); }
		public void AppendRange(byte[] a, int b, int c) { Write(a, b, c - b); }
		public ByteBuilder l(string a) { return C(Encoding.GetEncoding(charset).GetBytes(a)); }
		/// <summary>Appends the text in the builder's charset (the digest texts of the HTTP authentication).</summary>
		public ByteBuilder Append(string a) { l(a); return this; }

		public int U() { return length; }
		public int GetLength() { return length; }
		public byte[] q() { return data; }
		public byte[] g() { byte[] r = new byte[length]; Array.Copy(data, r, length); return r; }
		public byte[] getBytes() { return g(); }
		public byte[] ToArray() { return g(); }
		/// <summary>Copy of the content from index a to the end.</summary>
		public byte[] mx(int a) { byte[] r = new byte[length - a]; Array.Copy(data, a, r, 0, r.Length); return r; }

		public void R() { length = 0; }
		public void x() { length = 0; }
		public void Clear() { length = 0; }
		public void x(string a) { charset = a; }

		/// <summary>Removes the bytes from index a up to index b.</summary>
		public void a(int a, int b) { Array.Copy(data, b, data, a, length - b); length -= b - a; }

		/// <summary>Index of a byte sequence from index b, or -1; p looks only before index c.</summary>
		public int i(byte[] a, int b) { return p(a, b, length); }
		/// <summary>The index of the first occurrence of the bytes (-1 when absent).</summary>
		public int o(byte[] a) { return i(a, 0); }
		/// <summary>The byte at the index.</summary>
		public int z(int a) { return data[a]; }
		/// <summary>Whether the data starts with the prefix (as n tells whether it ends with a suffix).</summary>
		public static bool o(byte[] data, byte[] prefix)
		{
			if (data == null || prefix == null || data.Length < prefix.Length)
			{
				return false;
			}
			for (int k = 0; k < prefix.Length; k++)
			{
				if (data[k] != prefix[k])
				{
					return false;
				}
			}
			return true;
		}
		public int p(byte[] a, int b, int c)
		{
			int found = data.AsSpan(b, Math.Min(c, length) - b).IndexOf(a);
			return found < 0 ? -1 : found + b;
		}

		public bool StartsWith(byte[] a) { return length >= a.Length && data.AsSpan(0, a.Length).SequenceEqual(a); }

		public string C() { return Encoding.GetEncoding(charset).GetString(data, 0, length); }
		public string GetText() { return C(); }
	}
}
