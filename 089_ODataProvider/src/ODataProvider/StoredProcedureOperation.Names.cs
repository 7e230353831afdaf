// The members that src/ODataProvider/ODataProvider0.cs (StoredProcedureOperation, the run of a stored procedure
// as an OData request) calls under readable names on existing 089 types, each joined to the built
// member of the same work.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        /// <summary>The table of the name through the context's connection: N (ODataRequestBuilder.GetTableInfo's K(connection, table, strict)).</summary>
        public static TableInfo GetTable(IStreamContext context, string table, bool strict) { return N(context, table, strict); }

        /// <summary>The columns of the table of the name as a set: W over the context's connection, as UpdateEntity reads a navigation's reference table.</summary>
        public static ColumnSet GetColumnSet(IStreamContext context, string table) { return W(ConnectionOf(context), table); }

        /// <summary>The columns of the table as a set through the context's connection: Q (ODataRequestBuilder reads the statement's table so).</summary>
        public static ColumnSet GetColumnSet(IStreamContext context, string catalog, string schema, string table) { return Q(context, catalog, schema, table); }
    }

    internal sealed partial class ColumnSet {
        /// <summary>The number of columns: Size.</summary>
        public int GetCount() { return Size(); }

        /// <summary>Whether the column at index is a key: B.</summary>
        public bool IsKey(int i) { return B(i); }

        /// <summary>The column at index: S.</summary>
        public ColumnInfo GetColumn(int i) { return S(i); }

        /// <summary>The column of the name: u.</summary>
        public ColumnInfo GetColumn(string name) { return u(name); }

        /// <summary>Whether the set holds a column of the name: y.</summary>
        public bool HasColumn(string name) { return y(name); }
    }

    internal static class StoredProcedureParameterNames {
        /// <summary>The number of parameters: t(), as its Size (ShortNames.Extensions.cs).</summary>
        public static int GetCount(this StoredProcedureParameterCollection parameters) { return parameters.t(); }
    }

    partial class ODataConnection2 {
        /// <summary>Each operation of the comma list must be allowed, else the error names the operation: CheckPermission
        /// (088's twin ProviderConnection.CheckPermissions(operations, operationName), called in the same form).</summary>
        public void ValidateOperation(string operations, string operationName) { CheckPermission(operations, operationName); }
    }

    public static partial class StringUtil {
        /// <summary>A key name in a key predicate, escaped: Nw (ODataRequestBuilder writes Nw(keyName) + "=" + keyValue for keys of more than one part).</summary>
        public static string EncodeName(string name) { return Nw(name); }

        /// <summary>The text lower-cased, as Normalize(key) (NU); the flag, true at its one call, is not shown by any caller and is not read.</summary>
        public static string Normalize(string text, bool flag) { return NU(text); }

        /// <summary>The items of a comma list, trimmed (NU(text, ","), as CheckPermission splits its list; ProcedureParameterWriter writes other:values comma-joined).</summary>
        public static string[] Split(string text) { return NU(text, ","); }
    }
}
