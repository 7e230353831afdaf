namespace OAuthClient
{
    using System.Collections.Generic;

    // 087's CacheEntry: a registered query: id (n), owner connection, SQL (V), start (jds), running (w), affected rows (L).
    internal sealed class QueryStatRecord
    {
        public string n;
        public string OwnerName;
        public string V;
        public DateParser jds;
        public bool w;
        public long L;

        // 087's CacheEntry.Clone
        public QueryStatRecord Clone()
        {
            return (QueryStatRecord)this.MemberwiseClone();
        }
    }

    // 087's ConnectionRegistry: the process-wide register of running queries that sys_querystats lists (empty until fed).
    internal static class QueryStatsSource
    {
        private static readonly Dictionary<string, QueryStatRecord> entries = new Dictionary<string, QueryStatRecord>();

        // 087's ConnectionRegistry.GetOrRegisterId (by record)
        public static string Add(QueryStatRecord record)
        {
            lock (entries)
            {
                entries[record.n] = record;
            }
            return record.n;
        }

        // 087's ConnectionRegistry.Remove
        public static void Remove(string id)
        {
            lock (entries)
            {
                entries.Remove(id);
            }
        }

        // 087's ConnectionRegistry.FindEntries: copies of the entries of the owner (null: any) and id (null or empty: any).
        public static QueryStatRecord[] j(string ownerName, string id)
        {
            List<QueryStatRecord> result = new List<QueryStatRecord>();
            lock (entries)
            {
                foreach (QueryStatRecord entry in entries.Values)
                {
                    if ((ownerName == null || StringHelper.i(ownerName, entry.OwnerName)) && (string.IsNullOrEmpty(id) || id == entry.n))
                    {
                        result.Add(entry.Clone());
                    }
                }
            }
            return result.ToArray();
        }
    }
}
