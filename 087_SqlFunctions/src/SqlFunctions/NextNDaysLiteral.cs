/*
 * Gives the N days starting at the base day D (from new DateValue()), with N being Amount: from
 * midnight of D up to midnight of D plus N days.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 未来 N 天
	internal sealed class NextNDaysLiteral : DateLiteral
	{
		public NextNDaysLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "NEXT_N_DAYS";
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
			// With Amount 7, EndValue lands 7 days ahead, so D and the six days after it fall
			// inside the range.
			current.AddDays(Amount);
			current = new DateValue(current.GetYear(), current.GetMonth(), current.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetNamingRules().FormatDateTime(current));
		}
	}
}
