using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's ModFormula
	internal sealed class ModFormula : FormulaWithFunction
	{
		private ResultDataType cachedType;

		public ModFormula(SqlFormulaColumn functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, "MOD", parameters)
		{
		}

		/// <summary>
		/// Type 8 wins over 15, and 15 over 12. Types 10 or 11 apply only when both sides match, so
		/// a mix such as 10 with 11 is rejected.
		/// </summary>
		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				int dataType = GetArgument(0).GetResultDataType(context).DataType;
				int dataType2 = GetArgument(1).GetResultDataType(context).DataType;
				int num = -99;
				if (dataType == 8 || dataType2 == 8)
				{
					num = 8;
				}
				else if (dataType == 15 || dataType2 == 15)
				{
					num = 15;
				}
				else if (dataType == 12 || dataType2 == 12)
				{
					num = 12;
				}
				else if (dataType == 10 && dataType2 == 10)
				{
					num = 10;
				}
				else if (dataType == 11 && dataType2 == 11)
				{
					num = 11;
				}
				if (num == -99)
				{
					throw ErrorFactory2.a("Formula", "Invalid MOD expression.");
				}
				int[] array = TimeConstants.l(context.GetConnection(), num, null, null, null, false);
				cachedType = new ResultDataType(num, array[0], array[1], array[2]);
			}
			return cachedType;
		}
	}

}
