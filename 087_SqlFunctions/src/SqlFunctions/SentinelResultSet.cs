/*
 * Wraps a result set and exposes one extra trailing column, _cdatasync_end, whose values are null.
 * Row movement, closing and all other calls go straight to the inner set.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SentinelResultSet : IResultSet
	{

		private MetaInfo[] metadata;

		private IResultSet inner;

		/// <summary>
		/// Stays -1 until GetMetadata runs, so before that call no column index is treated as the
		/// extra column.
		/// </summary>
		private int endColumnIndex = -1;

		public SentinelResultSet(IResultSet resultSet)
		{
			this.inner = resultSet;
		}

		public bool Previous()
		{
			return this.inner.Previous();
		}

		public bool Next()
		{
			return this.inner.Next();
		}

		public bool Absolute(int row)
		{
			return this.inner.Absolute(row);
		}

		public void Close()
		{
			this.inner.Close();
		}

		public ColumnInfo[] GetMetadata()
		{
			ColumnInfo[] source;
			MetaInfo[] extended;
			int i;
			// Built once and then cached. An inner set with 5 columns yields 6 entries, the sixth
			// being _cdatasync_end at index 5.
			if (this.metadata == null)
			{
				source = this.inner.GetMetadata();
				extended = new MetaInfo[source.Length + 1];
				for (i = 0; i < source.Length; i++)
				{
					extended[i] = new MetaInfo(i, source[i].GetCatalogName(), source[i].GetSchemaName(), source[i].GetTableName(), source[i].GetTableName(), source[i].GetColumnName(), source[i].GetColumnName(), source[i].GetDataType(), source[i].GetBinaryDataType(), source[i].GetColumnSize(), source[i].GetPrecision(), source[i].GetScale(), false, false, false, true, false, false, false, source[i].GetDescription(), source[i].GetReference(), InfoUtilities.GetExtraInfo(source[i]));
				}
				this.endColumnIndex = source.Length;
				extended[this.endColumnIndex] = new MetaInfo(this.endColumnIndex, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				this.metadata = extended;
			}
			ColumnInfo[] result = this.metadata;
			return result;
		}

		public object GetValue(int column)
		{
			return this.GetValue(column, -99);
		}

		public object GetValue(int column, int dataType)
		{
			// Reads of the extra column never reach the inner set, which has no such column.
			if (column == this.endColumnIndex)
			{
				return null;
			}
			return this.inner.GetValue(column, dataType);
		}

		public int GetColumnCount()
		{
			// Counts the extra column whether or not GetMetadata has run.
			return this.inner.GetColumnCount() + 1;
		}

		public int GetRowsAffected()
		{
			return this.inner.GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			this.inner.AddNextPageWatcher(watcher);
		}
	}
}
