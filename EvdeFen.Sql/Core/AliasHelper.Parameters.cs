using EvdeFen.Sql;

namespace SqlFunctions
{
	public static partial class AliasHelper
	{
		/// <summary>True when the expression is a parameter (@name or ?).</summary>
		public static bool j(SqlExpression expression)
		{
			SqlValueExpression value = expression as SqlValueExpression;
			return value != null && value.IsParameter();
		}
	}
}
