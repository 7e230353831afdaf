/*
 * Gives the N months after the base month (from new DateValue()), with N being Amount: from day 1
 * of the next month up to day 1 of the month that follows those N.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 下 N 个月
	internal sealed class NextNMonthsLiteral : DateLiteral
	{
		public NextNMonthsLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "NEXT_N_MONTHS";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current.AddMonths(1);
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			// With base month 5 and Amount 2, StartValue is month 6 and EndValue is month 5 + 1 +
			// 2 = 8, covering months 6 and 7.
			current.AddMonths(1 + Amount);
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
