using System.Data.Common;

namespace SqlFunctions
{
    /// <summary>
    /// The connections of the managed SQLite provider that the cache may name (Community.CsharpSqlite.SQLiteClient),
    /// through the ADO.NET factory registered under that name. No part holds that library: without a registration the
    /// factory gives null, and DataProvider goes on to its other ways of finding the provider.
    /// </summary>
    internal sealed class SqliteConnectionFactory
    {
        public static readonly SqliteConnectionFactory H = new SqliteConnectionFactory();

        private const string InvariantName = "Community.CsharpSqlite.SQLiteClient";

        private DbProviderFactory GetFactory()
        {
            DbProviderFactory factory;
            return DbProviderFactories.TryGetFactory(InvariantName, out factory) ? factory : null;
        }

        public DbConnection CreateConnection()
        {
            DbProviderFactory factory = GetFactory();
            return factory == null ? null : factory.CreateConnection();
        }

        public DbDataAdapter CreateDataAdapter()
        {
            DbProviderFactory factory = GetFactory();
            return factory == null ? null : factory.CreateDataAdapter();
        }
    }
}
