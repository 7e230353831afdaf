using System;
using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// A growable byte buffer that the parameter, key and state holders of the driver keep their values in
	/// (text is held as UTF-8). v() wipes the bytes, for key material.
	/// </summary>
	internal sealed partial class ByteBuffer
	{
		private byte[] data = new byte[0];
		private int length;

		/// <summary>The number of bytes held.</summary>
		public int a()
		{
			return length;
		}

		/// <summary>A copy of the bytes held (a key component as the RSA parameters take it).</summary>
		public byte[] e()
		{
			byte[] bytes = new byte[length];
			Buffer.BlockCopy(data, 0, bytes, 0, length);
			return bytes;
		}

		public string GetString()
		{
			return Encoding.UTF8.GetString(data, 0, length);
		}

		public void SetString(string text)
		{
			Clear();
			Append(text);
		}

		/// <summary>The first count characters of text.</summary>
		public void SetString(string text, int count)
		{
			SetString(text == null ? null : text.Substring(0, Math.Min(count, text.Length)));
		}

		public void SetStrings(string first, string second)
		{
			Clear();
			Append(first);
			Append(second);
		}

		public void Append(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			EnsureCapacity(length + bytes.Length);
			Buffer.BlockCopy(bytes, 0, data, length, bytes.Length);
			length += bytes.Length;
		}

		public void EnsureCapacity(int capacity)
		{
			if (data.Length < capacity)
			{
				Array.Resize(ref data, Math.Max(capacity, data.Length * 2));
			}
		}

		public void Clear()
		{
			length = 0;
		}

		/// <summary>Overwrites the bytes with zeros and empties the buffer.</summary>
		public void v()
		{
			Array.Clear(data, 0, data.Length);
			length = 0;
		}

		public static int Compare(string a, string b)
		{
			return string.CompareOrdinal(a, b);
		}

		public static int CompareIgnoreCase(string a, string b)
		{
			return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}
}
