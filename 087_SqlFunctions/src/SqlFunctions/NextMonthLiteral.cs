/*
 * Gives the next calendar month: from day 1 of the month after the base month (from new
 * DateValue()) up to day 1 of the month after that.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 下个月
	internal sealed class NextMonthLiteral : DateLiteral
	{
		public NextMonthLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "NEXT_MONTH";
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
			// Adding 2 months and forcing day 1 gives the exclusive end. For base month 5,
			// StartValue is month 6 and EndValue is month 7.
			current.AddMonths(2);
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
