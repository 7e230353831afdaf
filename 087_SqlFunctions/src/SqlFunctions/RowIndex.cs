/*
 * Groups rows into numbered buckets, keeping at most one row per combined minimum-and-depth key in
 * each bucket, and can flatten all buckets into one list.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class RowIndex : Dictionary<int, Dictionary<int, IRow>>
	{
		public void AddRowToBucket(int bucket, IRow row)
		{
			Dictionary<int, IRow> value;
			// Minimum 5 at depth 2 gives key 20000005. A key already present leaves the first row
			// in place.
			int key = row.GetMinimum() + row.GetDepth() * 10000000;
			if (ContainsKey(bucket))
			{
				value = base[bucket];
				if (value.ContainsKey(key))
				{
					return;
				}
			}
			else
			{
				value = new Dictionary<int, IRow>();
				Add(bucket, value);
			}
			value.Add(key, row);
		}

		public ItemList<IRow> Flatten()
		{
			ItemList<IRow> result = new ItemList<IRow>();
			foreach (Dictionary<int, IRow> rows in Values)
			{
				foreach (IRow row in rows.Values)
				{
					result.Add(row);
				}
			}
			return result;
		}
	}
}
