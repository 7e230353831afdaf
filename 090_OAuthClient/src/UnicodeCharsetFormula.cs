/*
 * Yields "UNICODE" as the character set for schema rows of type code 16 and null for all others.
 * Its own result type, code 16, is built once and cached.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class UnicodeCharsetFormula: FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int dataType = StringUtil2.kW((string)SchemaBuilder.GetColumnValue(resultSet, "DataType", 16), -1);
			if (dataType == 16)
			{
				return "UNICODE";
			}
			return null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (resultType == null)
			{
				resultType = SchemaBuilder.CreateResultDataType(context, 16);
			}
			return resultType;
		}
	}
}
