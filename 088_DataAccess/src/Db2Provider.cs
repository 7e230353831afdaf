/*
 * Adapts the shared RealDbDataAccess base to DB2. It builds a connection string from server, port
 * and optional database, user and password properties, and supplies a capability set, a type map,
 * and DB2 SQL for temp tables, MERGE upserts and MAX queries. Metadata calls query the driver's
 * system tables: GetColumns filters sys_tablecolumns with LIKE parameters, and when the
 * connection's merge bit is set and a table is named it first reads SYS_FOREIGNKEYS so each column
 * can carry its reference. MergeTables reads the target's columns, picks the key columns and hands
 * names and key positions to BuildMergeStatement. One static RebuildOptions object, shared by
 * every instance, decides upper-casing and quoting, and the nested IndexOfRewriter turns INDEXOF
 * calls into LOCATE minus one.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{

    /// <summary>
    /// Provider for DB2 connections; most members override base hooks, and the private helpers
    /// below serve GetColumns and MergeTables.
    /// </summary>
    internal class Db2Provider : RealDbDataAccess
    {
        // Static

        private static RebuildOptions rebuildOptions = RebuildOptions.DB2.Clone();

        // Indentifying DB2 by driver name

        public static bool IsDb2ConnectionString(string aason)
        {
            // True only for a non-empty name that matches "db2" or the driver assembly name used
            // by CreateDialect, ignoring case. For example "DB2" gives true, while null or ""
            // gives false before any match is tried.
            return ! (StringUtil.IsNullOrEmpty(aason) ||
                (!StringUtil.MatchesIgnoreCase(aason, "db2") && !StringUtil.MatchesIgnoreCase(aason, "System.Data.CData.DB2")));
        }

        // Instance

        public Db2Provider(IDataConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns the shared static object rather than a new one per call.
        /// </summary>
        public override RebuildOptions CreateRebuildOptions() {
            return rebuildOptions;
        }

        /// <summary>
        /// Starts from the base capabilities, stores the result in the inherited capabilities
        /// field, and then turns on schemas, upsert, temp tables, MERGE and ALTER. Catalogs are
        /// described by the "database" and "server" properties, the same keys BuildConnectionString
        /// reads.
        /// </summary>
        public override ProviderCapabilities GetCache() {
            capabilities = base.GetCache();
            capabilities.SupportsSchemas = true;
            capabilities.CatalogProperties = new string[]{"database", "server"};
            capabilities.SupportsUpsert = true;
            capabilities.SupportsTempTables = true;
            capabilities.SupportsMerge = true;
            capabilities.SupportsAlter = true;
            return capabilities;
        }

        /// <summary>
        /// Fixed identifier; it does not depend on the connection.
        /// </summary>
        public override string GetServerName() {
            return "CDataDB2DataAccess";
        }

        /// <summary>
        /// Requires a live connection, logs at apiLogLevel, and reads catalog names from the
        /// driver's sys_catalogs table through ReadCatalogs.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            EnsureConnected();
            Log("Invoking getCatalogs()", apiLogLevel);
            return ReadCatalogs(ExecuteSimpleQuery("SELECT CatalogName FROM sys_catalogs", null));
        }

        /// <summary>
        /// Delegates to the shared schema reader after connecting; a null catalog is passed on
        /// unchanged.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            EnsureConnected();
            Log("Invoking getSchemas(" + catalog + ")", apiLogLevel);
            return ReadEvdeFenSchemas(catalog);
        }

        /// <summary>
        /// Builds an optional WHERE clause over sys_tablecolumns in which each non-null argument
        /// adds a LIKE filter, so wildcard characters in the arguments act as patterns. The
        /// foreign-key lookup runs only when needed, the reader is closed on every path, and any
        /// failure is rethrown as a ProviderException.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string columnNamePattern)
        {
            EnsureConnected();
            Log("Invoking getColumns(" + catalog + ", " + schema + ", " + table + ")", columnLogLevel);
            try
            {
                // The filter text is built first and the SELECT prefix is inserted afterwards, so
                // an empty buffer length means no filter has been added yet and tells each branch
                // whether to write WHERE or AND.
                TextBuffer textBuffer = new TextBuffer();
                QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
                if (catalog != null)
                {
                    // Catalog is the first filter, so the buffer is always empty here and WHERE is
                    // always written.
                    bool flag = textBuffer.GetLength() == 0;
                    if (flag)
                    {
                        textBuffer.Append(" WHERE ");
                    }
                    textBuffer.Append(" CatalogName LIKE @catalog");
                    queryParameterCollection.Add(new QueryParameter("catalog", catalog));
                }
                // With catalog null, schema "S" and table "T" the final text is "SELECT * FROM
                // sys_tablecolumns WHERE  SchemaName LIKE @schema AND  TableName LIKE @table".
                if (schema != null)
                {
                    bool flag = textBuffer.GetLength() == 0;
                    if (flag)
                    {
                        textBuffer.Append(" WHERE ");
                    }
                    else
                    {
                        textBuffer.Append(" AND ");
                    }
                    textBuffer.Append(" SchemaName LIKE @schema");
                    queryParameterCollection.Add(new QueryParameter("schema", schema));
                }
                if (table != null)
                {
                    bool flag = textBuffer.GetLength() == 0;
                    if (flag)
                    {
                        textBuffer.Append(" WHERE ");
                    }
                    else
                    {
                        textBuffer.Append(" AND ");
                    }
                    textBuffer.Append(" TableName LIKE @table");
                    queryParameterCollection.Add(new QueryParameter("table", table));
                }
                // Inserting at position 0 puts the table name in front of whatever filters were
                // built; with all three arguments null the query reads every row of
                // sys_tablecolumns.
                textBuffer.Insert(0, "SELECT * FROM sys_tablecolumns");
                TableReader reader = null;
                ColumnInfo[] result;
                try
                {
                    ConnectionTarget[] foreignKeys = null;
                    // Foreign keys are fetched only when the connection number has the mergeFlag
                    // bit set and a non-empty table name was given; otherwise foreignKeys stays
                    // null and no column gets a reference.
                    bool flag2 = (GetConnectionNumber() & mergeFlag) != 0 && !StringUtil.IsNullOrEmpty(table);
                    if (flag2)
                    {
                        // This query opens and closes its own reader before the column query
                        // starts, so only one reader is open at a time.
                        foreignKeys = ReadForeignKeyTargets(catalog, schema, table);
                    }
                    reader = ExecuteSimpleQuery(textBuffer.ToString(), queryParameterCollection);
                    result = ReadColumnsFromReader(reader, foreignKeys);
                }
                finally
                {
                    // reader is still null if ExecuteSimpleQuery threw, so the check avoids
                    // closing a reader that was never opened.
                    bool flag3 = reader != null;
                    if (flag3)
                    {
                        reader.Close();
                    }
                }
                return result;
            }
            catch (Exception exception)
            {
                // Every exception, including one from the foreign-key lookup, becomes a
                // ProviderException tagged "DB2DataContext" that keeps only the text from
                // ExceptionMessages.
                throw new ProviderException("DB2DataContext", ExceptionMessages.GetMessage(exception));
            }
        }

        /// <summary>
        /// Connects and logs, then reads primary keys through the shared reader.
        /// </summary>
        public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            EnsureConnected();
            Log("Invoking getPrimaryKeys(" + catalog + ", " + schema + ", " + table + ")", apiLogLevel);
            return ReadEvdeFenPrimaryKeys(catalog, schema, table);
        }

        /// <summary>
        /// The direction argument is passed through unchanged and also appears in the log line.
        /// </summary>
        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
        {
            EnsureConnected();
            Log(string.Concat(new string[]
            {
                "Invoking getForeignKeys(" + catalog + ", " + schema + ", " + table + ", " + direction + ")",
            }), apiLogLevel);
            return ReadEvdeFenForeignKeys(catalog, schema, table, direction);
        }

        /// <summary>
        /// When mode 1 and flag bit 32 are both set, the bit is cleared on the object returned by
        /// settings.Copy() before the base mapping runs, and a note is logged on the SqlCache
        /// channel for the current user.
        /// </summary>
        public override ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings) {
            ConnectionSettings connectionSettings = settings.Copy();
            bool flag = connectionSettings.HasMode(1) && connectionSettings.HasFlag(32);
            if (flag) {
                LogWithModule(columnLogLevel, (ILogModule)LogEntry2.SqlCache.WithChannel(GetUserName()), "The column data type alteration is disabled.", Array.Empty<object>());
                // -33 is ~32 in two's complement, so the AND clears only bit 32; for example Flags
                // 43 becomes 11.
                connectionSettings.Flags &= -33;
            }

            return base.MapRow(resultSet, table, connectionSettings);
        }

        /// <summary>
        /// Normalizes the target's catalog, schema and name, reads its columns through GetColumns,
        /// and records the positions of the columns TableHelper.IsMatchColumn accepts as merge
        /// keys. It then runs one MERGE from source into target; the source name is quoted but not
        /// normalized.
        /// </summary>
        public override void MergeTables(SqlTable source, SqlTable target, ConnectionSettings settings) {
            SqlTable sqlTable = new SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
            // The names reach GetColumns as LIKE patterns, so the column list is whatever
            // sys_tablecolumns returns for those patterns, in the driver's order.
            ColumnInfo[] columns = GetColumns(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), null);
            ItemList2<int> keyIndexList = new ItemList2<int>();
            ItemList2<string> columnNames = new ItemList2<string>();
            for (int i = 0; i < columns.Length; i++) {
                ColumnInfo columnInfo = columns[i];
                columnNames.Add(columnInfo.GetColumnName());
                if (TableHelper.IsMatchColumn(columnInfo, settings)) {
                    keyIndexList.Add(i);
                }
            }

            // Copies the key positions into a plain int array for BuildMergeStatement. For
            // example, if only columns 0 and 2 match, the array is {0, 2}.
            int[] array = new int[keyIndexList.GetCount()];
            for (int j = 0; j < array.Length; j++) {
                array[j] = keyIndexList.Get(j);
            }

            string text = BuildMergeStatement(GetQuotedTableName(sqlTable), GetQuotedTableName(source), columnNames, array);
            ExecuteUpdate(new SQLQuery(new SqlParser(text, null, StatementType.UNKNOWN), 1), null, 0);
        }

        /// <summary>
        /// Normalizes both names, optionally drops the temp table, and then creates it with the
        /// source's column layout through CREATE TABLE ... LIKE. It returns the normalized temp
        /// name, which can differ from the tempTable argument.
        /// </summary>
        public override SqlTable CreateTempTableFrom(SqlTable sourceTable, SqlTable tempTable, bool dropExisting, ConnectionSettings settings) {
            SqlTable sqlTable = new SqlTable(NormalizeIdentifier(sourceTable.GetCatalog()), NormalizeIdentifier(sourceTable.GetSchema()), NormalizeIdentifier(sourceTable.GetName()));
            SqlTable sqlTable2 = new SqlTable(NormalizeIdentifier(tempTable.GetCatalog()), NormalizeIdentifier(tempTable.GetSchema()), NormalizeIdentifier(tempTable.GetName()));
            string text = GetQuotedTableName(sqlTable);
            string text2 = GetQuotedTableName(sqlTable2);
            if (dropExisting) {
                // The compound block runs DROP TABLE through EXECUTE IMMEDIATE, and its CONTINUE
                // handler swallows SQLSTATE 42704, which DB2 raises for an undefined name, so
                // dropping a table that does not exist yet does not fail.
                string text3 = "BEGIN\n  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704' BEGIN END;\n  EXECUTE IMMEDIATE 'DROP TABLE " + text2 + "';\nEND\n";
                ExecuteUpdate(new SQLQuery(new SqlParser(text3, null, StatementType.UNKNOWN), 1), null, 0);
            }

            // Placeholder {0} takes the temp name and {1} the source name, matching the order of
            // the array below.
            string text4 = "CREATE TABLE {0} LIKE {1}";
            ExecuteUpdate(new SQLQuery(new SqlParser(StringUtil.Format(text4, new string[]{
            text2,
            text
        }), null, StatementType.UNKNOWN), 1), null, 0);
            return sqlTable2;
        }

        /// <summary>
        /// Fixed provider label, separate from GetServerName.
        /// </summary>
        public override string ProviderName() {
            return "DB2";
        }

        /// <summary>
        /// Loads the driver assembly by the same name IsDb2ConnectionString accepts, whatever name,
        /// connection string or properties are passed.
        /// </summary>
        protected internal override AssemblyLoader CreateDialect(string name, string connectionString, KeyValueMap<string, string> properties) {
            return AssemblyLoader.Load("System.Data.CData.DB2");
        }

        /// <summary>
        /// Both flags are true, so the rewriter asks its base to normalize names as well as types,
        /// in addition to rewriting INDEXOF.
        /// </summary>
        protected internal override NameAndTypeNormalizer CreateSqlModifier() {
            return new IndexOfRewriter(this, true, true);
        }

        /// <summary>
        /// Server and port are required: a null or empty value throws a ProviderException before
        /// anything is returned. Database, user and password are added only when non-empty, and
        /// every value is copied into the string as given. For example server "host1" and port
        /// "50000" with nothing else give "Server=host1;Port=50000;".
        /// </summary>
        protected internal override string BuildConnectionString(KeyValueMap<string, string> properties) {
            TextBuffer textBuffer = new TextBuffer();
            string text = properties.Get("server");
            bool flag = text == null || text.Length <= 0;
            if (flag) {
                throw new ProviderException("DB2", "You must provide a server to connect.");
            }

            textBuffer.Append("Server=").Append(text).Append(";");
            string text2 = properties.Get("port");
            bool flag2 = text2 == null || text2.Length <= 0;
            if (flag2) {
                throw new ProviderException("DB2", "To connect please provide a value for port.");
            }

            textBuffer.Append("Port=").Append(text2).Append(";");
            string text3 = properties.Get("database");
            bool flag3 = text3 != null && text3.Length > 0;
            if (flag3) {
                textBuffer.Append("Database=").Append(text3).Append(";");
            }

            string text4 = properties.Get("user");
            bool flag4 = text4 != null && text4.Length > 0;
            if (flag4) {
                textBuffer.Append("User=").Append(text4).Append(";");
            }

            string text5 = properties.Get("password");
            bool flag5 = text5 != null && text5.Length > 0;
            if (flag5) {
                textBuffer.Append("Password=").Append(text5).Append(";");
            }

            return textBuffer.ToString();
        }

        /// <summary>
        /// Quotes the table from its three parts and upper-cases both the quoted name and the
        /// column when the shared options say identifiers are stored upper case. The column serves
        /// as both the MAX argument and the alias, so column "id" gives "SELECT MAX(ID) AS ID FROM"
        /// followed by the quoted name.
        /// </summary>
        protected internal override string BuildMaxValueQuery(string column, string catalog, string schema, string table) {
            string text = GetQuotedTableName(new SqlTable(catalog, schema, table));
            text = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(text) : text;
            column = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(column) : column);
            return StringUtil.Format("SELECT MAX({0}) AS {0} FROM {1}", new string[]{
            column,
            text
        });
        }

        /// <summary>
        /// Builds the DB2 type table as an ordered list. Entries sharing a SourceType are added in
        /// rising MaxLength order: VARCHAR goes to VARCHAR(n) up to 4000, then CLOB up to 1048576,
        /// then CLOB(n) up to 2147483647. Formats containing {0} list "length" in CreateParams,
        /// DECIMAL uses "precision, scale", and fixed formats have null.
        /// </summary>
        protected internal override ObjectList CreateTypeMap() {
            ObjectList typeMap = new ObjectList();
            DataTypeInfo2 rc = new DataTypeInfo2();
            rc.MaxLength = 4000;
            rc.CreateFormat = "VARCHAR({0})";
            rc.CreateParams = "length";
            rc.SourceType = "VARCHAR";
            rc.IsFixedSize = false;
            rc.IsExact = true;
            rc.DefaultPrecision = null;
            rc.DefaultScale = null;
            rc.DataTypeCode = 16;
            rc.TypeName = "VARCHAR";
            typeMap.Add(rc);
            DataTypeInfo2 rc2 = new DataTypeInfo2();
            rc2.MaxLength = 1048576;
            rc2.CreateFormat = "CLOB";
            rc2.CreateParams = null;
            rc2.SourceType = "VARCHAR";
            rc2.IsFixedSize = true;
            rc2.IsExact = true;
            rc2.DefaultPrecision = null;
            rc2.DefaultScale = null;
            rc2.DataTypeCode = 16;
            rc2.TypeName = "CLOB";
            typeMap.Add(rc2);
            // Third VARCHAR step: the same CLOB type as the previous entry, but with an explicit
            // length and a MaxLength of 2147483647.
            DataTypeInfo2 rc3 = new DataTypeInfo2();
            rc3.MaxLength = 2147483647;
            rc3.CreateFormat = "CLOB({0})";
            rc3.CreateParams = "length";
            rc3.SourceType = "VARCHAR";
            rc3.IsFixedSize = false;
            rc3.IsExact = true;
            rc3.DefaultPrecision = null;
            rc3.DefaultScale = null;
            rc3.DataTypeCode = 16;
            rc3.TypeName = "CLOB";
            typeMap.Add(rc3);
            // CHAR sources start here with CHARACTER(n) up to 255, followed by VARCHAR(n) up to
            // 32704 and CLOB(n) beyond. The last two set Flags to 16, which the VARCHAR-source
            // entries do not.
            DataTypeInfo2 rc4 = new DataTypeInfo2();
            rc4.MaxLength = 255;
            rc4.CreateFormat = "CHARACTER({0})";
            rc4.CreateParams = "length";
            rc4.SourceType = "CHAR";
            rc4.IsFixedSize = false;
            rc4.IsExact = true;
            rc4.DefaultPrecision = null;
            rc4.DefaultScale = null;
            rc4.DataTypeCode = 23;
            rc4.TypeName = "CHARACTER";
            typeMap.Add(rc4);
            DataTypeInfo2 rc5 = new DataTypeInfo2();
            rc5.MaxLength = 32704;
            rc5.Flags = 16;
            rc5.CreateFormat = "VARCHAR({0})";
            rc5.CreateParams = "length";
            rc5.SourceType = "CHAR";
            rc5.IsFixedSize = false;
            rc5.IsExact = true;
            rc5.DefaultPrecision = null;
            rc5.DefaultScale = null;
            rc5.DataTypeCode = 23;
            rc5.TypeName = "VARCHAR";
            typeMap.Add(rc5);
            DataTypeInfo2 rc6 = new DataTypeInfo2();
            rc6.MaxLength = 2147483647;
            rc6.Flags = 16;
            rc6.CreateFormat = "CLOB({0})";
            rc6.CreateParams = "length";
            rc6.SourceType = "CHAR";
            rc6.IsFixedSize = false;
            rc6.IsExact = true;
            rc6.DefaultPrecision = null;
            rc6.DefaultScale = null;
            rc6.DataTypeCode = 23;
            rc6.TypeName = "CLOB";
            typeMap.Add(rc6);
            // A BIT source is stored as SMALLINT, under a different DataTypeCode from the SMALLINT
            // entry further down.
            DataTypeInfo2 rc7 = new DataTypeInfo2();
            rc7.MaxLength = 5;
            rc7.CreateFormat = "SMALLINT";
            rc7.CreateParams = null;
            rc7.SourceType = "BIT";
            rc7.IsFixedSize = true;
            rc7.IsExact = true;
            rc7.DefaultPrecision = null;
            rc7.DefaultScale = null;
            rc7.DataTypeCode = 3;
            rc7.TypeName = "SMALLINT";
            typeMap.Add(rc7);
            // BINARY sources step through BINARY(n) up to 255, VARBINARY(n) up to 32704, BLOB up
            // to 1048576 and BLOB(n) up to 2147483647.
            DataTypeInfo2 rc8 = new DataTypeInfo2();
            rc8.MaxLength = 255;
            rc8.CreateFormat = "BINARY({0})";
            rc8.CreateParams = "length";
            rc8.SourceType = "BINARY";
            rc8.IsFixedSize = false;
            rc8.IsExact = true;
            rc8.DefaultPrecision = null;
            rc8.DefaultScale = null;
            rc8.DataTypeCode = 1;
            rc8.TypeName = "BINARY";
            typeMap.Add(rc8);
            DataTypeInfo2 rc9 = new DataTypeInfo2();
            rc9.MaxLength = 32704;
            rc9.CreateFormat = "VARBINARY({0})";
            rc9.CreateParams = "length";
            rc9.SourceType = "BINARY";
            rc9.IsFixedSize = false;
            rc9.DefaultPrecision = null;
            rc9.IsExact = true;
            rc9.DefaultScale = null;
            rc9.DataTypeCode = 1;
            rc9.TypeName = "VARBINARY";
            typeMap.Add(rc9);
            DataTypeInfo2 rc10 = new DataTypeInfo2();
            rc10.MaxLength = 1048576;
            rc10.CreateFormat = "BLOB";
            rc10.CreateParams = null;
            rc10.SourceType = "BINARY";
            rc10.IsFixedSize = true;
            rc10.IsExact = true;
            rc10.DefaultPrecision = null;
            rc10.DefaultScale = null;
            rc10.DataTypeCode = 1;
            rc10.TypeName = "BLOB";
            typeMap.Add(rc10);
            DataTypeInfo2 rc11 = new DataTypeInfo2();
            rc11.MaxLength = 2147483647;
            rc11.CreateFormat = "BLOB({0})";
            rc11.CreateParams = "length";
            rc11.SourceType = "BINARY";
            rc11.IsExact = true;
            rc11.IsFixedSize = false;
            rc11.DefaultPrecision = null;
            rc11.DefaultScale = null;
            rc11.DataTypeCode = 1;
            rc11.TypeName = "BLOB";
            typeMap.Add(rc11);
            // VARBINARY sources have two steps, VARBINARY(n) up to 32704 and BLOB(n) beyond; the
            // first entry carries the TypeName "BINARY".
            DataTypeInfo2 rc12 = new DataTypeInfo2();
            rc12.MaxLength = 32704;
            rc12.CreateFormat = "VARBINARY({0})";
            rc12.CreateParams = "length";
            rc12.SourceType = "VARBINARY";
            rc12.IsFixedSize = false;
            rc12.IsExact = true;
            rc12.DefaultPrecision = null;
            rc12.DefaultScale = null;
            rc12.DataTypeCode = 1;
            rc12.TypeName = "BINARY";
            typeMap.Add(rc12);
            DataTypeInfo2 rc13 = new DataTypeInfo2();
            rc13.MaxLength = 2147483647;
            rc13.CreateFormat = "BLOB({0})";
            rc13.CreateParams = "length";
            rc13.SourceType = "VARBINARY";
            rc13.IsExact = true;
            rc13.IsFixedSize = false;
            rc13.DefaultPrecision = null;
            rc13.DefaultScale = null;
            rc13.DataTypeCode = 1;
            rc13.TypeName = "BLOB";
            typeMap.Add(rc13);
            DataTypeInfo2 rc14 = new DataTypeInfo2();
            rc14.MaxLength = 20;
            rc14.CreateFormat = "BIGINT";
            rc14.CreateParams = null;
            rc14.SourceType = "BIGINT";
            rc14.IsFixedSize = true;
            rc14.IsExact = true;
            rc14.DefaultPrecision = null;
            rc14.DefaultScale = null;
            rc14.DataTypeCode = 12;
            rc14.TypeName = "BIGINT";
            typeMap.Add(rc14);
            DataTypeInfo2 rc15 = new DataTypeInfo2();
            rc15.MaxLength = 10;
            rc15.CreateFormat = "INT";
            rc15.CreateParams = null;
            rc15.SourceType = "INTEGER";
            rc15.IsFixedSize = true;
            rc15.IsExact = true;
            rc15.DefaultPrecision = null;
            rc15.DefaultScale = null;
            rc15.DataTypeCode = 11;
            rc15.TypeName = "INT";
            typeMap.Add(rc15);
            DataTypeInfo2 rc16 = new DataTypeInfo2();
            rc16.MaxLength = 5;
            rc16.CreateFormat = "SMALLINT";
            rc16.CreateParams = null;
            rc16.SourceType = "SMALLINT";
            rc16.IsFixedSize = true;
            rc16.IsExact = true;
            rc16.DefaultPrecision = null;
            rc16.DefaultScale = null;
            rc16.DataTypeCode = 10;
            rc16.TypeName = "SMALLINT";
            typeMap.Add(rc16);
            DataTypeInfo2 rc17 = new DataTypeInfo2();
            rc17.MaxLength = 24;
            rc17.CreateFormat = "REAL";
            rc17.CreateParams = null;
            rc17.SourceType = "FLOAT";
            rc17.IsFixedSize = true;
            rc17.IsExact = true;
            rc17.DefaultPrecision = null;
            rc17.DefaultScale = null;
            rc17.DataTypeCode = 15;
            rc17.TypeName = "REAL";
            typeMap.Add(rc17);
            DataTypeInfo2 rc18 = new DataTypeInfo2();
            rc18.MaxLength = 53;
            rc18.CreateFormat = "DOUBLE";
            rc18.CreateParams = null;
            rc18.SourceType = "DOUBLE";
            rc18.IsFixedSize = true;
            rc18.IsExact = true;
            rc18.DefaultPrecision = null;
            rc18.DefaultScale = null;
            rc18.DataTypeCode = 8;
            rc18.TypeName = "DOUBLE";
            typeMap.Add(rc18);
            // Only DECIMAL has defaults for precision and scale, 31 and 0, filling the two
            // placeholders in its format; its MaxLength is also 31.
            DataTypeInfo2 rc19 = new DataTypeInfo2();
            rc19.MaxLength = 31;
            rc19.CreateFormat = "DECIMAL({0}, {1})";
            rc19.CreateParams = "precision, scale";
            rc19.IsFixedSize = true;
            rc19.SourceType = "DECIMAL";
            rc19.IsExact = false;
            rc19.DefaultPrecision = "31";
            rc19.DefaultScale = "0";
            rc19.DataTypeCode = 7;
            rc19.TypeName = "DECIMAL";
            typeMap.Add(rc19);
            DataTypeInfo2 rc20 = new DataTypeInfo2();
            rc20.MaxLength = 10;
            rc20.CreateFormat = "DATE";
            rc20.CreateParams = null;
            rc20.SourceType = "DATE";
            rc20.IsFixedSize = true;
            rc20.IsExact = true;
            rc20.DefaultPrecision = null;
            rc20.DefaultScale = null;
            rc20.DataTypeCode = 5;
            rc20.TypeName = "DATE";
            typeMap.Add(rc20);
            DataTypeInfo2 rc21 = new DataTypeInfo2();
            rc21.MaxLength = 8;
            rc21.CreateFormat = "TIME";
            rc21.CreateParams = null;
            rc21.SourceType = "TIME";
            rc21.IsFixedSize = true;
            rc21.IsExact = true;
            rc21.DefaultPrecision = null;
            rc21.DefaultScale = null;
            rc21.DataTypeCode = 17;
            rc21.TypeName = "TIME";
            typeMap.Add(rc21);
            DataTypeInfo2 rc22 = new DataTypeInfo2();
            rc22.MaxLength = 32;
            rc22.CreateFormat = "TIMESTAMP";
            rc22.CreateParams = null;
            rc22.SourceType = "TIMESTAMP";
            rc22.IsFixedSize = true;
            rc22.IsExact = true;
            rc22.DefaultPrecision = null;
            rc22.DefaultScale = null;
            rc22.DataTypeCode = 6;
            rc22.TypeName = "TIMESTAMP";
            typeMap.Add(rc22);
            // UUID sources become a fixed VARCHAR(36) under DataTypeCode 9, the code that
            // ConvertValue turns into a string.
            DataTypeInfo2 rc23 = new DataTypeInfo2();
            rc23.TypeName = "VARCHAR(36)";
            rc23.DataTypeCode = 9;
            rc23.MaxLength = 36;
            rc23.CreateFormat = "VARCHAR(36)";
            rc23.CreateParams = null;
            rc23.SourceType = "UUID";
            rc23.IsFixedSize = false;
            rc23.IsExact = false;
            rc23.DefaultPrecision = null;
            rc23.DefaultScale = null;
            typeMap.Add(rc23);
            return typeMap;
        }

        /// <summary>
        /// Values of type 9, the UUID entry in the type map, are converted with ToString, so they
        /// are written as text into the VARCHAR(36) column. The value must be non-null here,
        /// because ToString on null throws. Every other type goes to the base conversion.
        /// </summary>
        public override object ConvertValue(object value, int dataType, int size) {
            bool flag = dataType == 9;
            if (flag) {
                return value.ToString();
            }

            return base.ConvertValue(value, dataType, size);
        }

        /// <summary>
        /// Turns each sys_tablecolumns row into a ColumnInfo. When foreignKeys is given, a column
        /// gets a dot-joined reference from the first target whose Name equals the column name,
        /// ignoring case; otherwise fkReference stays null.
        /// </summary>
        private ColumnInfo[] ReadColumnsFromReader(TableReader reader, ConnectionTarget[] foreignKeys)
        {
            ItemList2<ColumnInfo> columnList = new ItemList2<ColumnInfo>();
            while (reader.Advance())
            {
                string text = reader.GetString("ColumnName");
                string text2 = reader.GetString("TableName");
                string text3 = reader.GetString("SchemaName");
                string text4 = reader.GetString("CatalogName");
                // 2000 and -99 are passed as fallback values for Length and DataType.
                int length = reader.GetInt("Length", 2000);
                int num = reader.GetInt("DataType", -99);
                string fkReference = null;
                bool flag = foreignKeys != null;
                if (flag)
                {
                    int i = 0;
                    int num2 = foreignKeys.Length;
                    // The loop stops at the first match, so later targets with the same Name are
                    // ignored.
                    while (i < num2)
                    {
                        ConnectionTarget target = foreignKeys[i];
                        bool flag2 = StringUtil.EqualsIgnoreCase(target.Name, text);
                        if (flag2)
                        {
                            TextBuffer textBuffer = new TextBuffer();
                            // The reference joins the quoted Type, Size2, Scale and Flag values of
                            // the target with dots, quoting each part through the shared options.
                            textBuffer.Append(rebuildOptions.QuoteIdentifierWithDot(target.Type));
                            textBuffer.Append(".").Append(rebuildOptions.QuoteIdentifierWithDot(target.Size2));
                            textBuffer.Append(".").Append(rebuildOptions.QuoteIdentifierWithDot(target.Scale));
                            textBuffer.Append(".").Append(rebuildOptions.QuoteIdentifierWithDot(target.Flag));
                            fkReference = textBuffer.ToString();
                            break;
                        }
                        unchecked
                        {
                            int num3 = i;
                            i = num3 + 1;
                        }
                    }
                }
                // Extra column properties are a name/value pair: "SystemDataType" and the type
                // name that GetTypeNameForCode returns for the row's DataType.
                ItemList2<string> kMz2 = new ItemList2<string>();
                kMz2.Add("SystemDataType");
                kMz2.Add(GetTypeNameForCode(num));
                // IsNullable is read as a string and parsed with false as the fallback, unlike the
                // other flags, which are read with GetBool.
                columnList.Add(new ColumnInfo(reader.GetInt("Ordinal"), text4, text3, text2, text, num, 2, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil.ToBoolean(reader.GetString("IsNullable"), false), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey"), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), fkReference, kMz2));
            }
            return columnList.ToArray(typeof(ColumnInfo));
        }

        /// <summary>
        /// Reads SYS_FOREIGNKEYS rows for the given names using exact equality, unlike the LIKE
        /// filters in GetColumns, and turns each row into a ConnectionTarget of column name plus
        /// referenced catalog, schema, table and column. The reader is closed in finally, even when
        /// reading fails.
        /// </summary>
        private ConnectionTarget[] ReadForeignKeyTargets(string catalog, string schema, string table)
        {
            TextBuffer textBuffer = new TextBuffer();
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            bool flag = catalog != null;
            if (flag)
            {
                // Catalog is checked first, so WHERE is written without testing the buffer length.
                textBuffer.Append(" WHERE");
                textBuffer.Append(" CatalogName = @catalog");
                queryParameterCollection.Add(new QueryParameter("catalog", catalog));
            }
            bool flag2 = schema != null;
            if (flag2)
            {
                bool flag3 = textBuffer.GetLength() == 0;
                if (flag3)
                {
                    textBuffer.Append(" WHERE");
                }
                else
                {
                    textBuffer.Append(" AND");
                }
                textBuffer.Append(" SchemaName = @schema");
                queryParameterCollection.Add(new QueryParameter("schema", schema));
            }
            bool flag4 = table != null;
            if (flag4)
            {
                bool flag5 = textBuffer.GetLength() == 0;
                if (flag5)
                {
                    textBuffer.Append(" WHERE");
                }
                else
                {
                    textBuffer.Append(" AND");
                }
                textBuffer.Append(" TableName = @table");
                queryParameterCollection.Add(new QueryParameter("table", table));
            }
            // With all three names present the query is "SELECT * FROM SYS_FOREIGNKEYS WHERE
            // CatalogName = @catalog AND SchemaName = @schema AND TableName = @table".
            textBuffer.Insert(0, "SELECT * FROM SYS_FOREIGNKEYS");
            TableReader reader = null;
            ConnectionTarget[] result;
            try
            {
                reader = ExecuteSimpleQuery(textBuffer.ToString(), queryParameterCollection);
                ItemList2<ConnectionTarget> targetList = new ItemList2<ConnectionTarget>();
                while (reader.Advance())
                {
                    string columnName = reader.GetString("ColumnName");
                    string referencedCatalog = reader.GetString("ReferencedCatalogName");
                    string referencedSchema = reader.GetString("ReferencedSchemaName");
                    string referencedTable = reader.GetString("ReferencedTableName");
                    string referencedColumn = reader.GetString("ReferencedColumnName");
                    targetList.Add(new ConnectionTarget(columnName, referencedCatalog, referencedSchema, referencedTable, referencedColumn));
                }
                result = targetList.ToArray(typeof(ConnectionTarget));
            }
            finally
            {
                bool flag6 = reader != null;
                if (flag6)
                {
                    reader.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a MERGE in which A is the target and B the source. Key columns go into the ON
        /// clause, all other columns into UPDATE SET, and every column into the INSERT list and
        /// VALUES. Names are upper-cased before quoting when the shared options store identifiers
        /// upper case.
        /// </summary>
        private string BuildMergeStatement(string targetTable, string sourceTable, ItemList2<string> columnNames, int[] keyIndexes) {
            targetTable = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(targetTable) : targetTable;
            sourceTable = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(sourceTable) : sourceTable;
            TextBuffer insertColumns = new TextBuffer();
            TextBuffer onClause = new TextBuffer();
            TextBuffer insertValues = new TextBuffer();
            TextBuffer updateSet = new TextBuffer();
            // Worked example with columns ID, NAME, AGE and keyIndexes {0}: ON (A.ID=B.ID), UPDATE
            // SET A.NAME=B.NAME,A.AGE=B.AGE, INSERT (ID,NAME,AGE) VALUES (B.ID,B.NAME,B.AGE), with
            // each name passed through QuoteIdentifier.
            for (int i = 0; i < columnNames.GetCount(); i++) {
                string text = columnNames.Get(i);
                text = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(text) : text;
                bool flag = insertColumns.GetLength() > 0;
                if (flag) {
                    insertColumns.Append(",").Append(QuoteIdentifier(text));
                } else {
                    insertColumns.Append(QuoteIdentifier(text));
                }

                bool flag2 = false;
                // Linear search of the key positions; a match joins the ON clause with AND and
                // keeps the column out of the UPDATE SET list.
                for (int j = 0; j < keyIndexes.Length; j++) {
                    bool flag3 = keyIndexes[j] == i;
                    if (flag3) {
                        flag2 = true;
                        bool flag4 = onClause.GetLength() > 0;
                        if (flag4) {
                            onClause.Append(" AND ").Append("A.").Append(QuoteIdentifier(text)).Append("=B.")
                                .Append(QuoteIdentifier(text));
                        } else {
                            onClause.Append("A.").Append(QuoteIdentifier(text)).Append("=B.").Append(QuoteIdentifier(text));
                        }

                        break;
                    }
                }

                bool flag5 = !flag2;
                if (flag5) {
                    bool flag6 = updateSet.GetLength() > 0;
                    if (flag6) {
                        updateSet.Append(",").Append("A.").Append(QuoteIdentifier(text)).Append("=B.").Append(QuoteIdentifier(text));
                    } else {
                        updateSet.Append("A.").Append(QuoteIdentifier(text)).Append("=B.").Append(QuoteIdentifier(text));
                    }
                }

                bool flag7 = insertValues.GetLength() > 0;
                if (flag7) {
                    insertValues.Append(",").Append("B.").Append(QuoteIdentifier(text));
                } else {
                    insertValues.Append("B.").Append(QuoteIdentifier(text));
                }
            }

            // When every column is a key, updateSet is empty and the WHEN MATCHED clause is left
            // out, so matching rows are left unchanged and only missing rows are inserted.
            return "MERGE INTO " + targetTable + " A USING " + sourceTable + " B ON (" + onClause.ToString() + ")" + (updateSet.GetLength() > 0
                ? " WHEN MATCHED THEN UPDATE SET " + updateSet.ToString()
                : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
        }

        /// <summary>
        /// Query rewriter that replaces INDEXOF(source, search) with LOCATE(search, source) - 1 and
        /// leaves every other node to the base normalizer. Both overloads do the same rewrite, one
        /// for expressions and one for select-list columns.
        /// </summary>
        internal sealed class IndexOfRewriter : NameAndTypeNormalizer {
            public IndexOfRewriter(RealDbDataAccess dataAccess, bool normalizeNames, bool normalizeTypes) : base(dataAccess, normalizeNames, normalizeTypes) {
                
            }

            /// <summary>
            /// Handles INDEXOF inside expressions; the call must have at least two parameters,
            /// because Get(1) is read unconditionally.
            /// </summary>
            protected override SqlExpression Visit(SqlExpression expr) {
                bool flag = (object)expr is SqlFormulaColumn;
                if (flag) {
                    SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)(object)expr;
                    string t = sqlFormulaColumn.GetColumnName();
                    bool flag2 = StringUtil.EqualsIgnoreCase(t, "INDEXOF");
                    if (flag2) {
                        SqlCollection<SqlExpression> parameters = sqlFormulaColumn.GetParameters();
                        SqlExpression sqlExpression = parameters.Get(0);
                        SqlExpression sqlExpression2 = parameters.Get(1);
                        // The first two entries of the collection from GetParameters are swapped
                        // in place, and that collection is handed to the new LOCATE node, so
                        // LOCATE receives the search value first.
                        parameters.Set(0, sqlExpression2);
                        parameters.Set(1, sqlExpression);
                        SqlFormulaColumn sqlFormulaColumn2 = new SqlFormulaColumn(
                            "LOCATE",
                            sqlFormulaColumn.GetAlias(), parameters, sqlFormulaColumn.HasAlias(),
                            sqlFormulaColumn.GetOverClause());
                        // LOCATE counts from 1 and returns 0 when the value is not found, so
                        // subtracting 1 gives a zero-based position or -1. For example
                        // INDEXOF('abcd','c') becomes LOCATE('c','abcd') - 1, which is 3 - 1 = 2.
                        return new SqlOperationExpression(
                            SqlOperationType.MINUS,
                            sqlFormulaColumn2, new SqlValueExpression(SqlValueType.NUMBER, "1"));
                    }
                }
                // Every node that is not an INDEXOF formula goes through the base normalizer.
                var b1 = base.Visit(expr);

                return b1;
            }

            /// <summary>
            /// Same rewrite for INDEXOF in the select list; the subtraction is wrapped in a
            /// SqlOperationColumn so a column is still returned where a column was visited.
            /// </summary>
            protected override SqlColumn Visit(SqlColumn column) {
                bool flag = (object)column is SqlFormulaColumn;
                if (flag) {
                    SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)(object)column;
                    string t = sqlFormulaColumn.GetColumnName();
                    bool flag2 = StringUtil.EqualsIgnoreCase(t, "INDEXOF");
                    if (flag2) {
                        SqlCollection<SqlExpression> parameters = sqlFormulaColumn.GetParameters();
                        SqlExpression sqlExpression = parameters.Get(0);
                        SqlExpression sqlExpression2 = parameters.Get(1);
                        parameters.Set(0, sqlExpression2);
                        parameters.Set(1, sqlExpression);
                        SqlFormulaColumn sqlFormulaColumn2 = new SqlFormulaColumn(
                            "LOCATE", sqlFormulaColumn.GetAlias(),
                            parameters, sqlFormulaColumn.HasAlias(),
                            sqlFormulaColumn.GetOverClause());
                        // The new LOCATE node keeps the original alias, alias flag and OVER
                        // clause, but the subtraction wrapped around it takes none of them.
                        return new SqlOperationColumn(new SqlOperationExpression(
                            SqlOperationType.MINUS,
                            sqlFormulaColumn2, new SqlValueExpression(SqlValueType.NUMBER, "1")));
                    }
                }

                return base.Visit(column);
            }
        }
    }
}
