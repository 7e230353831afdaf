/*
 * Gives the month that holds the base day (from new DateValue()): from day 1 of that month at
 * midnight up to day 1 of the next month.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 这个月
	internal sealed class ThisMonthLiteral : DateLiteral
	{
		public ThisMonthLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "THIS_MONTH";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			// For base month 5, EndValue is day 1 of month 6, which the caller's "<" bound
			// excludes.
			current.AddMonths(1);
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
