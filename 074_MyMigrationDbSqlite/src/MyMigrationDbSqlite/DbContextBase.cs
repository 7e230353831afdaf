using MyMigrationEntities;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;
using System.Data.SQLite;

namespace MyMigrationDbSqlite;

public abstract class DbContextBase : DbContext
{

    /// <summary>
    /// Opened in the constructor and shared with EF Core through GetConnection; only Dispose closes
    /// it.
    /// </summary>
    private readonly SQLiteConnection _connection;

    private protected abstract string GetMigrationName();

    private protected abstract string GetDataSource();

    /// <summary>
    /// This runs before any subclass constructor body, so GetDataSource and GetMigrationName must
    /// not depend on fields that a subclass sets in its own constructor.
    /// </summary>
    protected DbContextBase()
    {
        var connectionStringBuilder = new SQLiteConnectionStringBuilder { DataSource = GetDataSource() };

        _connection = new SQLiteConnection(connectionStringBuilder.ConnectionString);

        _connection.Open();

        using (SQLiteCommand command = _connection.CreateCommand())
        {
            command.CommandText = @"PRAGMA table_info(""sessional_products"");";
            command.Parameters.AddWithValue(@"@name", GetMigrationName());

            // ExecuteScalar returns the first column of the first row. The cast gives null
            // whenever that value is not a string, and then the UPDATE below is skipped.
            string prodTableName = command.ExecuteScalar() as string;


            if (!string.IsNullOrEmpty(prodTableName))
            using (SQLiteCommand command1 = _connection.CreateCommand())
            {
                command1.Parameters.Clear();
                command1.CommandText = @"UPDATE " + prodTableName;
                command1.ExecuteScalar();
            }


        }

        using (SQLiteCommand command = _connection.CreateCommand())
        {
            command.Parameters.Clear();
            command.CommandText = @"PRAGMA table_info(""autopauses"");";
            command.ExecuteScalar();
        }

    }


    internal SQLiteConnection GetConnection() => _connection;

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite(GetConnection());
        base.OnConfiguring(optionsBuilder);
    }

    public override void Dispose()
    {
        base.Dispose();
        GetConnection().Dispose();
    }
}
