using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's ExprFormula
	internal sealed class ExprFormula : FormulaWithFunction
	{
		private ResultDataType cachedType;

		public ExprFormula(SqlFormulaColumn formatColumn, SqlFunctions.ItemList<IFormula> parameters)
			: base(formatColumn, "EXPR", parameters)
		{
		}

		/// <summary>
		/// Provider metadata wins. Without it, three arguments mean operator plus two operands, and
		/// one argument passes its own type through.
		/// </summary>
		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				int num = -99;
				ColumnInfo metadata = context.GetMetadata(column);
				if (metadata != null)
				{
					num = metadata.GetDataType();
				}
				else
				{
					int num2 = ArgumentCount();
					if (num2 == 3)
					{
						// Operator code 0 gives type 16. Any other operator uses the conversion
						// table over the two operand types.
						num = (((int) ExpressionFunction.ParseOperator((string) GetArgument(0).Evaluate(context, null)) != 0) ? TypeConversionTable.GetResultType(GetArgument(1).GetResultDataType(context).DataType, GetArgument(2).GetResultDataType(context).DataType) : 16);
					}
					else if (num2 == 1)
					{
						num = GetArgument(0).GetResultDataType(context).DataType;
					}
				}
				int[] array = TimeConstants.l(context.GetConnection(), num, null, null, null, false);
				cachedType = new ResultDataType(num, array[0], array[1], array[2]);
			}
			return cachedType;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet rs)
		{
			// A null result is also passed through the converter here, unlike GREATEST, LEAST and
			// ISNULL.
			object obj = base.Evaluate(context, rs);
			ResultDataType resultDataType = GetResultDataType(context);
			return context.GetConverter().GetValueAsObject(obj, resultDataType.DataType, resultDataType.Scale, null);
		}
	}

}
