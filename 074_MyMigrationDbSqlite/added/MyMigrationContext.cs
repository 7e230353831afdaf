using Microsoft.EntityFrameworkCore;

namespace MyMigrationDbSqlite
{
    /// <summary>
    /// The context of the migration program's own migrations; its model snapshot holds no entity,
    /// so it declares no set. The caller gives the connection in the options.
    /// </summary>
    public sealed class MyMigrationContext : DbContext
    {
        public MyMigrationContext(DbContextOptions<MyMigrationContext> options) : base(options)
        {
        }
    }
}
