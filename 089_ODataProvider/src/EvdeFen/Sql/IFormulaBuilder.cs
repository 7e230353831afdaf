namespace EvdeFen.Sql
{
    ///<summary>
    /// Instance of object of type <see cref="IFormulaBuilder"> </see>
    /// produces an <see cref="IFormula"></see> instance that provides
    /// functionality to evalute glops of expression at a time.
    /// </summary>
    public interface IFormulaBuilder
    {
        /// <summary>
        /// Build once per expression, then reuse the IFormula for every row passed to Evaluate.
        /// </summary>
        IFormula Build(SqlExpression expr);
    }
}
