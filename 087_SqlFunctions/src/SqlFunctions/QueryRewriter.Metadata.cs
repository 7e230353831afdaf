namespace SqlFunctions
{
	internal static partial class QueryRewriter
	{
		/// <summary>Whether the connection reads a kind of metadata ("Catalogs", "Tables", "Columns", "SPParameters", ...) for
		/// every object at once: the kind is named in its QueryFullMetadata option, as ProviderConnection2 reads it for tables
		/// and views. The metadata storages then keep one status row for the kind (null location parts) instead of one per object.</summary>
		public static bool Mp(IDataContext connection, string kind)
		{
			string[] kinds = connection.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata) as string[];
			if (kinds != null)
			{
				foreach (string k in kinds)
				{
					if (StringUtil2.ch(k, kind))
					{
						return true;
					}
				}
			}
			return false;
		}
	
		/// <summary>The names of a table's primary-key columns in their key order (the connection's primary keys of the table),
		/// as the replication picks its key column among them; the logger that the callers give is not used here.</summary>
		public static string[] GetKeyColumns(ProviderConnection2 connection, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ILogger logger)
		{
			EvdeFen.Sql.PrimaryKeyInfo[] keys = connection.GetPrimaryKeys(table.GetCatalog(), table.GetSchema(), table.GetName());
			if (keys == null)
			{
				return new string[0];
			}
			System.Collections.Generic.List<EvdeFen.Sql.PrimaryKeyInfo> sorted = new System.Collections.Generic.List<EvdeFen.Sql.PrimaryKeyInfo>(keys);
			sorted.Sort((x, y) => x.GetKeySeq().CompareTo(y.GetKeySeq()));
			return sorted.ConvertAll(k => k.GetColumnName()).ToArray();
		}

		/// <summary>The same under the name the connections call when they read a connection string or a property bag.</summary>
		public static SynchronizedHashtable e(string connectionString)
		{
			return ParseConnectionString(connectionString);
		}

		/// <summary>The permission flag of an operation name of ProviderPermissions (CacheOperations' names and flags: "all",
		/// "ddl", "insert", ... "diskio"); the default for a name it does not know.</summary>
		public static uint MM(string name, uint defaultFlag)
		{
			string[] names = { CacheOperations.AllOperationsName, CacheOperations.DdlOperationName, CacheOperations.InsertOperationName, CacheOperations.UpdateOperationName, CacheOperations.UpsertOperationName, CacheOperations.DeleteOperationName, CacheOperations.ExecuteOperationName, CacheOperations.ReplicateOperationName, CacheOperations.CacheOperationName, CacheOperations.SysConnectionPropsName, CacheOperations.SelectIntoName, CacheOperations.LoggingToFileName, CacheOperations.CreateSchemaName, CacheOperations.LocalViewDdlName, CacheOperations.DiskIoName };
			uint[] flags = { CacheOperations.AllFlags, CacheOperations.DdlFlag, CacheOperations.InsertFlag, CacheOperations.UpdateFlag, CacheOperations.UpsertFlag, CacheOperations.DeleteFlag, CacheOperations.ExecuteFlag, CacheOperations.ReplicateFlag, CacheOperations.CacheFlag, CacheOperations.SysConnectionPropsFlag, CacheOperations.SelectIntoFlag, CacheOperations.LoggingToFileFlag, CacheOperations.CreateSchemaFlag, CacheOperations.LocalViewDdlFlag, CacheOperations.DiskIoFlag };
			for (int i = 0; i < names.Length; i++)
			{
				if (string.Equals(names[i], name, System.StringComparison.OrdinalIgnoreCase))
				{
					return flags[i];
				}
			}
			return defaultFlag;
		}
}
}
