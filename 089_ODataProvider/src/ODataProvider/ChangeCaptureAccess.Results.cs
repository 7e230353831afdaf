// ChangeCaptureAccess's result and write hooks, as 087's RealDbDataAccessBase has them, under the names the cache data accesses
// override, each leading to the next: the columns of a reader (ReadColumnMetadata, BuildMetaInfos: 087's ReadSchemaMetaInfo,
// from the reader's schema table, the statement's tables when it names as many columns), the merge by columns
// (ExecuteMergeStatement, MergeByColumns, MergeColumns: refused, as 087's merges are where a data access gives none), and
// the upsert command and its rows (CreateUpsertCommand, AddRow: 087's PrepareUpsertCommand and SetUpsertParameters, refused
// with 087's messages).
using System;
using System.Data;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal virtual ItemList2<MetaInfo> ReadColumnMetadata(IDataReader reader, SqlStatement statement) { return BuildMetaInfos(reader, statement); }

        protected internal virtual ItemList2<MetaInfo> BuildMetaInfos(IDataReader reader, SqlStatement statement) {
            ItemList2<MetaInfo> result = new ItemList2<MetaInfo>();
            DataTable schemaTable = reader.GetSchemaTable();
            if (schemaTable == null) {
                return result;
            }
            bool hasTypeName = schemaTable.Columns.Contains("DataTypeName");
            for (int i = 0; i < reader.FieldCount; i++) {
                DataRow row = schemaTable.Rows[i];
                string tableName = null;
                string tableAlias = null;
                SqlTable resolved = statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == reader.FieldCount ? vR(statement, i) : null;
                if (resolved != null) {
                    tableName = resolved.GetName();
                    tableAlias = resolved.GetAlias();
                }
                if (tableName == null) {
                    tableName = Field(row, "BaseTableName") as string ?? Field(row, "TableName") as string;
                    tableAlias = tableName;
                }
                string columnName = row["ColumnName"] as string;
                bool isKey = ToBoolean(Field(row, "IsKey"), false);
                int dataType;
                if (DBNull.Value.Equals(row["DataType"])) {
                    dataType = !hasTypeName || DBNull.Value.Equals(row["DataTypeName"]) ? 16 : GetDataTypeCode((string)row["DataTypeName"]);
                } else {
                    dataType = GetDataType((Type)row["DataType"]);
                    if (dataType == 6 && hasTypeName && !DBNull.Value.Equals(row["DataTypeName"])) {
                        dataType = GetDataTypeCode((string)row["DataTypeName"]);
                    }
                }
                ItemList2<string> extra = new ItemList2<string>();
                extra.Add("SystemDataType");
                extra.Add(GetSystemTypeName(dataType));
                result.Add(new MetaInfo(ToInt32(Field(row, "Ordinal"), i), Field(row, "BaseCatalogName") as string, Field(row, "BaseSchemaName") as string, tableName, tableAlias, columnName, columnName, dataType, 0,
                    ToInt32(Field(row, "ColumnSize"), 0), ToInt32(Field(row, "NumericPrecision"), 0), ToInt32(Field(row, "NumericScale"), 0), false, false, false, ToBoolean(Field(row, "IsNullable"), !isKey),
                    ToBoolean(Field(row, "IsReadOnly"), false), isKey, ToBoolean(Field(row, "IsAutoIncrement"), false), null, null, extra));
            }
            return result;
        }

        /// <summary>A field of a schema-table row, null when the provider's schema table has no such column.</summary>
        private static object Field(DataRow row, string column) {
            return row.Table.Columns.Contains(column) ? row[column] : null;
        }

        public virtual void ExecuteMergeStatement(SqlTable source, SqlTable target, ColumnInfo[] columns, ColumnInfo[] keyColumns, CacheOptions options) { MergeByColumns(source, target, columns, keyColumns, options); }

        public virtual void MergeByColumns(SqlTable source, SqlTable target, ColumnInfo[] columns, ColumnInfo[] keyColumns, CacheOptions options) { MergeColumns(source, target, columns, keyColumns, options); }

        public virtual void MergeColumns(SqlTable source, SqlTable target, ColumnInfo[] columns, ColumnInfo[] keyColumns, CacheOptions options) {
            throw new NotSupportedFailure(ErrorMessages2.GetMessage("The merge operation is not supported in {0} data base.", new Object[] { GetProviderName() }));
        }

        public virtual System.Data.Common.DbCommand CreateUpsertCommand(SqlTable table, ColumnInfo[] columns, int[] indexes, out DataTable parameters) {
            throw new NotSupportedFailure(ErrorMessages2.GetMessage("'{0}' operation is not supported in '{1}' database.", new Object[] { "Prepare Upsert Statement", GetProviderName() }));
        }

        public virtual void AddRow(DataTable parameters, object[] values) {
            throw new NotSupportedFailure(ErrorMessages2.GetMessage("'{0}' operation is not supported in '{1}' database.", new Object[] { "Set Upsert Statement Parameters", GetProviderName() }));
        }
    }
}
