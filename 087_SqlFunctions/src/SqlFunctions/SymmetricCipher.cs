using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace SqlFunctions
{
  /// <summary>Encrypts or Decrypts files.</summary>
    internal class SymmetricCipher : ChannelBase
    {
		private const int aes = 0;
		private const int blowfish = 1;
		private const int cast5 = 2;
		private const int des = 3;
		private const int idea = 4;
		private const int rc2 = 5;
		private const int rc4 = 6;
		private const int tea = 7;
		private const int tripledes = 8;
		private const int twofish = 9;
		private const int rijndael = 10;
		private const int chacha20 = 11;
		private const int salsa20 = 12;

		/// <summary>Type of algorithm.</summary>
		private int algorithmId;
		
		protected internal System.Security.Cryptography.SymmetricAlgorithm Algorithm;

		protected internal ByteBuffer ivRaw = new ByteBuffer();
		
		protected internal ByteBuffer iv = new ByteBuffer();
		
		private ByteBuffer key = new ByteBuffer();

		private ByteBuffer inputData = new ByteBuffer();
		private ByteBuffer outputData = new ByteBuffer();
		private ByteBuffer inputFile = new ByteBuffer();
		private ByteBuffer outputFile = new ByteBuffer();
		private ByteBuffer keyPassword = new ByteBuffer();
		private ChunkBuffer outputBuffer = new ChunkBuffer();
		
		private ChunkBuffer inputBuffer = new ChunkBuffer();
		
		private ByteBuffer additionalAuthData = new ByteBuffer();
		
		private ByteBuffer authTag = new ByteBuffer();
		
		private ByteBuffer additionalAuthDataHex = new ByteBuffer();
		
		private ByteBuffer authTagHex = new ByteBuffer();

		private ByteBuffer lastGcmKey = new ByteBuffer();

		private ByteBuffer keyPasswordAlgorithm = new ByteBuffer();

		private ByteBuffer keyPasswordSalt = new ByteBuffer();

		/// <summary>PaddingMode value.</summary>
		private int paddingMode;
		
		/// <summary>Mode of Cipher.</summary>
		private int cipherMode;
		/// <summary>Input stream</summary>
		private IDataStream inputStream;
		
		/// <summary>Output stream</summary>
		private IDataStream outputStream;
		
		private System.Security.Cryptography.ICryptoTransform transform;

		/// <summary>Represents the state of the encryption</summary>
		private int state;
		
		/// <summary>Number of input bytes</summary>
		private long inputLength;
		
		/// <summary>Number of bytes read</summary>
		private long bytesRead;
		
		private bool overwrite;
		
		private bool encodeOutput;
		
		private long initialCounter;
		
		private int teaAlgorithm;
		
		/// <summary>NumRounds for Tea, XTea</summary>
		private int teaRounds;
		
		private int xteaAlgorithm;
		
		/// <summary>AuthTag size in bits</summary>
		private int authTagLength;

		private bool chaChaAead;
		
		/// <summary>Salsa20 algorithm to use during encryption</summary>
		private int salsaAlgorithm;
		
		/// <summary>Salsa20 rounds to use during encryption</summary>
		private int salsaRounds;
		
		/// <summary>XTS Data Unit length to use in encryption</summary>
		private int xtsDataUnitLength;
		
		private long xtsInitialTweak;
		
		/// <summary>Callback that is used to report progress in encryption/decryption.</summary>
		private IProgressListener progressListener;
		private bool closeInput;
        private bool closeOutput;
		private bool closeInputAfterProcessing;
		private bool closeOutputAfterProcessing;
		/// <summary>Block Size</summary>
		private int blockSize;
		
		/// <summary>KeySize</summary>
		private int keySize;
		private bool includeIv;
		private bool includeAuthTag;
		
		private int keyPasswordIterations;
		
		private bool reservedFlag;

		private bool usePlatformAes;

		/// <summary>IV Length, only used for ChaChaPoly</summary>
		private int ivLength;

        /// <summary>
        /// The TEA variant is set by CreateAlgorithm before ClearAllState resets teaAlgorithm to 0.
        /// </summary>
        public SymmetricCipher(object listener, object config, int algorithm) : 
                base(config)
		{
            if (listener is IProgressListener) { progressListener = (IProgressListener)listener; }
			algorithmId = algorithm;
			includeIv = false;
			includeAuthTag = false;
			reservedFlag = false;
			usePlatformAes = false;
			chaChaAead = false;
			closeInputAfterProcessing = true;
			closeOutputAfterProcessing = true;
			blockSize = 0;
			keySize = 0;
			ivLength = 12;
			this.salsaRounds = 20;
			xtsDataUnitLength = 512;
			xtsInitialTweak = 0L;
			SetKeyPasswordAlgorithm("MD5");
			CreateAlgorithm();
			ClearAllState();
			SetPaddingModeValue(0);
		}
		
		/// <summary> Set the initial IV.
		/// 
		/// </summary>
		/// <param name="value">IV in bytes.
		/// </param>
		public void SetIv(byte[] value)
		{
			ResetState();
			ivRaw.X(value);
		}
		
		public void SetKey(byte[] value)
		{
			ResetState();
			this.key.X(value);
		}
		
		/// <summary> Get the CipherMode value being used.
		/// CipherMode Types:<ul>
		/// <li> cCBC </li>
		/// <li> cOFB </li>
		/// <li> cCFB </li>
		/// <li> cECB </li>
		/// <li> cCTS </li>
		/// <li> None - Currently unsupported CipherModes</li>
		/// </ul>
		/// </summary>
		/// <returns> CipherMode value being used.
		/// </returns>
		public int GetCipherMode()
		{
			return cipherMode;
		}
		
		/// <summary> Set the CipherMode value.  
		/// Not all algorithms support all CipherModes, some will throw exceptions.
		/// </summary>
		/// <param name="value">CipherMode value to use.
		/// </param>
		public void SetCipherMode(int value)
		{
			cipherMode = value;
		}
		
		/// <summary> Get the PaddingMode value being used.</summary>
		/// <returns> PaddingMode value being used.
		/// </returns>
		public int GetPaddingMode()
		{
			return paddingMode;
        }
		
		/// <summary> Set the PaddingMode value.  </summary>
		/// <param name="value">PaddingMode value to use.
		/// </param>
		public void SetPaddingModeValue(int value)
		{
			paddingMode = value;
        }
		
		/// <summary> Get the Block Size being used.</summary>
		/// <returns> Block Size being used.
		/// </returns>
		public int GetBlockSize()
		{
			if (blockSize != 0) return blockSize;
			return GetDefaultBlockSize();
        }
		
		/// <summary>Set the Block Size, not all algorithms will support all sizes.</summary>
		/// <param name="value">Block Size to use.
		/// </param>
		public void SetBlockSize(int value)
		{
			blockSize = value;
        }
		
		/// <summary>Set the Feedback Size, not all algorithms will support all sizes.  Used only for CFB Cipher Mode.</summary>
		/// <param name="value">Feedback Size.
		/// </param>
        public void SetFeedbackSize(int value)
		{
			this.Algorithm.FeedbackSize = value;
        }
		
		/// <summary> Get the KeySize being used.
		/// </summary>
		/// <returns> KeySize being used.
		/// </returns>
		public int GetKeySize()
		{
			if (keySize != 0) return keySize;
			return GetAlgorithmKeySize();
        }
		
		/// <summary> Set the KeySize.
		/// </summary>
		/// <param name="value">KeySize to set.
		/// </param>
		public void SetKeySize(int value)
		{
			keySize = value;
        }
		public int GetAlgorithmKeySize()
		{
			try
			{
				return AlgorithmFactory.n(this.Algorithm);
			}
			catch (AlgorithmException)
			{
				throw new CngException(108, "Key size is not valid for this algorithm.");
			}
        }
		
        /// <summary>
		/// Set the KeySize.
		/// </summary>
		/// <param name="value">KeySize to set.
		/// </param>
		public void SetAlgorithmKeySize(int value)
		{
			try
			{
				this.Algorithm.KeySize = value;
			}
            catch (AlgorithmException)
            {
                throw new CngException(108, "Key size is not valid for this algorithm.");
            }
        }
		
		/// <summary>Set the input data.</summary>
		/// <param name="value">Input data in bytes.
		/// </param>
		public void SetInputData(byte[] value)
		{
			ResetState();
			inputData.X(value);
        }
		public byte[] GetCipherOutput()
		{
			return outputData.e();
		}
		
		/// <summary>Set the file to Encrypt/Decrypt.   Do not specify the same input and output files.</summary>
		/// <param name="value">Input file to Encrypt/Decrypt.
		/// </param>
        public void SetInputFile(string value)
		{
			ResetState();
			inputFile.Q(value);
        }
		
		/// <summary> Set the output file to Encrypt/Decrypt.   Do not specify the same input and output files.</summary>
		/// <param name="value">Output file that has been Encrypted/Decrypted.
		/// </param>
		public void SetOutputFile(string value)
		{
			ResetState();
			outputFile.Q(value);
        }
		/// <summary> Set the Encryption algorithm.  </summary>
		/// <param name="value">Algorithm to use.
		/// </param>
		public void SetAlgorithmId(int value)
		{
			algorithmId = value;
        }
		/// <summary>Get the Encryption algorithm.
		/// </summary>
		/// <returns> Encryption algorithm being used.
		/// </returns>
		public int GetAlgorithmId()
		{
			return algorithmId;
        }
		
		/// <summary> Set whether the output should be Ascii/Hex encoded.
		/// </summary>
		/// <param name="value">true - if the output should be Ascii/Hex encoded.
		/// </param>
		public void SetBase64Output(bool value)
		{
			this.encodeOutput = value;
        }
		/// <summary>Set whether to overwrite any previously existing file.</summary>
		/// <param name="value">true - if file should be overwritten if it already exists.
		/// 
		/// </param>
		public void SetOverwrite(bool value)
		{
			overwrite = value;
        }
		
		/// <summary>Get whether the IV should be inluded in the encrypted output.
		/// </summary>
		/// <returns>true - If the IV should be included.
		/// </returns>
		public bool GetIncludeIv()
		{
			return includeIv;
		}
		
		/// <summary> Set whether the IV should be included in the output.</summary>
		/// <param name="value">true - If the IV should be included
		/// </param>
		public void SetIncludeIv(bool value)
		{
			includeIv = value;
        }
		
		/// <summary> Get whether the AuthTag should be inluded in the encrypted output.
		/// </summary>
		/// <returns> true - if the AuthTag should be included.
		/// </returns>
		public bool GetIncludeAuthTag()
		{
			return includeAuthTag;
		}
		/// <summary>Set whether to include the AuthTag in the encrypted output</summary>
		/// <param name="value">true - if the AuthTag should be included.
		/// </param>
		public void SetIncludeAuthTag(bool value)
		{
			includeAuthTag = value;
        }
		/// <summary>Set the password that will be used to generate a key.</summary>
		/// <param name="value">Key password.
		/// </param>
		public void SetKeyPassword(string value)
		{
			this.keyPassword.Q(value);
        }
		
		/// <summary>Set the TEA algorithm to use.</summary>
		/// <param name="value">XTEA algorithm.
		/// </param>
		public void SetTeaAlgorithm(int value)
		{
			
			teaAlgorithm = value;
			try
			{
				if (teaAlgorithm == 0)
				{
					this.Algorithm = AlgorithmFactory.d("xxtea");
				}
				else if (teaAlgorithm == 1)
				{
					this.Algorithm = AlgorithmFactory.d("xtea");
				}
				else if (teaAlgorithm == 2)
				{
					this.Algorithm = AlgorithmFactory.d("tea");
				}
			}
			catch (AlgorithmException ex)
			{
				throw new CngException(101, ex.Message);
			}
        }
		
		/// <summary>Get the TEA algorithm being used.
		/// </summary>
		/// <returns>XTEA algorithm being used.
		/// </returns>
		public int GetTeaAlgorithm()
		{
			return teaAlgorithm;
		}
		/// <summary>Set the number of XTEA rounds.</summary>
		/// <param name="value">Number of rounds.
		/// </param>
		public void SetTeaRounds(int value)
		{
			teaRounds = value;
			if (teaAlgorithm == 2)
			{
                ((IRoundsConfigurable)this.Algorithm).O(teaRounds);
            }
			else if (teaAlgorithm == 1)
			{
                ((ITeaAlgorithm)this.Algorithm).a(teaRounds);
            }
        }
		
		/// <summary>Set the Salsa20 Algorithm.</summary>
		/// <param name="value">Salsa20 algorithm.
		/// </param>
		public void SetSalsaAlgorithm(int value)
		{
			this.salsaAlgorithm = value;
        }
		/// <summary>Get the Salsa20 Algorithm being used.</summary>
		/// <returns>Salsa20 algorithm being used.
		/// </returns>
		public int GetSalsaAlgorithm()
		{
			return this.salsaAlgorithm;
		}
		/// <summary>Set the Number of Salsa20 rounds.</summary>
		/// <param name="value">Sets the number of Salsa20 rounds.
		/// </param>
		public void SetSalsaRounds(int value)
		{
			this.salsaRounds = value;
        }

		/// <summary>Set the initial counter value.</summary>
		/// <param name="value">Intial counter value.
		/// </param>
		public void SetInitialCounter(long value)
		{
			initialCounter = value;
        }
		
		/// <summary>Get the initial counter value.</summary>
		/// <returns>Intial counter value.
		/// </returns>
		public long GetInitialCounter()
		{
			return initialCounter;
        }
		
		/// <summary>Set the Algorithm that will be used to generate keys from a Password.</summary>
		/// <param name="value">algorithm name.
		/// </param>
		public void SetKeyPasswordAlgorithm(string value)
		{
			keyPasswordAlgorithm.Q(value);
        }
		
		/// <summary> Set the AuthTag to use.</summary>
		/// <param name="value">AuthTag in bytes.
		/// </param>
		public virtual void SetAuthTag(byte[] value)
		{
			authTag.X(value);
        }
		
		/// <summary> Get the AuthTag that has been retrieved while decrypting.  This should be retrieved after calling Decrypt()</summary>
		/// <returns>AuthTag in bytes.
		/// </returns>
		public virtual byte[] GetAuthTag()
		{
			return authTag.e();
		}
	
		/// <summary>Set the Auth Tag in Hex.
		/// 
		/// </summary>
		/// <param name="value">AuthTag in Hexcharacters.
		/// </param>
		public void SetAuthTagHex(string value)
		{
			authTag.v();
			CryptoHelpers.StoreHexDecoded(value, authTag);
        }
		/// <summary> Get the Auth tag, this method should be called after Decrypt() to retrieve the Auth Tag in hexchars.
		/// 
		/// </summary>
		/// <returns>AuthTag in Hex characters.
		/// </returns>
		public string GetAuthTagHex()
		{
			this.authTagHex.v();
			if (authTag.a() > 0)
			{
				CryptoHelpers.StoreEncodedBlock(authTag.e(), authTag.a(), this.authTagHex);
			}
			return this.authTagHex.s();
		}
	
		/// <summary> Set the Associated Data to use, this is used in authenticated modes only.
		/// 
		/// </summary>
		/// <param name="value">Associated data to use, hex encoded.
		/// </param>
		public void SetAdditionalAuthData(string value)
		{
			additionalAuthDataHex.Q(value);
        }
		
		/// <summary> Get the Associated Data provided.
		/// 
		/// </summary>
		/// <returns>Associated data
		/// </returns>
		public string GetAdditionalAuthData()
		{
			if (additionalAuthDataHex.a() <= 0)
			{
				if (additionalAuthData.a() > 0)
				{
					CryptoHelpers.StoreEncodedBlock(additionalAuthData.e(), additionalAuthData.a(), additionalAuthDataHex);
				}
			}
			return additionalAuthDataHex.s();
		}
	
		/// <summary>Set whether the input stream should be closed after processing.
		/// </summary>
		/// <param name="value">True to close the input stream after processing,
        /// False to leave it to the user to do so.</param>
		public void SetCloseInputAfterProcessing(bool value)
		{
			closeInputAfterProcessing = value;
        }
		
		/// <summary>Perform Encryption on the InputFile, the result will be either be the OutputFile
        /// and or the output data being set. 
		/// </summary>
		public void EncryptFile()
		{
			ProcessStream(true);
		}
		
		/// <summary> Perform Decryption on the InputFile, the result will either be the OutputFile and/or the
        /// output data being set.
		/// </summary>
		public void DecryptFile()
		{
			ProcessStream(false);
        }

		/// <summary>
		/// Encrypts the given data.
		/// 
		/// </summary>
		/// <param name="data">Data to encrypt.
		/// </param>
		/// <param name="isFinal">True if this is the last block of data.
		/// </param>
		public byte[] Encrypt(byte[] data, bool isFinal)
		{
			return Transform(true, data, data.Length, isFinal);
		}
		
		/// <summary> Decrypts the given data.
		/// 
		/// </summary>
		/// <param name="data">Data to decrypt.
		/// </param>
		/// <param name="isFinal">True if this is the last block of data.
		/// </param>
		public byte[] Decrypt(byte[] data, bool isFinal)
		{
			return Transform(false, data, data.Length, isFinal);
		}
		
		/// <summary> Resets Encryption/Decryption so that Encrypt/Decrypt can be called multiple times without
        /// having to set all the options. This will reset the InputFile, OutputFile, OutputBytes (OutputValue)
        /// and InputBytes (InputValue) options.
		/// </summary>
		public virtual void Reset()
		{
			ClearAllState();
		}
		
		/// <summary>Set the Stream Input.
		/// </summary>
		/// <param name="stream">Stream input.
		/// </param>
        public void SetDataStream(IDataStream stream)
        {
			inputStream = stream;
        }

		/// <summary>Gets or sets an individual configuration property.
		/// </summary>
		/// <param name="item">The property to Get or Set.
		/// </param>
		protected internal override string HandleProperty(ConfigItem item)
        {
			if (item.e("CloseInputStreamAfterProcessing"))
			{
				if (item.f())
				{
					return closeInputAfterProcessing.ToString() ?? "";
				}
				closeInputAfterProcessing = item.b();
            }
			else if (item.e("CloseOutputStreamAfterProcessing"))
			{
				if (item.f())
				{
					return closeOutputAfterProcessing.ToString() ?? "";
				}
				closeOutputAfterProcessing = item.b();
            }
			else if (item.e("BlockSize") && !IsStreamCipher())
			{
				if (item.f())
				{
					return String.Concat(GetBlockSize());
				}
				SetBlockSize(item.z());
            }
			else if (item.e("KeySize"))
			{
				if (item.f())
				{
					return String.Concat(GetKeySize());
				}
				SetKeySize(item.z());
            }
			else if (item.e("IncludeIV") && algorithmId != 6)
			{
				if (item.f())
				{
					return GetIncludeIv().ToString() ?? "";
				}
				SetIncludeIv(item.b());
            }
			else if (item.e("IncludeAuthTag"))
			{
				if (item.f())
				{
					return GetIncludeAuthTag().ToString() ?? "";
				}
				SetIncludeAuthTag(item.b());
            }
			else if (item.e("TeaRounds"))
			{
				if (item.f())
				{
					return String.Concat(teaRounds);
				}
				SetTeaRounds(item.z());
            }
			else if (item.e("XTEAAlgorithm"))
			{
				if (item.f())
				{
					return String.Concat(xteaAlgorithm);
				}
				xteaAlgorithm = item.z();
			}
			else if (item.e("KeyPasswordAlgorithm"))
			{
				if (item.f())
				{
					return keyPasswordAlgorithm.s() ?? "";
				}
				SetKeyPasswordAlgorithm(item.u());
            }
			else if (item.e("UseFIPSCompliantAPI"))
			{
				if (item.f())
				{
					return base.HandleProperty(item);
				}
				// The algorithm is created again only when the FIPS setting actually changes.
				if (ChannelBase.e != item.b())
				{
					base.HandleProperty(item);
					CreateAlgorithm();
				}
			}
			else if (item.e("CipherMode"))
			{
				if (item.f())
				{
					return String.Concat(GetCipherMode());
				}
				SetCipherMode(item.z());
            }
			else if (item.e("KeyPasswordSalt"))
			{
				if (item.f())
				{
					return keyPasswordSalt.s() ?? "";
				}
				keyPasswordSalt.Q(item.u());
            }
			else if (item.e("DigestPasswordIterations") || item.e("KeyPasswordIterations"))
			{
				if (item.f())
				{
					return String.Concat(keyPasswordIterations);
				}
				keyPasswordIterations = item.z();
            }
			else if (item.e("AdditionalAuthData"))
			{
				if (item.f())
				{
					return GetAdditionalAuthData();
				}
				SetAdditionalAuthData(item.u());
            }
			else if (item.e("AuthTag"))
			{
				if (item.f())
				{
					return GetAuthTagHex();
				}
				SetAuthTagHex(item.u());
            }
			else if (item.e("AuthTagLength"))
			{
				if (item.f())
				{
					return String.Concat(authTagLength);
				}
				authTagLength = item.z();
			}
			else if (item.e("InitialCounter"))
			{
				if (item.f())
				{
					return String.Concat(GetInitialCounter());
				}
				SetInitialCounter(item.xn());
            }
			else if (item.e("IVLength"))
			{
				if (item.f())
				{
					return String.Concat(ivLength);
				}
				ivLength = item.z();
			}
			else if (item.e("ChaChaAEAD"))
			{
				if (item.f())
				{
					return chaChaAead.ToString() ?? "";
				}
				chaChaAead = item.b();
            }
			else if (item.e("Salsa20Algorithm"))
			{
				if (item.f())
				{
					return String.Concat(GetSalsaAlgorithm());
				}
				SetSalsaAlgorithm(item.z());
            }
			else if (item.e("SalsaRounds"))
			{
				if (item.f())
				{
					return String.Concat(this.salsaRounds);
				}
				SetSalsaRounds(item.z());
            }
			else if (item.e("UsePlatformAES"))
			{
				if (item.f())
				{
					return usePlatformAes.ToString() ?? "";
				}
				usePlatformAes = item.b();
            }
			else if (item.e("XTSDataUnitLength"))
			{
				if (item.f())
				{
					return String.Concat(xtsDataUnitLength);
				}
				xtsDataUnitLength = item.z();
            }
			else if (item.e("XTSInitialTweak"))
			{
				if (item.f())
				{
					return String.Concat(xtsInitialTweak);
				}
				xtsInitialTweak = item.xn();
            }
			else
			{
				return base.HandleProperty(item);
			}
			return "";
		}

		/// <summary>Reset the encryption/decryption.
		/// </summary>
		protected internal virtual void ClearAllState()
		{
			// Clears data, keys, IVs, tags and stream state and closes owned streams, but keeps
			// the algorithm and the algorithm choice.
			ResetState();
			inputData.v();
			outputData.v();
			inputFile.v();
			outputFile.v();
			outputBuffer.c();
			inputBuffer.c();
			this.key.v();
			ivRaw.v();
			iv.v();
			lastGcmKey.v();
			this.keyPassword.v();
			keyPasswordSalt.v();
			additionalAuthData.v();
			authTag.v();
			additionalAuthDataHex.v();
			this.authTagHex.v();
			CloseStreams();
			inputLength = 0L;
			this.bytesRead = 0L;
			authTagLength = 128;
			overwrite = false;
			this.encodeOutput = false;
			paddingMode = 0;
			cipherMode = 0;
			initialCounter = 0L;
			xteaAlgorithm = 0;
			teaRounds = 64;
			teaAlgorithm = 0;
			keyPasswordIterations = -1;
			this.salsaAlgorithm = 1;
		}
		
		/// <summary> Initializes cryptographic routines.</summary>
		protected internal virtual void CreateAlgorithm()
		{
			try
			{
				switch (algorithmId)
				{
					
					case aes: 
						this.Algorithm = AlgorithmFactory.d("aes");
						break;
					
					case des: 
						this.Algorithm = AlgorithmFactory.d("des");
						break;
					
					case idea: 
						this.Algorithm = AlgorithmFactory.d("idea");
						break;
					
					case rc2: 
						this.Algorithm = AlgorithmFactory.d("rc2");
						break;
					
					case rc4: 
						this.Algorithm = AlgorithmFactory.d("rc4");
						break;
					
					case chacha20: 
						this.Algorithm = AlgorithmFactory.d("chacha20");
						break;
					
					case tripledes: 
						this.Algorithm = AlgorithmFactory.d("3des");
						break;
					
					case blowfish: 
						this.Algorithm = AlgorithmFactory.d("blowfish");
						break;
					
					case twofish: 
						this.Algorithm = AlgorithmFactory.d("twofish");
						break;
					
					case cast5: 
						this.Algorithm = AlgorithmFactory.d("cast5");
						break;
					
					case tea: 
						if (teaAlgorithm == 0 || teaAlgorithm == 1 || teaAlgorithm == 2)
						{
							SetTeaAlgorithm(teaAlgorithm);
						}
						else
						{
							throw new CngException(101, "Unsupported algorithm");
						}
						break;
					
					case rijndael: 
						this.Algorithm = AlgorithmFactory.d("Rijndael");
						break;
					
					case salsa20: 
						this.Algorithm = AlgorithmFactory.d("salsa20");
						break;
					
					default: 
						throw new CngException(101, "Unsupported algorithm");
						
				}
			}
			catch (AlgorithmException ex)
			{
				throw new CngException(101, ex.Message);
			}
		}
	
		/// <summary>Applies the algorithm specific settings.
		/// </summary>
		/// <param name="encrypt">true for encryption
		/// </param>
		protected internal virtual void ApplyAlgorithmSettings(bool encrypt)
		{
			if (algorithmId == 7)
			{
				// XXTEA with block sizes over 2048 rejects padding modes 0, 3 and 4.
				if (teaAlgorithm == 0 && GetBlockSize() > 2048)
				{
					if (GetPaddingMode() == 0 || GetPaddingMode() == 3 || GetPaddingMode() == 4)
					{
						throw new CngException(119, "Invalid PaddingMode.");
					}
				}
				SetTeaRounds(teaRounds);
				if (teaAlgorithm == 1)
				{
					((ITeaAlgorithm)this.Algorithm).i(xteaAlgorithm);
				}
			}
			else if (algorithmId == 12)
			{
                ((ISalsaAlgorithm)this.Algorithm).m(GetSalsaAlgorithm());
                try
                {
                    ((ISalsaAlgorithm)this.Algorithm).d(this.salsaRounds);
                }
				catch (AlgorithmException)
				{
					throw new CngException(130, "The number of rounds must be 8, 12, or 20.");
				}
			}
		}
		
		private void OpenStreams()
		{
			inputLength = this.bytesRead = 0L;
			
			// The existence check applies only when no output stream was supplied and an output
			// file is named.
			if (outputStream == null)
			{
				if (outputFile.a() > 0)
				{
					if (!overwrite)
					{
						if (CryptoHelpers.IsValid(outputFile.s()))
						{
							throw new CngException(111, "OutputFile already exists and Overwrite is False.");
						}
					}
				}
			}
			
			closeInput = closeOutput = false;
			bool fromFile = false;
			// Streams the class opens itself are always closed; streams the caller supplies are
			// closed according to the AfterProcessing settings.
			if (inputStream == null)
			{
                closeInput = true;
				if (inputFile.a() > 0)
				{
					fromFile = true;
					try
					{
						inputStream = new FileReadStream(inputFile.s());
					}
					catch (System.IO.FileNotFoundException ex)
					{					
						throw new CngException(305, "An I/O exception has occurred: " + CngException.v(ex));
					}
				}
				else
				{
					inputStream = new MemoryReadStream(inputData.e());
				}
			}
			else
			{
				closeInput = closeInputAfterProcessing;
			}
			
			// Any failure in measuring the input length sets it to -1, which turns off percent
			// reporting.
			try
			{
                if (fromFile)
                {
                    inputLength = CryptoHelpers.ParseInt64(inputFile.s());
                }
                else
                {
                    inputLength = inputStream.tB();
                }
			}
            catch (System.Exception)
			{
				inputLength = - 1L;
			}
			
			if (outputStream == null)
			{
                closeOutput = true;
				if (outputFile.a() > 0)
				{
					try
					{
						outputStream = new FileWriteStream(outputFile.s());
                    }
					catch (System.IO.FileNotFoundException ex)
					{
						throw new CngException(306, "An I/O exception has occurred: " + CngException.v(ex));
					}
				}
				else
				{
					// Memory output returns early, with closeOutput already true so that
					// CloseStreams picks up the result.
					outputStream = new MemoryWriteStream();
					return ;
				}
			}
			else
			{
                closeOutput = closeOutputAfterProcessing;
			}
		}
		
		private void CloseStreams()
		{
			try
			{
				if (closeInput && inputStream != null)
				{
					inputStream.tF();
					inputStream = null;
				}
				if (closeOutput && outputStream != null)
				{
					// The memory buffer is copied before tF closes the stream.
					if (outputStream is MemoryWriteStream)
					{
                        outputData.X(((MemoryWriteStream)outputStream).j());
					}
					
					outputStream.tF();
					outputStream = null;
				}
			}
			catch (System.IO.IOException )
			{
				throw new CngException(304, "Error writing data.");
			}
		}
		
		private void InitCipher(bool encrypt)
		{
			CheckFipsCompliance();
			
			ApplyAlgorithmSettings(encrypt);
			
			bool isGcm = IsGcm();
			// GetAeadKind returns 2 for non-authenticated setups, so isAead covers both GCM and
			// ChaCha20-Poly1305.
			bool isAead = !(GetAeadKind() == 2);
			
			if (isAead)
			{
				if (isGcm)
				{
					// If the authenticated algorithm cannot be created, the error is ignored and
					// the algorithm already set stays in use.
					try
					{
						if (ChannelBase.e == false && usePlatformAes)
						{
							this.Algorithm = AlgorithmFactory.xR("aes-gcm", 4);
							SetAlgorithmKeySize(256);
					    }
						else
						{
							this.Algorithm = AlgorithmFactory.d("aes-gcm");
						}
					}
					catch (AlgorithmException )
					{
					}
				}
				else
				{
					try
					{
						this.Algorithm = AlgorithmFactory.d("chacha20-poly1305");
					}
					catch (AlgorithmException )
					{
					}
				}
            }
			else
			{
				if (algorithmId == aes)
				{
					// In FIPS mode, AES with cipher mode 3, or mode 7 with padding mode 2, uses
					// LegacyAesAlgorithm. Otherwise usePlatformAes decides the implementation and
					// can switch back and forth between runs.
					if (ChannelBase.e == true && (3 == cipherMode || (7 == cipherMode && 2 == paddingMode)))
					{
						this.Algorithm = new LegacyAesAlgorithm();
					}
					else if (usePlatformAes && !(this.Algorithm is LegacyAesAlgorithm))
					{
						this.Algorithm = AlgorithmFactory.xR("aes", 4);
					}
					else if (!usePlatformAes && (this.Algorithm is LegacyAesAlgorithm))
					{
						this.Algorithm = AlgorithmFactory.d("aes");
                    }
				}
			}

			// Mode and padding are applied after the algorithm may have been replaced above, since
			// a new instance would not keep them.
			ApplyCipherMode(cipherMode);
			
			ApplyPaddingMode(paddingMode);
			
			if (IsCustomKeySize())
			{
				SetAlgorithmKeySize(keySize);
			}
			
			if (IsCustomBlockSize())
			{
				ApplyBlockSize(blockSize);
			}
			
			try
			{
				int keyBytes = GetKeySize() / 8;
				
				int ivSize = GetIvSize(GetBlockSize());
				
				// A key password takes the place of any key or IV set directly: both are derived
				// again at the current key and IV sizes.
				if (this.keyPassword.a() > 0)
				{
					byte[] derivedKey = new byte[keyBytes];
					byte[] derivedIv = new byte[ivSize];
					ValidateKeyPasswordAlgorithm();
					ByteBuffer algorithmName = new ByteBuffer();
					algorithmName.Q(keyPasswordAlgorithm.s());
					algorithmName.r("-", "");
					algorithmName.r("_", "");
					algorithmName.Y();
					int iterations = 0;
					// An iteration count of -1 means the default: 10, or 10000 when the algorithm
					// name contains HMAC.
					if (keyPasswordIterations == - 1)
					{
						iterations = 10;
						
						if (algorithmName.vt("HMAC") >= 0)
						{
							iterations = 10000;
						}
					}
					else
					{
						iterations = keyPasswordIterations;
					}
					ByteBuffer salt = new ByteBuffer();
					// The salt is used only when its first two characters are ASCII alphanumeric;
					// otherwise derivation runs with no salt.
					if (keyPasswordSalt.a() >= 2)
					{
						if (CryptoHelpers.IsAsciiAlphanumeric(keyPasswordSalt.vh(0)) && CryptoHelpers.IsAsciiAlphanumeric(keyPasswordSalt.vh(1)))
						{
							salt.X(ByteUtility.H(8, keyPasswordSalt.e()));
						}
					}
					KeyDerivation derivation = new KeyDerivation();
					if (salt.a() > 0)
					{
						derivation.c(salt.e());
					}
					derivation.X(algorithmName.s());
					derivation.i(this.keyPassword.s());
					derivation.G(iterations, derivedKey, derivedIv);
					ivRaw.G(derivedIv, ivSize);
					this.key.G(derivedKey, keyBytes);
				}
				
				// The same IV with the same key is refused for GCM encryption, because lastGcmKey
				// and iv still hold the values from the previous encryption.
				if (isGcm & encrypt && iv.s(ivRaw.e(), ivRaw.a()) && lastGcmKey.s(this.key.e(), this.key.a()))
				{
                    throw new CngException(129, "Cannot reuse IV for AES GCM encryption.");
				}
				
				if (this.key.a() <= 0)
				{
					throw new CngException(102, "No Key specified.");
				}
				AlgorithmFactory.a(this.Algorithm, this.key.e());
				
				iv.vS(ivRaw);

				// If no IV is given, encryption makes a random one and decryption fails. RC4 and
				// cipher modes 1 and 9 need no IV.
				if (algorithmId != 6 && this.GetCipherMode() != 1 && this.GetCipherMode() != 9 && iv.a() <= 0)
				{
					if (!encrypt)
					{
						throw new CngException(103, "IV must be specified.");
					}
					CryptoHelpers.FillRandomBuffer(iv, ivSize);
                }
									
				if (iv.a() > 0)
				{
					if (isAead)
					{
						if (!((IAeadAlgorithm)this.Algorithm).i(iv.e()))
						{
							throw new CngException(123, "Specified IV is not a valid size for this algorithm.");
						}
                    }
					else
					{
						this.Algorithm.IV = iv.e();
					}
				}
				
				ApplyFeedbackSize();
				
				if (isAead)
				{
					if (additionalAuthDataHex.a() > 0)
					{
						if (!CryptoHelpers.IsHexString(additionalAuthDataHex.s()))
						{
							throw new CngException(127, "AdditionalAuthData must be hex encoded.");
						}
						additionalAuthData.v();
						CryptoHelpers.StoreHexDecoded(additionalAuthDataHex.s(), additionalAuthData);
					}
					
					((IAeadAlgorithm)this.Algorithm).b(additionalAuthData.e());
					
					if (encrypt)
					{
						if (isGcm)
						{
							lastGcmKey.Q(this.key.s());
						}
					}
					else
					{
                        if (authTag.a() > 0)
                        {
                            try
                            {
                                ((IAeadAlgorithm)this.Algorithm).n(authTag.e());
                            }
                            catch (AlgorithmException ex)
                            {	
                                throw new CngException(125, CngException.v(ex));
                            }
                        }
                        else if (!includeAuthTag && authTagLength > 0)
                        {
                            throw new CngException(126, "AuthTag must be specified.");
                        }
					}
					
                    if (authTagLength >= 0)
                    {
                        try
                        {
                            ((IAeadAlgorithm)this.Algorithm).Q(authTagLength);
                        }
                        catch (AlgorithmException ex)
                        {
                            throw new CngException(125, CngException.v(ex));
                        }
                    }
				}
				
				// The ChaCha20 initial counter must be set before the transform is created.
				if (!isAead)
				{
					if (algorithmId == chacha20)
					{
						((IInitialCounterAlgorithm)this.Algorithm).X(GetInitialCounter());
					}
					
					if (encrypt)
					{
						this.transform = this.Algorithm.CreateEncryptor();
					}
					else
					{
						this.transform = this.Algorithm.CreateDecryptor();						
					}
					
					// XTS gets its data-unit length and initial tweak, with a setter order that
					// depends on which XTS transform type was returned.
					if (IsXts())
					{
						if (this.transform is XtsCipherTransform)
						{
							XtsCipherTransform xtsTransform = (XtsCipherTransform)this.transform;
							xtsTransform.L(xtsDataUnitLength);
							xtsTransform.w(xtsInitialTweak);
						}
                        else
                        {
                            XtsStreamTransform streamTransform = (XtsStreamTransform)this.transform;
                            streamTransform.w(xtsDataUnitLength);
                            streamTransform.L(xtsInitialTweak);
                        }
                    }
				}
                else
                {
                    if (chaChaAead)
                    {
                        ((IChaChaAlgorithm)this.Algorithm).O(GetInitialCounter());
                    }

                    if (encrypt)
                    {
                        this.transform = ((IAeadAlgorithm)this.Algorithm).CreateEncryptor();
                    }
                    else
                    {
                        this.transform = ((IAeadAlgorithm)this.Algorithm).CreateDecryptor();
                    }
                }
			}
            catch (AlgorithmException ex)
			{
				throw new CngException(ex);
			}
		}
		
		private byte[] Transform(bool encrypt, byte[] data, int length, bool isFinal)
		{
			int blockBytes, ivSize;

			int offset = 0;
			int count = 0;
			int tagBytes = authTagLength / 8;
			int written = 0;

			bool isGcm = IsGcm();
			bool isStream = IsStreamCipher();
			bool isAead = !(GetAeadKind() == 2);

			outputBuffer.c();

			// A run left half-finished in the other direction is abandoned, so the next call
			// starts over with the IV and cipher set up again.
			if (state == 2 || state == 3)
			{
				if (state != (encrypt ? 2 : 3))
				{
					state = 0;
				}
			}

			// State 1 means the IV was still being gathered from decryption input, so an encrypt
			// call must start from scratch instead of going on with it.
			if (encrypt && state == 1)
			{
				state = 0;
			}

			blockBytes = GetBlockSize() / 8;

			// In XTS mode the amount held back works in data units of xtsDataUnitLength bytes
			// instead of cipher blocks.
			if (this.GetCipherMode() == 9)
			{
				blockBytes = xtsDataUnitLength;
			}

		    ivSize = GetIvSize(GetBlockSize());
			
			if (state == 0 || state == 1)
			{
				// When the IV is prepended, decryption takes the first ivSize bytes across as many
				// calls as needed and returns an empty result until all of them have come in.
				if (includeIv == true && encrypt == false)
				{
					if (state == 0)
					{
						ivRaw.v();
						state = 1;
					}
					offset = 0;
					while (ivRaw.a() < ivSize && offset < length)
					{
						ivRaw.c(data[offset++]);
					}
					if (ivRaw.a() < ivSize)
					{
                        return ChannelBase.N;
                    }
					length -= offset;
					byte[] remaining = new byte[length];
					ArrayUtility.P(data, offset, remaining, 0, length);						
					data = remaining;
				}
				InitCipher(encrypt);
				inputBuffer.c();
				if (includeIv == true && encrypt == true)
				{
					outputBuffer.m(iv.e(), iv.a());
				}
				state = encrypt ? 2 : 3;
			}
			
			inputBuffer.d(data, length);

			// The last tagBytes of decryption input may be the appended tag, so a tag's worth of
			// bytes plus one full block are held back for the final call. Example: with 100
			// buffered bytes, a 16-byte tag and 16-byte blocks, ((100-16)/16 - 1)*16 = 64 bytes
			// are processed now.
			if (isGcm && encrypt == false && includeAuthTag == true)
			{
				count = (((inputBuffer.n() - tagBytes) / blockBytes) - 1) * blockBytes;			
            }
			else if (isAead && encrypt == false && includeAuthTag == true)
			{
				count = (((inputBuffer.n() - (authTagLength / 8)) / blockBytes) - 1) * blockBytes;
			}
			else if (isStream || this.GetCipherMode() == 8 && GetPaddingMode() == 2)
			{
				count = inputBuffer.n();
			}				
			else
			{
				// One whole block is always held back for TransformFinalBlock so padding can be
				// added or removed there. Example: with 50 buffered bytes and 16-byte blocks,
				// (50/16 - 1)*16 = 32 bytes are processed now.
				count = ((inputBuffer.n() / blockBytes) - 1) * blockBytes;
            }
			
			if (count > 0)
			{
	            try
	            {
	                byte[] buffer = new byte[count];
					written = this.transform.TransformBlock(inputBuffer.u(), 0, count, buffer, 0);
					outputBuffer.d(buffer, written);
	            }
				catch (System.Exception ex)
				{
					throw new CngException(105, CngException.v(ex));
				}
				inputBuffer.IO(count);
			}
			
			if (isFinal)
			{
				count = inputBuffer.n();

				// The buffered tail is the tag, and it is handed to the transform before the final
				// block so it can be checked.
				if (isAead && encrypt == false && includeAuthTag == true)
				{
					if (count < tagBytes)
					{
						throw new CngException(128, "No AuthTag found!");
					}
					count -= tagBytes;
					((IAuthTagTransform)this.transform).pB(inputBuffer.e(count));
				}

				try
				{
                    byte[] buffer = this.transform.TransformFinalBlock(inputBuffer.u(), 0, count);					
					outputBuffer.d(buffer, buffer.Length);
				}
                catch (System.Exception ex)
				{
                    // Code 2001 from the transform is reported as invalid cipher text under code
                    // 128.
                    int code = CngException.k(ex);
                    if (code == 2001)
					{
						throw new CngException(128, "Invalid cipher text.");
					}
					throw new CngException(code, CngException.v(ex));
				}
				
                ResetState();
				
				// The tag exists only after the final block; it is always kept in authTag and
				// added to the output only when includeAuthTag is set.
				if (isAead & encrypt == true)
				{
					authTag.v();
					byte[] tag = ((IAuthTagTransform)this.transform).KR();
					if (includeAuthTag == true)
					{
						outputBuffer.O(tag);
					}
					authTag.G(tag, tag.Length);
				}
            }

			return outputBuffer.u();
		}
		
		private void ProcessStream(bool encrypt)
		{
            byte[] buffer = new byte[262144];
			int count = 0;
			ByteBuffer encoded = new ByteBuffer();
			
			
			OpenStreams();
			
			try
			{				
				do 
				{
					count = inputStream.xW(buffer);
					
					if (count > 0)
					{
						// With encoding on, encryption output is encoded block by block; when
						// decrypting, input chunks are passed through StoreSlice before Transform.
						if (this.encodeOutput)
						{
							encoded.v();
							if (encrypt)
							{
								byte[] result = Transform(encrypt, buffer, count, false);
								CryptoHelpers.StoreEncodedBlock(result, result.Length, encoded);
								outputStream.yp(encoded.e(), 0, encoded.a());
                            }
                            else
							{
								CryptoHelpers.StoreSlice(buffer, 0, count, encoded);
								outputStream.xq(Transform(encrypt, encoded.e(), encoded.a(), false));
                            }
                        }
						else
						{
							outputStream.xq(Transform(encrypt, buffer, count, false));
						}
					}
					this.ReportProgress(count);
				}
				while (count > 0);				
				
                // Decryption of empty input is an error unless something was already processed
                // (state 3) or the cipher is RC4.
                if (count <= 0 && encrypt == false && state != 3 && algorithmId != 6)
				{
					throw new CngException(112, "Input cannot be empty.");
				}
				
				// An empty final call flushes held-back bytes, padding and, for authenticated
				// modes, the tag.
				buffer = Transform(encrypt, ChannelBase.N, 0, true);
				
                if (this.encodeOutput & encrypt == true)
                {
                    encoded.v();
                    CryptoHelpers.StoreEncodedBlock(buffer, buffer.Length, encoded);
                }
                else
                {
                    encoded.X(buffer);
                }
				
				outputStream.yp(encoded.e(), 0, encoded.a());
            }
			catch (System.IO.IOException ex)
			{
				throw new CngException(104, "An I/O exception has occurred: " + CngException.v(ex));
			}
			finally
			{
                // Streams are closed even after a failure, and memory output is copied into
                // outputData while closing.
                CloseStreams();
			}
		}
		
		private void ResetState()
		{
			state = 0;
		}
		
		/// <summary>
		/// Maps this class's padding numbers onto PaddingMode values. Unknown numbers are passed on
		/// as -1.
		/// </summary>
		private void ApplyPaddingMode(int mode)
		{
			ResetState();
			int padding = - 1;
			if (mode == 0)
			{
				padding = 2;
			}
			else if (mode == 1)
			{
				padding = 3;
			}
			else if (mode == 2)
			{
				padding = 1;
			}
			else if (mode == 3)
			{
				padding = 4;
			}
			else if (mode == 4)
			{
				padding = 5;
			}
			AlgorithmFactory.m(this.Algorithm, (PaddingMode) padding);
		}
		
		/// <summary>Sets the CipherMode and compares it against the valid cipher modes.</summary>
		private void ApplyCipherMode(int mode)
		{
			
			ResetState();
			int platformMode = 0;
			switch (mode)
			{
				
				case 0: 
					platformMode = 1;
					break;
				
				case 1: 
					platformMode = 2;
					break;
				
				// Modes 2 and 5 map to the same platform mode, and so do 3 and 7;
				// ApplyFeedbackSize tells them apart, using 8-bit feedback for 5 and 7.
				case 2: 
				case 5: 
					platformMode = 3;
					break;
				
				case 3: 
				case 7: 
					platformMode = 4;
					break;
				
				case 4: 
					platformMode = 5;
					break;
				
				// Mode 6 (GCM) sets no platform mode; the authenticated algorithm handles it.
				case 6: 
					return ;
				
				
				case 8: 
					platformMode = 6;
					break;
				
				case 9: 
					platformMode = 7;
					break;
				
				default: 
					throw new CngException(101, "Invalid CipherMode.");
					
			}
			AlgorithmFactory.f(this.Algorithm, (CipherMode) platformMode);
		}
		/// <summary>Validates the KeyPasswordAlgorithm.</summary>
		private void ValidateKeyPasswordAlgorithm()
		{
			ByteBuffer name = new ByteBuffer();
			name.Q(keyPasswordAlgorithm.s());
			name.O();

			// An HMAC name must start with "hmac" and contain a supported hash. Otherwise only the
			// plain names accepted by vY are allowed.
			if (name.vt("hmac") == 0)
			{
				if (name.vt("ripemd160") >= 0 || name.vt("sha1") >= 0 || name.vt("md5") >= 0 ||  
					name.vt("sha224") >= 0 || name.vt("sha256") >= 0 || name.vt("sha384") >= 0 || 
					name.vt("sha512") >= 0)
				{
					return;
				}
			}
			
			if (name.vY("sha1") || name.vY("md5") || name.vY("md2"))
			{
				return ;
			}
			
			throw new CngException(101, "Invalid KeyPasswordAlgorithm.");
		}

		/// <summary>Get the appropriate IV size based on encryption mode.</summary>
		internal int GetIvSize(int bits)
		{
			if (IsGcm())
			{
				return 12;
			}
			else if (algorithmId == 11) // ChaCha20
			{
				return ivLength;
			}
			else if (algorithmId == 12) // Salsa20
			{
                if (this.salsaAlgorithm == 0) //Salsa20
				{
					return 8;
				}
				else if (this.salsaAlgorithm == 1) //XSalsa20
				{
					return 24;
                }
            }

			return bits / 8;
		}
		
		private bool IsGcm()
		{
			return cipherMode == 6 && algorithmId == 0;
		}
		
		private bool IsXts()
		{
			return cipherMode == 9 && algorithmId == 0;
		}
		
        private int GetAeadKind()
		{
			if (IsGcm())
			{
				return 0;
			}
			else if (algorithmId == 11 && chaChaAead)
			{
				return 1;
			}
			return 2;
		}
		
		private bool IsStreamCipher()
		{
			return algorithmId == 6 || algorithmId == 11 || algorithmId == 12; // RC4, ChaCha20, Salsa20
		}
		
		private bool IsCustomBlockSize()
		{
			return blockSize > 0 && blockSize != GetDefaultBlockSize();
		}
		
		private bool IsCustomKeySize()
		{
			return keySize > 0 && keySize != GetAlgorithmKeySize();
		}
		
		private int GetDefaultBlockSize()
		{
			return AlgorithmFactory.T(this.Algorithm);
		}
		
		private void ApplyBlockSize(int size)
		{
            try
            {
                this.Algorithm.BlockSize = size;
            }
            catch (AlgorithmException)
            {
                throw new CngException(107, "Block size is not valid for this algorithm.");
            }

			// A new block size changes the IV length, so both IV buffers are resized and the
			// feedback size is updated to match.
			int ivSize = GetIvSize(size);
			
			ivRaw.vA(ivSize);
			iv.vA(ivSize);
			
			SetFeedbackSize(size);
		}
		
		private void ApplyFeedbackSize()
		{
			if (cipherMode == 5 || cipherMode == 7)
			{
				SetFeedbackSize(8);
			}
			else if (cipherMode == 2 || cipherMode == 3)
			{
				SetFeedbackSize(GetBlockSize());
			}
		}
		
		internal void CheckFipsCompliance()
		{
			// In FIPS mode only AES is allowed, CTS and OFB are refused, and key derivation is
			// limited to SHA1 or HMAC-SHA1/256/384/512.
			if (!ChannelBase.e) return;
			
			if (algorithmId != 0)
			{
				throw new CngException(501, "This algorithm is not FIPS compliant.");
			}
			
			if (cipherMode == 4 || cipherMode == 2)
			{
				throw new CngException(501, "CTS and OFB are not supported in FIPS compliant mode.");
			}
			
			if (this.keyPassword.a() > 0 && !keyPasswordAlgorithm.vv("HMAC-SHA1") && !keyPasswordAlgorithm.vv("HMAC-SHA256") && !keyPasswordAlgorithm.vv("HMAC-SHA384")
                && !keyPasswordAlgorithm.vv("HMAC-SHA512") && !keyPasswordAlgorithm.vv("SHA1"))
			{
				ByteBuffer message = new ByteBuffer();
				message.i("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new Object[]{keyPasswordAlgorithm.s()});
				message.Y("SHA1, ");
				message.Y("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
				throw new CngException(501, message.s());
			}
		}
		
		/// <summary>Called after updating the processed length.
		/// 
		/// </summary>
		/// <param name="length">the number of bytes added
		/// 
		/// </param>
		public virtual void ReportProgress(long length)
		{
			// Zero-length reads, including the one at end of input, are not reported.
			if (length <= 0)
				return ;
			
			this.bytesRead += length;
			
			int percent = - 1;
			if (inputLength > 0)
			{
				// Percent is capped at 100. Example: 300 bytes read of 200 gives 150, which is
				// reported as 100.
				percent = (int) ((this.bytesRead * 100) / inputLength);
				if (percent > 100)
					percent = 100;
			}
			
			RaiseProgress(this.bytesRead, percent);
		}
		
		public override void ReportError(int code, System.String message)
		{
			if (progressListener != null)
			{
				progressListener.OnError(code, message);
			}
		}
		
		/// <summary>Reports progress within the current phase of a long operation, if the event callback has been defined.
		/// 
		/// 
		/// </summary>
		/// <param name="length">The current length.
		/// 
		/// </param>
		/// <param name="percent">The percent of completion.
		/// </param>
		public virtual void RaiseProgress(long length, int percent)
		{
			if (progressListener != null)
			{
				progressListener.OnProgress(length, percent);
			}
		}
	}
}
