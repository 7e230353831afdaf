// Members RdsConnection calls under names that its twin 087's SchemaConnection calls
// at the same places under others (in brackets), mapped to what this driver holds or written as the twin does.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>A script's resolved path, else its name (087's StringUtil2.cB(location.FilePath, json)).</summary>
        public static string ResolvePath(string path, string defaultValue) { return Tf(path, defaultValue); }

        /// <summary>A table name as the key of the ReplicationSkipGetDeleted set (087's gx).</summary>
        public static string ToLowerKey(string s) { return NU(s); }

        /// <summary>Whether a table type is in the list of types asked for (StringUtil.Contains ignoring case).</summary>
        public static bool ContainsIgnoreCase(string[] list, string s) { return Contains(list, s, true); }

        /// <summary>The output folder made on demand (StringUtil.y).</summary>
        public static void CreateDirectory(string folder) { y(folder); }

        /// <summary>The configured test operation's instance (087's Qz).</summary>
        public static object CreateInstance(Type type) { return Activator.CreateInstance(type); }
    }

    public partial class DataRow2 {
        /// <summary>A field's value replaced (087's pU at the same place, SetText).</summary>
        public void SetField(string name, string value) { Lc(name, value); }

        /// <summary>A field's value at an index (Lq).</summary>
        public string GetFieldValue(string name, int index) { return Lq(name, index); }
    }

    internal sealed partial class TableInfoList {
        public int GetCount() { return t(); }
    }

    internal static class ResultFactoryExtensions {
        /// <summary>A result of the rows affected (ResultFactory.H).</summary>
        public static ResultFactory SetResult(this ResultFactory factory, int rowsAffected) { return factory.H(rowsAffected); }

        /// <summary>A result of the given columns and rows (ResultFactory.Create, 087's ResultSetBuilder at the same place).</summary>
        public static ResultFactory SetResult(this ResultFactory factory, ColumnInfo[] columns, ItemList<ObjectList> rows) { return factory.Create(columns, rows); }
    }
}

namespace ODataProvider {
    /// <summary>What a table's schema file check finds (087's ProbeResult): the table's own script (UpToDate: nothing to
    /// generate), the columns script, or the data script.</summary>
    internal enum SchemaFileState {
        DataScript = 0,
        ColumnsScript = 1,
        UpToDate = 2
    }

    internal static partial class EdmTypeMapper {
        /// <summary>A table name without its #Cache, #Deleted or #Temp suffix (087's SqlMetadataHelpers.GetBaseTableName).</summary>
        public static string GetBaseTableName(string table) { return EvdeFen.Sql.SqlTypeTable.BaseTableName(table); }

        /// <summary>A procedure parameter from its script row (087's SqlMetadataHelpers.CreateProcedureParameter): direction
        /// IN/INPUT 1, INOUT 2, OUT/OUTPUT 4, RESULT_COLUMN 6, else 0 (case ignored, the reading of its StringHelper.n, held by no built part); a blank type is string; sizes by TypeNameResolver.A.</summary>
        public static SpParameterInfo CreateParameterInfo(string catalog, string schema, string procedure, string name, string direction, bool isNullable, bool isRequired, string dataType, string columnSize, string scale, string description, int ordinal, ItemList2<string> extraInfo) {
            int kind = 0;
            if (direction != null) {
                string d = direction.ToUpperInvariant();
                kind = d == "IN" || d == "INPUT" ? 1 : d == "OUT" || d == "OUTPUT" ? 4 : d == "INOUT" ? 2 : d == "RESULT_COLUMN" ? 6 : 0;
            }
            if (string.IsNullOrEmpty(dataType)) {
                dataType = "string";
            }
            int code = m(dataType);
            int[] sizes = TypeNameResolver.A(code, columnSize, scale);
            return new SpParameterInfo(ordinal, "[" + catalog + "][" + schema + "][" + procedure + "][@" + name + "]", catalog, schema, procedure, name, kind, code, sizes[0], sizes[1], sizes[2], isNullable, isRequired, EdmTypeMapper2.GetSimpleTypeName(code), description, extraInfo);
        }

        /// <summary>A type name's code (087's TypeNameToCode at the same place; m reads the names).</summary>
        public static int GetDataType(string typeName) { return m(typeName); }

        /// <summary>087's GetBinaryTypeCode: "binary:RAW" 2, "binary:STREAM" 3, other binary types 1 (base64), else 0.</summary>
        public static int GetBinaryDataType(string typeName) {
            if (typeName.Length > 6 && string.Compare("binary", 0, typeName, 0, 6, StringComparison.OrdinalIgnoreCase) == 0) {
                string kind = typeName.Length > 7 ? typeName.Substring(7).ToUpper() : "";
                return kind == "RAW" ? 2 : kind == "STREAM" ? 3 : 1;
            }
            return 0;
        }

        /// <summary>087's SqlMetadataHelpers.ResolveTableAccess: a deleted table gives DataScript, the table's .rsd in the
        /// location or the embedded scripts UpToDate, then the columns script, then sys_data; anything else UpToDate.</summary>
        public static SchemaFileState GetSchemaState(string location, SchemaScriptManager scripts, string tableName) {
            if (!string.IsNullOrEmpty(tableName) && EvdeFen.Sql.SqlUtilities.IsDeletedTable(tableName)) {
                return SchemaFileState.DataScript;
            }
            bool hasLocation = !string.IsNullOrEmpty(location);
            bool Has(string file) { return hasLocation && StringUtil.PathExists(StringUtil.Combine(location, file)) || scripts.Contains(file); }
            if (!string.IsNullOrEmpty(tableName) && Has(tableName + ".rsd")) {
                return SchemaFileState.UpToDate;
            }
            if (Has("sys_tablecolumns.rsd")) {
                return SchemaFileState.ColumnsScript;
            }
            if (Has("sys_data.rsd")) {
                return SchemaFileState.DataScript;
            }
            return SchemaFileState.UpToDate;
        }
    }
}

namespace ODataProvider {
    internal static partial class HashUtil {
        /// <summary>The name of an unnamed index (087's QueryRewriter.v): CATALOG_SCHEMA_TABLE_COLUMN_INDEX, dots as "_".</summary>
        public static string BuildIndexName(string catalog, string schema, string table, string column) {
            System.Text.StringBuilder name = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(catalog)) name.Append(catalog).Append('_');
            if (!string.IsNullOrEmpty(schema)) name.Append(schema).Append('_');
            name.Append(table).Append('_').Append(column).Append("_INDEX");
            return name.ToString().ToUpper().Replace(".", "_");
        }

        /// <summary>The parameters bound into the parsed query (g, 088's BindParameters; 087's QueryRewriter.s at the same place).</summary>
        public static void BindParameters(SqlParser parser, QueryParameterCollection parameters, SourceDataTimeFormats formats) { g(parser, parameters, formats); }

        /// <summary>A query passed through to the source, which no script argument describes (087's QueryRewriter.Ml at the
        /// same place: a SELECT with QueryPassthrough on, or a pass-through statement).</summary>
        public static bool IsInternalQuery(ODataConnection2 connection, SQLQuery query) {
            return query.GetCommandType() == 1 && (connection.IsQueryPassthroughEnabled() || query.GetQuery().GetStatement() is SqlPassThroughStatement);
        }
    }
}

namespace ODataProvider {
    internal partial interface IStreamContext {
        /// <summary>Runs an operation in this context (Da; 087's NV, CallOperation, at the same place).</summary>
        void Run(CommandBase operation) { Da(operation); }
    }
}
