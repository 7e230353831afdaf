/*
 * Default base for formulas: every IFormula member returns null or false until a subclass
 * overrides it.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.IL;

namespace EvdeFen.Sql {
	public abstract class FormulaBase : IFormula
	{
		#region Protected Constructors

		protected FormulaBase()
		{ }

		#endregion

		#region Public Methods

		public virtual object Evaluate(FormulaEvaluationContext ctx, IResultSet rs)
		{
			return null;
		}
						

		public virtual ResultDataType GetResultDataType(FormulaEvaluationContext ctx)
		{
			return null;
		}
						
		
		public virtual IFunction GetFunction(FormulaEvaluationContext ctx)
		{
			return null;
		}
		
		/// <summary>
		/// Reports a non-constant result unless a subclass overrides this.
		/// </summary>
		public virtual bool ResultIsConstant()
		{
			return false;
		}		

		#endregion
	}
}
