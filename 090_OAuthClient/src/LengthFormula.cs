/*
 * Reports a schema row's Length for type codes 1 and 16 and null for any other type; a length of
 * -1 is returned as is.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class LengthFormula: FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int length = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "Length", 16), -1);
			int dataType = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "DataType", 16), -1);
			if (dataType == 1 || dataType == 16)
			{
				return length;
			}
			return null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			// Created on the first call and cached.
			if (resultType == null)
			{
				resultType = SchemaBuilder.CreateResultDataType(context, 11);
			}
			return resultType;
		}
	}
}
