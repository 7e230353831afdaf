/*
 * Maps EmbeddedLogEF entries onto EmbeddedDbSqlite.db, inside the folder held in the static Path
 * that SetPath assigns.
 */
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using GalroVik.Constantes;
using MyMigrationEntities.Embedded;
using MyTranslation.FW;

namespace MyMigrationDbSqlite;

public sealed class EmbeddedContext : DbContextBase
{
    /// <summary>
    /// Recomputed on each read, so it uses whatever Path holds at that moment.
    /// </summary>
    protected override string FileSqlName => PathHelper.Combiner(Path, "EmbeddedDbSqlite.db");

    protected override string SymbolString => Resource4.GetString("UpdateEmbedded", this);

    public DbSet<EmbeddedLogEF> Logs { get; set; }

    public static void SetPath(string path)
    {
        Path = path;
    }
}
