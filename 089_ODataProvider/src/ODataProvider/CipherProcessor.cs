/*
 * Runs symmetric encryption and decryption over byte arrays, files or ByteSink streams through the
 * HashTransform held in engine, with the algorithm, mode, padding, key, IV and AEAD tag chosen by
 * setters or by name through ApplyProperty. Process is the core. Its first call in a run validates
 * the settings and sets up engine through PrepareCipher, later calls feed further chunks, and a
 * call with isFinal flushes the rest and ends the run. The processingState field carries the run
 * between calls, and every key, IV or input setter puts it back to zero so the next call prepares
 * the cipher again. ProcessStreams uses OpenStreams to pick the input and output, sends the data
 * through Process in chunks, then calls CloseStreams, which copies in-memory output into
 * outputData for GetResult. Byte counts and messages go to the owner when it is a
 * ProgressReporter.
 */
using System;

namespace ODataProvider
{
	internal class CipherProcessor : Buffers
	{
		/// <summary>
		/// Values for the algorithmId constructor argument. InitializeAlgorithm turns each one into
		/// algorithmName and throws 101 for any other value.
		/// </summary>
		private const int AlgorithmAes = 0;
		private const int AlgorithmBlowfish = 1;
		private const int AlgorithmCast5 = 2;
		private const int AlgorithmDes = 3;
		private const int AlgorithmIdea = 4;
		private const int AlgorithmRc2 = 5;
		private const int AlgorithmRc4 = 6;
		private const int AlgorithmTea = 7;
		private const int AlgorithmTripleDes = 8;
		private const int AlgorithmTwofish = 9;
		private const int AlgorithmRijndael = 10;
		private const int AlgorithmChaCha20 = 11;
		private const int AlgorithmSalsa20 = 12;

		/// <summary>
		/// Selects the TEA family member. SetTeaVariant maps each value to the name the engine is
		/// given.
		/// </summary>
		private const int TeaVariantXxtea = 0;
		private const int TeaVariantXtea = 1;
		private const int TeaVariantTea = 2;

		/// <summary>
		/// Values for cipherMode. MapCipherMode translates them when the cipher is prepared. Ofb8
		/// and Cfb8 share OFB and CFB there and differ only through the FeedbackSize option.
		/// </summary>
		private const int ModeCbc = 0;
		private const int ModeEcb = 1;
		private const int ModeOfb = 2;
		private const int ModeCfb = 3;
		private const int ModeCts = 4;
		private const int ModeOfb8 = 5;
		private const int ModeGcm = 6;
		private const int ModeCfb8 = 7;
		private const int ModeCtr = 8;
		private const int ModeXts = 9;

		/// <summary>
		/// Values for paddingMode. MapPaddingMode turns them into
		/// System.Security.Cryptography.PaddingMode members.
		/// </summary>
		private const int PaddingPkcs7 = 0;
		private const int PaddingZeros = 1;
		private const int PaddingNone = 2;
		private const int PaddingAnsiX923 = 3;
		private const int PaddingIso10126 = 4;

		private int algorithm;
		protected internal HashTransform engine;
		private int paddingMode;
		private int cipherMode;
		private ByteSink inputStream;
		private ByteSink outputStream;
		/// <summary>
		/// Run state used by Process. 0 means nothing is prepared, 1 means a decrypt is still
		/// collecting a leading IV, 2 means an encrypt run is active and 3 means a decrypt run is
		/// active.
		/// </summary>
		private int processingState;
		/// <summary>
		/// Set by OpenStreams and left at -1 when the input size can't be read. Any value of zero
		/// or less makes ReportBytesProcessed report -1 percent.
		/// </summary>
		private long totalBytes;
		private long processedBytes;
		private bool overwriteOutput;
		private long initialCounter;
		private int teaVariant;
		private int teaRounds;
		private int xteaAlgorithm;
		/// <summary>
		/// Length in bits. PrepareCipher and Process divide it by 8 to get the tag byte count, so
		/// the default of 128 from ResetState gives 16 bytes.
		/// </summary>
		private int authTagLength;
		private bool chaChaAead;
		private int salsaAlgorithm;
		private int salsaRounds;
		private int xtsDataUnitLength;
		private long xtsInitialTweak;
		private ProgressReporter progressReporter;
		/// <summary>
		/// Set again for each run by OpenStreams. They are true for streams this class opens
		/// itself, and copy closeInputStream and closeOutputStream for streams the caller supplied.
		/// </summary>
		private bool closeInputWhenDone;
		private bool closeOutputWhenDone;
		private bool closeInputStream;
		private bool closeOutputStream;
		private int blockSize;
		private int keySize;
		private bool includeIv;
		private bool includeAuthTag;
		private int keyPasswordIterations;
		private bool usePlatformAes;
		/// <summary>
		/// Only GetBlockBytes reads this, as the ChaCha20 IV byte count. That count is also what
		/// PrepareCipher checks against 8 and 12 for ChaCha20-Poly1305.
		/// </summary>
		private int ivLength;
		/// <summary>
		/// Zero means the data is written raw. Any other value makes ProcessStreams pass the data
		/// through ConversionHelper with this value. SetEncodingEnabled works only with the value
		/// 2.
		/// </summary>
		private int encryptedDataEncoding;
		/// <summary>
		/// ivInput holds the IV as supplied, read from the input or derived from a password.
		/// PrepareCipher copies it into iv, which is what engine is given and what a later GCM
		/// encryption compares against.
		/// </summary>
		protected internal ByteBuffer2 ivInput = new ByteBuffer2();
		protected internal ByteBuffer2 iv = new ByteBuffer2();
		private string algorithmName = "";
		private ByteBuffer2 key = new ByteBuffer2();
		private ByteBuffer2 inputData = new ByteBuffer2();
		private ByteBuffer2 outputData = new ByteBuffer2();
		private ByteBuffer2 inputFileName = new ByteBuffer2();
		private ByteBuffer2 outputFileName = new ByteBuffer2();
		private ByteBuffer2 keyPassword = new ByteBuffer2();
		/// <summary>
		/// resultBuffer collects the output of a single Process call. pendingData holds input that
		/// has arrived but that Process has not yet given to engine.
		/// </summary>
		private ByteBuffer resultBuffer = new ByteBuffer();
		private ByteBuffer pendingData = new ByteBuffer();
		private ByteBuffer2 additionalAuthData = new ByteBuffer2();
		private ByteBuffer2 authTag = new ByteBuffer2();
		/// <summary>
		/// Text forms of the additional data and the tag. PrepareCipher requires the data text to
		/// be hex and turns it into additionalAuthData before each AEAD run.
		/// </summary>
		private ByteBuffer2 additionalAuthDataText = new ByteBuffer2();
		private ByteBuffer2 authTagText = new ByteBuffer2();
		/// <summary>
		/// Key of the most recent AES-GCM encryption. Together with iv it lets PrepareCipher refuse
		/// a second encryption with the same key and IV.
		/// </summary>
		private ByteBuffer2 lastGcmKey = new ByteBuffer2();
		private ByteBuffer2 keyPasswordAlgorithm = new ByteBuffer2();
		private ByteBuffer2 keyPasswordSalt = new ByteBuffer2();

		/// <summary>
		/// The order matters here. InitializeAlgorithm needs algorithm to be set, and it throws for
		/// an unknown id. ResetState then sets the defaults, so values it covers, such as
		/// authTagLength and teaRounds, don't need to be set here. Fields it leaves alone, such as
		/// ivLength, salsaRounds, closeInputStream and usePlatformAes, keep the values set above.
		/// </summary>
		public CipherProcessor(object owner, object settings, int algorithmId) : base(settings)
		{
			if (owner is ProgressReporter) { progressReporter = (ProgressReporter)owner; }
			algorithm = algorithmId;

			includeIv = false;
			includeAuthTag = false;
			usePlatformAes = false;
			chaChaAead = false;
			closeInputStream = true;
			closeOutputStream = true;
			blockSize = 0;
			keySize = 0;
			ivLength = 12;
			salsaRounds = 20;
			xtsDataUnitLength = 512;
			xtsInitialTweak = 0L;

			SetKeyPasswordAlgorithm("MD5");

			InitializeAlgorithm();
			ResetState();
			SetPaddingMode(0);
		}

		/// <summary>
		/// Each of these setters resets processingState, so the next Process call prepares the
		/// cipher again with the new value.
		/// </summary>
		public void SetIv(byte[] value) { ResetProcessingState(); ivInput.E(value); }
		public void SetKey(byte[] value) { ResetProcessingState(); key.E(value); }

		public int GetCipherMode() { return cipherMode; }
		public void SetCipherMode(int value) { cipherMode = value; }

		public int GetPaddingMode() { return paddingMode; }
		public void SetPaddingMode(int value) { paddingMode = value; }

		/// <summary>
		/// Zero means nothing was set explicitly, and the algorithm default from
		/// GetDefaultBlockSize is used. The key size below follows the same rule.
		/// </summary>
		public int GetBlockSize() { if (blockSize != 0) return blockSize; return GetDefaultBlockSize(); }
		public void SetBlockSize(int value) { blockSize = value; }

		public int GetKeySize() { if (keySize != 0) return keySize; return GetDefaultKeySize(); }
		public void SetKeySize(int value) { keySize = value; }
		/// <summary>
		/// Depends on algorithmName. It therefore changes after SetTeaVariant, and after
		/// PrepareCipher replaces the name with the AEAD name.
		/// </summary>
		public virtual int GetDefaultKeySize() { return HashTransform.Jk(algorithmName); }

		/// <summary>
		/// The bytes go into inputData. OpenStreams reads inputData as the input only when neither
		/// an input stream nor an input file name has been set.
		/// </summary>
		public void SetKeyMaterial(byte[] value) { ResetProcessingState(); inputData.E(value); }
		/// <summary>
		/// outputData is filled only by CloseStreams, and only when the output of the last run went
		/// to an internal MemoryOutputStream.
		/// </summary>
		public byte[] GetResult() { return outputData.C(); }

		public void SetInputFileName(string value) { ResetProcessingState(); inputFileName.H(value); }
		public void SetOutputFileName(string value) { ResetProcessingState(); outputFileName.H(value); }

		/// <summary>
		/// Only the value 2 counts as enabled. Disabling clears the field only when it is 2, so
		/// another nonzero value set through the EncryptedDataEncoding property stays in place.
		/// </summary>
		public bool IsEncodingEnabled() { return encryptedDataEncoding == 2; }
		public void SetEncodingEnabled(bool value) { 
			if(value) {
				encryptedDataEncoding = 2;
			}else if(IsEncodingEnabled()) {
				encryptedDataEncoding = 0;
			}
		} 

		public void SetOverwriteOutput(bool value) { overwriteOutput = value; }

		public bool GetIncludeIv() { return includeIv; }
		public void SetIncludeIv(bool value) { includeIv = value; }

		public bool GetIncludeAuthTag() { return includeAuthTag; }
		public void SetIncludeAuthTag(bool value) { includeAuthTag = value; }

		public void SetAuthTagLength(int value) { authTagLength = value; }


		/// <summary>
		/// A non-empty password makes PrepareCipher derive both the key and the IV, replacing
		/// anything set through SetKey or SetIv.
		/// </summary>
		public void SetKeyPassword(string value) { keyPassword.H(value); }

		/// <summary>
		/// A value outside 0 to 2 stores teaVariant but leaves algorithmName unchanged.
		/// </summary>
		public void SetTeaVariant(int value) { teaVariant=value;
			if (teaVariant == TeaVariantXxtea) {
				algorithmName="xxtea";
			} else if(teaVariant == TeaVariantXtea) {
				algorithmName="xtea";
			} else if(teaVariant == TeaVariantTea) {
				algorithmName="tea";
			}
		}

		public void SetSalsaAlgorithm(int value) { salsaAlgorithm = value; }
		public int GetSalsaAlgorithm() { return salsaAlgorithm; }

		public void SetSalsaRounds(int value) { salsaRounds = value; }

		public void SetInitialCounter(long value) { initialCounter = value; }
		public long GetInitialCounter() { return initialCounter; }

		public void SetKeyPasswordAlgorithm(string value) { keyPasswordAlgorithm.H(value); }
		public virtual void SetAuthTagBytes(byte[] value) { authTag.E(value); }
		public virtual byte[] GetAuthTagBytes() { return authTag.C(); }
		/// <summary>
		/// Clears authTag first, so nothing from an earlier tag remains ahead of what
		/// ConversionHelper writes.
		/// </summary>
		public void SetAuthTagText(string value) { authTag.d(); ConversionHelper.C(value, authTag); }
		/// <summary>
		/// For ChaCha20 with encoding enabled, Process stores authTag in text form already, so it
		/// is copied as it is. In other cases the text is built only while authTagText is still
		/// empty. After that it is returned unchanged, even if authTag changes later.
		/// </summary>
		public string GetAuthTagText() {
			if (this.algorithm == AlgorithmChaCha20 && IsEncodingEnabled()) {
				authTagText.NT(authTag);
			}
			if (authTagText.f() <= 0 && authTag.f() > 0) {
				ConversionHelper.N(authTag.C(), authTag.f(), authTagText);
			}
			return authTagText.N();
		}

		public void SetAdditionalAuthData(string value) { additionalAuthDataText.H(value); }
		/// <summary>
		/// Built from additionalAuthData only when no text was set, in the same way as the tag
		/// text.
		/// </summary>
		public string GetAdditionalAuthDataText() {
			if (additionalAuthDataText.f() <= 0 && additionalAuthData.f() > 0) {
				ConversionHelper.N(additionalAuthData.C(), additionalAuthData.f(), additionalAuthDataText);
			}
			return additionalAuthDataText.N();
		}

		public void EncryptStream() { ProcessStreams(true); }
		public void DecryptStream() { ProcessStreams(false); }
		/// <summary>
		/// Handles the whole array in one call. Passing isFinal as false keeps the run open for
		/// later chunks, and a null array throws from data.Length.
		/// </summary>
		public byte[] Encrypt(byte[] data, bool isFinal) { return Process(true, data, data.Length, isFinal); }
		public byte[] Decrypt(byte[] data, bool isFinal) { return Process(false, data, data.Length, isFinal); }
		public virtual void ReinitializeState() { ResetState(); }

		public void SetInputStream(ByteSink stream) { inputStream = stream; }
		public void SetOutputStream(ByteSink stream) { outputStream = stream; }

		/// <summary>
		/// Each branch matches one property name. When reader.pM() is true the branch returns the
		/// current value as text. Otherwise it reads a value from the reader, stores it and ends
		/// with an empty string. Unmatched names fall through to the base class, and so do
		/// BlockSize for the three stream ciphers and IncludeIV for RC4.
		/// </summary>
		protected internal override string ApplyProperty(ArgumentReader reader)
		{
			if(reader.pa("CloseInputStreamAfterProcessing")) {
				if(reader.pM()) return closeInputStream+"";
				closeInputStream = reader.pe();
			} else if(reader.pa("CloseOutputStreamAfterProcessing")) {
				if(reader.pM()) return closeOutputStream+"";
				closeOutputStream = reader.pe();
			} else if(reader.pa("BlockSize") && !IsStreamCipher()) {
				if(reader.pM()) return GetBlockSize()+"";
				SetBlockSize(reader.ph());
			} else if(reader.pa("KeySize")) {
				if(reader.pM()) return GetKeySize()+"";
				SetKeySize(reader.ph());
			} else if(reader.pa("IncludeIV") && algorithm != AlgorithmRc4) {
				if(reader.pM()) return GetIncludeIv()+"";
				SetIncludeIv(reader.pe());
			} else if(reader.pa("IncludeAuthTag")) {
				if(reader.pM()) return GetIncludeAuthTag()+"";
				SetIncludeAuthTag(reader.pe());
			} else if(reader.pa("TeaRounds")) {
				if(reader.pM()) return teaRounds+"";
				teaRounds = reader.ph();
			} else if(reader.pa("XTEAAlgorithm")) {
				if(reader.pM()) return xteaAlgorithm+"";
				xteaAlgorithm = reader.ph();
			} else if(reader.pa("KeyPasswordAlgorithm")) {
				if(reader.pM()) return keyPasswordAlgorithm.N()+"";
				SetKeyPasswordAlgorithm(reader.pq());
			} else if(reader.pa("UseFIPSCompliantAPI")) {
				if (reader.pM()) return base.ApplyProperty(reader);
				base.ApplyProperty(reader);
			} else if(reader.pa("CipherMode")) {
				if(reader.pM()) return GetCipherMode()+"";
				SetCipherMode(reader.ph());
			} else if(reader.pa("KeyPasswordSalt")) {
				if(reader.pM()) return keyPasswordSalt.N()+"";
				keyPasswordSalt.H(reader.pq());
			} else if(reader.pa("DigestPasswordIterations") || reader.pa("KeyPasswordIterations")) {
				if(reader.pM()) return keyPasswordIterations+"";
				keyPasswordIterations = reader.ph();
			} else if(reader.pa("AdditionalAuthData")) {
				if(reader.pM()) return GetAdditionalAuthDataText();
				SetAdditionalAuthData(reader.pq());
			} else if(reader.pa("AuthTag")) {
				if(reader.pM()) return GetAuthTagText();
				SetAuthTagText(reader.pq());
			} else if(reader.pa("AuthTagLength")) {
				if(reader.pM()) return authTagLength+"";
				authTagLength = reader.ph();
			} else if(reader.pa("InitialCounter")) {
				if(reader.pM()) return GetInitialCounter()+"";
				SetInitialCounter(reader.pL());
			} else if(reader.pa("IVLength")) {
				if(reader.pM()) return ivLength+"";
				ivLength = reader.ph();
			} else if(reader.pa("ChaChaAEAD")) {
				if(reader.pM()) return chaChaAead+"";
				chaChaAead = reader.pe();
			} else if(reader.pa("Salsa20Algorithm")) {
				if(reader.pM()) return GetSalsaAlgorithm()+"";
				SetSalsaAlgorithm(reader.ph());
			} else if(reader.pa("SalsaRounds")) {
				if(reader.pM()) return salsaRounds+"";
				SetSalsaRounds(reader.ph());
			} else if(reader.pa("UsePlatformAES")) {
				if(reader.pM()) return usePlatformAes+"";
				// The platform check runs before the field is stored. A request for true on a
				// system where Buffers.N() is false throws 702, and the stored setting stays as it
				// was.
				if (!Buffers.N() && reader.pe())
				{
					throw new ProtocolException(702, "UsePlatformAES is not supported on this operating system.");
				}
				usePlatformAes = reader.pe();
			} else if(reader.pa("XTSDataUnitLength")) {
				if(reader.pM()) return xtsDataUnitLength+"";
				xtsDataUnitLength = reader.ph();
			} else if(reader.pa("XTSInitialTweak")) {
				if(reader.pM()) return xtsInitialTweak+"";
				xtsInitialTweak = reader.pL();
			} else if(reader.pa("EncryptedDataEncoding")) {
				if(reader.pM()) return encryptedDataEncoding+"";
				encryptedDataEncoding = reader.ph();
			} else {
				return base.ApplyProperty(reader);
			}

			return "";
		}
		/// <summary>
		/// Clears every data, key, IV and tag buffer and restores the run defaults. CloseStreams
		/// here closes only what the last OpenStreams marked for closing.
		/// </summary>
		protected internal virtual void ResetState()
		{
			ResetProcessingState();
			inputData.d();
			outputData.d();
			inputFileName.d();
			outputFileName.d();
			resultBuffer.o();
			pendingData.o();
			key.d();
			ivInput.d();
			iv.d();
			lastGcmKey.d();
			keyPassword.d();
			keyPasswordSalt.d();
			additionalAuthData.d();
			authTag.d();
			additionalAuthDataText.d();
			authTagText.d();

			CloseStreams();
			totalBytes = 0L;
			processedBytes = 0L;
			authTagLength = 128;
			overwriteOutput = false;
			encryptedDataEncoding = 0;
			paddingMode = 0;
			cipherMode = 0;
			initialCounter = 0L;
			xteaAlgorithm = 0;
			teaRounds = 64;
			teaVariant = 0;
			// The -1 makes PrepareCipher use 10 iterations, or 10000 for HMAC-based derivation.
			keyPasswordIterations = -1;
			salsaAlgorithm = 1;
		}

		/// <summary>
		/// Replaces engine with a new HashTransform and sets algorithmName from algorithm. For TEA
		/// the name comes from teaVariant through SetTeaVariant, and a variant outside 0 to 2
		/// throws 101 like an unknown algorithm.
		/// </summary>
		protected internal virtual void InitializeAlgorithm()
		{
			engine = new HashTransform();
			switch (algorithm)
			{
				case AlgorithmAes:
					algorithmName = "aes";
					break;
				case AlgorithmDes:
					algorithmName = "des";
					break;		//DES
				case AlgorithmIdea:
					algorithmName = "idea";
					break;		//IDEA
				case AlgorithmRc2:
					algorithmName = "rc2";
					break;		//RC2
				case AlgorithmRc4:
					algorithmName = "rc4";
					break;		//RC4
				case AlgorithmChaCha20:
					algorithmName = "chacha20";
					break;		//ChaCha20
				case AlgorithmTripleDes:		//3DES
					algorithmName = "3des";
					break;
				case AlgorithmBlowfish:
					algorithmName = "blowfish";
					break;		//Blowfish
				case AlgorithmTwofish:
					algorithmName = "twofish";
					break;		//Twofish
				case AlgorithmCast5:
					algorithmName = "cast5";
					break;		//Cast5
				case AlgorithmTea:		//TEA
					if(teaVariant == TeaVariantXxtea || teaVariant == TeaVariantXtea || teaVariant == TeaVariantTea) {
						SetTeaVariant(teaVariant);
					} else {
						throw new ProtocolException(101, "Unsupported algorithm");
					}
					break;
				case AlgorithmRijndael:		//Rijndael
					algorithmName = "Rijndael";
					break;
				case AlgorithmSalsa20:		//Salsa20
					algorithmName = "salsa20";
					break;
				default:
					throw new ProtocolException(101, "Unsupported algorithm");
			}
		}

		/// <summary>
		/// Builds extra engine settings as comma-terminated Name=value text, given as the last
		/// argument to engine.a. Only TEA, Salsa20 and ChaCha20 add entries here, and when
		/// Buffers.hdr is set TEA and Salsa20 are refused outright.
		/// </summary>
		private ByteBuffer2 BuildAlgorithmOptions()
		{
			ByteBuffer2 options = new ByteBuffer2();
			if (algorithm == AlgorithmTea)
			{
				if (Buffers.hdr)
				{
					throw new ProtocolException("TEA is not supported in FIPS compliant mode.");
				}
				if (teaVariant == TeaVariantXxtea)
				{
					// XXTEA with a block size over 2048 bits can't be used with PKCS7, ANSI X9.23
					// or ISO 10126 padding and throws 119. Zero padding and no padding still pass.
					if (GetBlockSize() > 2048 && (GetPaddingMode() == PaddingPkcs7 || GetPaddingMode() == PaddingAnsiX923 || GetPaddingMode() == PaddingIso10126))
					{
						throw new ProtocolException(119, "Invalid PaddingMode.");
					}
				}
				else
				{
					options.C("TeaRounds=%d,", teaRounds);
					if (teaVariant == TeaVariantXtea)
					{
						options.C("XTEAAlgorithm=%d,", xteaAlgorithm);
					}
				}
			}
			else if (algorithm == AlgorithmSalsa20)
			{
				if (Buffers.hdr)
				{
					throw new ProtocolException("Salsa20 is not supported in FIPS compliant mode.");
				}
				options.C("Salsa20Algorithm=%d,", salsaAlgorithm);
				// Any round count other than 8, 12 or 20 throws 130 before the option is written.
				if (!(salsaRounds == 8 || salsaRounds == 12 || salsaRounds == 20))
				{
					throw new ProtocolException(130, "The number of rounds must be 8, 12, or 20.");
				}
				options.C("SalsaRounds=%d,", salsaRounds);
			}
			else if (algorithm == AlgorithmChaCha20)
			{
				options.C("ChaChaInitialCounter=%lld,", GetInitialCounter());
			}
			return options;
		}

		/// <summary>
		/// Resets the byte counters and picks both ends of a run. For input, a supplied stream is
		/// used first, then the input file, then inputData wrapped as a ByteArrayStream. The output
		/// follows the same order, ending with a new MemoryOutputStream. An existing output file is
		/// refused unless overwriteOutput is set, and this check applies only when no output stream
		/// was supplied. File open failures become 305 and 306.
		/// </summary>
		private void OpenStreams()
		{
			totalBytes = processedBytes = 0L;
			if (outputStream == null && outputFileName.f() > 0 && !overwriteOutput && ConversionHelper.C(outputFileName.N()))
			{
				throw new ProtocolException(111, "OutputFile already exists and Overwrite is False.");
			}

			closeInputWhenDone = closeOutputWhenDone = false;
			bool fromFile = false;
			if (inputStream == null)
			{
				closeInputWhenDone = true;
				if (inputFileName.f() > 0)
				{
					fromFile = true;
					try {
						inputStream = new FileInputStream(inputFileName.N());
					} catch(System.IO.FileNotFoundException ex) {
						throw new ProtocolException(305, "An I/O exception has occurred: "+ProtocolException.K(ex));
					}
				}
				else
				{
					inputStream = new ByteArrayStream(inputData.C());
				}
			} else {
				closeInputWhenDone = closeInputStream;
			}

			try
			{
				// A failure to read the size leaves totalBytes at -1, so progress is still
				// reported but without a percentage.
				if (fromFile)
				{
					totalBytes = ConversionHelper.m(inputFileName.N());
				}
				else
				{
					totalBytes = inputStream.hO();
				}
			} catch (Exception) {
				totalBytes = -1L;
			}

			if (outputStream == null) {
				closeOutputWhenDone = true;
				if (outputFileName.f() > 0)
				{
					try {
						outputStream = new FileOutputStream(outputFileName.N());
					} catch(System.IO.FileNotFoundException ex) {
						throw new ProtocolException(306, "An I/O exception has occurred: "+ProtocolException.K(ex));
					}
				}
				else
				{
					outputStream = new MemoryOutputStream();
				}
			} else {
				closeOutputWhenDone = closeOutputStream;
			}
		}

		/// <summary>
		/// Closes only the streams the current run owns, then clears the fields so the next
		/// OpenStreams picks them again. Memory output is copied into outputData before its stream
		/// is closed. Any IOException becomes 304.
		/// </summary>
		private void CloseStreams()
		{
			try {
				if (closeInputWhenDone && inputStream != null) {
					inputStream.hV();
					inputStream = null;
				}

				if (closeOutputWhenDone && outputStream != null) {
					if (outputStream is MemoryOutputStream) outputData.E((outputStream as MemoryOutputStream).i());

					outputStream.hV();
					outputStream = null;
				}
			} catch (System.IO.IOException) {
				throw new ProtocolException(304, "Error writing data.");
			}
		}

		/// <summary>
		/// Checks the settings and sets engine up for one run. The steps are the FIPS checks, the
		/// options, any password-derived key and IV, the IV checks, the AEAD checks, and finally
		/// engine.a with the decrypt flag. A CryptographicException from any of these steps is
		/// wrapped in a ProtocolException.
		/// </summary>
		private void PrepareCipher(bool encrypt)
		{
			ValidateFipsCompliance();
			ByteBuffer2 options = BuildAlgorithmOptions();
			bool isGcm = IsAesGcm();
			bool isAead = GetAeadAlgorithmName().Length > 0;
			int platformFlag = 0;
			if (isAead)
			{
				// For AEAD, algorithmName is overwritten with the AEAD name. The field keeps that
				// name in later calls, including the key and block size lookups.
				algorithmName = GetAeadAlgorithmName();
				// The platform flag is 1 only for AES or AES-GCM, with usePlatformAes set and
				// Buffers.hdr clear.
				if (isGcm && !Buffers.hdr && usePlatformAes)
				{
					platformFlag = 1;
				}
			}
			else if (algorithm == AlgorithmAes && !Buffers.hdr && usePlatformAes)
			{
				platformFlag = 1;
			}

			int modeValue = MapCipherMode(cipherMode);
			if (modeValue < 0) { throw new ProtocolException(101, "Invalid CipherMode."); }
			int paddingValue = MapPaddingMode(paddingMode);
			if (paddingValue < 0) { throw new ProtocolException(101, "Invalid PaddingMode."); }

			// A key size is checked only when it was set explicitly and differs from the default.
			// A size of zero uses the default without any check.
			if (keySize > 0 && keySize != GetDefaultKeySize() && !HashTransform.rS(algorithmName, keySize))
			{
				throw new ProtocolException(108, "Key size is not valid for this algorithm.");
			}

			// An explicit block size that isn't the default must pass the engine's check, or the
			// call throws 107. It is then sent as the BlockSize option. ivInput and iv get the
			// matching IV byte count.
			if (blockSize > 0)
			{
				if (blockSize != GetDefaultBlockSize())
				{
					if (!HashTransform.rv(algorithmName, GetBlockSize()))
					{
						throw new ProtocolException(107, "Block size is not valid for this algorithm.");
					}
					options.C("BlockSize=%d,", GetBlockSize());
				}

				int blockBytes = GetBlockBytes(blockSize);
				ivInput.Nx(blockBytes);
				iv.Nx(blockBytes);
			}

			try
			{
				// For example, a key size of 256 bits and a block size of 128 bits give keyBytes
				// 32 and ivBytes 16. With AES-GCM, ivBytes is 12 whatever the block size.
				int keyBytes = GetKeySize() / 8;
				int ivBytes = GetBlockBytes(GetBlockSize());
				if (keyPassword.f() > 0)
				{
					byte[] derivedKey = new byte[keyBytes];
					byte[] derivedIv = new byte[ivBytes];

					ValidateKeyPasswordAlgorithm();

					// The algorithm text is normalised by removing hyphens and underscores before
					// the HMAC test, so a name written as HMAC-SHA256 still reaches the HMAC path.
					ByteBuffer2 algorithmText = new ByteBuffer2();
					algorithmText.H(keyPasswordAlgorithm.N());
					algorithmText.TT("-", "");
					algorithmText.TT("_", "");
					algorithmText.m();
					int iterations = 0;
					if (keyPasswordIterations == -1)
					{
						iterations = 10;
						if (algorithmText.TH("HMAC") >= 0)
						{
							iterations = 10000;
						}
					}
					else
					{
						iterations = keyPasswordIterations;
					}

					ByteBuffer2 salt = new ByteBuffer2();
					// A salt is used only when keyPasswordSalt has at least two characters and its
					// first two pass ConversionHelper.f. Otherwise the derivation runs with an
					// empty salt.
					if (keyPasswordSalt.f() >= 2 && ConversionHelper.f(keyPasswordSalt.Nq(0)) && ConversionHelper.f(keyPasswordSalt.Nq(1)))
					{
						salt.E(StringHelper.y(8, keyPasswordSalt.C()));
					}

					if (algorithmText.TH("HMAC") >= 0)
					{
						// The HMAC path asks for keyBytes plus ivBytes bytes in one call and
						// splits them at keyBytes. For example, with 32 and 16 the first 32 bytes
						// form the key and the last 16 the IV.
						byte[] derived = HashTransform.E(algorithmText.N(), keyPassword.C(), salt.C(), iterations, keyBytes + ivBytes);
						Clock2.A(derived, 0, derivedKey, 0, derivedKey.Length);
						Clock2.A(derived, derivedKey.Length, derivedIv, 0, derivedIv.Length);
					}
					else
					{
						// The non-HMAC path uses Pbkdf1Deriver, which is refused with 4001 when
						// Buffers.hdr is set.
						if (Buffers.hdr)
						{
							throw new ProtocolException(4001, "PBKDF1 is not supported in FIPS approved mode");
						}
						Pbkdf1Deriver deriver = new Pbkdf1Deriver();
						if (salt.f() > 0)
						{
							deriver.m(salt.C());
						}

						deriver.d(algorithmText.N());
						deriver.S(keyPassword.N());
						deriver.H(iterations, derivedKey, derivedIv);
					}

					// Derived values replace ivInput and key, so a key or IV set earlier is
					// overwritten whenever a password is present.
					ivInput.y(derivedIv, ivBytes);
					key.y(derivedKey, keyBytes);
				}

				// At this point iv still holds the previous run's IV and lastGcmKey the previous
				// GCM key. If both match the new values, the GCM encryption is refused with 129.
				if (isGcm && encrypt && (iv.Z(ivInput.C(), ivInput.f()) && lastGcmKey.Z(key.C(), key.f())))
				{
					throw new ProtocolException(129, "Cannot reuse IV for AES GCM encryption.");
				}

				if (key.f() <= 0)
				{
					throw new ProtocolException(102, "No Key specified.");
				}

				iv.NT(ivInput);
				// RC4, ECB and XTS can run without an IV. In all other cases a decrypt throws 103
				// without one, while an encrypt hands iv and ivBytes to ConversionHelper.N
				// instead.
				if (algorithm != AlgorithmRc4 && GetCipherMode() != ModeEcb && GetCipherMode() != ModeXts && iv.f() <= 0)
				{
					if (!encrypt)
					{
						throw new ProtocolException(103, "IV must be specified.");
					}

					ConversionHelper.N(iv, ivBytes);
				}

				if (iv.f() > 0)
				{
					// For ChaCha20-Poly1305, ivBytes comes from ivLength and must be 8 or 12.
					// Otherwise the call throws 123.
					if (isAead && algorithm == AlgorithmChaCha20 && ivBytes != 8 &&
						ivBytes != 12)
					{
						throw new ProtocolException(123, "Specified IV is not a valid size for this algorithm.");
					}
				}

				// The 8-bit feedback modes send FeedbackSize 8. Plain OFB and CFB send the full
				// block size in bits.
				if (cipherMode == ModeOfb8 || cipherMode == ModeCfb8)
				{
					options.C("FeedbackSize=%d,", 8);
				}
				else if (cipherMode == ModeOfb || cipherMode == ModeCfb)
				{
					options.C("FeedbackSize=%d,", GetBlockSize());
				}

				if (isAead)
				{
					if (additionalAuthDataText.f() > 0)
					{
						if (!ConversionHelper.P(additionalAuthDataText.N()))
						{
							throw new ProtocolException(127, "AdditionalAuthData must be hex encoded.");
						}
						additionalAuthData.d();
						ConversionHelper.C(additionalAuthDataText.N(), additionalAuthData);
					}

					// A negative length skips these checks. GCM accepts 0 or a multiple of 8 from
					// 96 to 128, so 112 passes and 100 fails. ChaCha20-Poly1305 accepts only 128.
					if (authTagLength >= 0)
					{
						if (isGcm)
						{
							if ((authTagLength < 96 || authTagLength > 128 || authTagLength % 8 != 0) && authTagLength != 0)
							{
								throw new ProtocolException(125, "Tag length is not valid.");
							}
						}
						else if (algorithm == AlgorithmChaCha20 && authTagLength != 128)
						{
							throw new ProtocolException(125, "Tag length is not valid.");
						}
					}

					if (encrypt)
					{
						// The key is recorded only for GCM encryption, which is what the reuse
						// check above compares against on the next run.
						if (isGcm)
						{
							lastGcmKey.H(key.N());
						}
						engine.a(algorithmName, key.C(), iv.C(), false, (System.Security.Cryptography.CipherMode)modeValue, (System.Security.Cryptography.PaddingMode)paddingValue, platformFlag, options.N());
						// The tag length goes to engine.E in bytes, so the default of 128 bits
						// becomes 16.
						engine.E(iv.C(), authTagLength / 8, additionalAuthData.C());
					}
					else
					{
						engine.a(algorithmName, key.C(), iv.C(), true, (System.Security.Cryptography.CipherMode)modeValue, (System.Security.Cryptography.PaddingMode)paddingValue, platformFlag, options.N());
						engine.E(iv.C(), authTagLength / 8, additionalAuthData.C());
					}
				}

				if (!isAead)
				{
					// XTS options are added only for AES in XTS mode, after any BlockSize entry.
					if (IsAesXts())
					{
						options.C("AESXTSInitialTweak=%lld,", xtsInitialTweak);
						options.C("AESXTSDataUnitLength=%d,", xtsDataUnitLength);
					}
				

					if (encrypt)
					{
						engine.a(algorithmName, key.C(), iv.C(), false, (System.Security.Cryptography.CipherMode)modeValue, (System.Security.Cryptography.PaddingMode)paddingValue, platformFlag, options.N());
					}
					else
					{
						engine.a(algorithmName, key.C(), iv.C(), true, (System.Security.Cryptography.CipherMode)modeValue, (System.Security.Cryptography.PaddingMode)paddingValue, platformFlag, options.N());
					}
				}

			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new ProtocolException(ex);
			}
		}

		/// <summary>
		/// Handles one chunk of the current run and returns the output it produces. Unless the call
		/// is final, one unit is always held back in pendingData, and for AEAD decryption with an
		/// included tag the tag is held back as well. The final call flushes everything through
		/// engine and ends the run.
		/// </summary>
		private byte[] Process(bool encrypt, byte[] data, int length, bool isFinal)
		{
			int unitBytes;
			int ivBytes;
			int index = 0;
			int count = 0;
			int tagBytes = authTagLength / 8;
			bool isStream = IsStreamCipher();
			bool isAead = GetAeadAlgorithmName().Length > 0;

			resultBuffer.o();

			// Switching between encrypt and decrypt during a run drops back to state 0, so the
			// cipher is prepared again for the new direction.
			if(processingState == 2 || processingState == 3) {
				if(processingState != (encrypt ? 2 : 3)) { processingState = 0; }
			}

			if(encrypt && processingState == 1) {
				processingState = 0;
			}

			// unitBytes is the hold-back unit: the block size in bytes, or xtsDataUnitLength (512
			// by default) in XTS mode.
			unitBytes = GetBlockSize() / 8;
			if (GetCipherMode() == ModeXts)
			{
				unitBytes = xtsDataUnitLength;
			}

			ivBytes = GetBlockBytes(GetBlockSize());

			byte[] output;
			if (processingState == 0 || processingState == 1)
			{
				// When includeIv is set, a decrypt takes the first ivBytes bytes of the input as
				// the IV, even when they arrive over several calls. For example, with ivBytes 16,
				// a 10-byte first chunk returns empty and stays in state 1. A 20-byte second chunk
				// then gives 6 bytes to the IV and 14 to the cipher.
				if (includeIv && !encrypt)
				{
					if (processingState == 0)
					{
						ivInput.d();
						processingState = 1;
					}

					index = 0;
					while (ivInput.f() < ivBytes && index < length)
					{
						ivInput.TN(data[index++]);
					}

					if (ivInput.f() < ivBytes)
					{
						return Buffers.Empty2;
					}

					length -= index;
					byte[] remaining = new byte[length];
					CollectionHelper.K(data, index, remaining, 0, length);
					data = remaining;
				}

				// The cipher is prepared only after the IV is complete, because PrepareCipher
				// copies ivInput into iv.
				PrepareCipher(encrypt);

				pendingData.o();

				// During encryption the IV is placed at the front of the first output, which is
				// where a later decrypt with includeIv expects to find it.
				if(includeIv & encrypt) {
					resultBuffer.K(iv.C(), iv.f());
				}
				processingState = (encrypt ? 2 : 3);
			}

			pendingData.t(data, length);

			// Only whole units are released, and one is always kept back so the final call can
			// deal with padding. For example, 50 pending bytes with 16-byte units release 32 and
			// keep 18. With a 16-byte tag included, 50 bytes release ((34/16)-1)*16 = 16.
			if (isAead && !encrypt && includeAuthTag)
			{
				count = (((pendingData.S() - tagBytes) / unitBytes) - 1) * unitBytes;
			}
			else if (isStream || GetCipherMode() == ModeCtr && GetPaddingMode() == PaddingNone)
			{
				count = pendingData.S();
			}
			else
			{
				count = ((pendingData.S() / unitBytes) - 1) * unitBytes;				
			}

			if (count > 0)
			{
				try
				{
					if (isAead)
					{
						if (encrypt)
						{
							output = engine.y(pendingData.N(), 0, count, false);
						} else {
							output = engine.Q(pendingData.N(), 0, count, false);
						}
					}
					else if (encrypt)
					{
						output = engine.f(pendingData.N(), 0, count, false);
					}
					else
					{
						output = engine.g(pendingData.N(), 0, count, false);
					}
				}
				catch (Exception ex)
				{
					throw new ProtocolException(105, ProtocolException.K(ex));
				}

				resultBuffer.t(output, output.Length);

				pendingData.SS(count);				
			}

			if (isFinal)
			{
				// An AEAD decrypt needs a tag. It comes either from the end of the input or from
				// authTag appended to pendingData, and the ChaCha20 text form is converted first.
				// Without either one, a positive authTagLength throws 126.
				if (isAead && !encrypt)
				{
					if (includeAuthTag)
					{
						if (pendingData.S() < tagBytes)
						{
							throw new ProtocolException(128, "No AuthTag found!");
						}
					}
					else if (authTag.f() > 0)
					{
						if (algorithm == AlgorithmChaCha20 && IsEncodingEnabled())
						{
							pendingData.u(StringHelper.y(8, StringHelper.WM(authTag.N())));
						}
						else
						{
							pendingData.S(authTag.N());
						}

					}
					else if (authTagLength > 0)
					{
						throw new ProtocolException(126, "AuthTag must be specified.");
					}
				}

				count = pendingData.S();
				try
				{
					if (isAead)
					{
						if (encrypt)
						{
							output = engine.y(pendingData.N(), 0, count, true);
						}							
						else
						{
							output = engine.Q(pendingData.N(), 0, count, true);
						}
					}
					else if (encrypt)
					{
						output = engine.f(pendingData.N(), 0, count, true);
					}
					else
					{
						output = engine.g(pendingData.N(), 0, count, true);
					}
				}
				catch (Exception ex)
				{
					// Error code 2001 from the final step is reported as 128 "Invalid cipher
					// text". Any other code is passed on with the exception message.
					int code = ProtocolException.X(ex);
					if (code == 2001)
					{
						throw new ProtocolException(128, "Invalid cipher text.");
					}

					throw new ProtocolException(code, ProtocolException.K(ex));
				}

				// The last tagBytes bytes of an AEAD encryption are the tag. For example, a
				// 128-bit tag is the last 16 bytes. The tag is stored in authTag, as text for
				// ChaCha20 with encoding enabled, and removed from the output unless
				// includeAuthTag is set.
				if (isAead & encrypt)
				{
					authTag.d();
					byte[] tag = new byte[tagBytes];
					Clock2.A(output, output.Length - tagBytes, tag, 0, tagBytes);
					if (algorithm == AlgorithmChaCha20 && IsEncodingEnabled())
					{
						ConversionHelper.N(tag, tagBytes, authTag);
					}
					else
					{
						authTag.E(tag);
					}

					if (!includeAuthTag)
					{
						byte[] withoutTag = new byte[output.Length - tagBytes];
						Clock2.A(output, 0, withoutTag, 0, output.Length - tagBytes);
						output = withoutTag;
					}

				}

				resultBuffer.u(output);
				// Ending the run makes the next call prepare the cipher again, which is also when
				// the GCM reuse check runs.
				ResetProcessingState();
			}

			return resultBuffer.N();
		}

		/// <summary>
		/// Reads the input in 262144-byte chunks and passes each one to Process as a non-final
		/// call, then makes a final call with empty data. The output is written to outputStream,
		/// and the streams are closed in every case, errors included.
		/// </summary>
		private void ProcessStreams(bool encrypt)
		{
			byte[] buffer = new byte[262144];
			byte[] encoded;
			int read = 0;

			OpenStreams();

			try
			{
				do
				{
					read = inputStream.JI(buffer);
					if (read > 0)
					{
						// With encoding on, each encrypted chunk is encoded separately after
						// processing. Each input chunk of a decrypt is decoded before processing,
						// so chunk boundaries decide where the encoder and decoder calls split the
						// data.
						if (HasEncodedData())
						{
							if (encrypt)
							{
								byte[] processed = Process(encrypt, buffer, read, false);
								encoded = ConversionHelper.d(encryptedDataEncoding, processed, 0, processed.Length);
								outputStream.rL(encoded, 0, encoded.Length);
							}
							else
							{
								encoded = ConversionHelper.C(encryptedDataEncoding, buffer, 0, read);
								outputStream.qb(Process(encrypt, encoded, encoded.Length, false));
							}
						}
						else
						{
							outputStream.qb(Process(encrypt, buffer, read, false));
						}						
					}

					// Progress counts raw bytes read, before any decoding or cipher step.
					ReportBytesProcessed(read);
				} while (read > 0);

				// A decrypt that never reached state 3 had no usable input, for example an empty
				// source or one shorter than an included IV. This throws 112, except for RC4.
				if (read <= 0 && !encrypt && processingState != 3 && algorithm != AlgorithmRc4)
				{
					throw new ProtocolException(112, "Input cannot be empty.");
				}

				buffer = Process(encrypt, Buffers.Empty2, 0, true);
				if (HasEncodedData() & encrypt)
				{
					encoded = ConversionHelper.d(encryptedDataEncoding, buffer, 0, buffer.Length);
				}
				else
				{
					encoded = buffer;
				}

				outputStream.rL(encoded, 0, encoded.Length);
			} catch (System.IO.IOException ex) {
				throw new ProtocolException(104, "An I/O exception has occurred: "+ProtocolException.K(ex));
			}
			finally
			{
				CloseStreams();
			}
		}

		private void ResetProcessingState() { processingState = 0; }

		/// <summary>
		/// Returns -1 for an unknown mode, which PrepareCipher turns into 101. Calling it also
		/// resets processingState.
		/// </summary>
		private int MapPaddingMode(int mode)
		{
			ResetProcessingState();

			int result = -1;
			if (mode == PaddingPkcs7)
			{
				result = (int)System.Security.Cryptography.PaddingMode.PKCS7;
			}
			else if (mode == PaddingZeros)
			{
				result = (int)System.Security.Cryptography.PaddingMode.Zeros;
			}
			else if (mode == PaddingNone)
			{
				result = (int)System.Security.Cryptography.PaddingMode.None;
			}
			else if (mode == PaddingAnsiX923)
			{
				result = (int)System.Security.Cryptography.PaddingMode.ANSIX923;
			}
			else if (mode == PaddingIso10126)
			{
				result = (int)System.Security.Cryptography.PaddingMode.ISO10126;
			}

			return result;
		}

		/// <summary>
		/// GCM maps to 0, and CTR and XTS pass the plain integers 6 and 7, which PrepareCipher
		/// casts to CipherMode. An unknown mode throws 101 here.
		/// </summary>
		private int MapCipherMode(int mode)
		{
			ResetProcessingState();

			int result = 0;
			switch (mode)
			{
				case ModeCbc:
					result = (int)System.Security.Cryptography.CipherMode.CBC;
					break;
				case ModeEcb:
					result = (int)System.Security.Cryptography.CipherMode.ECB;
					break;
				case ModeOfb:
					result = (int)System.Security.Cryptography.CipherMode.OFB;
					break;
				case ModeCfb:
					result = (int)System.Security.Cryptography.CipherMode.CFB;
					break;
				case ModeCts:
					result = (int)System.Security.Cryptography.CipherMode.CTS;
					break;
				case ModeOfb8:
					result = (int)System.Security.Cryptography.CipherMode.OFB;
					break;
				case ModeGcm:
					result = 0;
					break;
				case ModeCfb8:
					result = (int)System.Security.Cryptography.CipherMode.CFB;
					break;
				case ModeCtr:
					result = 6;
					break;
				case ModeXts:
					result = 7;
					break;
				default:
					throw new ProtocolException(101, "Invalid CipherMode.");
			}

			return result;
		}

		/// <summary>
		/// Accepts a name when TH("hmac") is 0 and TH finds one of the listed hash names, or when
		/// Td matches sha1, md5 or md2. Any other name throws 101.
		/// </summary>
		private void ValidateKeyPasswordAlgorithm()
		{
			ByteBuffer2 name = new ByteBuffer2();
			name.H(keyPasswordAlgorithm.N());
			name.H();

			if (name.TH("hmac") == 0)
			{
				if (name.TH("ripemd160") >= 0 || name.TH("sha1") >= 0 || name.TH("md5") >= 0
					|| name.TH("sha224") >= 0 || name.TH("sha256") >= 0 || name.TH("sha384") >= 0
					|| name.TH("sha512") >= 0)
				{
					return;
				}
			}

			if (name.Td("sha1") || name.Td("md5") || name.Td("md2"))
			{
				return;
			}

			throw new ProtocolException(101, "Invalid KeyPasswordAlgorithm.");
		}


		/// <summary>
		/// Gives the IV byte count. AES-GCM always uses 12 and ChaCha20 uses ivLength. Salsa20 uses
		/// 8 or 24 depending on salsaAlgorithm. Other algorithms use bits/8, so 128 gives 16.
		/// </summary>
		internal int GetBlockBytes(int bits)
		{
			if (IsAesGcm())
			{
				return 12;
			}
			if (algorithm == AlgorithmChaCha20)
			{
				return ivLength;
			}
			if (algorithm == AlgorithmSalsa20)
			{
				if (salsaAlgorithm == 0)
				{
					return 8;
				}
				if (salsaAlgorithm == 1)
				{
					return 24;
				}
			}

			return bits / 8;
		}

		private bool IsAesGcm() { return cipherMode == ModeGcm && algorithm == AlgorithmAes; }
		private bool IsAesXts() { return cipherMode == ModeXts && algorithm == AlgorithmAes; }
		/// <summary>
		/// An empty string means the current settings are not AEAD, and callers test its length for
		/// that.
		/// </summary>
		private string GetAeadAlgorithmName()
		{
			if (IsAesGcm())
			{
				return "aes-gcm";
			}
			if (algorithm == AlgorithmChaCha20 && chaChaAead)
			{
				return "chacha20-poly1305";
			}
			return "";
		}

		private bool HasEncodedData() { return encryptedDataEncoding != 0; }
		/// <summary>
		/// These three algorithms skip the block hold-back in Process and take no BlockSize
		/// property.
		/// </summary>
		private bool IsStreamCipher() { return algorithm == AlgorithmRc4 || algorithm == AlgorithmChaCha20 || algorithm == AlgorithmSalsa20; }

		private int GetDefaultBlockSize() { return HashTransform.Jp(algorithmName); }

		/// <summary>
		/// Does nothing unless Buffers.hdr is set. After that it hands the name of non-AES
		/// algorithms to ConversionHelper.N, with 3DES skipping the call when HashTransform.JI(2)
		/// holds. It also refuses CTS mode, and refuses any password algorithm outside the five
		/// listed in the message.
		/// </summary>
		internal void ValidateFipsCompliance() {
			if (!Buffers.hdr) { return; }
			if (algorithm != AlgorithmAes) {
				if (algorithm != AlgorithmTripleDes || !HashTransform.JI(2)) {
					ConversionHelper.N(algorithmName);
				}
			}

			if(cipherMode == ModeCts) {
				throw new ProtocolException(501, "CTS mode is not supported in FIPS compliant mode.");
			}

			if (keyPassword.f() > 0 && !(keyPasswordAlgorithm.Tf("HMAC-SHA1") || keyPasswordAlgorithm.Tf("HMAC-SHA256") || keyPasswordAlgorithm.Tf("HMAC-SHA384") || keyPasswordAlgorithm.Tf("HMAC-SHA512") || keyPasswordAlgorithm.Tf("SHA1"))) {
				ByteBuffer2 message = new ByteBuffer2();
                message.C("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", keyPasswordAlgorithm.N());
                message.N("SHA1, ");
                message.N("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
                throw new ProtocolException(501, message.N());
            }
        }

		/// <summary>
		/// Adds count to processedBytes and reports the percentage capped at 100, or -1 when the
		/// total is unknown. For example, 131072 bytes processed out of 262144 gives 50. Counts of
		/// zero or less are ignored.
		/// </summary>
		public virtual void ReportBytesProcessed(long count) {
			if(count > 0) {
				processedBytes += count;
				int percent = -1;
				if(totalBytes > 0) {
					percent = (int)((processedBytes * 100) / totalBytes);
					if(percent > 100) { percent = 100; }
				}

				OnProgress(processedBytes, percent);
			}
		}

		/// <summary>
		/// Messages reach the owner only when it was a ProgressReporter at construction. Otherwise
		/// they are dropped.
		/// </summary>
		public override void HandleMessage(int code, string message) {
			if (progressReporter != null) progressReporter.qs(code, message);
		}

		public virtual void OnProgress(long bytesProcessed, int percent) {
			if (progressReporter != null) progressReporter.qx(bytesProcessed, percent);
		}
	}

}
