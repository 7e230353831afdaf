/*
 * Adapts the shared data-access base class to one SQL dialect. It supplies dialect options, a
 * fixed table of column types (plus UUID when the server lists it), and a rename rewrite that
 * keeps an unqualified target in the source table's catalog and schema. It reads column metadata
 * from sys_tablecolumns. It also builds staging tables and the SQL that applies staged changes for
 * a sync that versions rows through _cdatasync_active, _cdatasync_start and _cdatasync_end. A
 * typical run calls CreateTempTable or CreateTempTableAs, loads the staging table, then calls
 * ApplyChanges. ApplyChanges emits an update that closes rows and then, in most branches, an
 * insert, all through i. GetColumns feeds both CreateTempTable and BuildMergeSql.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.Data;

namespace OAuthClient
{
    internal class SnowflakeDataProvider : DataAccessBase4
    {
        public SnowflakeDataProvider(IDataConnection dataConnection)
            : base(dataConnection)
        {
        }

        public override ConnectionSettings7 GetOptions()
        {
            // Starts from the base class's settings so every other option is inherited, and
            // switches on only apt and app.
            ConnectionSettings7 dialect = base.GetOptions();
            dialect.apt = true;
            dialect.app = true;
            return dialect;
        }

        public override string RewriteStatement(SqlStatement sqlStatement)
        {
            // Only ALTER TABLE statements can be changed here; every other statement goes to the
            // base rewrite untouched.
            if (sqlStatement is SqlAlterTableStatement)
            {
                SqlAlterTableStatement alterStatement = (SqlAlterTableStatement)sqlStatement;
                if (alterStatement.GetAlterTableAction().GetAlterOption() == SqlAlterOptions.RENAME_TABLE)
                {
                    SqlTable table = alterStatement.GetTable();
                    SqlTable targetTable = ((ReNameTableAction)alterStatement.GetAlterTableAction()).GetNameToTable();
                    // When StringUtil2.Tk holds for both the target's catalog and schema, a new
                    // rename action is built from the source table's catalog and schema plus the
                    // target's name. For example, renaming db.s.old to new, with Tk true for both
                    // parts, becomes a rename to db.s.new.
                    if (StringUtil2.Tk(targetTable.GetCatalog()) && StringUtil2.Tk(targetTable.GetSchema()))
                    {
                        string name = targetTable.GetName();
                        alterStatement.SetAlterTableAction(new ReNameTableAction(SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), name).Build()));
                    }
                }
                // The altered statement is still rendered by the base rewrite, so the only change
                // is the replaced rename action.
                return base.RewriteStatement(alterStatement);
            }
            return base.RewriteStatement(sqlStatement);
        }

        public override string ProviderName()
        {
            // Fixed provider identifier string returned as is.
            return "EVDEFENSnowflakeDataAccess";
        }

        /// <summary>
        /// Returns 14 fixed type entries, in the order listed, and appends a fifteenth, UUID, only
        /// when the connection's DATATYPES schema names it. Each entry sets the same ten fields.
        /// BINARY and VARBINARY share A = 1 and V = 8388608. DECIMAL is the only entry with apn and
        /// u set ("38" and "0").
        /// </summary>
        protected internal override ItemList2 BuildDataTypes()
        {
            ItemList2 dataTypes = new ItemList2();
            TypeMapping dataType = new TypeMapping();
            dataType.a = "VARCHAR";
            dataType.A = 16;
            dataType.V = int.MaxValue;
            dataType.w = "VARCHAR({0})";
            dataType.T = "length";
            dataType.o = "VARCHAR";
            dataType.apm = false;
            dataType.G = true;
            dataType.apn = null;
            dataType.u = null;
            dataTypes.Add(dataType);
            TypeMapping dataType2 = new TypeMapping();
            dataType2.a = "CHAR";
            dataType2.A = 23;
            dataType2.V = int.MaxValue;
            dataType2.w = "CHAR({0})";
            dataType2.T = "length";
            dataType2.o = "CHAR";
            dataType2.apm = false;
            dataType2.G = true;
            dataType2.apn = null;
            dataType2.u = null;
            dataTypes.Add(dataType2);
            TypeMapping dataType3 = new TypeMapping();
            dataType3.a = "BIT";
            dataType3.A = 3;
            dataType3.V = 1;
            dataType3.w = "BIT";
            dataType3.T = null;
            dataType3.o = "BIT";
            dataType3.apm = true;
            dataType3.G = true;
            dataType3.apn = null;
            dataType3.u = null;
            dataTypes.Add(dataType3);
            TypeMapping dataType4 = new TypeMapping();
            dataType4.a = "BINARY";
            dataType4.A = 1;
            dataType4.V = 8388608;
            dataType4.w = "BINARY({0})";
            dataType4.T = "length";
            dataType4.o = "BINARY";
            dataType4.apm = false;
            dataType4.G = true;
            dataType4.apn = null;
            dataType4.u = null;
            dataTypes.Add(dataType4);
            TypeMapping dataType6 = new TypeMapping();
            dataType6.a = "VARBINARY";
            dataType6.A = 1;
            dataType6.V = 8388608;
            dataType6.w = "VARBINARY({0})";
            dataType6.T = "length";
            dataType6.o = "VARBINARY";
            dataType6.apm = false;
            dataType6.G = true;
            dataType6.apn = null;
            dataType6.u = null;
            dataTypes.Add(dataType6);
            TypeMapping dataType8 = new TypeMapping();
            dataType8.a = "BIGINT";
            dataType8.A = 12;
            dataType8.V = 19;
            dataType8.w = "BIGINT";
            dataType8.T = null;
            dataType8.o = "BIGINT";
            dataType8.apm = true;
            dataType8.G = true;
            dataType8.apn = null;
            dataType8.u = null;
            dataTypes.Add(dataType8);
            TypeMapping dataType10 = new TypeMapping();
            dataType10.a = "INTEGER";
            dataType10.A = 11;
            dataType10.V = 10;
            dataType10.w = "INTEGER";
            dataType10.T = null;
            dataType10.o = "INTEGER";
            dataType10.apm = true;
            dataType10.G = true;
            dataType10.apn = null;
            dataType10.u = null;
            dataTypes.Add(dataType10);
            TypeMapping dataType12 = new TypeMapping();
            dataType12.a = "SMALLINT";
            dataType12.A = 10;
            dataType12.V = 5;
            dataType12.w = "SMALLINT";
            dataType12.T = null;
            dataType12.o = "SMALLINT";
            dataType12.apm = true;
            dataType12.G = true;
            dataType12.apn = null;
            dataType12.u = null;
            dataTypes.Add(dataType12);
            TypeMapping dataType14 = new TypeMapping();
            dataType14.a = "FLOAT";
            dataType14.A = 15;
            dataType14.V = 24;
            dataType14.w = "FLOAT";
            dataType14.T = null;
            dataType14.o = "FLOAT";
            dataType14.apm = true;
            dataType14.G = true;
            dataType14.apn = null;
            dataType14.u = null;
            dataTypes.Add(dataType14);
            TypeMapping dataType16 = new TypeMapping();
            dataType16.a = "DOUBLE";
            dataType16.A = 8;
            dataType16.V = 53;
            dataType16.w = "DOUBLE";
            dataType16.T = null;
            dataType16.o = "DOUBLE";
            dataType16.apm = true;
            dataType16.G = true;
            dataType16.apn = null;
            dataType16.u = null;
            dataTypes.Add(dataType16);
            TypeMapping dataType18 = new TypeMapping();
            dataType18.a = "DECIMAL";
            dataType18.A = 7;
            dataType18.V = 38;
            dataType18.w = "DECIMAL({0},{1})";
            dataType18.T = "precision, scale";
            dataType18.o = "DECIMAL";
            dataType18.apm = true;
            dataType18.G = false;
            dataType18.apn = "38";
            dataType18.u = "0";
            dataTypes.Add(dataType18);
            TypeMapping dataType20 = new TypeMapping();
            dataType20.a = "DATE";
            dataType20.A = 5;
            dataType20.V = 3;
            dataType20.w = "DATE";
            dataType20.T = null;
            dataType20.o = "DATE";
            dataType20.apm = true;
            dataType20.G = true;
            dataType20.apn = null;
            dataType20.u = null;
            dataTypes.Add(dataType20);
            TypeMapping dataType22 = new TypeMapping();
            dataType22.a = "TIME";
            dataType22.A = 17;
            dataType22.V = 5;
            dataType22.w = "TIME";
            dataType22.T = null;
            dataType22.o = "TIME";
            dataType22.apm = true;
            dataType22.G = true;
            dataType22.apn = null;
            dataType22.u = null;
            dataTypes.Add(dataType22);
            TypeMapping dataType24 = new TypeMapping();
            dataType24.a = "TIMESTAMP";
            dataType24.A = 6;
            dataType24.V = 8;
            dataType24.w = "TIMESTAMP";
            dataType24.T = null;
            dataType24.o = "TIMESTAMP";
            dataType24.apm = true;
            dataType24.G = true;
            dataType24.apn = null;
            dataType24.u = null;
            dataTypes.Add(dataType24);
            // The schema lookup comes after the fixed list is built, so a failure still leaves a
            // usable result.
            DataTable dataTypesSchema;
            try
            {
                dataTypesSchema = ConnectionInfo.GetSchema("DATATYPES");
            }
            catch (Exception)
            {
                // Any exception from GetSchema returns the 14 fixed entries without the UUID
                // check.
                return dataTypes;
            }

            // Collects the first column of every schema row in upper case, so a server spelling
            // such as "uuid" still matches "UUID". A null schema leaves the list empty, and UUID
            // is not added.
            ItemList<string> typeNames = new ItemList<string>();
            if (dataTypesSchema != null)
            {
                for (int i = 0; i < dataTypesSchema.Rows.Count; i++)
                {
                    typeNames.Add(((string)dataTypesSchema.Rows[i].ItemArray[0]).ToUpper());
                }
            }
            if (typeNames.Contains("UUID"))
            {
                TypeMapping dataType26 = new TypeMapping();
                dataType26.a = "UUID";
                dataType26.A = 9;
                dataType26.V = 16;
                dataType26.w = "UUID";
                dataType26.T = null;
                dataType26.o = "UUID";
                dataType26.apm = false;
                dataType26.G = false;
                dataType26.apn = null;
                dataType26.u = null;
                dataTypes.Add(dataType26);
            }
            return dataTypes;
        }

        /// <summary>
        /// Reads column metadata from sys_tablecolumns, filtered by whichever of catalog, schema
        /// and table are non-null. A null argument drops its filter, while an empty string still
        /// filters on an empty value.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string columnName)
        {
            Us();
            Y(StringUtil2.ut("Invoking getColumns({0}, {1}, {2})", new string[3] { catalog, schema, table }), DataAccessBase.T);
            TextBuilder2 filter = new TextBuilder2();
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            // The catalog clause is tested first, so it never needs a leading AND.
            if (catalog != null)
            {
                if (filter.t() == 0)
                {
                    filter.nwd(" WHERE ");
                }
                filter.nwd(" CatalogName = @catalog");
                queryParameterCollection.Add(new QueryParameter("catalog", catalog));
            }
            // Later clauses add AND only when a clause is already present. For example, catalog
            // null, schema "s" and table "t" give " WHERE  SchemaName = @schema AND  TableName =
            // @table".
            if (schema != null)
            {
                if (filter.t() == 0)
                {
                    filter.nwd(" WHERE ");
                }
                else
                {
                    filter.nwd(" AND ");
                }
                filter.nwd(" SchemaName = @schema");
                // Each parameter name matches its @ placeholder in the filter text, and each is
                // added only alongside its clause.
                queryParameterCollection.Add(new QueryParameter("schema", schema));
            }
            if (table != null)
            {
                if (filter.t() == 0)
                {
                    filter.nwd(" WHERE ");
                }
                else
                {
                    filter.nwd(" AND ");
                }
                filter.nwd(" TableName = @table");
                queryParameterCollection.Add(new QueryParameter("table", table));
            }
            // With all three filters null the query has no WHERE and covers every table's columns.
            return QueryColumns("SELECT * FROM sys_tablecolumns" + filter.ToString(), queryParameterCollection);
        }

        /// <summary>
        /// Runs the column query through H and converts its rows. Rows are read before the finally
        /// block, so the reader is fully consumed before its D is called.
        /// </summary>
        private ColumnInfo[] QueryColumns(string sql, QueryParameterCollection queryParameterCollection)
        {
            RecordReader reader = null;
            try
            {
                reader = H(sql, queryParameterCollection);
                ColumnInfo[] result = ReadColumns(reader);
                Y("Success getColumns. columnCount:" + result.Length, DataAccessBase.amf);
                return result;
            }
            finally
            {
                // The null check covers H throwing before the reader is assigned. The finally
                // block reaches D on both success and failure.
                reader?.D();
            }
        }

        /// <summary>
        /// Turns each result row into a ColumnInfo, using defaults for absent values: -99 for
        /// DataType, -1 for Ordinal, 0 for lengths and numbers, true for IsNullable, false for the
        /// other flags and "" for text. A result set with no rows leaves the list empty.
        /// </summary>
        private ColumnInfo[] ReadColumns(RecordReader resultSet)
        {
            ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
            if (columns != null)
            {
                while (resultSet.E())
                {
                    string catalog = resultSet.c("CatalogName", "");
                    string schema = resultSet.c("SchemaName", "");
                    string tableName = resultSet.c("TableName", "");
                    string columnName = resultSet.c("ColumnName", "");
                    int dataType = resultSet.D("DataType", -99);
                    int length = resultSet.D("Length", 0);
                    int scale = resultSet.D("NumericScale", 0);
                    bool isNullable = resultSet.E("IsNullable", true);
                    string description = resultSet.c("Description", "");
                    int ordinal = resultSet.D("Ordinal", -1);
                    bool isAutoIncrement = resultSet.E("IsAutoIncrement", false);
                    bool isGenerated = resultSet.E("IsGeneratedColumn", false);
                    bool isReadOnly = resultSet.E("IsReadOnly", false);
                    bool isKey = resultSet.E("IsKey", false);
                    int precision = resultSet.D("NumericPrecision", 0);
                    bool isHidden = resultSet.E("IsHidden", false);
                    string internalType = resultSet.c("InternalType", "");
                    // Extended properties are a two-item list: the key "SystemDataType" followed
                    // by the row's InternalType text.
                    ItemList<string> extendedProperties = new ItemList<string>();
                    extendedProperties.Add("SystemDataType");
                    extendedProperties.Add(internalType);
                    ColumnInfo columnInfo = new ColumnInfo(ordinal, catalog, schema, tableName, columnName, dataType, 0, length, precision, scale, isGenerated, true, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, null, extendedProperties);
                    Y(StringUtil2.ut("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", new string[9]
                    {
                        columnInfo.GetCatalogName(),
                        columnInfo.GetSchemaName(),
                        columnInfo.GetColumnName(),
                        columnInfo.GetDataTypeName(),
                        columnInfo.GetDataType()+"",
                        columnInfo.GetColumnSize()+"",
                        columnInfo.GetPrecision()+"",
                        columnInfo.GetScale()+"",
                        columnInfo.GetIsKey()+""
                    }), DataAccessBase.T);
                    columns.Add(columnInfo);
                }
            }
            return columns.l(typeof(ColumnInfo));
        }

        /// <summary>
        /// Picks the keyword by t().y alone: TEMP below 21, LOCAL TEMP from 21 upward.
        /// </summary>
        public override string GetTempKeyword(bool temp)
        {
            if (t().y < 21)
            {
                return "TEMP";
            }
            return "LOCAL TEMP";
        }

        /// <summary>
        /// Creates a table from a query's result, then adds a primary key. The ALTER must follow
        /// the CREATE because it targets the table the CREATE makes. keys is inserted verbatim into
        /// the ADD PRIMARY KEY list.
        /// </summary>
        public override void CreateTempTableAs(SqlTable destTempTable, string sql, string keys, bool v4)
        {
            string name = hy(destTempTable.GetName());
            // Each name part passes through hy before the full name is built with '"' as the quote
            // character.
            string tableName = SqlTable.CreateBuilder(hy(destTempTable.GetCatalog()), hy(destTempTable.GetSchema()), name).Build().GetFullName('"').ToString();
            // When v4 is false the keyword is empty, and the statement reads "CREATE  TABLE" for
            // an ordinary table.
            string tempKeyword = v4 ? GetTempKeyword(temp: true) : "";
            string createSql = "CREATE " + tempKeyword + " TABLE " + tableName + " AS (" + sql + ")";
            try
            {
                i(new SQLQuery(new SqlParser(createSql), QueryType.CMD_UPDATE), null);
            }
            catch (Exception ex)
            {
                // Both failures are rethrown tagged "[CDC Destination]" with the table name and
                // the cause, so it shows which of the two steps failed.
                throw new MIRORELException("[CDC Destination]", "Failed to create the temp table, table: '" + tableName + "', error: " + StringUtil2.wZ(ex), ex);
            }
            string alterSql = "ALTER TABLE " + tableName + " ADD PRIMARY KEY(" + keys + ")";
            try
            {
                i(new SQLQuery(new SqlParser(alterSql), QueryType.CMD_UPDATE), null);
            }
            catch (Exception ex2)
            {
                throw new MIRORELException("[CDC Destination]", "Failed to add primary key for the temp table, table: '" + tableName + "', error: " + StringUtil2.wZ(ex2), ex2);
            }
        }

        /// <summary>
        /// Builds a staging table whose columns copy originTable's metadata, optionally dropping an
        /// existing one first. It returns the table name built from hy applied to each part of
        /// destTable.
        /// </summary>
        public override SqlTable CreateTempTable(SqlTable originTable, SqlTable destTable, bool needDrop, CastContext syncConfig)
        {
            string name = hy(destTable.GetName());
            SqlTable sqlTable = SqlTable.CreateBuilder(hy(destTable.GetCatalog()), hy(destTable.GetSchema()), name).Build();
            // A failed drop is caught and passed to N with the name and message. It is not
            // rethrown, so creation is still attempted.
            if (needDrop)
            {
                string fullName = sqlTable.GetFullName();
                string sql = StringUtil2.ui("DROP TABLE IF EXISTS {0}", hQ(fullName));
                SqlParser sqlParser = new SqlParser(sql);
                try
                {
                    i(new SQLQuery(sqlParser, QueryType.CMD_UPDATE), null);
                }
                catch (Exception ex)
                {
                    N(DataAccessBase.T, "Unable to drop the temp table[{0}], error: {1}", new object[2] { fullName, StringUtil2.wZ(ex) });
                }
            }
            try
            {
                // Validation sits inside the try, so a missing name surfaces through the same
                // wrapped error as a creation failure.
                if (originTable == null || StringUtil2.Tk(originTable.GetName()) || sqlTable == null || StringUtil2.Tk(sqlTable.GetName()))
                {
                    throw new Exception("Lack of the original table name or temp table name.");
                }
                // Column metadata comes from GetColumns, so an origin table with no rows in
                // sys_tablecolumns ends with "Lack of the column information."
                ColumnInfo[] columns = GetColumns(originTable.GetCatalog(), originTable.GetSchema(), originTable.GetName(), null);
                if (columns == null || columns.Length < 1)
                {
                    throw new Exception("Lack of the column information.");
                }
                // Unlike GetTempKeyword, this passes null rather than "TEMP" when t().y is below
                // 21.
                string tempKeyword = t().y >= 21 ? "LOCAL TEMP" : null;
                CacheHelper.d(this, sqlTable, columns, tempKeyword, null, syncConfig);
            }
            catch (Exception ex2)
            {
                // The message names the staging table, or "" when sqlTable is null, and embeds the
                // inner error text.
                throw ExceptionFactory.a(Le(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[2] { (sqlTable == null) ? "" : sqlTable.GetFullName(), StringUtil2.wZ(ex2) });
            }
            return sqlTable;
        }

        /// <summary>
        /// Applies staged rows by running one or two generated statements through i. When there are
        /// two, the update runs before the insert. If the insert ran first, copied rows that match
        /// a key and have _cdatasync_active = 1 would be closed by the update too.
        /// </summary>
        public override void ApplyChanges(SqlTable originTable, SqlTable tempTable, CastContext syncConfig)
        {
            string name = hy(tempTable.GetName());
            SqlTable to = SqlTable.CreateBuilder(hy(tempTable.GetCatalog()), hy(tempTable.GetSchema()), name).Build();
            string name2 = hy(originTable.GetName());
            SqlTable orgi = SqlTable.CreateBuilder(hy(originTable.GetCatalog()), hy(originTable.GetSchema()), name2).Build();
            // The key list comes from syncConfig.api and is used unchanged for every statement
            // built below.
            string[] keyColumns = syncConfig.api;
            string tempTableName = JO(DataAccessBase.Id(to, L));
            string originTableName = JO(DataAccessBase.Id(orgi, L));
            // When both syncConfig.y and syncConfig.U hold, the merge-style SQL is used. It reads
            // column names through GetColumns and picks the latest staged row per key.
            if (syncConfig.y && syncConfig.U)
            {
                string sql = BuildMergeSql(to, orgi, keyColumns, false);
                i(new SQLQuery(new SqlParser(sql), QueryType.CMD_UPDATE), null);
                string sql2 = BuildMergeSql(to, orgi, keyColumns, true);
                i(new SQLQuery(new SqlParser(sql2), QueryType.CMD_UPDATE), null);
            }
            else if (syncConfig.Y(4))
            {
                string sql3 = BuildUpdateSql(tempTableName, originTableName, keyColumns, false);
                i(new SQLQuery(new SqlParser(sql3), QueryType.CMD_UPDATE), null);
            }
            else
            {
                string sql4 = BuildUpdateSql(tempTableName, originTableName, keyColumns, false);
                i(new SQLQuery(new SqlParser(sql4), QueryType.CMD_UPDATE), null);
                string sql5 = BuildUpdateSql(tempTableName, originTableName, keyColumns, true);
                i(new SQLQuery(new SqlParser(sql5), QueryType.CMD_UPDATE), null);
            }
        }

        /// <summary>
        /// Hands the type name and "timestamp_ntz" to StringUtil2.kC and returns its result.
        /// </summary>
        protected internal override bool IsTimestampNtzType(string dataType)
        {
            return StringUtil2.kC(dataType, "timestamp_ntz");
        }

        /// <summary>
        /// With onlyInsert true it copies whole rows with SELECT *, so both tables need the same
        /// column count and order; keyColumns are not used then. Otherwise it closes every active
        /// destination row whose keys match a source row, setting _cdatasync_end from that row's
        /// _cdatasync_start.
        /// </summary>
        protected internal string BuildUpdateSql(string destTableName, string sourceTableName, string[] keyColumns, bool onlyInsert)
        {
            if (onlyInsert)
            {
                return "INSERT INTO " + destTableName + " SELECT * FROM " + sourceTableName;
            }
            TextBuilder2 sb = new TextBuilder2();
            sb.nwd("UPDATE ").nwd(destTableName)
                .nwd(" SET _cdatasync_active = 0, _cdatasync_end = ")
                .nwd(sourceTableName).nwd("._cdatasync_start FROM ")
                .nwd(sourceTableName).nwd(" WHERE ");
            // Key comparisons are joined with AND. Names go in verbatim, without hQ. For example,
            // keys id and k with tables D and S give "... WHERE D.id = S.id AND D.k = S.k AND
            // D._cdatasync_active = 1;".
            for (int i = 0; i < keyColumns.Length; i++)
            {
                if (i != 0)
                {
                    sb.nwd(" AND ");
                }
                sb.nwd(destTableName).nwd(".").nwd(keyColumns[i]).nwd(" = ")
                    .nwd(sourceTableName).nwd(".").nwd(keyColumns[i]);
            }
            sb.nwd(" AND ").nwd(destTableName).nwd("._cdatasync_active = 1;");
            return sb.ToString();
        }

        /// <summary>
        /// Identifiers here pass through hQ, unlike in BuildUpdateSql. The column list comes from
        /// GetColumns on sourceTable, so tempTable must carry every one of those columns under the
        /// same names.
        /// </summary>
        protected internal string BuildMergeSql(SqlTable sourceTable, SqlTable tempTable, string[] keyColumns, bool onlyInsert)
        {
            ColumnInfo[] columns = GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), null);
            string sourceName = JO(DataAccessBase.Id(sourceTable, L));
            string tempName = JO(DataAccessBase.Id(tempTable, L));
            TextBuilder2 sb = new TextBuilder2();
            if (onlyInsert)
            {
                sb.nwd("INSERT INTO " + sourceName + " (");
                // The closing parenthesis is written after the last column name instead of a
                // comma.
                for (int i = 0; i < columns.Length; i++)
                {
                    sb.nwd(hQ(columns[i].GetColumnName()));
                    if (i != columns.Length - 1)
                    {
                        sb.nwd(", ");
                    }
                    else
                    {
                        sb.nwd(")");
                    }
                }
                sb.nwd(" SELECT ");
                for (int j = 0; j < columns.Length; j++)
                {
                    sb.nwd("[A].");
                    sb.nwd(hQ(columns[j].GetColumnName()));
                    if (j != columns.Length - 1)
                    {
                        sb.nwd(", ");
                    }
                }
                sb.nwd(" FROM ").nwd(tempName).nwd(" AS [A] ");
                // The derived table [B] holds, per key combination, the highest _cdatasync_start
                // in tempTable. Joining [A] to it on the keys keeps only each key's latest staged
                // row.
                sb.nwd("INNER JOIN (SELECT ");
                for (int k = 0; k < keyColumns.Length; k++)
                {
                    if (k != 0)
                    {
                        sb.nwd(", ");
                    }
                    sb.nwd(hQ(keyColumns[k]));
                }
                sb.nwd(", max(").nwd(hQ("_cdatasync_start")).nwd(") AS [T] FROM ").nwd(tempName).nwd(" GROUP BY ");
                for (int l = 0; l < keyColumns.Length; l++)
                {
                    if (l != 0)
                    {
                        sb.nwd(", ");
                    }
                    sb.nwd(hQ(keyColumns[l]));
                }
                sb.nwd(") AS [B] ");
                sb.nwd("ON ");
                for (int m = 0; m < keyColumns.Length; m++)
                {
                    if (m != 0)
                    {
                        sb.nwd(" AND ");
                    }
                    sb.nwd("[A].").nwd(hQ(keyColumns[m])).nwd(" = ")
                        .nwd("[B].").nwd(hQ(keyColumns[m]));
                }
                // Only latest rows that are still active are inserted. For example, with staged
                // rows for id 7 starting at 10 and 20, only the 20 row is taken; two rows sharing
                // the maximum start are both inserted.
                sb.nwd(" WHERE [A].").nwd(hQ("_cdatasync_start")).nwd(" = [B].[T] AND [A].")
                    .nwd(hQ("_cdatasync_active")).nwd(" = 1;");                return sb.ToString();
            }
            // The update path mirrors BuildUpdateSql: it closes active sourceTable rows that have
            // a key match in tempTable and copies tempTable's _cdatasync_start into
            // _cdatasync_end.
            sb.nwd("UPDATE ").nwd(sourceName).nwd(" SET ").nwd(hQ("_cdatasync_active")).nwd(" = 0, ")
                .nwd(hQ("_cdatasync_end")).nwd(" = ").nwd(tempName).nwd(".").nwd(hQ("_cdatasync_start"))
                .nwd(" FROM ").nwd(tempName).nwd(" WHERE ");
            for (int n = 0; n < keyColumns.Length; n++)
            {
                if (n != 0)
                {
                    sb.nwd(" AND ");
                }
                sb.nwd(sourceName).nwd(".").nwd(hQ(keyColumns[n])).nwd(" = ").nwd(tempName).nwd(".")
                    .nwd(hQ(keyColumns[n]));
            }
            sb.nwd(" AND ").nwd(sourceName).nwd(".").nwd(hQ("_cdatasync_active"))
                .nwd(" = 1;");
            return sb.ToString();
        }
    }
}
