// The members of the log store that LogHelper calls and no part holds.
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using MyKernel.Server.Log.Entity;

internal sealed partial class LogDbContext
{
    public DbSet<DetailedDashboardLogsEF> DetailedDashboardLogs { get; set; }

    public DbSet<DetailedDistributionLogsEF> DetailedDistributionLogs { get; set; }

    public DbSet<DetailedFieldLogsEF> DetailedFieldLogs { get; set; }

    public DbSet<ParametreEF> Parametres { get; set; }

    /// <summary>The log database file of a data folder.</summary>
    internal static string GetPath(string dataBasePath)
        => PathHelper.Combiner(new[] { dataBasePath, MyKernel.Server.Log.Service.FileNameLogRepositoryHelper.nameDataBase });

    /// <summary>A context over the log database of a data folder (the file is created when missing).</summary>
    internal static LogDbContext GetDbContext(string dataBasePath)
        => new LogDbContext($"{MyCipher.Database.Manager.Constant.ContantManager.CONFIG.CIPHER.DATA_SOURCE}={GetPath(dataBasePath)}");
}

namespace MyKernel.Server.Log.Service
{
    /// <summary>The file name of the log database in its data folder.</summary>
    internal static class FileNameLogRepositoryHelper
    {
        internal const string nameDataBase = "ActivityLog.db";
    }

    /// <summary>The key under which the accesses to one log database are serialised (KeyLocker).</summary>
    internal static class ConcurrentDictionaryHelper
    {
        internal static string GetKeyPath(string dataBasePath) => System.IO.Path.GetFullPath(dataBasePath);
    }
}
