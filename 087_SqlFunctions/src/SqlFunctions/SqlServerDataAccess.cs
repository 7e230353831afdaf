/*
 * Adds SQL Server behaviour to a shared data-access base: metadata reads over INFORMATION_SCHEMA,
 * sys views and sp_pkeys/sp_fkeys, connection strings, type and value mapping, and generated SQL
 * for merges, sync updates, temp tables, locks and paged selects. Many queries branch on
 * GetServerVersion().Major, using sysusers, syscolumns and sysconstraints at 8 and below and sys.*
 * views above that. serverEdition is set in OpenConnection and read by GetColumns; savedAutoCommit
 * is set in LockTables and restored in UnlockTables, so those two are called as a pair. Statement
 * text runs from BuildStatementText through QueryModifier, BuildSelectText with the nested
 * SqlServerRewriter, then BuildPagedQuery.
 */
using System;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using System.Text;
using System.Collections.Generic;

using EvdeFen.Sql;
using System.Data.Common;

namespace SqlFunctions {
#pragma warning disable 1591

  /// <summary>
  /// Provides SQL Server specific functionalities.
  /// </summary>
  internal class SqlServerDataAccess : RealDbDataAccessBase {
    /// <summary>
    /// The lower bound of the SQL Server datetime range, used by ConvertValue. No DateTime lies
    /// past its upper bound, 9999-12-31 23:59:59.9999999.
    /// </summary>
    private static readonly DateTime MinDate;

    static SqlServerDataAccess() {
      // Midnight on 1 January 1753. ConvertValue compares DateTime values of codes 5, 6 and 27
      // with this bound, and the same year 1753 is the base date ConvertValue uses when it turns a
      // TimeSpan into a DateTime.
      MinDate = new DateTime(1753, 1, 1, 0, 0, 0, 000);
    }

    /// <summary>
    /// Stays 0 unless OpenConnection runs on a default connection and GetSqlServerEdition returns 1
    /// for the edition string it compares. GetColumns reads it: a value of 1 makes the query select
    /// sys.columns.is_hidden even on major versions below 13.
    /// </summary>
    private int serverEdition = 0;
    /// <summary>
    /// Written by LockTables just before it turns auto-commit off and begins a transaction, and
    /// read by UnlockTables after the commit to restore the earlier setting. A second LockTables
    /// before UnlockTables would store false here, so the calls need to alternate.
    /// </summary>
    private bool savedAutoCommit = false;

    /// <summary>
    /// Create an instance of the <c ref="SqlServerDataAccess" /> for the given connection.
    /// </summary>
    /// <param name="connection">the connector database connection to create type catalog against</param>
    public SqlServerDataAccess(IDataConnection connection) : base(connection) {
    }

    #region Generic DB API methods.

    /// <inheritdoc />
    public override void Connect() {
      // Call super to perform basic connection operations.
      base.Connect();
      // Stores PrimaryKeyFetchFlag as the connection id number. GetColumns tests that same flag
      // against GetConnectionId() before fetching primary key names, so with this set, column
      // reads for a named table also mark their key columns from GetPrimaryKeyNames.
      ConnectionIdNumber = PrimaryKeyFetchFlag;
    }

    /// <inheritdoc />
    public override ProviderOptions ConfigureSettings() {
      // Starts from the base provider's options and overrides the fields below; the same object is
      // kept in Capabilities and returned, so later readers of Capabilities see these overrides.
      Capabilities = base.ConfigureSettings();

      // Database specific within type catalog.
      Capabilities.SupportedTypes = new string[] { "database", "data source", "initial catalog", "server" };
      Capabilities.IsReadOnly = true;
      Capabilities.UseQuotedIdentifiers = true;
      Capabilities.UseNativeParameters = true;
      Capabilities.AllowNullDates = true;
      Capabilities.IsStrict = true;

      return Capabilities;
    }

    /// <inheritdoc />
    public override CatalogInfo[] GetCatalogs() {
      // Needs an open connection. Catalogs come from the ADO.NET GetSchema("DataBases")
      // collection, one CatalogInfo per row in row order, using the database_name column and no
      // schema; an empty collection gives an empty array rather than null.
      EnsureConnected();
      LogQuery("Invoking getCatalogs()", DebugLogLevel);

      // Do the query.
      DataTable table = this.Connection.GetSchema("DataBases");

      // Create the result set.
      CatalogInfo[] result = new CatalogInfo[table.Rows.Count];
      for (int i = 0; i < table.Rows.Count; i++) {
        DataRow row = table.Rows[i];

        result[i] = new CatalogInfo(row["database_name"] as string, null);
        LogQuery(StringUtil2.Format("CatalogInfo Catalog:{0}", new string[] { result[i].GetCatalogName() }), DebugLogLevel);
      }

      LogQuery("Success getCatalogs. CatalogCount:" + result.Length, DebugLogLevel);
      return result;
    }

    /// <inheritdoc />
    public override SchemaInfo[] GetSchemas(string catalog) {
      EnsureConnected();
      LogQuery(StringUtil2.Format("Invoking getSchemas({0})", new string[] { catalog }), DebugLogLevel);

      // Do the query.
      string sub_catalog = (catalog == null ? null : QuoteName(catalog));
      // A null catalog stays null so BuildSchemaQuery takes its DB_NAME() path; any other name is
      // first passed through QuoteName before it is pasted into the SQL, while the raw name is
      // kept for the comparison below.
      DataRowCursor tableset = ExecuteSimpleQuery(BuildSchemaQuery(sub_catalog), null);

      // Create the result set.
      List<SchemaInfo> col = new List<SchemaInfo>();
      if (tableset != null) {
        while (tableset.ReadNext()) {
          string curr_catalog = tableset.GetString("TABLE_CATALOG");
          string curr_schema = tableset.GetString("TABLE_SCHEMA");

          // Rows are kept when no catalog was asked for or the row's TABLE_CATALOG equals the
          // requested name. For the built-in schema names listed in BuildSchemaQuery the query
          // returns a null TABLE_CATALOG, so with a catalog given those rows are compared against
          // null.
          if (catalog == null || StringUtil2.AreEqual(catalog, curr_catalog)) {
            SchemaInfo curr = new SchemaInfo(curr_catalog, curr_schema, null);

            // ensure no duplicates.
            bool found = false;
            // Linear scan over the schemas already collected, so the work grows with the square of
            // the row count; a match on both catalog and schema name sets found and keeps the row
            // out of the result.
            for (int i = 0; i < col.Count; i++) {
              SchemaInfo sch = col[i];
              if (StringUtil2.AreEqual(curr.GetCatalogName(), sch.GetCatalogName()) && StringUtil2.AreEqual(curr.GetSchemaName(), sch.GetSchemaName())) {
                LogQuery(StringUtil2.Format("SchemaInfo Catalog:{0}, Schema:{1}", new string[] { curr.GetCatalogName(), curr.GetSchemaName() }), DebugLogLevel);
                found = true;
              }
            }

            if (!found) {
              col.Add(curr);
            }
          }
        }
        // The cursor is reset once every row has been read. When ExecuteSimpleQuery returns null
        // the loop is skipped and an empty array is returned.
        tableset.ResetCursor();
      }

      LogQuery("Success getSchemas. SchemaCount:" + col.Count, DebugLogLevel);
      return col.ToArray();
    }

    /// <inheritdoc />
    public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      // The base class lists the procedures, then this filter applies: with no schema requested,
      // procedures in sys and INFORMATION_SCHEMA (compared ignoring case) are dropped; with a
      // schema named, everything the base returned is kept.
      SpInfo[] procs = base.GetProcedures(catalog, schema, procedure);

      TypedList<SpInfo> ret = new TypedList<SpInfo>();

      for (int i = 0; i < procs.Length; i++) {
        SpInfo curr = procs[i];
        if (!StringUtil2.IsNullOrEmpty(schema) || (!StringUtil2.EqualsIgnoreCase("sys", curr.GetSchemaName()) && !StringUtil2.EqualsIgnoreCase("INFORMATION_SCHEMA", curr.GetSchemaName()))) {
          ret.Add(curr);
        }
      }

      return (SpInfo[])ret.ToArray(typeof(SpInfo));
    }

    /// <inheritdoc />
    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      SpParameterInfo[] back = base.GetProcedureParameters(catalog, schema, procedure);

      TypedList<SpParameterInfo> ret = new TypedList<SpParameterInfo>();
      for (int i = 0; i < back.Length; i++) {
        SpParameterInfo curr = back[i];
        if (!StringUtil2.IsNullOrEmpty(schema) || (!StringUtil2.EqualsIgnoreCase("sys", curr.GetSchemaName()) && !StringUtil2.EqualsIgnoreCase("INFORMATION_SCHEMA", curr.GetSchemaName()))) {
          // One leading @ is removed from the parameter name and the procedure name is cut at its
          // first ';' by StripProcedureNumber, e.g. "@id" in "Load;1" becomes "id" in "Load". All
          // other fields are copied unchanged into a new SpParameterInfo.
          string paramName = curr.GetParameterName().StartsWith("@") ? curr.GetParameterName().Substring(1) : curr.GetParameterName();
          ret.Add(SpParameterInfo.CreateFrom(curr, curr.GetOrdinal(), curr.GetId(), curr.GetCatalogName(),
              curr.GetSchemaName(), StripProcedureNumber(curr.GetProcedureName()), paramName, curr.GetParamType(), curr.GetDataType(),
              curr.GetColumnSize(), curr.GetPrecision(), curr.GetScale(), curr.GetIsNullable(), curr.GetIsRequired(),
              curr.GetDataTypeName(), curr.GetDescription()));
        }
      }

      return (SpParameterInfo[])ret.ToArray(typeof(SpParameterInfo));
    }

    /// <inheritdoc />
    public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      EnsureConnected();

      // Special case for temp table
      if (table != null && table.StartsWith("##")) {
        // Names starting with ## are looked up in tempdb. Setting schema to null turns the schema
        // filter into '@TABLE_SCHEMA is null', which holds for every row because that parameter is
        // itself null, so any schema matches.
        catalog = "tempdb";
        schema = null;
      }

      LogQuery(StringUtil2.Format("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), DebugLogLevel);

      // Empty for a null or empty catalog, so the metadata views below are read in the
      // connection's current database; otherwise the QuoteName form of the catalog plus a dot,
      // which points the three-part view names at that database.
      string db_tag = StringUtil2.IsNullOrEmpty(catalog) ? "" : QuoteName(catalog) + ".";

      // Scan the primary key.
      QueryParameterCollection query_params = new QueryParameterCollection();
      ItemList<string> pkCols = new ItemList<string>();
      // Primary key names are fetched only when the connection id carries PrimaryKeyFetchFlag and
      // a table is named; otherwise pkCols stays empty and ReadColumnInfo uses each row's IS_KEY
      // value instead.
      if ((GetConnectionId() & PrimaryKeyFetchFlag) > 0 && !StringUtil2.IsNullOrEmpty(table)) {
        pkCols = this.GetPrimaryKeyNames(catalog, schema, table);
      }

      // Build type catalog where clause.
      TextBuilder where_clause = new TextBuilder();
      // All three parameters are always added, even when null, because the where clause below
      // names each of them, either in a column comparison or in an '@X is null' term.
      query_params.Add(new QueryParameter("TABLE_CATALOG", catalog));
      query_params.Add(new QueryParameter("TABLE_SCHEMA", schema));
      query_params.Add(new QueryParameter("TABLE_NAME", table));

      // A null part becomes '@TABLE_CATALOG is null', which is true for every row because the
      // parameter is null, so that filter drops out while the parameter list stays the same. For
      // example catalog null, schema dbo and table T give '@TABLE_CATALOG is null AND
      // TABLE_SCHEMA=@TABLE_SCHEMA AND TABLE_NAME=@TABLE_NAME'. An empty string is not null and
      // filters on ''.
      if (catalog == null) {
        where_clause.Append("@TABLE_CATALOG is null ");
      } else {
        where_clause.Append("TABLE_CATALOG=@TABLE_CATALOG ");
      }
      where_clause.Append(" AND ");
      if (schema == null) {
        where_clause.Append("@TABLE_SCHEMA is null ");
      } else {
        where_clause.Append("TABLE_SCHEMA=@TABLE_SCHEMA ");
      }
      where_clause.Append(" AND ");
      if (table == null) {
        where_clause.Append("@TABLE_NAME is null ");
      } else {
        where_clause.Append("TABLE_NAME=@TABLE_NAME ");
      }

      // Do the query.
      int dbms_version = GetServerVersion().Major;
      TextBuilder sql = new TextBuilder();

      // Major version 8 and below read identity, key and computed flags from syscolumns,
      // sysconstraints and sysindexkeys; later versions take computed, hidden and identity flags
      // from sys.columns. Both branches start from INFORMATION_SCHEMA.COLUMNS and append the same
      // where clause.
      if (dbms_version <= 8) {
        sql.Append("SELECT ");
        sql.Append("c.*, ");
        sql.Append("pk.IS_IDENTITY AS IS_IDENTITY, ");
        sql.Append("pk.IS_KEY AS IS_KEY, ");
        sql.Append("cc.IS_COMPUTED AS IS_COMPUTED ");
        sql.Append("FROM ");
        sql.Append(db_tag + "INFORMATION_SCHEMA.COLUMNS c ");
        sql.Append("WITH (NOLOCK) ");
        sql.Append("LEFT JOIN ");
        sql.Append("(SELECT * FROM ");
        // The CASE tests run top down, so IS_KEY is 1 only when the status has bit 1 set and bits
        // 2 and 4 clear: status 1 gives 1, while 3 or 5 give 0. The outer filter keeps only rows
        // with IS_KEY 1.
        sql.Append("(SELECT c.id AS TABLE_ID, ");
        sql.Append("c.name AS COLUMN_NAME, ");
        sql.Append("CASE WHEN c.status & 128 = 128 THEN 1 ");
        sql.Append("ELSE null ");
        sql.Append("END AS IS_IDENTITY, ");
        sql.Append("CASE WHEN cs.status & 5 = 5 THEN 0 ");
        sql.Append("WHEN cs.status & 4 = 4 THEN 0 ");
        sql.Append("WHEN cs.status & 3 = 3 THEN 0 ");
        sql.Append("WHEN cs.status & 2 = 2 THEN 0 ");
        sql.Append("WHEN cs.status & 1 = 1 THEN 1 ");
        sql.Append("END AS IS_KEY ");
        sql.Append("FROM sysconstraints AS cs ");
        sql.Append("WITH (NOLOCK) ");
        sql.Append("INNER JOIN sysindexkeys AS ik ");
        sql.Append("WITH (NOLOCK) ");
        sql.Append("ON cs.id = ik.id ");
        sql.Append("INNER JOIN syscolumns AS c ");
        sql.Append("WITH (NOLOCK) ");
        sql.Append("ON ik.id = c.id ");
        sql.Append("AND ik.colid = c.colid) AS ccs ");
        sql.Append("WHERE ccs.IS_KEY = 1) AS pk ");
        sql.Append("ON pk.COLUMN_NAME = c.COLUMN_NAME ");
        // The key rows are joined by column name and by the object id built from the quoted
        // catalog, schema and table of the outer row, so a key column of another table with the
        // same column name does not attach.
        sql.Append("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ");
        sql.Append("LEFT JOIN ");
        sql.Append("(SELECT c.id AS TABLE_ID, ");
        sql.Append("c.name AS COLUMN_NAME, ");
        sql.Append("c.iscomputed AS IS_COMPUTED ");
        sql.Append("FROM syscolumns AS c ");
        sql.Append("WITH (NOLOCK) ");
        sql.Append("WHERE c.iscomputed = 1) AS cc ");
        sql.Append("ON cc.COLUMN_NAME = c.COLUMN_NAME ");
        sql.Append("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ");
        sql.Append("WHERE ");
        sql.Append(where_clause);
      } else {
        sql.Append("SELECT");

        sql.Append("  c.*,");
        sql.Append("  cc.IS_COMPUTED AS IS_COMPUTED,");
        // sys.columns.is_hidden is selected on major version 13 and up or when serverEdition is 1;
        // otherwise the constant 0 keeps an IS_HIDDEN column in the result for ReadColumnInfo to
        // read.
        if ((dbms_version >= 13) || serverEdition == 1) {
          sql.Append("cc.IS_HIDDEN AS IS_HIDDEN,");
        } else {
          sql.Append("0 AS IS_HIDDEN,");
        }

        sql.Append("  cc.is_identity AS IS_IDENTITY,");
        // This branch gives no key information of its own, so key flags rest on pkCols, which
        // ReadColumnInfo applies whenever that list is non-empty.
        sql.Append("  NULL as IS_KEY");

        sql.Append(" FROM " + db_tag + "INFORMATION_SCHEMA.COLUMNS c WITH (NOLOCK)");
        sql.Append(" LEFT JOIN " + db_tag + "sys.columns cc WITH (NOLOCK)");
        sql.Append("  ON cc.name = c.COLUMN_NAME");
        sql.Append("  AND cc.object_id = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ");
        sql.Append("WHERE ");
        sql.Append(where_clause);
      }

      // The catalog, schema and table values travel only as query parameters; the one value
      // written into the SQL text is the catalog, through db_tag.
      DataRowCursor tableset = ExecuteSimpleQuery(sql.ToString(), query_params);

      return ReadColumns(tableset, pkCols, catalog, schema, table);
    }

    /// <inheritdoc />
    public override void MergeRows(SqlTable target, SqlTable table, ParseOptions options) {
      // The statement built below is a MERGE, so the call is refused with a KeyFormatException
      // naming the provider when IsServerVersionCompatible is false.
      if (!IsServerVersionCompatible()) {
        throw new KeyFormatException(ProviderMessages.GetMessage("The merge operation is not supported in {0} data base.", new object[] { GetProviderName() }));
      }

      // Both tables are rebuilt with normalized catalog, schema and name parts, and each one's
      // columns are read through GetColumns, which also marks key columns.
      SqlTable src = new SqlTable(NormalizeIdentifier(table.GetCatalog()), NormalizeIdentifier(table.GetSchema()), NormalizeIdentifier(table.GetName()));
      SqlTable dst = new SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
      ColumnInfo[] srcColumns = GetColumns(src.GetCatalog(), src.GetSchema(), src.GetName());
      ColumnInfo[] dstColumns = GetColumns(dst.GetCatalog(), dst.GetSchema(), dst.GetName());

      List<ColumnInfo> commonColumns = new List<ColumnInfo>();
      // Common columns are the target's columns whose names are also found in the source, in
      // target order; columns present on only one side are not part of the merge.
      for (int i = 0; i < dstColumns.Length; i++) {
        if (TableOperations.FindColumnIndex(srcColumns, dstColumns[i].GetColumnName(), true) != -1) {
          commonColumns.Add(dstColumns[i]);
        }
      }

      List<string> columns = new List<string>();
      List<int> keys = new List<int>();
      for (int i = 0, n = commonColumns.Count; i < n; i++) {
        ColumnInfo column = commonColumns[i];
        int index = TableOperations.FindColumnIndex(srcColumns, column.GetColumnName(), true);
        ColumnInfo srcColumn = srcColumns[index];

        // A column is merged when neither side marks it as DB-generated or hidden, or when either
        // side marks it as a key. A computed non-key column is dropped, while a key column is kept
        // even if generated or hidden.
        if ((!column.GetIsDbGenerated() && !column.GetIsHidden() && !srcColumn.GetIsDbGenerated() && !srcColumn.GetIsHidden()) || column.GetIsKey() || srcColumn.GetIsKey()) {
          columns.Add(column.GetColumnName()); // Except DB generated columns and hidden columns. But, the key columns should be included.

          if (TableOperations.IsKeyColumn(column, options) || TableOperations.IsKeyColumn(srcColumn, options)) {
            // Key positions are indexes into columns, not into commonColumns, so they still match
            // what BuildMergeSql loops over after columns were skipped; columns [Id, Name] with Id
            // a key give keys [0].
            keys.Add(columns.Count - 1);
          }
        }
      }

      int[] keyColumns = new int[keys.Count];
      for (int i = 0; i < keyColumns.Length; i++) {
        keyColumns[i] = keys[i];
      }
      string s_sql = BuildMergeSql(BuildTableName(src), BuildTableName(target), columns, keyColumns);

      // The MERGE text is wrapped in a parsed query of statement type UNKNOWN and run as a
      // non-query; MergeRowsByKey, CreateTempTableAs and CreateTempTable run their text the same
      // way.
      SQLQuery query = new SQLQuery(new SqlParser(s_sql, null, StatementType.UNKNOWN), 1);
      ExecuteNonQuery(query, null, 0);
    }

    /// <inheritdoc />
    public override void MergeRowsByKey(SqlTable target, SqlTable table, ParseOptions options) {
      SqlTable src = new SqlTable(NormalizeIdentifier(table.GetCatalog()), NormalizeIdentifier(table.GetSchema()), NormalizeIdentifier(table.GetName()));
      SqlTable dst = new SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
      // options.alias is used as the key column name, and both table names are normalized and cut
      // to MaxIdentifierLength per part by TruncateTable before they are rendered.
      string key = options.alias;

      string src_table = BuildTableName(TruncateTable(src, MaxIdentifierLength));
      string dst_table = BuildTableName(TruncateTable(dst, MaxIdentifierLength));

      string sql = "";
      // With both compact and quoted set, BuildInsertSelectSql produces quoted identifiers and an
      // explicit column list; otherwise BuildSyncUpdateSql pastes names as given and adds its
      // INSERT only when parse flag 4 is absent.
      if (options.compact && options.quoted) {
        sql = BuildInsertSelectSql(src, dst, key);
      } else {
        sql = BuildSyncUpdateSql(src_table, dst_table, key, !options.HasParseFlag(4));
      }

      SQLQuery query = new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1);
      ExecuteNonQuery(query, null, 0);
    }

    /// <exclude />
    protected internal string BuildSyncUpdateSql(string target, string table, string key, bool append) {
      // Produces an UPDATE that closes the target's open rows, setting _cdatasync_active to 0 and
      // _cdatasync_end to the matching row's _cdatasync_start, for every active target row whose
      // key equals a row in table. With target T, table S and key Id it gives 'UPDATE T SET
      // T._cdatasync_active = 0, T._cdatasync_end = S._cdatasync_start FROM S WHERE T.Id = S.Id
      // AND T._cdatasync_active = 1;'.
      string targetTable = target;
      string updateSql = "UPDATE " + targetTable + " SET " + targetTable + "._cdatasync_active = 0, "
          + targetTable + "._cdatasync_end = " + table + "._cdatasync_start FROM " + table + " WHERE "
          + targetTable + "." + key + " = " + table + "." + key + " AND " + targetTable + "._cdatasync_active = 1;";
      if (append) {
        // SELECT * inserts by position, so table's columns must match target's in count and order
        // for this INSERT to succeed.
        updateSql += "INSERT INTO " + targetTable + " SELECT * FROM " + table;
      }
      return updateSql;
    }

    /// <exclude />
    protected internal string BuildInsertSelectSql(SqlTable target, SqlTable table, string key) {
      // Column names are read from the first argument and used for both the INSERT column list and
      // the SELECT list, so each of those columns must also exist by name in the second table.
      ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());
      string targetTable = BuildTableName(TruncateTable(target, MaxIdentifierLength));
      string srcTable = BuildTableName(TruncateTable(table, MaxIdentifierLength));

      TextBuilder sbSql = new TextBuilder();
      // Same closing UPDATE as BuildSyncUpdateSql, but every column name is passed through
      // QuoteIdentifier and both table names are truncated and rendered by BuildTableName.
      sbSql.Append("UPDATE " + targetTable + " SET " + targetTable + "." + QuoteIdentifier("_cdatasync_active") + " = 0, " + targetTable
          + "." + QuoteIdentifier("_cdatasync_end") + " = " + srcTable + "." + QuoteIdentifier("_cdatasync_start") + " FROM " + srcTable + " WHERE "
          + targetTable + "." + QuoteIdentifier(key) + " = " + srcTable + "." + QuoteIdentifier(key) + " AND " + targetTable + "." + QuoteIdentifier("_cdatasync_active")
          + " = 1;");
      sbSql.Append("INSERT INTO " + targetTable + " (");

      // TargetTable column list..
      for (int n = 0; n < columns.Length; n++) {
        // The list is closed with ')' only after the last name, so an empty columns array leaves
        // 'INSERT INTO x (' followed directly by ' SELECT '.
        sbSql.Append(QuoteIdentifier(columns[n].GetColumnName()));
        if (n != columns.Length - 1) {
          sbSql.Append(", ");
        } else {
          sbSql.Append(")");
        }
      }
      sbSql.Append(" SELECT ");

      // SrcTable column list..
      for (int n = 0; n < columns.Length; n++) {
        sbSql.Append(QuoteIdentifier(columns[n].GetColumnName()));
        if (n != columns.Length - 1) {
          sbSql.Append(", ");
        }
      }

      // Only source rows still marked active are copied, so rows closed in the source are not
      // carried into the target.
      sbSql.Append(" FROM " + srcTable + " WHERE " + srcTable + "." + QuoteIdentifier("_cdatasync_active") + " = 1;");
      return sbSql.ToString();
    }

    /// <inheritdoc />
    public override string GetTempTableKeyword(bool afterDeleteUpdate) {
      // No keyword is returned whatever afterDeleteUpdate is; CreateTempTable marks its tables
      // through the ## name prefix and tempdb instead.
      return "";
    }

    /// <inheritdoc />
    public override void CreateTempTableAs(SqlTable targetTable, string sql_temp_table, string key, bool afterDeleteUpdate) {

      // Getting temp table name from targetTable name
      string tempTableName = targetTable.GetFullName();

      // Query
      string sql_query = "SELECT * INTO " + tempTableName + " FROM (" + sql_temp_table + ") AS sub";

      // SELECT ... INTO creates the table from the result of the wrapped query, which needs an
      // alias, here sub. The name from GetFullName is used unchanged, and any failure is rethrown
      // as a ProviderException carrying that name and the original exception.
      try {
        SQLQuery query = new SQLQuery(new SqlParser(sql_query, null, StatementType.UNKNOWN), 1);
        ExecuteNonQuery(query, null, 0);
      } catch (Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to create the temp table, table: '" + tempTableName + "', error: " + StringUtil2.GetErrorMessage(ex), ex);
      }
    }

    /// <inheritdoc />
    public override SqlTable CreateTempTable(SqlTable target, SqlTable src, bool bIsVariable, ParseOptions options) {
      // user does not know this table, use tempdb with a predefined callee table naming strategy.
      string name = "##" + src.GetName();
      // By default the new table is '##' plus the source name in tempdb with an empty schema, e.g.
      // source Orders gives ##Orders; GetColumns and GetPrimaryKeyNames recognise that prefix and
      // switch to tempdb.
      string cat = "tempdb";
      string sch = "";

      // Only a non-null options with normalizeNames false keeps the source's own name, catalog and
      // schema; null options take the tempdb default.
      if (options != null && !options.normalizeNames) {
        // use at table's catalog and schema and assume authority has been granted.
        // also respect user's the name choice.
        name = src.GetName();
        cat = NormalizeIdentifier(src.GetCatalog());
        sch = NormalizeIdentifier(src.GetSchema());
      }

      SqlTable back = new SqlTable(cat, sch, NormalizeIdentifier(name));
      // The script copies target's columns, with no rows, into back and then adds a primary key on
      // target's key columns; bIsVariable decides whether an existing table named like back is
      // dropped first.
      TextBuilder sql = BuildTempTableScript(target, back, bIsVariable);

      SQLQuery query = new SQLQuery(new SqlParser(sql.ToString(), null, StatementType.UNKNOWN), 1);
      ExecuteNonQuery(query, null, 0);

      return back;
    }

    /// <inheritdoc />
    public override PrimaryKeyInfo[] GetPrimaryKeys(string cat, string sch, string table) {
      // Calls the sp_pkeys system procedure with table, owner (schema) and qualifier (catalog)
      // bound as parameters; each result row becomes one PrimaryKeyInfo through ReadPrimaryKey, in
      // the order the procedure returns them.
      string sql_cmd = "EXEC sp_pkeys @table_name, @table_owner, @table_qualifier; ";
      QueryParameterCollection parameters = new QueryParameterCollection();
      parameters.Add(new QueryParameter("table_name", table));
      parameters.Add(new QueryParameter("table_owner", sch));
      parameters.Add(new QueryParameter("table_qualifier", cat));

      DataRowCursor set = ExecuteSimpleQuery(sql_cmd, parameters);

      List<PrimaryKeyInfo> ret = new List<PrimaryKeyInfo>();
      while (set.ReadNext()) {
        PrimaryKeyInfo back = ReadPrimaryKey(set);

        ret.Add(back);
      }

      return ret.ToArray();
    }

    /// <inheritdoc />
    public override ForeignKeyInfo[] GetForeignKeys(string cat, string sch, string table, int type) {
      string sql_cmd = "EXEC sp_fkeys @pktable_name, @pktable_owner, @pktable_qualifier, @fktable_name, @fktable_owner, @fktable_qualifier; ";
      QueryParameterCollection parameters = new QueryParameterCollection();

      // A type of 1 fills the fktable_* parameters, so sp_fkeys returns the keys this table
      // declares toward other tables; any other type fills pktable_* and returns the keys of other
      // tables that point at this one. The unused side is passed as null.
      if (type == 1) {
        parameters.Add(new QueryParameter("pktable_name", null));
        parameters.Add(new QueryParameter("pktable_owner", null));
        parameters.Add(new QueryParameter("pktable_qualifier", null));
        parameters.Add(new QueryParameter("fktable_name", table));
        parameters.Add(new QueryParameter("fktable_owner", sch));
        parameters.Add(new QueryParameter("fktable_qualifier", cat));
      } else {
        parameters.Add(new QueryParameter("pktable_name", table));
        parameters.Add(new QueryParameter("pktable_owner", sch));
        parameters.Add(new QueryParameter("pktable_qualifier", cat));
        parameters.Add(new QueryParameter("fktable_name", null));
        parameters.Add(new QueryParameter("fktable_owner", null));
        parameters.Add(new QueryParameter("fktable_qualifier", null));
      }

      DataRowCursor set = ExecuteSimpleQuery(sql_cmd, parameters);

      return ReadForeignKeys(set, cat, sch);
    }

    /// <inheritdoc />
    protected internal override BulkTransfer CreateCacheHandler() {
      // Takes the base writer and turns off row deletion on it; the cast throws
      // InvalidCastException if the base returns anything other than a BulkCacheWriter.
      BulkCacheWriter writer = (BulkCacheWriter)base.CreateCacheHandler();
      writer.SetDeleteRows(false);
      return writer;
    }

    /// <summary>
    /// When exactly one of catalog and schema is set, the other is filled in: catalog from the
    /// connection's current Database, schema as dbo. For example (null, sales, T) becomes (current
    /// database, sales, T); when both are empty the target is passed on unchanged.
    /// </summary>
    public override ValidationResult ApplyColumnTypeChanges(IResultSet rs, SqlTable target, ParseOptions options) {
      string catalog = target.GetCatalog();
      string schema = target.GetSchema();

      if ((!StringUtil2.IsNullOrEmpty(catalog)) || (!StringUtil2.IsNullOrEmpty(schema))) {
        // Try to derive this information.
        if (StringUtil2.IsNullOrEmpty(catalog)) {
          catalog = this.Connection.Database;
        }

        if (StringUtil2.IsNullOrEmpty(schema)) {
          schema = "dbo";
        }

        target = new SqlTable(catalog, schema, target.GetName());
      }

      return base.ApplyColumnTypeChanges(rs, target, options);
    }

    /// <inheritdoc />
    public override BulkCopier CreateCacheResult(ParseOptions options) {
      // Returns null for every options value, so no bulk copier comes from this provider.
      return null;
    }

    /// <inheritdoc />
    public override void LockTables(ItemList<SqlTable> targets, int lockType) {
      // A null or empty list returns before auto-commit is touched or a transaction begins, so
      // UnlockTables should not be called after such a call.
      if ((targets == null) || (targets.GetCount() == 0)) {
        return;
      }

      TextBuilder sb = null;

      string strLockType;
      // When both flag bits are set the shared flag wins; HOLDLOCK is used for shared and TABLOCKX
      // for exclusive, and a value with neither bit throws.
      if ((lockType & SharedLockFlag) != 0)
        strLockType = "HOLDLOCK";
      else if ((lockType & ExclusiveLockFlag) != 0)
        strLockType = "TABLOCKX";
      else {
        throw new ProviderException("SQLServerDataAccess", "The lockType is not supported.");
      }

      // All tables go into one statement, comma-separated, each with its hint, ending in WHERE 0 =
      // 1 so no rows are returned while the locks are taken; tables A and B with a shared lock
      // give 'SELECT * FROM A WITH (HOLDLOCK),B WITH (HOLDLOCK) WHERE 0 = 1'.
      for (int index = 0; index < targets.GetCount(); index++) {
        if (sb == null) {
          sb = new TextBuilder();
          sb.Append("SELECT * FROM ");
        }

        sb.Append(BuildTableName(targets.GetAt(index))).Append(" WITH (").Append(strLockType).Append(")");
        if (index != targets.GetCount() - 1) {
          sb.Append(",");
        } else {
          sb.Append(" WHERE 0 = 1");
        }
      }

      // Auto-commit is saved and switched off, and a transaction begun, before the lock statement
      // runs, so the locks stay held until UnlockTables commits.
      if (sb != null) {
        savedAutoCommit = this.GetAutoCommit();
        if (savedAutoCommit)
          SetAutoCommit(false);

        this.BeginTransaction();

        // Execute lock statement.
        ExecuteNonQuery(new SQLQuery(SqlParser.Parse(sb.ToString()), 1), null, 0);
      }
    }

    /// <inheritdoc />
    public override void UnlockTables() {
      // Commits the transaction LockTables began, which releases its locks, and then puts back the
      // auto-commit value LockTables saved if the current one differs.
      this.CommitTransaction();
      if (savedAutoCommit != this.GetAutoCommit())
        SetAutoCommit(savedAutoCommit);
    }
    #endregion

    #region Provider overrides.

    /// <inheritdoc />
    protected internal override void OpenConnection(bool perform) {
      base.OpenConnection(perform);

      // The edition query runs only for the default connection; other connections leave
      // serverEdition at whatever it already holds, 0 unless set earlier on this object.
      if (IsDefaultConnection) {
        this.serverEdition = GetSqlServerEdition();
      }
    }

    /// <inheritdoc />
    protected internal override string GetProviderName() {
      return "SQLServer";
    }

    /// <inheritdoc  />
    protected internal override DataProvider CreateDialect(string dsName, string typeName, TypedHashtable<string, string> @params) {
      // Only a data source name that StringUtil2.AreEqual matches with Microsoft.Data.SqlClient
      // selects that provider; every other name, including null, gets System.Data.SqlClient, and
      // typeName and params play no part.
      if (StringUtil2.AreEqual(dsName, "Microsoft.Data.SqlClient")) {
        return DataProvider.GetProvider("Microsoft.Data.SqlClient");
      }
      return DataProvider.GetProvider("System.Data.SqlClient");
    }

    /// <inheritdoc />
    protected internal override CatalogSchemaModifier CreateQueryModifier() {
      return new CatalogSchemaModifier(this, true, true);
    }

    /// <inheritdoc />
    protected internal override TableInfo ReadTableInfo(DataRowCursor rs, string wantedCatalog, string wantedSchema, bool wantedOnly) {
      string cat = GetCatalogName2(rs);
      string sch = GetSchemaName2(rs);

      // Create an instance of type catalog entity.
      TableInfo back = new TableInfo(cat, sch, rs.GetString("table_name"), rs.GetString("table_type"), null, null, false, null);

      // Remove backend tables if requested. System tables are always hidden.
      if (StringUtil2.IsNullOrEmpty(wantedSchema)) {
        // Tables in sys or INFORMATION_SCHEMA are dropped, by returning null, only when no schema
        // was requested; asking for one of those schemas by name returns its tables.
        if (StringUtil2.EqualsIgnoreCase("sys", back.GetSchemaName()) || StringUtil2.EqualsIgnoreCase("INFORMATION_SCHEMA", back.GetSchemaName())) {
          return null;
        }
      }

      return back;
    }

    /// <inheritdoc />
    protected internal override string BuildConnectionString(TypedHashtable<string, string> @params) {
      // Maps lower-case parameter keys to ADO.NET connection keywords, each term ending in ';'.
      // For server db1, database Shop and user app the result is 'Data Source=db1;Initial
      // Catalog=Shop;User Id=' followed by the QuoteConnectionValue form of app and ';'.
      TextBuilder code = new TextBuilder();

      string data_source = @params.Get("server");
      // The fallback to datasource happens only when server is missing (null); an empty server
      // value is kept and then triggers the exception below.
      if (data_source == null) {
        data_source = @params.Get("datasource");
      }

      if (StringUtil2.IsNullOrEmpty(data_source)) {
        throw CreateException("You must provide a value for the database to connect to.");
      }

      code.Append("Data Source=").Append(data_source).Append(";");

      string database = @params.Get("database");
      if (database == null) {
        database = @params.Get("initialcatalog");
      }

      // Database and integrated security values are appended as given, while user id and password
      // go through QuoteConnectionValue; terms with empty values are left out entirely.
      if (!StringUtil2.IsNullOrEmpty(database)) {
        code.Append("Initial Catalog=").Append(database).Append(";");
      }

      string integrated_security = @params.Get("integratedsecurity");
      if (!StringUtil2.IsNullOrEmpty(integrated_security)) {
        code.Append("Integrated Security=").Append(integrated_security).Append(";");
      }

      string user_id = @params.Get("user");
      if (user_id == null) {
        user_id = @params.Get("userid");
      }

      if (!StringUtil2.IsNullOrEmpty(user_id)) {
        code.Append("User Id=").Append(QuoteConnectionValue(user_id)).Append(";");
      }

      string password = @params.Get("password");
      if (!StringUtil2.IsNullOrEmpty(password)) {
        code.Append("Password=").Append(QuoteConnectionValue(password)).Append(";");
      }

      return code.ToString();
    }

    /// <inheritdoc />
    protected internal override ColumnInfo ReadColumnInfo(DataRowCursor rs, ItemList<string> keys, string wantedCatalog, string wantedSchema,
        string wantedTable) {
      // Catalog, schema and table are read from the row with the requested names given as
      // defaults.
      string cat = rs.GetStringOrDefault("table_catalog", wantedCatalog);
      string sch = rs.GetStringOrDefault("table_schema", wantedSchema);
      string table = rs.GetStringOrDefault("table_name", wantedTable);
      string name = rs.GetString("column_name");
      string type = rs.GetString("data_type");
      // is_identity is read with a default of 0, while IS_COMPUTED and IS_HIDDEN are read with
      // GetInt and no default; the GetColumns query for major version 9 and up always selects
      // both.
      bool auto_inc = (rs.GetIntOrDefault("is_identity", 0) > 0);
      bool generated = (rs.GetInt("IS_COMPUTED") > 0); // bits System.Int32
      bool isHidden = rs.GetInt("IS_HIDDEN") > 0;
      // The size is datetime_precision, else numeric_precision, else character_maximum_length,
      // else 2000, following the nested defaults; an int column, for example, has no datetime
      // precision and takes its numeric precision of 10.
      int size = rs.GetIntOrDefault("datetime_precision", rs.GetIntOrDefault("numeric_precision", rs.GetIntOrDefault("character_maximum_length", 2000)));
      int stype = GetTypeCodeFromSqlName(type);

      // IS_KEY = 1 from the query marks a key only while no key names were passed; a non-empty
      // keys list decides both ways by whether it contains the column name.
      bool isKey = rs.GetIntOrDefault("IS_KEY", 0) == 1;
      if (keys != null && keys.GetCount() > 0) {
        isKey = keys.Contains(name);
      }

      // Code 16 is what GetTypeCodeFromSqlName returns for any unlisted name such as nvarchar.
      // INFORMATION_SCHEMA reports -1 as the length of a max-length column, so nvarchar(max) gets
      // size int.MaxValue here.
      if (stype == 16 && size < 0) {
        size = int.MaxValue;
      }

      bool isReadOnly = rs.GetBool("ISREADONLY");
      // Identity columns are read-only whatever ISREADONLY says.
      if (auto_inc) {
        isReadOnly = true;
      }

      // The override further down returns "false" for the data type xml and asks the base
      // otherwise; the answer is kept as text in ext_info.
      string isSearchable = GetIsSearchable(-99, rs.GetString("data_type"));

      // Flat list of alternating key and value strings: SystemDataType with the name for the type
      // code, RealDbDataSourceDataType with the server's own type name, and isSearchable with the
      // flag.
      List<string> ext_info = new List<string>();
      ext_info.Add("SystemDataType");
      ext_info.Add(GetTypeNameByCode(stype));
      ext_info.Add("RealDbDataSourceDataType");
      ext_info.Add(type);
      ext_info.Add("isSearchable");
      ext_info.Add(isSearchable);

      // Code 3, which GetTypeCodeFromSqlName gives to bit, reports size 1; this is set before
      // precision is derived from the size.
      if (stype == 3) {
        size = 1;
      }

      // Precision comes from DataTypeSizing.GetPrecision on the final type code and size, and
      // scale straight from numeric_scale.
      return new ColumnInfo(rs.GetInt("ordinal_position"), cat, sch, table, name, stype, 0, size, DataTypeSizing.GetPrecision(stype, size), rs.GetInt("numeric_scale"), generated, true, isHidden, StringUtil2.ToBoolean(rs.GetString("is_nullable"), false), isReadOnly, isKey, auto_inc, null, null, ext_info);
    }

    /// <inheritdoc />
    protected internal override ForeignKeyInfo ReadForeignKeyInfo(DataRowCursor rs, string wantedCatalog, string wantedSchema) {
      // Maps one sp_fkeys result row field for field; KEY_SEQ is the column's position inside a
      // multi-column key.
      return new ForeignKeyInfo(rs.GetShort("KEY_SEQ"), rs.GetString("PKTABLE_QUALIFIER"),
          rs.GetString("PKTABLE_OWNER"), rs.GetString("PKTABLE_NAME"), rs.GetString("PKCOLUMN_NAME"),
          rs.GetString("FKTABLE_QUALIFIER"), rs.GetString("FKTABLE_OWNER"), rs.GetString("FKTABLE_NAME"),
          rs.GetString("FKCOLUMN_NAME"), rs.GetString("PK_NAME"), rs.GetString("FK_NAME"),
          rs.GetInt("DEFERRABILITY"), null);
    }

    /// <inheritdoc />
    protected internal override SpInfo ReadProcedureInfo(DataRowCursor rs, string wantedCatalog, string wantedSchema) {
      // The name is cut at its first ';', e.g. Load;1 gives Load. The catalog is the requested one
      // rather than a row value, and the schema falls back to the requested one.
      string name = rs.GetString("specific_name");
      name = StripProcedureNumber(name);

      return new SpInfo(wantedCatalog, rs.GetStringOrDefault("specific_schema", wantedSchema), name, rs.GetString("routine_type"), null, null);
    }

    /// <inheritdoc />
    protected internal override string GetIdentityValueSql(string cat, string sch, string tbl, string query) {
      // Builds a one-row SELECT of @@IDENTITY with a limit of 1. @@IDENTITY is the last identity
      // value generated on the current connection in any table, so it is read straight after the
      // insert it belongs to.
      SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
      builder.SetBuildOptions(RebuildOptions.SQL);

      builder.SetStatement(new SqlSelectStatement(builder.GetDialectProcessor()));

      builder.SetLimitOrTop(new SqlValueExpression(SqlValueType.NUMBER, "1"), null);

      // IDENT_CURRENT (query) is alternate, but has some difficult to control behaviours:
      //   "Aborting a transaction causes IDENT_CURRENT to return a value"
      SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();

      SqlConstantColumn col = new SqlConstantColumn(cat, new SqlValueExpression("@@IDENTITY"));
      columns.Add(col);

      builder.SetColumns(columns);

      // Completed.
      return builder.Build();
    }

    /// <inheritdoc />
    protected internal override string GetIsSearchable(int key, string dataType) {
      // Only the exact type name xml is overridden; every other name goes to the base.
      if (StringUtil2.AreEqual("xml", dataType)) {
        return "false";
      }
      return base.GetIsSearchable(key, dataType);
    }

    /// <inheritdoc />
    protected internal override object ReadDataValue(System.Data.IDataReader rs, int col, int type) {
      // Code 6 values go through ReadDateTimeValue with StoreGmtDateTime, code 1 through
      // ReadBytes, and code 17 values are returned as read when the reader yields a TimeSpan;
      // anything else, including a code 17 value that is not a TimeSpan, falls to the base.
      if (type == 6) {
        // Handle transforms of date/time values out of DATETIMEOFFSET extended type.
        return ReadDateTimeValue(rs, col, StoreGmtDateTime);
      } else if (type == 1) {
        // Use custom binding to support non-databound streaming data types.
        return ReadBytes(rs, col);
      } else if (type == 17) {
        // Handle transforms of time values.
        object value = rs.GetValue(col);
        if (value is TimeSpan)
          return value;
      }

      return base.ReadDataValue(rs, col, type);
    }

    /// <inheritdoc />
    protected internal override int GetTypeCodeByName(string typeName) {
      // Names are matched ignoring case before the base mapping. This list is narrower than
      // GetTypeCodeFromSqlName: datetime, date, time, numeric and integer names are left to the
      // base, while any name starting with hierarchyid maps to 1.
      if (StringUtil2.EqualsIgnoreCase(typeName, "bit"))
        return 3;
      else if (StringUtil2.EqualsIgnoreCase(typeName, "datetimeoffset"))
        return 6;
      else if (StringUtil2.EqualsIgnoreCase(typeName, "datetime2"))
        return 6;
      else if (StringUtil2.EqualsIgnoreCase(typeName, "smalldatetime"))
        return 6;
      else if (StringUtil2.EqualsIgnoreCase(typeName, "money"))
        return 7;
      else if (StringUtil2.EqualsIgnoreCase(typeName, "smallmoney"))
        return 7;
      else if (StringUtil2.EqualsIgnoreCase(typeName, "varbinary"))
        return 1;
      else if (StringUtil2.EqualsIgnoreCase(typeName, "binary"))
        return 1;
      else if (StringUtil2.StartsWith(typeName, "hierarchyid", true))
        return 1;

      return base.GetTypeCodeByName(typeName);
    }

    /// <inheritdoc />
    protected internal override int GetTypeCodeByClrType(Type type) {
      // A CLR type whose Name matches "sqlhierarchyid" under StringUtil2.AreEqual gets code 1, as
      // hierarchyid does by name above; all other types go to the base.
      if (StringUtil2.AreEqual(type.Name, "sqlhierarchyid"))
        return 1;

      return base.GetTypeCodeByClrType(type);
    }

    /// <inheritdoc />
    protected internal override SpParameterInfo ReadProcedureParameterInfo(DataRowCursor rs, string cat, string sch, string proc) {
      string name = rs.GetString("specific_name");
      string schema = rs.GetStringOrDefault("specific_schema", sch);
      string pname = rs.GetString("parameter_name");
      int stype = GetTypeCodeByName(rs.GetString("data_type"));
      // Size starts from character_maximum_length, or 2000 when absent. Codes 17, 6 and 5 then
      // take datetime_precision, and the listed numeric codes take numeric_precision, each keeping
      // the earlier size as fallback; a datetime2 parameter (code 6) with precision 7 gets size 7.
      int size = rs.GetIntOrDefault("character_maximum_length", 2000);
      if (stype == 17 || stype == 6 || stype == 5) {
        size = rs.GetIntOrDefault("datetime_precision", size);
      } else if (stype == 11 || stype == 10 || stype == 2 || stype == 12 || stype == 8 || stype == 15 || stype == 7 || stype == 21) {
        size = rs.GetIntOrDefault("numeric_precision", size);
      }

      // Code 3 forces size 1, the same rule ReadColumnInfo applies to columns.
      if (stype == 3) {
        size = 1;
      }

      int mode = GetParameterDirection(rs.GetString("parameter_mode"));

      // The id has the form [cat].[schema].[proc].[@name], e.g. cat Shop, schema dbo, procedure
      // Load and parameter p give [Shop].[dbo].[Load].[@p]. Names are passed here as read;
      // GetProcedureParameters later strips one leading @ and the ;number suffix.
      return new SpParameterInfo(rs.GetInt("ordinal_position"), StringUtil2.Format("[{0}].[{1}].[{2}].[@{3}]", new string[] { cat, schema, name, pname }), cat,
          schema, name, pname, mode, stype, size, DataTypeSizing.GetPrecision(stype, size), rs.GetInt("numeric_scale"), false, false,
          GetTypeNameByCode(stype), null, null);
    }
    #endregion

    /* protected */

    /// <exclude />
    protected internal int GetTypeCodeFromSqlName(string typeName) {
      // Used by ReadColumnInfo for INFORMATION_SCHEMA data_type values. Each name is matched
      // ignoring case, and any name that matches none of the tests, such as nvarchar or xml, falls
      // through to 16.
      if (StringUtil2.EqualsIgnoreCase(typeName, "bit")) {
        return 3;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "datetimeoffset") || StringUtil2.EqualsIgnoreCase(typeName, "datetime2") || StringUtil2.EqualsIgnoreCase(typeName, "datetime") || StringUtil2.EqualsIgnoreCase(typeName, "smalldatetime")) {
        return 6;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "date")) {
        return 5;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "time")) {
        return 17;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "decimal") || StringUtil2.EqualsIgnoreCase(typeName, "money") || StringUtil2.EqualsIgnoreCase(typeName, "smallmoney") || StringUtil2.EqualsIgnoreCase(typeName, "numeric")) {
        return 7;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "varbinary") || StringUtil2.EqualsIgnoreCase(typeName, "binary") || StringUtil2.EqualsIgnoreCase(typeName, "hierarchyid") || StringUtil2.EqualsIgnoreCase(typeName, "image") || StringUtil2.EqualsIgnoreCase(typeName, "geography") || StringUtil2.EqualsIgnoreCase(typeName, "timestamp")) {
        return 1;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "bigint")) {
        return 12;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "int")) {
        return 11;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "smallint")) {
        return 10;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "tinyint")) {
        return 2;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "real")) {
        return 15;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "float")) {
        return 8;
      } else if (StringUtil2.EqualsIgnoreCase(typeName, "uniqueidentifier")) {
        return 9;
      }

      return 16;
    }

    /// <exclude />
    protected internal override DbType MapDbType(DbType type) {
      // Boolean values are bound as Int32; every other DbType passes through unchanged.
      if (type == DbType.Boolean) {
        return DbType.Int32;
      }

      return type;
    }

    /// <exclude />
    protected internal override object ConvertValue(object value, int sourceType, int flags) {
      object result = value;

      // DateValue inputs are first converted with StoreGmtDateTime. The date cases below work on
      // that converted result, while the code 3, code 1 and default cases read the original value.
      if (value is DateValue) {
        // Use timezone settings held in the connection.
        result = ReadTimeValue((DateValue)value, StoreGmtDateTime);
      }

      // For codes 5, 6 and 27, a DateTime earlier than MinDate becomes null when
      // ReplaceInvalidDatesFlag is set in flags and otherwise raises the range error; e.g.
      // 1700-06-01 with the flag becomes null. Values that are not DateTime pass unchanged.
      switch (sourceType) {
        case 5:
        case 6:
        case 27:
          if (result is DateTime) {
            DateTime dt = (DateTime)result;
            // Dates before the datetime range, which starts on 1753-01-01, are either nulled or
            // rejected.
            if (StringUtil2.IsBefore(dt, MinDate)) {
              if ((flags & ReplaceInvalidDatesFlag) > 0) {
                result = null;
              } else {
                throw ProviderMessages.CreateError("RealDbException", "Data time [{0}] does not fall within the expected range.", new object[] { value.ToString() });
              }
            }
          }
          break;
        // A bool becomes 1 or 0; other values, including null, pass unchanged.
        case 3:
          if (value is bool) {
            result = (bool)value ? 1 : 0;
          }
          break;
        // A null binary becomes SqlBinary.Null so a typed null value is bound; non-null values
        // pass unchanged.
        case 1:
          if (value == null) {
            result = System.Data.SqlTypes.SqlBinary.Null;
          }
          break;
        default:
          result = base.ConvertValue(value, sourceType, flags);
          break;
      }

      // Runs on whatever the switch produced. With ConversionFlag4 set, the span 1:02:03.004
      // becomes "01:02:03.004", dropping any days; otherwise it becomes 1753-01-01 01:02:03.004
      // with days added to the day of month. Thirty-one or more days, or a negative span, make the
      // DateTime constructor throw ArgumentOutOfRangeException.
      if (result is TimeSpan) {
        TimeSpan ts = (TimeSpan)result;

        if ((flags & ConversionFlag4) > 0) {
          result = string.Format("{0:d2}:{1:d2}:{2:d2}.{3:d3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
        } else {
          result = new DateTime(1753, 1, ts.Days + 1, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
        }
      }

      return result;
    }

    /// <inheritdoc />
    protected internal override TableInfo[] ReadTableInfos(string catalog, string schema, bool wantedOnly) {
      return base.ReadTableInfos(catalog, schema, wantedOnly);
    }

    /// <inheritdoc />
    public override string BuildStatementText(SqlStatement statement) {
      if ((statement != null) && (statement is SqlAlterTableStatement)) {
        SqlAlterTableStatement cast_stmt = (SqlAlterTableStatement)statement;
        // Table renames are emitted as sp_rename calls, with single quotes doubled by EscapeQuotes
        // so the names fit inside the N'...' literals; the first argument is the BuildTableName
        // text of the current table and the second the normalized new name.
        if (cast_stmt.GetAlterTableAction() is ReNameTableAction) {
          ReNameTableAction cast_stmt2 = (ReNameTableAction)cast_stmt.GetAlterTableAction();
          return StringUtil2.Format("EXEC sp_rename N'{0}', N'{1}'", new string[] { EscapeQuotes(BuildTableName(cast_stmt.GetTable())),
              EscapeQuotes(NormalizeIdentifier(cast_stmt2.GetNameToTable().GetName())) });
        } else if (cast_stmt.GetAlterTableAction() is ReNameColumnAction) {
          ReNameColumnAction cast_stmt2 = (ReNameColumnAction)cast_stmt.GetAlterTableAction();
          // The old column is qualified as the table text plus a dot plus the quoted, encoded
          // column name, and the third argument 'COLUMN' tells sp_rename it renames a column; the
          // new name is passed unqualified.
          string qualifiedColName = EscapeQuotes(BuildTableName(cast_stmt.GetTable()) + "." + RebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(cast_stmt2.GetSrcColumn().GetColumnName())));
          return StringUtil2.Format("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", new string[] { qualifiedColName,
              EscapeQuotes(NormalizeIdentifier(cast_stmt2.GetNameToColumn().GetColumnName())) });
        }
      } else {
        if ((statement != null) && (statement is SqlSelectStatement)) {
          // An OFFSET on a SELECT is refused when the major version is below 10. Other ALTER TABLE
          // actions fall through to the general build below.
          if (((SqlSelectStatement)statement).GetOffset() > 0 && GetServerVersion().Major < 10) {
            throw CreateException("The SQLServer 2005 and below does not support OFFSET keyword.");
          }
        }
      }

      // QueryModifier, when set, first rewrites the parsed tree; a SqlServerDialect builder with
      // LIMIT and OFFSET enabled then renders it, and that text is parsed again for
      // BuildSelectText.
      SqlParser parser = new SqlParser(statement);
      if (QueryModifier != null) {
        QueryModifier.Modify(parser);
      }

      SqlBuilder builder = SqlBuilder.CreateBuilder(SqlServerDialect.Instance);
      // Working on a clone keeps the limit and offset settings out of the shared RebuildOptions
      // that BuildTableName and BuildPagedQuery use.
      RebuildOptions QUERY = RebuildOptions.Clone();
      QUERY.SetUseLimit(true);
      QUERY.SetUseOffset(true);
      builder.SetBuildOptions(QUERY);

      builder.SetStatement(parser.GetStatement());
      string s_sql = builder.Build();

      return BuildSelectText(SqlParser.Parse(s_sql));
    }

    /// <inheritdoc />
    protected internal override string BuildTableName(SqlTable table) {
      // Renders a table reference with the current dialect and the shared RebuildOptions.
      SqlBuilder builder = SqlBuilder.CreateBuilder(SqlDialect.GetDialect());
      builder.SetBuildOptions(RebuildOptions);

      return builder.BuildTable(table);
    }

    /// <inheritdoc />
    protected internal override void AddParameter(DbCommand command, int parameterIndex, string name, int parameterType, object entry, int flags) {
      base.AddParameter(command, parameterIndex, name, parameterType, entry, flags);

      // Bind string parameters as non-unicode varchar values when unicode strings are not used.
      if ((parameterType == 16) && !UseUnicodeString) {
        DbParameter p = command.Parameters[command.Parameters.Count - 1];

        // Setting SqlDbType through reflection works for whichever SqlClient parameter class
        // CreateDialect chose, since both client libraries' parameters expose that property; a
        // parameter type without it would make GetProperty return null and this call throw.
        p.GetType().GetProperty("SqlDbType").SetValue(p, SqlDbType.VarChar, null);
      }
    }

    /// <inheritdoc />
    protected internal override ObjectList CreateTypeMappings() {
      ObjectList back = new ObjectList();

      // When the version can't be read it stays 0, so the entries for major version 8 and below
      // are built: image instead of varbinary, datetime2 for date and time, and no max-length
      // nvarchar. The failure is only logged.
      int _dbms_version = 0;
      try {
        _dbms_version = GetServerVersion().Major;
      } catch (Exception ex) {
        LogMessage(InfoLogLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", new string[] { StringUtil2.GetErrorMessage(ex) });
      }

      ColumnTypeInfo type;

      #region NVarchar/Char supports.

      // Each entry pairs a server type name and its CREATE format with a provider type code, size
      // and synonyms; the nvarchar entry of size 4000 is added before any max-length one.
      type = new ColumnTypeInfo();
      type.TypeName = "nvarchar";
      type.ProviderDbType = 16;
      type.ColumnSize = 4000;
      type.CreateFormat = "nvarchar({0})";
      type.CreateParameters = "length";
      type.DataType = "VARCHAR";
      type.IsFixedLength = false;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "nvarchar", "varchar", "char", "nchar" };
      back.Add(type);

      // Above version 8 a second nvarchar entry of size int.MaxValue is added, with no length
      // placeholder in its format.
      if (_dbms_version > 8) { // user-defined or "max" length support.
        type = new ColumnTypeInfo();
        type.TypeName = "nvarchar";
        type.ProviderDbType = 16;
        type.ColumnSize = int.MaxValue;
        type.CreateFormat = "nvarchar";
        type.CreateParameters = "max length";
        type.DataType = "VARCHAR";
        type.IsFixedLength = true;
        type.IsFixedPrecisionScale = true;
        type.Prefix = null;
        type.Suffix = null;
        type.Synonyms = new string[] { "nvarchar", "varchar", "char", "nchar" };
        back.Add(type);
      }
      #endregion

      #region Bit support
      type = new ColumnTypeInfo();
      type.TypeName = "bit";
      type.ProviderDbType = 3;
      type.ColumnSize = 1;
      type.CreateFormat = "bit";
      type.CreateParameters = null;
      type.DataType = "BIT";
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "bit" };
      back.Add(type);
      #endregion

      #region Binary/Varbinary/Image support
      // Above version 8, varbinary comes with a 1000-byte entry using a length placeholder and an
      // int.MaxValue entry without one; both carry image and binary as synonyms, so all three
      // names map to varbinary.
      if (_dbms_version > 8) {
        // Support fixed length and variable length binary objects, as well as image's (fixed length binary objects).
        type = new ColumnTypeInfo();
        type.TypeName = "varbinary";
        type.ProviderDbType = 1;
        type.ColumnSize = 1000;
        type.CreateFormat = "varbinary({0})";
        type.CreateParameters = "length";
        type.DataType = "BINARY";
        type.IsFixedLength = false;
        type.IsFixedPrecisionScale = true;
        type.Prefix = null;
        type.Suffix = null;
        type.Synonyms = new string[] { "image", "varbinary", "binary" };
        back.Add(type);

        type = new ColumnTypeInfo();
        type.TypeName = "varbinary";
        type.ProviderDbType = 1;
        type.ColumnSize = int.MaxValue;
        type.CreateFormat = "varbinary";
        type.CreateParameters = "max length";
        type.DataType = "BINARY";
        type.IsFixedLength = true;
        type.IsFixedPrecisionScale = true;
        type.Prefix = null;
        type.Suffix = null;
        type.Synonyms = new string[] { "image", "varbinary", "binary" };
        back.Add(type);
      } else {
        // Image is fixed length.
        type = new ColumnTypeInfo();
        type.TypeName = "image";
        type.ProviderDbType = 1;
        type.ColumnSize = int.MaxValue;
        type.CreateFormat = "image";
        type.CreateParameters = null;
        type.DataType = "BINARY";
        type.IsFixedLength = true;
        type.IsFixedPrecisionScale = true;
        type.Prefix = null;
        type.Suffix = null;
        type.Synonyms = new string[] { "image", "varbinary", "binary" };
        back.Add(type);
      }
      #endregion

      #region Bigint, Int, Smallint, Float, Decimal/Numeric supports

      type = new ColumnTypeInfo();
      type.TypeName = "bigint";
      type.ProviderDbType = 12;
      type.ColumnSize = 19;
      type.CreateFormat = "bigint";
      type.CreateParameters = null;
      type.DataType = "BIGINT";
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "bigint" };
      back.Add(type);

      type = new ColumnTypeInfo();
      type.TypeName = "int";
      type.ProviderDbType = 11;
      type.ColumnSize = 10;
      type.CreateFormat = "int";
      type.CreateParameters = null;
      type.DataType = "INTEGER";
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "int" };
      back.Add(type);

      type = new ColumnTypeInfo();
      type.TypeName = "smallint";
      type.ProviderDbType = 10;
      type.ColumnSize = 5;
      type.CreateFormat = "smallint";
      type.CreateParameters = null;
      type.DataType = "SMALLINT";
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "smallint" };
      back.Add(type);

      // float is listed twice: code 15 with size 24 and synonym float, and code 8 with size 53 and
      // synonym double. GetTypeCodeFromSqlName gives 15 to real and 8 to float.
      type = new ColumnTypeInfo();
      type.TypeName = "float";
      type.ProviderDbType = 15;
      type.ColumnSize = 24;
      type.CreateFormat = "float({0})";
      type.CreateParameters = "precision";
      type.DataType = "FLOAT";
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "float" };
      back.Add(type);

      type = new ColumnTypeInfo();
      type.TypeName = "float";
      type.ProviderDbType = 8;
      type.ColumnSize = 53;
      type.CreateFormat = "float({0})";
      type.CreateParameters = "precision";
      type.DataType = "DOUBLE";
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "double" };
      back.Add(type);

      // Only this entry sets Prefix and Suffix, and its format takes both precision and scale,
      // e.g. decimal(18,2).
      type = new ColumnTypeInfo();
      type.TypeName = "decimal";
      type.ProviderDbType = 7;
      type.ColumnSize = 38;
      type.CreateFormat = "decimal({0},{1})";
      type.CreateParameters = "precision, scale";
      type.DataType = "DECIMAL";
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = false;
      type.Prefix = "38";
      type.Suffix = "0";
      type.Synonyms = new string[] { "decimal", "money", "numeric" };
      back.Add(type);
      #endregion

      #region Date/Time

      // Above version 8 date and time map to their own server types; otherwise both codes are
      // created as datetime2.
      if (_dbms_version > 8) {
        // Date & Time are separate.
        type = new ColumnTypeInfo();
        type.TypeName = "date";
        type.ProviderDbType = 5;
        type.ColumnSize = 3;
        type.CreateFormat = "date";
        type.CreateParameters = null;
        type.DataType = "DATE";
        type.IsFixedLength = true;
        type.IsFixedPrecisionScale = true;
        type.Prefix = null;
        type.Suffix = null;
        type.Synonyms = new string[] { "date" };
        back.Add(type);

        type = new ColumnTypeInfo();
        type.TypeName = "time";
        type.ProviderDbType = 17;
        type.ColumnSize = 5;
        type.CreateFormat = "time";
        type.CreateParameters = null;
        type.DataType = "TIME";
        type.IsFixedLength = true;
        type.IsFixedPrecisionScale = true;
        type.Prefix = null;
        type.Suffix = null;
        type.Synonyms = new string[] { "time" };
        back.Add(type);
      } else {
        // Date and time are both stored as datetime2.
        type = new ColumnTypeInfo();
        type.TypeName = "datetime2";
        type.ProviderDbType = 5;
        type.ColumnSize = 3;
        type.CreateFormat = "datetime2";
        type.CreateParameters = null;
        type.DataType = "DATE";
        type.IsFixedLength = true;
        type.IsFixedPrecisionScale = true;
        type.Prefix = null;
        type.Suffix = null;
        type.Synonyms = new string[] { "date" };
        back.Add(type);

        type = new ColumnTypeInfo();
        type.TypeName = "datetime2";
        type.ProviderDbType = 17;
        type.ColumnSize = 5;
        type.CreateFormat = "datetime2";
        type.CreateParameters = null;
        type.DataType = "TIME";
        type.IsFixedLength = true;
        type.IsFixedPrecisionScale = true;
        type.Prefix = null;
        type.Suffix = null;
        type.Synonyms = new string[] { "time" };
        back.Add(type);
      }

      type = new ColumnTypeInfo();
      type.TypeName = "datetime2";
      type.ProviderDbType = 6;
      type.ColumnSize = 8;
      type.CreateFormat = "datetime2";
      type.CreateParameters = null;
      type.DataType = "TIMESTAMP";
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "datetime", "datetime2", "smalldatetime" };
      back.Add(type);

      // DataType is null on this entry, unlike every other entry in the list.
      type = new ColumnTypeInfo();
      type.TypeName = "datetimeoffset(7)";
      type.ProviderDbType = -99;
      type.ColumnSize = 7;
      type.CreateFormat = "datetimeoffset(7)";
      type.CreateParameters = null;
      type.DataType = null;
      type.IsFixedLength = true;
      type.IsFixedPrecisionScale = true;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "datetimeoffset" };
      back.Add(type);
      #endregion

      #region UniqueIdentifier support

      // Code 9 here is the code GetTypeCodeFromSqlName gives uniqueidentifier.
      type = new ColumnTypeInfo();
      type.TypeName = "uniqueidentifier";
      type.ProviderDbType = 9;
      type.ColumnSize = 16;
      type.CreateFormat = "uniqueidentifier";
      type.CreateParameters = null;
      type.DataType = "UUID";
      type.IsFixedLength = false;
      type.IsFixedPrecisionScale = false;
      type.Prefix = null;
      type.Suffix = null;
      type.Synonyms = new string[] { "uniqueidentifier" };
      back.Add(type);
      #endregion

      // Return the full type catalog.
      return back;
    }

    /// <inheritdoc />
    internal override ItemList<string> GetPrimaryKeyNames(string cat, string sch, string tbl) {
      // Same ## handling as GetColumns, so the keys of ##-named tables are looked up in tempdb
      // with no schema filter.
      if (tbl != null && tbl.StartsWith("##")) {
        cat = "tempdb";
        sch = null;
      }

      QueryParameterCollection params_ = new QueryParameterCollection();
      TextBuilder where_clause = new TextBuilder();
      params_.Add(new QueryParameter("TABLE_CATALOG", cat));
      params_.Add(new QueryParameter("TABLE_SCHEMA", sch));
      params_.Add(new QueryParameter("TABLE_NAME", tbl));

      // The where clause follows the same '@X is null' pattern as GetColumns, so a null table name
      // would return key columns of every matching table; GetColumns only calls this with a table
      // named.
      where_clause.Append(" ");
      if (cat == null) {
        where_clause.Append("@TABLE_CATALOG is null ");
      } else {
        where_clause.Append("TABLE_CATALOG=@TABLE_CATALOG ");
      }
      where_clause.Append(" AND ");
      if (sch == null) {
        where_clause.Append("@TABLE_SCHEMA is null ");
      } else {
        where_clause.Append("TABLE_SCHEMA=@TABLE_SCHEMA ");
      }
      where_clause.Append(" AND ");
      if (tbl == null) {
        where_clause.Append("@TABLE_NAME is null ");
      } else {
        where_clause.Append("TABLE_NAME=@TABLE_NAME ");
      }

      LogQuery(StringUtil2.Format("Invoking getPrimaryKeysInternal({0}, {1}, {2})", new string[] { cat, sch, tbl }), DebugLogLevel);

      string db_tag = StringUtil2.IsNullOrEmpty(cat) ? "" : QuoteName(cat) + ".";

      // Walks the index columns of primary key indexes (is_primary_key = 1) to their column names,
      // and joins INFORMATION_SCHEMA.COLUMNS by object id and name so the catalog, schema and
      // table filter can apply; every view is read in the catalog's database through db_tag.
      string SQL = "SELECT c.name as COLUMN_NAME FROM " + db_tag +
          "sys.index_columns ic WITH (NOLOCK) LEFT JOIN " + db_tag + "sys.indexes i WITH (NOLOCK) " +
          "ON ic.object_id = i.object_id AND ic.index_id = i.index_id LEFT JOIN " + db_tag +
          "sys.all_columns c WITH (NOLOCK) ON c.object_id = i.object_id AND c.column_id = ic.column_id " +
          "LEFT JOIN " + db_tag + "INFORMATION_SCHEMA.COLUMNS sc WITH (NOLOCK) ON " +
          "ic.object_id = OBJECT_ID(QUOTENAME(sc.TABLE_CATALOG) + '.' + QUOTENAME(sc.TABLE_SCHEMA) + " +
          "'.' + QUOTENAME(sc.TABLE_NAME)) AND c.name = sc.COLUMN_NAME " +
          " WHERE  i.is_primary_key = 1 AND " + where_clause.ToString();

      ItemList<string> keys = new ItemList<string>();

      DataRowCursor keySet = ExecuteSimpleQuery(SQL, params_);
      // The cursor is reset in finally whether reading finishes or throws; names come back in the
      // order the server returns them.
      try {
        while (keySet.ReadNext()) {
          keys.Add(keySet.GetString("COLUMN_NAME"));
        }
      } finally {
        if (keySet != null)
          keySet.ResetCursor();
      }

      return keys;
    }

    /* internal methods */

    /// <exclude />
    protected internal string QuoteName(string str) {
      // Encodes the name with [ and ] through the dialect, falling back to the raw name if
      // encoding fails, then applies QuoteIdentifierWithDot from RebuildOptions.
      string value = EncodeIdentifier(str);
      return RebuildOptions.QuoteIdentifierWithDot(value);
    }

    /// <exclude />
    public static bool IsSqlServerProvider(string typeName) {
      // True for the three listed names, ignoring case; null or empty is false.
      return (!StringUtil2.IsNullOrEmpty(typeName) && (StringUtil2.EqualsIgnoreCase(typeName, "microsoft sql server") || StringUtil2.EqualsIgnoreCase(typeName, "System.Data.SqlClient") || StringUtil2.EqualsIgnoreCase(typeName, "Microsoft.Data.SqlClient")));
    }

    /* end SQLServer specific implementations. */

    /* private functions */

    private int GetSqlServerEdition() {
      // Returns 1 only when the edition string equals the value compared below; any other edition,
      // and any exception during the query or read, gives 0. Errors from resetting the cursor are
      // swallowed.
      DataRowCursor rs = null;

      try {
        // SELECT CONVERT(varchar(200), SERVERPROPERTY('Edition')) AS [edition]
        rs = ExecuteSimpleQuery("select convert(varchar(200), serverproperty('Edition')) as [edition];", null);
        rs.ReadNext();

        string edition = rs.GetString("edition");

        LogQuery("SQLServer edition: " + edition, ErrorLogLevel);

        if (StringUtil2.AreEqual(edition, "SQL Azure"))
          return 1;
      } catch (Exception) {
        LogQuery("Unable to get SQLServer edition.", InfoLogLevel);
        return 0;
      } finally {
        try {
          if (rs != null)
            rs.ResetCursor();
        } catch (Exception) {
        }
      }

      return 0;
    }

    private string BuildSchemaQuery(string cat) {
      string not_allowed, table, schema_col;

      // Version 8 and below list names from sysusers and also exclude public; later versions list
      // sys.schemas, prefixed by the catalog when one is given so another database is read.
      if (GetServerVersion().Major <= 8) {
        not_allowed = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin'  ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter','public') ";
        table = "sysusers";
        schema_col = "sysusers.name";
      } else {
        not_allowed = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin'  ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter') ";
        table = "sys.schemas";
        schema_col = "sys.schemas.name";

        if (!StringUtil2.IsNullOrEmpty(cat)) {
          table = cat + "." + table;
          schema_col = cat + "." + schema_col;
        }
      }

      string SQL = "select " + schema_col + " 'TABLE_SCHEMA',";
      if (StringUtil2.AreEqual(cat, "")) {
        SQL += "null 'TABLE_CATALOG' ";
      } else {
        // Names in not_allowed get a null TABLE_CATALOG. Others get PARSENAME of the catalog on
        // version 9 and up when a catalog is given, which strips brackets such as '[Sales]' to
        // Sales, or DB_NAME(), the current database.
        SQL = SQL + " CASE WHEN " + schema_col + "  IN "
            + not_allowed + " THEN null ELSE ";

        if (!StringUtil2.IsNullOrEmpty(cat) && GetServerVersion().Major > 8) {
          SQL = SQL + "PARSENAME('" + EscapeQuotes(cat) + "', 1) ";
        } else {
          SQL += " DB_NAME() ";
        }

        SQL += " END 'TABLE_CATALOG' ";
      }

      SQL = SQL + "   from " + table;

      if (StringUtil2.AreEqual(cat, "")) {
        SQL = SQL + " where " + schema_col + " in " + not_allowed;
      }

      // Orders by TABLE_CATALOG, then TABLE_SCHEMA, by column position.
      SQL += " order by 2, 1";

      return SQL;
    }

    /// <summary>
    /// Every column goes into the INSERT list and the VALUES list from B. Key positions form the ON
    /// condition joined by AND, and the rest form UPDATE SET. Columns [Id, Name] with keys [0] give
    /// 'MERGE t AS A USING s AS B ON (A.Id=B.Id) WHEN MATCHED THEN UPDATE SET A.Name=B.Name WHEN
    /// NOT MATCHED THEN INSERT (Id,Name) VALUES (B.Id,B.Name);', with names quoted by QuoteName.
    /// </summary>
    private string BuildMergeSql(string target, string source, List<string> columns, int[] keyIndees) {

      TextBuilder whenMatchSql = new TextBuilder();
      TextBuilder updateSql = new TextBuilder();
      TextBuilder insertColumns = new TextBuilder();
      TextBuilder valueColumns = new TextBuilder();

      for (int i = 0; i < columns.Count; i++) {
        string column = columns[i];
        if (insertColumns.GetLength() > 0) {
          insertColumns.Append(",");
        }
        insertColumns.Append(QuoteName(column));

        bool key = false;
        for (int k = 0; k < keyIndees.Length; k++) {
          if (keyIndees[k] == i) {
            key = true;
            if (whenMatchSql.GetLength() > 0) {
              whenMatchSql.Append(" AND ");
            }
            whenMatchSql.Append("A.").Append(QuoteName(column)).Append("=B.").Append(QuoteName(column));
          }
        }
        if (!key) {
          if (updateSql.GetLength() > 0) {
            updateSql.Append(",");
          }
          updateSql.Append("A.").Append(QuoteName(column)).Append("=B.").Append(QuoteName(column));
        }

        if (valueColumns.GetLength() > 0) {
          valueColumns.Append(",");
        }
        valueColumns.Append("B.").Append(QuoteName(column));
      }

      // WHEN MATCHED is left out when every column is a key, because UPDATE SET needs at least one
      // assignment; the closing semicolon is required, as SQL Server demands one after a MERGE
      // statement.
      return "MERGE " + target + " AS A USING " + source + " AS B ON (" + whenMatchSql.ToString() + ")" + (updateSql.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSql.ToString() : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + valueColumns.ToString() + ");";
    }

    /// <exclude />
    private string EncodeIdentifier(string name) {
      try {
        // Errors from the dialect are logged at info level and the name comes back unencoded.
        return SqlDialect.GetDialect().EncodeIdentifier(name, "[", "]");
      } catch (Exception ex) {
        LogMessage(InfoLogLevel, "Unable to encode identity '{0}' string. Error: {1}", new string[] { name, ex.Message });
        return name;
      }
    }

    /// <summary>
    /// Doubles each single quote so the text can sit inside a T-SQL string literal, e.g. O'Brien
    /// becomes O''Brien; null and empty strings come back as given.
    /// </summary>
    private string EscapeQuotes(string str) {
      if (StringUtil2.IsNullOrEmpty(str)) {
        return str;
      }

      TextBuilder result = new TextBuilder();
      for (int i = 0; i < str.Length; i++) {
        char c = str[i];
        if (c == '\'') {
          result.Append(c);
        }
        result.Append(c);
      }

      return result.ToString();
    }

    /// <exclude />
    private string StripProcedureNumber(string procedure) {
      // Cuts at the first ';', e.g. Load;1 becomes Load; names without one, null and empty come
      // back unchanged.
      if (!StringUtil2.IsNullOrEmpty(procedure)) {
        int semicolon = procedure.IndexOf(';');
        if (semicolon >= 0) {
          procedure = StringHelper.Substring(procedure, 0, semicolon);
        }
      }
      return procedure;
    }

    /// <exclude />
    private string BuildSelectText(SqlParser parser) {
      // Only SELECT statements are normalized with PredictTrue and passed through
      // SqlServerRewriter; every statement then goes through BuildPagedQuery.
      if (parser.GetStatement() != null && (parser.GetStatement() is SqlSelectStatement)) {
        NormalizationOptionBuilder optionBuilder = new NormalizationOptionBuilder();
        optionBuilder.Config(NormalizationOptions.PredictTrue, true);
        parser.Normalize(optionBuilder.Build(), null);

        new SqlServerRewriter(this, true, true).Modify(parser);
      }

      return BuildPagedQuery(parser, RebuildOptions, SqlDialect.GetDialect());
    }

    private string BuildPagedQuery(SqlParser parser, RebuildOptions rebuildOptions, Dialect dialect) {
      SqlQueryStatement select = parser.GetSelect();
      SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
      builder.SetBuildOptions(rebuildOptions);
      // Paging is rewritten only when both limit and offset are positive; limit alone or offset
      // alone is left to the builder. An ORDER BY is required because ROW_NUMBER() OVER needs one
      // to number the rows.
      if (select != null && select.GetLimit() > 0 && select.GetOffset() > 0) {
        if (select.GetOrderBy().Size() <= 0) {
          throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
        }

        int offsetVal = select.GetOffset();
        int limitVal = select.GetLimit();

        select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "" + (select.GetLimit() + offsetVal)));
        select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "" + limitVal));

        TextBuilder final_query = new TextBuilder();

        SqlCollection<SqlColumn> selectColumns = select.GetColumns();
        // Outer and middle SELECT lists name each select column by its alias, qualified with
        // RowConstrainedResult and InnerQueryResult respectively, so the aliases must match the
        // inner query's output names.
        final_query.Append("SELECT ")
            .Append(BuildQualifiedColumns(selectColumns, "RowConstrainedResult", rebuildOptions))
            .Append(" FROM (SELECT ROW_NUMBER() OVER (")
            .Append(BuildOrderByClause(select, rebuildOptions))
            .Append(") AS RowNum, ");
        final_query.Append(BuildQualifiedColumns(selectColumns, "InnerQueryResult", rebuildOptions))
            .Append(" FROM ");

        // The inner query is a clone without ORDER BY, LIMIT and OFFSET, because the order now
        // sits in the OVER clause and the row window is applied outside; the original select
        // object keeps its clauses.
        SqlQueryStatement innerSelect = (SqlQueryStatement)select.Clone();
        innerSelect.SetOrderBy(null);
        innerSelect.SetLimitExpr(null);
        innerSelect.SetOffsetExpr(null);
        final_query.Append("(")
            .Append(builder.Build(innerSelect))
            .Append(") AS InnerQueryResult");

        // ROW_NUMBER starts at 1, so offset 20 with limit 10 keeps RowNum 21 to 30 (>= 21 and <
        // 31), returned in RowNum order.
        final_query.Append(") AS RowConstrainedResult WHERE RowNum >= ")
            .Append(offsetVal + 1)
            .Append(" AND RowNum < ")
            .Append(limitVal + offsetVal + 1)
            .Append(" ORDER BY RowNum");
        return final_query.ToString();
      }

      return builder.Build(parser.GetStatement());
    }

    /// <summary>
    /// Uses each sort item's resolved column name, quoted, with ASC or DESC; Name ascending then Id
    /// descending give 'ORDER BY Name ASC ,Id DESC ' with the names in their quoted form.
    /// </summary>
    private string BuildOrderByClause(SqlQueryStatement select, RebuildOptions rebuildOptions) {
      string orderBy = "ORDER BY ";
      for (int i = 0; i < select.GetOrderBy().Size(); i++) {
        string comma = ",";
        SqlOrderSpec oSpec = select.GetOrderBy().Get(i);
        string column = rebuildOptions.QuoteIdentifier(oSpec.GetResolvedColumnName());
        bool isAsc = oSpec.GetOrder() == SortOrder.Asc;

        if (i == 0) {
          comma = "";
        }
        orderBy += (comma + column + (isAsc ? " ASC " : " DESC "));
      }
      return orderBy;
    }

    private string BuildQualifiedColumns(SqlCollection<SqlColumn> columns, string tableAlias, RebuildOptions rebuildOptions) {
      TextBuilder qualClause = new TextBuilder();
      foreach (SqlColumn column in columns) {
        if (qualClause.GetLength() > 0) {
          qualClause.Append(", ");
        }
        qualClause.Append(rebuildOptions.QuoteIdentifier(tableAlias)).Append(".").Append(rebuildOptions.QuoteIdentifier(column.GetAlias()));
      }
      return qualClause.ToString();
    }

    private PrimaryKeyInfo ReadPrimaryKey(DataRowCursor rs) {
      // Maps one sp_pkeys result row; KEY_SEQ is the column's position inside the key.
      PrimaryKeyInfo back = new PrimaryKeyInfo(rs.GetShort("KEY_SEQ"), rs.GetString("PK_NAME"), rs.GetString("TABLE_QUALIFIER"), rs.GetString("TABLE_OWNER"), rs.GetString("TABLE_NAME"), rs.GetString("COLUMN_NAME"), null);
      return back;
    }

    private TextBuilder BuildTempTableScript(SqlTable src, SqlTable tgt, bool bIsVariable) {
      // Produces one T-SQL batch that copies src's columns into tgt with no rows and then gives
      // tgt a primary key on src's key columns; variables are nvarchar(4000) on version 8 and
      // below and nvarchar(max) later.
      string ori_table = BuildTableName(tgt);
      TextBuilder sInitSql = new TextBuilder();

      if (GetServerVersion().Major <= 8) {
        sInitSql.Append("DECLARE @column_name nvarchar(255), @query nvarchar(4000), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(4000), @force_new BIT\n");
      } else {
        sInitSql.Append("DECLARE @column_name nvarchar(255), @query nvarchar(max), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(max), @force_new BIT\n");
      }
      sInitSql.Append("SET @table_name = N'").Append(EscapeQuotes(BuildTableName(src))).Append("'\n");
      sInitSql.Append("SET @temp_table_name = N'").Append(EscapeQuotes(ori_table)).Append("'\n");
      // @force_new is 1 when bIsVariable is set, and only then is an existing user table
      // (OBJECT_ID type 'U') with the new name dropped.
      sInitSql.Append("SET @force_new = ").Append(bIsVariable ? "1" : "0").Append("\n");
      sInitSql.Append("\n");
      // Check to see if we need to drop the dupe table...
      sInitSql.Append("IF (@force_new = 1) AND (OBJECT_ID(@temp_table_name, 'U') IS NOT NULL)\n");
      sInitSql.Append("BEGIN\n");
      sInitSql.Append("   SET @query = N'DROP TABLE ' + @temp_table_name\n");
      sInitSql.Append("   EXEC sp_executesql @query;\n");
      sInitSql.Append("END\n");
      sInitSql.Append("\n");
      // WHERE 1=0 copies column definitions without rows; SELECT INTO fails when the table already
      // exists, which is why the optional drop runs first.
      sInitSql.Append("SET @query = N'SELECT * INTO ' + @temp_table_name + ' FROM ' + @table_name + ' WHERE 1=0'\n");
      sInitSql.Append("EXEC sp_executesql @query;\n");
      sInitSql.Append("\n");

      sInitSql.Append("DECLARE contact_cursor CURSOR FOR\n");
      // Version 8 and below reuse the status-bit test from GetColumns; later versions read the PK
      // constraint's index columns from sys.key_constraints.
      if (GetServerVersion().Major <= 8) {
        sInitSql.Append("SELECT ccs.COLUMN_NAME FROM\n");
        sInitSql.Append("(SELECT c.name as COLUMN_NAME,\n");
        sInitSql.Append("CASE WHEN cs.status & 5 = 5 THEN 0\n");
        sInitSql.Append("WHEN cs.status & 4 = 4 THEN 0\n");
        sInitSql.Append("WHEN cs.status & 3 = 3 THEN 0\n");
        sInitSql.Append("WHEN cs.status & 2 = 2 THEN 0\n");
        sInitSql.Append("WHEN cs.status & 1 = 1 THEN 1\n");
        sInitSql.Append("END AS IS_KEY\n");
        sInitSql.Append("FROM sysconstraints cs\n");
        sInitSql.Append("INNER JOIN sysindexkeys ik ON cs.id = ik.id\n");
        sInitSql.Append("INNER JOIN syscolumns c ON ik.id = c.id AND ik.colid = c.colid\n");
        sInitSql.Append("WHERE c.id = OBJECT_ID(@table_name)) AS ccs\n");
        sInitSql.Append("WHERE ccs.is_KEY = 1;\n");
      } else {
        sInitSql.Append("SELECT c.name as COLUMN_NAME FROM sys.key_constraints kc\n");
        sInitSql.Append("  INNER JOIN sys.index_columns ic ON kc.parent_object_id = ic.object_id  and kc.unique_index_id = ic.index_id\n");
        sInitSql.Append("  INNER JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id WHERE kc.type = 'PK' and c.object_id = OBJECT_ID(@table_name);\n");
      }
      sInitSql.Append("\n");
      sInitSql.Append("OPEN contact_cursor;\n");
      sInitSql.Append("FETCH NEXT FROM contact_cursor\n");
      sInitSql.Append("INTO @column_name;\n");
      sInitSql.Append("\n");
      // Starting from NULL lets the first column be assigned alone and later ones appended after a
      // comma, so key columns Id then Code give [Id],[Code] through QUOTENAME.
      sInitSql.Append("SET @primarykeys = NULL\n");
      sInitSql.Append("WHILE @@FETCH_STATUS = 0\n");
      sInitSql.Append("BEGIN\n");
      sInitSql.Append("  IF @primarykeys IS NULL");
      sInitSql.Append("  BEGIN");
      sInitSql.Append("    SET @primarykeys = QUOTENAME(@column_name)");
      sInitSql.Append("  END");
      sInitSql.Append("  ELSE");
      sInitSql.Append("  BEGIN");
      sInitSql.Append("    SET @primarykeys = @primarykeys + ',' + QUOTENAME(@column_name)");
      sInitSql.Append("  END");
      sInitSql.Append("  FETCH NEXT FROM contact_cursor\n");
      sInitSql.Append("    INTO @column_name;\n");
      sInitSql.Append("END\n");
      sInitSql.Append("\n");
      sInitSql.Append("CLOSE contact_cursor;\n");
      sInitSql.Append("DEALLOCATE contact_cursor;");
      sInitSql.Append("SET @query = N'ALTER TABLE ' + @temp_table_name + ' ADD PRIMARY KEY (' + @primarykeys + ')'\n");
      sInitSql.Append("EXEC sp_executesql @query;\n");

      return sInitSql;
    }

    /// <exclude/>
    internal sealed class SqlServerRewriter : CatalogSchemaModifier {
      /// <summary>
      /// Visitor that BuildSelectText runs over SELECT statements: it reorders CHARINDEX arguments,
      /// turns INDEXOF into CHARINDEX minus 1, replaces boolean literals through TypeResolver's
      /// MapDbType and ConvertValue, and turns search criteria into CONTAINS.
      /// </summary>
      public SqlServerRewriter(RealDbDataAccessBase db, bool preMaxRows, bool substituteObjectNames) : base(db, preMaxRows, substituteObjectNames) {
      }

      /* protected override */
      protected override SqlColumn Visit(SqlColumn c) {
        if (c is SqlFormulaColumn) {
          SqlFormulaColumn f = (SqlFormulaColumn)c;

          // SQL Server uses a nonstandard order of params for CHARINDEX;
          // re-order them
          if (StringUtil2.EqualsIgnoreCase(f.GetColumnName(), "charindex")) {
            // The first two arguments are swapped in the list the function already holds and
            // wrapped in a new column with the same name and alias, so CHARINDEX(s, 'x') becomes
            // CHARINDEX('x', s).
            SqlCollection<SqlExpression> list_ = f.GetParameters();
            SqlExpression param1 = list_.Get(0);
            SqlExpression param2 = list_.Get(1);
            list_.Set(0, param2);
            list_.Set(1, param1);
            return new SqlFormulaColumn(f.GetColumnName(), f.GetAlias(), list_);
          }

          // INDEXOF(s, 'x') becomes CHARINDEX('x', s) - 1; since CHARINDEX counts from 1 and
          // returns 0 when nothing is found, a first-character match gives 0 and no match gives
          // -1.
          if (StringUtil2.AreEqual(f.GetColumnName(), "INDEXOF")) {
            SqlCollection<SqlExpression> list_ = f.GetParameters();
            SqlExpression param1 = list_.Get(0);
            SqlExpression param2 = list_.Get(1);
            list_.Set(0, param2);
            list_.Set(1, param1);
            SqlFormulaColumn tempFormulaColumn = new SqlFormulaColumn("CHARINDEX", f.GetAlias(), list_, f.HasAlias(), f.GetOverClause());
            return (new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, tempFormulaColumn, new SqlValueExpression(SqlValueType.NUMBER, "1"))));
          }
        }
        return c;
      }

      /* protected override */
      protected override SqlConditionNode Visit(SqlConditionNode tsc) {
        // we might have had to modify 'this'
        SqlConditionNode verified = null;
        // Only SqlCriteria nodes are rewritten. A new node from RewriteCriteria is returned
        // without further visiting; when the same node comes back, the base visitor continues into
        // it.
        if (tsc is SqlCriteria) {
          verified = RewriteCriteria((SqlCriteria)tsc);
        }

        if ((verified != null) && (verified != tsc)) {
          return verified;
        }

        return base.Visit(tsc);
      }

      /* protected override */
      protected override SqlExpression Visit(SqlExpression expr) {
        if (expr is SqlValueExpression) {
          SqlValueExpression cast = (SqlValueExpression)expr;
          // Only constant, non-parameter values are checked. A literal with type code 3 whose
          // mapped DbType equals that of code 11 is replaced by a new literal of the mapped type
          // holding ConvertValue's result; the replaceinvaliddateswithnull connection property
          // decides whether ReplaceInvalidDatesFlag is passed.
          if (cast.IsEvaluatable() && !cast.IsParameter()) {
            object value = null;
            SqlValue val = cast.Evaluate();
            DbType valueType = TypeResolver.MapDbType(QueryRewriter.ToDbType(val.GetDataType()));
            if (valueType == QueryRewriter.ToDbType(11) && val.GetDataType() == 3) {
              value = val.GetValueAsBool(false);

              int convertFlags = 0;
              if (StringUtil2.ToBoolean(TypeResolver.GetConnectionProperty("replaceinvaliddateswithnull"), false)) {
                convertFlags = ReplaceInvalidDatesFlag;
              }

              object convertedValue = TypeResolver.ConvertValue(value, (int)QueryRewriter.ToDbType(val.GetDataType()), convertFlags);

              return new SqlValueExpression(new SqlValue((int)valueType, convertedValue, (SourceDataTimeFormats)null));
            }
          }
        } else if ((expr is SqlFormulaColumn) && StringUtil2.AreEqual(((SqlFormulaColumn)expr).GetColumnName(), "INDEXOF")) {
          // Same INDEXOF rewrite as in the column visitor, but returned as an expression: the
          // arguments are swapped and the CHARINDEX call is wrapped in a minus-1 operation.
          SqlCollection<SqlExpression> list_ = ((SqlFormulaColumn)expr).GetParameters();
          SqlExpression param1 = list_.Get(0);
          SqlExpression param2 = list_.Get(1);
          list_.Set(0, param2);
          list_.Set(1, param1);
          SqlFormulaColumn tempFormulaColumn = new SqlFormulaColumn("CHARINDEX", ((SqlFormulaColumn)expr).GetAlias(), ((SqlFormulaColumn)expr).GetParameters(), ((SqlFormulaColumn)expr).HasAlias(), ((SqlFormulaColumn)expr).GetOverClause());
          return (new SqlOperationExpression(SqlOperationType.MINUS, tempFormulaColumn, new SqlValueExpression(SqlValueType.NUMBER, "1")));
        }

        return base.Visit(expr);
      }

      /* functions */
      private SqlFormulaColumn ToContains(SqlFormulaColumn formula) {
        // A function named search, ignoring case, becomes CONTAINS with regrouped arguments,
        // keeping alias and OVER clause; any other function gives null, which callers read as no
        // rewrite.
        if (StringUtil2.EqualsIgnoreCase(formula.GetColumnName(), "search")) {
          if (formula.HasAlias()) {
            return new SqlFormulaColumn("CONTAINS", formula.GetAlias(), GroupSearchParameters(formula.GetParameters()), formula.GetOverClause());
          } else {
            return new SqlFormulaColumn("CONTAINS", GroupSearchParameters(formula.GetParameters()), formula.GetOverClause());
          }
        }
        return null;
      }

      private SqlCollection<SqlExpression> GroupSearchParameters(SqlCollection<SqlExpression> parameters) {
        // With three or more arguments, all but the last are packed into one SqlExpressionList, so
        // search(a, b, 'term') becomes a two-argument call whose first argument is the list a, b
        // and whose second is 'term'. Null or two or fewer arguments are returned as given.
        if ((parameters != null) && (parameters.Size() > 2)) {
          int size = parameters.Size();
          SqlExpression[] first_expressions = new SqlExpression[size - 1];

          // the 'SEARCH(x,y)' function has a component that is a list of criteria
          // on SQL Server, these aren't surrounded by parentheses
          for (int x = 0; x < size - 1; x++) {
            first_expressions[x] = parameters.Get(x);
          }

          // return the new parameter list.
          return new SqlCollection<SqlExpression>() { new SqlExpressionList(first_expressions), parameters.Get(size - 1) };
        }

        return parameters;
      }

      private SqlConditionNode RewriteCriteria(SqlCriteria criteria) {
        SqlCriteria orig = criteria;
        SqlExpression right = criteria.GetRight();
        SqlExpression left = criteria.GetLeft();
        bool rightCont = false;
        bool leftCont = false;
        bool NOT = false;

        // custom criteria operators should be preserved if possible.
        string customOp = orig.GetCustomOp();

        // right and left are overwritten with ToContains' result, which is null for a function
        // other than search; that is why the rebuilt criteria below take the untouched side from
        // orig rather than from these locals.
        if (right is SqlFormulaColumn) {
          right = ToContains((SqlFormulaColumn)right);
          rightCont = (right != null);
          if (rightCont && (left is SqlValueExpression)) {
            SqlValue lVal = left.Evaluate();
            if (lVal.GetValueType() == SqlValueType.BOOLEAN) {
              // When the other side is a boolean literal, the operator becomes the custom PREDICT
              // TRUE and a false literal sets NOT, so search(col, 'x') = FALSE ends up as
              // CONTAINS(col, 'x') under PREDICT TRUE wrapped in a negation.
              customOp = "PREDICT TRUE";
              NOT = !lVal.GetValueAsBool(false);
            }
          }
        }
        if (left is SqlFormulaColumn) {
          left = ToContains((SqlFormulaColumn)left);
          leftCont = (left != null);
          if (leftCont && (right is SqlValueExpression)) {
            SqlValue rVal = right.Evaluate();
            if (rVal.GetValueType() == SqlValueType.BOOLEAN) {
              customOp = "PREDICT TRUE";
              NOT = !rVal.GetValueAsBool(false);
            }
          }
        }

        SqlCriteria cont_ret = null;
        // A new criteria is built only when at least one side was a search call; it keeps the
        // original operator and escape, with customOp either kept from orig or set to PREDICT TRUE
        // above.
        if (rightCont && leftCont) {
          cont_ret = new SqlCriteria(left, orig.GetOperator(), customOp,
              right, orig.GetEscape());
        } else if (rightCont) {
          cont_ret = new SqlCriteria(orig.GetLeft(), orig.GetOperator(), customOp,
              right, orig.GetEscape());
        } else if (leftCont) {
          cont_ret = new SqlCriteria(left, orig.GetOperator(), customOp,
              orig.GetRight(), orig.GetEscape());
        }

        if (NOT && (cont_ret != null)) {
          // The query predicated on a predicate function with boolean typed
          // operand (search cond), therefore the search cond is negated.
          return new SqlConditionNot(cont_ret);
        } else if (NOT) {
          // A small logic that transform NOT search_cond => search_cond == false.
          return new SqlConditionNot(criteria);
        }

        // Return the newly formed condition for contains. Or, just the<code>criteria</code>.
        return ((cont_ret != null) ? cont_ret : criteria);
      }
    }
  }

  #pragma warning restore 1591
}
