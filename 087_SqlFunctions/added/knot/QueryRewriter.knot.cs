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
}
}
