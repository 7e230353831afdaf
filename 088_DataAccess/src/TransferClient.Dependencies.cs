using System.Security.Cryptography;

namespace DataAccess
{
	// TransferClient's calls on its own kind (twin: 087's TransferCore, which sits on HttpClientCore)
	internal abstract partial class TransferClient
	{
		// 087's HttpClientCore.GetBytesTransferred: the bytes of the current transfer (eX hands each body whole, so the total
		// of the response; EmptyBytes.M() is the kept error, hence new)
		protected internal new long M() { return cjm[1].l; }
	}

	// TransferClient's download stream while it decrypts (087's DecryptingStream): what is written to it goes through the
	// transform to the stream it wraps; LB() writes the final block (FinishDecryption)
	internal sealed class CryptoStream : DataStream
	{
		private readonly System.Security.Cryptography.CryptoStream crypto;

		public CryptoStream(DataStream target, ICryptoTransform transform)
			: this(new System.Security.Cryptography.CryptoStream((System.IO.Stream) target, transform, CryptoStreamMode.Write, true))
		{
		}

		private CryptoStream(System.Security.Cryptography.CryptoStream crypto) : base(crypto) { this.crypto = crypto; }

		public void LB() { if (!crypto.HasFlushedFinalBlock) crypto.FlushFinalBlock(); }
	}

	internal partial class DataStream
	{
		// the System.IO.Stream it wraps (087's IDataStream.U): TransferClient seeks its upload stream on it
		public System.IO.Stream C { get { return InnerStream; } }

		// whether it can seek (TransferClient's GetUploadPosition)
		public bool LK() { return InnerStream != null && InnerStream.CanSeek; }
	}

	internal static partial class CryptoFactory
	{
		// the hash of a name (TransferClient's ComputeHash: mode 1 .NET, 2 FIPS, 3 the platform's; all .NET's here, as LK)
		public static HashAlgorithm LV(string name, int mode) { return i(name); }

		// the cipher's IV and key, its block and key size in bits
		public static void w(SymmetricAlgorithm algorithm, byte[] iv) { algorithm.IV = iv; }

		public static void D(SymmetricAlgorithm algorithm, byte[] key) { algorithm.Key = key; }

		public static int Y(SymmetricAlgorithm algorithm) { return algorithm.BlockSize; }

		public static int V(SymmetricAlgorithm algorithm) { return algorithm.KeySize; }

		// PBKDF2 (TransferClient's EncryptionPasswordKDF 1: 1000 iterations of "HMACSHA256")
		public static byte[] U(int iterations, string prf, byte[] password, byte[] salt, int length)
		{
			HashAlgorithmName hash = new HashAlgorithmName(prf.ToUpperInvariant().Replace("HMAC", ""));
			return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, hash, length);
		}
	}

	internal partial class ByteBuffer
	{
		// its array (the first R() bytes are its content): TransferClient hashes it and reads a fragment into it
		public byte[] T() { return data; }

		// drops the first count bytes (the ones a cipher has taken)
		public void PI(int count) { RemoveRange(0, count); }

		// makes it count bytes long (a fragment about to be read into T())
		public void PG(int count)
		{
			if (data.Length < count) System.Array.Resize(ref data, count);
			length = count;
		}

		// a copy of its bytes from offset on
		public byte[] PL(int offset) { return Copy(data, offset, length - offset); }
	}

	internal sealed partial class ByteBuffer2
	{
		// the text from index on (TransferClient's Range end and path tail)
		public string uY(int start) { return f().Substring(start); }

		// the number it holds (a Range's start and end)
		public long D() { return long.Parse(f().Trim(), System.Globalization.CultureInfo.InvariantCulture); }

		// appends a number (the "bytes=start-end" of a Range header)
		public void a(long value) { x(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}

	// TransferClient's request headers: the name (Y, f), the text value (i, V) and a number value (U, q; JOSE kind 1, as-is)
	internal static class HeaderEntryNames
	{
		extension(HeaderEntry entry)
		{
			public void Y(string text) { entry.SetName(text); }

			public string f() { return entry.GetName(); }

			public void i(string text) { entry.SetValue(text); }

			public string V() { return entry.GetValue(); }

			public void U(int number) { entry.SetValue(number.ToString(System.Globalization.CultureInfo.InvariantCulture)); entry.SetEncodingKind(1); }

			public void q(long number) { entry.SetValue(number.ToString(System.Globalization.CultureInfo.InvariantCulture)); entry.SetEncodingKind(1); }
		}
	}

	internal partial class EmptyBytes
	{
		// compares two header names as HTTP does, without case: 0 when they are the same (TransferClient's FindHeaderIndex)
		public int i(string name, string other) { return string.Compare(name, other, System.StringComparison.OrdinalIgnoreCase); }
	}

	internal static partial class StringUtil2
	{
		// the date now in the form of HTTP headers (TransferClient's WriteHttpDate)
		public static string S() { return System.DateTime.UtcNow.ToString("r", System.Globalization.CultureInfo.InvariantCulture); }
	}
}
