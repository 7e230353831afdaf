using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's SumFormula
	internal sealed class SumFormula : FormulaWithFunction
	{
		private ResultDataType cachedType;

		public SumFormula(SqlFormulaColumn functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, "SUM", parameters)
		{
		}

		/// <summary>
		/// Widens small integer types so totals have room: 10 or 11 become 12, and 2 becomes 11.
		/// Other types keep the base type.
		/// </summary>
		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				ResultDataType resultDataType = base.GetResultDataType(context);
				int num = -1;
				int dataType = resultDataType.DataType;
				switch (dataType)
				{
				case 10:
				case 11:
					num = 12;
					break;
				case 2:
					num = 11;
					break;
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
