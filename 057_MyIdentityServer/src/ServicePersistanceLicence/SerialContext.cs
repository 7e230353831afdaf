/*
 * Defines the Entity Framework context for the licence database, whose file path is held in one
 * static field that every new context reads when it is constructed. The static constructor sets a
 * default file under the user data folder, and SetPath or Initialize can replace it. Initialize
 * disposes the shared context and creates a new one, which GetInstance then returns.
 * OnModelCreating sets up the join and cascade relations between the entity sets.
 */
using MyCipher.Database;
using MyFile.Data.Helper;
using MyIdentity.Server.EntityFramework;
using Microsoft.EntityFrameworkCore;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public partial class SerialContext : DbContextCipherBase
    {
        #region Properties

        /// <summary>
        /// Stays null until Initialize runs, so GetInstance returns null before that.
        /// </summary>
        private static SerialContext _serialContext = null;
        private static string _path2;
        #endregion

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
        public DbSet<ExtensionOptionEF> ExtensionOptions { get; set; }

        public DbSet<IdentityProviderEF> IdentityProviders { get; set; }
        public DbSet<ParametreIdentityProviderEF> IdentityProviderParameters { get; set; }

        /// <summary>
        /// Reads _path2 at the moment of construction, so a later path change affects only contexts
        /// created afterwards.
        /// </summary>
        public SerialContext() : base(_path2, "DATABASE_PASSWORD_PLACEHOLDER")
        {

        }
        static SerialContext()
        {
            _path2 = PathHelper.Combiner(AppParameters.PathDataUser, "Licences.db");
        }


        internal static SerialContext GetInstance()
        {
            return _serialContext;
        }
        private static void SetSerialContext(SerialContext value)
        {
            _serialContext = value;
        }
        /// <summary>
        /// Disposes any previous shared context before replacing it. A null or empty path keeps the
        /// current path. A non-empty path is stored exactly as given, without "Licences.db"
        /// appended, unlike SetPath.
        /// </summary>
        internal static void Initialize(string path)
        {
            if (GetInstance() != null)
                GetInstance().Dispose();

            if (!string.IsNullOrEmpty(path))
                _path2 = path;

            SetSerialContext(new SerialContext());
        }

        internal static string GetDataPath()
        {
            return _path2;
        }

        /// <summary>
        /// Takes a folder and appends "Licences.db". Contexts that already exist keep their old
        /// path.
        /// </summary>
        protected static void SetPath(string path)
        {
            _path2 = PathHelper.Combiner(path, "Licences.db");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The "UserGroups" and "GroupCategories" strings must match navigation names on the
            // principal entities, or model building fails.
            modelBuilder.Entity<UserGroupEF>()
               .HasOne(x => x.Group)
               .WithMany("UserGroups");

            modelBuilder.Entity<UserGroupEF>()
               .HasOne(x => x.User)
               .WithMany("UserGroups");



             modelBuilder.Entity<GroupCategoryEF>()
                .HasOne(x => x.Group)
                .WithMany("GroupCategories");

             modelBuilder.Entity<GroupCategoryEF>()
                .HasOne(x => x.Category)
                .WithMany("GroupCategories");

            modelBuilder.Entity<ExtensionOptionEF>()
               .HasOne(x => x.Extension)
               .WithMany(x => x.ExtensionOptions);

            modelBuilder.Entity<CompteEF>(ConfigureEntity);
            modelBuilder.Entity<SessionEF>(ConfigureEntity);

            // Each SessionId and each KeyValue may occur only once, so inserting a duplicate is
            // rejected.
            modelBuilder.Entity<SessionEF>(x =>
            {
                x.HasIndex(p => p.SessionId)
                    .IsUnique();
            });

            modelBuilder.Entity<SessionEF>(x =>
            {
                x.HasIndex(p => p.KeyValue)
                    .IsUnique();
            });

            modelBuilder.Entity<ParametreBaseLicenceEF>(ConfigureEntity);
            modelBuilder.Entity<ParametreIdentityProviderEF>(ConfigureEntity);


            // With no inverse navigation, deleting a group or a licence also deletes its embedded
            // rows.
            modelBuilder.Entity<EmbeddedEF>()
               .HasOne(x => x.Group)
               .WithMany()
               .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<EmbeddedEF>()
                .HasOne(x => x.Licence)
                .WithMany()
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ParametreIdentityProviderEF>()
               .HasOne(x => x.IdentityProvider)
               .WithMany(x=>x.Parametres)
               .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
