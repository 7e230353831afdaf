using System;

namespace SqlFunctions
{
	/// <summary>
	/// ByteUtility's encoding helpers that CryptoHelpers calls. The encoding code 8 is hex, as the callers
	/// settle it: RsaSigner and SymmetricCipher check IsHexString and an even length before H(8, ...), and CryptoHelpers maps
	/// its second output format to it. Other codes are refused.
	/// </summary>
	internal static partial class ByteUtility
	{
		// CryptoHelpers.StoreEncodedBlock, HttpClientCore's request-body log: count bytes from offset as hex text; no twin has
		// the flag, and both callers pass true: true gives upper-case digits, false lower-case
		public static byte[] X(int code, byte[] data, int offset, int count, bool upperCase)
		{
			CheckHex(code);
			string hex = Convert.ToHexString(data, offset, count);
			return vL(upperCase ? hex : hex.ToLowerInvariant());
		}

		// CryptoHelpers.StoreHexDecoded, SymmetricCipher's salt: hex text (as bytes) decoded
		public static byte[] H(int code, byte[] text)
		{
			return s(code, text, 0, text.Length);
		}

		// CryptoHelpers.StoreSlice (SymmetricCipher decrypting hex input chunk by chunk): count hex characters from offset decoded
		public static byte[] s(int code, byte[] text, int offset, int count)
		{
			CheckHex(code);
			return Convert.FromHexString(System.Text.Encoding.ASCII.GetString(text, offset, count));
		}

		// CryptoHelpers.StoreEncodedBlock, MimeParser, TransferCore: the text of bytes, UTF-8 (the reverse of vf)
		public static string vK(byte[] data)
		{
			return System.Text.Encoding.UTF8.GetString(data);
		}

		// HashComputer.ProcessStream: count bytes of a buffer from offset, a copy (SubArray)
		public static byte[] Slice(byte[] value, int offset, int count)
		{
			return SubArray(value, offset, count);
		}

		private static void CheckHex(int code)
		{
			if (code != 8)
			{
				throw new CngException(500, "Unsupported encoding format.");
			}
		}
	}
}
