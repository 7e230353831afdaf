/*
 * Gives the year that holds the base day (from new DateValue()): from month 1, day 1 of that year
 * up to month 1, day 1 of the next year.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 今年
	internal sealed class ThisYearLiteral : DateLiteral
	{
		public ThisYearLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "THIS_YEAR";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current = new DateValue(current.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			// The year is advanced before month and day are forced to 1, which gives the exclusive
			// end of the range.
			current.AddYears(1);
			current = new DateValue(current.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
