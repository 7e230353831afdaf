/*
 * Gives the N whole weeks before the week that holds the base day (from new DateValue()), with N
 * being Amount; both bounds fall at midnight.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 上 N 个星期
	internal sealed class LastNWeeksLiteral : DateLiteral
	{
		public LastNWeeksLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "LAST_N_WEEKS";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			// Stepping back GetDayOfWeek days reaches this week's start, and 7 * Amount more days
			// reach N weeks earlier. With day-of-week 3 and Amount 2, StartValue goes back 17 days
			// and EndValue goes back 3 days.
			current.AddDays(-1 * (current.GetDayOfWeek() + 7 * Amount));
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
