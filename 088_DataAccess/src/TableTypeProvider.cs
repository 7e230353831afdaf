/*
 * Reports fixed type lists for metadata queries: TABLE for tables and VIEW for views, as a new
 * one-element array on each call. Both methods are virtual and can be overridden. A connection can
 * be stored and read back through the ISupportConnection accessors.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    // TableTypeProvider: table type extension for metadata queries
    internal class TableTypeProvider : ITableTypeExtension, ISupportConnection
    {
        private IDataConnection connection;

        public void SetConnection(IDataConnection value)
        {
            connection = value;
        }

        public IDataConnection GetConnection()
        {
            return connection;
        }

        public virtual string[] GetTableTypes()
        {
            return new string[]
            {
                "TABLE"
            };
        }

        public virtual string[] GetViewTypes()
        {
            return new string[]
            {
                "VIEW"
            };
        }
    }
}
