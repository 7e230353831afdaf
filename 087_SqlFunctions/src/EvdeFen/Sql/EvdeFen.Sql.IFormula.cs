using SqlFunctions;
namespace EvdeFen.Sql
{
	/// <summary>
	/// IFormula that needs to be evaluated. 
	/// </summary>
	public interface IFormula
	{
		/// <summary>
		/// Evaluates the specified context and results set to get formula's value.  
		/// </summary>
		/// <param name="ctx"> Context of formula. </param>
		/// <param name="rs"> Result set of table this formula evaluates on.</param>
		/// <returns> Value of formula evaluated or null.</returns>
		object Evaluate(FormulaEvaluationContext ctx, IResultSet rs);

		/// <summary>
		/// The result type depends on the evaluation context, so resolve it for each context rather
		/// than reusing one result across contexts.
		/// </summary>
		ResultDataType GetResultDataType(FormulaEvaluationContext ctx);

		/// <summary>
		/// The function is resolved against the given context, so two contexts can yield different
		/// functions.
		/// </summary>
		IFunction GetFunction(FormulaEvaluationContext ctx);

		/// <summary>
		/// See if this formula is resolved to constant.
		/// </summary>
		/// <returns>True if the this formula always evaluates to a constant; otherwise, false</returns>
		bool ResultIsConstant();
	}
}
