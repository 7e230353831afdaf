namespace EvdeFen.Sql
{
    /// <summary>
    /// Interface for an object that can resolve IFunctions on behalf of an specific type of SQL.
    /// </summary>
    public interface IFunctionResolver
    {
        /// <summary>
        /// Takes a SQL Formulacolumn and returns a IFunction, whether that be the specific function (if found) or a CompositeFunction,
        ///     which may have a generic implementation for the function name or not. The Composite function has an optional PseudoTableProvider that can be used to
        ///     present a dynamic or static proper evaluation.
        ///     
        /// </summary>
        /// <param name="formula"></param>
        /// <returns></returns>
        IFunction ResolveFunction(SqlFormulaColumn formula);
        /// <summary>
        /// Takes a function name and parameters and determines if the function is valid and exists.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="searchOption"></param>
        /// <param name="resolvesFunctionBehavior"></param>
        /// <returns></returns>
        IFunction Lookup(string name, int searchOption, string resolvesFunctionBehavior);
        /// <summary>
        /// Called by the connection to add a UDF (user-defined function) to the function resolver.
        /// </summary>
        /// <param name="function"></param>
        void Register(IFunction function);

        /// <summary>
        /// Called by the connection to determine whether the target function can be evaluated by the
        /// function evaluator or the data source.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="formula"></param>
        /// <returns>true - if the function is supported to be evaluated at data source side.  false - the function evaluator to evaluate it.</returns>
        bool IsServerSideFunction(SqlTable table, SqlFormulaColumn formula);
    }
}
