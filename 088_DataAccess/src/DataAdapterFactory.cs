using System.Data.Common;

namespace DataAccess
{
	/// <summary>SqliteProvider's data adapter source, 087's SqliteConnectionFactory.H at SqliteDatabaseProvider's same place: the
	/// registered factory of the Community.CsharpSqlite provider, null where none is registered.</summary>
	internal sealed class DataAdapterFactory
	{
		public static readonly DataAdapterFactory Instance = new DataAdapterFactory();

		public DbDataAdapter CreateDataAdapter()
		{
			DbProviderFactory factory;
			return DbProviderFactories.TryGetFactory("Community.CsharpSqlite.SQLiteClient", out factory) ? factory.CreateDataAdapter() : null;
		}
	}
}
