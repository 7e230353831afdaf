namespace EvdeFen.Sql
{
    /// <summary>
    /// Interface for closing resources.
    /// </summary>
    public interface ISupportClose
    {
        /// <summary>
        /// Called by engine when we want to release/dispose resources.
        /// </summary>
        void Close();
    }
}
