/*
 * Yields a schema row's NumericPrecision when the type code is one of the listed ones. It yields
 * null for other codes or when the precision is not above -1. Example: code 21 with precision 5
 * gives 5.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class PrecisionFormula: FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int precision = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "NumericPrecision", 16), -1);
			int dataType = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "DataType", 16), -1);
			if (precision <= -1)
			{
				return null;
			}
			switch (dataType)
			{
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
				case 21:
					return precision;
				default:
					break;
			}
			return null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			// Cached after the first call.
			if (resultType == null)
			{
				resultType = SchemaBuilder.CreateResultDataType(context, 11);
			}
			return resultType;
		}
	}
}
