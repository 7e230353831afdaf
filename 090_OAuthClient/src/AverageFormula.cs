using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's AverageFormula
	internal sealed class AverageFormula : FormulaWithFunction
	{
		private ResultDataType cachedType;

		public AverageFormula(SqlFormulaColumn functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, "AVG", parameters)
		{
		}

		/// <summary>
		/// Types outside 5 to 7 and other than 17 become type 8, so an average of integers is not
		/// truncated.
		/// </summary>
		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				ResultDataType resultDataType = base.GetResultDataType(context);
				int num = -1;
				int dataType = resultDataType.DataType;
				if ((dataType < 5 || dataType > 7) && dataType != 17)
				{
					num = 8;
				}
				if (num == -1)
				{
					cachedType = resultDataType;
				}
				else
				{
					int[] array = TimeConstants.l(context.GetConnection(), num, null, null, null, false);
					cachedType = new ResultDataType(num, array[0], array[1], array[2]);
				}
			}
			return cachedType;
		}
	}

}
