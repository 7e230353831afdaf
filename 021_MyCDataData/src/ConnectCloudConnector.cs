/*
 * Creates the Connect provider's connection string builder, connection, command, data adapter and
 * command builder as base ADO.NET types, so callers stay provider-neutral. It also reads schema
 * tables from a connection.
 */
using System.Data.Common;

namespace MyCData.Data
{
    public static class ConnectCloudConnector
    {
        public static DbConnectionStringBuilder CreerConnectionStringBuilder(string connectionString)
        {
            return new System.Data.CData.Connect.ConnectConnectionStringBuilder { ConnectionString = connectionString };
        }
        public static DbConnection CreerConnection()
        {
            return new System.Data.CData.Connect.ConnectConnection();
        }
        public static DbCommand CreerDbCommand()
        {
            return new System.Data.CData.Connect.ConnectCommand();
        }
        public static DbDataAdapter CreerDbDataAdapter()
        {
            return new System.Data.CData.Connect.ConnectDataAdapter();
        }
        public static DbCommandBuilder CreerDbCommandBuilder()
        {
            return new System.Data.CData.Connect.ConnectCommandBuilder();
        }

        public static System.Data.DataTable GetSchema(
            DbConnection connection,
            string nomSchema,
            string[] nomTable = null
        )
        {
            // The cast throws InvalidCastException when the connection comes from any other
            // provider, so only Connect connections may be passed.
            var connect = (System.Data.CData.Connect.ConnectConnection)connection;
            // A null array picks the overload without restriction values, which returns the whole
            // schema collection.
            if (nomTable == null)
                return connect.GetSchema(nomSchema);
            return connect.GetSchema(nomSchema, nomTable);
        }
    }
}
