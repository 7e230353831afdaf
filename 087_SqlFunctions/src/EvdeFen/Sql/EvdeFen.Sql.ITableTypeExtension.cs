namespace EvdeFen.Sql
{
    /// <summary>
    /// This interface is used to extend the available table types for each provider 
    /// or connection.
    /// An instance of ITableTypeExtension may be extended to implement keywords or 
    /// dictionary words.
    /// </summary>
    public interface ITableTypeExtension
    {
        /// <summary>
        /// Gets a list of available table types.
        /// </summary>
        /// <returns>a list of available table types</returns>
        string[] GetTableTypes();
        /// <summary>
        /// Gets a list of available table types for views.
        /// </summary>
        /// <returns>a list of available table types for views</returns>
        string[] GetViewTypes();
    }
}
