/*
 * Holds an OpenPGP string-to-key specifier: type (0 simple, 1 salted, 3 iterated and salted), hash
 * algorithm id, salt and coded count. ParseHeader reads and WriteHeader writes the same byte
 * layout, and GenerateKey derives key bytes from a passphrase with these values. The constructor
 * starts with 8 random salt bytes.
 */
namespace DataAccess
{
	internal sealed class S2kSpecifier : BaseCommand
	{

		private int specifierType = 3;

		private int hashAlgorithm = 2;

		private int countByte = 0x60;

		private ByteBuffer2 salt = new ByteBuffer2();

		private ByteBuffer2 text = new ByteBuffer2();

		public S2kSpecifier()
		{
			this.salt.l();
			OpenPgpUtil.AppendRandomBytes(this.salt, 8);
		}

		/// <summary>
		/// Returns the bytes consumed: 2 for type 0, 10 for type 1, 11 for type 3.
		/// </summary>
		public int ParseHeader(byte[] data, int offset)
		{
			if (data == null || data.Length <= offset)
			{
				throw new EdiException(105, OpenPgpUtil.GetErrorMessage(105));
			}
			int length = 1;

			this.specifierType = data[offset++] & 0xff;
			if (this.specifierType >= 0)
			{
				length++;
				this.hashAlgorithm = data[offset++] & 0xff;
			}

			if (this.specifierType >= 1)
			{
				length += 8;
				this.salt.a(StringUtil2.a(data, offset, 8), 8);
				offset += 8;
			}

			if (this.specifierType == 3)
			{
				length++;
				this.countByte = data[offset] & 0xff;
			}

			return length;

		}

		public void WriteHeader(ByteBuffer2 target)
		{
			target.g((byte)(this.specifierType & 0xff));
			if (this.specifierType >= 0)
			{
				target.g((byte)(this.hashAlgorithm & 0xff));
			}

			if (this.specifierType >= 1)
			{
				target.n(this.salt.M(), this.salt.k());
			}

			// A count of 256 or more set through SetParameters is written as its low byte only.
			if (this.specifierType == 3)
			{
				target.g((byte)(this.countByte & 0xff));
			}
		}

		public void SetParameters(int type, int hash, int count, byte[] saltBytes, int saltLength)
		{
			this.specifierType = type;
			this.hashAlgorithm = hash;
			this.countByte = count;
			this.salt.a(saltBytes, saltLength);
		}

		public void GenerateKey(DigestState target, string passphrase, int keyBits)
		{
			ByteBuffer2 input = new ByteBuffer2();
			if (this.specifierType >= 1)
			{
				input.ub(this.salt);
			}

			OpenPgpUtil.AppendDecodedString(input, passphrase);
			DigestState result = new DigestState();

			// Round k hashes k zero bytes before the input, so each round gives a different
			// digest; rounds repeat until the collected bytes cover keyBits, and target gets them
			// with length (keyBits + 7) / 8, e.g. 32 bytes from two 20-byte digests.
			for (int k = 0; result.R() * 8 < keyBits; k++)
			{
				var preload = new byte[k];
				var hash = OpenPgpUtil.CreateHash(this.hashAlgorithm);
				OpenPgpUtil.FeedData(hash, preload, k);
				OpenPgpUtil.FeedData(hash, input.M(), input.k());
				if (this.specifierType == 3)
				{
					// Hashes exactly the iteration count in bytes: count 65536 with 20 input bytes
					// feeds the input 3276 times, then 16 bytes; a count below the input length
					// still hashes the input once.
					int remaining = this.GetIterationCount();
					remaining -= input.k();
					while (remaining > 0)
					{
						OpenPgpUtil.FeedRange(hash, input.M(), 0, input.k() > remaining ? remaining : input.k());
						remaining -= input.k();
					}
				}
				OpenPgpUtil.FinishHash(hash, ByteConstants.f, 0);
				OpenPgpUtil.CopyResultToArray(hash, result);
			}

			target.p(result.i(), (keyBits + 7) / 8);
		}

		/// <summary>
		/// Decodes the count byte as (16 + low 4 bits) shifted left by (high 4 bits + 6); the
		/// default 0x60 gives 16 &lt;&lt; 12 = 65536.
		/// </summary>
		private int GetIterationCount()
		{
			if (this.countByte >= 256)
				return this.countByte;
			else
				return (16 + (this.countByte & 15)) << ((this.countByte >> 4) + 6);
		}

		public override string ToString()
		{
			text.l();
			text.M("Type: ");
			if (this.specifierType == 0)
			{
				text.x("Simple S2K");
			}
			else if (this.specifierType == 1)
			{
				text.x("Salted S2K");
			}
			else if (this.specifierType == 3)
			{
				text.x("Iterated and Salted S2K");
			}
			else
			{
				return "Unknown S2K!!!";
			}

			if (this.specifierType >= 0)
			{
				text.x(", Hash: ");
				text.x(OpenPgpUtil.GetHashAlgorithmName(this.hashAlgorithm));
			}

			if (this.specifierType >= 1)
			{
				text.x(", Salt: ");
				OpenPgpUtil.AppendChecksumBytes(this.salt.M(), this.salt.k(), this.text);
			}

			if (this.specifierType == 3)
			{
				text.x(", Count: ");
				text.R(this.countByte);
				text.x(", real is: ");
				text.R(this.GetIterationCount());
			}

			return this.text.f();
		}

		public void CopyFrom(S2kSpecifier other)
		{
			this.specifierType = other.specifierType;
			this.hashAlgorithm = other.hashAlgorithm;
			this.countByte = other.countByte;
			this.salt.ub(other.salt);
			this.text.ub(other.text);
		}
	}

}
