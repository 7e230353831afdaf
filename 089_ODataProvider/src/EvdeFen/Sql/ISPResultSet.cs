namespace EvdeFen.Sql
{
    ///<summary>
    /// An extension of ResultSet which is used for talking back output parameters from a SQLStoredProc.
    ///</summary>
    public interface ISPResultSet
    {
        /// <summary>
        /// Get the output parameter list.
        /// </summary>
        /// <returns>array of SPParameterInfo</returns>
        SpParameterInfo[] GetOutputParameters();

        /// <summary>
        /// Get the output value of the specified output parameter by parameter name.
        /// </summary>
        /// <param name="parameterName">the name of the output parameter.</param>
        /// <returns>the value of the parameter in the specified java.sql.Types data type.</returns>
        object GetOutputValue(string parameterName, int dataType);

        /// <summary>
        /// Get the return value of the stored procedure
        /// </summary>
        /// <param name="dataType">the given Java data type to be converted into.</param>
        /// <returns>the return value of the stored procedure.</returns>
        object GetReturnValue(int dataType);
    }
}
