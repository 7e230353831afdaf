using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>Expression helpers that the Connect driver (087) calls.</summary>
	public static partial class AliasHelper
	{
		/// <summary>Whether the expression is a parameter (a value expression that has a parameter name).</summary>
		public static bool j(SqlExpression expression)
		{
			return expression is SqlValueExpression && ((SqlValueExpression)expression).GetParameterName() != null;
		}
	}
}
