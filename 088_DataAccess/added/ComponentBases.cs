namespace DataAccess
{
	/// <summary>
	/// Base of the small EDI components whose subclasses only fix a start value (the EDI standard, a counter start,
	/// a loop level). jy() and SetEdiStandard() set that value; GetEdiStandard() reads it.
	/// </summary>
	internal abstract class CounterBase
	{
		private readonly object owner;
		private readonly object context;
		private int ediStandard;

		protected CounterBase(object owner, object context)
		{
			this.owner = owner;
			this.context = context;
		}

		public void SetEdiStandard(int value) { ediStandard = value; }
		public void jy(int value) { SetEdiStandard(value); }
		public int GetEdiStandard() { return ediStandard; }
	}

	/// <summary>
	/// Base of the symmetric-cipher engines: the algorithm number that the subclass passes, as 089's twin CipherProcessor
	/// numbers them (0 AES ZeroModeStream, 3 DES ThreeModeStream, 6 RC4 RsaKeyGenerator with its 2,048-bit key, 7 TEA
	/// DigestTransform, 8 TripleDES CipherTransform with its 192-bit key), the key size in bits (x()) and the mode (ID).
	/// </summary>
	internal abstract class AsymmetricKeyBase
	{
		private readonly object owner;
		private readonly object settings;
		private readonly int algorithm;
		private int keySize;
		private int mode;

		protected AsymmetricKeyBase(object owner, object settings, int algorithm)
		{
			this.owner = owner;
			this.settings = settings;
			this.algorithm = algorithm;
		}

		public int GetAlgorithm() { return algorithm; }
		public void x(int bits) { keySize = bits; }
		public int x() { return keySize; }
		public void ID(int value) { mode = value; }
	}

	/// <summary>Base of the running checksums (Adler-32, ...).</summary>
	internal abstract class ChecksumBase
	{
	}

	/// <summary>A cursor that reads bytes from a packet: mark/restore, skip, remaining count and raw reads.</summary>
	internal abstract class PacketReader
	{
		/// <summary>Remembers the current position.</summary>
		public abstract void Reset();
		/// <summary>Goes back to the remembered position.</summary>
		public abstract void Align();
		public abstract void Skip(int newPosition);
		/// <summary>The number of bytes left.</summary>
		public abstract int GetPosition();
		/// <summary>Whether bytes are left.</summary>
		public abstract bool ReadBoolean();
		public abstract void SetPosition(int offset);
		public abstract int ReadByte2();
		public abstract int ReadRaw(byte[] destination, int offset, int count);
	}

	/// <summary>A writer of packet bytes: raw writes, the count written, the bytes and flush.</summary>
	internal abstract class PacketWriter
	{
		public abstract void WriteRaw(byte[] data, int offset, int count);
		public abstract int GetWrittenCount();
		public abstract byte[] ToArray();
		public abstract void Flush();

		/// <summary>A write that failed: rethrown as an EdiException of the writer.</summary>
		protected void ThrowWriteError(System.Exception e)
		{
			throw new EdiException(e);
		}
	}
}
