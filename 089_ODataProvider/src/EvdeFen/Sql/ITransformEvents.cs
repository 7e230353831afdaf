namespace EvdeFen.Sql
{
    ///<summary>
    // An extension of IDataTransformSpConnection which allows the Transformation stored procedures to
    // trigger events after schema transformation is complete.
    //
    // Any connections that want to utilize the OnTransformSchema event require inheriting both this class
    // and IDataTransformSpConnection.
    ///</summary>
    public interface ITransformEvents
    {
        /// <summary>
        /// Receives the same TransformEventArgs type that SyncTransformEventHandler passes to its
        /// handlers.
        /// </summary>
        void FireTransformSchema(TransformEventArgs args);
    }
}
