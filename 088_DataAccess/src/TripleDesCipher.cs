/*
 * Wraps a native "3DES" algorithm handle and an imported key, both obtained through
 * CngNativeMethods, to encrypt and decrypt byte ranges. ImportKey must run first. It records the
 * mode and padding, builds the IV, opens the provider, sets the chaining mode and block size, and
 * imports the key. EncryptBlocks and DecryptBlocks then use keyHandle, iv and blockSize, with
 * CapiSymmetricProvider handling padding on the final block. Dispose or the finalizer releases the
 * key handle, the unmanaged key object and the algorithm handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace DataAccess
{
	internal sealed class TripleDesCipher
	{
		public void ImportKey(byte[] key, byte[] initVector, bool encrypt, CipherMode mode, PaddingMode padding, int feedbackSize)
		{
			int status = 0;
			this.paddingMode = padding;
			this.cipherMode = mode;
			// A 16-byte key is expanded to 24 bytes by repeating its first 8 bytes as the third
			// key, which gives K1 K2 K1.
			if (key.Length == 16)
			{
				byte[] expandedKey = new byte[24];
				Array.Copy(key, 0, expandedKey, 0, 16);
				Array.Copy(key, 0, expandedKey, 16, 8);
				key = expandedKey;
			}
			// ECB uses no IV. Every other mode allocates a fresh 8-byte iv and passes initVector
			// into it through DictionaryUtil.C.
			if (mode == CipherMode.ECB)
			{
				this.iv = null;
				this.ivLength = 0;
			}
			else
			{
				this.iv = new byte[8];
				this.ivLength = 8;
				DictionaryUtil.C(initVector, 0, this.iv, 0, initVector.Length);
			}
			status = CngNativeMethods.a(out this.algorithmHandle, "3DES", null, 0);
			if (status != 0)
			{
				throw new EdiException(1003, "Cannot open 3DES algorithm provider.");
			}
			byte[] poData;
			// The mode picks a CngNativeMethods string, which is encoded as UTF-16 before being
			// set on the algorithm handle.
			if (mode == CipherMode.CBC)
			{
				poData = Encoding.Unicode.GetBytes(CngNativeMethods.bry);
			}
			else if (mode == CipherMode.ECB)
			{
				poData = Encoding.Unicode.GetBytes(CngNativeMethods.y);
			}
			else if (mode == CipherMode.CFB)
			{
				poData = Encoding.Unicode.GetBytes(CngNativeMethods.N);
			}
			else
			{
				// The value 6 lies outside the named CipherMode members and gets the same string
				// as ECB. OFB and CTS are rejected.
				if (mode != (CipherMode)6)
				{
					throw new EdiException(1001, "Invalid cipher mode.");
				}
				poData = Encoding.Unicode.GetBytes(CngNativeMethods.y);
			}
			CngNativeMethods.a(this.algorithmHandle, CngNativeMethods.bsd, poData);
			// In CFB, blockSize is the feedback size in bytes; for example, feedbackSize 8 gives 1
			// and 64 gives 8. One particular status code is tolerated unless blockSize is 8, and
			// any other nonzero status throws.
			if (mode == CipherMode.CFB)
			{
				this.blockSize = feedbackSize / 8;
				byte[] feedbackBytes = BitConverter.GetBytes(this.blockSize);
				status = CngNativeMethods.J(this.algorithmHandle, CngNativeMethods.e, feedbackBytes, 0);
				if (status == -1073741637)
				{
					if (this.blockSize == 8)
					{
						throw new EdiException(1001, "CFB 128 cipher mode is not supported.");
					}
				}
				else if (status != 0)
				{
					throw new EdiException(1001, "Failed to set cipher mode. Error code: " + status);
				}
			}
			else
			{
				this.blockSize = 8;
			}
			// Releases any key from an earlier import before a new key object is allocated.
			this.FreeKey();
			// The key object size is read as an int through BitConverter, and that much unmanaged
			// memory is held until FreeKey.
			int objectLength = BitConverter.ToInt32(CngNativeMethods.g(this.algorithmHandle, CngNativeMethods.v), 0);
			this.keyObject = Marshal.AllocHGlobal(objectLength);
			// The blob consists of the bsi bytes, a 4-byte field whose first byte is 1 and the
			// rest zero, the key length as 4 bytes, and then the key. A 24-byte key therefore adds
			// 32 bytes after bsi.
			byte[] keyBlob = new byte[CngNativeMethods.bsi.Length + 4 + 4 + key.Length];
			int offset = 0;
			DictionaryUtil.C(CngNativeMethods.bsi, 0, keyBlob, offset, CngNativeMethods.bsi.Length);
			offset += CngNativeMethods.bsi.Length;
			keyBlob[offset] = 1;
			offset += 4;
			DictionaryUtil.C(BitConverter.GetBytes(key.Length), 0, keyBlob, offset, 4);
			offset += 4;
			DictionaryUtil.C(key, 0, keyBlob, offset, key.Length);
			status = (int)CngNativeMethods.L(this.algorithmHandle, IntPtr.Zero, CngNativeMethods.bsp, out this.keyHandle, this.keyObject, objectLength, keyBlob, keyBlob.Length, 0u);
			if (status != 0)
			{
				throw new EdiException(1004, "Cannot import key. Error code: " + status);
			}
		}

		public CipherMode GetMode()
		{
			return this.cipherMode;
		}

		public PaddingMode GetPadding()
		{
			return this.paddingMode;
		}

		public int GetBlockSize()
		{
			return this.blockSize;
		}

		public int EncryptBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool final)
		{
			int status = 0;
			int remainder;
			// Only unpadded operation with a 1-byte block (CFB8) allows any count. Otherwise bytes
			// past a multiple of 8 are held back; for example, count 20 leaves remainder 4 and
			// processes 16 bytes.
			if (this.paddingMode == PaddingMode.None && this.blockSize == 1)
			{
				remainder = 0;
			}
			else
			{
				remainder = count % 8;
			}
			// Only the final call may have a remainder, and only when padding is set. The output
			// must then hold count + blockSize - remainder bytes, for example 24 for count 20.
			if (final)
			{
				if (remainder > 0 && this.paddingMode == PaddingMode.None)
				{
					throw new EdiException(1002, "Length is not a multiple of InputBlockSize and Padding is set to None.");
				}
				if (this.paddingMode != PaddingMode.None && output.Length - outputOffset < count + this.blockSize - remainder)
				{
					throw new EdiException(1005, "The output buffer is too small.");
				}
			}
			else if (remainder > 0)
			{
				throw new EdiException(1005, "Length must be a multiple of InputBlockSize.");
			}
			int total = 0;
			int written = 0;
			int chunk = count - remainder;
			byte[] inBuffer = input;
			byte[] outBuffer = output;
			while (chunk > total)
			{
				chunk = count - remainder - total;
				// A nonzero offset means staging the data in arrays that start at index 0, because
				// the native call takes whole arrays. The output is copied back to outputOffset
				// afterwards.
				if (inputOffset > 0)
				{
					inBuffer = new byte[chunk];
					Array.Copy(input, inputOffset, inBuffer, 0, inBuffer.Length);
				}
				if (outputOffset > 0)
				{
					outBuffer = new byte[chunk];
				}
				status = CngNativeMethods.K(this.keyHandle, inBuffer, chunk, IntPtr.Zero, this.iv, this.ivLength, outBuffer, outBuffer.Length, out written, 0);
				if (status != 0)
				{
					throw new EdiException(1005, "Encrypt Error: " + status);
				}
				if (outputOffset > 0)
				{
					Array.Copy(outBuffer, 0, output, outputOffset, written);
				}
				total += written;
				inputOffset += written;
				outputOffset += written;
			}
			// The last 0 to 7 bytes go into an 8-byte block padded by CapiSymmetricProvider.Y,
			// which is encrypted in place and appended. A remainder of 0 still yields a full extra
			// block.
			if (final && this.paddingMode != PaddingMode.None)
			{
				inBuffer = new byte[8];
				Array.Copy(input, inputOffset, inBuffer, 0, remainder);
				CapiSymmetricProvider.Y(inBuffer, remainder, 8 - remainder, this.paddingMode);
				status = CngNativeMethods.K(this.keyHandle, inBuffer, inBuffer.Length, IntPtr.Zero, this.iv, this.ivLength, inBuffer, inBuffer.Length, out written, 0);
				if (status != 0)
				{
					throw new EdiException(1005, "Encrypt Error: " + status);
				}
				Array.Copy(inBuffer, 0, output, outputOffset, written);
				total += written;
			}
			return total;
		}

		public int DecryptBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool final)
		{
			// An empty input returns 0 without touching the padding.
			if (count == 0)
			{
				return 0;
			}
			int status = 0;
			if (final && output.Length - outputOffset < this.blockSize)
			{
				throw new EdiException(1005, "The output buffer is too small.");
			}
			// The input must be whole blocks, for example multiples of 8 outside CFB8.
			if (count % this.blockSize > 0)
			{
				throw new EdiException(1005, "Length must be a multiple of InputBlockSize.");
			}
			int total = 0;
			int written = 0;
			int chunk = count;
			byte[] inBuffer = input;
			byte[] outBuffer = output;
			while (chunk > total)
			{
				chunk = count - total;
				if (inputOffset > 0)
				{
					inBuffer = new byte[chunk];
					Array.Copy(input, inputOffset, inBuffer, 0, inBuffer.Length);
				}
				if (outputOffset > 0)
				{
					outBuffer = new byte[chunk];
				}
				status = CngNativeMethods.Q(this.keyHandle, inBuffer, chunk, IntPtr.Zero, this.iv, this.ivLength, outBuffer, outBuffer.Length, out written, 0);
				if (status != 0)
				{
					throw new EdiException(1005, "Decrypt Error: " + status);
				}
				// Staged output is placed at outputOffset + total so that successive passes line
				// up.
				if (outputOffset > 0)
				{
					Array.Copy(outBuffer, 0, output, outputOffset + total, written);
				}
				total += written;
				inputOffset += written;
			}
			// CapiSymmetricProvider.p gets the whole decrypted range. The array it returns
			// overwrites the start of that range, and its length becomes the returned count.
			if (final && this.paddingMode != PaddingMode.None)
			{
				outBuffer = CapiSymmetricProvider.p(output, outputOffset, total, this.paddingMode);
				Array.Copy(outBuffer, 0, output, outputOffset, outBuffer.Length);
				total = outBuffer.Length;
			}
			return total;
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Handles are zeroed after release, so a later Dispose or the finalizer skips them.
		/// </summary>
		private void Dispose(bool disposing)
		{
			this.FreeKey();
			if (this.algorithmHandle != IntPtr.Zero)
			{
				CngNativeMethods.x(this.algorithmHandle, 0);
				this.algorithmHandle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Releases the key handle before freeing the keyObject memory that was passed to the
		/// import.
		/// </summary>
		private void FreeKey()
		{
			if (this.keyHandle != IntPtr.Zero)
			{
				CngNativeMethods.Y(this.keyHandle);
				this.keyHandle = IntPtr.Zero;
			}
			if (this.keyObject != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(this.keyObject);
				this.keyObject = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Runs the same release path if Dispose was never called.
		/// </summary>
		~TripleDesCipher()
		{
			this.Dispose(false);
		}

		private CipherMode cipherMode;
		private int blockSize = 8;
		private PaddingMode paddingMode;
		private byte[] iv;
		private int ivLength;
		private IntPtr algorithmHandle = IntPtr.Zero;
		private IntPtr keyHandle = IntPtr.Zero;
		private IntPtr keyObject = IntPtr.Zero;
	}
}
