using EvdeFen.Sql;

namespace DataAccess
{
	internal static class DataStatementContextVariables
	{
		// 088's own IDataStatement (src/EvdeFen/Sql/EvdeFen.Sql.cs) declares SetContextVariable, the engine's does not: the
		// statements that keep context variables (DataStatement, WrappedStatement) take them (Statements hands its own on)
		public static void SetContextVariable(this IDataStatement statement, string name, string value)
		{
			if (statement is DataStatement)
			{
				((DataStatement)statement).SetContextVariable(name, value);
			}
			else if (statement is WrappedStatement)
			{
				((WrappedStatement)statement).SetContextVariable(name, value);
			}
		}

		// 087's QueryParameter.SetDatetimeFormat from the connection's formats (ExecSpTableFunction's parameters): the query parameter format, else the date-time one
		public static void SetSourceDateTimeFormats(this QueryParameter parameter, SourceDataTimeFormats formats)
		{
			if (formats != null)
			{
				parameter.SetDatetimeFormat(formats.DateTimeFormatForQueryParameter ?? formats.DateTimeFormat);
			}
		}
	}
}
