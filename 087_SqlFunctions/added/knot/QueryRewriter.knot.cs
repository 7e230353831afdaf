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
	}
}
