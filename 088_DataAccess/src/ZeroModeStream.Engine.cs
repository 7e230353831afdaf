using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>The wrapper's interface (BlockCipher declares it; no caller names a member of it).</summary>
	internal interface ICipher
	{
	}

	/// <summary>The engine's events as the wrapper takes them (BlockCipher.OnError, OnProgress).</summary>
	internal interface ICipherEvents
	{
		void OnError(int code, string description);

		void OnProgress(long bytesProcessed, int percent);
	}

	/// <summary>The wrapper's listener, told each engine event (BlockCipher: G an error, b the progress).</summary>
	internal interface ICipherListener
	{
		void G(int code, string description);

		void b(long bytesProcessed, int percent);
	}

	/// <summary>A text as bytes in a charset (BlockCipher.AppendText; the default encoding without one): StringSlicer.GetBytesWithCharset.</summary>
	internal static class TextEncoder2
	{
		public static byte[] Y(string text, string charset) { return StringSlicer.GetBytesWithCharset(text, charset); }
	}

	/// <summary>
	/// The AES engine that BlockCipher wraps (algorithm 0 of AsymmetricKeyBase, the number 089's twin CipherProcessor gives
	/// AES), under the names the wrapper calls, like 087's AesCipher (the same streams, "AES in CBC mode with PKCS7 padding,
	/// with the IV carried inside the data") and 089's CipherProcessor: D the mode and C the padding by the wrapper's codes
	/// (089's MapCipherMode/MapPaddingMode; the modes .NET's Aes lacks are refused), a the key (Decrypting/EncryptingStream
	/// pass the key through AppendData, as 087's streams call AesCipher.X), T the IV, Qj a "Name=value" setting (IncludeIV,
	/// the one the streams set: the IV travels in front of the data, a random one when encrypting), f a chunk encrypted and
	/// V a chunk decrypted (EncryptingStream calls ComputeFinal, DecryptingStream ComputeBlock), the last chunk closing the
	/// padding. U, E, Ia, g, S and J are the key, input file, key password, output file, overwrite flag and encoding flag in
	/// the order of 089's CipherWrapper's defaults (BlockCipher.SetKey calls U as 089's SetKey calls P): kept, read by
	/// nothing; SetKey has no caller (the streams give the key through AppendData), no caller runs a whole message or file.
	/// </summary>
	internal sealed partial class ZeroModeStream : System.IDisposable
	{
		private Aes aes = Aes.Create();
		private int cipherMode;
		private int paddingMode;
		private byte[] key = new byte[0];
		private byte[] iv = new byte[0];
		private bool includeIV;
		private ICryptoTransform transform;
		private bool encrypting;
		private byte[] pending = new byte[0];
		private byte[] result = new byte[0];
		private byte[] inputData = new byte[0];
		private string inputFile = "";
		private string keyPassword = "";
		private string outputFile = "";
		private bool overwrite;
		private bool useHex;

		public void D(int mode)
		{
			if (mode < 0 || mode > 9)
			{
				throw new EdiException(101, "Invalid CipherMode.");
			}
			cipherMode = mode;
			z();
		}

		public void C(int padding)
		{
			if (padding < 0 || padding > 4)
			{
				throw new EdiException(101, "Invalid PaddingMode.");
			}
			paddingMode = padding;
			z();
		}

		public void a(byte[] value) { key = value ?? new byte[0]; z(); }
		public void T(byte[] value) { iv = value ?? new byte[0]; z(); }
		public void U(byte[] value) { inputData = value ?? new byte[0]; }
		public void E(string value) { inputFile = value ?? ""; }
		public void Ia(string value) { keyPassword = value ?? ""; }
		public void g(string value) { outputFile = value ?? ""; }
		public void S(bool value) { overwrite = value; }
		public void J(bool value) { useHex = value; }

		/// <summary>The charset of the texts given (AppendText): no caller sets one, so the default encoding.</summary>
		public string LX() { return ""; }

		/// <summary>The output of the last run (Finish).</summary>
		public byte[] D() { return result; }

		/// <summary>A setting "Name=value" (IncludeIV); "Name" alone gives its value; others are left as they are and give "".</summary>
		public string Qj(string setting)
		{
			int eq = setting.IndexOf('=');
			string name = (eq < 0 ? setting : setting.Substring(0, eq)).Trim();
			if (!string.Equals(name, "IncludeIV", System.StringComparison.OrdinalIgnoreCase))
			{
				return "";
			}
			if (eq < 0)
			{
				return includeIV ? "True" : "False";
			}
			includeIV = StringUtil.ToBoolean(setting.Substring(eq + 1).Trim(), false);
			return "";
		}

		/// <summary>Encrypts the next chunk; the first one starts with the IV when IncludeIV is set.</summary>
		public byte[] f(byte[] data, bool isLast)
		{
			byte[] head = new byte[0];
			if (transform == null || !encrypting)
			{
				Prepare();
				if (iv.Length == 0 && cipherMode != 1)
				{
					aes.GenerateIV();
				}
				if (includeIV && cipherMode != 1)
				{
					head = aes.IV;
				}
				transform = aes.CreateEncryptor();
				encrypting = true;
			}
			return Concat(head, Run(data, isLast));
		}

		/// <summary>Decrypts the next chunk; with IncludeIV the first block of the data is the IV.</summary>
		public byte[] V(byte[] data, bool isLast)
		{
			if (transform == null || encrypting)
			{
				byte[] kept = transform == null ? pending : new byte[0];
				Prepare();
				if (includeIV && cipherMode != 1)
				{
					byte[] all = Concat(kept, data);
					if (all.Length < 16 && !isLast)
					{
						pending = all;
						return new byte[0];
					}
					if (all.Length < 16)
					{
						throw new EdiException(105, "The input data is not a complete block.");
					}
					byte[] head = new byte[16];
					System.Array.Copy(all, head, 16);
					aes.IV = head;
					data = new byte[all.Length - 16];
					System.Array.Copy(all, 16, data, 0, data.Length);
					pending = new byte[0];
				}
				transform = aes.CreateDecryptor();
				encrypting = false;
			}
			return Run(data, isLast);
		}

		/// <summary>Ends the open run (begun by f or V): its pending bytes through the final block into the result (D()).</summary>
		public void fS()
		{
			result = transform == null ? new byte[0] : Run(new byte[0], true);
		}

		/// <summary>Drops the run's state (the transform, the pending bytes); the settings stay.</summary>
		public void z()
		{
			transform = null;
			pending = new byte[0];
		}

		public void Dispose()
		{
			z();
			aes.Dispose();
		}

		/// <summary>The mode and padding by the wrapper's codes (089's MapCipherMode/MapPaddingMode).</summary>
		private void Prepare()
		{
			pending = new byte[0];
			switch (cipherMode)
			{
				case 0: aes.Mode = CipherMode.CBC; break;
				case 1: aes.Mode = CipherMode.ECB; break;
				case 3: aes.Mode = CipherMode.CFB; aes.FeedbackSize = 128; break;
				case 7: aes.Mode = CipherMode.CFB; aes.FeedbackSize = 8; break;
				default: throw new EdiException(101, "Invalid CipherMode.");
			}
			PaddingMode[] paddings = { PaddingMode.PKCS7, PaddingMode.Zeros, PaddingMode.None, PaddingMode.ANSIX923, PaddingMode.ISO10126 };
			aes.Padding = paddings[paddingMode];
			try
			{
				aes.Key = key;
				if (iv.Length > 0)
				{
					aes.IV = iv;
				}
			}
			catch (CryptographicException e)
			{
				throw new EdiException(105, e.Message);
			}
		}

		/// <summary>Whole blocks now, the rest kept for the next chunk; the last chunk goes through the final block.</summary>
		private byte[] Run(byte[] data, bool isLast)
		{
			byte[] all = Concat(pending, data);
			try
			{
				if (isLast)
				{
					pending = new byte[0];
					byte[] last = transform.TransformFinalBlock(all, 0, all.Length);
					transform = null;
					return last;
				}
				int whole = all.Length - all.Length % 16;
				pending = new byte[all.Length - whole];
				System.Array.Copy(all, whole, pending, 0, pending.Length);
				byte[] output = new byte[whole + 16];
				int written = whole == 0 ? 0 : transform.TransformBlock(all, 0, whole, output, 0);
				System.Array.Resize(ref output, written);
				return output;
			}
			catch (CryptographicException e)
			{
				transform = null;
				throw new EdiException(105, e.Message);
			}
		}

		private static byte[] Concat(byte[] first, byte[] second)
		{
			byte[] joined = new byte[first.Length + second.Length];
			System.Array.Copy(first, joined, first.Length);
			System.Array.Copy(second, 0, joined, first.Length, second.Length);
			return joined;
		}
	}
}
