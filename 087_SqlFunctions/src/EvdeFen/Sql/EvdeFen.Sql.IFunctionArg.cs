namespace EvdeFen.Sql
{
    /// <summary>
    /// running-time argument of function
    /// </summary>
    public interface IFunctionArg
    {
        /// <summary>
        /// get dynamic binding. If the argument is a column, we only know its type and its index in the arguement list .
        /// Until the result set returned, we cannot get its value.
        ///  In that case, getRelatingColumn() will return the column name in the evaluation context, and this column will be added to the result set.
        /// </summary>
        /// <returns>argument is a column</returns>
        ColumnInfo GetDynamicBinding();
        /// <summary>
        /// get the value of function arguement if function arguement's input value does not depend on resultset.
        /// </summary>
        /// <returns>the value of function argument if argument value has nothing to do with result set else null</returns>
        SqlValue GetStaticBinding();
    }
}
