namespace DataAccess
{
	/// <summary>
	/// ByteBuilder's members under the names the protocol components call them by, one line each over its own: the
	/// charset of its texts (SetCharset), its content replaced by bytes or by a text (SetBytes, Reset: the digest
	/// authenticator starts its header again so), its length, a byte appended, the bytes from one index up to another
	/// (GetRange, as SshChannel reads a line before its delimiter) or from an index on (GetTail), those bytes removed
	/// (RemoveRange, the consumed start of SshChannel's buffer), a byte sequence's first index, a byte at an index, its
	/// content as bytes, its backing array (read with its length) and as a text in its charset (GetString, ToText).
	/// </summary>
	internal partial class ByteBuilder
	{
		public void SetCharset(string name) { x(name); }

		public ByteBuilder SetBytes(byte[] bytes) { Clear(); C(bytes); return this; }

		public void Reset(string text) { Clear(); l(text); }

		public int Length() { return GetLength(); }

		public void AppendByte(byte value) { WriteByte(value); }

		public byte[] GetRange(int start, int end) { byte[] range = new byte[end - start]; System.Array.Copy(data, start, range, 0, range.Length); return range; }

		public byte[] GetTail(int start) { return mx(start); }

		public ByteBuilder RemoveRange(int start, int end) { a(start, end); return this; }

		public int IndexOf(byte[] pattern) { return o(pattern); }

		public int ByteAt(int index) { return z(index); }

		public byte[] GetBytes() { return g(); }

		public byte[] GetBuffer() { return q(); }

		public string GetString() { return C(); }

		public string ToText() { return C(); }
	}
}
