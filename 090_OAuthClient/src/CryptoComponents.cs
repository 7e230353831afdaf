using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// The digest component of CryptoHelper and ProviderUtilities (held by no part) over
	/// .NET's hashes: the algorithm by name (g: MD5, SHA1, SHA224 is not held, SHA256, SHA384, SHA512, SHA3_256,
	/// SHA3_384, SHA3_512, and HmacSHA1/HmacSHA256/HmacSHA384/HmacSHA512/HmacMD5), a key (H) that makes it an HMAC,
	/// the input (c), the computing (g()) and the result (S); M whether the result is encoded (false at every caller:
	/// the raw bytes); x takes a config setting "Name=value" and gives none back.
	/// </summary>
	internal sealed class HmacSigner : ComponentSettings
	{
		private string algorithm = "SHA1";
		private byte[] key;
		private byte[] input = new byte[0];
		private byte[] output;
		private bool encode;

		public void g(string name) { algorithm = name ?? "SHA1"; }

		/// <summary>The algorithm by code: 13, the one code a caller gives (AzureStorageRequest, for Azure's shared key), is HMAC-SHA256; others are refused.</summary>
		public void S(int code)
		{
			if (code != 13)
			{
				throw new CryptographicException("The hash algorithm code " + code + " is not supported.");
			}
			algorithm = "HmacSHA256";
		}

		public void H(byte[] value) { key = value; }

		public void c(byte[] value) { input = value ?? new byte[0]; }

		public void M(bool value) { encode = value; }

		public string x(string setting) { return AddOption(setting); }

		/// <summary>Computes the digest (or HMAC) of the input.</summary>
		public void g()
		{
			string name = algorithm.Replace("-", "").Replace("_", "").ToUpperInvariant();
			bool hmac = name.StartsWith("HMAC");
			if (hmac)
			{
				name = name.Substring(4);
			}
			if (hmac || key != null)
			{
				output = Hmac(name, key ?? new byte[0], input);
			}
			else
			{
				output = Hash(name, input);
			}
			if (encode)
			{
				output = Encoding.ASCII.GetBytes(Convert.ToBase64String(output));
			}
		}

		public byte[] S() { return output; }

		private static byte[] Hash(string name, byte[] data)
		{
			switch (name)
			{
				case "MD5": return MD5.HashData(data);
				case "SHA1": return SHA1.HashData(data);
				case "SHA256": return SHA256.HashData(data);
				case "SHA384": return SHA384.HashData(data);
				case "SHA512": return SHA512.HashData(data);
				case "SHA3256": return SHA3_256.HashData(data);
				case "SHA3384": return SHA3_384.HashData(data);
				case "SHA3512": return SHA3_512.HashData(data);
				default: throw new CryptographicException("The hash algorithm " + name + " is not supported.");
			}
		}

		private static byte[] Hmac(string name, byte[] secret, byte[] data)
		{
			switch (name)
			{
				case "MD5": return HMACMD5.HashData(secret, data);
				case "SHA1": return HMACSHA1.HashData(secret, data);
				case "SHA256": return HMACSHA256.HashData(secret, data);
				case "SHA384": return HMACSHA384.HashData(secret, data);
				case "SHA512": return HMACSHA512.HashData(secret, data);
				default: throw new CryptographicException("The HMAC algorithm " + name + " is not supported.");
			}
		}
	}

	/// <summary>
	/// The AES block cipher of CryptoHelper (held by no part): the key as bytes (t) or as
	/// text (D(string), UTF-8), the input (j), encrypting (P) or decrypting (D()) it into the output (c, bytes; as
	/// text the caller decodes it). The cipher mode (x) and padding (B) are those CryptoHelper's comments name:
	/// electronic codebook (1) with PKCS #7 padding (0).
	/// V takes a config setting and gives none back.
	/// </summary>
	internal sealed partial class BlockCipher
	{
		private byte[] key;
		private byte[] input = new byte[0];
		private byte[] output;
		private int mode = 1;
		private int padding;

		public void t(byte[] value, int offset, int length)
		{
			key = new byte[length];
			Buffer.BlockCopy(value, offset, key, 0, length);
		}

		public void D(string value) { key = Encoding.UTF8.GetBytes(value ?? ""); }

		public void x(int value) { mode = value; }

		public void B(int value) { padding = value; }

		public void j(byte[] value) { input = value ?? new byte[0]; }

		public string V(string setting) { return ""; }

		public void P() { output = Run(true); }

		public void D() { output = Run(false); }

		public byte[] c() { return output; }

		private byte[] Run(bool encrypt) { return this.RunCodes(encrypt); }
	}

	/// <summary>
	/// The random bytes of ProviderUtilities.GenerateRandomBytes (held by no part): the
	/// length (SetLength), the filling from the system's cryptographic generator (Flush) and the bytes (GetBuffer);
	/// SetPosition's value is kept and used by no caller; Peek takes a config setting and gives none back.
	/// </summary>
	internal sealed class BufferAdapter
	{
		private byte[] buffer = new byte[0];
		private int position;

		public void SetLength(int length) { buffer = new byte[length]; }

		public void SetPosition(int value) { position = value; }

		public void Flush() { RandomNumberGenerator.Fill(buffer); }

		public byte[] GetBuffer() { return buffer; }

		public string Peek(string setting) { return ""; }
	}

	/// <summary>
	/// The byte encoder of BinaryEncoder (held by no part): the data (V), the format (k),
	/// the encoding (E) and its result (c). Its one caller, AwsSigner, asks for format 8, lowercase hexadecimal; the
	/// HMAC format 10 and the others are not told by the callers and are refused, as BinaryEncoder itself refuses
	/// UU-encoding (0). M takes a config setting ("HMACKey=", "HMACAlgorithm="...), j a file name and g whether it is
	/// used (none of them change format 8).
	/// </summary>
	internal sealed class ByteEncoder
	{
		private byte[] data = new byte[0];
		private byte[] encoded;
		private int format;
		private string file;
		private bool useFile;

		public string M(string setting) { return ""; }

		public void j(string value) { file = value; }

		public void g(bool value) { useFile = value; }

		public void V(byte[] value) { data = value ?? new byte[0]; }

		public void k(int value) { format = value; }

		public void E()
		{
			if (format == 0)
			{
				encoded = null;
				return;
			}
			if (format != 8)
			{
				throw new NotSupportedException("The encoding format " + format + " is not supported.");
			}
			encoded = Encoding.ASCII.GetBytes(Convert.ToHexString(data).ToLowerInvariant());
		}

		public byte[] c() { return encoded; }
	}

	/// <summary>The AWS signer's byte, text and sorting helpers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>Bytes as text, one character per byte (ISO-8859-1): the HMAC keys that AWS's signing chains pass on as text.</summary>
		public static string Eb(byte[] data) { return Encoding.Latin1.GetString(data); }

		/// <summary>Text of one byte per character (ISO-8859-1) back to its bytes.</summary>
		public static byte[] wY(string text) { return Encoding.Latin1.GetBytes(text ?? ""); }

		/// <summary>A character percent-encoded: each UTF-8 byte as %XX (uppercase hex).</summary>
		public static string Ex(char ch, int mode, bool lowerCase)
		{
			StringBuilder text = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(ch.ToString()))
			{
				text.Append('%').Append(lowerCase ? b.ToString("x2") : b.ToString("X2"));
			}
			return text.ToString();
		}

		/// <summary>Sorts a list in place by the comparer.</summary>
		public static void uV<T>(ItemList<T> list, IComparer<T> comparer) { list.Sort(comparer); }
	}
}
