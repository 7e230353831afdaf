using System;
using SqlFunctions;
namespace EvdeFen.Sql
{
    /// <summary>
    /// Translates the String formula into a resolved type, using the provided table info.
    /// </summary>
    /// <example>
    /// StringFormulaToken token = // ...
    ///	IFormula formula = token.Build(expr);
    /// rs.AddFormula( formula );
    /// </example>
    public interface IFormulaBuilder
    {
        /// <summary>
        /// Resolves the formula object that will always evaluate into a constant.
        /// </summary>
        /// <param name="expr">descendant type of SQLExpression to build from.</param>
        /// <returns>The Formula that we can obtain.</returns>
        IFormula Build(SqlExpression expr);
    }
}
