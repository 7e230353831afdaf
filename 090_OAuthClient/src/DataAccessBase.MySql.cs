using System;
using System.Text;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal partial class ConnectionSettings7
	{
		// 087's ProviderOptions.UseNativeParameters, AllowNullDates and LoadMode; U and I are the two load modes
		// MySqlDataAccess and PostgreSqlProvider set (087's ModeSimple and ModeExtended; no code here reads aps).
		public bool B, R;
		public int aps;
		public static readonly int U = 1, I = 2;
	}

	internal abstract partial class DataAccessBase
	{
		// 087's FetchFlag2 and ConnectionIdNumber/GetConnectionId: a connection flag that asks for the foreign-key origins of columns.
		public static readonly int h = 2;
		protected internal int ConnectionIdNumber;
		public int V() => ConnectionIdNumber;

		// No 087 values (the lock kinds of LockTables): amj a shared (read) lock, amk an exclusive (write) lock.
		public static readonly int amj = 1, amk = 2;

		// No 087 twin: the log level of the lock, unlock and commit statements MySqlDataAccess and PostgreSqlProvider run (debug).
		public static readonly int amv = amf;

		// 087's RebuildOptions as MySqlDataAccess quotes names with it.
		protected internal RebuildOptions IdentifierQuoter => BuildOptions;

		// 087's TruncateTable under MySqlDataAccess's and PostgreSqlProvider's name.
		protected internal static SqlTable IU(SqlTable table, int maxLength) => Id(table, maxLength);

		// 087's ExecuteNonQuery with the statement logged at the given level when log is set.
		protected internal void O(SQLQuery query, QueryParameterCollection parameters, int behavior, int level, bool log)
		{
			if (log) Y("Invoking executeNonQuery. SQL: " + query.GetQuery().GetOriginal(), level);
			i(query, parameters, behavior);
		}

		// 087's GetSysConnectionInfo of MySqlDataAccess: QuerySysConnectionInfo.
		protected internal string[] UL() => GetDefaultCatalogAndSchema();

		// 087's ReadSchemas over sys_schemas (MySqlDataAccess's GetSchemas): the schemas of the catalog, each once.
		protected internal SchemaInfo[] hI(string catalog)
		{
			return r(H("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas", null), catalog);
		}

		// 087's ReadSchemas: the schemas of the reader's rows in the catalog, each once.
		protected internal SchemaInfo[] r(RecordReader reader, string catalog)
		{
			ItemList<SchemaInfo> schemas = new ItemList<SchemaInfo>();
			while (reader.E())
			{
				string rowCatalog = GetCatalogName(reader), schema = GetSchemaName(reader);
				if (catalog != null && !StringUtil2.kC(catalog, rowCatalog)) continue;
				if (!schemas.Exists(x => StringUtil2.kC(x.GetCatalogName(), rowCatalog) && StringUtil2.kC(x.GetSchemaName(), schema))) schemas.Add(new SchemaInfo(rowCatalog, schema, null));
			}
			Y("Success getSchemas. Count:" + schemas.Count, amf);
			return schemas.ToArray();
		}

		// 087's WHERE clause of the sys_ tables: each given name as a parameter.
		private static string SysFilter(string select, QueryParameterCollection parameters, params string[] columnsAndValues)
		{
			StringBuilder sql = new StringBuilder(select);
			bool first = true;
			for (int n = 0; n < columnsAndValues.Length; n += 3)
			{
				if (columnsAndValues[n + 2] == null) continue;
				sql.Append(first ? " WHERE " : " AND ").Append(columnsAndValues[n]).Append(" = @").Append(columnsAndValues[n + 1]);
				parameters.Add(new QueryParameter(columnsAndValues[n + 1], columnsAndValues[n + 2]));
				first = false;
			}
			return sql.ToString();
		}

		// 087's ReadEvdeFenPrimaryKeys: the rows of sys_primarykeys.
		protected internal PrimaryKeyInfo[] P(string catalog, string schema, string table)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			ItemList<PrimaryKeyInfo> keys = new ItemList<PrimaryKeyInfo>();
			try
			{
				RecordReader reader = H(SysFilter("SELECT CatalogName, SchemaName, TableName, ColumnName, KeySeq, KeyName FROM sys_primarykeys", parameters, "CatalogName", "catalog", catalog, "SchemaName", "schema", schema, "TableName", "table", table), parameters);
				while (reader.E()) keys.Add(new PrimaryKeyInfo((short)reader.W("KeySeq"), reader.q("KeyName"), reader.q("CatalogName"), reader.q("SchemaName"), reader.q("TableName"), reader.q("ColumnName"), null));
			}
			catch (Exception ex)
			{
				throw hL(StringUtil2.wZ(ex));
			}
			Y("Success getEvdeFenPrimaryKeyInfos. Count:" + keys.Count, amf);
			return keys.ToArray();
		}
	
		// 087's ReadEvdeFenForeignKeys: the rows of sys_foreignkeys, kind 1 the keys the table imports, else those that refer to it.
		protected internal ForeignKeyInfo[] o(string catalog, string schema, string table, int kind)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			ItemList<ForeignKeyInfo> keys = new ItemList<ForeignKeyInfo>();
			string prefix = kind == 1 ? "" : "Referenced";
			string sql = SysFilter("SELECT CatalogName, SchemaName, TableName, ColumnName, PrimaryKeyName, ForeignKeyName, ReferencedCatalogName, ReferencedSchemaName, ReferencedTableName, ReferencedColumnName, KeySeq, ForeignKeyType FROM sys_foreignkeys", parameters, prefix + "CatalogName", "catalog", catalog, prefix + "SchemaName", "schema", schema, prefix + "TableName", "table", table);
			sql += (parameters.Size() == 0 ? " WHERE " : " AND ") + "ForeignKeyType = '" + (kind == 1 ? "FOREIGNKEY_TYPE_IMPORT" : "FOREIGNKEY_TYPE_EXPORT") + "'";
			try
			{
				RecordReader reader = H(sql, parameters);
				while (reader.E())
				{
					keys.Add(new ForeignKeyInfo((short)reader.W("KeySeq"), reader.q("ReferencedCatalogName"), reader.q("ReferencedSchemaName"), reader.q("ReferencedTableName"), reader.q("ReferencedColumnName"), reader.q("CatalogName"), reader.q("SchemaName"), reader.q("TableName"), reader.q("ColumnName"), reader.q("PrimaryKeyName"), reader.q("ForeignKeyName"), 7, null));
				}
			}
			catch (Exception ex)
			{
				throw hL(StringUtil2.wZ(ex));
			}
			Y("Success getEvdeFenForeignKeyInfos. Count:" + keys.Count, amf);
			return keys.ToArray();
		}

		// 087's IsServerVersionCompatible: the dialect builds a merge and the server is at least its minimum version.
		protected internal bool a()
		{
			if (StringUtil2.Tk(anp.BuildMergeSql("dummy", "dummy", new ItemList<string>(), new int[0]))) return false;
			try
			{
				string minimum = anp.MinimumVersion();
				if (minimum == null) return false;
				string[] server = anr.ServerVersion.Split('.'), required = minimum.Split('.');
				int serverMajor = int.Parse(server[0]), requiredMajor = int.Parse(required[0]);
				return serverMajor > requiredMajor || serverMajor == requiredMajor && int.Parse(server[1]) >= int.Parse(required[1]);
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	internal partial class ConnectionTarget
	{
		// 087's DataProvider.BuildMergeSql and MinimumVersion: none for a named provider.
		public virtual string BuildMergeSql(string target, string source, ItemList<string> columns, int[] keyIndexes) => null;
		public virtual string MinimumVersion() => null;
	}
}
