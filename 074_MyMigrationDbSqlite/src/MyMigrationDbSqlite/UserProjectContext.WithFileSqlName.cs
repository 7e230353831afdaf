/*
 * Maps user projects and user base parameters onto UserProjectDbSqlite.db inside the static Path,
 * which SetPath must assign before the file name is read.
 */
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using GalroVik.Constantes;
using MyMigrationEntities.UserProject;
using MyTranslation.FW;

namespace MyMigrationDbSqlite;

public sealed class UserProjectContext : DbContextBase
{
    // Properties.
    protected override string FileSqlName
        => PathHelper.Combiner(Path, "UserProjectDbSqlite.db");

    protected override string SymbolString
        => Resource4.GetString("UpdateUserProject", this);

    public DbSet<UserProject> UserProjet { get; set; }

    public DbSet<ParametreBaseUser> Parametres { get; set; }

    // Public methods.
    public static void SetPath(string path)
    {
        // A later call changes the file for any context whose name is read afterwards.
        Path = path;
    }
}
