using Microsoft.EntityFrameworkCore;
using MyCipher.Database;
using MyPersistanceCenter.Server.Entity;

/// <summary>
/// The Center persistence store: distributions, their executions, files, recipients and
/// downloads, and the Center users with their favourites, in one SQLite file over the cipher
/// base. No part gives it a password, so the file is opened without a key.
/// </summary>
internal sealed class PersistanceContext : DbContextCipherBase
{
    public PersistanceContext(string path) : base(path, string.Empty)
    {
    }

    public DbSet<DistributionEF> Distribution { get; set; }

    public DbSet<ExecutionEF> Execution { get; set; }

    public DbSet<FileEF> File { get; set; }

    public DbSet<RecipientFileEF> RecipientFile { get; set; }

    public DbSet<DownloadEF> Download { get; set; }

    public DbSet<UserCenterEF> UserCenter { get; set; }

    public DbSet<FavorisCenterEF> FavorisCenter { get; set; }
}
