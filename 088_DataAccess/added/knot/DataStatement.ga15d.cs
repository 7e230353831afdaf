namespace DataAccess
{
	/// <summary>
	/// The context variables of a statement (the later IDataStatement of 088's src/EvdeFen/Sql, which the engine's does not
	/// hold), as 089's DataStatementContext gives them beside the engine's interface: here they are those the driver's own
	/// statements keep (DataStatement's map, a WrappedStatement's inner statement's); another statement has none.
	/// </summary>
	internal static class DataStatementContext
	{
		// WrappedStatement.GetContextVariableNames: an empty array when there are none, as DataStatement gives it.
		public static string[] GetContextVariableNames(this EvdeFen.Sql.IDataStatement statement)
		{
			if (statement is DataStatement data) return data.GetContextVariableNames();
			if (statement is WrappedStatement wrapped) return wrapped.GetContextVariableNames();
			return new string[0];
		}

		// WrappedStatement.GetContextVariableValue: null when it is not set.
		public static string GetContextVariableValue(this EvdeFen.Sql.IDataStatement statement, string name)
		{
			if (statement is DataStatement data) return data.GetContextVariableValue(name);
			if (statement is WrappedStatement wrapped) return wrapped.GetContextVariableValue(name);
			return null;
		}
		// SetContextVariable is ga15c's DataStatementNames15c.SetContextVariable (the same two statements).
	}
}
