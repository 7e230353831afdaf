/*
 * Database context holding account, licence, session, group, user, project, category and link
 * tables, with file path and password supplied through DbContextCipherBase overrides in the same
 * way as the other contexts. OnModelCreating wires the UserGroupEF links, applies stored builder
 * actions to several entities and sets cascading deletes for EmbeddedEF. SetPath must be called
 * before FilePath is read.
 */
using MyMigrationEntities.Serial;
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using GalroVik;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using MyMigrationEntities.Embedded;
using Microsoft.EntityFrameworkCore.Sqlite;
using GalroVik.FW;

namespace MyMigrationDbSqliteCipher
{
    public sealed class SerialContextCipher : DbContextCipherBase
    {
        #region ctor
        private protected override string PasswordTrimed
        {
            get => (string)Dbg.Ins().CallingStaticMethod(GetType().FullName, "O", this);
        }
        private protected override string FilePath
        {
            // Joins the static directory from SetPath with a name taken from Dbg.Ins()._Mpt; the
            // key differs from the other contexts, so each context gets its own file name.
            get { return PathHelper.Combiner(PathReg, Dbg.Ins()._Mpt[-1188140610]); }
        }

        public static void SetPath(string path)
        {
            PathReg = path;
        }
        /// <summary>
        /// Runs once before the type is first used, storing a fixed string in the Dbg instance
        /// under the key o[0] returns.
        /// </summary>
        static SerialContextCipher() { var o = Dbg.Ins(); o.ListeNoms(); o[o[0]] = "Q*Q"; }
        public SerialContextCipher()
        {
        }
        #endregion ctor

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {

            // UserGroupEF is the join between users and groups; each of its two links names the
            // collection on the other side with a string from _Mpt.
            modelBuilder.Entity<UserGroupEF>().HasOne(x => x.Group).WithMany(Dbg.Ins()._Mpt[-1188139111]);
            modelBuilder.Entity<UserGroupEF>().HasOne(x => x.User).WithMany(Dbg.Ins()._Mpt[-1188139111]);
            // These overloads take a builder action, so each _Mpv entry configures the entity it
            // is passed to.
            modelBuilder.Entity<CompteEF>(vfi.Ins()._Mpv[-1188140565]);
            // SessionEF gets three separate builder actions, and each one adds to the same entity
            // configuration.
            modelBuilder.Entity<SessionEF>(vfi.Ins()._Mpv[-1188140609]);
            modelBuilder.Entity<SessionEF>(vfi.Ins()._Mpv[-1188140714]);
            modelBuilder.Entity<SessionEF>(vfi.Ins()._Mpv[-1188140706]);
            modelBuilder.Entity<ParametreBaseLicenceEF>(vfi.Ins()._Mpv[-1188140750]);
            // WithMany() has no inverse collection, and cascading means that deleting a group or a
            // licence also deletes the EmbeddedEF rows that point to it.
            modelBuilder.Entity<EmbeddedEF>().HasOne(x => x.Group).WithMany().OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<EmbeddedEF>().HasOne(x => x.Licence).WithMany().OnDelete(DeleteBehavior.Cascade);
        }

        #region table
        public DbSet<CompteEF> Comptes { get; set; }
        public DbSet<LicenceEF> Licences { get; set; }
        public DbSet<ParametreBaseLicenceEF> Parametres { get; init; }
        public DbSet<SessionEF> Sessions { get; init; }
        public DbSet<ExtensionEF> Extensions { get; init; }
        public DbSet<GroupEF> Groupes { get; init; }
        public DbSet<UserEF> Users { get; init; }
        public DbSet<ProjectEF> Projects { get; init; }
        public DbSet<EmbeddedEF> Embeddeds { get; init; }
        public DbSet<CategoryEF> Categories { get; init; }
        public DbSet<UserGroupEF> UserGroup { get; init; }
        public DbSet<GroupCategoryEF> GroupCategory { get; init; }
        #endregion table

    }
}
