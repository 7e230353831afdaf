/*
 * Gives the N weeks after the week that holds the base day (from new DateValue()), with N being
 * Amount: from the start of next week up to N weeks after it.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 下 N 个星期
	internal sealed class NextNWeeksLiteral : DateLiteral
	{
		public NextNWeeksLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "NEXT_N_WEEKS";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current.AddDays(7 - current.GetDayOfWeek());
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			// With day-of-week 3 and Amount 2, StartValue goes 7 - 3 = 4 days ahead and EndValue
			// goes 4 + 14 = 18 days ahead.
			current.AddDays(7 - current.GetDayOfWeek() + 7 * Amount);
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
