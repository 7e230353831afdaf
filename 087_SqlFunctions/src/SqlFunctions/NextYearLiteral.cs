/*
 * Gives the next calendar year: from month 1, day 1 of the base year plus one (from new
 * DateValue()) up to month 1, day 1 two years after the base year.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 明年
	internal sealed class NextYearLiteral : DateLiteral
	{
		public NextYearLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "NEXT_YEAR";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current.AddYears(1);
			current = new DateValue(current.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			// Adding 2 years before forcing month 1, day 1 and midnight produces the exclusive end
			// of the range.
			current.AddYears(2);
			current = new DateValue(current.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
