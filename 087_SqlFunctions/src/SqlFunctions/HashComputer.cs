/*
 * Computes a hash or HMAC over data from a supplied IDataStream, a named file or an in-memory
 * buffer, and sends progress and errors to an optional HashEvents listener. SetAlgorithm and some
 * configuration changes call CreateHasher, which builds either a plain HashAlgorithm or a
 * KeyedHashAlgorithm and sets the state field that ProcessBlock uses to choose between them.
 * ProcessStream opens the input, feeds it to ProcessBlock chunk by chunk, ends with an empty final
 * block and closes the input. GetHash then returns the result, converted according to the
 * SetReverseBytes flag.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
	internal sealed class HashComputer : ChannelBase
	{
		private int algorithm;

		protected internal System.Security.Cryptography.HashAlgorithm Hasher;

		private System.Security.Cryptography.KeyedHashAlgorithm keyedHasher;

		protected internal HashEvents ProgressListener;

		protected internal IDataStream DataSource;

		/// <summary>
		/// Lifecycle state shared by CreateHasher, ProcessBlock and GetHashSize: 0 means the plain
		/// hasher is ready and 4 that its hash is finished. 1 means the keyed hasher is awaiting
		/// its key, 2 that it is keyed and in use, and 3 that its hash is finished.
		/// </summary>
		private int state;

		private long totalLength;

		private long processedLength;

		/// <summary>
		/// Set by SetReverseBytes and reset to true by InitializeState; GetHash uses it to decide
		/// whether the stored hash is returned encoded or decoded.
		/// </summary>
		private bool encodeOutput;

		private bool usePlatformHash;

		private bool closeInput;

		private bool closeInputAfterProcessing;

		private int sha3Version;

		protected internal ByteBuffer FileNameBuffer = new ByteBuffer();

		protected internal ChunkBuffer DataBuffer = new ChunkBuffer();

		private ByteBuffer hashValue = new ByteBuffer();

		private ByteBuffer key = new ByteBuffer();

		public HashComputer(object listener, object context) : base(context)
		{
			if (listener is HashEvents)
			{
				ProgressListener = (HashEvents)listener;
			}
			InitializeState();
			closeInputAfterProcessing = true;
			sha3Version = 1;
		}

		public void AddData(byte[] data)
		{
			DataBuffer.SetBytes(data);
		}

		public void SetFileName(string fileName)
		{
			FileNameBuffer.SetString(fileName);
		}

		/// <summary>
		/// The stored hash counts as raw when its byte length equals GetHashSize()/8, for example
		/// 32 bytes for a 256-bit hash. With encodeOutput set and a raw value, the value is
		/// replaced by its StoreEncodedBlock form. With encodeOutput clear and a non-raw value, it
		/// is read as a hex string and decoded. Otherwise it is returned unchanged. Because the
		/// converted value is written back into hashValue, later calls see the converted length.
		/// </summary>
		public byte[] GetHash()
		{
			bool sizeMismatch = !(hashValue.Length() == GetHashSize() / 8);
			if (this.encodeOutput | sizeMismatch)
			{
				ByteBuffer copy = new ByteBuffer();
				copy.CopyFrom(hashValue.GetBytes(), hashValue.Length());
				if (this.encodeOutput && !sizeMismatch)
				{
					hashValue.Clear();
					CryptoHelpers.StoreEncodedBlock(copy.GetBytes(), copy.Length(), hashValue);
				}
				else if (!this.encodeOutput & sizeMismatch)
				{
					hashValue.Clear();
					CryptoHelpers.StoreHexDecoded(copy.GetString(), hashValue);
				}
			}
			return hashValue.GetBytes();
		}

		public void SetAlgorithm(int value)
		{
			this.algorithm = value;
			CreateHasher();
		}

		public void SetKey(byte[] value)
		{
			key.SetBytes(value);
		}

		public void SetReverseBytes(bool value)
		{
			this.encodeOutput = value;
		}

		public int GetHashSize()
		{
			if (state == 0 || state == 4)
			{
				return AlgorithmFactory.GetHashSize(this.Hasher);
			}
			return AlgorithmFactory.GetHashSize(keyedHasher);
		}

		public void SetUsePlatformHash(bool value)
		{
			if (value != usePlatformHash)
			{
				usePlatformHash = value;
				CreateHasher();
			}
		}

		/// <summary>
		/// Clears any earlier hash, then reads in 262144-byte chunks and passes a sliced copy of
		/// each non-empty read to ProcessBlock, until a read returns zero or less. The empty final
		/// block then produces the hash. I/O errors become CngException 104. CloseInput runs in
		/// every case and drops DataSource, so a stream given to SetStream serves a single call.
		/// </summary>
		public void ProcessStream()
		{
			byte[] buffer = new byte[262144];
			int read = 0;
			hashValue.Clear();
			OpenInput();
			try
			{
				do
				{
					read = this.DataSource.Read(buffer);
					if (read > 0)
					{
						ProcessBlock(ByteUtility.Slice(buffer, 0, read), false);
					}
					ReportProgress(read);
				}
				while (read > 0);
				ProcessBlock(ChannelBase.EmptyBytes, true);
				return;
			}
			catch (System.IO.IOException ex)
			{
				throw new CngException(104, "An I/O exception has occurred: " + CngException.GetMessage(ex));
			}
			finally
			{
				this.CloseInput();
			}
		}

		/// <summary>
		/// A finished hasher is restarted on the next call: state 4 reinitialises the plain hasher
		/// to state 0, and state 3 reinitialises the keyed one to state 1. A final block writes the
		/// hash into hashValue and moves to 3 (keyed) or 4 (plain); a non-final block is only
		/// absorbed. For a keyed run the states go 1 to 2 on the first block, stay 2, then reach 3
		/// after the final block. The returned bytes are empty except after a final block.
		/// </summary>
		public byte[] ProcessBlock(byte[] data, bool final)
		{
			int length = data.Length;
			hashValue.Clear();
			try
			{
				if (state == 4)
				{
					this.Hasher.Initialize();
					state = 0;
				}
				else if (state == 3)
				{
					keyedHasher.Initialize();
					state = 1;
				}
			}
			catch (AlgorithmException ex)
			{
				throw new CngException(ex);
			}
			// State 1 loads the key once per message and moves on to 2. For algorithm ids 17 to 20
			// in state 0, sha3Version is pushed to the hasher before every block, so a SHA3Version
			// change applies on the next call.
			if (state == 1)
			{
				try
				{
					AlgorithmFactory.SetKey(keyedHasher, key.GetBytes());
				}
				catch (AlgorithmException ex)
				{
					throw new CngException(ex);
				}
				state = 2;
			}
			else if (state == 0 && this.algorithm <= 20 && this.algorithm >= 17)
			{
				((Sha3Hash)(object)this.Hasher).SetVersion(sha3Version);
			}
			if (final)
			{
				try
				{
					if (state == 2)
					{
						keyedHasher.TransformFinalBlock(data, 0, length);
						hashValue.SetBytes(AlgorithmFactory.GetHashValue(keyedHasher));
						state = 3;
					}
					else
					{
						this.Hasher.TransformFinalBlock(data, 0, length);
						hashValue.SetBytes(AlgorithmFactory.GetHashValue(this.Hasher));
						state = 4;
					}
				}
				catch (System.Exception ex)
				{
					throw new CngException(0, CngException.GetMessage(ex));
				}
			}
			else
			{
				try
				{
					if (state == 2)
					{
						keyedHasher.TransformBlock(data, 0, length, null, 0);
					}
					else
					{
						this.Hasher.TransformBlock(data, 0, length, null, 0);
					}
				}
				catch (System.Exception ex)
				{
					throw new CngException(0, CngException.GetMessage(ex));
				}
			}
			return hashValue.GetBytes();
		}

		public void Reset()
		{
			InitializeState();
		}

		public void SetStream(IDataStream stream)
		{
			this.DataSource = stream;
		}

		protected internal override string GetProperty(ConfigItem item)
		{
			if (item.Is("HashSize") && item.IsGet())
			{
				return string.Concat((object)GetHashSize());
			}
			if (item.Is("SHA3Version"))
			{
				if (item.IsGet())
				{
					return string.Concat((object)sha3Version);
				}
				sha3Version = item.GetInt();
			}
			else if (item.Is("CloseInputStreamAfterProcessing"))
			{
				if (item.IsGet())
				{
					return string.Concat((object)closeInputAfterProcessing) ?? "";
				}
				closeInputAfterProcessing = item.GetBool();
			}
			else if (item.Is("UseFIPSCompliantAPI"))
			{
				if (item.IsGet())
				{
					return base.GetProperty(item);
				}
				// The base class stores the new FIPS setting first. The hasher is then rebuilt
				// because CreateHasher reads UseFips to pick the provider. Rebuilding resets
				// state, so any hash in progress is discarded; an unchanged value does nothing.
				if (ChannelBase.UseFips != item.GetBool())
				{
					base.GetProperty(item);
					CreateHasher();
				}
			}
			else if (item.Is("UsePlatformHash"))
			{
				if (item.IsGet())
				{
					if (!usePlatformHash)
					{
						return "False";
					}
					return "True";
				}
				SetUsePlatformHash(item.GetBool());
			}
			else
			{
				return base.GetProperty(item);
			}
			return "";
		}

		/// <summary>
		/// Restores defaults, used by the constructor and Reset: algorithm 2, which CreateHasher
		/// maps to sha256; empty key, data, file name and hash; a closed input; zero counters;
		/// state 0; and encodeOutput true.
		/// </summary>
		protected internal void InitializeState()
		{
			this.algorithm = 2;
			CreateHasher();
			key.Clear();
			DataBuffer.Clear();
			FileNameBuffer.Clear();
			hashValue.Clear();
			this.CloseInput();
			this.totalLength = 0L;
			processedLength = 0L;
			state = 0;
			this.encodeOutput = true;
		}

		/// <summary>
		/// Provider 1 is the default. Provider 2 is used when UseFips is on and takes precedence
		/// over usePlatformHash, which gives 3; the HMAC cases ignore the provider. Both hasher
		/// fields are nulled first, so after success just one is set and GetHashSize can follow
		/// state. Unlisted ids throw 101.
		/// </summary>
		protected internal void CreateHasher()
		{
			this.Hasher = null;
			keyedHasher = null;
			int provider = 1;
			if (ChannelBase.UseFips)
			{
				provider = 2;
			}
			else if (usePlatformHash)
			{
				provider = 3;
			}
			try
			{
				switch (this.algorithm)
				{
				case 0:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha1", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 1:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha224", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 2:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha256", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 3:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha384", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 4:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha512", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 21:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("SHA512/224", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 22:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("SHA512/256", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 5:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("md2", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 6:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("md4", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 7:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("md5", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 8:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("ripemd160", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 9:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("md5sha1", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 10:
					keyedHasher = AlgorithmFactory.CreateKeyedHashAlgorithm("hmacmd5");
					keyedHasher.Initialize();
					state = 1;
					break;
				case 16:
					keyedHasher = AlgorithmFactory.CreateKeyedHashAlgorithm("hmacripemd160");
					keyedHasher.Initialize();
					state = 1;
					break;
				case 11:
					keyedHasher = AlgorithmFactory.CreateKeyedHashAlgorithm("hmacsha1");
					keyedHasher.Initialize();
					state = 1;
					break;
				case 13:
					keyedHasher = AlgorithmFactory.CreateKeyedHashAlgorithm("hmacsha256");
					keyedHasher.Initialize();
					state = 1;
					break;
				case 14:
					keyedHasher = AlgorithmFactory.CreateKeyedHashAlgorithm("hmacsha384");
					keyedHasher.Initialize();
					state = 1;
					break;
				case 15:
					keyedHasher = AlgorithmFactory.CreateKeyedHashAlgorithm("hmacsha512");
					keyedHasher.Initialize();
					state = 1;
					break;
				case 12:
					keyedHasher = AlgorithmFactory.CreateKeyedHashAlgorithm("hmacsha224");
					keyedHasher.Initialize();
					state = 1;
					break;
				case 17:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha3_224", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 18:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha3_256", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 19:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha3_384", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				case 20:
					this.Hasher = AlgorithmFactory.CreateHashAlgorithm("sha3_512", provider);
					this.Hasher.Initialize();
					state = 0;
					break;
				default:
					state = 0;
					throw new CngException(101, "Unsupported algorithm");
				}
			}
			catch (AlgorithmException)
			{
				// Because both fields start null, a non-null field means an object was created but
				// its Initialize failed; otherwise creation itself failed.
				if (this.Hasher != null || keyedHasher != null)
				{
					throw new CngException(101, "Initialization error");
				}
				throw new CngException(101, "Unsupported algorithm");
			}
		}

		/// <summary>
		/// The source is chosen in this order: an existing DataSource, else the file named in
		/// FileNameBuffer, else a memory stream over DataBuffer. Sources opened here are always
		/// closed afterwards; a supplied one is closed only if closeInputAfterProcessing is set,
		/// which is true by default. A missing file becomes CngException 305. Any exception while
		/// finding the total length leaves it at -1.
		/// </summary>
		private void OpenInput()
		{
			this.totalLength = processedLength = 0L;
			closeInput = false;
			bool fromFile = false;
			if (this.DataSource == null)
			{
				closeInput = true;
				if (FileNameBuffer.Length() > 0)
				{
					fromFile = true;
					try
					{
						this.DataSource = new FileReadStream(FileNameBuffer.GetString());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new CngException(305, "An I/O exception has occurred: " + CngException.GetMessage(ex));
					}
				}
				else
				{
					this.DataSource = new MemoryReadStream(DataBuffer.ToArray());
				}
			}
			else
			{
				closeInput = closeInputAfterProcessing;
			}
			try
			{
				if (fromFile)
				{
					this.totalLength = CryptoHelpers.ParseInt64(FileNameBuffer.GetString());
				}
				else
				{
					this.totalLength = this.DataSource.GetLength();
				}
			}
			catch (System.Exception)
			{
				this.totalLength = -1L;
			}
		}

		/// <summary>
		/// DataSource is nulled in the finally block even when it was not closed or Close threw, so
		/// the next OpenInput chooses the source again.
		/// </summary>
		private void CloseInput()
		{
			try
			{
				if (closeInput && this.DataSource != null)
				{
					this.DataSource.Close();
				}
			}
			catch (System.IO.IOException)
			{
				throw new CngException(304, "Error writing data.");
			}
			finally
			{
				this.DataSource = null;
			}
		}

		/// <summary>
		/// Reads of zero or less are ignored. The percentage is processedLength*100/totalLength in
		/// long arithmetic, capped at 100; for example, 262144 of 1000000 bytes gives 26. When the
		/// total is zero or -1 it stays -1.
		/// </summary>
		public void ReportProgress(long bytesRead)
		{
			if (bytesRead <= 0L)
			{
				return;
			}
			processedLength += bytesRead;
			int percent = -1;
			if (this.totalLength > 0L)
			{
				percent = (int)(processedLength * 100L / this.totalLength);
				if (percent > 100)
				{
					percent = 100;
				}
			}
			NotifyProgress(processedLength, percent);
		}

		/// <summary>
		/// Forwards to the listener's OnError; without a HashEvents listener the notification is
		/// dropped.
		/// </summary>
		public override void OnNotify(int code, string message)
		{
			if (ProgressListener != null)
			{
				ProgressListener.OnError(code, message);
			}
		}

		public void NotifyProgress(long bytesProcessed, int percent)
		{
			if (ProgressListener != null)
			{
				ProgressListener.OnProgress(bytesProcessed, percent);
			}
		}
	}
}
