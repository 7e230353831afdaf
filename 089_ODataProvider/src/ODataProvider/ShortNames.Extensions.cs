// Short names that callers use on classes which declare the member under a readable name,
// each known by its arguments and what it gives: BulkRowsManager.S(name), the data access of a
// temporary table (GetDataAccessByName), and S(), the columns of LastResultInfo (GetResultColumns);
// AccessMode.E and v, the mode name of an insert and of an update (BatchWriteValidator reads
// the null and empty value modes of operation 1, INSERT, and 2, UPDATE, as IGNOREININSERT, ...); and
// FilterRule.m(), the wait a retry rule sets; CacheSettings.f, the in-memory database of the connection's
// temporary tables (GetDatabase), which the batch manager writes to; TempTableStore.i, the count of the
// rows a temporary table holds (a batch table without rows is skipped); ValueConverter2.t, a value as a
// date (GetValueAsMIRORELDateTime, the converter's one member of that signature: null when it is none);
// StoredProcedureParameterCollection.Size and AddParameter, the count and the adding of a parameter (its
// list's t and g, as its own GetParameterAt is f); QueryState.g(table, parser, result), the result a
// query leaves for LastResultInfo (SetResultSources; 088's QueryExecutor3 records it at the same step).
namespace ODataProvider {
    internal static class ShortNameExtensions {
        public static EvdeFen.Sql.IDataAccess S(this BulkRowsManager manager, string name) { return manager.GetDataAccessByName(name); }

        public static ItemList2<EvdeFen.Sql.ColumnInfo> S(this BulkRowsManager manager) { return manager.GetResultColumns(); }

        public static string E(this AccessMode mode) { return mode.GetInsertModeName(); }

        public static InMemoryDataAccess f(this CacheSettings settings) { return settings.GetDatabase(); }

        public static int i(this TempTableStore store) { return store.m().Count; }

        public static void g(this QueryState state, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.IResultSet result) { state.SetResultSources(table, parser, result); }

        public static int Size(this StoredProcedureParameterCollection parameters) { return parameters.t(); }

        public static void AddParameter(this StoredProcedureParameterCollection parameters, EvdeFen.Sql.SpParameterInfo parameter) { parameters.g(parameter); }

        public static DateTimeParts t(this ValueConverter2 converter, object value, DateTimeParts defaultValue) { return converter.GetValueAsMIRORELDateTime(value, defaultValue); }

        public static string v(this AccessMode mode) { return mode.GetUpdateModeName(); }
    }
}

namespace ODataProvider {
    internal partial class FilterRule {
        /// <summary>The wait before a retry that the rule sets (A(int)), -1 when unset: the retrying executors wait that long.</summary>
        public int m() { return waitTime; }
    }
}

namespace ODataProvider {
    /// <summary>A result that knows how many rows it holds (PagedResultSet2; SubQueryValueSet counts a page's rows by it).</summary>
    internal interface IRowCounted {
        int GetRowCount();
    }
}
