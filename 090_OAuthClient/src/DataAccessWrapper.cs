namespace OAuthClient
{
    using EvdeFen.Sql;

    // 087's MetadataDataAccess: the data access the system tables are read through; they take their connection from it.
    internal partial class DataAccessWrapper : ProxyIDataAccess
    {
        private readonly IDataConnection connection;

        // 087's MetadataDataAccess(connection)
        public DataAccessWrapper(IDataConnection connection) : base(connection, (IDataAccess)null)
        {
            this.connection = connection;
        }

        // 087's MetadataDataAccess.GetConnection
        public IDataConnection GetConnection()
        {
            return this.connection;
        }
    }
}
