using System;

namespace SqlFunctions
{
	/// <summary>
	/// This class manages a set of strings.  
	/// </summary>
	/// <remarks>
	/// <para>
	/// New String objects are returned only if an equal string cannot be found in the
	/// table maintained by the pool.
	/// </para>
	/// <para>
	/// Alternative hashing strategies are available via the constructor.
	/// </para>
	/// </remarks>
	internal class StringPool2
	{
		private const int HashStandard = 0;
		private const int HashVertical = 1;
		private const int HashVerticalShort = 2;
		private const int SearchForward = 0;

		private PoolEntry[] buckets;
		private int count;
		private int mask;
		private int seed;
		private int hashKind;
		private int searchDirection;

		public StringPool2() : this(0, 0) 
		{
		}

		/// <summary>
		/// Creates a new instance of the string pool.
		/// </summary>
		/// <param name="hashKind">0 for standard hashing, 1 for vertical hashing, 2 for short vertical hashing.</param>
		/// <param name="searchDirection">0 compares characters forward, any other value compares them backward.</param>
		public StringPool2(int hashKind, int searchDirection) 
		{
			this.hashKind = hashKind;
			this.searchDirection = searchDirection;
			// The table starts with 32 buckets. mask + 1 is always a power of two, so hash & mask
			// picks a bucket.
			mask = (1 << 5) - 1;
            buckets = new PoolEntry[mask + 1];
            // The seed comes from the clock, so hash values differ between pool instances and
            // between runs.
            seed = (int)SystemHelpers.NowUnixMillis();
		}

		/// <returns>
		/// the pooled String equal to the specified sequence.
		/// If there's no match in our pooled set, copies the given sequence
		/// and adds the pooled String to our set.
		/// </returns>
		public String Intern(TextBuilder sequence) 
		{
			return InternRange(sequence, 0, sequence.P());
		}

		/// <seealso cref="Intern(TextBuilder)">
		/// </seealso>
		public String InternTail(TextBuilder sequence, int start) 
		{
			return InternRange(sequence, start, sequence.P() - start);
		}

		/// <summary>
		/// Return the pooled String equal to the subsequence of the given parameters.
		/// </summary>
		/// <seealso cref="Intern(TextBuilder)">
		/// </seealso>
		public String InternRange(TextBuilder sequence, int start, int length) 
		{
			// Empty ranges return the literal "" without any lookup, so the hash functions never
			// see a length of zero.
			if (length == 0)
				return "";

			int hash = 0;
			switch (hashKind) 
			{
				case HashStandard: 
					hash = ComputeStandardHash(sequence, start, length); 
					break;
				case HashVertical: 
					hash = ComputeVerticalHash(sequence, start, length); 
					break;
				case HashVerticalShort: 
					hash = ComputeShortVerticalHash(sequence, start, length); 
					break;
				default: 
					// An unknown hashKind is rejected only here, when the first non-empty string
					// is interned, not in the constructor.
					throw new ArgumentException("hashKind"); 
			}
			//The first entry in the bucket with the same hash and content is returned
			for (PoolEntry entry = buckets[hash & mask]; entry != null; entry = entry.Next) 
			{
				if ((entry.Hash == hash) && Matches(entry.Value, sequence, start, length))
					return entry.Value;
			}
			// The copy covers start up to start + length; it is made only on a miss, so a hit
			// returns the pooled instance.
			String j = StringHelper.d(sequence, start, start + length);
			return AddEntry(j, sequence, hash);
		}

		/// <summary>
		/// Compute a hash value for the specified character sequence. ("Horizontal" or
		/// "Standard" hashing.)
		/// </summary>
		private int ComputeStandardHash(TextBuilder sequence, int start, int length) 
		{
            int g = seed + length;

			g += sequence.L(start) ^ g << 7;
			for (int i = start + 1; i < start + length; i++) 
			{
				g += sequence.L(i) ^ g << 7;
			}
			g -= g >> 17;
			g -= g >> 11;
			g -= g >> 5;
			return g;
		}

		/// <summary>
		/// Compute a hash value for the specified character sequence from the
		/// characters of its second half only.
		/// </summary>
		private int ComputeVerticalHash(TextBuilder sequence, int start, int length) 
		{
            int g = seed + length;

			// Only the characters from length/2 to the end are hashed. With length 5 that is
			// indices 4, 3 and 2, so strings sharing that tail collide.
			for (int i = length - 1; i >= length / 2; i--) 
			{
				g += sequence.L(start + i) ^ g << 7;
			}
			g -= g >> 17;
			g -= g >> 11;
			g -= g >> 5;
			return g;
		}

		/// <summary> Compute a hash value for the specified sequence from its length
		/// and three of its characters (beginning/middle/end of sequence).
		/// </summary>
		private int ComputeShortVerticalHash(TextBuilder sequence, int start, int length) 
		{
            int g = seed;

			// The multiplications accumulate, so once any factor is zero, including a character
			// whose hash is zero, every later step stays zero.
			g = 31 * g * sequence.L(start).GetHashCode();
			g = 31 * g * sequence.L(start + length / 2).GetHashCode();
			g = 31 * g * sequence.L(start + length - 1).GetHashCode();
			g = 31 * g * length;
			return g;
		}

		/// <returns>the pooled string</returns>
		private String AddEntry(String value, TextBuilder sequence, int hash) 
		{
			int f = hash & mask;
			PoolEntry g = new PoolEntry(value, hash, buckets[f]);
            buckets[f] = g;
			// The post-increment compares the old count. The table doubles once it holds mask + 1
			// entries, for example on the 32nd insert with 32 buckets.
			if (count++ == mask) 
			{
				Rehash();
			}
			return value;
		}

		private void Rehash() 
		{
			// Compute the new mask of the bucket array. 
            int a = (mask << 1) + 1;
			PoolEntry[] b = new PoolEntry[a + 1];

			foreach(PoolEntry l in buckets) 
			{
				for (PoolEntry f = l; f != null; ) 
				{
					int j = f.Hash & a;
					PoolEntry k = f.Next;
					// Each entry is pushed onto the head of its new bucket, which can reverse the
					// order within a chain.
					f.Next = b[j];
					b[j] = f;
					f = k;
				}
			}
			buckets = b;
			mask = a;
		}

		/// <returns>whether the given sequence range equals the given string</returns>
		private bool Matches(String a, TextBuilder b, int c, int f) 
		{
			// A length mismatch rejects the candidate before any characters are compared.
			if (a.Length != f) 
				return false;
			if (searchDirection == SearchForward) 
			{
				for (int g = 0; g < a.Length; g++) 
				{
					if (b.L(c + g) != a[g])
						return false;
				}
			} 
			else 
			{
				for (int g = f - 1; g >= 0; g--) 
				{
					if (b.L(c + g) != a[g])
						return false;
				}
			}
			return true;
		}

		/// <summary>Represents a single pooled string in our hash table.</summary>
		internal sealed class PoolEntry 
		{
			/// <summary>The String that defines my content</summary>
			public String Value;
			
			/// <summary>The hash of my content</summary>
			public int Hash;
			
			/// <summary>Links to the next entry in the bucket</summary>
			public PoolEntry Next;
			
			/// <summary>
			/// Creates a new instance by assigning passed arguments
			/// to its fields.
			/// </summary>
			public PoolEntry(String value, int hash, PoolEntry next) 
			{
				Value = value;
				Hash = hash;
				Next = next;
			}
		}
	}
}
