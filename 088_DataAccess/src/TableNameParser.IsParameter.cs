using EvdeFen.Sql;

namespace DataAccess
{
	internal static partial class TableNameParser
	{
		// StatementValueCollector reads a parameter's value when the value expression is one (@name, ?): i, the parameter test.
		public static bool IsParameter(SqlExpression expr) => i(expr);
	}
}
