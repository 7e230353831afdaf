/*
 * Orders column descriptors by ascending ordinal, using the difference of their ordinals.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class ColumnOrdinalComparer: IComparer<ColumnInfo>
	{
		public int Compare(ColumnInfo first, ColumnInfo second)
		{
			return first.GetOrdinal() - second.GetOrdinal();
		}
	}
}
