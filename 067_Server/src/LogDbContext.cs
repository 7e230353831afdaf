/*
 * Entity Framework Core context over detailed log tables and ParametreEF, built on
 * DbContextCipherBase. The connection string passes through that base's bjf before use, and model
 * setup registers three of the log entity types.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using MyCipher.Database;
using MyKernel.Server.Log.Entity;

internal sealed partial class LogDbContext : MyCipher.Database.DbContextCipherBase
{
    private DbSet<MyKernel.Server.Log.Entity.DetailedDashboardLogsEF> DetailedDashboardLogsEF;
    private DbSet<MyKernel.Server.Log.Entity.DetailedDistributionLogsEF> DetailedDistributionLogsEF;
    private DbSet<MyKernel.Server.Log.Entity.DetailedFieldLogsEF> DetailedFieldLogsEF;
    private DbSet<MyKernel.Server.Log.Entity.ParametreEF> ParametreEF;

    /// <summary>
    /// Private, so only code inside this class can create instances; the base also receives an
    /// empty string as its second argument.
    /// </summary>
    private LogDbContext(string connectionString) : base(DbContextCipherBase.bjf(connectionString), string.Empty)
    {
    }

    /// <summary>
    /// Each lambda is empty, so only conventions and any attributes on these types shape their
    /// mapping; ParametreEF gets no explicit registration here.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<MyKernel.Server.Log.Entity.DetailedFieldLogsEF>(entity =>
        {
        });
        modelBuilder.Entity<MyKernel.Server.Log.Entity.DetailedDashboardLogsEF>(entity =>
        {
        });
        modelBuilder.Entity<MyKernel.Server.Log.Entity.DetailedDistributionLogsEF>(entity =>
        {
        });
    }
}
