/*
 * Gives the quarter before the one that holds the base month (from new DateValue()): from day 1 of
 * its first month up to day 1 of the base quarter's first month.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 上个季度
	internal sealed class LastQuarterLiteral : DateLiteral
	{
		public LastQuarterLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "LAST_QUARTER";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			// (month - 1) % 3 is the offset inside the quarter. For month 5 it is 1, so StartValue
			// goes back 4 months to month 1 and EndValue goes back 1 month to month 4.
			current.AddMonths(-1 * ((current.GetMonth() - 1) % 3 + 3));
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current.AddMonths(-1 * ((current.GetMonth() - 1) % 3));
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
