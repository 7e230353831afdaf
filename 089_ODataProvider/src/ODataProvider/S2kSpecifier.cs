/*
 * Reads, writes and describes a string-to-key specifier, and derives key bytes from a passphrase.
 * Parse and Write share one byte layout: a type byte and a hash byte, then either a GNU marker
 * with a 1 byte for type 101, or eight salt bytes for types 1 and up, plus one count byte for type
 * 3. DeriveKey uses whatever type, hash, salt and count the constructor, Set, Parse or CopyFrom
 * last stored.
 */
using System;

namespace ODataProvider
{
	internal sealed class S2kSpecifier : AmqpObject
	{
		private int s2kType;

		private int hashAlgorithm;

		private int encodedCount;

		private ByteBuffer2 salt = new ByteBuffer2();

		private ByteBuffer2 description = new ByteBuffer2();

		public S2kSpecifier()
		{
			s2kType = 3;
			hashAlgorithm = 2;
			// GetIterationCount expands 96 to (16 + 0) << (6 + 6) = 65536 bytes hashed.
			encodedCount = 96;
			salt.d();
			PgpNames.g(salt, 8);
		}

		/// <summary>
		/// Returns the number of bytes consumed, so type 3 takes 1 + 1 + 8 + 1 = 11 bytes; it
		/// throws ProtocolException if data ends before a needed field.
		/// </summary>
		public int Parse(byte[] data, int offset)
		{
			if (data == null || data.Length <= offset)
			{
				throw new ProtocolException(105, PgpNames.Vg(105));
			}
			int num = 1;
			s2kType = data[offset++] & 255;
			if (s2kType >= 0)
			{
				if (offset >= data.Length)
				{
					throw new ProtocolException(105, PgpNames.Vg(105));
				}
				num++;
				hashAlgorithm = data[offset++] & 255;
			}
			if (s2kType == 101)
			{
				// Type 101 has no salt or count, and only this marker followed by 1 is accepted;
				// anything else throws code 112.
				if (offset + 3 < data.Length && data[offset] == 71 && data[offset + 1] == 78 && data[offset + 2] == 85 && data[offset + 3] == 1)
				{
					num += 4;
					return num;
				}
				throw new ProtocolException(112, "Unknown S2K Extension.");
			}
			if (s2kType >= 1)
			{
				if (data.Length - offset < 8)
				{
					throw new ProtocolException(105, PgpNames.Vg(105));
				}
				num += 8;
				salt.d();
				salt.y(StringHelper.FD(data, offset, 8), 8);
				offset += 8;
			}
			if (s2kType == 3)
			{
				if (offset >= data.Length)
				{
					throw new ProtocolException(105, PgpNames.Vg(105));
				}
				num++;
				encodedCount = (data[offset] & 255);
			}
			return num;
		}

		public void Write(ByteBuffer2 output)
		{
			output.TN((byte)(s2kType & 255));
			if (s2kType >= 0)
			{
				output.TN((byte)(hashAlgorithm & 255));
			}
			if (s2kType == 101)
			{
				output.N("GNU");
				output.TN(1);
			}
			else
			{
				if (s2kType >= 1)
				{
					output.N(salt.C(), salt.f());
				}
				if (s2kType == 3)
				{
					output.TN((byte)(encodedCount & 255));
				}
			}
		}

		public void Set(int type, int hash, int count, byte[] saltBytes, int saltLength)
		{
			s2kType = type;
			hashAlgorithm = hash;
			encodedCount = count;
			salt.d();
			salt.y(saltBytes, saltLength);
		}

		public bool IsGnuDummy()
		{
			return s2kType == 101;
		}

		public void DeriveKey(ByteBuffer key, string passphrase, int keyBits)
		{
			ByteBuffer2 input = new ByteBuffer2();
			if (s2kType >= 1)
			{
				input.NT(salt);
			}
			PgpNames.C(input, passphrase);
			ByteBuffer keyBytes = new ByteBuffer();
			int num = 0;
			// Each pass first hashes num zero bytes, so successive passes give different digests,
			// which are appended until there are enough key bits.
			while (keyBytes.S() * 8 < keyBits)
			{
				byte[] array = new byte[num];
				HashTransform hash = PgpNames.A(hashAlgorithm);
				PgpNames.S(hash, array, num);
				PgpNames.S(hash, input.C(), input.f());
				if (s2kType == 3)
				{
					int remaining = GetIterationCount();
					// The salt and passphrase were already hashed once, so only the rest of the
					// iteration count is fed in, and the last chunk is cut short.
					remaining -= input.f();
					while (remaining > 0)
					{
						PgpNames.W(hash, input.C(), 0, ((input.f() > remaining) ? remaining : input.f()));
						remaining -= input.f();
					}
				}
				PgpNames.H(hash, EmptyBytes.I, 0);
				PgpNames.S(hash, keyBytes);
				num++;
			}
			// Truncates to whole bytes: 128 bits gives 16 bytes and 129 gives 17.
			key.t(keyBytes.N(), (keyBits + 7) / 8);
		}

		private int GetIterationCount()
		{
			// Parse stores only values 0–255, so a count of 256 or more comes from Set and is used
			// as a literal byte count.
			if (encodedCount >= 256)
			{
				return encodedCount;
			}
			return 16 + (encodedCount & 15) << (encodedCount >> 4) + 6;
		}

		public override string ToString()
		{
			description.d();
			description.H("Type: ");
			if (s2kType == 0)
			{
				description.N("Simple S2K");
			}
			else if (s2kType == 1)
			{
				description.N("Salted S2K");
			}
			else if (s2kType == 3)
			{
				description.N("Iterated and Salted S2K");
			}
			else
			{
				if (s2kType == 101)
				{
					description.N("GNU dummy S2K");
					return description.N();
				}
				// Unknown types return a fixed string without the Type prefix, and the GNU dummy
				// case returns before any hash details.
				return "Unknown S2K";
			}
			if (s2kType >= 0)
			{
				description.N(", Hash: ");
				description.N(PgpNames.US(hashAlgorithm));
			}
			if (s2kType >= 1)
			{
				description.N(", Salt: ");
				PgpNames.X(salt.C(), salt.f(), description);
			}
			if (s2kType == 3)
			{
				description.N(", Count: ");
				description.d(encodedCount);
				description.N(", real is: ");
				description.d(GetIterationCount());
			}
			return description.N();
		}

		public void CopyFrom(S2kSpecifier other)
		{
			s2kType = other.s2kType;
			hashAlgorithm = other.hashAlgorithm;
			encodedCount = other.encodedCount;
			salt.NT(other.salt);
			description.NT(other.description);
		}
	}
}
