/*
 * Gives the range from midnight of the base day D (from new DateValue()) up to midnight 90 days
 * later, so D is included and the 90th day after it is the exclusive end.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 未来 90 天
	internal sealed class Next90DaysLiteral : DateLiteral
	{
		public Next90DaysLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "NEXT_90_DAYS";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			// The 90 days are added before the time is cleared, so the bound lands on a midnight.
			current.AddDays(90);
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
