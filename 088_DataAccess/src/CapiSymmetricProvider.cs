using System;
using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// The symmetric provider over Windows CryptoAPI that CryptoService makes for provider type 1 (held by no part):
	/// the block padding that the native ciphers add and remove (TripleDesCipher), as 087's
	/// readable twin BCryptCipher's AddPadding and RemovePadding. Its instance side (t, Xe, ...) is not defined here.
	/// </summary>
	internal partial class CapiSymmetricProvider
	{
		/// <summary>count padding bytes written at offset: PKCS7 with 3 bytes writes 03 03 03.</summary>
		public static void Y(byte[] buffer, int offset, int count, PaddingMode padding)
		{
			if (count > 0)
			{
				switch (padding)
				{
					case PaddingMode.ISO10126:
						RandomNumberGenerator.Fill(new Span<byte>(buffer, offset, count - 1));
						buffer[offset + count - 1] = (byte)(count & 0xFF);
						break;
					case PaddingMode.ANSIX923:
						Array.Clear(buffer, offset, count - 1);
						buffer[offset + count - 1] = (byte)(count & 0xFF);
						break;
					case PaddingMode.Zeros:
						Array.Clear(buffer, offset, count);
						break;
					case PaddingMode.PKCS7:
						for (int index = 0; index < count; index++)
						{
							buffer[offset + index] = (byte)(count & 0xFF);
						}
						break;
				}
			}
		}

		/// <summary>
		/// The count bytes at offset without their padding: the last byte gives its length (zeros padding strips every
		/// trailing zero); a length beyond the data is refused.
		/// </summary>
		public static byte[] p(byte[] buffer, int offset, int count, PaddingMode padding)
		{
			int padLength = 0;
			if (count > 0)
			{
				switch (padding)
				{
					case PaddingMode.ISO10126:
					case PaddingMode.ANSIX923:
					case PaddingMode.PKCS7:
						padLength = buffer[offset + count - 1];
						break;
					case PaddingMode.Zeros:
						while (count > padLength && buffer[offset + count - padLength - 1] == 0)
						{
							padLength++;
						}
						break;
				}
				if (padLength > count)
				{
					throw new EdiException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
				}
			}
			byte[] result = new byte[count - padLength];
			Array.Copy(buffer, offset, result, 0, result.Length);
			return result;
		}
	}
}
