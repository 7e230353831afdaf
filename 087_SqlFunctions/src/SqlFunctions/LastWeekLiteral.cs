/*
 * Gives the week before the one that holds the base day (from new DateValue()): from the start of
 * this week minus 7 days up to the start of this week, both at midnight.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 上周
	internal sealed class LastWeekLiteral : DateLiteral
	{
		public LastWeekLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "LAST_WEEK";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			// With day-of-week 3, StartValue steps back 3 + 7 = 10 days and EndValue steps back 3
			// days, a span of 7 days.
			current.AddDays(-1 * (current.GetDayOfWeek() + 7));
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current.AddDays(-1 * current.GetDayOfWeek());
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
