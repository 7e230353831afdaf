/*
 * Gives the day after the base day (from new DateValue()): from midnight one day ahead up to
 * midnight two days ahead.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 明天
	internal sealed class TomorrowLiteral : DateLiteral
	{
		public TomorrowLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "TOMORROW";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current.AddDays(1);
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			// Two days are added for the exclusive end, and the time is cleared afterwards, so the
			// range stays exactly one day long.
			current.AddDays(2);
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
