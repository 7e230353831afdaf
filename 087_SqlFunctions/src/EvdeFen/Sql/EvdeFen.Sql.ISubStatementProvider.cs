namespace EvdeFen.Sql
{
    /// <summary>
    /// The sub statement is the statement handled seperately from the connection
    /// </summary>
    public interface ISubStatementSupport
    {
        /// <summary>
        /// get the original statement
        /// </summary>
        /// <returns>the original statement</returns>
        IDataStatement GetOriginalStatement();
    }
}
