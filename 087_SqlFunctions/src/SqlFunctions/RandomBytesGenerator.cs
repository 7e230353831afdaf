/*
 * Produces random bytes with one of five generators chosen by algorithm id and returns them in a
 * configurable output encoding. FillRandomBytes builds the generator lazily through
 * InitializeGenerator. The initialized flag makes it rebuild after any change of algorithm or key.
 * GenerateOutput only encodes the bytes produced last, so FillRandomBytes must run before it.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
	internal sealed class RandomBytesGenerator : ChannelBase
	{
		private int algorithm;

		private int maxValue;

		private int minValue;

		private int randBytesLength;

		private int reserved;

		/// <summary>
		/// 0 means the generator is rebuilt on the next FillRandomBytes; Invalidate sets it back to
		/// 0.
		/// </summary>
		private int initialized;

		private SeededGenerator seededGenerator;

		private Rc4Generator rc4Generator;

		private System.Security.Cryptography.RandomNumberGenerator rng;

		internal System.Random RandomSource;

		private SecureRandomSource secureSource;

		private RandomEvents owner;

		private int outputEncoding;

		private ByteBuffer key = new ByteBuffer();

		private ChunkBuffer output = new ChunkBuffer();

		private ChunkBuffer encoded = new ChunkBuffer();

		public RandomBytesGenerator(object listener, object context) : base(context)
		{
			if (listener is RandomEvents)
			{
				owner = (RandomEvents)listener;
			}
			ResetParameters();
			outputEncoding = 0;
		}

		public void SetAlgorithm(int value)
		{
			if (algorithm != value)
			{
				Invalidate();
				algorithm = value;
			}
		}

		public void SetMaxValue(int value)
		{
			this.maxValue = value;
		}

		public void SetMinValue(int value)
		{
			minValue = value;
		}

		public void SetRandBytesLength(int value)
		{
			randBytesLength = value;
		}

		public void SetKey(byte[] value)
		{
			Invalidate();
			key.SetBytes(value);
		}

		public byte[] GenerateOutput()
		{
			encoded.Clear();
			CryptoHelpers.ConvertEncoding(this.output, outputEncoding, encoded);
			return encoded.ToArray();
		}

		/// <summary>
		/// Ids: 0 is the seeded generator, 1 the platform RandomNumberGenerator, 2 System.Random, 3
		/// SecureRandomSource and 4 the RC4 generator; other ids throw 101. The output buffer is
		/// first resized to randBytesLength (default 16); an array taken from it is filled and
		/// stored back, so a length of 0 gives empty output.
		/// </summary>
		public void FillRandomBytes()
		{
			if (randBytesLength < 0)
			{
				throw new CngException(105, "RandBytesLength must not be negative.");
			}
			if (initialized == 0)
			{
				InitializeGenerator();
				initialized = 1;
			}
			if (this.output.Length() != randBytesLength)
			{
				this.output.Resize(randBytesLength);
			}
			byte[] bytes = this.output.ToArray();
			switch (algorithm)
			{
			case 1:
				AlgorithmFactory.GetRandomBytes(rng, bytes, 0, bytes.Length);
				this.output.SetBytes(bytes, bytes.Length);
				return;
			case 0:
				this.seededGenerator.NextBytes(ref bytes);
				this.output.SetBytes(bytes);
				return;
			case 2:
				RandomSource.NextBytes(bytes);
				this.output.SetBytes(bytes);
				return;
			case 3:
				secureSource.GetBytes(bytes);
				this.output.SetBytes(bytes);
				return;
			case 4:
				rc4Generator.GetBytes(bytes);
				this.output.SetBytes(bytes);
				return;
			default:
				throw new CngException(101, "Unsupported algorithm.");
			}
		}

		protected internal override string GetProperty(ConfigItem item)
		{
			if (item.Is("RC4SArray"))
			{
				if (item.IsGet())
				{
					ByteBuffer state = new ByteBuffer();
					GetRc4State(state);
					return state.GetString() ?? "";
				}
			}
			else if (item.Is("OutputEncoding"))
			{
				if (item.IsGet())
				{
					return string.Concat((object)outputEncoding);
				}
				outputEncoding = item.GetInt();
			}
			else
			{
				return base.GetProperty(item);
			}
			return "";
		}

		/// <summary>
		/// Restores defaults and invalidates the generator: min 0, max 100, an empty key that
		/// EnsureKey fills randomly before first use, 16 output bytes and a cleared output.
		/// outputEncoding is left unchanged.
		/// </summary>
		protected internal void ResetParameters()
		{
			Invalidate();
			this.maxValue = 100;
			minValue = 0;
			key.Clear();
			randBytesLength = 16;
			reserved = 0;
			this.output.Clear();
		}

		private void EnsureKey()
		{
			if (key.Length() <= 0)
			{
				CryptoHelpers.FillRandomBuffer(key, 256);
			}
		}

		/// <summary>
		/// Throws 105 for minValue &gt;= maxValue before any generator is built; in this class min
		/// and max only feed this check. Ids 0, 2 and 4 derive their state from key. For id 2 the
		/// seed is key.ToInt32(), or a checksum of the key bytes when that value is 0.
		/// </summary>
		private void InitializeGenerator()
		{
			if (minValue >= this.maxValue)
			{
				throw new CngException(105, "Min must be less than max.");
			}
			EnsureKey();
			if (algorithm == 0)
			{
				if (this.seededGenerator == null)
				{
					this.seededGenerator = new SeededGenerator();
				}
				this.seededGenerator.Seed(key.GetBytes());
				return;
			}
			if (algorithm == 2)
			{
				RandomSource = new System.Random((key.ToInt32() != 0) ? key.ToInt32() : ByteUtility.Checksum(key.GetBytes(), 0, key.Length()));
				return;
			}
			if (algorithm == 3)
			{
				secureSource = new SecureRandomSource();
				return;
			}
			if (algorithm == 4)
			{
				rc4Generator = new Rc4Generator();
				rc4Generator.Initialize(key.GetBytes());
				return;
			}
			if (algorithm == 1)
			{
				rng = AlgorithmFactory.CreateRandomNumberGenerator();
			}
		}

		private void Invalidate()
		{
			initialized = 0;
		}

		/// <summary>
		/// Writes nothing unless the algorithm is 4. Before initialisation it builds a throwaway
		/// RC4 generator from the current key to show its starting state; after initialisation it
		/// reads the live generator. Each of the 256 entries is masked to its low byte, and the 256
		/// bytes are stored with StoreEncodedBlock.
		/// </summary>
		private void GetRc4State(ByteBuffer result)
		{
			if (algorithm == 4)
			{
				int[] state = null;
				Rc4Generator generator = new Rc4Generator();
				if (initialized == 0)
				{
					generator.Initialize(key.GetBytes());
					state = generator.GetState();
				}
				else
				{
					state = rc4Generator.GetState();
				}
				if (state != null)
				{
					byte[] bytes = new byte[256];
					for (int i = 0; i < 256; i++)
					{
						bytes[i] = (byte)(state[i] & 255);
					}
					CryptoHelpers.StoreEncodedBlock(bytes, 256, result);
				}
			}
		}
	}
}
