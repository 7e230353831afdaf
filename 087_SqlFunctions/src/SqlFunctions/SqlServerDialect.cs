/*
 * Renders a constant column whose value is a parameter named with a leading "@@", such as
 * @@ROWCOUNT, as that bare name; returning null for anything else leaves the term to the base
 * dialect. Instance is the shared copy used for building statements.
 */
using System;

namespace SqlFunctions {
internal sealed class SqlServerDialect : EvdeFen.Sql.Dialect
{
	public override string WriteTerm(EvdeFen.Sql.SqlExpression expression)
	{
		if (expression is EvdeFen.Sql.SqlConstantColumn)
		{
			EvdeFen.Sql.SqlConstantColumn column = (EvdeFen.Sql.SqlConstantColumn)expression;
			if (column.GetExpr() is EvdeFen.Sql.SqlValueExpression)
			{
				EvdeFen.Sql.SqlValueExpression value = (EvdeFen.Sql.SqlValueExpression)column.GetExpr();
				if (value.IsParameter() && value.GetParameterName().StartsWith("@@"))
				{
					return value.GetParameterName();
				}
			}
		}
		return null;
	}
    public static SqlServerDialect Instance = new SqlServerDialect();
}
}
