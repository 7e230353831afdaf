// The OData driver's provider factory (ODataConnection.ProviderFactory gives its Instance), as the
// other drivers hold it: one shared factory that makes the driver's ADO.NET objects.
using System.Data.Common;

namespace System.Data.CData.OData {
    public sealed class ODataProviderFactory : DbProviderFactory {
        public static readonly ODataProviderFactory Instance = new ODataProviderFactory();

        public override DbConnection CreateConnection() {
            return new ODataConnection();
        }

        public override DbCommand CreateCommand() {
            return new ODataCommand();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
            return new ODataConnectionStringBuilder();
        }

        public override DbParameter CreateParameter() {
            return new ODataParameter();
        }

        public override DbDataAdapter CreateDataAdapter() {
            return new ODataDataAdapter();
        }

        public override DbCommandBuilder CreateCommandBuilder() {
            return new ODataCommandBuilder();
        }
    }
}
