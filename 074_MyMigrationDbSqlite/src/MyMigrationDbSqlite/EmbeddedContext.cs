/*
 * Points an Entity Framework context at a database file whose folder comes from the static
 * EmbeddedPathSettings. It exposes EmbeddedLogEF rows through Logs.
 */
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using MyMigrationEntities.Embedded;

namespace MyMigrationDbSqlite
{
	public sealed partial class EmbeddedContext : DbContextBase
	{
		//---------------------------------------------------------------------
		#region Properties Context
		private protected override string GetDataSource()
		{
			// The shared static value is read on every call, so a path set through SetPath applies
			// to every instance afterward.
			return PathHelper.Combiner(EmbeddedPathSettings.Value, "C_Security_Embedded_HDPS");
		}
		#endregion

		//---------------------------------------------------------------------
		#region Properties
		public static void SetPath(string path)
		{
			EmbeddedPathSettings.Value = path;
		}

		public DbSet<EmbeddedLogEF> Logs { get; set; }
		#endregion

		//---------------------------------------------------------------------
		#region Constructors
		public EmbeddedContext() : base()
		{

		}
		#endregion
	}
}
