/*
 * Interns ranges of a TextBuffer so that equal character runs share one string. A chained hash
 * table of PoolNode entries is searched by hash and then by characters. A hit returns the stored
 * string; a miss slices a new string and adds it at the head of its bucket. hashKind picks one of
 * three hash functions and compareKind the direction of the character comparison. A clock-based
 * seed makes hashes differ per instance, and the table doubles once it holds as many entries as
 * buckets.
 */
using System;

namespace DataAccess
{
	internal class StringPool
	{
		private StringPool.PoolNode[] table;
		private int count;
		private int mask;
		private int seed;
		private int hashKind;
		private int compareKind;
		
		public StringPool() : this(0, 0)
		{
		}

		public StringPool(int kind, int dinc)
		{
			this.hashKind = kind;
			this.compareKind = dinc;
			// mask must stay one less than a power of two so that hcode & mask is a valid bucket
			// index, even for negative hashes; 31 gives 32 buckets.
			mask = 31;
			table = new StringPool.PoolNode[this.mask + 1];
			seed = (System.Int32)Clock.GetTicks();
		}
		
		public String Intern(TextBuffer s)
		{
			return this.InternRange(s, 0, s.GetLength());
		}

		public String InternFrom(TextBuffer s, int start)
		{
			return this.InternRange(s, start, s.GetLength() - start);
		}

		public String InternRange(TextBuffer s, int start, int length)
		{
			// An empty range returns "" without hashing or touching the table.
			if (length == 0) 
			{
				return "";
			}
			
			int hcode = 0;
			switch (hashKind) 
			{
				case 0: hcode = this.HashForward(s, start, length); break;
				case 1: hcode = this.HashBackward(s, start, length); break;
				case 2: hcode = this.HashSample(s, start, length); break;
				default: throw new System.ArgumentException("hashKind");
			}
			
			for (PoolNode p = table[hcode & this.mask]; p != null; p = p.Next) 
			{
				// The stored hash is a cheap filter before the character-by-character comparison.
				if (p.Hash == hcode && this.EqualsRange(p.Text, s, start, length)) 
				{
					return p.Text;
				}
			}
			String b = StringSlicer.SliceBuffer(s, start, start + length);
			return AddEntry(b, s, hcode);
		}
		
		int HashForward(TextBuffer s, int start, int length)
		{
			System.Int32 h = seed + length;
			h += s.CodeAt(start) ^ h << 7;
			// The bound is start + length, so the whole run is hashed whatever its start.
			for (int i = start + 1; i < start + length; i++) 
			{
				h += s.CodeAt(i) ^ h << 7;
			}
			h -= h >> 17;
			h -= h >> 11;
			h -= h >> 5;
			return h;
		}
		
		int HashBackward(TextBuffer s, int start, int length)
		{
			System.Int32 h = seed + length;
			// Only the second half of the run is hashed: for length 5, i takes 4, 3 and 2, so runs
			// differing only in their first half share a hash and EqualsRange tells them apart.
			for (int i = length - 1; i >= (int)(length / 2); i--) 
			{
				h += s.CodeAt(start + i) ^ h << 7;
			}
			h -= h >> 17;
			h -= h >> 11;
			h -= h >> 5;
			return h;
		}
		
		int HashSample(TextBuffer s, int start, int length)
		{
			System.Int32 h = seed;
			// Only the first, middle and last characters and the length feed this hash; for length
			// 1 all three reads hit the same character.
			h = 31 * h * s.CodeAt(start).GetHashCode();
			h = 31 * h * s.CodeAt(start + length / 2).GetHashCode();
			h = 31 * h * s.CodeAt(start + length - 1).GetHashCode();
			h = 31 * h * length;
			
			return h;
		}

		String AddEntry(String str, TextBuffer s, int hashCode)
		{
			int index = hashCode & this.mask;
			PoolNode l = new PoolNode(str, hashCode, table[index]);
			table[index] = l;
			// The post-increment compares the old count, so with mask 31 the 32nd entry triggers
			// the rehash to 64 buckets.
			if (this.count++ == this.mask) 
			{
				this.Rehash();
			}
			return str;
		}
		
		void Rehash()
		{
			// Doubling keeps the mask form 2^n-1: 31 becomes 63.
			int trimSize = (this.mask << 1) + 1;
			StringPool.PoolNode[] newTable = new StringPool.PoolNode[trimSize + 1];
			System.Int32 lenght = table.Length;
			
			for (int i = 0; i < lenght; i++) 
			{
				for (StringPool.PoolNode f = table[i]; f != null;) 
				{
					// Each node is rebucketed with the new mask and pushed at the head of its
					// chain, which reverses the order within a chain.
					int index = f.Hash & trimSize;
					StringPool.PoolNode p = f.Next;
					f.Next = newTable[index];
					newTable[index] = f;
					f = p;
				}
			}
			
			table = newTable;
			this.mask = trimSize;
		}
		
		bool EqualsRange(String s, TextBuffer sequence, int start, int length)
		{
			// A length mismatch rejects the match before any characters are read.
			if (s.Length != length) {
				return false;
			}
			
			if (this.compareKind == 0) 
			{
				System.Int32 len = s.Length;
				for (int i = 0; i < len; i++) 
				{
					if (sequence.CodeAt(start + i) != s[i]) return false;
				}
			}
			else 
			{
				for (int i = length - 1; i >= 0; i--) 
				{
					if (sequence.CodeAt(start + i) != s[i]) return false;
				}
			}
			
			return true;
		}

		internal sealed class PoolNode
		{
			public String Text;
			public int Hash;
			public StringPool.PoolNode Next;

			public PoolNode(String s, int hashCode, StringPool.PoolNode next)
			{
				Text = s;
				this.Hash = hashCode;
				Next = next;
			}

		}
	}
}
