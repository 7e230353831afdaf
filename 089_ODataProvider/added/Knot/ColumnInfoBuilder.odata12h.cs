// Written on 2026-12-14 (odata12h) for the connection knot: ColumnInfoBuilder.N(connection, table, rows), the columns of a
// result whose script wrote schema rows before its data rows (PagedResultSet, rds240z-classes.cs; the rows as
// PagedQueryOperation writes them: DataTypeName, ColumnSize, NumericPrecision/NumericScale, IsKey, IsAutoIncrement,
// BaseCatalogName/BaseSchemaName, TableName, ColumnName, BaseColumnName, Description), ported from its readable twin at the
// same place of 087, AliasColumnResolver.LoadColumns over SchemaConnection.BuildColumns (089's own copy of BuildColumns,
// RdsConnection.BuildColumnInfos, is out with RdsConnection.cs's 144 errors; N should call it once that file builds). The
// table is the first row's TableName, else the given one; per row not hidden (IsHidden, or Normalized false under
// Normalizeschema): the type DataTypeName (else SystemDataType) as the engine names it, a type of IgnoreTypes ("*" all) read
// as a string of the type's size, a longvarchar of DefaultLongVarCharColumnSize; the sizes EdmTypeMapper.W's (a key or a
// column with references held to the key size); nullable unless a key when IsNullable is unset, owned by the source when a
// read-only key; catalog and schema carried from row to row when the connection takes several; names upper-cased under
// UpperCaseIdentifiers; the row's other values its extra information; named by BaseColumnName with its ColumnName as alias.
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class ColumnInfoBuilder {
        // The names read as the column's own, kept out of its extra information (the twins' list).
        private static readonly string[] OwnNames = { "IsKey", "IsReadOnly", "IsDBGenerated", "IsAutoIncrement", "NumericScale", "ColumnSize", "IsNullable", "TableName", "IsOwnedByDB", "IsHidden", "ColumnName", "BaseCatalogName", "BaseSchemaName", "Description", "References", "DataTypeName", "decimal_digits", "scale" };

        public static ColumnInfo[] N(IDataConnection connection, string tableName, ItemList2<DataRow2> rows) {
            string table = null;
            for (int i = 0; i < rows.Count && table == null; i++) {
                table = rows[i].Dq("TableName");
            }
            if (StringUtil.Nm(table)) {
                table = tableName;
            }
            IDataConnection2 options = connection as IDataConnection2;
            bool multipleSchemas = options != null && options.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
            bool multipleCatalogs = options != null && options.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
            bool normalizeSchema = options != null && options.GetBoolProperty("Normalizeschema", false);
            bool upperCase = options != null && options.GetBoolProperty("UpperCaseIdentifiers", false);
            string ignore = connection.GetConnectionProperty("ignoretypes");
            List<string> ignored = new List<string>();
            foreach (string type in StringUtil.Nm(ignore) ? new string[0] : ignore.ToLower().Split(',')) {
                ignored.Add(type.Trim());
            }
            int longVarCharSize = StringUtil.Tk(connection.GetConnectionProperty("defaultlongvarcharcolumnsize"), int.MaxValue);
            string catalog = connection.GetCatalogName();
            string schema = connection.GetSchemaName();
            NameValueCollector extras = new NameValueCollector(OwnNames);
            List<ColumnInfo> columns = new List<ColumnInfo>();
            foreach (DataRow2 row in rows) {
                string typeName = StringUtil.Nm(row.Dq("DataTypeName")) ? row.Dq("SystemDataType") : row.Dq("DataTypeName");
                string references = row.Dq("References");
                bool key = StringUtil.Tx(row.Dq("IsKey"), false);
                bool readOnly = StringUtil.Tx(row.Dq("IsReadOnly"), false);
                string scale = row.Dq("NumericScale") ?? row.Dq("decimal_digits") ?? row.Dq("scale");
                string precision = row.Dq("NumericPrecision") ?? row.Dq("precision");
                int size = string.Equals("longvarchar", typeName, StringComparison.OrdinalIgnoreCase) ? longVarCharSize : StringUtil.Tk(row.Dq("ColumnSize"), -1);
                bool isIgnored = typeName != null && (ignored.Contains("*") || ignored.Contains(typeName.ToLower()));
                int dataType = SqlTypeTable.TypeNameToCode(typeName, false);
                int[] sizes = EdmTypeMapper.W(connection, dataType, size < 0 ? null : size.ToString(System.Globalization.CultureInfo.InvariantCulture), precision, scale, key || !StringUtil.Nm(references));
                if (isIgnored) {
                    typeName = "string";
                    dataType = ColumnInfo.DATA_TYPE_VARCHAR;
                    sizes[1] = 0;
                    sizes[2] = 0;
                }
                bool hidden = StringUtil.Tx(row.Dq("IsHidden"), false);
                if (!hidden && normalizeSchema && !StringUtil.Nm(row.Dq("Normalized")) && !StringUtil.Tx(row.Dq("Normalized"), true)) {
                    hidden = true;
                }
                if (hidden) {
                    continue;
                }
                if (multipleCatalogs || multipleSchemas) {
                    catalog = row.Dq("BaseCatalogName") ?? catalog;
                    if (multipleSchemas) {
                        schema = row.Dq("BaseSchemaName") ?? schema;
                    }
                }
                string columnTable = row.Dq("TableName") ?? table;
                string name = row.Dq("ColumnName");
                if (upperCase) {
                    catalog = catalog == null ? null : catalog.ToUpper();
                    schema = schema == null ? null : schema.ToUpper();
                    columnTable = columnTable == null ? null : columnTable.ToUpper();
                    name = name == null ? null : name.ToUpper();
                }
                ColumnInfo column = new ColumnInfo(columns.Count, catalog, schema, columnTable, name, dataType, SqlTypeTable.BinaryKind(typeName ?? "", false), sizes[0], sizes[1], sizes[2],
                    StringUtil.Tx(row.Dq("IsDBGenerated"), false), StringUtil.Tx(row.Dq("IsOwnedByDB"), key && readOnly), false, StringUtil.Tx(row.Dq("IsNullable") ?? row.Dq("is_nullable"), !key),
                    readOnly, key, StringUtil.Tx(row.Dq("IsAutoIncrement"), false), row.Dq("Description"), references, extras.CollectPairs(row));
                columns.Add(MetaInfo.CreateFrom(columns.Count, columnTable, columnTable, row.Dq("BaseColumnName") ?? name, name, column));
            }
            return columns.ToArray();
        }
    }
}
