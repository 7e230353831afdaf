namespace OAuthClient
{
    using System.Collections.Generic;
    using EvdeFen.Sql;

    internal abstract partial class IConnection
    {
        private static HashSet<string> sqlCapabilities;

        // 087's ProviderConnection2.IsFeatureEnabled: whether the provider's SQL capability list (ProviderInfo.GetAuthProperties, sys_sqlinfo's SQL_CAP) names the feature.
        public bool LU(string feature)
        {
            if (sqlCapabilities == null)
            {
                sqlCapabilities = new HashSet<string>(ProviderInfo.GetAuthProperties().Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
            }
            return sqlCapabilities.Contains(feature);
        }

        // 087's ProviderConnection2.GetStringOption
        public string by(DbOptions option, string fallback) { return this.GetDbOptionText(option, fallback); }

        // 087's ProviderConnection2.GetOptionString, as GetOptionText (src/OAuthHandler.States.cs)
        public string Sc(DbOptions option) { return this.GetOptionText(option); }

        // 087's ProviderConnection2.GetStringArrayOption
        public string[] bw(DbOptions option, string[] fallback) { return this.GetDbOptionList(option, fallback); }

        // 087's ProviderConnection2.QueryTableInfos: the tables of the chain of the given types (null: all), sorted when the options ask it.
        public TableInfo[] S(string catalog, string schema, string table, string[] types, TableFetchOptions options)
        {
            InternalTableResolver tables = new InternalTableResolver(this.GetDataAccess().GetTables(catalog, schema, table, types));
            if (options != null && options.j)
            {
                tables.Sort();
            }
            return tables.o().ToArray();
        }

        // 087's ProviderConnection2.GetCacheSettings: the cache settings of the connection string.
        public ReplicationOptions ft() { return ReplicationOptions.Create(this); }
    }

    // 087's ReplicationOptions, the part the sync status reader reads: the cache and status databases and the status key column.
    internal sealed class ReplicationOptions
    {
        public string CacheProvider;
        public string CacheConnection;
        public string CacheStatusProvider;
        public string CacheStatusConnection;
        public string StatusIdentifier = "_id";

        // 087's ReplicationOptions.Create over the connection's properties (StatusIdentifier from the CacheOptions group).
        public static ReplicationOptions Create(IConnection connection)
        {
            ReplicationOptions result = new ReplicationOptions();
            result.CacheProvider = connection.GetConnectionProperty("CacheProvider");
            if (StringUtil2.Tk(result.CacheProvider))
            {
                result.CacheProvider = connection.GetConnectionProperty("CacheDriver");
            }
            result.CacheConnection = connection.GetConnectionProperty("CacheConnection");
            result.CacheStatusProvider = connection.GetConnectionProperty("CacheStatusProvider");
            result.CacheStatusConnection = connection.GetConnectionProperty("CacheStatusConnection");
            string cacheOptions = connection.GetConnectionProperty("CacheOptions");
            if (!StringUtil2.Tk(cacheOptions))
            {
                foreach (string entry in cacheOptions.Split(','))
                {
                    int at = entry.IndexOf('=');
                    if (at > 0 && StringHelper.i(entry.Substring(0, at).Trim(), "StatusIdentifier"))
                    {
                        result.StatusIdentifier = entry.Substring(at + 1).Trim();
                    }
                }
            }
            return result;
        }
    }

    public static partial class StringUtil2
    {
        // 087's StringUtil2.gc: a LIKE pattern as GlobMatcher's wildcards.
        public static string nk(string like) { return SqlFunctions.StringUtil2.gc(like); }

        // 087's StringUtil2.Qa: a resource of this assembly's resource set of the given base name.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object EV(string baseName, string name) { return SqlFunctions.StringUtil2.Qa(baseName, name); }
    }
}
