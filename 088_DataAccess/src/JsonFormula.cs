using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// JSON_EXTRACT, JSON_COUNT, JSON_SUM, JSON_MIN and JSON_MAX as JsonFormulaBuilder makes them: 087's JsonFormula, the
	/// function over its operands. 087 keeps a column's parsed document per row and hands the function that instead of the
	/// text; here the function is given the text, as 087 does for any first operand that is not a column.
	/// </summary>
	internal sealed class JsonFormula : FormulaBase2
	{
		public JsonFormula(SqlFormulaColumn parent, string functionName, ItemList2<IFormula> operands) : base(parent, functionName, operands)
		{
		}
	}
}
