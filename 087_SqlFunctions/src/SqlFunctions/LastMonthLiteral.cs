/*
 * Gives the previous calendar month: StartValue is day 1 of the month before the base month (from
 * new DateValue()), and EndValue is day 1 of the base month, which callers treat as exclusive.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 上个月
	internal sealed class LastMonthLiteral : DateLiteral
	{
		public LastMonthLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "LAST_MONTH";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current.AddMonths(-1);
			// The month is shifted first and day 1 at midnight is forced afterwards, so only the
			// year and month of the shifted value matter.
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
