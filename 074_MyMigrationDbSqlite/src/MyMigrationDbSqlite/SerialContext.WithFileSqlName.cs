/*
 * Describes the serial database: accounts, licences, sessions, users, groups, projects, categories
 * and their link tables, stored in SerialDbSqlite.db under the static Path. SetPath must run
 * before the file name is read, because FileSqlName and FileSqlName4 both combine Path when they
 * are called. OnModelCreating links the user-group entity to both of its sides.
 */
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using GalroVik.Constantes;
using MyMigrationEntities.Serial;
using MyTranslation.FW;

namespace MyMigrationDbSqlite;

public class SerialContext : DbContextBase
{
    #region Properties

    protected override string FileSqlName => FileSqlName4();

    protected override string SymbolString => Resource4.GetString("UpdateSerial", this);

    public DbSet<CompteEF> Comptes { get; set; }

    public DbSet<LicenceEF> Licences { get; set; }

    public DbSet<ParametreBaseLicenceEF> Parametres { get; set; }

    public DbSet<SessionEF> Sessions { get; set; }

    public DbSet<ExtensionEF> Extensions { get; set; }

    public DbSet<GroupEF> Groupes { get; set; }

    public DbSet<UserEF> Users { get; set; }

    public DbSet<ProjectEF> Projects { get; set; }

    public DbSet<EmbeddedEF> Embeddeds { get; set; }

    public DbSet<CategoryEF> Categories { get; set; }

    public DbSet<UserGroupEF> UserGroup { get; set; }

    public DbSet<GroupCategoryEF> GroupCategory { get; set; }
    #endregion

    #region Public methods

    // Set base file path.
    public static void SetPath(string path)
    {
        Path = path;
    }
    #endregion

    #region Protected methods

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Each link row points to one group and to one user; the string "UserGroups" names the
        // collection navigation that GroupEF and UserEF must each expose.
        modelBuilder.Entity<UserGroupEF>().HasOne<GroupEF>(p1 => p1.Group).WithMany("UserGroups");
        modelBuilder.Entity<UserGroupEF>().HasOne<UserEF>(p1 => p1.User).WithMany("UserGroups");
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Static and internal, so code in the assembly can build the database file path without a
    /// context instance.
    /// </summary>
    internal static string FileSqlName4()
    {
        return PathHelper.Combiner(new string[2]
        {
                Path,
                "SerialDbSqlite.db"
        });
    }
    #endregion
}
