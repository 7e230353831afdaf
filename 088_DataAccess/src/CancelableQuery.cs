/*
 * Wraps a data statement built from a connection and query, and cancels its database command on
 * request when one is held.
 */
#region

using System.Data.Common;
using EvdeFen.Sql;

#endregion

namespace DataAccess
{
    internal class CancelableQuery : DataStatement
    {
        private DbCommand command;

        public CancelableQuery(IDataConnection connection, SQLQuery query) : base(connection, query)
        {
        }

        public void Cancel()
        {
            if (command != null)
            {
                command.Cancel();
            }
        }
    }
}
