/*
 * Delegate type for handlers that receive a sender and TransformEventArgs.
 */
using System.Data.CData.OData;
using EvdeFen.Sql;

namespace System.Data.CData.OData {
    public delegate void SyncTransformEventHandler(object sender, TransformEventArgs e);
}
