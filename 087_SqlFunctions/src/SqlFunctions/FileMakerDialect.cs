/*
 * Adapts the ODBC dialect to FileMaker. GetColumns reads column metadata from the FileMaker_Fields
 * system table and reports summary and calculated fields as read-only. ReadColumnInfo turns each
 * of those rows into a ColumnInfo. Result metadata for a query is built straight from the data
 * reader, and binary values with type code 1 are read in chunks. Generated SQL uses "?" parameters
 * and no LIMIT or OFFSET.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SqlFunctions {
    internal class FileMakerDialect : OdbcDialect {
        public FileMakerDialect(EvdeFen.Sql.IDataConnection connection) : base(connection) {
        }
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            string sql = "SELECT ROWID, TableName as TABLE_NAME, FieldName as COLUMN_NAME, FieldType as DATA_TYPE, CASE FieldClass WHEN 'Summary' THEN 1 WHEN 'Calculated' THEN 1 ELSE 0 END AS ISREADONLY FROM FileMaker_Fields";
            // Single quotes are doubled so the name stays one SQL string literal. A null table
            // leaves out the filter, so the fields of every table are listed.
            if (table != null) {
                sql = sql + " WHERE TableName = '" + table.Replace("'", "''") + "'";
            }
            DataRowCursor cursor = ExecuteSimpleQuery(sql, new EvdeFen.Sql.QueryParameterCollection());
            // No key names are passed, so no column comes back marked as part of a key.
            return ReadColumns(cursor, new ItemList<string>(), catalog, schema, table);
        }
        protected internal override EvdeFen.Sql.ColumnInfo ReadColumnInfo(DataRowCursor cursor, ItemList<string> keyColumns, string catalog, string schema, string table) {
            string tableName = cursor.GetStringOrDefault("TABLE_NAME", table);
            string columnName = cursor.GetString("COLUMN_NAME");
            string dataType = cursor.GetString("DATA_TYPE");
            int typeCode = this.GetTypeCodeByName(dataType);
            // The GetColumns query selects no COLUMN_SIZE, so the default of 2000 holds unless the
            // cursor supplies that column.
            int columnSize = cursor.GetIntOrDefault("COLUMN_SIZE", 2000);
            // Alternating name and value entries: the raw FileMaker type name, then a searchable
            // flag.
            ItemList<string> extraInfo = new ItemList<string>();
            extraInfo.Add("SystemDataType");
            extraInfo.Add(dataType);
            extraInfo.Add("isSearchable");
            extraInfo.Add("true");
            if (typeCode == 3) {
                columnSize = 1;
            }
            // The ROWID from FileMaker_Fields serves as the column's position number. ISREADONLY
            // is the 1 or 0 computed by the CASE in GetColumns.
            return new EvdeFen.Sql.ColumnInfo(cursor.GetInt("ROWID"), (string)null, (string)null, tableName, columnName, typeCode, 0, columnSize, DataTypeSizing.w(typeCode, columnSize), cursor.GetInt("NUM_PREC_RADIX"), false, true, false, StringUtil2.cS(cursor.GetString("IS_NULLABLE"), false), cursor.GetBool("ISREADONLY"), keyColumns.Contains(columnName), false, (string)null, (string)null, (IList<string>)extraInfo);
        }
        protected internal override ItemList<MetaInfo> ReadSchemaMetaInfo(IDataReader reader, SqlStatement statement)
        {
            int fieldCount = reader.FieldCount;
            ItemList<MetaInfo> metaInfos = new ItemList<MetaInfo>();
            for (int index = 0; index < fieldCount; index++)
            {
                int ordinal = index;
                string tableName = null;
                string tableAlias = null;
                string columnName;
                int typeCode;
                // A result column's source table is looked up only when the statement's column
                // list lines up one-to-one with the reader's fields. Otherwise tableName and
                // tableAlias stay null.
                if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
                {
                    SqlTable sourceTable = RealDbDataAccessBase.GetResolvedTable(statement, index);
                    if (sourceTable != null)
                    {
                        string tableCatalog = sourceTable.GetCatalog();
                        string tableSchema = sourceTable.GetSchema();
                        tableName = sourceTable.GetName();
                        tableAlias = tableName;
                    }
                }
                columnName = reader.GetName(ordinal);
                try
                {
                    // If the field type cannot be mapped, the column falls back to type code 1.
                    typeCode = (int)QueryRewriter.r(reader.GetFieldType(ordinal));
                }
                catch (Exception)
                {
                    typeCode = 1;
                }
                metaInfos.Add(new MetaInfo(-1, "", "", tableName, tableAlias, columnName, columnName, typeCode, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null));
            }
            return metaInfos;
        }
        /// <summary>
        /// Accepts either the full ODBC provider string or the bare "FileMaker" name.
        /// </summary>
        public static bool IsFileMakerProvider(string providerName) {
            return !StringUtil2.ge(providerName) && (StringUtil2.cF(providerName, "System.Data.Odbc:FileMaker") || StringUtil2.cF(providerName, "FileMaker"));
        }
        protected internal override string GetProviderName() {
            return "FileMaker";
        }
        protected internal override object ReadDataValue(IDataReader reader, int ordinal, int typeCode) {
            // Type code 1 is read as raw bytes, 4096 at a time, with the offset moving forward by
            // each chunk until GetBytes returns 0. For example, a 10,000-byte value is read as
            // chunks of 4096, 4096 and 1808 bytes.
            if (typeCode == 1) {
                try {
                    MemoryStream stream = new MemoryStream();
                    byte[] buffer = new byte[4096];
                    long offset = 0L;
                    long bytesRead = 0L;
                    bytesRead = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
                    while (bytesRead > 0L) {
                        stream.Write(buffer, 0, (int)bytesRead);
                        offset += bytesRead;
                        bytesRead = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
                    }
                    return stream.ToArray();
                } catch (Exception) {
                    // If reading fails and the value is null, the result is null. Any other
                    // failure falls through to the base reader.
                    if (reader.IsDBNull(ordinal)) {
                        return null;
                    }
                }
            }
            return base.ReadDataValue(reader, ordinal, typeCode);
        }
        protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties) {
            // Always returns a new OdbcLegacyProvider, whatever the arguments.
            return new OdbcLegacyProvider();
        }
        protected internal override RebuildOptions CreateRebuildOptions() {
            RebuildOptions options = base.CreateRebuildOptions();
            // Parameters are written as "?", and rebuilt SQL uses neither LIMIT nor OFFSET.
            options.SetParaNamePattern("?");
            options.SetUseLimit(false);
            options.SetUseOffset(false);
            return options;
        }
    }
}
