/*
 * Encrypts and decrypts with AES through the BCrypt native API in ECB, CBC, CFB, CTR and XTS
 * modes. Configure, or SetKeyMaterial for XTS, opens the provider and imports the key into native
 * handles, and this must happen before Encrypt or Decrypt. Encrypt and Decrypt send XTS to
 * ProcessCipherBlocks and CTR to ProcessCtr, which builds a keystream from the counter kept in iv.
 * The other modes go straight to the provider. Padding is added on a final Encrypt and stripped on
 * a final Decrypt, and Dispose or the finalizer releases every native handle.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace SqlFunctions {
	internal sealed class BCryptCipher {
		/// <summary>
		/// CtrMode and XtsMode are CipherMode values outside the enum's named members, used as tags
		/// that only this class recognises.
		/// </summary>
		private const CipherMode CtrMode = (CipherMode)6;
		private const CipherMode XtsMode = (CipherMode)7;
		/// <summary>
		/// Compared with the TrySetProperty result during CFB setup to tell an unsupported segment
		/// size apart from other failures.
		/// </summary>
		private const int StatusNotSupported = -1073741637;

		/// <summary>
		/// Bytes per input block: 16, except in CFB, where Configure sets it to the feedback size
		/// in bytes.
		/// </summary>
		private int blockSize = 16;
		/// <summary>
		/// Set once by the static constructor; every XTS method uses it to choose between native
		/// XTS-AES and the two-key AES-ECB emulation.
		/// </summary>
		private static bool xtsSupported;
		private IntPtr algorithmHandle = IntPtr.Zero;
		private IntPtr keyHandle = IntPtr.Zero;
		private IntPtr keyObject = IntPtr.Zero;
		private CipherMode cipherMode;
		private PaddingMode paddingMode;
		/// <summary>
		/// Scratch buffer for the CTR keystream, reused across calls and replaced in ProcessCtr
		/// only when a call needs more bytes.
		/// </summary>
		private byte[] counterBuffer = ChannelBase.EmptyBytes;
		/// <summary>
		/// A 16-byte copy of the IV owned by this object (null in ECB); in CTR it holds the running
		/// counter that ProcessCtr advances.
		/// </summary>
		private byte[] iv;
		private int ivLength;
		/// <summary>
		/// Sector number used as the XTS tweak; Encrypt and Decrypt pass it in, and each XTS call
		/// adds one per messageBlockLength bytes processed.
		/// </summary>
		private long counterOffset;
		/// <summary>
		/// XTS data-unit size in bytes; the emulated path starts a fresh tweak every
		/// messageBlockLength / 16 blocks.
		/// </summary>
		private int messageBlockLength;
		/// <summary>
		/// Tweak key and its key object, used only by the emulated XTS path.
		/// </summary>
		private IntPtr tweakKeyHandle = IntPtr.Zero;
		private IntPtr tweakKeyObject = IntPtr.Zero;

		/// <summary>
		/// Probes once per process whether the XTS-AES provider opens, and closes the probe handle
		/// straight away so only the boolean is kept.
		/// </summary>
		static BCryptCipher() {
			IntPtr provider = IntPtr.Zero;
			xtsSupported = BCryptNative.OpenAlgorithmProvider(out provider, "XTS-AES", null, 0) == 0;
			if (provider != IntPtr.Zero) {
				BCryptNative.CloseAlgorithmProvider(provider, 0);
				provider = IntPtr.Zero;
			}
		}
		~BCryptCipher() {
			Dispose(false);
		}
		/// <summary>
		/// Stores mode and padding, opens an AES provider with the matching chaining mode and
		/// imports the key into keyHandle. Calling it again releases the earlier handles first. For
		/// XTS the whole key goes to SetKeyMaterial with 512-byte units, so initVector and
		/// feedbackSize are not used there.
		/// </summary>
		public void Configure(byte[] key, byte[] initVector, bool encrypting, CipherMode mode, PaddingMode padding, int feedbackSize) {
			int status = 0;
			paddingMode = padding;
			cipherMode = mode;
			if (cipherMode == XtsMode) {
				SetKeyMaterial(key, 512);
				return;
			}
			if (mode == CipherMode.ECB) {
				iv = null;
				ivLength = 0;
			} else {
				iv = new byte[16];
				ivLength = 16;
				// iv is a fresh zeroed 16-byte buffer, so CTR counter updates never write into the
				// caller's initVector.
				ArrayUtility.Copy(initVector, 0, iv, 0, initVector.Length);
			}
			// Releases any provider and keys from an earlier Configure before new ones are opened.
			Dispose(false);
			status = BCryptNative.OpenAlgorithmProvider(out algorithmHandle, "AES", null, 0);
			if (status != 0) {
				throw new CngException(1003, "Cannot open AES algorithm provider.");
			}
			byte[] chainMode;
			if (mode == CipherMode.CBC) {
				chainMode = Encoding.Unicode.GetBytes(BCryptNative.ChainModeCbc);
			} else if (mode == CipherMode.ECB) {
				chainMode = Encoding.Unicode.GetBytes(BCryptNative.ChainModeEcb);
			} else if (mode == CipherMode.CFB) {
				chainMode = Encoding.Unicode.GetBytes(BCryptNative.ChainModeCfb);
			} else if (mode == CtrMode) {
				// CTR runs the provider in ECB: ProcessCtr encrypts counter blocks into a
				// keystream and XORs it with the data.
				chainMode = Encoding.Unicode.GetBytes(BCryptNative.ChainModeEcb);
			} else {
				throw new CngException(1001, "Invalid cipher mode.");
			}
			BCryptNative.SetProperty(algorithmHandle, BCryptNative.ChainingMode, chainMode);
			if (mode == CipherMode.CFB) {
				// For example, feedbackSize 8 gives 1-byte segments and 128 gives 16.
				blockSize = feedbackSize / 8;
				byte[] blockLength = BitConverter.GetBytes(blockSize);
				status = BCryptNative.TrySetProperty(algorithmHandle, BCryptNative.MessageBlockLength, blockLength, 0);
				// When the provider reports the property as unsupported, only a 16-byte segment is
				// rejected and other sizes carry on without the property set; any other nonzero
				// status throws.
				if (status == StatusNotSupported) {
					if (blockSize == 16) {
						throw new CngException(1001, "CFB 128 cipher mode is not supported.");
					}
				} else if (status != 0) {
					throw new CngException(1001, "Failed to set cipher mode. Error code: " + status);
				}
			} else {
				blockSize = 16;
			}
			ReleaseKeys();
			// The provider reports the size of the key-object buffer it needs; that buffer is
			// allocated unmanaged and freed in ReleaseKeys.
			int objectLength = BitConverter.ToInt32(BCryptNative.GetProperty(algorithmHandle, BCryptNative.ObjectLength), 0);
			keyObject = Marshal.AllocHGlobal(objectLength);
			// Blob layout: the magic bytes, a 4-byte field whose first byte is 1, a 4-byte key
			// length, then the key. A 32-byte key gives the magic length plus 40 bytes.
			byte[] blob = new byte[BCryptNative.KeyDataBlobMagic.Length + 4 + 4 + key.Length];
			int position = 0;
			ArrayUtility.Copy(BCryptNative.KeyDataBlobMagic, 0, blob, position, BCryptNative.KeyDataBlobMagic.Length);
			position += BCryptNative.KeyDataBlobMagic.Length;
			blob[position] = 1;
			// Only the low byte of this 4-byte field is written; the other three stay zero from
			// the new array.
			position += 4;
			ArrayUtility.Copy(BitConverter.GetBytes(key.Length), 0, blob, position, 4);
			position += 4;
			ArrayUtility.Copy(key, 0, blob, position, key.Length);
			status = (int)BCryptNative.ImportKey(algorithmHandle, IntPtr.Zero, BCryptNative.KeyDataBlob, out keyHandle, keyObject, objectLength, blob, blob.Length, 0u);
			if (status != 0) {
				throw new CngException(1004, "Cannot import key. Error code: " + status);
			}
		}
		/// <summary>
		/// With native XTS-AES, the whole key becomes one key handle and blockLength becomes its
		/// data-unit length. Otherwise the key is split in half into two AES-ECB keys: the data key
		/// in keyHandle and the tweak key in tweakKeyHandle. A 64-byte key, for example, gives two
		/// 32-byte keys.
		/// </summary>
		public void SetKeyMaterial(byte[] key, int blockLength) {
			Dispose(false);
			cipherMode = XtsMode;
			messageBlockLength = blockLength;
			if (xtsSupported) {
				if (BCryptNative.OpenAlgorithmProvider(out algorithmHandle, "XTS-AES", null, 0) != 0) {
					throw new CngException(1003, "Cannot open XTS-AES algorithm provider.");
				}
				if (BCryptNative.GenerateSymmetricKey(algorithmHandle, out keyHandle, null, 0, key, key.Length, 0) != 0) {
					throw new CngException(1004, "Failed to generate symmetric key.");
				}
				byte[] lengthBytes = BitConverter.GetBytes(blockLength);
				if (BCryptNative.SetKeyProperty(keyHandle, BCryptNative.MessageBlockLength, lengthBytes, lengthBytes.Length, 0) != 0) {
					throw new CngException(1005, "Failed to set MessageBlockLength property.");
				}
			} else {
				// Both halves take key.Length / 2 bytes, so an odd-length key loses its last byte.
				byte[] dataKey = ByteUtility.SubArray(key, 0, key.Length / 2);
				byte[] tweakKey = ByteUtility.SubArray(key, key.Length / 2, key.Length / 2);
				int status = BCryptNative.OpenAlgorithmProvider(out algorithmHandle, "AES", null, 0);
				if (status != 0) {
					throw new CngException(1003, "Cannot open AES algorithm provider.");
				}
				// ECB is used because ProcessCipherBlocks applies the tweaks itself and only needs
				// independent block encryption.
				BCryptNative.SetProperty(algorithmHandle, BCryptNative.ChainingMode, Encoding.Unicode.GetBytes(BCryptNative.ChainModeEcb));
				int objectLength = BitConverter.ToInt32(BCryptNative.GetProperty(algorithmHandle, BCryptNative.ObjectLength), 0);
				keyObject = Marshal.AllocHGlobal(objectLength);
				ParameterSet2 dataBlob = new ParameterSet2();
				dataBlob.Append(BCryptNative.KeyDataBlobMagic);
				dataBlob.Append(new byte[]
				{
					1,
					0,
					0,
					0
				});
				dataBlob.Append(BitConverter.GetBytes(dataKey.Length), 0, 4);
				dataBlob.Append(dataKey, 0, dataKey.Length);
				status = (int)BCryptNative.ImportKey(algorithmHandle, IntPtr.Zero, BCryptNative.KeyDataBlob, out keyHandle, keyObject, objectLength, dataBlob.GetBuffer(), dataBlob.GetLength(), 0u);
				if (status != 0) {
					throw new CngException(1004, "Cannot import key. Error code: " + status);
				}
				// The tweak key gets its own key object of the same size, imported through the
				// same provider handle.
				tweakKeyObject = Marshal.AllocHGlobal(objectLength);
				ParameterSet2 tweakBlob = new ParameterSet2();
				tweakBlob.Append(BCryptNative.KeyDataBlobMagic);
				tweakBlob.Append(new byte[]
				{
					1,
					0,
					0,
					0
				});
				tweakBlob.Append(BitConverter.GetBytes(tweakKey.Length), 0, 4);
				tweakBlob.Append(tweakKey, 0, tweakKey.Length);
				status = (int)BCryptNative.ImportKey(algorithmHandle, IntPtr.Zero, BCryptNative.KeyDataBlob, out tweakKeyHandle, tweakKeyObject, objectLength, tweakBlob.GetBuffer(), tweakBlob.GetLength(), 0u);
				if (status != 0) {
					throw new CngException(1004, "Cannot import key. Error code: " + status);
				}
			}
		}
		public CipherMode GetChainingMode() {
			return cipherMode;
		}
		public PaddingMode GetPadding() {
			return paddingMode;
		}
		public int GetInputBlockSize() {
			return blockSize;
		}
		/// <summary>
		/// XTS goes to ProcessCipherBlocks at sector counterOffset. Otherwise the whole 16-byte
		/// blocks are encrypted in the loop, and on a padded final call the remainder is padded
		/// into one extra block. With PKCS7, count 20 gives 16 bytes from the loop plus 4 data
		/// bytes and 12 bytes of value 12, so 32 bytes are returned. Count 32 returns 48, because a
		/// full pad block is added.
		/// </summary>
		public int Encrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool final) {
			if (cipherMode == XtsMode) {
				return ProcessCipherBlocks(input, inputOffset, count, output, outputOffset, counterOffset, true, final);
			}
			int status = 0;
			bool isCtr = cipherMode == CtrMode;
			int remainder;
			// CFB with 1-byte segments and no padding accepts any length; every other case
			// measures the remainder against 16.
			if (paddingMode == PaddingMode.None && blockSize == 1) {
				remainder = 0;
			} else {
				remainder = count % 16;
			}
			if (final) {
				if (remainder > 0 && paddingMode == PaddingMode.None) {
					throw new CngException(1002, "Length is not a multiple of InputBlockSize and Padding is set to None.");
				}
				// The output must hold count rounded up past the remainder to one more block.
				if (paddingMode != PaddingMode.None && output.Length - outputOffset < count + blockSize - remainder) {
					throw new CngException(1005, "The output buffer is too small.");
				}
			} else if (remainder > 0) {
				throw new CngException(1005, "Length must be a multiple of InputBlockSize.");
			}
			int processed = 0;
			int written = 0;
			int chunk = count - remainder;
			byte[] inBuffer = input;
			byte[] outBuffer = output;
			// When count is below 16, chunk starts at 0 and the loop is skipped, leaving only the
			// padded final block.
			while (chunk > processed) {
				chunk = count - remainder - processed;
				if (isCtr) {
					written = ProcessCtr(input, inputOffset, chunk, output, outputOffset);
				} else {
					// A nonzero offset forces a copy into a zero-based temporary for the native
					// call; results go back to output at outputOffset.
					if (inputOffset > 0) {
						inBuffer = new byte[chunk];
						Array.Copy(input, inputOffset, inBuffer, 0, inBuffer.Length);
					}
					if (outputOffset > 0) {
						outBuffer = new byte[chunk];
					}
					status = BCryptNative.Encrypt(keyHandle, inBuffer, chunk, IntPtr.Zero, iv, ivLength, outBuffer, outBuffer.Length, out written, 0);
					if (status != 0) {
						throw new CngException(1005, "Encrypt Error: " + status);
					}
					if (outputOffset > 0) {
						Array.Copy(outBuffer, 0, output, outputOffset, written);
					}
				}
				processed += written;
				inputOffset += written;
				outputOffset += written;
			}
			// The leftover bytes are placed in a 16-byte block, padded, encrypted in place and
			// written after the loop output.
			if (final && paddingMode != PaddingMode.None) {
				inBuffer = new byte[16];
				Array.Copy(input, inputOffset, inBuffer, 0, remainder);
				AddPadding(inBuffer, remainder, 16 - remainder, paddingMode);
				if (isCtr) {
					written = ProcessCtr(inBuffer, 0, inBuffer.Length, inBuffer, 0);
				} else {
					status = BCryptNative.Encrypt(keyHandle, inBuffer, inBuffer.Length, IntPtr.Zero, iv, ivLength, inBuffer, inBuffer.Length, out written, 0);
					if (status != 0) {
						throw new CngException(1005, "Encrypt Error: " + status);
					}
				}
				Array.Copy(inBuffer, 0, output, outputOffset, written);
				processed += written;
			}
			return processed;
		}
		/// <summary>
		/// XTS goes to ProcessCipherBlocks. Otherwise count 0 returns 0 and count must be a
		/// multiple of blockSize. On a final call, the output needs room for at least one block,
		/// and with padding the return value is the unpadded length.
		/// </summary>
		public int Decrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool final) {
			if (cipherMode == XtsMode) {
				return ProcessCipherBlocks(input, inputOffset, count, output, outputOffset, counterOffset, false, final);
			}
			if (count == 0) {
				return 0;
			}
			int status = 0;
			bool isCtr = cipherMode == CtrMode;
			if (final && output.Length - outputOffset < blockSize) {
				throw new CngException(1005, "The output buffer is too small.");
			}
			if (count % blockSize > 0) {
				throw new CngException(1005, "Length must be a multiple of InputBlockSize.");
			}
			int processed = 0;
			int written = 0;
			int chunk = count;
			byte[] inBuffer = input;
			byte[] outBuffer = output;
			while (chunk > processed) {
				chunk = count - processed;
				if (isCtr) {
					// outputOffset is not advanced in this loop, unlike in Encrypt, so CTR output
					// is placed at outputOffset + processed.
					written = ProcessCtr(input, inputOffset, chunk, output, outputOffset + processed);
				} else {
					if (inputOffset > 0) {
						inBuffer = new byte[chunk];
						Array.Copy(input, inputOffset, inBuffer, 0, inBuffer.Length);
					}
					if (outputOffset > 0) {
						outBuffer = new byte[chunk];
					}
					status = BCryptNative.Decrypt(keyHandle, inBuffer, chunk, IntPtr.Zero, iv, ivLength, outBuffer, outBuffer.Length, out written, 0);
					if (status != 0) {
						throw new CngException(1005, "Decrypt Error: " + status);
					}
					if (outputOffset > 0) {
						Array.Copy(outBuffer, 0, output, outputOffset + processed, written);
					}
				}
				processed += written;
				inputOffset += written;
			}
			if (final && paddingMode != PaddingMode.None) {
				// For example, 32 decrypted bytes ending in the PKCS7 byte 12 are copied back as
				// the first 20 bytes, and 20 is returned.
				outBuffer = RemovePadding(output, outputOffset, processed, paddingMode);
				Array.Copy(outBuffer, 0, output, outputOffset, outBuffer.Length);
				processed = outBuffer.Length;
			}
			return processed;
		}
		/// <summary>
		/// Count 20 with ivLength 16 gives 2 blocks and a 32-byte stream. The counter values are
		/// copied in, ECB-encrypted in place, and the first 20 keystream bytes are XORed with the
		/// input. The other 12 are dropped, so the next call begins at the next unused counter.
		/// </summary>
		private int ProcessCtr(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			int written = 0;
			int requested = count;
			long blocks = (count + ivLength - 1) / ivLength;
			int streamLength = (int)(blocks * ivLength);
			if (counterBuffer.Length < streamLength) {
				counterBuffer = new byte[streamLength];
			}
			for (int block = 0; block < blocks; block++) {
				Array.Copy(iv, 0, counterBuffer, block * ivLength, ivLength);
				// The counter moves on once per block, so state carries across calls through iv.
				IncrementCounter(iv, 1);
			}
			int status = BCryptNative.Encrypt(keyHandle, counterBuffer, streamLength, IntPtr.Zero, null, 0, counterBuffer, streamLength, out written, 0);
			if (status != 0) {
				throw new CngException(1005, "ProcessCTR Error: " + status);
			}
			if (written > requested) {
				written = requested;
			}
			for (int index = 0; index < written; index++) {
				output[index + outputOffset] = (byte)(input[index + inputOffset] ^ counterBuffer[index]);
			}
			return written;
		}
		/// <summary>
		/// Treats the array as a big-endian number: the last byte is the least significant.
		/// </summary>
		private void IncrementCounter(byte[] counter, int amount) {
			if (amount == 1) {
				for (int index = counter.Length - 1; index >= 0; index--) {
					// For example, ...0x00 0xFF becomes ...0x01 0x00, and an all-0xFF counter
					// wraps to all zeros.
					if ((counter[index] & 0xFF) == 0xFF) {
						counter[index] = 0;
					} else {
						counter[index] = (byte)(counter[index] + 1);
						return;
					}
				}
				return;
			}
			// Adds amount one byte per position from the end, carrying by adding 1 to what remains
			// of amount. A last byte of 0xF0 plus 0x20 becomes 0x10 and carries 1 into the byte
			// before it.
			for (int position = counter.Length - 1; position >= 0; position--) {
				int addend = amount & 0xFF;
				amount >>= 8;
				int current = counter[position];
				if (current + addend > 255) {
					counter[position] = (byte)(current + addend & 0xFF);
					amount++;
				} else {
					counter[position] = (byte)(counter[position] + addend);
					if (amount == 0) {
						break;
					}
				}
			}
		}
		/// <summary>
		/// Sets the sector that the next XTS Encrypt or Decrypt uses as its tweak.
		/// </summary>
		public void SetCounterOffset(long offset) {
			counterOffset = offset;
		}
		/// <summary>
		/// The emulated path only reads the field; with native XTS the key property is updated too,
		/// so both stay in step.
		/// </summary>
		public void SetMessageBlockLength(int length) {
			messageBlockLength = length;
			if (xtsSupported) {
				byte[] lengthBytes = BitConverter.GetBytes(length);
				if (BCryptNative.SetKeyProperty(keyHandle, BCryptNative.MessageBlockLength, lengthBytes, lengthBytes.Length, 0) != 0) {
					throw new CngException(1005, "Failed to set MessageBlockLength property.");
				}
			}
		}
		/// <summary>
		/// Applies XTS to count bytes starting at the given sector, either natively or by emulation
		/// with ciphertext stealing for a final partial block. Requires at least 16 bytes, returns
		/// the bytes processed and adds whole data units to counterOffset.
		/// </summary>
		public int ProcessCipherBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, long sector, bool encrypt, bool final) {
			if (count == 0) {
				return 0;
			}
			if (count < 16) {
				throw new CngException(1005, "Invalid Input.");
			}
			int written = 0;
			byte[] source = input;
			byte[] target = output;
			if (inputOffset > 0) {
				source = new byte[count];
				Array.Copy(input, inputOffset, source, 0, source.Length);
			}
			if (outputOffset > 0) {
				target = new byte[count];
			}
			if (xtsSupported) {
				// The native tweak is the 8-byte sector number in BitConverter's machine byte
				// order.
				byte[] tweak = BitConverter.GetBytes(sector);
				int result = encrypt ? BCryptNative.Encrypt(keyHandle, source, count, IntPtr.Zero, tweak, tweak.Length, target, count, out written, 0) : BCryptNative.Decrypt(keyHandle, source, count, IntPtr.Zero, tweak, tweak.Length, target, count, out written, 0);
				if (result != 0) {
					throw new CngException(1005, "Encrypt Error: " + result);
				}
				if (outputOffset > 0) {
					Array.Copy(target, 0, output, outputOffset, count);
				}
				// For example, 1024 bytes with 512-byte units advance counterOffset by 2; integer
				// division means a partial unit adds nothing.
				counterOffset += written / messageBlockLength;
				return written;
			}
			long tweakValue = sector;
			int status = 0;
			int total = 0;
			int fullBlocks = count / 16;
			int tail = count % 16;
			if (tail > 0 && !final) {
				throw new CngException(1005, "Length is not a multiple of InputBlockSize.");
			}
			// A tail holds back the last full block for stealing: count 40 gives fullBlocks 2,
			// tail 8, plainBlocks 1 and plainLength 16.
			int plainBlocks = tail == 0 ? fullBlocks : fullBlocks - 1;
			int plainLength = plainBlocks * 16;
			byte[] tweakBlock = new byte[16];
			// One tweak per block, rounded up: count 40 needs 48 bytes, which is three tweaks.
			byte[] tweaks = new byte[(count + 16 - 1) / 16 * 16];
			int block = 0;
			// Runs at least once. Each data unit (32 blocks for 512 bytes) starts from a freshly
			// encrypted sector number, and the tweak then doubles once per block.
			for (; block < fullBlocks || block == 0; block++) {
				if (block % (messageBlockLength / 16) == 0) {
					Array.Clear(tweakBlock, 0, 16);
					ByteUtility.WriteLong(tweakValue++, tweakBlock, 0, 8);
					status = BCryptNative.Encrypt(tweakKeyHandle, tweakBlock, tweakBlock.Length, IntPtr.Zero, null, 0, tweakBlock, tweakBlock.Length, out written, 0);
					if (status != 0) {
						throw new CngException(1005, "Encrypt Error: " + status);
					}
				}
				Array.Copy(tweakBlock, 0, tweaks, block * 16, 16);
				DoubleTweak(tweakBlock);
			}
			// After the loop, tweakBlock has been doubled once more, which gives the tweak for the
			// partial block's position.
			if (tail > 0) {
				Array.Copy(tweakBlock, 0, tweaks, block * 16, 16);
			}
			// XOR with the tweak, ECB in one call, then XOR again, for every block that is not
			// involved in stealing.
			for (int index = 0; index < plainLength; index++) {
				target[index] = (byte)(source[index] ^ tweaks[index]);
			}
			status = encrypt ? BCryptNative.Encrypt(keyHandle, target, plainLength, IntPtr.Zero, null, 0, target, plainLength, out written, 0) : BCryptNative.Decrypt(keyHandle, target, plainLength, IntPtr.Zero, null, 0, target, plainLength, out written, 0);
			if (status != 0) {
				throw new CngException(1005, "Encrypt Error: " + status);
			}
			total += written;
			for (int index = 0; index < plainLength; index++) {
				target[index] ^= tweaks[index];
			}
			if (tail != 0) {
				byte[] lastBlock = new byte[16];
				int currentTweak;
				int nextTweak;
				// Encryption uses the earlier tweak for the last full block and the later one for
				// the stolen block; decryption swaps them so each block is undone with the tweak
				// it was encrypted under.
				if (encrypt) {
					currentTweak = plainLength;
					nextTweak = plainLength + 16;
				} else {
					nextTweak = plainLength;
					currentTweak = plainLength + 16;
				}
				for (int index = 0; index < 16; index++) {
					target[index + plainLength] = (byte)(source[index + plainLength] ^ tweaks[index + currentTweak]);
				}
				Array.Copy(target, plainLength, lastBlock, 0, 16);
				status = encrypt ? BCryptNative.Encrypt(keyHandle, lastBlock, 16, IntPtr.Zero, null, 0, lastBlock, lastBlock.Length, out written, 0) : BCryptNative.Decrypt(keyHandle, lastBlock, 16, IntPtr.Zero, null, 0, lastBlock, lastBlock.Length, out written, 0);
				if (status != 0) {
					throw new CngException(1005, "Encrypt Error: " + status);
				}
				total += written;
				for (int index = 0; index < 16; index++) {
					target[index + plainLength] = (byte)(lastBlock[index] ^ tweaks[index + currentTweak]);
				}
				// The first tail bytes of the processed block move to the partial output. The
				// stolen block takes the source tail bytes plus the rest of the processed block,
				// is run with nextTweak, and lands at plainLength.
				byte[] stolen = lastBlock;
				for (int index = 0; index < tail; index++) {
					stolen[index] = source[index + plainLength + 16];
					target[index + plainLength + 16] = target[index + plainLength];
				}
				for (int index = tail; index < 16; index++) {
					stolen[index] = target[index + plainLength];
				}
				for (int index = 0; index < 16; index++) {
					stolen[index] ^= tweaks[index + nextTweak];
				}
				status = encrypt ? BCryptNative.Encrypt(keyHandle, stolen, 16, IntPtr.Zero, null, 0, stolen, 16, out written, 0) : BCryptNative.Decrypt(keyHandle, stolen, 16, IntPtr.Zero, null, 0, stolen, 16, out written, 0);
				if (status != 0) {
					throw new CngException(1005, "Encrypt Error: " + status);
				}
				// total ends as plainLength + 16 + tail, which is count; for example 16 + 16 + 8 =
				// 40.
				total += tail;
				for (int index = 0; index < 16; index++) {
					target[index + plainLength] = (byte)(stolen[index] ^ tweaks[index + nextTweak]);
				}
			}
			counterOffset += total / messageBlockLength;
			if (outputOffset > 0) {
				Array.Copy(target, 0, output, outputOffset, count);
			}
			return total;
		}
		/// <summary>
		/// Multiplies the tweak by x as XTS does, treating the bytes as little-endian. Each byte
		/// shifts left and passes its top bit to the next byte, and a carry out of byte 15 is
		/// folded into byte 0.
		/// </summary>
		private void DoubleTweak(byte[] tweak) {
			byte carryIn = 0;
			byte carryOut = 0;
			for (int index = 0; index < 16; index++) {
				carryOut = (byte)(tweak[index] >> 7);
				tweak[index] = (byte)((tweak[index] << 1 | carryIn) & 0xFF);
				carryIn = carryOut;
			}
			if (carryOut > 0) {
				tweak[0] ^= 135;
			}
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Does the same cleanup whether it is called from Dispose, the finalizer, Configure or
		/// SetKeyMaterial.
		/// </summary>
		private void Dispose(bool disposing) {
			ReleaseKeys();
			if (algorithmHandle != IntPtr.Zero) {
				BCryptNative.CloseAlgorithmProvider(algorithmHandle, 0);
				algorithmHandle = IntPtr.Zero;
			}
		}
		/// <summary>
		/// Keys are destroyed before the provider is closed, and each handle is zeroed so repeated
		/// calls skip it.
		/// </summary>
		private void ReleaseKeys() {
			if (keyHandle != IntPtr.Zero) {
				BCryptNative.DestroyKey(keyHandle);
				keyHandle = IntPtr.Zero;
			}
			if (keyObject != IntPtr.Zero) {
				Marshal.FreeHGlobal(keyObject);
				keyObject = IntPtr.Zero;
			}
			if (tweakKeyHandle != IntPtr.Zero) {
				BCryptNative.DestroyKey(tweakKeyHandle);
				tweakKeyHandle = IntPtr.Zero;
			}
			if (tweakKeyObject != IntPtr.Zero) {
				Marshal.FreeHGlobal(tweakKeyObject);
				tweakKeyObject = IntPtr.Zero;
			}
		}
		/// <summary>
		/// Writes count pad bytes at offset. Encrypt always passes 16 - remainder, so with a
		/// remainder of 4, PKCS7 writes twelve bytes of 12 and ANSIX923 writes eleven zeros then
		/// 12.
		/// </summary>
		private static void AddPadding(byte[] buffer, int offset, int count, PaddingMode padding) {
			if (count > 0) {
				switch (padding) {
					case PaddingMode.ISO10126:
						AlgorithmFactory.FillRandom(buffer, offset, count - 1);
						buffer[offset + count - 1] = (byte)(count & 0xFF);
						break;
					case PaddingMode.ANSIX923:
						for (int index = 0; index < count - 1; index++) {
							buffer[offset + index] = 0;
						}
						buffer[offset + count - 1] = (byte)(count & 0xFF);
						break;
					case PaddingMode.Zeros:
						for (int index = 0; index < count; index++) {
							buffer[offset + index] = 0;
						}
						break;
					case PaddingMode.PKCS7:
						for (int index = 0; index < count; index++) {
							buffer[offset + index] = (byte)(count & 0xFF);
						}
						break;
				}
			}
		}
		/// <summary>
		/// Returns a new array holding count minus the pad length. Zeros counts trailing zero
		/// bytes, and the other modes read the last byte. It throws only when that length exceeds
		/// count, and count 0 gives an empty array.
		/// </summary>
		private static byte[] RemovePadding(byte[] buffer, int offset, int count, PaddingMode padding) {
			int padLength = 0;
			if (count > 0) {
				switch (padding) {
					case PaddingMode.ISO10126:
						padLength = buffer[offset + count - 1];
						break;
					case PaddingMode.ANSIX923:
						padLength = buffer[offset + count - 1];
						break;
					case PaddingMode.Zeros:
						while (count > padLength && buffer[offset + count - padLength - 1] == 0) {
							padLength++;
						}
						break;
					case PaddingMode.PKCS7:
						padLength = buffer[offset + count - 1];
						break;
				}
				if (padLength > count) {
					throw new CngException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
				}
			}
			byte[] result = new byte[count - padLength];
			Array.Copy(buffer, offset, result, 0, result.Length);
			return result;
		}
	}
}
