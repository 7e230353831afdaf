// The register of the queries that run for a while (cache and replication statements):
// N(statement, start) registers a query and gives its id, d(id, running) marks it running
// or, from KILL, stopped, N(id) tells whether it may go on (registered and not stopped: the page and row
// loops throw "Operation interrupted." otherwise), f(id, rows) counts the rows it wrote, C(id) removes
// it when it ends and C(connection, id) lists the registered queries for sys_querystats (null: any).
using System;
using System.Collections.Generic;

namespace ODataProvider {
    /// <summary>A registered query: id (i), connection, SQL (U), start (A), running (I), rows written (jdr).</summary>
    internal sealed class QueryStatRecord {
        public string i;
        public string ConnectionId;
        public string U;
        public DateTimeParts A;
        public bool I;
        public long jdr;
    }

    internal static class CacheKeyStore {
        private static readonly Dictionary<string, QueryStatRecord> queries = new Dictionary<string, QueryStatRecord>();

        public static string N(StatementBase statement, DateTimeParts start) {
            QueryStatRecord record = new QueryStatRecord();
            record.i = Guid.NewGuid().ToString();
            record.A = start;
            if (statement != null) {
                record.ConnectionId = statement.GetConnection() == null ? null : statement.GetConnection().GetUserConnectionId();
                record.U = statement.GetParser() == null ? null : statement.GetParser().GetOriginal();
            }
            lock (queries) queries[record.i] = record;
            return record.i;
        }

        public static void d(string id, bool running) {
            lock (queries) {
                QueryStatRecord record;
                if (queries.TryGetValue(id, out record)) record.I = running;
            }
        }

        public static bool N(string id) {
            lock (queries) {
                QueryStatRecord record;
                return queries.TryGetValue(id, out record) && record.I;
            }
        }

        public static void f(string id, long rows) {
            lock (queries) {
                QueryStatRecord record;
                if (queries.TryGetValue(id, out record)) record.jdr += rows;
            }
        }

        public static void C(string id) {
            lock (queries) queries.Remove(id);
        }

        public static List<QueryStatRecord> C(string connectionId, string id) {
            List<QueryStatRecord> list = new List<QueryStatRecord>();
            lock (queries) {
                foreach (QueryStatRecord record in queries.Values) {
                    if ((connectionId == null || connectionId == record.ConnectionId) && (id == null || id == record.i)) list.Add(record);
                }
            }
            return list;
        }
    }
}
