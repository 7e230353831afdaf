/*
 * Handles USE by asking the data access to switch to the parsed database name when it is an
 * IRelationalDataAccess. For any other data access, or when the switch throws KeyFormatException,
 * the query is only logged as ignored. Other exceptions reach ExecuteQuery2's handler, and the
 * result is built with a limit of 0.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Statement object which handles USE commands
	/// </summary>
	internal sealed class UseStatement : SqlStatementExecutor
	{
		protected internal override IResultSet ExecuteCore()
		{
			IDataAccess mystream = GetDataAccess();
			if (mystream is IRelationalDataAccess)
			{
				try
				{
					SqlUseStatement use = Parser.GetUseStatement();
					if (use != null)
					{
						((IRelationalDataAccess)mystream).ChangeCatalog(use.GetDatabaseName());
					}
				}
				catch (KeyFormatException e)
				{
					Host.LogMessage("Query Ignored: \"" + Parser.GetOriginal() + "\". " + ProviderException2.GetExceptionMessage(e), 0, "SQL ", "Messag");
				}
			}
			else
			{
				Host.LogMessage("Query Ignored: \"" + Parser.GetOriginal() + "\". ", 0, "SQL ", "Messag");
			}
			return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
		}
	}
}
