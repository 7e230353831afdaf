/*
 * Interns substrings of a StringBuilder so equal text returns one shared string, using a chained
 * hash table whose bucket count is always a power of two, indexed by hash & mask. The hash is
 * seeded with Environment.TickCount, so bucket positions differ between instances.
 */
using System;
using System.Text;
namespace SqlFunctions
{
	internal sealed class StringPool
	{
		private PoolEntry[] buckets;
		private int count;
		private int mask;
		private int seed;
		public StringPool()
		{
			mask = 31;
			buckets = new PoolEntry[mask + 1];
			seed = Environment.TickCount;
		}
		public string Intern(StringBuilder text, int start, int end)
		{
			int length = end - start;
			// An empty or reversed range returns an empty string without being stored.
			if (length <= 0)
			{
				return "";
			}
			int hash = seed + length;
			hash += text[start] ^ (hash << 7);
			for (int i = start + 1; i < end; i++)
			{
				hash += text[i] ^ (hash << 7);
			}
			// Folds high bits down into the low bits that the mask uses to pick a bucket.
			hash -= hash >> 17;
			hash -= hash >> 11;
			hash -= hash >> 5;
			for (PoolEntry entry = buckets[hash & mask]; entry != null; entry = entry.Next)
			{
				if (entry.HashCode == hash && MatchesAt(entry.Text, text, start, end))
				{
					return entry.Text;
				}
			}
			return Add(text.ToString(start, length), hash);
		}
		private string Add(string text, int hash)
		{
			int index = hash & mask;
			PoolEntry entry = new PoolEntry(text, hash, buckets[index]);
			buckets[index] = entry;
			// The count before the increment is compared with mask, so the table doubles once it
			// holds as many entries as buckets: the 32nd entry grows 32 buckets to 64.
			if (count++ == mask)
			{
				Grow();
			}
			return text;
		}
		/// <summary>
		/// Moves each entry into the doubled table by its stored hash, so nothing is rehashed; the
		/// order within a chain may be reversed.
		/// </summary>
		private void Grow()
		{
			int newMask = (mask << 1) + 1;
			PoolEntry[] newBuckets = new PoolEntry[newMask + 1];
			foreach (PoolEntry head in buckets)
			{
				PoolEntry entry = head;
				PoolEntry next;
				for (; entry != null; entry = next)
				{
					int index = entry.HashCode & newMask;
					next = entry.Next;
					entry.Next = newBuckets[index];
					newBuckets[index] = entry;
				}
			}
			buckets = newBuckets;
			mask = newMask;
		}
		public static bool MatchesAt(string value, StringBuilder text, int start, int end)
		{
			int length = end - start;
			if (length != value.Length)
			{
				return false;
			}
			for (int i = 0; i < length; i++)
			{
				if (value[i] != text[start + i])
				{
					return false;
				}
			}
			return true;
		}
		internal sealed class PoolEntry
		{
			public string Text;
			public int HashCode;
			public PoolEntry Next;
			public PoolEntry(string text, int hashCode, PoolEntry next)
			{
				Text = text;
				HashCode = hashCode;
				Next = next;
			}
		}
	}
}
