using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// An argument of a SQL function as the functions' metadata and static evaluation hand it to the engine: bound to
	/// a column (its metadata, known before the rows) or to a fixed value; either may be null.
	/// </summary>
	internal class CastFunctionArg : IFunctionArg
	{
		private readonly ColumnInfo column;
		private readonly SqlValue value;

		public CastFunctionArg(ColumnInfo column, SqlValue value)
		{
			this.column = column;
			this.value = value;
		}

		public ColumnInfo GetDynamicBinding() { return column; }

		public SqlValue GetStaticBinding() { return value; }
	}
}
