namespace EvdeFen.Sql
{
    /// <summary>
    /// A result set of a stored procedure returns the resutls of the stored procedure parameters by exposing the output paramers and return values to a client.
    /// </summary>
    public interface ISPResultSet
    {
        /// <summary>
        /// gets the output parameters of this procedure.
        /// </summary>
        /// <returns>An array of SpParameterInfo corresponding to the outut parameters of this stored procedure.</returns>
        SpParameterInfo[] GetOutputParameters();
        /// <summary>
        /// gets the output value of the stored procedure.
        /// </summary>
        /// <param name="parameterName">The name of the parameter</param>
        /// <param name="dataType">The data type for the object to be returned</param>
        /// <returns>The output value</returns>
        object GetOutputValue(string parameterName, int dataType);
        /// <summary>
        /// gets the return value of the stored procedure.
        /// </summary>
        /// <param name="dataType">The data type for the object to be returned</param>
        /// <returns>The output value</returns>
        object GetReturnValue(int dataType);
    }
}
