/*
 * Computes a message digest or keyed hash over data read in 256 KiB chunks. The data comes from a
 * caller-supplied DataStream, from a file named by the input text, or from bytes appended in
 * memory. Process opens the source, feeds each chunk to ProcessBlock, sends a final block and then
 * closes the source. ProcessBlock builds the hash engine on demand from the algorithm code and
 * returns the digest bytes. engineState ties the methods together: setters that change the
 * algorithm or provider mode set it to 0 to force a rebuild, and a final block leaves it at 2 so
 * the next block starts a new digest. Progress goes to an optional listener as a byte count and a
 * percentage.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DataAccess
{
	internal sealed partial class DigestProcessor : EmptyBytes
	{
		/// <summary>
		/// Numeric algorithm code. InitializeEngine and GetAlgorithmName map the codes 0–22 to
		/// names and reject any other code with error 101.
		/// </summary>
		private int algorithm;
		protected internal CryptoService hashEngine;
		private CryptoService keyedHashEngine;
		protected internal ProgressListener listener;
		protected internal DataStream source;
		/// <summary>
		/// 0 means the engine must be built before the next block, 1 means it is ready for data,
		/// and 2 means the last block was final. ProcessBlock rebuilds the engine on 0 or 2.
		/// </summary>
		private int engineState;
		/// <summary>
		/// Expected input length used for percentages, or -1 when it could not be determined.
		/// </summary>
		private long totalLength;
		private long processedLength;
		/// <summary>
		/// When set, GetDigest passes the stored digest through Base64Encoder before returning it.
		/// Reset turns it on.
		/// </summary>
		private bool encodeDigest;
		private bool useKeyedHash;
		private bool closeSource;
		/// <summary>
		/// Applies only to streams the caller supplied. OpenSource always closes the streams it
		/// opens itself.
		/// </summary>
		private bool closeInputAfterProcessing;
		private bool usePlatformHash;
		private bool useKeccak;
		/// <summary>
		/// Text that OpenSource opens as a file. When it is non-empty it takes precedence over
		/// pendingInput.
		/// </summary>
		protected internal ByteBuffer2 inputBuffer = new ByteBuffer2();
		protected internal DigestState pendingInput = new DigestState();
		private ByteBuffer2 digest = new ByteBuffer2();
		private ByteBuffer2 key = new ByteBuffer2();

		public DigestProcessor(object listenerObject, object owner) : base(owner)
		{
			if (listenerObject is ProgressListener) {
				listener = (ProgressListener)listenerObject;
			}
			// Reset runs while source is still null, so its CloseSource call has nothing to close.
			// The defaults below are applied after it.
			Reset();
			closeInputAfterProcessing = true;
			usePlatformHash = false;
			useKeccak = false;
		}

		public void AppendInput(byte[] data)
		{
			pendingInput.PQ(data);
		}

		public void SetInputText(string text)
		{
			inputBuffer.M(text);
		}

		public byte[] GetDigest()
		{
			// For a 256-bit size the expected length is 32 bytes. The two flags then choose one of
			// two conversions. When both flags are true, or both are false, the stored bytes come
			// back unchanged.
			bool sizeMismatch = !(digest.k() == GetDigestSize() / 8);
			if (encodeDigest | sizeMismatch) {
				// The bytes are copied first because each conversion writes back into digest
				// itself.
				ByteBuffer2 raw = new ByteBuffer2();
				raw.n(digest.M(), digest.k());
				if (encodeDigest && !sizeMismatch) {
					digest.l();
					Base64Encoder.f(raw.M(), raw.k(), digest);
				} else if (!encodeDigest & sizeMismatch) {
					digest.l();
					Base64Encoder.U(raw.f(), digest);
				}
			}
			return digest.M();
		}

		public void SetAlgorithm(int value)
		{
			// Only a real change forces a rebuild, so setting the same code again keeps a digest
			// in progress.
			if (value != algorithm) {
				engineState = 0;
			}
			algorithm = value;
		}

		public void SetKey(byte[] value)
		{
			key.b(value);
		}

		public void SetReturnDigest(bool value)
		{
			encodeDigest = value;
		}

		public int GetDigestSize()
		{
			return CryptoFactory.M(GetAlgorithmName());
		}

		public void SetUsePlatformHash(bool value)
		{
			if (value != usePlatformHash) {
				usePlatformHash = value;
				engineState = 0;
			}
		}

		public void Process()
		{
			// 262144 bytes, that is 256 KiB, per read.
			byte[] buffer = new byte[262144];
			int count = 0;
			digest.l();
			OpenSource();
			try {
				do {
					count = source.rG(buffer);
					if (count > 0) {
						ProcessBlock(StringUtil2.a(buffer, 0, count), false);
					}
					// A non-positive count ends the loop, and AdvanceProgress ignores it, so
					// reaching the end of input raises no extra progress event.
					AdvanceProgress(count);
				} while (count > 0);
				// The closing call passes hmj with isFinal set. That call fetches the hash value
				// and marks the engine finished.
				ProcessBlock(hmj, true);
			} catch (IOException ex) {
				throw new EdiException(104, "An I/O exception has occurred: " + EdiException.J(ex));
			} finally {
				// The source is closed and the field is set to null even when hashing fails, so
				// the next Process opens its input again.
				CloseSource();
			}
		}
        
		public byte[] ProcessBlock(byte[] data, bool isFinal)
		{
			digest.l();
			// State 2 triggers a fresh engine, so a block after a final one starts a new digest
			// instead of extending the finished one.
			if (engineState == 0 || engineState == 2) {
				InitializeEngine();
			}
			if (isFinal) {
				try {
					if (useKeyedHash) {
						keyedHashEngine.AppendKeyedHashData(data, true);
						// Only the final branch writes a hash value into digest.
						digest.b(keyedHashEngine.GetKeyedHashValue());
					} else {
						hashEngine.AppendHashData(data, true);
						digest.b(hashEngine.GetHashValue());
					}
					engineState = 2;
				} catch (Exception ex) {
					// Any engine failure is rethrown as error 0 carrying the original exception
					// text.
					throw new EdiException(0, EdiException.J(ex));
				}
			} else {
				try {
					if (useKeyedHash) {
						keyedHashEngine.AppendKeyedHashData(data, false);
					} else {
						hashEngine.AppendHashData(data, false);
					}
				} catch (Exception ex) {
					throw new EdiException(0, EdiException.J(ex));
				}
			}
			return digest.M();
		}

		protected internal string GetSetOption(SettingRequest request)
		{
			// HashSize can only be read. A write with that name falls through the chain below and
			// ends in the base handler.
			if (request.a("HashSize") && request.S()) {
				return string.Concat(GetDigestSize());
			}
			if (request.a("SHA3UseKeccak")) {
				if (request.S()) {
					return useKeccak.ToString();
				}
				// The Keccak choice is read only inside InitializeEngine, so it takes effect the
				// next time the engine is built.
				useKeccak = request.b();
			} else if (request.a("CloseInputStreamAfterProcessing")) {
				if (request.S()) {
					return closeInputAfterProcessing.ToString();
				}
				closeInputAfterProcessing = request.b();
			} else if (request.a("UseFIPSCompliantAPI")) {
				if (request.S()) {
					return base.Qj(request);
				}
				// The base handler stores the setting. The engine is rebuilt only when the new
				// value differs from hmp.
				if (hmp != request.b()) {
					base.Qj(request);
					engineState = 0;
				}
			} else if (request.a("UsePlatformHash")) {
				if (request.S()) {
					if (!usePlatformHash) {
						return "False";
					}
					return "True";
				}
				SetUsePlatformHash(request.b());
			} else {
				return base.Qj(request);
			}
			return "";
		}

		/// <summary>
		/// Restores per-run defaults and closes any source this class opened.
		/// closeInputAfterProcessing, usePlatformHash and useKeccak are not touched.
		/// </summary>
		protected internal void Reset()
		{
			// Code 2 selects sha256.
			algorithm = 2;
			key.l();
			pendingInput.o();
			inputBuffer.l();
			digest.l();
			CloseSource();
			totalLength = 0L;
			processedLength = 0L;
			engineState = 0;
			encodeDigest = true;
			useKeyedHash = false;
			hashEngine = null;
			keyedHashEngine = null;
		}

		protected internal void InitializeEngine()
		{
			// Both engines are recreated on every build. useKeyedHash is cleared so that only the
			// keyed cases below turn it back on.
			useKeyedHash = false;
			hashEngine = new CryptoService();
			keyedHashEngine = new CryptoService();
			int providerMode = 0;
			// With platform hashing on, each unkeyed provider gets mode 2 instead of 0. Keyed
			// hashes take no mode.
			if (usePlatformHash) {
				providerMode = 2;
			}
			try {
				switch (algorithm) {
					case 0:
						hashEngine.InitializeHashProvider("sha1", providerMode);
						break;
					case 1:
						hashEngine.InitializeHashProvider("sha224", providerMode);
						break;
					case 2:
						hashEngine.InitializeHashProvider("sha256", providerMode);
						break;
					case 3:
						hashEngine.InitializeHashProvider("sha384", providerMode);
						break;
					case 4:
						hashEngine.InitializeHashProvider("sha512", providerMode);
						break;
					case 21:
						hashEngine.InitializeHashProvider("SHA512/224", providerMode);
						break;
					case 22:
						hashEngine.InitializeHashProvider("SHA512/256", providerMode);
						break;
					case 5:
						hashEngine.InitializeHashProvider("md2", providerMode);
						break;
					case 6:
						hashEngine.InitializeHashProvider("md4", providerMode);
						break;
					case 7:
						hashEngine.InitializeHashProvider("md5", providerMode);
						break;
					case 8:
						hashEngine.InitializeHashProvider("ripemd160", providerMode);
						break;
					case 9:
						hashEngine.InitializeHashProvider("md5sha1", providerMode);
						break;
					case 10:
						// Keyed cases take the key bytes at build time, so a new key applies only
						// after the engine is rebuilt.
						keyedHashEngine.InitializeKeyedHash("hmacmd5", key.M());
						useKeyedHash = true;
						break;
					case 16:
						keyedHashEngine.InitializeKeyedHash("hmacripemd160", key.M());
						useKeyedHash = true;
						break;
					case 11:
						keyedHashEngine.InitializeKeyedHash("hmacsha1", key.M());
						useKeyedHash = true;
						break;
					case 13:
						keyedHashEngine.InitializeKeyedHash("hmacsha256", key.M());
						useKeyedHash = true;
						break;
					case 14:
						keyedHashEngine.InitializeKeyedHash("hmacsha384", key.M());
						useKeyedHash = true;
						break;
					case 15:
						keyedHashEngine.InitializeKeyedHash("hmacsha512", key.M());
						useKeyedHash = true;
						break;
					case 12:
						keyedHashEngine.InitializeKeyedHash("hmacsha224", key.M());
						useKeyedHash = true;
						break;
					case 17:
						// Codes 17–20 pick Keccak or SHA-3 of the same size depending on
						// useKeccak.
						hashEngine.InitializeHashProvider((useKeccak ? "keccak224" : "sha3_224"), providerMode);
						break;
					case 18:
						hashEngine.InitializeHashProvider((useKeccak ? "keccak256" : "sha3_256"), providerMode);
						break;
					case 19:
						hashEngine.InitializeHashProvider((useKeccak ? "keccak384" : "sha3_384"), providerMode);
						break;
					case 20:
						hashEngine.InitializeHashProvider((useKeccak ? "keccak512" : "sha3_512"), providerMode);
						break;
					default:
						engineState = 1;
						throw new EdiException(101, "Unsupported algorithm");
				}
			} catch (CryptographicException) {
				// A CryptographicException is reported as an unsupported algorithm when the engine
				// used for the code is still uninitialized, and as an initialization error
				// otherwise. Codes 10–16 check the keyed engine, and all other codes check the
				// unkeyed one.
				if (algorithm >= 10 && algorithm <= 16) {
					if (keyedHashEngine.IsUninitialized()) {
						throw new EdiException(101, "Unsupported algorithm");
					}
				} else if (hashEngine.IsUninitialized()) {
					throw new EdiException(101, "Unsupported algorithm");
				}
				throw new EdiException(101, "Initialization error");
			}
			engineState = 1;
		}

		private void OpenSource()
		{
			// Both progress counters restart at 0 on every run.
			totalLength = (processedLength = 0L);
			closeSource = false;
			bool fromFile = false;
			// With no caller-supplied source, this class opens the input itself and therefore
			// closes it.
			if (source == null) {
				closeSource = true;
				if (inputBuffer.k() > 0) {
					fromFile = true;
					try {
						source = new FileReadStream2(inputBuffer.f());
					} catch (FileNotFoundException ex) {
						// A missing file becomes error 305.
						throw new EdiException(305, "An I/O exception has occurred: " + EdiException.J(ex));
					}
				} else {
					source = new MemoryInputStream(pendingInput.i());
				}
			} else {
				// A caller-supplied stream is closed only when CloseInputStreamAfterProcessing is
				// on.
				closeSource = closeInputAfterProcessing;
			}
			try {
				if (fromFile) {
					// The file length comes from the path, while other streams report their own
					// length. Any failure leaves -1, which disables percentages.
					totalLength = Base64Encoder.x(inputBuffer.f());
				} else {
					totalLength = source.uP();
				}
			} catch (Exception) {
				totalLength = -1L;
			}
		}

		private void CloseSource()
		{
			try {
				if (closeSource && source != null) {
					source.uZ();
				}
			} catch (IOException) {
				throw new EdiException(304, "Error writing data.");
			} finally {
				source = null;
			}
		}

		private string GetAlgorithmName()
		{
			// These names are used by GetDigestSize for the size lookup. For codes 21, 22 and
			// 17–20 they differ from the provider names in InitializeEngine, and codes 17–20
			// return the sha3 names whatever useKeccak is.
			switch (algorithm) {
				case 0:
					return "sha1";
				case 1:
					return "sha224";
				case 2:
					return "sha256";
				case 3:
					return "sha384";
				case 4:
					return "sha512";
				case 21:
					return "sha512_224";
				case 22:
					return "sha512_256";
				case 5:
					return "md2";
				case 6:
					return "md4";
				case 7:
					return "md5";
				case 8:
					return "ripemd160";
				case 9:
					return "md5sha1";
				case 10:
					return "hmacmd5";
				case 16:
					return "hmacripemd160";
				case 11:
					return "hmacsha1";
				case 13:
					return "hmacsha256";
				case 14:
					return "hmacsha384";
				case 15:
					return "hmacsha512";
				case 12:
					return "hmacsha224";
				case 17:
					return "sha3_224";
				case 18:
					return "sha3_256";
				case 19:
					return "sha3_384";
				case 20:
					return "sha3_512";
				default:
					engineState = 1;
					throw new EdiException(101, "Unsupported algorithm");
			}
		}

		public void AdvanceProgress(long count)
		{
			if (count <= 0L) {
				return;
			}
			processedLength += count;
			int percent = -1;
			if (totalLength > 0L) {
				// For example, 250 of 1000 bytes gives 25. Anything past the expected length is
				// capped at 100, and an unknown length reports -1.
				percent = (int)(processedLength * 100L / totalLength);
				if (percent > 100) {
					percent = 100;
				}
			}
			NotifyProgress(processedLength, percent);
		}

		public void ReportStatus(int code, string message)
		{
			// Listener calls are skipped when the constructor received no ProgressListener.
			if (listener != null) {
				listener.ve(code, message);
			}
		}

		public void NotifyProgress(long processed, int percent)
		{
			if (listener != null) {
				listener.vu(processed, percent);
			}
		}
	}
}
