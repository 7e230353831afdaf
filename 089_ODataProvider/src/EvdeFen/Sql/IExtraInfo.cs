namespace EvdeFen.Sql
{
    /// <summary>
    /// Both methods may return null to mean not supported or unknown. Null from ListExtraInfoNames
    /// differs from an empty array, so callers should check for both.
    /// </summary>
    public interface IExtraInfo
    {
        ///<summary>
        /// Get the value of the special info, or <code>null</code> if not supported or unknown
        /// @param infoName The name of the special info, e.g. the sql type name
        /// @return The name of the type #see DatabaseMetaData.getTypeInfo()
        /// @since 1.8.0
        ///</summary>
        string GetExtraInfo(string infoName);

        ///<summary>
        /// Get the all extra name, or <code>null</code> if not supported or unknown
        /// @return The name list of extra info
        /// @since 1.8.0
        ///</summary>
        string[] ListExtraInfoNames();
    }
}
