namespace EvdeFen.Sql
{
	public partial class SqlColumn
	{
		/// <summary>Whether the value the column is given is a parameter (@name or ?).</summary>
		public bool IsValueParameter()
		{
			return SqlFunctions.AliasHelper.j(GetValueExpr());
		}

		/// <summary>The value the column is given, evaluated; NULL when it is given none.</summary>
		public SqlValue EvaluateValue()
		{
			SqlExpression value = GetValueExpr();
			return value == null ? SqlValue.GetNullValueInstance() : value.Evaluate();
		}
	}

	public partial class SqlValue
	{
		private static readonly SqlValue TrueValue = new SqlValue(SqlValueType.BOOLEAN, true);

		/// <summary>The boolean TRUE, one shared instance as GetNullValueInstance gives NULL.</summary>
		public static SqlValue GetTrueValueInstance()
		{
			return TrueValue;
		}
	}
}

namespace SqlFunctions
{
	public static partial class AliasHelper
	{
		/// <summary>Whether the expression is a parameter (j, under the name its other callers use).</summary>
		public static bool IsParameterExpression(EvdeFen.Sql.SqlExpression expression)
		{
			return j(expression);
		}
	}
}
