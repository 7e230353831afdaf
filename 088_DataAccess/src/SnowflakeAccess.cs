/*
 * Adapts the generic driver data access for one provider: it turns on two extra capability flags,
 * qualifies bare rename targets, builds a fixed type map, and reads column metadata from the
 * sys_tablecolumns view. The rest supports loading through temp tables. A temp table is made
 * either from a SELECT (CreateTempTable) or from another table's columns (CreateTempTableFrom).
 * MergeTableRows then closes matching active destination rows and inserts the source rows. The
 * update and insert SQL must agree on the _cdatasync_active, _cdatasync_start and _cdatasync_end
 * columns.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace DataAccess
{
    /// <summary>
    /// Every statement goes through the base class's o method with a parsed SQLQuery and no
    /// parameters, so SQL is built as plain text here.
    /// </summary>
    internal class SnowflakeAccess : DriverDataAccess
    {
        public SnowflakeAccess(IDataConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Starts from the base capabilities and sets two flags to true. The result is also stored
        /// in the inherited capabilities field before it is returned.
        /// </summary>
        public override ProviderCapabilities GetCache()
        {
            capabilities = base.GetCache();
            capabilities.asq = true;
            capabilities.I = true;
            return capabilities;
        }

        /// <summary>
        /// Only ALTER TABLE ... RENAME statements are changed; every other statement goes straight
        /// to the base builder.
        /// </summary>
        public override string BuildSqlText(SqlStatement statement)
        {
            if (statement is SqlAlterTableStatement)
            {
                SqlAlterTableStatement alterStatement = (SqlAlterTableStatement)statement;
                if (alterStatement.GetAlterTableAction().GetAlterOption() == SqlAlterOptions.RENAME_TABLE)
                {
                    SqlTable sourceTable = alterStatement.GetTable();
                    SqlTable newNameTable = ((ReNameTableAction)alterStatement.GetAlterTableAction()).GetNameToTable();
                    // A bare new name gets the source table's catalog and schema, so the renamed
                    // table stays where it was. For example, renaming db.s.old to new becomes a
                    // rename to db.s.new. A new name that names a catalog or schema is left as
                    // given.
                    if (StringUtil.IsNullOrEmpty(newNameTable.GetCatalog()) && StringUtil.IsNullOrEmpty(newNameTable.GetSchema()))
                    {
                        // This replaces the action on the caller's statement object itself, so the
                        // change remains after the call returns.
                        alterStatement.SetAlterTableAction(new ReNameTableAction(new SqlTable(sourceTable.GetCatalog(), sourceTable.GetSchema(), newNameTable.GetName())));
                    }
                }
                return base.BuildSqlText(alterStatement);
            }
            return base.BuildSqlText(statement);
        }

        public override string GetServerName()
        {
            return "EVDEFENSnowflakeDataAccess";
        }

        /// <summary>
        /// Builds the type list in a fixed order of fourteen entries and may add a fifteenth, UUID,
        /// at the end. Each entry is built on its own from literal values.
        /// </summary>
        protected internal override ObjectList CreateTypeMap()
        {
            ObjectList typeMap = new ObjectList();
            DataTypeInfo2 varcharType = new DataTypeInfo2();
            varcharType.G = "VARCHAR";
            varcharType.X = 16;
            varcharType.N = int.MaxValue;
            varcharType.y = "VARCHAR({0})";
            varcharType.i = "length";
            varcharType.C = "VARCHAR";
            varcharType.Y = false;
            varcharType.p = true;
            varcharType.m = null;
            varcharType.T = null;
            typeMap.Add((object)varcharType);
            DataTypeInfo2 charType = new DataTypeInfo2();
            charType.G = "CHAR";
            charType.X = 23;
            charType.N = int.MaxValue;
            charType.y = "CHAR({0})";
            charType.i = "length";
            charType.C = "CHAR";
            charType.Y = false;
            charType.p = true;
            charType.m = null;
            charType.T = null;
            typeMap.Add((object)charType);
            DataTypeInfo2 bitType = new DataTypeInfo2();
            bitType.G = "BIT";
            bitType.X = 3;
            bitType.N = 1;
            bitType.y = "BIT";
            bitType.i = null;
            bitType.C = "BIT";
            bitType.Y = true;
            bitType.p = true;
            bitType.m = null;
            bitType.T = null;
            typeMap.Add((object)bitType);
            DataTypeInfo2 binaryType = new DataTypeInfo2();
            binaryType.G = "BINARY";
            binaryType.X = 1;
            binaryType.N = 8388608;
            binaryType.y = "BINARY({0})";
            binaryType.i = "length";
            binaryType.C = "BINARY";
            binaryType.Y = false;
            binaryType.p = true;
            binaryType.m = null;
            binaryType.T = null;
            typeMap.Add((object)binaryType);
            DataTypeInfo2 varbinaryType = new DataTypeInfo2();
            varbinaryType.G = "VARBINARY";
            varbinaryType.X = 1;
            varbinaryType.N = 8388608;
            varbinaryType.y = "VARBINARY({0})";
            varbinaryType.i = "length";
            varbinaryType.C = "VARBINARY";
            varbinaryType.Y = false;
            varbinaryType.p = true;
            varbinaryType.m = null;
            varbinaryType.T = null;
            typeMap.Add((object)varbinaryType);
            DataTypeInfo2 bigintType = new DataTypeInfo2();
            bigintType.G = "BIGINT";
            bigintType.X = 12;
            bigintType.N = 19;
            bigintType.y = "BIGINT";
            bigintType.i = null;
            bigintType.C = "BIGINT";
            bigintType.Y = true;
            bigintType.p = true;
            bigintType.m = null;
            bigintType.T = null;
            typeMap.Add((object)bigintType);
            DataTypeInfo2 integerType = new DataTypeInfo2();
            integerType.G = "INTEGER";
            integerType.X = 11;
            integerType.N = 10;
            integerType.y = "INTEGER";
            integerType.i = null;
            integerType.C = "INTEGER";
            integerType.Y = true;
            integerType.p = true;
            integerType.m = null;
            integerType.T = null;
            typeMap.Add((object)integerType);
            DataTypeInfo2 smallintType = new DataTypeInfo2();
            smallintType.G = "SMALLINT";
            smallintType.X = 10;
            smallintType.N = 5;
            smallintType.y = "SMALLINT";
            smallintType.i = null;
            smallintType.C = "SMALLINT";
            smallintType.Y = true;
            smallintType.p = true;
            smallintType.m = null;
            smallintType.T = null;
            typeMap.Add((object)smallintType);
            DataTypeInfo2 floatType = new DataTypeInfo2();
            floatType.G = "FLOAT";
            floatType.X = 15;
            floatType.N = 24;
            floatType.y = "FLOAT";
            floatType.i = null;
            floatType.C = "FLOAT";
            floatType.Y = true;
            floatType.p = true;
            floatType.m = null;
            floatType.T = null;
            typeMap.Add((object)floatType);
            DataTypeInfo2 doubleType = new DataTypeInfo2();
            doubleType.G = "DOUBLE";
            doubleType.X = 8;
            doubleType.N = 53;
            doubleType.y = "DOUBLE";
            doubleType.i = null;
            doubleType.C = "DOUBLE";
            doubleType.Y = true;
            doubleType.p = true;
            doubleType.m = null;
            doubleType.T = null;
            typeMap.Add((object)doubleType);
            // DECIMAL is the only fixed entry with a two-placeholder template, "DECIMAL({0},{1})",
            // filled from "precision, scale". It also carries "38" and "0" where every other fixed
            // entry has null.
            DataTypeInfo2 decimalType = new DataTypeInfo2();
            decimalType.G = "DECIMAL";
            decimalType.X = 7;
            decimalType.N = 38;
            decimalType.y = "DECIMAL({0},{1})";
            decimalType.i = "precision, scale";
            decimalType.C = "DECIMAL";
            decimalType.Y = true;
            decimalType.p = false;
            decimalType.m = "38";
            decimalType.T = "0";
            typeMap.Add((object)decimalType);
            DataTypeInfo2 dateType = new DataTypeInfo2();
            dateType.G = "DATE";
            dateType.X = 5;
            dateType.N = 3;
            dateType.y = "DATE";
            dateType.i = null;
            dateType.C = "DATE";
            dateType.Y = true;
            dateType.p = true;
            dateType.m = null;
            dateType.T = null;
            typeMap.Add((object)dateType);
            DataTypeInfo2 timeType = new DataTypeInfo2();
            timeType.G = "TIME";
            timeType.X = 17;
            timeType.N = 5;
            timeType.y = "TIME";
            timeType.i = null;
            timeType.C = "TIME";
            timeType.Y = true;
            timeType.p = true;
            timeType.m = null;
            timeType.T = null;
            typeMap.Add((object)timeType);
            DataTypeInfo2 timestampType = new DataTypeInfo2();
            timestampType.G = "TIMESTAMP";
            timestampType.X = 6;
            timestampType.N = 8;
            timestampType.y = "TIMESTAMP";
            timestampType.i = null;
            timestampType.C = "TIMESTAMP";
            timestampType.Y = true;
            timestampType.p = true;
            timestampType.m = null;
            timestampType.T = null;
            typeMap.Add((object)timestampType);
            // If asking the connection for DATATYPES throws, the fourteen fixed entries are
            // returned without UUID.
            System.Data.DataTable schemaTable;
            try
            {
                schemaTable = dbConnection.GetSchema("DATATYPES");
            }
            catch (Exception)
            {
                return typeMap;
            }
            ItemList2<string> typeNames = new ItemList2<string>();
            if (schemaTable != null)
            {
                // Takes the first column of each schema row and upper-cases it. A driver that
                // reports "uuid" in lower case therefore still matches the check below.
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    typeNames.Add(((string)schemaTable.Rows[i].ItemArray[0]).ToUpper());
                }
            }
            if (typeNames.Contains("UUID"))
            {
                DataTypeInfo2 uuidType = new DataTypeInfo2();
                uuidType.G = "UUID";
                uuidType.X = 9;
                uuidType.N = 16;
                uuidType.y = "UUID";
                uuidType.i = null;
                uuidType.C = "UUID";
                uuidType.Y = false;
                uuidType.p = false;
                uuidType.m = null;
                uuidType.T = null;
                typeMap.Add((object)uuidType);
            }
            return typeMap;
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            this.EnsureConnected();
            this.n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", new string[] {
                catalog, schema, table }), RealDbDataAccess.columnLogLevel);
            TextBuffer whereClause = new TextBuffer();
            QueryParameterCollection parameters = new QueryParameterCollection();
            if (catalog != null)
            {
                // Catalog is the first condition, so it never needs a leading AND.
                if (whereClause.GetLength() == 0)
                {
                    whereClause.Append(" WHERE ");
                }
                whereClause.Append(" CatalogName = @catalog");
                parameters.Add((QueryParameter)new EvdeFen.Sql.QueryParameter("catalog", (object)catalog));
            }
            if (schema != null)
            {
                if (whereClause.GetLength() == 0)
                {
                    whereClause.Append(" WHERE ");
                }
                else
                {
                    whereClause.Append(" AND ");
                }
                whereClause.Append(" SchemaName = @schema");
                parameters.Add((QueryParameter)new EvdeFen.Sql.QueryParameter("schema", (object)schema));
            }
            if (table != null)
            {
                if (whereClause.GetLength() == 0)
                {
                    whereClause.Append(" WHERE ");
                }
                else
                {
                    whereClause.Append(" AND ");
                }
                whereClause.Append(" TableName = @table");
                parameters.Add((QueryParameter)new EvdeFen.Sql.QueryParameter("table", (object)table));
            }
            return this.ExecuteColumnQuery("SELECT * FROM sys_tablecolumns" + whereClause.ToString(), parameters);
        }

        /// <summary>
        /// Runs the query and turns its rows into ColumnInfo objects, then logs how many were
        /// found. The finally block closes the reader even when reading fails. The null-conditional
        /// covers the case where ExecuteSimpleQuery threw before reader was assigned.
        /// </summary>
        private ColumnInfo[] ExecuteColumnQuery(string sql, QueryParameterCollection parameters)
        {
            TableReader reader = null;
            try
            {
                reader = this.ExecuteSimpleQuery(sql, parameters);
                ColumnInfo[] columns = ReadColumnInfos(reader);
                this.n("Success getColumns. columnCount:" + (object)columns.Length, RealDbDataAccess.api);
                return columns;
            }
            finally
            {
                reader?.Close();
            }
        }

        /// <summary>
        /// Reads one ColumnInfo per row, taking fields by column name with a fallback value. For
        /// example, DataType falls back to -99, Ordinal to -1 and IsNullable to true. An empty
        /// result gives an empty array.
        /// </summary>
        private ColumnInfo[] ReadColumnInfos(TableReader reader)
        {
            ItemList2<ColumnInfo> columns = (ItemList2<ColumnInfo>)new ItemList2<ColumnInfo>();
            if (columns != null)
            {
                while (reader.Advance())
                {
                    string catalog = reader.GetString("CatalogName", "");
                    string schema = reader.GetString("SchemaName", "");
                    string tableName = reader.GetString("TableName", "");
                    string columnName = reader.GetString("ColumnName", "");
                    int dataType = reader.GetInt("DataType", -99);
                    int length = reader.GetInt("Length", 0);
                    int scale = reader.GetInt("NumericScale", 0);
                    bool isNullable = reader.GetBool("IsNullable", true);
                    string description = reader.GetString("Description", "");
                    int ordinal = reader.GetInt("Ordinal", -1);
                    bool isAutoIncrement = reader.GetBool("IsAutoIncrement", false);
                    bool isGenerated = reader.GetBool("IsGeneratedColumn", false);
                    bool isReadOnly = reader.GetBool("IsReadOnly", false);
                    bool isKey = reader.GetBool("IsKey", false);
                    int precision = reader.GetInt("NumericPrecision", 0);
                    bool isHidden = reader.GetBool("IsHidden", false);
                    string internalType = reader.GetString("InternalType", "");
                    // The extra properties are a flat list: the key "SystemDataType" followed by
                    // the row's InternalType value.
                    ItemList2<string> properties = new ItemList2<string>();
                    properties.Add("SystemDataType");
                    properties.Add(internalType);
                    // The seventh argument is always 0, the twelfth is always true and the
                    // nineteenth is always null. The other values come from the row.
                    columns.Add(new ColumnInfo(ordinal, catalog, schema, tableName, columnName, dataType, 0, length, precision, scale, isGenerated, true, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, (string)null, (IList<string>)properties));
                }
            }
            return columns.ToArray(typeof(ColumnInfo));
        }

        /// <summary>
        /// Picks the keyword only by comparing the server version's P value with 21: "TEMP" below
        /// 21 and "LOCAL TEMP" from 21 up. The temporary argument does not affect the result.
        /// </summary>
        public override string GetTemporaryKeyword(bool temporary)
        {
            if (this.GetServerVersion().P < 21)
            {
                return "TEMP";
            }
            return "LOCAL TEMP";
        }

        /// <summary>
        /// Normalizes each name part and joins them with double quotes before running two separate
        /// statements. The first is CREATE [TEMP] TABLE name AS (selectSql); the second adds a
        /// primary key on keyColumns.
        /// </summary>
        public override void CreateTempTable(SqlTable table, string selectSql, string keyColumns, bool temporary)
        {
            SqlTable normalizedTable = new SqlTable(NormalizeIdentifier(table.GetCatalog()), NormalizeIdentifier(table.GetSchema()), NormalizeIdentifier(table.GetName()));
            string tableName = normalizedTable.GetFullName('"');
            // When temporary is false the keyword is empty, which gives "CREATE  TABLE", a regular
            // table.
            string tempKeyword = temporary ? GetTemporaryKeyword(true) : "";
            string createSql = "CREATE " + tempKeyword + " TABLE " + tableName + " AS (" + selectSql + ")";
            string alterSql;
            try
            {
                o(new SQLQuery(new EvdeFen.Sql.SqlParser(createSql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
            }
            catch (Exception ex)
            {
                throw new ProviderException("[CDC Destination]", "Failed to create the temp table, table: '" + tableName + "', error: " + StringUtil.sw(ex), ex);
            }
            // keyColumns is inserted as given, so it must already be a comma-separated column list
            // that is valid SQL.
            alterSql = "ALTER TABLE " + tableName + " ADD PRIMARY KEY(" + keyColumns + ")";
            // The key step is wrapped separately so the error says which step failed. If it fails,
            // the table made by the first step is not dropped here.
            try
            {
                o(new SQLQuery(new EvdeFen.Sql.SqlParser(alterSql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
            }
            catch (Exception ex)
            {
                throw new ProviderException("[CDC Destination]", "Failed to add primary key for the temp table, table: '" + tableName + "', error: " + StringUtil.sw(ex), ex);
            }
        }

        /// <summary>
        /// Optionally drops an existing temp table, then creates it with the original table's
        /// columns through TableHelper. It returns the normalized table name actually used.
        /// </summary>
        public override SqlTable CreateTempTableFrom(SqlTable originalTable, SqlTable tempTable, bool dropExisting, ConnectionSettings settings)
        {
            SqlTable normalizedTemp = new SqlTable(NormalizeIdentifier(tempTable.GetCatalog()), NormalizeIdentifier(tempTable.GetSchema()), NormalizeIdentifier(tempTable.GetName()));
            if (dropExisting)
            {
                string fullName = normalizedTemp.GetFullName();
                EvdeFen.Sql.SqlParser dropParser = new EvdeFen.Sql.SqlParser(StringUtil.Yh("DROP TABLE IF EXISTS {0}", QuoteIdentifier(fullName)), (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN);
                // A failed drop is only logged at the column log level, and creation still goes
                // ahead.
                try
                {
                    o(new SQLQuery(dropParser, 1), (QueryParameterCollection)null, 0);
                }
                catch (Exception ex)
                {
                    l(RealDbDataAccess.columnLogLevel, "Unable to drop the temp table[{0}], error: {1}", new object[2]
                    {
            (object) fullName,
            (object) StringUtil.sw(ex)
                    });
                }
            }
            // Both name checks and the column check throw inside this try. Every failure,
            // including theirs, reaches the caller as the localized "Failed to create the temp
            // table" exception.
            try
            {
                if (originalTable == null || StringUtil.IsNullOrEmpty(originalTable.GetName()) || normalizedTemp == null || StringUtil.IsNullOrEmpty(normalizedTemp.GetName()))
                {
                    throw new Exception("Lack of the original table name or temp table name.");
                }
                ColumnInfo[] columns = this.GetColumns(originalTable.GetCatalog(), originalTable.GetSchema(), originalTable.GetName(), null);
                if (columns == null || columns.Length < 1)
                {
                    throw new Exception("Lack of the column information.");
                }
                // Unlike GetTemporaryKeyword, servers below 21 get a null keyword here, not
                // "TEMP".
                string tempKeyword = this.GetServerVersion().P >= 21 ? "LOCAL TEMP" : null;
                TableHelper.CreateTableFromColumns((ISessionAccess)this, normalizedTemp, columns, tempKeyword, (string)null, settings);
            }
            catch (Exception ex)
            {
                throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[2]
                {
          (object) (normalizedTemp == null ? "" : normalizedTemp.GetFullName()),
          (object) StringUtil.sw(ex)
                });
            }
            return normalizedTemp;
        }

        /// <summary>
        /// Normalizes both table names, then picks one of three paths from the settings flags. If
        /// both L and ase are set, two statements are built from column metadata. If b(4) is true,
        /// only the update runs. Otherwise the update runs and then a plain insert runs.
        /// </summary>
        public override void MergeTableRows(SqlTable sourceTable, SqlTable destinationTable, ConnectionSettings settings)
        {
            SqlTable destination = new SqlTable(NormalizeIdentifier(destinationTable.GetCatalog()), NormalizeIdentifier(destinationTable.GetSchema()), NormalizeIdentifier(destinationTable.GetName()));
            SqlTable source = new SqlTable(NormalizeIdentifier(sourceTable.GetCatalog()), NormalizeIdentifier(sourceTable.GetSchema()), NormalizeIdentifier(sourceTable.GetName()));
            string[] keyColumns = settings.asi;
            // The names are shortened to maxTableNameLength before quoting. The sync path passes
            // the SqlTable objects instead, because BuildSyncStatement shortens them itself.
            string destinationName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(destination, maxTableNameLength));
            string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, maxTableNameLength));
            string sql = "";
            if (settings.L && settings.ase)
            {
                // The update must run before the insert. The update closes every active
                // destination row whose key is in the source. Run after the insert, it would also
                // match and close the rows just inserted.
                sql = this.BuildSyncStatement(destination, source, keyColumns, false);
                o(new SQLQuery(new EvdeFen.Sql.SqlParser(sql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
                sql = this.BuildSyncStatement(destination, source, keyColumns, true);
                o(new SQLQuery(new EvdeFen.Sql.SqlParser(sql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
                return;
            }
            if (settings.b(4))
            {
                sql = BuildUpdateStatement(destinationName, sourceName, keyColumns, false);
                o(new SQLQuery(new EvdeFen.Sql.SqlParser(sql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
                return;
            }
            sql = BuildUpdateStatement(destinationName, sourceName, keyColumns, false);
            o(new SQLQuery(new EvdeFen.Sql.SqlParser(sql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
            sql = BuildUpdateStatement(destinationName, sourceName, keyColumns, true);
            o(new SQLQuery(new EvdeFen.Sql.SqlParser(sql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
        }

        /// <summary>
        /// Returns the result of comparing typeName with "timestamp_ntz" through StringUtil.Iq.
        /// </summary>
        protected internal override bool IsLocalDateTimeType(string typeName)
        {
            return StringUtil.Iq(typeName, "timestamp_ntz");
        }

        /// <summary>
        /// With insert set, it copies every source column positionally. The source and target must
        /// therefore have the same columns in the same order. Otherwise it builds an UPDATE that
        /// closes matching active rows. Key names are joined unquoted.
        /// </summary>
        protected internal string BuildUpdateStatement(string targetName, string sourceName, string[] keyColumns, bool insert)
        {
            if (insert)
            {
                return "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;
            }
            TextBuffer sql = new TextBuffer();
            // Each matched target row becomes inactive, and its end value takes the source row's
            // _cdatasync_start. For example, keys ["id"], target T and source S give "UPDATE T SET
            // _cdatasync_active = 0, _cdatasync_end = S._cdatasync_start FROM S WHERE T.id = S.id
            // AND T._cdatasync_active = 1;".
            sql.Append("UPDATE ").Append(targetName).Append(" SET _cdatasync_active = 0, _cdatasync_end = ").Append(sourceName).Append("._cdatasync_start FROM ").Append(sourceName).Append(" WHERE ");
            for (int i = 0; i < keyColumns.Length; i++)
            {
                if (i != 0)
                {
                    sql.Append(" AND ");
                }
                sql.Append(targetName).Append(".").Append(keyColumns[i]).Append(" = ").Append(sourceName).Append(".")
                  .Append(keyColumns[i]);
            }
            sql.Append(" AND ").Append(targetName).Append("._cdatasync_active = 1;");
            return sql.ToString();
        }

        /// <summary>
        /// Unlike BuildUpdateStatement, this quotes every identifier and lists columns by name. It
        /// reads the column list from the target through GetColumns, so each call queries the
        /// metadata view.
        /// </summary>
        protected internal string BuildSyncStatement(SqlTable target, SqlTable source, string[] keyColumns, bool insert)
        {
            EvdeFen.Sql.ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
            string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, maxTableNameLength));
            string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, maxTableNameLength));
            TextBuffer sql = new TextBuffer();
            if (insert)
            {
                // The insert names every target column, so the source must contain each of them,
                // though it may have more.
                sql.Append("INSERT INTO " + targetName + " (");
                for (int i = 0; i < columns.Length; i++)
                {
                    sql.Append(QuoteIdentifier(columns[i].GetColumnName()));
                    if (i != columns.Length - 1)
                    {
                        sql.Append(", ");
                    }
                    else
                    {
                        sql.Append(")");
                    }
                }
                sql.Append(" SELECT ");
                for (int i = 0; i < columns.Length; i++)
                {
                    sql.Append("[A].");
                    sql.Append(QuoteIdentifier(columns[i].GetColumnName()));
                    if (i != columns.Length - 1)
                    {
                        sql.Append(", ");
                    }
                }
                sql.Append(" FROM ").Append(sourceName).Append(" AS [A] ");
                // The derived table B holds, for each key, the largest _cdatasync_start in the
                // source. Joining it back to A keeps only the newest version of each key. For
                // example, if key 5 has rows with start 10 and 20, only the row with start 20 is
                // inserted.
                sql.Append("INNER JOIN (SELECT ");
                for (int i = 0; i < keyColumns.Length; i++)
                {
                    if (i != 0)
                    {
                        sql.Append(", ");
                    }
                    sql.Append(QuoteIdentifier(keyColumns[i]));
                }
                sql.Append(", max(").Append(QuoteIdentifier("_cdatasync_start")).Append(") AS [T] FROM ").Append(sourceName).Append(" GROUP BY ");
                for (int i = 0; i < keyColumns.Length; i++)
                {
                    if (i != 0)
                    {
                        sql.Append(", ");
                    }
                    sql.Append(QuoteIdentifier(keyColumns[i]));
                }
                sql.Append(") AS [B] ");
                sql.Append("ON ");
                for (int i = 0; i < keyColumns.Length; i++)
                {
                    if (i != 0)
                    {
                        sql.Append(" AND ");
                    }
                    sql.Append("[A].").Append(QuoteIdentifier(keyColumns[i])).Append(" = ").Append("[B].")
                      .Append(QuoteIdentifier(keyColumns[i]));
                }
                // The newest row for a key must also be active in the source. If that row has
                // _cdatasync_active other than 1, nothing is inserted for that key.
                sql.Append(" WHERE [A].").Append(QuoteIdentifier("_cdatasync_start")).Append(" = [B].[T] AND [A].").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1;");
                return sql.ToString();
            }
            // The update form closes active target rows whose key appears in the source, the same
            // as BuildUpdateStatement but with quoted identifiers.
            sql.Append("UPDATE ").Append(targetName).Append(" SET ").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 0, ").Append(QuoteIdentifier("_cdatasync_end")).Append(" = ")
              .Append(sourceName)
              .Append(".")
              .Append(QuoteIdentifier("_cdatasync_start"))
              .Append(" FROM ")
              .Append(sourceName)
              .Append(" WHERE ");
            for (int i = 0; i < keyColumns.Length; i++)
            {
                if (i != 0)
                {
                    sql.Append(" AND ");
                }
                sql.Append(targetName).Append(".").Append(QuoteIdentifier(keyColumns[i])).Append(" = ").Append(sourceName)
                  .Append(".")
                  .Append(QuoteIdentifier(keyColumns[i]));
            }
            sql.Append(" AND ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1;");
            return sql.ToString();
        }
    }
}
