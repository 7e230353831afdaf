/*
 * Gives the week that holds the base day (from new DateValue()): from midnight on the day
 * GetDayOfWeek counts from, up to midnight 7 days later.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 本周
	internal sealed class ThisWeekLiteral : DateLiteral
	{
		public ThisWeekLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "THIS_WEEK";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			// With day-of-week 3, StartValue steps back 3 days and EndValue moves 7 - 3 = 4 days
			// ahead, so the span is always 7 days.
			current.AddDays(-1 * current.GetDayOfWeek());
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current.AddDays(7 - current.GetDayOfWeek());
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
