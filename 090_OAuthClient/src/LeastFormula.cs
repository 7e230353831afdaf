using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's LeastFormula
	/// <summary>
	/// The result takes the highest-precedence argument type, as in GREATEST, not the type of the
	/// smallest value: the same promotion rule (PromotedArgumentsFormula), so LEAST and GREATEST over
	/// the same arguments share a type.
	/// </summary>
	internal sealed class LeastFormula : PromotedArgumentsFormula
	{
		public LeastFormula(SqlFormulaColumn functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, "LEAST", parameters)
		{
		}
	}

}
