/*
 * Points an Entity Framework context at a database file whose folder comes from the static
 * UserProjectPathSettings. It exposes UserProject and ParametreBaseUser rows.
 */
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using MyMigrationEntities.UserProject;

namespace MyMigrationDbSqlite
{
	public sealed partial class UserProjectContext : DbContextBase
	{
		//---------------------------------------------------------------------
		#region Properties Context
		private protected override string GetDataSource()
		{
			return PathHelper.Combiner(UserProjectPathSettings.Value, "C_Security_UserProject_HDP");
		}
		#endregion

		//---------------------------------------------------------------------
		#region Properties
		public static void SetPath(string path)
		{
			// This writes a static value, so the path changes for every UserProjectContext that
			// reads it later in GetDataSource.
			UserProjectPathSettings.Value = path;
		}

		public DbSet<UserProject> UserProjet { get; set; }
		public DbSet<ParametreBaseUser> Parametres { get; set; }
		#endregion

		//---------------------------------------------------------------------
		#region Constructors
		public UserProjectContext() : base()
		{

		}
		#endregion
	}
}
