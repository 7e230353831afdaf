/*
 * Gives the quarter after the one that holds the base month (from new DateValue()): from day 1 of
 * its first month up to day 1 of the quarter that follows it.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 下个季度
	internal sealed class NextQuarterLiteral : DateLiteral
	{
		public NextQuarterLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "NEXT_QUARTER";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			// For month 5, (5 - 1) % 3 = 1, so StartValue moves 3 - 1 = 2 months to month 7 and
			// EndValue moves 6 - 1 = 5 months to month 10.
			current.AddMonths(3 - (current.GetMonth() - 1) % 3);
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current.AddMonths(6 - (current.GetMonth() - 1) % 3);
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
