using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Statement object which does nothing and reports no affected rows.
	/// </summary>
	internal sealed class EmptyStatement : SqlStatementExecutor
	{
		/// <summary>
		/// Skips timing and telemetry.
		/// </summary>
		protected internal override void ValidateStatement()
		{
		}

		protected internal override IResultSet WrapResultSet(IResultSet rs)
		{
			return rs;
		}

		protected internal override IResultSet ExecuteCore()
		{
			// Reports zero rows affected.
			return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
		}
	}
}
