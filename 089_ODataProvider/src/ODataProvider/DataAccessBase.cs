/*
 * Implements MySQL-style data access on top of ChangeCaptureAccess. It reports connection
 * capabilities, reads column and foreign-key metadata from the sys_tablecolumns and
 * SYS_FOREIGNKEYS tables, and builds MySQL SQL text for merging, syncing, temporary tables and
 * table locks. Merge and sync statements are INSERT … ON DUPLICATE KEY UPDATE or UPDATE-join
 * strings that are parsed with StatementType.UNKNOWN and run through m. InitializeSettings sets
 * aof, the table-name size limit. That limit is then passed to vd, vI and TableNameVisitor
 * wherever table names are adjusted. TableNameVisitor also rewrites INDEXOF formulas into
 * INSTR(...) - 1. The operation accessor is cached in dataAccessor after its first creation.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
namespace ODataProvider
{
    /**
     * <summary>Data access class for MySQL and compatible databases such as MariaDB.</summary>
     */
    internal partial class DataAccessBase : ChangeCaptureAccess
    {
        // ===========================================================================================
        // Section: Constructors
        // ===========================================================================================

        /**
         * <summary>Construct MySQLDataContext.</summary>
         */
        public DataAccessBase(IDataConnection P)
            : this(P, "MySQL", null)
        {
        }

        /**
         * <summary>Construct MySQLDataContext.</summary>
         * 
         * @param p_databaseName Database name for the provider.
         * @param p_textQuote Quote type for the provider.
         */
        protected internal DataAccessBase(IDataConnection P, String p_databaseName, ProviderResult p_textQuote)
            : base(P)
        {
            // GetProviderName returns this value, so the merge error message names it; the
            // one-argument constructor passes "MySQL".
            databaseName = p_databaseName;
            // GetConnectionInfo returns aox whenever it is non-null and only falls back to
            // ProviderResult.o otherwise; the one-argument constructor passes null, so that path
            // takes the fallback.
            aox = p_textQuote;
        }

        // ===========================================================================================
        // Section: Methods Overridden from DataAccess
        // ===========================================================================================

        /**
         * <summary>Returns the connection properties for the given connection type.</summary>
         * 
         * @return 接続プロパティを返します。 
         */
        public override ConnectionOptions BuildCapabilities()
        {
            // Starts from the base capabilities and overwrites only the fields assigned below;
            // every other field keeps the value the base produced. O is set to the two setting
            // names "database" and "server".
            any = base.BuildCapabilities();
            any.R = true;
            any.O = new string[] { "database", "server" };
            any.w = true;
            any.T = true;
            any.p = true;
            any.are = ConnectionOptions.y;
            any.m = false;
            any.V = true;
            return any;
        }

        /**
         * <summary>Gets the data access name.</summary>
         * <returns>DataAccessの名称</returns>
         */
        public override string GetDataAccessName()
        {
            // The name is a fixed literal, independent of databaseName, so an instance built with
            // another database name still reports this value unless a subclass overrides it.
            return "MySQLDataAccess";
        }

        /**
      * <summary>Gets the keyword list of the data access.</summary>
      * <returns>Keyword list of data access</returns>
      */
        protected internal override string[] GetKeywords()
        {
            // Returns MJ's array unchanged.
            return MJ();
        }

        /**
      * <summary>Gets the schemas of the given catalog.</summary>
      * <param name="catalog">カタログ名</param>
      * <returns>SchemaInfoのインスタンス配列</returns>
      */
        public override SchemaInfo[] GetSchemas(String catalog)
        {
            // MY() is the first call in each of the four metadata getters here (schemas, columns,
            // primary keys, foreign keys), before any arguments are used.
            MY();
            // The message goes to v together with ano; GetColumns passes ann instead.
            v(StringUtil.rd("Invoking getSchemas({0})", new String[]{catalog}), ano);

            // Returns OZ's result for the catalog as is, with no catalog-to-schema swap, unlike
            // GetColumns and GetPrimaryKeys.
            return OZ(catalog);
        }

        /**
      * <summary>Get ColumnInfo.</summary>
      * <param name="catalog">Catalog name</param>
      * <param name="schema">Schema name</param>
      * <param name="table">Table name</param>
      * <param name="column">Column name</param>
      * <returns>ColumnInfo instance</returns>
      */
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            MY();

            // When only a catalog is given, it is treated as the schema. For example,
            // GetColumns("shop", null, "orders", null) continues with schema "shop" and catalog
            // null, so the filter below is on SchemaName.
            if (!StringUtil.Nm(catalog) && StringUtil.Nm(schema))
            {
                schema = catalog;
                catalog = null;
            }
            // The message is formatted after the swap, so in the example above it shows an empty
            // catalog and "shop" as the schema.
            v(StringUtil.rd("Invoking getColumns({0}, {1}, {2})", new String[]{catalog, schema, table}), ann);

            try
            {
                // The filter text is assembled first, and the SELECT prefix is handed to nz with
                // argument 0 only after all conditions are appended.
                var sql = new SqlStringBuilder();
                QueryParameterCollection parameters = new QueryParameterCollection();

                if (schema != null)
                {
                    // W() decides between WHERE and AND, so whichever condition is appended first
                    // gets WHERE and a later one gets AND.
                    if (sql.W() == 0)
                        sql.OGI(" WHERE ");
                    else
                        sql.OGI(" AND ");

                    sql.OGI(" SchemaName = @schema");
                    // Schema and table values are sent as named parameters rather than spliced
                    // into the SQL text.
                    parameters.Add(new QueryParameter("schema", schema));
                }

                if (table != null)
                {
                    // The table name is passed through vI with the aof limit before it is used as
                    // the parameter, so the lookup uses the adjusted name rather than the caller's
                    // text.
                    table = vI(table, aof);

                    if (sql.W() == 0)
                        sql.OGI(" WHERE ");
                    else
                        sql.OGI(" AND ");

                    sql.OGI(" TableName = @table");
                    parameters.Add(new QueryParameter("table", table));
                }
                sql.nz(0, "SELECT * FROM sys_tablecolumns");

                RowReader reader = null;
                try
                {
                    ChangeCaptureAccess.ForeignKeyColumn[] foreignColumns = null;
                    // Foreign-key columns are looked up only when C() masked with anr is positive
                    // and a table name was given; otherwise foreignColumns stays null and
                    // BuildColumnInfo sets no foreign key names.
                    if (((C() & ChangeCaptureAccess.anr)) > 0 && !StringUtil.Nm(table))
                    {
                        foreignColumns = GetForeignColumns(catalog, schema, table);
                    }
                    // The final SQL is the prefix plus the filters, run through u with the
                    // collected parameters.
                    reader = u(sql.ToString(), parameters);

                    // The rows are turned into ColumnInfo objects inside the try, so the reader
                    // stays open until every row has been consumed.
                    return BuildColumnInfo(reader, foreignColumns);
                }
                finally
                {
                    // Closing in finally releases the reader even when BuildColumnInfo throws; the
                    // null-conditional covers a failure in u before reader was assigned.
                    reader?.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including one from GetForeignColumns or BuildColumnInfo, leaves
                // this method as a ConnectorException. It carries the source label
                // "MySQLDataContext" and the text from ExceptionFormatter.N.
                throw new ConnectorException("MySQLDataContext", ExceptionFormatter.N(ex));
            }
        }

        /**
      * <summary>Get PrimaryKeyInfo.</summary>
      * <param name="catalog">Catalog name</param>
      * <param name="schema">Schema name</param>
      * <param name="table">Table name</param>
      * <returns>PrimaryKeyInfo instance</returns>
      */
        public override PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String table)
        {
            MY();

            // Same catalog-to-schema swap as GetColumns, so a catalog passed alone is looked up as
            // the schema.
            if (!StringUtil.Nm(catalog) && StringUtil.Nm(schema))
            {
                schema = catalog;
                catalog = null;
            }

            v(StringUtil.rd("Invoking getPrimaryKeys({0}, {1}, {2})", new String[]{catalog, schema, table}), ano);
            // The possibly swapped names are handed to X, whose array is returned directly.
            return X(catalog, schema, table);
        }

        /**
      * <summary>Get ForeignKeyInfo.</summary>
      * <param name="catalog">Catalog name</param>
      * <param name="schema">Schema name</param>
      * <param name="table">Table name</param>
      * <param name="scope">Get scope type</param>
      * <returns>ForeignKeyInfo instance</returns>
      */
        public override ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int scope)
        {
            MY();
            // scope is turned into text by string concatenation so it can join the other message
            // arguments.
            v(StringUtil.rd("Invoking getForeignKeys({0}, {1}, {2}, {3})", new String[]{catalog, schema, table, "" + scope}), ano);
            // No catalog-to-schema swap happens here; the arguments reach m exactly as received.
            return m(catalog, schema, table, scope);
        }

        /**
      * The joined table name may contains schema name or catalog name.<br>
      * So get the joined table name and compare.
      */
        public override ValueBuffer ReadResult(IResultSet rs, SqlTable table, CacheOptions options)
        {
            // The base receives options.N() rather than the caller's options object.
            CacheOptions copiedOptions = options.N();
            // The table is adjusted by vd with the same aof limit that TableNameVisitor uses, so
            // the name the base reads with matches the name used in rewritten queries.
            table = vd(table, aof);

            return base.ReadResult(rs, table, copiedOptions);
        }

        /**
      * <summary>Merges the data of the source table into the target table.</summary>
      * <param name="source">The original table</param>
      * <param name="target">Target table</param>
      * <param name="mergeOption">Update or Upsert control option</param>
      */
        public override void MergeTable(SqlTable source, SqlTable target, CacheOptions mergeOption)
        {
            // When i() is false the merge is refused before any metadata is read; the message
            // names the provider through GetProviderName, which returns databaseName.
            if (!this.i())
            {
                throw new NotSupportedFailure(ErrorMessages2.GetMessage("The merge operation is not supported in {0} data base.", new Object[]{GetProviderName()}));
            }

            // pkeyLst receives every column name of the target in metadata order, and keyIndexes
            // receives the positions of those that IsKeyColumn accepts. For columns id, name and
            // price with only id accepted, the lists become [id, name, price] and [0].
            ItemList2<string> pkeyLst = new ItemList2<string>();
            ItemList2<int> keyIndexes = new ItemList2<int>();

            // The target's catalog, schema and name are passed through Z, and a fresh table is
            // built from them, so the column lookup below uses the same adjusted names.
            string tableName = Z(target.GetName());

            SqlTable diTable = SqlTable.CreateBuilder(Z(target.GetCatalog()), Z(target.GetSchema()), tableName).Build();

            // Going through GetColumns means the catalog-to-schema swap and the ConnectorException
            // wrapping also apply to this lookup.
            ColumnInfo[] colInfos = GetColumns(diTable.GetCatalog(), diTable.GetSchema(), diTable.GetName(), null);

            foreach (ColumnInfo colInfo in colInfos)
            {
                pkeyLst.Add(colInfo.GetColumnName());

                if (SqlTableHelper2.IsKeyColumn(colInfo, mergeOption))
                {
                    // The position recorded is read right after the name is added, which ties each
                    // key index to the entry just appended to pkeyLst.
                    keyIndexes.Add(pkeyLst.Ux() - 1);
                }
            }

            // The key positions are copied into a plain int array in the same order, the form
            // BuildUpsertStatement takes.
            int[] keyIndex = new int[keyIndexes.Ux()];
            for (int i = 0; i < keyIndex.Length; i++)
            {
                keyIndex[i] = keyIndexes.VI(i);
            }

            // Both table names are adjusted by vd with aof and then rendered by bD; the target
            // string is passed before the source string below.
            var db = bD(vd(source, aof));
            var ts = bD(vd(target, aof));
            var sqlString = BuildUpsertStatement(ts, db, pkeyLst, keyIndex);

            // The generated text is parsed with StatementType.UNKNOWN and run through m with null
            // parameters, the same pattern used for the other generated statements in this class.
            SQLQuery query = new SQLQuery(new SqlParser(sqlString, null, StatementType.UNKNOWN), 1);

            m(query, null, 0);
        }

        /**
      * <summary>Constructs and returns an INSERT statement from both tables.</summary>
      * <param name="ts">target table</param>
      * <param name="db">source table</param>
      * @param pkeyLst target key name
      * @param int[] target index
      */
        protected internal virtual string BuildMergeSql(string ts, string db, ItemList2<string> pkeyLst, int[] keyIndex)
        {
            // Two lists are built in step: a plain column list for the SELECT, and col=B.col
            // assignments for ON DUPLICATE KEY UPDATE. Every name goes through Ou.
            var pColumLst = new SqlStringBuilder();

            var updPrColumLst = new SqlStringBuilder();

            for (int i = 0; i < pkeyLst.Ux(); i++)
            {
                string colName = pkeyLst.VI(i);

                // The separator check is made on updPrColumLst, and a comma is added to both
                // builders together, which keeps the two lists aligned. For [id, name] this gives
                // Ou(id),Ou(name) and Ou(id)=B.Ou(id),Ou(name)=B.Ou(name).
                if (updPrColumLst.W() > 0)
                {
                    pColumLst.OGI(",");
                    updPrColumLst.OGI(",");
                }
                pColumLst.OGI(Ou(colName));

                updPrColumLst.OGI(Ou(colName)).OGI("=").OGI("B.").OGI(Ou(colName));
            }

            // No column list follows the target name, so MySQL fills the target columns in its own
            // table order from the SELECT; the order of pkeyLst must match that order. B is the
            // alias the update assignments refer to.
            return "INSERT INTO " + ts + " SELECT " + pColumLst.ToString() + " FROM " + db + " AS B ON DUPLICATE KEY UPDATE " + updPrColumLst.ToString();
        }

        /**
      * <summary>Merges the given columns of the source table into the target table.</summary>
      * <param name="dtb">The original table</param>
      * <param name="dts">Target table</param>
      * @param dtbLabels
      * @param dtsLabels
      * <param name="ba">Update or Upsert control option</param>
      */
        public override void MergeColumns(SqlTable dtb, SqlTable dts, ColumnInfo[] dtbLabels, ColumnInfo[] dtsLabels, CacheOptions ba)
        {
            // Both names are adjusted by vd with aof and rendered by bD, the same treatment as in
            // MergeTable.
            var db = bD(vd(dtb, aof));
            var dt = bD(vd(dts, aof));

            var pColumLst = new SqlStringBuilder();

            var updPrColumLst = new SqlStringBuilder();

            // The select, insert and update lists are built from the source labels, whose names the
            // target shares. dtsLabels are the key columns, which ON DUPLICATE KEY finds by itself.
            for (int i = 0; i < dtbLabels.Length; i++)
            {
                string colName = dtbLabels[i].GetColumnName();

                if (updPrColumLst.W() > 0)
                {
                    pColumLst.OGI(",");
                    updPrColumLst.OGI(",");
                }
                pColumLst.OGI(Ou(colName));

                updPrColumLst.OGI(Ou(colName)).OGI("=").OGI("B.").OGI(Ou(colName));
            }

            // The same column list appears both after the target name and in the SELECT, so values
            // land by column name even if the two tables order their columns differently. Every
            // listed column is reassigned from B on a duplicate key.
            var sql = "INSERT INTO " + dt + " (" + pColumLst.ToString() + ") SELECT " + pColumLst.ToString() + " FROM " + db + " AS B ON DUPLICATE KEY UPDATE " + updPrColumLst.ToString();

            var query = new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1);

            // Runs the statement through m with null parameters, parsed with StatementType.UNKNOWN
            // as in MergeTable.
            m(query, null, 0);
        }

        /**
   * <summary>Synchronizes the target table with the rows of the source table.</summary>
   * <param name="source">The original table</param>
   * <param name="target">Target table</param>
   * @param mergeOption
   */
        public override void SyncTable(SqlTable source, SqlTable target, CacheOptions mergeOption)
        {
            // tableTemporary is built from the target and tableTurret from the source, each with
            // names passed through Z.
            SqlTable tableTemporary = SqlTable.CreateBuilder(Z(target.GetCatalog()), Z(target.GetSchema()), Z(target.GetName())).Build();
            SqlTable tableTurret = SqlTable.CreateBuilder(Z(source.GetCatalog()), Z(source.GetSchema()), Z(source.GetName())).Build();

            // mergeOption.aqt supplies the column names that pair target and source rows in the
            // generated WHERE clause.
            string[] pktn = mergeOption.aqt;

            // These rendered names are used only by the BuildSyncUpdateSql branch;
            // BuildSyncInsertSql renders its own names from the table objects.
            string tableNameX = bD(vd(tableTemporary, aof));
            string tableNameL = bD(vd(tableTurret, aof));

            string query = "";

            // When both e and o are set, the variant that quotes identifiers and lists the columns
            // is used. Otherwise the SELECT * variant is used, and it appends its INSERT only when
            // N(4) on the options is false.
            if (mergeOption.e && mergeOption.o)
            {
                query = BuildSyncInsertSql(tableTemporary, tableTurret, pktn);
            }
            else
            {
                query = BuildSyncUpdateSql(tableNameX, tableNameL, pktn, !mergeOption.N(4));
            }

            // The text may hold an UPDATE and an INSERT separated by a semicolon; the whole string
            // is parsed as one UNKNOWN statement and run in a single call to m.
            SQLQuery tis = new SQLQuery(new SqlParser(query, null, StatementType.UNKNOWN), 1);
            m(tis, null, 0);
        }

        /// <summary>
        /// Builds a multi-table UPDATE that closes matching active target rows: _cdatasync_active
        /// becomes false and _cdatasync_end takes TEMP._cdatasync_start. Key names are inserted as
        /// given, without Ou. With keys [id, region] the WHERE reads TARGET.id = TEMP.id AND
        /// TARGET.region = TEMP.region AND TARGET._cdatasync_active = true;.
        /// </summary>
        protected internal string BuildSyncUpdateSql(string tableNameX, string tableNameL, string[] pktn, bool insertFlag)
        {
            SqlStringBuilder query = new SqlStringBuilder();
            query.OGI("UPDATE ").OGI(tableNameX).OGI(" AS TARGET, ").OGI(tableNameL).OGI(" AS TEMP SET TARGET._cdatasync_active = false, TARGET._cdatasync_end = TEMP._cdatasync_start WHERE ");

            for (int i = 0; i < pktn.Length; i++)
            {
                if (i != 0)
                {
                    query.OGI(" AND ");
                }
                query.OGI("TARGET.").OGI(pktn[i]).OGI(" = TEMP.").OGI(pktn[i]);
            }
            query.OGI(" AND TARGET._cdatasync_active = true;");

            // The optional INSERT copies every source row with SELECT * and no column list. It
            // relies on the source and target having the same columns in the same order.
            if (insertFlag)
            {
                query.OGI("INSERT INTO ").OGI(tableNameX).OGI(" SELECT * FROM ").OGI(tableNameL);
            }

            return query.ToString();
        }

        protected internal string BuildSyncInsertSql(SqlTable tableTemporary, SqlTable tableTurret, string[] pktn)
        {
            // The target's column list drives both the INSERT list and the SELECT list, so every
            // target column must also exist in the source.
            ColumnInfo[] columnInfoTemporary = GetColumns(tableTemporary.GetCatalog(), tableTemporary.GetSchema(), tableTemporary.GetName(), null);

            string tableNameTemporary = bD(vd(tableTemporary, aof));
            string tableNameTurret = bD(vd(tableTurret, aof));

            SqlStringBuilder query = new SqlStringBuilder();

            // The same row-closing UPDATE as BuildSyncUpdateSql, except that the sync columns and
            // key names are passed through Ou.
            query.OGI("UPDATE " + tableNameTemporary + " AS TARGET, " + tableNameTurret + " AS TEMP SET TARGET." + Ou("_cdatasync_active") + " = false, TARGET." + Ou("_cdatasync_end") + " = TEMP." + Ou("_cdatasync_start") + " WHERE ");

            for (int i = 0; i < pktn.Length; i++)
            {
                if (i != 0)
                {
                    query.OGI(" AND ");
                }
                query.OGI("TARGET.").OGI(Ou(pktn[i])).OGI(" = TEMP.").OGI(Ou(pktn[i]));
            }
            query.OGI(" AND ").OGI("TARGET.").OGI(Ou("_cdatasync_active")).OGI(" = true;");

            query.OGI("INSERT INTO " + tableNameTemporary + " (");
            // Each name is followed by ", ", and the last one by ")"; for columns a and b this
            // yields (Ou(a), Ou(b)).
            for (int i = 0; i < columnInfoTemporary.Length; i++)
            {
                query.OGI(Ou(columnInfoTemporary[i].GetColumnName()));
                if (i != columnInfoTemporary.Length - 1)
                {
                    query.OGI(", ");
                } else {
                    query.OGI(")");
                }
            }

            query.OGI(" SELECT ");
            // The SELECT repeats the names in the same order without the closing parenthesis, so
            // values map column by column.
            for (int i = 0; i < columnInfoTemporary.Length; i++)
            {
                query.OGI(Ou(columnInfoTemporary[i].GetColumnName()));
                if (i != columnInfoTemporary.Length - 1)
                {
                    query.OGI(", ");
                }
            }

            // Only source rows whose _cdatasync_active equals 1 are copied; MySQL stores true as
            // 1, so these are the active rows.
            query.OGI(" FROM " + tableNameTurret + " WHERE " + tableNameTurret + "." + Ou("_cdatasync_active") + " = 1;");

            return query.ToString();
        }

        /**
      * <summary>Gets the condition part CREATE TEMPORARY TABLE statement.</summary>
      * 
      * <param name="isTemp">Temporary table or not</param>
      * 
      * @return テンポラリテーブル用のキーワード
      */
        public override String GetTemporaryKeyword(bool isTemp)
        {
            // A non-temporary request yields an empty keyword, so the surrounding CREATE statement
            // has no extra word.
            return isTemp ? "TEMPORARY" : "";
        }

        /**
     * <summary>Generate UPDATE query.</summary>
     * <param name="target">table</param>
     * <param name="columnName">columns</param>
     * <param name="query">update query</param>
     * <param name="keyLabels">key column</param>
     * @return update statement
     */
        public override string BuildUpdateJoinSql(SqlTable target, string columnName, string query, ItemList2<string> keyLabels)
        {
            // The target is rendered by bD directly, without the vd adjustment that other methods
            // here apply first.
            string tableName = bD(target);

            SqlStringBuilder updateSql = new SqlStringBuilder();
            // The caller's query becomes a derived table aliased DR, joined on equality of each
            // key column. With keys [id] the join reads tableName.id = DR.id.
            updateSql.OGI("UPDATE ").OGI(tableName).OGI(" INNER JOIN (").OGI(query).OGI(") DR ON ");
            for (int i = 0; i < keyLabels.Ux(); i++)
            {
                string ki = keyLabels.VI(i);

                if (i > 0)
                {
                    updateSql.OGI(" AND ");
                }
                updateSql.OGI(tableName).OGI(".").OGI(ki).OGI(" = DR.").OGI(ki);
            }
            // The assigned value is whatever base ConvertValue returns for true with code 3 and
            // scale 0. The DateTimeParts branch of the override does not apply to a boolean.
            updateSql.OGI(" SET ").OGI(tableName).OGI(".").OGI(columnName).OGI(" = ").OGI(ConvertValue(true, 3, 0));
            return updateSql.ToString();
        }

        /**
      * <summary>Create a temporary table.</summary>
      * <param name="p_sourceTable">Source SqlTable object</param>
      * @param p_targetTable
      * @param p_deleteFlag
      * @param p_options
      * <returns>temporary table</returns>
      */
        public override SqlTable CreateTempTable(SqlTable p_sourceTable, SqlTable p_targetTable, bool p_deleteFlag, CacheOptions p_options)
        {
            // The target is adjusted by vd, and a table is rebuilt from Z-processed parts; that
            // rebuilt table is what gets created and returned.
            p_targetTable = vd(p_targetTable, aof);
            SqlTable table = SqlTable.CreateBuilder(Z(p_targetTable.GetCatalog()), Z(p_targetTable.GetSchema()), Z(p_targetTable.GetName())).Build();
            var tableName = bD(table);

            // With the delete flag set, any existing table of that name is dropped first, so the
            // CREATE below does not meet an existing table.
            if (p_deleteFlag)
            {
                SqlParser q = new SqlParser("DROP TABLE IF EXISTS " + tableName, null, StatementType.UNKNOWN);

                m(new SQLQuery(q, 1), null, 0);
            }

            // CREATE TABLE … LIKE copies the source's column and index definitions but no rows.
            // The source is rendered by bD without vd, and the statement runs with an empty
            // parameter collection.
            SqlParser createSql = new SqlParser("CREATE TABLE " + tableName + " LIKE " + bD(p_sourceTable), null, StatementType.CREATE);
            m(new SQLQuery(createSql, 1), new QueryParameterCollection(0), 0);

            // Callers get back the rebuilt table, so later statements use the adjusted name rather
            // than the one passed in.
            return table;
        }

        /**
      * <summary>Locks the specified tables.</summary>
      * <value>tableLabels LOCK target table</value>
      * @param p_lockType lock type
      */
        public override void LockTables(ItemList2<SqlTable> p_tableNames, int p_lockType)
        {
            // A null or empty list sends nothing to the database.
            if (p_tableNames == null || p_tableNames.Ux() == 0)
            {
                return;
            }

            SqlStringBuilder lockSql = null;
            String lockType;
            // The READ bit is tested first, so a lock type with both bits set locks for READ. A
            // value with neither bit set raises ConnectorException before any SQL is built.
            if ((p_lockType & ChangeCaptureAccess.ant) != 0)
            {
                lockType = "READ";
            }
            else if ((p_lockType & ChangeCaptureAccess.anu) != 0)
            {
                lockType = "WRITE";
            }
            else
            {
                throw new ConnectorException("MySQLDataAccess", "The lockType is not supported.");
            }

            // Every table gets the same lock type, separated by commas. Two tables give LOCK
            // TABLES t1 WRITE,t2 WRITE, with each full name quoted by aow.QuoteIdentifierWithDot.
            for (int i = 0; i < p_tableNames.Ux(); i++)
            {
                if (lockSql == null)
                {
                    lockSql = new SqlStringBuilder();
                    lockSql.OGI("LOCK TABLES ");
                }

                lockSql.OGI(aow.QuoteIdentifierWithDot(p_tableNames.VI(i).GetFullName()))
                .OGI(" ").OGI(lockType);

                if (i != (p_tableNames.Ux() - 1))
                {
                    lockSql.OGI(",");
                }
            }

            if (lockSql != null)
            {
                // Locks go through L with aoh and true rather than m; UnlockTables uses the same
                // call shape.
                L(new SQLQuery(SqlParser.Parse(lockSql.ToString()), 1), null, 0, aoh, true);
            }
        }

        /**
      * <summary>Releases the locks on the specified tables.</summary>
      */
        public override void UnlockTables()
        {
            // UNLOCK TABLES takes no table list; it releases every table lock the session holds,
            // whatever LockTables set.
            SqlParser sqlParser = new SqlParser("UNLOCK TABLES", null, StatementType.UNKNOWN);

            L(new SQLQuery(sqlParser, 1), null, 0, aoh, true);
        }

        /**
      * <summary>Initialization processing.</summary>
      */
        protected internal override void InitializeSettings(bool z)
        {
            /** maximum table name length */
            aof = StringUtil.Tk(OK("tablenamemaxsize"), 64);
            // The limit is held at 64 or below: a configured 100 becomes 64, a result of -1 also
            // becomes 64, and 30 stays 30.
            if (aof > 64 || aof == -1)
            {
                aof = 64;
            }

            // aof is assigned before base.InitializeSettings runs, so the limit is already set for
            // anything reached from the base initialization.
            base.InitializeSettings(z);
        }

        /**
      * <summary>Database name for providers.</summary>
      * 
      * @return プロバイダー用のデータベース名
      */
        public override String GetProviderName()
        {
            return databaseName;
        }

        /**
      * <summary>Returns the quote settings for the connection.</summary>
      * 
      * <param name="member1">First setting value</param>
      * <param name="member2">Second setting value</param>
      * <param name="customizer">Setting Item Custom Object</param>
      */
        protected internal override ProviderResult GetConnectionInfo(string member1, string member2, KeyValueMap<string, string> customizer)
        {
            // A quote setting given to the constructor wins over anything derived from member1.
            if (aox != null)
                return aox;

            return ProviderResult.o(member1);
        }

        /**
      * <summary>Get the operation interface for the database.</summary>
      * 
      * <param name="r">Whether a transactional accessor is created</param>
      * @param z
      * @param aa
      * @return OperationInterface
      */
        public override CdcProviderBase GetDataAccessor(bool r, bool z, bool aa)
        {
            // The accessor is created once and cached. The r, z and aa of the first call decide
            // its kind; later calls return the cached instance whatever flags they pass.
            if (dataAccessor == null)
            {
                if (r)
                {
                    dataAccessor = new TransactionalDataAccessor(this, anz, z, aa);
                }
                else
                {
                    dataAccessor = new SimpleDataAccessor(this, anz);
                }
            }
            return (dataAccessor);
        }

        /**
      * <summary>Returns the formatter object.</summary>
      * 
      * @return SQLFormatter object
      */
        protected internal override SqlNameNormalizer CreateQueryVisitor()
        {
            // Each call returns a new visitor that adjusts table names with the current aof limit
            // and passes false and true for forbidColumnName and forceLower.
            return new TableNameVisitor(this, aof, false, true);
        }

        /**
      * <summary>Create connection string.</summary>
      * <param name="customizer">Setting Item Custom Object</param>
      */
        protected internal override string BuildConnectionString(KeyValueMap<string, string> customizer)
        {
            // Server and port are required, and a null or empty value raises ConnectorException.
            // database, user and password are appended only when non-empty. For server db1, port
            // 3306 and user app, the result is Server=db1;Port=3306;User=app;.
            SqlStringBuilder sb = new SqlStringBuilder();
            String val;

            // Server
            if ((val = customizer.N("server")) == null || val.Length <= 0)
            {
                throw new ConnectorException("MySQL", "You must provide a server to connect.");
            }
            sb.OGI("Server=").OGI(val).OGI(";");

            // Port
            if ((val = customizer.N("port")) == null || val.Length <= 0)
            {
                throw new ConnectorException("MySQL", "To connect please provide a value for port.");
            }
            sb.OGI("Port=").OGI(val).OGI(";");

            if ((val = customizer.N("database")) != null && val.Length > 0)
            {
                sb.OGI("Database=").OGI(val).OGI(";");
            }

            if ((val = customizer.N("user")) != null && val.Length > 0)
            {
                sb.OGI("User=").OGI(val).OGI(";");
            }

            if ((val = customizer.N("password")) != null && val.Length > 0)
            {
                sb.OGI("Password=").OGI(val).OGI(";");
            }

            return sb.ToString();
        }

        /**
      * <summary>Get SQL for getting auto-increment value.</summary>
      * <param name="name">Alias Name</param>
      * <param name="catalog">Catalog name</param>
      * <param name="schema">Schema name</param>
      * <param name="table">Table name</param>
      */
        protected internal override string BuildLastInsertIdSql(string name, string catalog, string schema, string table)
        {
            // LAST_INSERT_ID() is read for the current connection, so catalog, schema and table do
            // not enter the SQL; name becomes the backtick-quoted column alias.
            return StringUtil.rd("SELECT LAST_INSERT_ID() AS `{0}`", new String[]{name});
        }

        /**
      * <summary>Performs type conversion of values ​​containing scheme information.</summary>
      * <param name="value">Input value</param>
      * <param name="aim">Assigned data type</param>
      * <param name="scale">Decimal digits</param>
      * <returns>Converted value</returns>
      */
        public override object ConvertValue(object r, int z, int aa)
        {
            // Only a DateTimeParts with code 5 and WV() equal to 1 is handled here. It becomes a
            // UTC DateTime built from X() as ticks; every other value goes to the base conversion.
            if (r is DateTimeParts)
            {
                DateTimeParts pt = (DateTimeParts)r;
                if (z == 5 && pt.WV() == 1)
                {
                    return new DateTime(pt.X(), DateTimeKind.Utc);
                }
            }
            return base.ConvertValue(r, z, aa);
        }

        /**
      * <summary>Given a native database data type, return the corresponding data type code.</summary>
      * <param name="typeName">Data type name of values ​​to be acquired</param>
      * <returns>Data type code corresponding to data type name</returns>
      */
        protected internal override int GetDataTypeCode(String p_typeName)
        {
            // Checked before the base mapping: bit yields 12, the code GetTypeMappings pairs with
            // BIGINT, and mediumint yields 11, the code paired with INT. Other names fall through
            // to the base.
            if (StringUtil.TL(p_typeName, "bit"))
            {
                return 12;
            }
            else if (StringUtil.TL(p_typeName, "mediumint"))
            {
                return 11;
            }
            return base.GetDataTypeCode(p_typeName);
        }

        protected internal override object ReadValue(System.Data.IDataReader p_reader, int p_columnIndex, int p_colType)
        {
            switch (p_colType)
            {
                // Code 6, the code GetTypeMappings pairs with DATETIME, is read through i with
                // aoa; every other code uses the base reader.
                case 6:
                    {
                        var value_Renamed = i(p_reader, p_columnIndex, aoa);
                        return value_Renamed;
                    }

                default:
                    {
                        return base.ReadValue(p_reader, p_columnIndex, p_colType);
                    }
            }
        }

        /**
      * <summary>Returns a list of types with the precision of the text.</summary>
      * <returns>Precision list for character string type, etc.</returns>
      */
        protected internal override ObjectList GetTypeMappings()
        {
            // Some codes appear in two entries, such as VARCHAR and LONGTEXT with V 16 and U 255
            // versus int.MaxValue. Each unsigned entry uses 1000 plus the signed code as V and the
            // signed code as i, for example 1011 with i 11. Code 9 is VARCHAR(36) with the name
            // UUID, matching BuildMetaInfos.
            var mappings = new ObjectList() {new TypeMapping() {D = "VARCHAR", V = 16, U = 255, W = "VARCHAR({0})", J = "length", H = "VARCHAR", A = false, Q = true, C = null, l = null}, new TypeMapping() {D = "LONGTEXT", V = 16, U = int.MaxValue, W = "LONGTEXT", J = null, H = "VARCHAR", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "CHAR", V = 23, U = 255, W = "CHAR({0})", J = "length", H = "CHAR", A = false, Q = true, C = null, l = null}, new TypeMapping() {D = "LONGTEXT", i = 16, V = 23, U = int.MaxValue, W = "LONGTEXT", J = null, H = "CHAR", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "BIT", V = 3, U = 5, W = "BIT", J = null, H = "BIT", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "BINARY", V = 1, i = 1, U = 255, W = "BINARY({0})", J = "length", H = "BINARY", A = false, Q = true, C = null, l = null}, new TypeMapping() {D = "LONGBLOB", V = 1, i = 1, U = int.MaxValue, W = "LONGBLOB", J = null, H = "VARBINARY", A = false, Q = true, C = null, l = null}, new TypeMapping() {D = "LONGBLOB", V = 1, U = int.MaxValue, W = "LONGBLOB", J = null, H = "VARBINARY", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "BIGINT", V = 12, U = 19, W = "BIGINT", J = null, H = "BIGINT", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "INT", V = 11, U = 10, W = "INT", J = null, H = "INTEGER", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "SMALLINT", V = 10, U = 5, W = "SMALLINT", J = null, H = "SMALLINT", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "FLOAT", V = 15, U = 24, W = "FLOAT", J = null, H = "FLOAT", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "DOUBLE", V = 8, U = 53, W = "DOUBLE", J = null, H = "DOUBLE", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "DECIMAL", V = 7, U = 65, W = "DECIMAL({0}, {1})", J = "precision, scale", H = "DECIMAL", A = true, Q = false, C = "30", l = "0"}, new TypeMapping() {D = "DATE", V = 5, U = 3, W = "DATE", J = null, H = "DATE", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "TIME", V = 17, U = 5, W = "TIME", J = null, H = "TIME", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "DATETIME", V = 6, U = 6, W = "DATETIME({0})", J = "precision", H = "TIMESTAMP", A = false, Q = false, C = null, l = null, aqy = new String[]
            {
                "DATETIME"
            }}, new TypeMapping() {D = "TINYINT", V = 2, U = 3, W = "TINYINT", J = null, H = "TINYINT", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "UNSIGNED TINYINT", V = 1002, i = 2, U = 3, W = "UNSIGNED TINYINT", J = null, H = "UNSIGNED TINYINT", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "UNSIGNED SMALLINT", V = 1010, i = 10, U = 5, W = "UNSIGNED SMALLINT", J = null, H = "UNSIGNED SMALLINT", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "UNSIGNED INT", V = 1011, i = 11, U = 10, W = "UNSIGNED INT", J = null, H = "UNSIGNED INTEGER", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "UNSIGNED BIGINT", V = 1012, i = 12, U = 19, W = "UNSIGNED BIGINT", J = null, H = "UNSIGNED BIGINT", A = true, Q = true, C = null, l = null}, new TypeMapping() {D = "VARCHAR(36)", V = 9, U = 36, W = "VARCHAR(36)", J = null, H = "UUID", A = false, Q = false, C = null, l = null}};
            return mappings;
        }

        /**
      * <summary>Get meta information based on the SqlStatement information acquired from DataReader.</summary>
      * <param name="dataReader">DataReader</param>
      * @param statement
      * <value>Metainformation list</value>
      */
        protected internal override ItemList2<MetaInfo> BuildMetaInfos(System.Data.IDataReader dataReader, SqlStatement statement)
        {
            // One MetaInfo is built per reader field; the schema table is expected to hold one row
            // per field in the same order.
            System.Data.DataTable schemaTable = dataReader.GetSchemaTable();
            int columnCount = dataReader.FieldCount;

            ItemList2<MetaInfo> metaInfos = new ItemList2<MetaInfo>();
            for (int col = 0; col < columnCount; col++)
            {
                int columnindex = col;

                var schemaRow = schemaTable.Rows[columnindex];

                string catalogName = null;

                try
                {
                    // A failed read of BaseCatalogName is swallowed and leaves the catalog null;
                    // BaseSchemaName is read without that protection.
                    catalogName = schemaRow["BaseCatalogName"] as String;
                }
                catch (System.Exception)
                {
                }

                string schemaName = schemaRow["BaseSchemaName"] as String;

                String tableName = null;
                String tableAlias = null;

                // A table taken from the parsed statement is used only when the statement's column
                // count equals the reader's field count, so position col refers to the same column
                // in both.
                if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == columnCount)
                {
                    SqlTable table = vR(statement, col);
                    if (table != null)
                    {
                        tableName = table.GetName();
                        tableAlias = table.GetAlias();
                    }
                }

                // Without a statement-derived table, BaseTableName is tried first and TableName
                // second. The alias is then set to the table name found.
                if (tableName == null)
                {
                    try
                    {
                        tableName = schemaRow["BaseTableName"] as String;
                    }
                    catch
                    {
                        try
                        {
                            tableName = schemaRow["TableName"] as string;
                        }
                        catch
                        {
                        }
                    }
                    tableAlias = tableName;
                }

                var columnName = schemaRow["ColumnName"] as String;

                bool isPrimaryKey = false;

                // isKey may not be returned
                isPrimaryKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? vm(schemaRow["IsKey"], false) : false;

                // The code defaults to 16. A DBNull DataType switches to mapping DataTypeName
                // through GetDataTypeCode, still 16 if that is DBNull too. Otherwise
                // CompactDataType is passed to Tk with 16.
                int columnType = 16;

                if (DBNull.Value.Equals(schemaRow["DataType"]))
                {
                    if (DBNull.Value.Equals(schemaRow["DataTypeName"]))
                    {
                        columnType = 16;
                    }
                    else
                    {
                        columnType = GetDataTypeCode((string) schemaRow["DataTypeName"]);
                    }
                }
                else
                {
                    columnType = StringUtil.Tk((string)schemaRow["CompactDataType"], 16);
                }
                String columnTypeName = EdmTypeMapper.N(columnType);

                // Code 9 is named UUID here, overriding the name from EdmTypeMapper.N, to match
                // the UUID entry in GetTypeMappings.
                if (columnType == 9)
                {
                    columnTypeName = "UUID";
                }

                // Attributes form a flat list of alternating names and values: SystemDataType with
                // the type name, then IsUnsigned with Nb's text for the flag.
                var columnAttributes = new ItemList2<String>();

                columnAttributes.Add("SystemDataType");
                columnAttributes.Add(columnTypeName);

                columnAttributes.Add("IsUnsigned");
                // The unsigned flag is set only when DataType is ushort, uint or ulong.
                if (schemaRow["DataType"].Equals(typeof (ushort))
                    || schemaRow["DataType"].Equals(typeof (uint))
                    || schemaRow["DataType"].Equals(typeof (ulong)))
                {
                    columnAttributes.Add(StringUtil.Nb(true));
                }
                else
                {
                    columnAttributes.Add(StringUtil.Nb(false));
                }

                // Optional schema columns are read only when present. Otherwise the ordinal falls
                // back to the loop index, sizes to 0, read-only and auto-increment to false, and
                // nullability to the opposite of isPrimaryKey.
                metaInfos.Add(new MetaInfo((schemaTable.Columns.IndexOf("Ordinal") > -1 ? W(schemaRow["Ordinal"], columnindex) : columnindex),
                    catalogName, schemaName, tableName, tableAlias, columnName, columnName,
                    columnType, 0, (schemaTable.Columns.IndexOf("ColumnSize") > -1 ? W(schemaRow["ColumnSize"], 0) : 0),
                    (schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? W(schemaRow["NumericPrecision"], 0) : 0),
                    (schemaTable.Columns.IndexOf("NumericScale") > -1 ? W(schemaRow["NumericScale"], 0) : 0), false, false,
                    false, (schemaTable.Columns.IndexOf("IsNullable") > -1 ? vm(schemaRow["IsNullable"], !isPrimaryKey) : !isPrimaryKey),
                    (schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? vm(schemaRow["IsReadOnly"], false) : false),
                    isPrimaryKey, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? vm(schemaRow["IsAutoIncrement"], false) : false), null,
                    null, columnAttributes));
            }
            return metaInfos;
        }

        /**
      * <summary>Build a column info array from a resultset.</summary>
      * <param name="rs">Base result set</param>
      * <param name="foreignColumns">Foreign key definition</param>
      * <returns>List of buffered column definition information objects</returns>
      */
        private ColumnInfo[] BuildColumnInfo(RowReader rs, ChangeCaptureAccess.ForeignKeyColumn[] foreignColumns)
        {
            // Each row of the column metadata query becomes one ColumnInfo. sqlType is used only
            // to quote the parts of a foreign-key reference.
            ItemList2<ColumnInfo> colStore = new ItemList2<ColumnInfo>();
            RebuildOptions sqlType = RebuildOptions.SQLite;

            while (rs.Read())
            {
                var catalogName = rs.GetString("CatalogName");
                var schemaName = rs.GetString("SchemaName");
                var tableName = rs.GetString("TableName");
                var columnName = rs.GetString("ColumnName");
                // GetIntOrDefault is given 2000 for Length and -99 for DataType; columnType is
                // what the ColumnInfo receives.
                var columnLength = rs.GetIntOrDefault("Length", 2000);
                var dataType = rs.GetIntOrDefault("DataType", -99);
                var columnType = rs.GetIntOrDefault("DataType", -99);

                // Code 3, which GetTypeMappings pairs with BIT, always gets length 1, whatever
                // Length held.
                if (columnType == 3)
                    columnLength = 1;

                String foreignKeyName = null;
                if (foreignColumns != null)
                {
                    // The first foreign-key column whose name matches by TL supplies the
                    // reference, and the loop stops there. Its three-part name starts with X while
                    // useSchemas is true and with d otherwise.
                    foreach (ForeignKeyColumn colRef in foreignColumns)
                    {
                        if (StringUtil.TL(colRef.v, columnName))
                        {
                            SqlStringBuilder sb = new SqlStringBuilder();

                            if (!useSchemas)
                                sb.OGI(sqlType.QuoteIdentifierWithDot(colRef.d));
                            else
                                sb.OGI(sqlType.QuoteIdentifierWithDot(colRef.X));
                            sb.OGI(".").OGI(sqlType.QuoteIdentifierWithDot(colRef.o)).OGI(".").OGI(sqlType.QuoteIdentifierWithDot(colRef.U));

                            foreignKeyName = sb.ToString();

                            break;
                        }
                    }
                }

                var colAttr = new ItemList2<String>();
                colAttr.Add("SystemDataType");
                colAttr.Add(rs.GetString("DataTypeName"));
                colAttr.Add("IsUnsigned");
                // IsUnsigned is derived from DataTypeName and the text UNSIGNED. The name itself
                // is stored as SystemDataType.
                colAttr.Add(StringUtil.Nb(StringUtil.TI(rs.GetString("DataTypeName"), "UNSIGNED", true)));

                // IsNullable arrives as text and goes through Tx with false; the other flags are
                // read as booleans straight from the row.
                var info = new ColumnInfo(rs.GetInt("Ordinal"), catalogName, schemaName, tableName, columnName, columnType, 0,
                    columnLength, rs.GetInt("NumericPrecision"), rs.GetInt("NumericScale"), rs.GetBool("IsGeneratedColumn"), true,
                    rs.GetBool("IsHidden"), StringUtil.Tx(rs.GetString("IsNullable"), false), rs.GetBool("IsReadOnly"), rs.GetBool("IsKey"), rs.GetBool("IsAutoIncrement"),
                    rs.GetString("Description"), foreignKeyName, colAttr);

                colStore.Add(info);
                v(StringUtil.rd("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", new String[]{info.GetCatalogName(), info.GetSchemaName(), info.GetColumnName(), info.GetDataTypeName(), info.GetDataType() + "", info.GetColumnSize() + "", info.GetPrecision() + "", info.GetScale() + "", info.GetIsKey() + ""}), ann);
            }
            // After the loop the count of built columns is passed to v with ano; each column was
            // already passed to v with ann inside the loop.
            v("Success buildColumnInfo. Count:" + colStore.Ux(), ano);

            return (ColumnInfo[])colStore.K(typeof (ColumnInfo));
        }

        /**
  * <summary>Gets the foreign key columns of a table.</summary>
  * 
  * <param name="r">カタログ名</param>
  * <param name="z">スキーマ名</param>
  * <param name="aa">テーブル名</param>
  */
        private ForeignKeyColumn[] GetForeignColumns(string r, string z, string aa)
        {
            // Filters on catalog when useSchemas is false and on schema when it is true; the table
            // condition then takes WHERE or AND depending on W().
            SqlStringBuilder sql = new SqlStringBuilder();
            QueryParameterCollection parameters = new QueryParameterCollection();
            if (!useSchemas)
            {
                if (r != null)
                {
                    sql.OGI(" WHERE CatalogName = @catalog");
                    parameters.Add(new QueryParameter("catalog", r));
                }
            }
            else
            {
                if (z != null)
                {
                    sql.OGI(" WHERE SchemaName = @schema");
                    parameters.Add(new QueryParameter("schema", z));
                }
            }
            if (aa != null)
            {
                if (sql.W() == 0)
                {
                    sql.OGI(" WHERE");
                }
                else
                {
                    sql.OGI(" AND");
                }
                sql.OGI(" TableName = @table");
                parameters.Add(new QueryParameter("table", aa));
            }
            // The filter text is completed first, and the SELECT prefix is handed to nz with 0
            // afterwards, as in GetColumns.
            sql.nz(0, "SELECT * FROM SYS_FOREIGNKEYS");

            RowReader Ksys_foreignkeys = null;
            try
            {
                Ksys_foreignkeys = u(sql.ToString(), parameters);
                ItemList2<ChangeCaptureAccess.ForeignKeyColumn> koList = new ItemList2<ChangeCaptureAccess.ForeignKeyColumn>();
                
                while(Ksys_foreignkeys.Read())
                {
                    string ColumnName = Ksys_foreignkeys.GetString("ColumnName");

                    // Only one of the referenced catalog and schema is read, the one useSchemas
                    // selects; the other stays null in the ForeignKeyColumn.
                    string ReferencedCatalogName = useSchemas ? null : Ksys_foreignkeys.GetString("ReferencedCatalogName");
                    string ReferencedSchemaName = useSchemas ? Ksys_foreignkeys.GetString("ReferencedSchemaName") : null;
                    string ReferencedTableName = Ksys_foreignkeys.GetString("ReferencedTableName");
                    string ReferencedColumnName = Ksys_foreignkeys.GetString("ReferencedColumnName");

                    koList.Add(new ChangeCaptureAccess.ForeignKeyColumn(ColumnName, ReferencedCatalogName, ReferencedSchemaName, ReferencedTableName, ReferencedColumnName));
                }
                v("Success getForeignColumns. Count:" + koList.Ux(), ano);

                return (ChangeCaptureAccess.ForeignKeyColumn[])koList.K(typeof(ChangeCaptureAccess.ForeignKeyColumn));
            }
            finally
            {
                // The reader is closed in finally whether or not reading succeeds.
                Ksys_foreignkeys?.Close();
            }
       }

        /**
  * <summary>Check for a substring of getEngineName () text. (A case is not distinguished)</summary>
  * 
  * @param text 検索対象の文字列
  * @return 判定結果。存在した場合はtrueを返す
  */
        new public static Boolean IsMySqlProvider(String text)
        {
            // Returns false for text that Nm flags. Otherwise it is true when Tw matches either of
            // the two marker strings. The new modifier hides a same-named static on the base type.
            return !StringUtil.Nm(text) && (StringUtil.Tw(text, "mysql") || StringUtil.Tw(text, "System.Data.CData.MySQL"));
        }

        private String databaseName;
        /// <summary>
        /// Holds the accessor that GetDataAccessor creates on its first call and returns
        /// afterwards.
        /// </summary>
        private CdcProviderBase dataAccessor;
        /// <summary>
        /// Static and initially true, so it is shared by every instance. It selects between
        /// schema-based and catalog-based foreign-key lookups and naming.
        /// </summary>
        private static Boolean useSchemas = true;
        /// <summary>
        /// Rewrites parsed SQL trees for this database. Tables and table-qualified columns are
        /// adjusted by vd with the size limit. INDEXOF formulas become INSTR(...) - 1, which turns
        /// INSTR's 1-based result into a 0-based position, with -1 when the text is absent.
        /// </summary>
        private sealed class TableNameVisitor : SqlNameNormalizer
        {
            /// <summary>
            /// Set by the constructor from the aof value that CreateQueryVisitor passes; it is the
            /// limit given to vd for every table.
            /// </summary>
            private int tableNameMaxSize = -1;

            /**
            * <summary>Generate SqlFormatter.</summary>
            * <param name="parent">Parent object</param>
            * <param name="p_tableMaxsize">Maximum length of table name</param>
            */

            public TableNameVisitor(ChangeCaptureAccess parent, int p_tableMaxsize, Boolean forbidColumnName, Boolean forceLower)
                : base(parent, forbidColumnName, forceLower)
            {
                tableNameMaxSize = p_tableMaxsize;
            }

            /**
            * <summary>Convert column object.</summary>
            * <param name="node">SqlColumn object before conversion</param>
            * <returns>SqlColumn object after conversion</returns>
            */
            protected override SqlColumn Visit(SqlColumn node)
            {
                // A general column is rebuilt only when vd returns a different table object. The
                // rebuild keeps wildcard form, alias and value expression.
                if (node is SqlGeneralColumn && node.GetTable() != null)
                {
                    SqlTable table = vd(node.GetTable(), tableNameMaxSize);
                    if (table != node.GetTable())
                    {
                        if (node is SqlWildcardColumn)
                            node = new SqlWildcardColumn(table);
                        else if (node.HasAlias())
                            node = new SqlGeneralColumn(table, node.GetColumnName(), node.GetAlias(), node.GetValueExpr());
                        else
                            node = new SqlGeneralColumn(table, node.GetColumnName(), node.GetValueExpr());
                    }
                }
                else if (node is SqlFormulaColumn)
                {
                    var c1 = (SqlFormulaColumn)node;

                    // INDEXOF, matched by TL, becomes INSTR with the same parameters, alias and
                    // OVER clause.
                    if (StringUtil.TL(c1.GetColumnName(), "INDEXOF"))
                    {
                        var c2 = new SqlFormulaColumn("INSTR", c1.GetAlias(), c1.GetParameters(), c1.HasAlias(), c1.GetOverClause());
                        // The subtraction is wrapped in SqlOperationColumn because this overload
                        // returns a column. It is returned without base.Visit, so its parts are
                        // not visited further.
                        return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, c2, new SqlValueExpression(SqlValueType.NUMBER, "1")));
                    }
                }
                return base.Visit(node);
            }

            /**
            * <summary>Convert table object.</summary>
            * <param name="node">SqlTable object before conversion</param>
            * <returns>SqlTable object after conversion</returns>
            */
            protected override SqlTable Visit(SqlTable node)
            {
                // When vd yields a new table, the base visits that replacement instead of the
                // original node.
                var ret = vd(node, tableNameMaxSize);
                if (ret != node)
                {
                    return base.Visit(ret);
                }
                return base.Visit(node);
            }

            /**
            * <summary>Convert expression object.</summary>
            * <param name="node">SqlExpression object before conversion</param>
            * <returns>SqlExpression object after conversion</returns>
            */
            protected override SqlExpression Visit(SqlExpression node)
            {
                // The same INDEXOF rewrite applies where the formula appears as an expression,
                // returning the bare subtraction expression.
                if (node is SqlFormulaColumn)
                {
                    var c1 = (SqlFormulaColumn)node;

                    if (StringUtil.TL(c1.GetColumnName(), "INDEXOF"))
                    {
                        var c2 = new SqlFormulaColumn("INSTR", c1.GetAlias(), c1.GetParameters(), c1.HasAlias(), c1.GetOverClause());
                        return new SqlOperationExpression(SqlOperationType.MINUS, c2, new SqlValueExpression(SqlValueType.NUMBER, "1"));
                    }
                }
                return base.Visit(node);
            }
        }
    }
}
