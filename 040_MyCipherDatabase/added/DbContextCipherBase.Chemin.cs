using Microsoft.Data.Sqlite;

namespace MyCipher.Database;

public abstract partial class DbContextCipherBase
{
    /// <summary>The database file that a connection string names (its Data Source), for the constructor's path.</summary>
    protected static string bjf(string connectionString) => new SqliteConnectionStringBuilder(connectionString).DataSource;
}
