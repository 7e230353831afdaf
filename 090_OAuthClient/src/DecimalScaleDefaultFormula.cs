/*
 * Computes a scale from a schema row. Type codes 5 and 6 give the stored scale, or 6 when it is -1
 * or lower. Code 17 gives the scale or 0, and any other code gives null.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class DecimalScaleDefaultFormula: FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int scale = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "NumericScale", 16), -1);
			int dataType = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "DataType", 16), -1);
			if (dataType == 5 || dataType == 6)
			{
				return (scale > -1) ? scale : 6;
			}
			if (dataType == 17)
			{
				return (scale > -1) ? scale : 0;
			}
			return null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			// The result type is built on the first call and reused afterwards.
			if (resultType == null)
			{
				resultType = SchemaBuilder.CreateResultDataType(context, 11);
			}
			return resultType;
		}
	}
}
