/*
 * Returns a schema row's NumericScale for the listed type codes, and null for other codes or when
 * the scale is -1 or lower. Example: type 12 with scale 2 gives 2, and type 1 gives null.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class NumericScaleFormula: FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int scale = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "NumericScale", 16), -1);
			int dataType = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "DataType", 16), -1);
			if (scale <= -1)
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
					return scale;
				default:
					break;
			}
			return null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			// The result type is built once and then reused.
			if (resultType == null)
			{
				resultType = SchemaBuilder.CreateResultDataType(context, 11);
			}
			return resultType;
		}
	}
}
