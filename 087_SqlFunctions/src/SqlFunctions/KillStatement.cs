/*
 * Handles KILL by marking the parsed query id as disabled in ConnectionRegistry, doing nothing for
 * a null or empty id, then returns a result built with a limit of 0; the empty validate and wrap
 * overrides skip the base telemetry and wrappers.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Statement object which handles killing of queries.
	/// </summary>
	internal sealed class KillStatement : SqlStatementExecutor
	{
		protected internal override void ValidateStatement()
		{
		}

		protected internal override IResultSet WrapResultSet(IResultSet rs)
		{
			return rs;
		}

		protected internal override IResultSet ExecuteCore()
		{
			string qid = Parser.GetKill().GetQueryId();
			if (!StringUtil2.IsNullOrEmpty(qid))
			{
				ConnectionRegistry.SetEnabled(qid, false);
			}
			return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
		}
	}
}
