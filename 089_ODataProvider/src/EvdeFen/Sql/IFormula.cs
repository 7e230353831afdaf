namespace EvdeFen.Sql
{
    ///<summary>
    /// Interface describes a prepared expression composed of values, functions, and operators.
    ///</summary>
    public interface IFormula
    {
        /// <summary>
        /// Evaluate this expression.
        /// </summary>
        /// <param name="ctx">caller subject to provide necessary evaluation</param>
        /// <param name="rs">the IResultSet to retrieve the value from.</param>
        /// <returns>the evaluated object.</returns>
        object Evaluate(FormulaEvaluationContext ctx, IResultSet rs);
        /// <summary>
        /// Return ResultDataType of this expression. This is the type of the result of calling
        /// Evaluate().
        /// </summary>
        /// <param name="ctx">the evaluation context </param>
        /// <returns>ResultDataType of this expression.</returns>
        ResultDataType GetResultDataType(FormulaEvaluationContext ctx);
        /// <summary>
        /// Returns the function that this Expression represents.
        /// </summary>
        /// <param name="ctx">the evaluation context</param>
        /// <returns>null if not a function</returns>
        IFunction GetFunction(FormulaEvaluationContext ctx);
        /// <summary>
        /// If the result of evaluation would result in a constant value, this method returns true and otherwise false.
        /// </summary>
        /// <returns>true for constant value.</returns>
        bool ResultIsConstant();
    }
}
