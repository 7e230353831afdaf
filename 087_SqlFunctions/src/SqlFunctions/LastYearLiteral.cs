/*
 * Gives the previous calendar year: from month 1, day 1 of the base year minus one (from new
 * DateValue()) up to month 1, day 1 of the base year.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 去年
	internal sealed class LastYearLiteral : DateLiteral
	{
		public LastYearLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "LAST_YEAR";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current.AddYears(-1);
			// Month and day are forced to 1 and the time to 0, so only the year of the shifted
			// value is kept.
			current = new DateValue(current.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current = new DateValue(current.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
