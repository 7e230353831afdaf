/*
 * Gives the range from midnight 90 days before the base day D (from new DateValue()) up to
 * midnight of D, so D itself lies past the exclusive end.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 最近 90 天
	internal sealed class Last90DaysLiteral : DateLiteral
	{
		public Last90DaysLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "LAST_90_DAYS";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current.AddDays(-90);
			// Rebuilding with hour, minute and second set to 0 drops the time of day, so the bound
			// sits at midnight.
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
