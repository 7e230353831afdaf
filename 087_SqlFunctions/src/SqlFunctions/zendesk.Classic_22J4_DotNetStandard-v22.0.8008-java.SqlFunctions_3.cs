/*
 * Statement wrapper whose CancelQuery cancels the command held in its command field and does
 * nothing while that field is null.
 */
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions
{
    class CancellableQuery : CachingStatement
    {
        private DbCommand command = null;


        public CancellableQuery(IDataConnection _conn, SQLQuery _query) : base(_conn, _query)
        {
        }

        public void CancelQuery()
        {
            if (command != null)
            {
                command.Cancel();
            }
        }
    }
}
