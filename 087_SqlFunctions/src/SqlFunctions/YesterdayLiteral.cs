/*
 * Gives the day before the base day (from new DateValue()): from midnight one day back up to
 * midnight of the base day itself.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 昨天
	internal sealed class YesterdayLiteral : DateLiteral
	{
		public YesterdayLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "YESTERDAY";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			current.AddDays(-1);
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			// EndValue only clears the time, so the base day's midnight closes the range and the
			// base day itself is excluded.
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
