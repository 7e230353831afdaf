namespace EvdeFen.Sql
{
    /// <summary>
    /// The connection is supplied after construction through SetConnection rather than passed to a
    /// constructor.
    /// </summary>
    public interface ISupportConnection
    {
        /// <summary>
        /// Sets the connection.
        /// </summary>
        /// <param name="conn">The conn reference.</param>
        void SetConnection(IDataConnection conn);

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <returns>remote connection reference</returns>
        IDataConnection GetConnection();
    }
}
