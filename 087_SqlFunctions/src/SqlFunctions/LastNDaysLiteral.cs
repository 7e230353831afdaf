/*
 * Gives the N days before the base day D (from new DateValue()), with N being Amount as set by
 * LiteralRegistry.FindLiteral: from midnight of D minus N days up to midnight of D.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	// 过去 N 天
	internal sealed class LastNDaysLiteral : DateLiteral
	{
		public LastNDaysLiteral(IDataContext a) : base(a)
		{
		}

		public override string LiteralName()
		{
			return "LAST_N_DAYS";
		}

		public override SqlValueExpression StartValue()
		{
			DateValue current = new DateValue();
			// With Amount 7, StartValue steps back 7 days while EndValue stays at D, so D itself
			// is excluded.
			current.AddDays(-1 * Amount);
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
