using EvdeFen.Sql;

namespace DataAccess
{
	internal static class DataStatementVariableNames
	{
		// 088's own IDataStatement (src/EvdeFen/Sql/EvdeFen.Sql.cs) declares GetContextVariableNames, the engine's does not: the
		// statements that keep context variables (DataStatement, WrappedStatement) list theirs, any other has none (as SetContextVariable)
		public static string[] GetContextVariableNames(this IDataStatement statement)
		{
			if (statement is DataStatement)
			{
				return ((DataStatement)statement).GetContextVariableNames();
			}
			if (statement is WrappedStatement)
			{
				return ((WrappedStatement)statement).GetContextVariableNames();
			}
			return new string[0];
		}

		// the same IDataStatement's GetContextVariableValue: the value the statement keeps under the name, else null
		public static string GetContextVariableValue(this IDataStatement statement, string name)
		{
			if (statement is DataStatement)
			{
				return ((DataStatement)statement).GetContextVariableValue(name);
			}
			if (statement is WrappedStatement)
			{
				return ((WrappedStatement)statement).GetContextVariableValue(name);
			}
			return null;
		}
	}
}
