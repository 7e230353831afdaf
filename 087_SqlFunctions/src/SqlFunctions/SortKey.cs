/*
 * A two-part text key compared primary first and secondary second, with case handling chosen per
 * comparison. Clone is shallow, so clones share both buffers.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
	internal sealed class SortKey : System.ICloneable
	{
		private ByteBuffer primaryKey = new ByteBuffer();

		private ByteBuffer secondaryKey = new ByteBuffer();

		public SortKey()
		{
		}

		public string GetPrimaryKey()
		{
			return this.primaryKey.GetString();
		}

		public void SetPrimaryKey(string value)
		{
			this.primaryKey.SetString(value);
		}

		public void SetPrimaryKeyPart(string value, int length)
		{
			this.primaryKey.SetString(value, length);
		}

		public void SetPrimaryPair(string first, string second)
		{
			this.primaryKey.SetStrings(first, second);
		}

		public string GetSecondaryKey()
		{
			return secondaryKey.GetString();
		}

		public void SetSecondaryKey(string value)
		{
			secondaryKey.SetString(value);
		}

		/// <summary>
		/// Empties the secondary key and reserves room for it, so AppendSecondary can build it
		/// piece by piece.
		/// </summary>
		public void InitSecondaryCapacity(int capacity)
		{
			secondaryKey.Clear();
			secondaryKey.EnsureCapacity(capacity);
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		internal void AppendSecondary(string value)
		{
			secondaryKey.Append(value);
		}

		internal int CompareTo(SortKey other, bool ignoreCase)
		{
			return CompareKeys(this.primaryKey.GetString(), secondaryKey.GetString(), other.primaryKey.GetString(), other.secondaryKey.GetString(), ignoreCase);
		}

		/// <summary>
		/// The secondary parts decide only when the primaries compare equal, and both parts use the
		/// same case mode. For example, ("a","2") against ("a","1") is settled by comparing "2"
		/// with "1", while ("a","9") against ("b","1") is settled by the primaries alone.
		/// </summary>
		internal static int CompareKeys(string primaryA, string secondaryA, string primaryB, string secondaryB, bool ignoreCase)
		{
			int result = ignoreCase ? ByteBuffer.CompareIgnoreCase(primaryA, primaryB) : ByteBuffer.Compare(primaryA, primaryB);
			if (result == 0)
			{
				if (!ignoreCase)
				{
					return ByteBuffer.Compare(secondaryA, secondaryB);
				}
				return ByteBuffer.CompareIgnoreCase(secondaryA, secondaryB);
			}
			return result;
		}
	}
}
