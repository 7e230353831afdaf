/*
 * Passes column definitions, one at a time, and query objects through to the target
 * TempTableStore.
 */
namespace ODataProvider
{
	internal class ResultForwarder
	{
		internal TempTableStore Target;

		public ResultForwarder(TempTableStore target)
		{
			this.Target = target;
		}

		public void AddColumns(EvdeFen.Sql.ColumnInfo[] columns)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				this.Target.m(columns[i]);
			}
		}

		public void AddQuery(ObjectList query)
		{
			this.Target.d(query);
		}
	}
}
