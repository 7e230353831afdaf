/*
 * Static helpers for the crypto code: incremental hashing, mapping hash ids to names, hex and
 * character checks, writing sliced or encoded bytes into ByteBuffer outputs, and creating
 * asymmetric algorithms. AlgorithmException failures from the library are rethrown as
 * CngException. The class keeps no fields of its own.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class CryptoHelpers
	{
		public static void FillRandomBuffer(ByteBuffer buffer, int length)
		{
			buffer.v(AlgorithmFactory.Rl(length));
		}

		/// <summary>
		/// Call with isFinal false for each chunk, then once with isFinal true on the same
		/// algorithm instance; only that last call finalizes the hash and writes to output.
		/// </summary>
		public static void HashChunk(HashAlgorithm algorithm, byte[] data, int count, bool isFinal, ByteBuffer output)
		{
			try
			{
				if (isFinal)
				{
					algorithm.TransformFinalBlock(data, 0, count);
					output.G(AlgorithmFactory.O(algorithm), AlgorithmFactory.e(algorithm));
				}
				else
				{
					algorithm.TransformBlock(data, 0, count, data, 0);
				}
			}
			catch (AlgorithmException ex)
			{
				throw new CngException(ex);
			}
		}

		public static bool IsValid(string text)
		{
			JsonDocument document = new JsonDocument(text);
			return document.u();
		}

		/// <summary>
		/// For example, 2 gives "SHA256"; ids outside 0 to 8 return an empty string instead of
		/// throwing.
		/// </summary>
		public static string GetHashAlgorithmName(int algorithm)
		{
			if (algorithm == 0)
			{
				return "SHA1";
			}
			if (algorithm == 1)
			{
				return "SHA224";
			}
			if (algorithm == 2)
			{
				return "SHA256";
			}
			if (algorithm == 3)
			{
				return "SHA384";
			}
			if (algorithm == 4)
			{
				return "SHA512";
			}
			if (algorithm == 5)
			{
				return "RIPEMD160";
			}
			if (algorithm == 6)
			{
				return "MD2";
			}
			if (algorithm == 7)
			{
				return "MD5";
			}
			if (algorithm == 8)
			{
				return "MD5SHA1";
			}
			return "";
		}

		public static void StoreEncodedBlock(byte[] data, int count, ByteBuffer output)
		{
			output.Q(ByteUtility.vK(ByteUtility.X(8, data, 0, count, true)));
		}

		public static bool IsAsciiAlphanumeric(char ch)
		{
			if (ch >= 'a' && ch <= 'z')
			{
				return true;
			}
			if (ch >= 'A' && ch <= 'Z')
			{
				return true;
			}
			return ch >= '0' && ch <= '9';
		}

		public static void StoreHexDecoded(string hex, ByteBuffer output)
		{
			// Odd-length input such as "abc" returns without touching output.
			if (hex.Length % 2 != 0)
			{
				return;
			}
			output.v(ByteUtility.H(8, ByteUtility.vf(hex)));
		}

		/// <summary>
		/// An empty string passes, since its length is even and the loop never runs; "0aF" fails on
		/// length alone before any character is checked.
		/// </summary>
		public static bool IsHexString(string text)
		{
			if (text.Length % 2 != 0)
			{
				return false;
			}
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if ((c < 'a' || c > 'f') && (c < 'A' || c > 'F') && (c < '0' || c > '9'))
				{
					return false;
				}
			}
			return true;
		}

		public static AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
		{
			AsymmetricAlgorithm result;
			try
			{
				result = AlgorithmFactory.Rn(name);
			}
			catch (AlgorithmException ex)
			{
				// Keeps the library's message under code 101, whereas HashChunk wraps the whole
				// exception.
				throw new CngException(101, ex.Message);
			}
			return result;
		}

		public static void StoreSlice(byte[] data, int offset, int count, ByteBuffer output)
		{
			output.v(ByteUtility.s(8, data, offset, count));
		}

		private static int GetEncodingCode(int format)
		{
			if (format == 1)
			{
				return 1;
			}
			if (format == 2)
			{
				return 8;
			}
			return -1;
		}

		/// <summary>
		/// Format 0 skips the code lookup and the writer; 1 maps to code 1, 2 to code 8, and any
		/// other value throws CngException 500.
		/// </summary>
		public static void ConvertEncoding(ChunkBuffer source, int format, ChunkBuffer target)
		{
			if (format == 0)
			{
				target.m(source.u(), source.n());
				return;
			}
			int code = CryptoHelpers.GetEncodingCode(format);
			if (code == -1)
			{
				throw new CngException(500, "Unsupported encoding format.");
			}
			Asn1Writer writer = new Asn1Writer(null, new object());
			writer.n(source.u(), 0, source.n());
			writer.P(code);
			writer.L();
			target.L(writer.d());
		}

		public static long ParseInt64(string text)
		{
			JsonDocument document = new JsonDocument(text);
			return document.P();
		}
	}
}
