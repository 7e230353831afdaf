/*
 * Defines an Entity Framework context over accounts, licences, sessions, users, groups, projects,
 * categories and their join tables. The static SerialPathSettings holds its folder. SetPath writes
 * that folder and BuildDataPath reads it, so every instance shares one path.
 */
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using MyMigrationEntities.Serial;

namespace MyMigrationDbSqlite
{
	public partial class SerialContext : DbContextBase
	{
		//---------------------------------------------------------------------
		#region Properties Context
		private protected override string GetDataSource()
		{
			return BuildDataPath();
		}
		#endregion

		//---------------------------------------------------------------------
		#region Properties
		public static void SetPath(string path)
		{
			SerialPathSettings.Value = path;
		}

		/// <summary>
		/// This is internal and static so code in this assembly can get the database path without
		/// creating a context. GetDataSource delegates here.
		/// </summary>
		internal static string BuildDataPath()
		{
			return PathHelper.Combiner(SerialPathSettings.Value, "Serial_HDPS");
		}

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

		//---------------------------------------------------------------------
		#region Methods Override
		protected override void OnModelCreating(ModelBuilder modelBuilder)
		{
			// Both relationships of UserGroupEF name a "_userGroups" navigation by string, so EF
			// finds it by member name. Renaming that member on the group or user entity breaks the
			// mapping.
			modelBuilder.Entity<UserGroupEF>()
				.HasOne(a => a.Group)
				.WithMany("_userGroups");

			modelBuilder.Entity<UserGroupEF>()
				.HasOne(a => a.User)
				.WithMany("_userGroups");
		}
		#endregion

		//---------------------------------------------------------------------
		#region Constructors
		public SerialContext() : base()
		{

		}
		#endregion
	}
}
