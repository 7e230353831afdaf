/*
 * Produces an RSA signature over either a hash of input data or a hash value supplied directly,
 * and sends progress and errors to an optional SignerEvents listener. Process runs ComputeDigest
 * first: when a file, data or stream is set, it opens the streams, hashes the input in chunks into
 * hashValue and closes them. Sign then loads the key from explicit key data or the certificate and
 * signs hashValue. The hexEncoded flag keeps hashValue and the signature in encoded form, and
 * configuration items read or set the padding, salt, key size and stream-closing options.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
	internal sealed partial class RsaSigner : ChannelBase
	{
		private RsaEngine rsa;

		private int hashAlgorithm;

		private Certificate certificate;

		private SignerEvents events;

		protected internal IDataStream InputStream;

		private IDataStream outputStream;

		private long totalLength;

		private long processedLength;

		private bool overwrite;

		/// <summary>
		/// Set by SetHashInput. When true, ComputeDigest stores the digest encoded, and Sign
		/// hex-decodes hashValue and encodes the signature.
		/// </summary>
		private bool hexEncoded;

		private bool useOaep;

		private int keySize;

		private int saltLength;

		private bool usePss;

		private bool checkDigestInfo;

		private bool closeInput;

		private bool closeOutput;

		private bool closeInputAfterProcessing;

		private bool closeOutputAfterProcessing;

		private RsaKeyData key = new RsaKeyData();

		private RsaKeyData publicKey = new RsaKeyData();

		private RsaKeyData privateKey = new RsaKeyData();

		protected internal ChunkBuffer DigestBuffer = new ChunkBuffer();

		private ByteBuffer signature = new ByteBuffer();

		private ByteBuffer hashValue = new ByteBuffer();

		private ByteBuffer inputFile = new ByteBuffer();

		private ByteBuffer outputFile = new ByteBuffer();

		private ChunkBuffer inputData = new ChunkBuffer();

		private ByteBuffer outputData = new ByteBuffer();

		private ByteBuffer oaepParams = new ByteBuffer();

		private ByteBuffer mgf1Hash = new ByteBuffer();

		/// <summary>
		/// Starts with key size 1024, salt length -1, CheckDigestInfo on, both streams closed after
		/// processing and MGF1 hash SHA256; ResetState then sets hash algorithm 2 and clears every
		/// buffer.
		/// </summary>
		public RsaSigner(object listener, object context) : base(context)
		{
			if (listener is SignerEvents)
			{
				events = (SignerEvents)listener;
			}
			keySize = 1024;
			rsa = new RsaEngine(CryptoHelpers.CreateAsymmetricAlgorithm("rsa"), keySize);
			this.saltLength = -1;
			checkDigestInfo = true;
			closeInputAfterProcessing = true;
			closeOutputAfterProcessing = true;
			ResetState();
			this.mgf1Hash.SetString("SHA256");
		}

		/// <summary>
		/// These bytes go into hashValue and are signed as a finished digest. The input stream,
		/// data and file are cleared so that ComputeDigest hashes nothing.
		/// </summary>
		public void SetInputData(byte[] value)
		{
			this.InputStream = null;
			inputData.Clear();
			inputFile.Clear();
			this.hashValue.SetBytes(value);
		}

		public byte[] GetSignature()
		{
			return signature.GetBytes();
		}

		public void SetSignature(byte[] value)
		{
			signature.SetBytes(value);
		}

		public void SetHashAlgorithm(int value)
		{
			hashAlgorithm = value;
		}

		public void SetOaep(bool value)
		{
			useOaep = value;
		}

		public void SetPss(bool value)
		{
			usePss = value;
		}

		/// <summary>
		/// The bytes go into inputData and hashValue is cleared, so Process hashes them first and
		/// signs the result.
		/// </summary>
		public void SetHashValue(byte[] value)
		{
			this.hashValue.Clear();
			inputData.SetBytes(value);
		}

		public void SetInputFile(string value)
		{
			this.hashValue.Clear();
			inputFile.SetString(value);
		}

		public void SetOutputFile(string value)
		{
			outputFile.SetString(value);
		}

		public void SetOverwrite(bool value)
		{
			overwrite = value;
		}

		public void SetHashInput(bool value)
		{
			hexEncoded = value;
		}

		public string GetMgf1Hash()
		{
			return this.mgf1Hash.GetString();
		}

		public void SetMgf1Hash(string value)
		{
			this.mgf1Hash.SetString(value);
		}

		public string GetOaepParameters()
		{
			return this.oaepParams.GetString();
		}

		public void SetOaepParameters(string value)
		{
			this.oaepParams.SetString(value);
		}

		public void SetCertificate(Certificate value)
		{
			certificate = value;
		}

		public Certificate GetCertificate()
		{
			return certificate;
		}

		protected internal override string GetProperty(ConfigItem item)
		{
			if (item.Is("UseOAEP"))
			{
				if (item.IsGet())
				{
					return string.Concat((object)useOaep) ?? "";
				}
				useOaep = item.GetBool();
			}
			else if (item.Is("UsePSS"))
			{
				if (item.IsGet())
				{
					return string.Concat((object)usePss) ?? "";
				}
				usePss = item.GetBool();
			}
			else if (item.Is("SaltLength"))
			{
				if (item.IsGet())
				{
					return string.Concat((object)this.saltLength);
				}
				this.saltLength = item.GetInt();
			}
			else if (item.Is("KeySize"))
			{
				if (item.IsGet())
				{
					return string.Concat((object)keySize);
				}
				// Only a starting value: LoadKey replaces keySize with the size of the imported
				// key on every Sign.
				keySize = item.GetInt();
			}
			else
			{
				if (item.Is("ExchangeAlgorithm") && item.IsGet())
				{
					return "RSA-PKCS1-KeyEx";
				}
				if (item.Is("SignatureAlgorithm") && item.IsGet())
				{
					return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
				}
				if (item.Is("CloseInputStreamAfterProcessing"))
				{
					if (item.IsGet())
					{
						return string.Concat((object)closeInputAfterProcessing) ?? "";
					}
					closeInputAfterProcessing = item.GetBool();
				}
				else if (item.Is("CloseOutputStreamAfterProcessing"))
				{
					if (item.IsGet())
					{
						return string.Concat((object)closeOutputAfterProcessing) ?? "";
					}
					closeOutputAfterProcessing = item.GetBool();
				}
				else if (item.Is("KeyFormat"))
				{
					if (item.IsGet())
					{
						return string.Concat((object)key.GetFormat());
					}
					// All three RsaKeyData holders get the same format.
					key.SetFormat(item.GetInt());
					privateKey.SetFormat(item.GetInt());
					this.publicKey.SetFormat(item.GetInt());
				}
				else if (item.Is("UseFIPSCompliantAPI"))
				{
					if (item.IsGet())
					{
						return base.GetProperty(item);
					}
					// A change rebuilds the engine under the new setting. Sign imports the key
					// every time, so the new engine gets the key on the next Process.
					if (ChannelBase.UseFips != item.GetBool())
					{
						base.GetProperty(item);
						rsa = new RsaEngine(CryptoHelpers.CreateAsymmetricAlgorithm("rsa"), keySize);
					}
				}
				else if (item.Is("MGF1HashAlgorithm"))
				{
					if (item.IsGet())
					{
						return this.GetMgf1Hash() ?? "";
					}
					SetMgf1Hash(item.GetValue());
				}
				else if (item.Is("OAEPparams"))
				{
					if (item.IsGet())
					{
						return GetOaepParameters() ?? "";
					}
					SetOaepParameters(item.GetValue());
				}
				else if (item.Is("CheckDigestInfo"))
				{
					if (item.IsGet())
					{
						return string.Concat((object)checkDigestInfo) ?? "";
					}
					checkDigestInfo = item.GetBool();
				}
				else
				{
					return base.GetProperty(item);
				}
			}
			return "";
		}

		/// <summary>
		/// Digest first, then signature; ComputeDigest throws 113 when neither input nor a hash
		/// value is set.
		/// </summary>
		public void Process()
		{
			ComputeDigest();
			Sign();
		}

		/// <summary>
		/// Clears the engine key, empties every buffer, closes the streams, sets hash algorithm 2
		/// and turns the OAEP, overwrite, hex and PSS flags off. Key size, salt length and the
		/// stream-closing options keep their values.
		/// </summary>
		protected internal void ResetState()
		{
			rsa.Reset();
			this.DigestBuffer.Clear();
			key.ResetBuffers();
			this.publicKey.ResetBuffers();
			privateKey.ResetBuffers();
			this.hashValue.Clear();
			signature.Clear();
			inputData.Clear();
			outputData.Clear();
			inputFile.Clear();
			outputFile.Clear();
			CloseStreams();
			hashAlgorithm = 2;
			useOaep = false;
			overwrite = false;
			hexEncoded = false;
			usePss = false;
			totalLength = 0L;
			processedLength = 0L;
		}

		/// <summary>
		/// An explicit key takes precedence over the certificate. The certificate's private key is
		/// requested, as signing needs it. keySize is then updated from the imported key.
		/// </summary>
		private void LoadKey()
		{
			bool hasCertificate = certificate != null;
			if (key.HasNoData() && !hasCertificate)
			{
				throw new CngException(102, "No Key specified.");
			}
			System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
			if (hasCertificate && key.HasNoData())
			{
				parameters = GetCertificateParameters(certificate, true);
			}
			else
			{
				key.PopulateParameters(ref parameters);
			}
			try
			{
				rsa.ImportParameters(parameters);
			}
			catch (AlgorithmException ex)
			{
				throw new CngException(ex);
			}
			keySize = rsa.GetKeySize();
		}

		/// <summary>
		/// Input in any form takes precedence over a hash value already set. Only the hashed path
		/// encodes the digest for hexEncoded; a value supplied directly is used as given, and Sign
		/// hex-decodes it when hexEncoded is on.
		/// </summary>
		private void ComputeDigest()
		{
			if (inputFile.Length() > 0 || inputData.Length() > 0 || this.InputStream != null)
			{
				HashInput(this.hashValue);
				if (hexEncoded)
				{
					ByteBuffer encoded = new ByteBuffer();
					CryptoHelpers.StoreEncodedBlock(this.hashValue.GetBytes(), this.hashValue.Length(), encoded);
					this.hashValue.SetBytes(encoded.GetBytes(), encoded.Length());
					return;
				}
			}
			else if (this.hashValue.Length() <= 0)
			{
				throw new CngException(113, "Input data or HashValue must be specified.");
			}
		}

		/// <summary>
		/// Any failure converting or normalising the certificate's key becomes CngException 121.
		/// </summary>
		private System.Security.Cryptography.RSAParameters GetCertificateParameters(Certificate cert, bool includePrivate)
		{
			try
			{
				System.Security.Cryptography.RSAParameters parameters = (System.Security.Cryptography.RSAParameters)CertificateFactory.ToRsaParameters(cert, includePrivate);
				AlgorithmFactory.Normalize(ref parameters);
				return parameters;
			}
			catch (System.Exception)
			{
				throw new CngException(121, "The specified certificate is not suitable for this operation.");
			}
		}

		/// <summary>
		/// Before anything is opened, throws 111 when an output file exists according to
		/// CryptoHelpers.IsValid and Overwrite is off. Input comes from the stream, else the input
		/// file, else inputData; output goes to the stream, else the output file, else a memory
		/// stream. Streams opened here are always closed later; supplied streams follow the
		/// after-processing settings. An unreadable length gives -1.
		/// </summary>
		private void OpenStreams()
		{
			totalLength = processedLength = 0L;
			if (outputStream == null && outputFile.Length() > 0 && !overwrite && CryptoHelpers.IsValid(outputFile.GetString()))
			{
				throw new CngException(111, "OutputFile already exists and Overwrite is False.");
			}
			closeInput = closeOutput = false;
			if (this.InputStream == null)
			{
				closeInput = true;
				if (inputFile.Length() > 0)
				{
					try
					{
						this.InputStream = new FileReadStream(inputFile.GetString());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new CngException(305, "An I/O exception has occurred: " + CngException.GetMessage(ex));
					}
				}
				else
				{
					this.InputStream = new MemoryReadStream(inputData.ToArray());
				}
			}
			else
			{
				closeInput = closeInputAfterProcessing;
			}
			try
			{
				totalLength = this.InputStream.GetLength();
			}
			catch (System.Exception)
			{
				totalLength = -1L;
			}
			if (outputStream == null)
			{
				closeOutput = true;
				if (outputFile.Length() > 0)
				{
					try
					{
						outputStream = new FileWriteStream(outputFile.GetString());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new CngException(306, "An I/O exception has occurred: " + CngException.GetMessage(ex));
					}
				}
				else
				{
					outputStream = new MemoryWriteStream();
					return;
				}
			}
			else
			{
				closeOutput = closeOutputAfterProcessing;
			}
		}

		/// <summary>
		/// Memory output is copied into outputData before closing. A stream is nulled only when it
		/// is closed here, so a supplied stream that is kept open stays set for the next call. An
		/// IOException becomes 304.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (closeInput && this.InputStream != null)
				{
					this.InputStream.Close();
					this.InputStream = null;
				}
				if (closeOutput && outputStream != null)
				{
					if (outputStream is MemoryWriteStream)
					{
						outputData.SetBytes(((MemoryWriteStream)(object)outputStream).ToArray());
					}
					outputStream.Close();
					outputStream = null;
				}
			}
			catch (System.IO.IOException)
			{
				throw new CngException(304, "Error writing data.");
			}
		}

		/// <summary>
		/// Hashes in 262144-byte chunks, reporting each read, and finishes with an empty final
		/// chunk that writes the digest into result. I/O errors become 104 and algorithm errors
		/// 106; the streams are closed in every case.
		/// </summary>
		private void HashInput(ByteBuffer result)
		{
			string hashName = CryptoHelpers.GetHashAlgorithmName(hashAlgorithm);
			byte[] buffer = new byte[262144];
			int read = 0;
			OpenStreams();
			try
			{
				System.Security.Cryptography.HashAlgorithm hasher = AlgorithmFactory.CreateHash(hashName);
				do
				{
					read = this.InputStream.Read(buffer);
					if (read > 0)
					{
						CryptoHelpers.HashChunk(hasher, buffer, read, false, result);
					}
					ReportProgress(read);
				}
				while (read > 0);
				CryptoHelpers.HashChunk(hasher, ChannelBase.EmptyBytes, 0, true, result);
				return;
			}
			catch (System.IO.IOException ex)
			{
				throw new CngException(104, "An I/O exception has occurred: " + CngException.GetMessage(ex));
			}
			catch (AlgorithmException ex)
			{
				throw new CngException(106, CngException.GetMessage(ex));
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// The key is loaded before each signature, and the signature is cleared first, so a
		/// failure leaves it empty. With hexEncoded, hashValue is read as a hex string, decoded and
		/// signed, and the signature is stored encoded; otherwise the raw bytes are signed.
		/// </summary>
		private void Sign()
		{
			string hashName = CryptoHelpers.GetHashAlgorithmName(hashAlgorithm);
			LoadKey();
			signature.Clear();
			try
			{
				if (hexEncoded)
				{
					ByteBuffer raw = new ByteBuffer();
					ByteBuffer decoded = new ByteBuffer();
					CryptoHelpers.StoreHexDecoded(this.hashValue.GetString(), decoded);
					raw.SetBytes(rsa.ComputeSignature(decoded.GetBytes(), hashName, usePss, this.saltLength));
					CryptoHelpers.StoreEncodedBlock(raw.GetBytes(), raw.Length(), signature);
				}
				else
				{
					signature.SetBytes(rsa.ComputeSignature(this.hashValue.GetBytes(), hashName, usePss, this.saltLength));
				}
			}
			catch (AlgorithmException ex)
			{
				throw new CngException(ex);
			}
		}

		/// <summary>
		/// The percentage is capped at 100 and stays -1 when the total is zero or unknown; for
		/// example, 524288 of 2097152 bytes gives 25.
		/// </summary>
		public void ReportProgress(long bytesRead)
		{
			if (bytesRead <= 0L)
			{
				return;
			}
			processedLength += bytesRead;
			int percent = -1;
			if (totalLength > 0L)
			{
				percent = (int)(processedLength * 100L / totalLength);
				if (percent > 100)
				{
					percent = 100;
				}
			}
			NotifyProgress(processedLength, percent);
		}

		/// <summary>
		/// Forwards to the listener's OnError; without a SignerEvents listener nothing happens.
		/// </summary>
		public override void OnProgressMessage(int code, string message)
		{
			if (events != null)
			{
				events.OnError(code, message);
			}
		}

		public void NotifyProgress(long bytesProcessed, int percent)
		{
			if (events != null)
			{
				events.OnProgress(bytesProcessed, percent);
			}
		}
	}
}
