/*
 * Gives the quarter that holds the base month (from new DateValue()): from day 1 of its first
 * month up to day 1 of the next quarter's first month.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 这个季度
	internal sealed class ThisQuarterLiteral : DateLiteral
	{
		public ThisQuarterLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "THIS_QUARTER";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			// (month - 1) % 3 is the offset into the quarter. For month 8 it is 1, so StartValue
			// steps back to month 7 and EndValue moves 3 - 1 = 2 months ahead to month 10.
			current.AddMonths(-1 * ((current.GetMonth() - 1) % 3));
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}

		public override SqlValueExpression EndValue()
		{
			DateValue current = new DateValue();
			current.AddMonths(3 - (current.GetMonth() - 1) % 3);
			current = new DateValue(current.GetYear(), current.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
