using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The SQLite back end over Microsoft.Data.Sqlite that ConnectionFactory makes when Mg.f(providerName) holds: 087's
	/// SqliteDialect, at the same place of 087's DataAccessFactory (after SingleStore, before the C# SQLite client, 088's
	/// SqliteProvider, from which it derives as 087's derives from SqliteDatabaseProvider), member for member.
	/// </summary>
	internal sealed class Mg : SqliteProvider
	{
		public Mg(EvdeFen.Sql.IDataConnection connection) : base(connection)
		{
		}

		// The columns from PRAGMA table_info, read as the base reads its schema rows (cid, name, notnull, pk).
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), columnLogLevel);
			// Single quotes are doubled so a name like O'Hara stays inside the literal.
			string sql = "PRAGMA table_info('" + (table == null ? null : table.Replace("'", "''")) + "')";
			TableReader reader = ExecuteSimpleQuery(sql, (QueryParameterCollection)null);
			return ReadColumnInfos(reader, new ItemList2<string>(), catalog, schema, table);
		}

		public override string ProviderName()
		{
			return "DotNetCoreSqlite";
		}

		// The tables of sqlite_master, without SQLite's own sqlite_ tables.
		protected internal override TableInfo[] GetTableInfos(string catalog, string schema, bool includeViews)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking getTables({0}, {1})", new string[] { catalog, schema }), infoLogLevel);
			string sql = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'";
			TableReader reader = ExecuteSimpleQuery(sql, (QueryParameterCollection)null);
			return ReadTables(reader, catalog, schema, includeViews);
		}

		// 087's IsSqliteProvider.
		public static bool f(string providerName)
		{
			return !StringUtil.IsNullOrEmpty(providerName) && (StringUtil.ContainsIgnoreCase(providerName, "sqlite") || StringUtil.ContainsIgnoreCase(providerName, "Microsoft.Data.Sqlite"));
		}

		// The arguments are ignored: the Microsoft.Data.Sqlite provider (087's DataProvider.GetProvider, 088's AssemblyLoader.Load as SqliteProvider calls it).
		protected internal override AssemblyLoader CreateDialect(string providerName, string connectionString, KeyValueMap<string, string> properties)
		{
			return AssemblyLoader.Load("Microsoft.Data.Sqlite");
		}
	}
}
