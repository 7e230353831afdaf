/*
 * Gives the base day (from new DateValue()) as a one-day range: from its midnight up to the next
 * day's midnight.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 今天
	internal sealed class TodayLiteral : DateLiteral
	{
		public TodayLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "TODAY";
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
			// Clearing the time after adding a day yields the exclusive end, so any time of day on
			// the base day falls inside the range.
			current.AddDays(1);
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
