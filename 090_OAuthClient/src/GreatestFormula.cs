using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's GreatestFormula
	/// <summary>
	/// The result takes the highest-precedence argument type, and the value is converted to it
	/// (PromotedArgumentsFormula).
	/// </summary>
	internal sealed class GreatestFormula : PromotedArgumentsFormula
	{
		public GreatestFormula(SqlFormulaColumn functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, "GREATEST", parameters)
		{
		}
	}

}
