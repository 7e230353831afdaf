// The merge check of the cache data accesses and the pieces of their dialects, like their readable twins:
// ChangeCaptureAccess.i(), 087's IsServerVersionCompatible, the guard that 087's MySqlDataAccess and OracleConnector ask
// at the same places of MergeTable/MergeTempTable as DataAccessBase and OracleConnector ask i() (OracleDatabaseMetadata
// names it SupportsMerge at the same place): merge is usable only when the dialect writes a MERGE and the server's
// major.minor is at least the dialect's minimum; ProviderResult's BuildMergeSql and MinimumVersion, none by default, as
// 087's DataProvider (neither of 089's two fallback dialects writes one, so the check refuses, as 087's fallbacks do).
// TruncateUtf8, a text cut to a column's size (088's RealDbDataAccess.TruncateString, by characters; the row writer
// calls it Os, Manager.cs: RedshiftDataAccess cuts by UTF-8 bytes). IntervalValue.FromTimeSpan, a time of day read as a
// span (OracleDatabaseMetadata's time columns). SqlDialect, the dialect RedshiftDataAccess builds its INSERTs with:
// the PostgreSQL dialect, as 087's RedshiftDialect gives it (NpgsqlDialect.GetDialect) and 090's twin builds the same
// INSERT with RedshiftDialect.
global using SqlDialect = EvdeFen.Sql.PostgreSQLDialect;
using System;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal bool i() {
            if (StringUtil.IsNullOrEmpty(aox.BuildMergeSql("dummy", "dummy", new ItemList2<string>(), new int[0]))) {
                return false;
            }
            try {
                string minimumVersion = aox.MinimumVersion();
                if (minimumVersion == null) {
                    return false;
                }
                string[] server = Connection.ServerVersion.Split('.');
                string[] minimum = minimumVersion.Split('.');
                int serverMajor = int.Parse(server[0].Trim()), minimumMajor = int.Parse(minimum[0].Trim());
                if (serverMajor != minimumMajor) {
                    return serverMajor > minimumMajor;
                }
                // A version with no minor part falls to the catch: false.
                return int.Parse(server[1].Trim()) >= int.Parse(minimum[1].Trim());
            } catch (Exception) {
                return false;
            }
        }

        protected internal bool SupportsMerge() { return i(); }

        /// <summary>truncated holds at least one element; its first is set when the value is cut.</summary>
        public virtual string TruncateUtf8(string value, int maxLength, bool[] truncated) {
            if (value.Length > maxLength) {
                truncated[0] = true;
                return value.Substring(0, maxLength);
            }
            return value;
        }

        public string Os(string value, int maxLength, bool[] truncated) { return TruncateUtf8(value, maxLength, truncated); }
    }

    internal abstract partial class ProviderResult {
        /// <summary>The MERGE of a staged table into its target; none (null) when the database writes none.</summary>
        public virtual string BuildMergeSql(string target, string source, ItemList2<string> columns, int[] keyIndexes) { return null; }

        /// <summary>The oldest server version ("major.minor") that runs the MERGE; none by default.</summary>
        public virtual string MinimumVersion() { return null; }
    }

    internal static class IntervalValueSpans {
        extension(IntervalValue) {
            public static IntervalValue FromTimeSpan(TimeSpan span) { return new IntervalValue(span.Ticks / TimeSpan.TicksPerMillisecond); }
        }
    }
}
