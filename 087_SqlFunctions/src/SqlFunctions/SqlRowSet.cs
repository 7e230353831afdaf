/*
 * Fills a row set from a result set, adding each result row once as a WildcardGroup with one
 * DataValue2 per column. Mode -99 leaves ToKey's conversion off, and ContainsRow probes rows as
 * given.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SqlRowSet : SqlFunctions.RowSet
	{
		public SqlRowSet(IQuerySettings settings) : base(-99, settings)
		{
		}

		public override bool ContainsRow(IComparableValue row)
		{
			return ContainsKey(row);
		}

		public void LoadRows(IResultSet resultSet, IQuerySettings settings)
		{
			ColumnInfo[] columns = resultSet.GetMetadata();
			while (resultSet.Next())
			{
				IValueChain row = new WildcardGroup();
				for (int i = 0; i < columns.Length; i++)
				{
					object value = resultSet.GetValue(i);
					row.AddItem(new DataValue2(value, columns[i].GetDataType(), settings.GetValueFormat()));
				}
				this.AddIfAbsent(row);
			}
		}
	}
}
