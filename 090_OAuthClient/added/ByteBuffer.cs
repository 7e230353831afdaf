using System;
using System.Globalization;
using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// A growing run of bytes that protocol and crypto code also reads as text (UTF-8). Positions
	/// and lengths count bytes.
	/// </summary>
	internal partial class ByteBuffer
	{
		private byte[] data = new byte[16];
		private int length;

		private void Ensure(int size)
		{
			if (size > this.data.Length)
			{
				Array.Resize(ref this.data, Math.Max(size, this.data.Length * 2));
			}
		}

		private void Append(byte[] bytes, int offset, int count)
		{
			this.Ensure(this.length + count);
			Array.Copy(bytes, offset, this.data, this.length, count);
			this.length += count;
		}

		private void Append(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
			this.Append(bytes, 0, bytes.Length);
		}

		// Reading.
		public int N() { return this.length; }
		public int Length() { return this.length; }
		public byte[] u()
		{
			byte[] copy = new byte[this.length];
			Array.Copy(this.data, copy, this.length);
			return copy;
		}
		public string P() { return Encoding.UTF8.GetString(this.data, 0, this.length); }
		public string GetText() { return this.P(); }
		public override string ToString() { return this.P(); }
		/// <summary>The byte at the index, as a character.</summary>
		public char SH(int index) { return (char)this.data[index]; }
		/// <summary>The bytes from the offset to the end.</summary>
		public byte[] SK(int offset)
		{
			byte[] copy = new byte[this.length - offset];
			Array.Copy(this.data, offset, copy, 0, copy.Length);
			return copy;
		}
		public byte[] Sd(int offset) { return this.SK(offset); }
		public string SubstringFrom(int offset) { return Encoding.UTF8.GetString(this.data, offset, this.length - offset); }
		public int x() { return int.Parse(this.P().Trim(), CultureInfo.InvariantCulture); }
		public long W() { return long.Parse(this.P().Trim(), CultureInfo.InvariantCulture); }

		// Setting.
		public void o() { this.length = 0; }
		public void Clear() { this.length = 0; }
		public void o(byte[] bytes, int count) { this.P(bytes, count); }
		public void P(byte[] bytes, int count)
		{
			this.length = 0;
			this.Append(bytes, 0, count);
		}
		public void Su(byte[] bytes) { this.P(bytes, bytes.Length); }
		public void B(string text)
		{
			this.length = 0;
			this.Append(text);
		}
		public void Assign(string text) { this.B(text); }
		/// <summary>Sets the text to the first count characters of the value.</summary>
		public void rr(string text, int count) { this.B(text.Substring(0, Math.Min(count, text.Length))); }

		// Appending.
		public void S(string text) { this.Append(text); }
		public void SO(string text) { this.Append(text); }
		public void AppendChar(char c) { this.Append(c.ToString()); }
		public void AppendLong(long value) { this.Append(value.ToString(CultureInfo.InvariantCulture)); }
		public void j(long value) { this.AppendLong(value); }
		public void AppendFormat(string format, params object[] args) { this.Append(string.Format(CultureInfo.InvariantCulture, format, args)); }
		public void Y(int value)
		{
			this.Ensure(this.length + 1);
			this.data[this.length++] = (byte)value;
		}
		public void F(byte value) { this.Y(value); }
		public void r(byte[] bytes, int count) { this.Append(bytes, 0, count); }
		public void H(byte[] bytes) { this.Append(bytes, 0, bytes.Length); }
		public void SL(ByteBuffer other) { this.Append(other.data, 0, other.length); }

		// Editing in place.
		/// <summary>Keeps the bytes from start up to end.</summary>
		public void a(int start, int end)
		{
			Array.Copy(this.data, start, this.data, 0, end - start);
			this.length = end - start;
		}
		public void Slice(int start, int end) { this.a(start, end); }
		/// <summary>Removes the first count bytes.</summary>
		public void SM(int count) { this.a(Math.Min(count, this.length), this.length); }
		/// <summary>Sets the length; new bytes are zero.</summary>
		public void Sn(int size)
		{
			this.Ensure(size);
			if (size > this.length)
			{
				Array.Clear(this.data, this.length, size - this.length);
			}
			this.length = size;
		}
		/// <summary>Replaces every occurrence of a text.</summary>
		public void F(string oldValue, string newValue) { this.B(this.P().Replace(oldValue, newValue)); }
		public void l() { this.B(this.P().ToUpperInvariant()); }
		public void M() { this.B(this.P().TrimEnd()); }

		// Comparing and searching.
		public bool i(string text) { return this.P() == text; }
		public bool IsEqual(string text) { return this.i(text); }
		public bool q(string text) { return string.Equals(this.P(), text, StringComparison.OrdinalIgnoreCase); }
		public bool SS(string text) { return this.P().StartsWith(text, StringComparison.Ordinal); }
		public bool SX(string text) { return this.P().EndsWith(text, StringComparison.Ordinal); }
		public bool SP(string text) { return this.P().IndexOf(text, StringComparison.Ordinal) >= 0; }
		public int SC(string text) { return this.P().IndexOf(text, StringComparison.Ordinal); }
		public int SA(char c) { return Array.IndexOf(this.data, (byte)c, 0, this.length); }
		public int k(string text, int start) { return this.P().IndexOf(text, start, StringComparison.Ordinal); }
		/// <summary>True when the bytes are the first count bytes of the array.</summary>
		public bool c(byte[] bytes, int count)
		{
			if (count != this.length)
			{
				return false;
			}
			for (int n = 0; n < count; n++)
			{
				if (bytes[n] != this.data[n])
				{
					return false;
				}
			}
			return true;
		}
	}
}
