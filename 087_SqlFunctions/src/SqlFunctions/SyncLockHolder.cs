using System.Data.Common;
using System.Data.SqlTypes;
using EvdeFen;
using EvdeFen.Sql;

/* Begin Namespace */
namespace SqlFunctions
{
    /// <summary>
    /// Internal implementation.
    /// </summary>
    internal class SyncLockHolder
    {
        /// <summary>
        /// Synchronization object.
        /// </summary>
        private static object syncRoot = new object();
    }
}
