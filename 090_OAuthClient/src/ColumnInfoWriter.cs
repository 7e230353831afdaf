/*
 * Thin adapter over a ColumnSet: each call forwards directly, with WriteColumns adding every
 * column in array order, WriteItem adding a default item and Flush dropping the last entry.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class ColumnInfoWriter
	{
		internal ColumnSet writer;

		public ColumnInfoWriter(ColumnSet columnSet) : base()
		{
			writer = columnSet;
		}

		public void WriteColumns(ColumnInfo[] columns)
		{
			int i = 0;
			int num = columns.Length;
			while (i < num)
			{
				writer.AddColumnInfo(columns[i]);
				i++;
			}
		    return;
		}

		public void Flush()
		{
			writer.RemoveLast();
		    return;
		}

		public void WriteItem(ItemList2 item)
		{
			writer.AddDefaultItem(item);
		    return;
		}
	}
}
