/*
 * Evaluates SCOPE_IDENTITY with no arguments by reading the connection's last results for the
 * result state's table. For the first key column met while loaded items exist, it returns that
 * column's value, looked up by lower-case name, from the first item. It returns null for a
 * connection that is not an IConnection, a missing state, no such column or any exception.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class ScopeIdentityFunction: SqlFunctionBase
	{
		public ScopeIdentityFunction()
			: base("SCOPE_IDENTITY", 16, 0, 0)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			IDataConnection connection = context.GetConnection();
			if (connection is IConnection)
			{
				QueryResultState resultState = ((IConnection)connection).GetEvaluationContext();
				if (resultState != null && !StringUtil2.Tk(resultState.GetTableName()))
				{
					try
					{
						ColumnInfo[] columns = connection.GetColumns(resultState.GetCatalogName(), resultState.GetSchemaName(), resultState.GetTableName());
						for (int i = 0; columns != null && i < columns.Length; i++)
						{
							if (!columns[i].GetIsKey())
							{
								continue;
							}
							string columnName = columns[i].GetColumnName();
							ItemList<MIRORELItem> items = resultState.LoadLastResults();
							if (items != null && items.yC() > 0 && columnName != null)
							{
								return items.bf(0).GetAttr(columnName.ToLower());
							}
						}
					}
					catch
					{
					}
				}
			}
			return null;
		}
	}
}
