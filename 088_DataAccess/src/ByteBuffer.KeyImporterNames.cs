using System.Globalization;
using System.Text;

namespace DataAccess
{
	/// <summary>ByteBuffer (DigestState) under the short names ProtectedKeyImporter calls it by as its token and S-expression builder.</summary>
	internal partial class ByteBuffer
	{
		/// <summary>Appends a character: EncodeKey's brackets and colons.</summary>
		public void PH(char c) { AppendByte((byte)c); }

		/// <summary>Appends a text: EncodeKey's element names ("3:rsa(1:n").</summary>
		public void Py(string text) { AppendBytes(Encoding.Latin1.GetBytes(text)); }

		/// <summary>Appends a number in decimal: EncodeKey's length prefixes before ':'.</summary>
		public void PB(int value) { Py(value.ToString(CultureInfo.InvariantCulture)); }

		/// <summary>Appends the first count bytes: EncodeKey's values, the IV's encrypted data after it.</summary>
		public void p(byte[] bytes, int count) { AppendRange(bytes, 0, count); }

		/// <summary>Appends one byte: the parser's token characters and escapes.</summary>
		public void Pr(byte value) { AppendByte(value); }

		/// <summary>Appends the first count characters of a text, one byte each: EncodeKey's protected-at and extra elements after their lengths.</summary>
		public void Y(string text, int count) { AppendBytes(Encoding.Latin1.GetBytes(text.Substring(0, count))); }

		/// <summary>The content read as a decimal number: the parser's length prefix before ':' (it rejects a negative one).</summary>
		public int x() { return int.Parse(GetText(), CultureInfo.InvariantCulture); }

		/// <summary>Replaces the content with count bytes from offset: the parser's token becomes the raw bytes after a length prefix.</summary>
		public void x(byte[] bytes, int offset, int count) { Assign(bytes, offset, count); }

		/// <summary>Replaces the content with the first count bytes: the IV in front of the encrypted data, the checksum.</summary>
		public void S(byte[] bytes, int count) { Assign(bytes, 0, count); }

		/// <summary>Lower-cases the content (ASCII): the parser compares names and curve names with lower-case texts after it.</summary>
		public void b()
		{
			for (int i = 0; i < length; i++)
			{
				if (data[i] >= 'A' && data[i] <= 'Z')
				{
					data[i] = (byte)(data[i] + 32);
				}
			}
		}

		/// <summary>Whether the content is the text: the parser's names ("rsa", "protected", "nist p-256").</summary>
		public bool Pe(string text) { return C() == text; }

		/// <summary>The content as text: the parser's names and values.</summary>
		public string C() { return GetText(); }

		/// <summary>Replaces the content with another buffer's: PublicKeyEncryptedSessionPacket's session key becomes the checked key data.</summary>
		public void Pu(ByteBuffer other) { Assign(other.data, 0, other.length); }

		/// <summary>The byte at an index: LoadEccPoint tests a point's 0x40 prefix.</summary>
		public byte Ps(int index) { return data[index]; }

		/// <summary>Whether the content is the first count bytes: DecryptProtectedSecret compares the checksum.</summary>
		public bool n(byte[] bytes, int count) { return length == count && System.MemoryExtensions.SequenceEqual(new System.ReadOnlySpan<byte>(data, 0, length), new System.ReadOnlySpan<byte>(bytes, 0, count)); }
	}
}
