using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// A one-column, one-row result whose only value is the string "1", used where a query needs a
	/// placeholder source.
	/// </summary>
	internal class DummyResultSet : IResultSet
	{
		private object[] rows = new object[1] { new object[1] { "1" } };

		/**
		 * The dummy index
		 */
		private int position = -1;

		// pure, plain, single column & row
		private ColumnInfo[] metadata = new[]
		{
			MetaInfo.CreateFrom (0, "#dummy", "#dummy", "id", "id", new ColumnInfo("id", ColumnInfo.DATA_TYPE_VARCHAR, 0))
		};

		/**
		 * Provides instance of <code>ResultSet</code> compatible
		 * with dummy container.
		 */
		public static DummyResultSet Create()
		{
			return new DummyResultSet();
		}

		/**
		 * Prevents from instantiation.
		 */
		private DummyResultSet()
		{
		}

		/**
		 * Checks whether a given table is a pure dummy or something else.
		 */
		public static bool IsDummyTable(SqlTable table)
		{
			return IsDummyName(table.GetName());
		}

		/**
		 * Checks whether a given name is a valid dummy name or something else.
		 */
		public static bool IsDummyName(string name)
		{
			return EvdeFen.Sql.SqlUtilities.IsDummyTable(name);
		}

		/**
		 * Constructs a valid <code>IResultSet</code> instance for a pure, plain dummy.
		 * That is containing only single value.
		 */
		public static IResultSet CreateResultSet()
		{
			return Create();
		}

		/* ResultSet interface implementation */

		public bool Previous()
		{
			return false;
		}

		public bool Next()
		{
			// True only on the first call after a reset; every later call moves further past the
			// single row.
			return ++position == 0;
		}

		public bool Absolute(int index)
		{
			if (index == -1)
			{
				position = -1;
				return true;
			}
			return false;
		}

		public void Close()
		{
		}

		public ColumnInfo[] GetMetadata()
		{
			return metadata;
		}

		public object GetValue(int index)
		{
			if (index < 0 || index >= GetColumnCount())
			{
				return null;
			}
			return ((object[])rows[0])[index];
		}
		public object GetValue(int index, int scale)
		{
			if (index < 0 || index >= GetColumnCount())
			{
				return null;
			}
			return ((object[])rows[0])[index];
		}

		public int GetColumnCount()
		{
			return metadata.Length;
		}

		public int GetRowsAffected()
		{
			// -1 marks that no row count applies.
			return -1;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{

		}
	}
}
