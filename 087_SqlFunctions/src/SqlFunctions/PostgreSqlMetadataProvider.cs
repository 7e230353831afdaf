/*
 * Provides the PostgreSQL behaviour of a RealDbDataAccessBase data-access layer: it reads catalog,
 * schema, routine, column and key metadata from pg_catalog and information_schema, builds
 * connection strings, converts values, and generates SQL that copies rows between tables. Each
 * metadata getter calls EnsureConnected, logs at debug level, runs a query through
 * ExecuteSimpleQuery (or the connection's GetSchema for columns), and hands the cursor to a
 * matching Read* method that turns rows into info objects. OpenConnection sets CatalogName and
 * UseMergeStatement for the default connection, and the catalog getters and MergeRows later read
 * them. Merging loads the destination's columns through GetColumns, then emits either one MERGE
 * statement or an UPDATE followed by an INSERT.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;


namespace SqlFunctions {
    partial class PostgreSqlMetadataProvider : RealDbDataAccessBase {
        /// <summary>
        /// Starts from the base settings, marks the provider read-only with "database" and "server"
        /// as its supported types, and also keeps the result in the Capabilities field.
        /// </summary>
        public override ProviderOptions ConfigureSettings()
        {
            Capabilities = base.ConfigureSettings();
            Capabilities.SupportedTypes = new string[] {"database", "server"};
            Capabilities.IsReadOnly = true;
            return Capabilities;
        }
        /// <summary>
        /// PostgreSQL connects to one database at a time, so exactly one catalog is reported: the
        /// CatalogName taken from the connection.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            EnsureConnected();
            LogQuery("Invoking getCatalogs()", RealDbDataAccessBase.DebugLogLevel);
            LogQuery("Single Catalog:" + CatalogName, RealDbDataAccessBase.DebugLogLevel);
            return new CatalogInfo[] {new CatalogInfo(CatalogName, null)};
        }
        /// <summary>
        /// The query has no WHERE clause, so every row of information_schema.schemata is read;
        /// _catalog goes only to ReadSchemas, which does any filtering.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string _catalog) {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getSchemas({0})", new string[] {_catalog}), RealDbDataAccessBase.DebugLogLevel);
            return ReadSchemas(ExecuteSimpleQuery("select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata", null), _catalog);
        }
        /// <summary>
        /// Lists every function in pg_proc with its schema and any comment; _catalog and
        /// _proceduremask are not used in the SQL and only go to ReadProcedures.
        /// </summary>
        public override SpInfo[] GetProcedures(string _catalog, string _schema, string _proceduremask) {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getProcedures({0}, {1})", new string[] {_catalog, _schema}), RealDbDataAccessBase.DebugLogLevel);
            // The catalog column is always NULL and routine_type is always the literal 'Function'.
            // The LEFT JOINs keep functions that have no pg_description row, giving them a NULL
            // REMARKS value.
            string query= "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type "
                + " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p "
                + " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) "
                + " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') "
                + " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') "
                + " WHERE p.pronamespace=n.oid ";
            QueryParameterCollection parameterSet = null;
            // Without a schema the parameter set stays null and no schema filter is added. With
            // one, the value is used as a LIKE pattern, so % and _ in it act as wildcards.
            if (!String.IsNullOrEmpty(_schema)) {
                query += " AND n.nspname LIKE @schema ";
                parameterSet = new QueryParameterCollection();
                parameterSet.Add(new QueryParameter("schema", _schema));
            }
            // Sorting by schema, then name, gives ReadProcedures a stable order.
            query += " ORDER BY specific_schema, specific_name ";
            DataRowCursor rSet= ExecuteSimpleQuery(query, parameterSet);
            return ReadProcedures(rSet, _catalog, _schema, _proceduremask);
        }
        /// <summary>
        /// Lists routine parameters from information_schema, joined to routines so that each
        /// parameter row carries the routine's plain name as specific_name instead of its internal
        /// specific name.
        /// </summary>
        public override SpParameterInfo[] GetProcedureParameters(string _catalog, string _schema, string _procedure) {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[] {_catalog, _schema, _procedure}), RealDbDataAccessBase.DebugLogLevel);
            string query= "select information_schema.PARAMETERS.ordinal_position as ordinal_position, " +
                          "information_schema.PARAMETERS.specific_catalog as specific_catalog, "+
                          "information_schema.PARAMETERS.specific_schema as specific_schema, "+
                          "information_schema.PARAMETERS.parameter_mode as parameter_mode, "+
                          "information_schema.PARAMETERS.parameter_name as parameter_name, "+
                          "information_schema.PARAMETERS.data_type as data_type, "+
                          "information_schema.routines.routine_name as specific_name " +
                          "from information_schema.PARAMETERS " +
                          "LEFT OUTER JOIN information_schema.routines " +
                          "ON information_schema.PARAMETERS.specific_name = "+
                          "information_schema.routines.specific_name " +
                          "Where information_schema.PARAMETERS.specific_catalog = @catalog";
            // The catalog filter always uses the connection's CatalogName; the _catalog argument
            // is only logged and passed on to ReadProcedureParameters.
            QueryParameterCollection parameterSet = new QueryParameterCollection();
            parameterSet.Add(new QueryParameter("catalog", CatalogName));
            // Schema and procedure are optional LIKE patterns, each adding its own clause and
            // parameter only when non-empty.
            if(!StringUtil2.IsNullOrEmpty(_schema)) {
                query += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
                parameterSet.Add(new QueryParameter("schema", _schema));
            }
            if(!StringUtil2.IsNullOrEmpty(_procedure)) {
                query += " AND information_schema.routines.routine_name LIKE @procedure ";
                parameterSet.Add(new QueryParameter("procedure", _procedure));
            }                        
            DataRowCursor rSet= ExecuteSimpleQuery(query, parameterSet);
            return ReadProcedureParameters(rSet, _catalog, _schema, _procedure);
        }
        /// <summary>
        /// Primary-key names are fetched first so that ReadColumns can mark key columns; the
        /// columns themselves come from the ADO.NET GetSchema("Columns") collection, restricted by
        /// catalog, schema and table.
        /// </summary>
        public override ColumnInfo[] GetColumns(string _catalog, string _schema, string _table) {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getColumns({0}, {1}, {2})", new string[] {_catalog, _schema, _table}), RealDbDataAccessBase.DebugLogLevel);
            ItemList<String> primaryKeyMap= GetPrimaryKeyNames(_catalog, _schema, _table);
            DataRowCursor _rs= new DataRowCursor(base.Connection.GetSchema("Columns", new string[] {_catalog, _schema, _table}));
            return ReadColumns(_rs, primaryKeyMap, _catalog, _schema, _table);
        }
        /// <summary>
        /// Returns primary-key columns by expanding each primary index's key array. Schema and
        /// table are written into the SQL as quoted literals after EscapeQuotes rather than sent as
        /// parameters.
        /// </summary>
        public override PrimaryKeyInfo[] GetPrimaryKeys(string _catalog, string _schema, string _table) {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] {_catalog, _schema, _table}), RealDbDataAccessBase.DebugLogLevel);
            // The builder starts empty, so the first filter present is prefixed with WHERE and any
            // later one with AND. The same length test later chooses the keyword that joins
            // i.indisprimary.
            StringBuilder clausePredicate = new StringBuilder();
            if (!StringUtil2.IsNullOrEmpty(_schema)) {
                if (clausePredicate.Length > 0)
                    clausePredicate.Append(" AND ");
                else
                    clausePredicate.Append(" WHERE ");

                clausePredicate.Append("n.nspname='").Append(EscapeQuotes(_schema)).Append("'");
            }
            if (!StringUtil2.IsNullOrEmpty(_table)) {
                if (clausePredicate.Length > 0)
                    clausePredicate.Append(" AND ");
                else
                    clausePredicate.Append(" WHERE ");

                clausePredicate.Append("ct.relname='").Append(EscapeQuotes(_table)).Append("'");
            }

            StringBuilder query = new StringBuilder();
            query.Append("SELECT ");
            query.Append("       result.TABLE_CAT, ");
            query.Append("       result.TABLE_SCHEM, ");
            query.Append("       result.TABLE_NAME, ");
            query.Append("       result.COLUMN_NAME, ");
            query.Append("       result.KEY_SEQ, ");
            query.Append("       result.PK_NAME ");
            query.Append("FROM ");
            query.Append(" (");
            // CatalogName is written into the SQL as a literal, so every result row reports the
            // connection's database as TABLE_CAT.
            query.Append("SELECT '").Append(CatalogName).Append("' AS TABLE_CAT, n.nspname AS TABLE_SCHEM, ");
            query.Append("  ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME, ");
            // _pg_expandarray turns indkey into one (x, n) record per element, where x is a column
            // number and n its 1-based position. For indkey "2 1", column 2 gets KEY_SEQ 1 and
            // column 1 gets KEY_SEQ 2.
            query.Append("  (information_schema._pg_expandarray(i.indkey)).n AS KEY_SEQ, ci.relname AS PK_NAME, ");
            query.Append("  information_schema._pg_expandarray(i.indkey) AS KEYS, a.attnum AS A_ATTNUM ");
            query.Append("FROM pg_catalog.pg_class ct ");
            query.Append("  JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid) ");
            query.Append("  JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid) ");
            query.Append("  JOIN pg_catalog.pg_index i ON ( a.attrelid = i.indrelid) ");
            query.Append("  JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) ");
            query.Append(clausePredicate);
            query.Append(clausePredicate.Length > 0 ? " AND i.indisprimary " : " WHERE i.indisprimary ");
            query.Append(" ) result ");
            // The inner query pairs every table column with every key position. This outer filter
            // keeps only the rows whose attribute number equals the key element at that position,
            // so each key column appears once with its sequence.
            query.Append(" where ");
            query.Append(" result.A_ATTNUM = (result.KEYS).x ");
            query.Append(" ORDER BY result.table_name, result.pk_name, result.key_seq");

            // An empty parameter collection is passed because all values are already inlined in
            // the SQL.
            DataRowCursor rs= ExecuteSimpleQuery(query.ToString(), new QueryParameterCollection());

            return ReadPrimaryKeys(rs, _catalog, _schema);
        }

        /// <summary>
        /// Lists foreign-key column pairs, one row per key position. _t chooses the side to filter:
        /// 2 filters on the referenced (primary-key) table, and any other value filters on the
        /// referencing table.
        /// </summary>
        public override ForeignKeyInfo[] GetForeignKeys(string _catalog, string _schema, string _table, int _t) {
            EnsureConnected();
            LogQuery(StringUtil2.Format("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] {_catalog, _schema, _table, "" + _t}), RealDbDataAccessBase.DebugLogLevel);

            StringBuilder sql = new StringBuilder();
            StringBuilder innerSQL = new StringBuilder();
            // Key positions are generated from 1 up to the server's max_index_keys setting; if
            // that settings row cannot be read, the code falls back to 32.
            int max_index_key_length = 32;
            string query_max_index_key_length = "SELECT setting FROM pg_catalog.pg_settings WHERE name='max_index_keys'";
            DataRowCursor max_index_key_length_rSet= ExecuteSimpleQuery(query_max_index_key_length, new QueryParameterCollection());
            if(max_index_key_length_rSet.ReadNext())
                max_index_key_length = max_index_key_length_rSet.GetInt("setting");
            innerSQL.Append("SELECT NULL::text AS PKTABLE_CAT, pkn.nspname AS PKTABLE_SCHEM, pkc.relname AS PKTABLE_NAME, pka.attname AS PKCOLUMN_NAME, ");
            innerSQL.Append("NULL::text AS FKTABLE_CAT, fkn.nspname AS FKTABLE_SCHEM, fkc.relname AS FKTABLE_NAME, fka.attname AS FKCOLUMN_NAME, ");
            innerSQL.Append(" pos.n AS KEY_SEQ, ");
            // Each PostgreSQL referential-action letter in confupdtype and confdeltype becomes a
            // small integer, and any other letter yields NULL.
            innerSQL.Append("CASE con.confupdtype ");
            innerSQL.Append(" WHEN 'c' THEN 0 WHEN 'n' THEN 2 WHEN 'd' THEN 4 WHEN 'r' THEN 1 WHEN 'p' THEN 1 WHEN 'a' THEN 3 ELSE NULL END AS UPDATE_RULE, ");
            innerSQL.Append("CASE con.confdeltype ");
            innerSQL.Append(" WHEN 'c' THEN 0 WHEN 'n' THEN 2 WHEN 'd' THEN 4 WHEN 'r' THEN 1 WHEN 'p' THEN 1 WHEN 'a' THEN 3 ELSE NULL END AS DELETE_RULE, ");
            innerSQL.Append("con.conname AS FK_NAME, pkic.relname AS PK_NAME, ");
            // Deferrability combines two flags: deferrable and initially deferred gives 5,
            // deferrable only gives 6, and neither gives 7.
            innerSQL.Append("CASE ");
            innerSQL.Append(" WHEN con.condeferrable AND con.condeferred THEN 5 ");
            innerSQL.Append(" WHEN con.condeferrable THEN 6 ELSE 7 END AS DEFERRABILITY ");
            innerSQL.Append(" FROM ");
            innerSQL.Append(" pg_catalog.pg_namespace pkn, pg_catalog.pg_class pkc, pg_catalog.pg_attribute pka, ");
            innerSQL.Append(" pg_catalog.pg_namespace fkn, pg_catalog.pg_class fkc, pg_catalog.pg_attribute fka, ");
            innerSQL.Append(" pg_catalog.pg_constraint con, ");
            // generate_series supplies positions 1..max. conkey[pos.n] and confkey[pos.n] are NULL
            // past the end of the arrays, so the equality tests drop those positions. A two-column
            // key yields rows only for positions 1 and 2.
            innerSQL.Append(" pg_catalog.generate_series(1, ").Append(max_index_key_length).Append(") pos(n), pg_catalog.pg_class pkic");
            // Before major version 9 the index that backs the constraint is found through
            // pg_depend; from 9 on, pg_constraint.conindid names it directly (see below).
            if(this.GetServerVersion().Major < 9)
                innerSQL.Append(", pg_catalog.pg_depend dep ");
            innerSQL.Append(" WHERE pkn.oid = pkc.relnamespace AND pkc.oid = pka.attrelid AND pka.attnum = con.confkey[pos.n] ");
            innerSQL.Append(" AND con.confrelid = pkc.oid ");
            innerSQL.Append(" AND fkn.oid = fkc.relnamespace AND fkc.oid = fka.attrelid AND fka.attnum = con.conkey[pos.n] ");
            innerSQL.Append(" AND con.conrelid = fkc.oid ");
            innerSQL.Append(" AND con.contype = 'f' ");
            // From version 11, partitioned indexes have relkind 'I', so both kinds are accepted as
            // the referenced index.
            if(this.GetServerVersion().Major < 11)
                innerSQL.Append("AND pkic.relkind = 'i' ");
            else
                innerSQL.Append("AND (pkic.relkind = 'i' OR pkic.relkind = 'I')");
            if(this.GetServerVersion().Major < 9)
                innerSQL.Append(" AND con.oid = dep.objid AND pkic.oid = dep.refobjid AND dep.classid = 'pg_constraint'::regclass::oid AND dep.refclassid = 'pg_class'::regclass::oid ");
            else        
                innerSQL.Append(" AND pkic.oid = con.conindid ");
            
            StringBuilder sb = new StringBuilder();
            // The filter and the ORDER BY are built separately and appended after all the join
            // conditions. Schema and table are inlined as quoted literals after EscapeQuotes.
            if(_t == 2) {
                if(!StringUtil2.IsNullOrEmpty(_schema))
                    sb.Append(" AND pkn.nspname = '").Append(EscapeQuotes(_schema)).Append("'");
                if(!StringUtil2.IsNullOrEmpty(_table))
                    sb.Append(" AND pkc.relname = '").Append(EscapeQuotes(_table)).Append("'");
                sb.Append(" ORDER BY fkn.nspname,fkc.relname,con.conname,pos.n");
            } else { 
                if(!StringUtil2.IsNullOrEmpty(_schema))
                    sb.Append(" AND fkn.nspname = '").Append(EscapeQuotes(_schema)).Append("'");
                if(!StringUtil2.IsNullOrEmpty(_table))
                    sb.Append(" AND fkc.relname = '").Append(EscapeQuotes(_table)).Append("'");
                sb.Append(" ORDER BY pkn.nspname,pkc.relname, con.conname,pos.n");
            }
            // The filter text starts with AND, so it only works when it follows the WHERE
            // conditions in innerSQL.
            sql.Append(innerSQL).Append(sb);

            DataRowCursor rSet= ExecuteSimpleQuery(sql.ToString(), new QueryParameterCollection());

            return ReadForeignKeys(rSet, _catalog, _schema);
        }

        /// <summary>
        /// Returns the primary-key column names of one table. An empty table name returns an empty
        /// list at once, without connecting or querying.
        /// </summary>
        internal override ItemList<String> GetPrimaryKeyNames(String _catalog, String _schema, String _table) {
            LogQuery(StringUtil2.Format("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] {_catalog, _schema, _table}), RealDbDataAccessBase.DebugLogLevel);
            ItemList<String> primaryKeyMap = new ItemList<String>();
            if(StringUtil2.IsNullOrEmpty(_table))
                return primaryKeyMap;
            EnsureConnected();
            // The clause (n.nspname=@schema or @schema is null) lets a null schema match tables in
            // any schema, while the table name must match exactly.
            string query = "SELECT n.nspname AS TABLE_SCHEM,"+
                           "  ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME,"+
                           "  (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME"+
                           " FROM pg_catalog.pg_class ct"+
                           "  JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid)"+
                           "  JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid)"+
                           "  JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary,"+
                           "            information_schema._pg_expandarray(i.indkey) AS keys"+
                           "        FROM pg_catalog.pg_index i) i"+
                           "     ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid)"+
                           "  JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) WHERE true " +
                           " AND (n.nspname=@schema or @schema is null) " + 
                           " AND ct.relname = @table " + 
                           " AND i.indisprimary " +  
                           " ORDER BY table_name, pk_name, key_seq";

            DataRowCursor rSet= null;
            QueryParameterCollection parameterSet = new QueryParameterCollection();
            parameterSet.Add(new QueryParameter("schema", _schema));
            parameterSet.Add(new QueryParameter("table", _table));
            // Any failure of the query is rethrown as a ProviderException tagged
            // "GetPrimaryKeysMetaData", carrying the original message.
            try {
                rSet= ExecuteSimpleQuery(query, parameterSet);
            } catch (Exception e) {
                throw new ProviderException("GetPrimaryKeysMetaData", ProviderException2.GetExceptionMessage(e));
            } finally {
                // When the query succeeded, the cursor is reset before ReadPrimaryKeyNames reads
                // it.
                if(rSet != null)
                    rSet.ResetCursor();
            }
            return ReadPrimaryKeyNames(rSet, _catalog, _schema, _table);
        }

        /// <summary>
        /// Works on a clone of the options. When parse flag 1 and validation flag 32 are both set,
        /// it clears 32 in the clone and logs that column type alteration is disabled before
        /// delegating to the base.
        /// </summary>
        public override ValidationResult ApplyColumnTypeChanges(IResultSet res, SqlTable table, ParseOptions options) {
            ParseOptions opts= options.Clone();
            if(opts.HasParseFlag(1) && opts.HasValidationFlag(32)) {
                opts.validationFlags &= ~32;
                WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + this.GetLogContextId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", (string[])null);
            }
            return base.ApplyColumnTypeChanges(res, table, opts);
        }

        /// <summary>
        /// Copies source rows into the destination table with one non-query statement. The
        /// destination's catalog, schema and name are normalized first, so the generated SQL and
        /// the GetColumns lookup use normalized identifiers.
        /// </summary>
        public override void MergeRows(SqlTable sourceTable, SqlTable destinationTable, ParseOptions options) {
            SqlTable dt= new SqlTable(NormalizeIdentifier(destinationTable.GetCatalog()), NormalizeIdentifier(destinationTable.GetSchema()), NormalizeIdentifier(destinationTable.GetName()));
            String q= null;
            // UseMergeStatement is set in OpenConnection from IsServerVersionCompatible; when it
            // is false, an UPDATE-then-INSERT pair is used in place of MERGE.
            if(this.UseMergeStatement) 
                q= BuildMergeQuery(sourceTable, dt, options);
            else 
                q= BuildUpdateInsertQuery(sourceTable, dt, options);
            ExecuteNonQuery(new SQLQuery(new SqlParser(q, null, StatementType.UNKNOWN), 1), null, 0);
        }
        
        /// <summary>
        /// Creates an empty table with the source table's structure under the normalized
        /// destination name and returns that normalized table.
        /// </summary>
        public override SqlTable CreateTempTable(SqlTable sourceTable, SqlTable destinationTable, bool overwriteExisting, ParseOptions options) {
            SqlTable dt= new SqlTable(NormalizeIdentifier(destinationTable.GetCatalog()), NormalizeIdentifier(destinationTable.GetSchema()), NormalizeIdentifier(destinationTable.GetName()));
            string dtName= this.BuildTableName(dt), stName= this.BuildTableName(sourceTable);
            // With overwriteExisting, a DROP TABLE IF EXISTS runs first, so an existing
            // destination is removed rather than causing CREATE TABLE to fail.
            if(overwriteExisting) {
                string delQuery= StringUtil2.Format("DROP TABLE IF EXISTS {0};\n", new string[] {dtName});
                ExecuteNonQuery(new SQLQuery(new SqlParser(delQuery, null, StatementType.UNKNOWN), 1), null, 0);
            }
            // LIKE ... INCLUDING ALL copies the column definitions along with defaults,
            // constraints and indexes, but no rows.
            string q = StringUtil2.Format("CREATE TABLE {0} ( LIKE {1} INCLUDING ALL);", new string[] {dtName, stName});
            ExecuteNonQuery(new SQLQuery(new SqlParser(q, null, StatementType.UNKNOWN), 1), null, 0);
            return dt;
        }
        
        /// <summary>
        /// Reads the destination's columns, records the positions of those that
        /// TableOperations.IsKeyColumn treats as keys for these options, and passes names and key
        /// positions to SqlDialect.BuildMergeSql.
        /// </summary>
        private string BuildMergeQuery(SqlTable sourceTable, SqlTable destinationTable, ParseOptions options) {
            ColumnInfo[] cols= GetColumns(destinationTable.GetCatalog(), destinationTable.GetSchema(), destinationTable.GetName());
            ItemList<string> columns= new ItemList<string>();
            ItemList<int> keyIndex= new ItemList<int>();
            for(int i= 0, length= cols.Length; i < length; i++) {
                ColumnInfo c= cols[i];
                columns.Add(c.GetColumnName());
                if(TableOperations.IsKeyColumn(c, options))
                    keyIndex.Add(i);
            }
            // The ItemList of key positions is copied into a plain int array, in column order, as
            // BuildMergeSql expects. Keys at columns 0 and 2 give {0, 2}.
            int[] mtIndex= new int[keyIndex.Size()];
            for(int i= 0; i < mtIndex.Length; i++)
                mtIndex[i]= keyIndex.ItemAt(i);
            return SqlDialect.BuildMergeSql(this.BuildTableName(destinationTable), this.BuildTableName(sourceTable), columns, mtIndex);
        }
        
        /// <summary>
        /// Both statements are built from one GetColumns result, and the UPDATE text comes before
        /// the INSERT. BuildUpdateQuery ends with a semicolon, so the two concatenate into a
        /// two-statement batch.
        /// </summary>
        private string BuildUpdateInsertQuery(SqlTable sourceTable, SqlTable destinationTable, ParseOptions options) {
            ColumnInfo[] columns= GetColumns(destinationTable.GetCatalog(), destinationTable.GetSchema(), destinationTable.GetName());
            string q1 = BuildUpdateQuery(columns, sourceTable, destinationTable, options);
            string q2 = BuildInsertQuery(columns, sourceTable, destinationTable, options);
            return q1 + q2;
        }

        /// <summary>
        /// Builds UPDATE dest AS A SET c=B.c,... FROM src AS B WHERE A.k=B.k AND ... Every column
        /// is assigned, key columns included, and only key columns join the WHERE. With key id and
        /// column name: SET id=B.id,name=B.name ... WHERE A.id=B.id, with each name passed through
        /// QuoteIdentifier.
        /// </summary>
        private string BuildUpdateQuery(ColumnInfo[] cols, SqlTable sourceTable, SqlTable destinationTable, ParseOptions options) {
            StringBuilder query= new StringBuilder();
            StringBuilder where= new StringBuilder();
            query.Append("UPDATE ").Append(this.BuildTableName(destinationTable)).Append(" AS A");
            query.Append(" SET ");
            for(int i= 0, n= cols.Length; i < n; i++) {
                ColumnInfo c= cols[i];
                string columnName= c.GetColumnName();
                // A comma goes before every column except the first, so the SET list has no
                // leading or trailing separator.
                if(i > 0)   
                    query.Append(",");
                query.Append(QuoteIdentifier(columnName)).Append("=").Append("B.").Append(QuoteIdentifier(columnName));
                if(TableOperations.IsKeyColumn(c, options)) { 
                    if(where.Length > 0)
                        where.Append(" AND ");
                    where.Append("A.").Append(QuoteIdentifier(columnName)).Append("=");
                    where.Append("B.").Append(QuoteIdentifier(columnName));
                }
            }
            query.Append(" FROM ").Append(this.BuildTableName(sourceTable)).Append(" AS B");
            query.Append(" WHERE ").Append(where).Append(";");
            return query.ToString();
        }
        
        /// <summary>
        /// Builds INSERT INTO dest (cols) SELECT cols FROM src WHERE ... so that only source rows
        /// whose keys are absent from the destination are added. Column lists are emitted in the
        /// same order in both halves, keeping the positions aligned.
        /// </summary>
        private string BuildInsertQuery(ColumnInfo[] cols, SqlTable sourceTable, SqlTable destinationTable, ParseOptions options) {
            StringBuilder iq= new StringBuilder();
            StringBuilder sq= new StringBuilder();
            StringBuilder analysis= new StringBuilder();
            iq.Append("INSERT INTO ").Append(this.BuildTableName(destinationTable));
            iq.Append(" (");
            sq.Append("SELECT ");
            for(int i= 0, n= cols.Length; i < n; i++) {
                ColumnInfo c= cols[i];
                string columnName= c.GetColumnName();
                if(i > 0) {
                    iq.Append(",");
                    sq.Append(",");
                }
                iq.Append(QuoteIdentifier(columnName));
                sq.Append(QuoteIdentifier(columnName));
                // Each key column gets its own NOT IN subquery, joined with AND. A row is
                // therefore inserted only when every one of its key values, taken separately, is
                // missing from the destination.
                if(TableOperations.IsKeyColumn(c, options)) {
                    if(analysis.Length > 0)
                        analysis.Append(" AND ");
                    analysis.Append(QuoteIdentifier(columnName)).Append(" NOT IN ");
                    analysis.Append(" (SELECT ").Append(QuoteIdentifier(columnName)).Append(" FROM ").Append(this.BuildTableName(destinationTable)).Append(")");
                }
            }
            sq.Append(" FROM ").Append(this.BuildTableName(sourceTable));
            sq.Append(" WHERE ").Append(analysis);
            iq.Append(") ");
            iq.Append(sq);
            return iq.ToString();
        }

        protected internal override string GetProviderName() {
            return "OfficialPostgreSQL";
        }

        protected internal override DataProvider CreateDialect(string _catalog, string _schema, TypedHashtable<string, string> _spName) {
            return DataProvider.GetProvider("");
        }

        /// <summary>
        /// After the base opens the connection, the default connection also fixes CatalogName from
        /// the connected database and decides whether merges use a MERGE statement.
        /// </summary>
        protected internal override void OpenConnection(bool _initialize) {
            base.OpenConnection(_initialize);
            if (IsDefaultConnection) {
                CatalogName = base.Connection.Database;
                // Without a database name the single-catalog metadata methods have nothing to
                // report, so an empty name stops the open with an exception.
                if (StringUtil2.IsNullOrEmpty(CatalogName)) {
                    throw CreateException("The database name is empty.");
                }
                this.UseMergeStatement = IsServerVersionCompatible();
            }
        }

        protected internal override CatalogSchemaModifier CreateQueryModifier() {
			return new CatalogSchemaModifier(this, true, true);
        }

        /// <summary>
        /// The row is not read; the catalog always comes from CatalogName.
        /// </summary>
        protected internal override string GetCatalogName2(DataRowCursor _rSet) {
            return CatalogName;
        }

        protected internal override string GetProcedureCatalog(DataRowCursor _rSet) {
            return CatalogName;
        }
        
        /// <summary>
        /// Sets the ADO.NET command timeout, which is measured in seconds.
        /// </summary>
        protected internal override void SetCommandTimeout(DbCommand cmd, int timeout) {
            cmd.CommandTimeout= timeout;
        }

        /// <summary>
        /// Builds a semicolon-terminated key=value string. Host and port are required and throw a
        /// ProviderException when missing or empty; database, user and password are added only when
        /// non-empty. Host h and port p alone give "Host=h;Port=p;".
        /// </summary>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> _om) {
            StringBuilder sb= new StringBuilder();
            string server= _om.Get("host");
            if (server == null || server.Length <= 0) {
                throw new ProviderException("PostgreSQL", "You must provide a server to connect.");
            }
            sb.Append("Host=").Append(server).Append(";");
            string port= _om.Get("port");
            if (port == null || port.Length <= 0) {
                throw new ProviderException("PostgreSQL", "To connect please provide a value for port.");
            }
            sb.Append("Port=").Append(port).Append(";");

            string database= _om.Get("database");
            if (database != null && database.Length > 0) {
                sb.Append("Database=").Append(database).Append(";");
            }
            
            string user= _om.Get("userid");
            if (user != null && user.Length > 0) {
                // User name and password go through QuoteConnectionValue; host, port and database
                // are appended as given.
                sb.Append("UserName=").Append(QuoteConnectionValue(user)).Append(";");
            }
            
            string password= _om.Get("password");
            if (password != null && password.Length > 0) {
                sb.Append("Password=").Append(QuoteConnectionValue(password)).Append(";");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Starts from the base column info and rebuilds it when the column is numeric or its
        /// default calls nextval(. The rebuilt info adds the hints "SystemDataType" plus a type
        /// name and passes hasSequence in the flag slot that follows the key flag.
        /// </summary>
        protected internal override ColumnInfo ReadColumnInfo(DataRowCursor _rSet, ItemList<String> primaryKeyMap, String _catalog, String _schema, String _table) {
            ColumnInfo cInfo= base.ReadColumnInfo(_rSet, primaryKeyMap, _catalog, _schema, _table);
            bool isSerial = StringUtil2.EqualsIgnoreCase(_rSet.GetString("data_type"), "numeric");
            bool hasSequence = StringUtil2.StartsWith(_rSet.GetString("column_default"), "nextval(", true);

            if (isSerial || hasSequence) {
                // A numeric column is reported with type name "decimal" and data type 7. A column
                // that only has a nextval default, such as an integer id column, keeps its own
                // type name and data type.
                string typeName = isSerial ? "decimal" : cInfo.GetDataTypeName();
                int dataType = isSerial ? 7 : cInfo.GetDataType();
                ItemList<String> hints= new ItemList<String>();
                hints.Add("SystemDataType");
                hints.Add(typeName);
                return new ColumnInfo(cInfo.GetOrdinal(), cInfo.GetCatalogName(), cInfo.GetSchemaName(), cInfo.GetTableName(), cInfo.GetColumnName(), dataType, 0, cInfo.GetColumnSize(), cInfo.GetPrecision(), cInfo.GetScale(),
                                    cInfo.GetIsDbGenerated(), cInfo.GetIsOwnedByDB(), cInfo.GetIsHidden(), cInfo.GetIsNullable(), cInfo.GetIsReadonly(), cInfo.GetIsKey(), hasSequence,
                                    cInfo.GetDescription(), cInfo.GetReference(), hints);
            }
            return cInfo;
        }

        /// <summary>
        /// The foreign-key query selects NULL for both catalog columns, so CatalogName fills in
        /// both the primary-key and foreign-key catalog.
        /// </summary>
        protected internal override ForeignKeyInfo ReadForeignKeyInfo(DataRowCursor _rSet, string _columnName, string t) {
            return new ForeignKeyInfo(_rSet.GetShort("KEY_SEQ"), 
                    CatalogName,
                    _rSet.GetString("PKTABLE_SCHEM"), _rSet.GetString("PKTABLE_NAME"), _rSet.GetString("PKCOLUMN_NAME"), CatalogName, 
                    _rSet.GetString("FKTABLE_SCHEM"), _rSet.GetString("FKTABLE_NAME"), _rSet.GetString("FKCOLUMN_NAME"), 
                    _rSet.GetString("PK_NAME"), _rSet.GetString("FK_NAME"), 
                    _rSet.GetInt("DEFERRABILITY"), null);
        }

        /// <summary>
        /// Returns SELECT MAX("col") AS col FROM table. The column is double-quoted inside MAX but
        /// not in the alias, so for id on table t it reads SELECT MAX("id") AS id FROM t, with t
        /// built by BuildTableName.
        /// </summary>
        protected internal override string GetIdentityValueSql(string _colName, string _catalog, string _schema, string _table) {
            return StringUtil2.Format("SELECT MAX(\"{0}\") AS {1} FROM {2}", new string[] {_colName, _colName, BuildTableName(new SqlTable(_catalog, _schema, _table))});
        }

        /// <summary>
        /// The handler from the base must be a BulkCacheWriter, because the as-cast result is used
        /// directly to turn row deletion off.
        /// </summary>
        protected internal override BulkTransfer CreateCacheHandler() {
            BulkTransfer info= base.CreateCacheHandler();
            (info as BulkCacheWriter).SetDeleteRows(false);
            return info;
        }

        /// <summary>
        /// DateValue instances are read through ReadTimeValue with the StoreGmtDateTime setting.
        /// For type code 3, a non-bool value becomes true only when it equals a boxed int 1.
        /// </summary>
        protected internal override object ConvertValue(object _o, int _ts, int column) {
            if (_o is DateValue) {
                return RealDbDataAccessBase.ReadTimeValue((DateValue) _o, StoreGmtDateTime);
            }
            // object.Equals compares the boxed type too: an Int32 1 gives true, while Int64 1 or
            // Int16 1 gives false. A null value here throws, because Equals is called on it.
            if(_ts == 3 && !(_o is bool)) {
                return _o.Equals(1);
            }
            return base.ConvertValue(_o, _ts, column);
        }

        /// <summary>
        /// Type code 6 is read as a date-time that respects StoreGmtDateTime; every other code goes
        /// to the base reader.
        /// </summary>
        protected internal override object ReadDataValue(IDataReader r, int i, int _type) {
            if(_type == 6) {
                return ReadDateTimeValue(r, i, StoreGmtDateTime);
            }
            return base.ReadDataValue(r, i, _type);
        }

        /// <summary>
        /// Maps PostgreSQL internal type names (int2, int4, int8, float4, float8, bytea) to type
        /// codes; any other name falls back to the base lookup.
        /// </summary>
        protected internal override int GetTypeCodeByName(string name) {
            if(StringUtil2.SameText(name, "int2")) return (int) SqlTypeEF.ST;
            if(StringUtil2.SameText(name, "int4")) return (int) SqlTypeEF.SHORT;
            if(StringUtil2.SameText(name, "int8")) return (int) SqlTypeEF.BIGINT;
            if(StringUtil2.SameText(name, "float4")) return (int) SqlTypeEF.REAL;
            if(StringUtil2.SameText(name, "float8")) return (int) SqlTypeEF.DOUBLE;
            if(StringUtil2.SameText(name, "bytea")) return (int) SqlTypeEF.BINARY;
            return base.GetTypeCodeByName(name);
        }

        /// <summary>
        /// Builds the list of column types used to create tables. CreateFormat placeholders are
        /// filled, in order, from the values named in CreateParameters, for example varchar({0})
        /// from length.
        /// </summary>
        protected internal override ObjectList CreateTypeMappings() {
            ObjectList pMap= new ObjectList();

            ColumnTypeInfo _type= new ColumnTypeInfo();
            _type.TypeName = "varchar";
            _type.ProviderDbType=(int) SqlTypeEF.VARCHAR;
            _type.ColumnSize = 4000;
            _type.CreateFormat= "varchar({0})";
            _type.CreateParameters = "length";
            _type.DataType = "VARCHAR";
            _type.IsFixedLength = false;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "text";
            _type.ProviderDbType=(int) SqlTypeEF.VARCHAR;
            _type.ColumnSize = int.MaxValue;
            _type.CreateFormat= "text";
            _type.CreateParameters = null;
            _type.DataType = "VARCHAR";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "boolean";
            _type.ProviderDbType=(int) SqlTypeEF.BIT;
            _type.ColumnSize = 5;
            _type.CreateFormat= "boolean";
            _type.CreateParameters = null;
            _type.DataType = "BIT";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "bytea";
            _type.ProviderDbType=(int) SqlTypeEF.BINARY;
            _type.ColumnSize = int.MaxValue;
            _type.CreateFormat= "bytea";
            _type.CreateParameters = null;
            _type.DataType = "BINARY";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "bigint";
            _type.ProviderDbType=(int) SqlTypeEF.BIGINT;
            _type.ColumnSize = 19;
            _type.CreateFormat= "bigint";
            _type.CreateParameters = null;
            _type.DataType = "BIGINT";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "integer";
            _type.ProviderDbType=(int) SqlTypeEF.SHORT;
            _type.ColumnSize = 10;
            _type.CreateFormat= "integer";
            _type.CreateParameters = null;
            _type.DataType = "INTEGER";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "smallint";
            _type.ProviderDbType=(int) SqlTypeEF.ST;
            _type.ColumnSize = 5;
            _type.CreateFormat= "smallint";
            _type.CreateParameters = null;
            _type.DataType = "SMALLINT";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            // Two entries share the name "float" and differ by ProviderDbType and ColumnSize (24
            // as REAL, 53 as DOUBLE). Only the first one takes a precision argument.
            _type= new ColumnTypeInfo();
            _type.TypeName = "float";
            _type.ProviderDbType=(int) SqlTypeEF.REAL;
            _type.ColumnSize = 24;
            _type.CreateFormat= "float({0})";
            _type.CreateParameters = "precision";
            _type.DataType = "FLOAT";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "float";
            _type.ProviderDbType=(int) SqlTypeEF.DOUBLE;
            _type.ColumnSize = 53;
            _type.CreateFormat= "float";
            _type.CreateParameters = null;
            _type.DataType = "DOUBLE";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            // Decimal is the only entry with a non-null Prefix and Suffix ("38" and "0") and the
            // only one whose IsFixedPrecisionScale is false.
            _type= new ColumnTypeInfo();
            _type.TypeName = "decimal";
            _type.ProviderDbType=(int) SqlTypeEF.DECIMAL;
            _type.ColumnSize = 38;
            _type.CreateFormat= "decimal({0}, {1})";
            _type.CreateParameters = "precision, scale";
            _type.DataType = "DECIMAL";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = false;
            _type.Prefix = "38";
            _type.Suffix = "0";
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "date";
            _type.ProviderDbType=(int) SqlTypeEF.DATE;
            _type.ColumnSize = 3;
            _type.CreateFormat= "date";
            _type.CreateParameters = null;
            _type.DataType = "DATE";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "time";
            _type.ProviderDbType=(int) SqlTypeEF.TIME;
            _type.ColumnSize = 5;
            _type.CreateFormat= "time";
            _type.CreateParameters = null;
            _type.DataType = "TIME";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            _type= new ColumnTypeInfo();
            _type.TypeName = "timestamp";
            _type.ProviderDbType=(int) SqlTypeEF.TIMESTAMP;
            _type.ColumnSize = 8;
            _type.CreateFormat= "timestamp";
            _type.CreateParameters = null;
            _type.DataType = "TIMESTAMP";
            _type.IsFixedLength = true;
            _type.IsFixedPrecisionScale = true;
            _type.Prefix = null;
            _type.Suffix = null;
            pMap.Add(_type);

            return pMap;
        }
    }

}
