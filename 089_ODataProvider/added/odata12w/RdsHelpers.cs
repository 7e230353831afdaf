// Written on 2026-12-14 (odata12w): members RdsConnection calls under names that its twin 087's SchemaConnection calls
// at the same places under others (in brackets), mapped to what this driver holds or written as the twin does.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>A script's resolved path, else its name (087's StringUtil2.cB(location.FilePath, json)).</summary>
        public static string ResolvePath(string path, string defaultValue) { return string.IsNullOrEmpty(path) ? defaultValue : path; }

        /// <summary>A table name as the key of the ReplicationSkipGetDeleted set (087's gx).</summary>
        public static string ToLowerKey(string s) { return s == null ? null : s.ToLowerInvariant(); }

        /// <summary>The output folder made on demand (StringUtil.y).</summary>
        public static void CreateDirectory(string folder) { y(folder); }

        /// <summary>The configured test operation's instance (087's Qz).</summary>
        public static object CreateInstance(Type type) { return Activator.CreateInstance(type); }
    }

    public partial class DataRow2 {
        /// <summary>A field's value replaced (087's pU at the same place, SetText).</summary>
        public void SetField(string name, string value) { Lc(name, value); }
    }

    internal sealed partial class TableInfoList {
        public int GetCount() { return t(); }
    }

    internal static class ResultFactoryExtensions {
        /// <summary>A result of the given columns and rows (ResultFactory.Create, 087's ResultSetBuilder at the same place).</summary>
        public static ResultFactory SetResult(this ResultFactory factory, ColumnInfo[] columns, ItemList<ObjectList> rows) { return factory.Create(columns, rows); }
    }
}
