/*
 * Gives the week after the one that holds the base day (from new DateValue()): from midnight at
 * the start of next week up to 7 days after that.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 下周
	internal sealed class NextWeekLiteral : DateLiteral
	{
		public NextWeekLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "NEXT_WEEK";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			// 7 - GetDayOfWeek reaches the first day of next week. With day-of-week 3 that is 4
			// days ahead, and EndValue is 4 + 7 = 11 days ahead.
			current.AddDays(7 - current.GetDayOfWeek());
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current.AddDays(7 - current.GetDayOfWeek() + 7);
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
