namespace EvdeFen.Sql
{
    /// <summary>
    /// A result that is the input expression itself means it could not be evaluated.
    /// </summary>
    public interface ISqlExprEvaluator
    {
        ///<summary>
        /// Evaluate the given expression, and return the result expression.
        ///</summary>
        ///<param name="expr">the expression to be evaluated.</param>
        ///<returns>an evaluated expression, the same expression if the given one can not be evaluated.</returns>
        ///<since>9.0.*</since>
        SqlValue Evaluate(SqlExpression expr);
    }
}
