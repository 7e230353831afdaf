/*
 * Adapts the generic RealDbDataAccess layer to SQL Server. It reads catalog, schema, table,
 * column, key and procedure metadata from INFORMATION_SCHEMA views, system tables and
 * sp_pkeys/sp_fkeys, maps SQL Server type names to the numeric type codes the base class works
 * with, and converts values before they are bound. It also generates T-SQL for merges,
 * history-keeping sync, temp tables, table locks and renames, and it pages SELECTs, which first
 * pass through the nested SqlServerRewriter. Many queries branch on GetServerVersion().Major, with
 * major 8 or lower using the older system tables, and on serverEdition, which OpenConnection
 * fills. LockTables and UnlockTables work as a pair, sharing restoreAutoCommit.
 */
using System;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;

namespace DataAccess {
  /// <summary>
  /// Each override adjusts the arguments or results of the RealDbDataAccess implementation or
  /// replaces it with SQL Server text. The members it uses without declaring them come from that
  /// base class: dbConnection, rebuildOptions, dialect, sqlModifier, the log levels and the option
  /// flags.
  /// </summary>
  class SqlServerDataAccess : RealDbDataAccess {
    /// <summary>
    /// Read-only after the static constructor runs; ConvertValue compares every date result against
    /// it.
    /// </summary>
    private static System.DateTime MinDateTime;

    /// <summary>
    /// Holds the result of GetServerEdition: 1 when the server reports the SQL Azure edition, 0
    /// otherwise or on error. OpenConnection fills it and GetColumns reads it to decide whether
    /// sys.columns.is_hidden can be selected. It stays 0 until a connection has been opened with
    /// shouldOpen set.
    /// </summary>
    private int serverEdition;

    /// <summary>
    /// The auto-commit value LockTables found before it switched auto-commit off; UnlockTables
    /// restores it after committing. A single field serves every lock, so a second LockTables call
    /// before UnlockTables overwrites it.
    /// </summary>
    private bool restoreAutoCommit;

    static SqlServerDataAccess() {
      // The lower bound of the SQL Server datetime type, which ConvertValue checks values against.
      // No DateTime lies past its upper bound, 9999-12-31 23:59:59.9999999.
      MinDateTime = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
    }

    public SqlServerDataAccess(EvdeFen.Sql.IDataConnection connection) : base(connection) {
    }

    /// <summary>
    /// Runs the base connect first, then stores lockFlag in connectionNumber. GetColumns tests that
    /// bit through GetConnectionNumber() to decide whether to look up primary key names in a
    /// separate query.
    /// </summary>
    override public void Connect() {
      base.Connect();
      connectionNumber = lockFlag;
    }

    /// <summary>
    /// Starts from the base capabilities and overwrites the SQL Server specific entries. The object
    /// is kept in the capabilities field as well as returned, so later reads of the field see these
    /// values.
    /// </summary>
    override public ProviderCapabilities GetCache() {
      capabilities = base.GetCache();
      capabilities.ConnectionPropertyNames = new string[] {"database", "data source", "initial catalog", "server"};
      capabilities.SupportsCatalogs = true;
      capabilities.SupportsSchemas = true;
      capabilities.SupportsProcedures = true;
      capabilities.SupportsMerge = true;
      capabilities.SupportsBulkCopy = true;
      return capabilities;
    }

    override public string GetServerName() {
      return "SQLServerDataAccess";
    }

    /// <summary>
    /// Reads the ADO.NET "DataBases" schema collection instead of running a query, and builds one
    /// CatalogInfo per returned row, in row order. The 'as string' cast turns a DBNull
    /// database_name into a null catalog name instead of throwing.
    /// </summary>
    override public EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
      EnsureConnected();
      Log("Invoking getCatalogs()", infoLogLevel);
      System.Data.DataTable databases = dbConnection.GetSchema("DataBases");
      EvdeFen.Sql.CatalogInfo[] catalogs = new EvdeFen.Sql.CatalogInfo[databases.Rows.Count];
      for (int index = 0; index < databases.Rows.Count; index++) {
        System.Data.DataRow row = databases.Rows[index];
        catalogs[index] = new EvdeFen.Sql.CatalogInfo(row["database_name"] as string, null);
        Log(StringUtil.Format("CatalogInfo Catalog:{0}", catalogs[index].GetCatalogName()), infoLogLevel);
      }

      Log("Success getCatalogs. CatalogCount:" + catalogs.Length, infoLogLevel);
      return catalogs;
    }

    /// <summary>
    /// Quotes the catalog with QuoteIdentifier2 before passing it to BuildSchemaQuery, which uses
    /// it both as a name prefix and inside PARSENAME. A row is kept when no catalog was requested
    /// or when its TABLE_CATALOG equals the requested name. A catalog/schema pair already in the
    /// list is not added again, so the result holds each pair once, in the query's
    /// catalog-then-schema order. A null reader yields an empty array.
    /// </summary>
    override public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
      EnsureConnected();
      Log(StringUtil.Format("Invoking getSchemas({0})", catalog), infoLogLevel);
      string quotedCatalog = catalog == null ? null : QuoteIdentifier2(catalog);
      TableReader reader = ExecuteSimpleQuery(BuildSchemaQuery(quotedCatalog), null);
      ItemList2<EvdeFen.Sql.SchemaInfo> schemas = new ItemList2<EvdeFen.Sql.SchemaInfo>();
      if (reader != null) {
        while (reader.Advance()) {
          string catalogName = reader.GetString("TABLE_CATALOG");
          string schemaName = reader.GetString("TABLE_SCHEMA");
          if (catalog == null || StringUtil.AreEqual(catalog, catalogName)) {
            EvdeFen.Sql.SchemaInfo schema = new EvdeFen.Sql.SchemaInfo(catalogName, schemaName, null);
            bool duplicate = false;
            // Linear scan over the schemas kept so far; a match marks the row as a duplicate and
            // only logs it.
            for (int index = 0; index < schemas.GetCount(); index++) {
              EvdeFen.Sql.SchemaInfo existing = schemas.Get(index);
              if (StringUtil.AreEqual(schema.GetCatalogName(), existing.GetCatalogName()) && StringUtil.AreEqual(schema.GetSchemaName(), existing.GetSchemaName())) {
                Log(StringUtil.Format("SchemaInfo Catalog:{0}, Schema:{1}", schema.GetCatalogName(), schema.GetSchemaName()), infoLogLevel);
                duplicate = true;
              }
            }

            if (!duplicate) {
              schemas.Add(schema);
            }
          }
        }

        reader.Close();
      }

      Log("Success getSchemas. SchemaCount:" + schemas.GetCount(), infoLogLevel);
      return (EvdeFen.Sql.SchemaInfo[]) schemas.ToArray(typeof(EvdeFen.Sql.SchemaInfo));
    }

    /// <summary>
    /// Filters the base list. When a schema is given, every procedure passes. With a null or empty
    /// schema, procedures in sys and INFORMATION_SCHEMA are dropped; the schema names are compared
    /// case-insensitively.
    /// </summary>
    override public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedureName) {
      EvdeFen.Sql.SpInfo[] procedures = base.GetProcedures(catalog, schema, procedureName);
      ItemList<EvdeFen.Sql.SpInfo> result = new ItemList<EvdeFen.Sql.SpInfo>();
      for (int index = 0; index < procedures.Length; index++) {
        EvdeFen.Sql.SpInfo procedure = procedures[index];
        if (!StringUtil.IsNullOrEmpty(schema) || (!StringUtil.EqualsIgnoreCase("sys", procedure.GetSchemaName()) && !StringUtil.EqualsIgnoreCase("INFORMATION_SCHEMA", procedure.GetSchemaName()))) {
          result.Add(procedure);
        }
      }

      return (EvdeFen.Sql.SpInfo[])result.ToArray(typeof(EvdeFen.Sql.SpInfo));
    }

    override public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName) {
      EvdeFen.Sql.SpParameterInfo[] parameters = base.GetProcedureParameters(catalog, schema, procedureName);
      ItemList<EvdeFen.Sql.SpParameterInfo> result = new ItemList<EvdeFen.Sql.SpParameterInfo>();
      for (int index = 0; index < parameters.Length; index++) {
        EvdeFen.Sql.SpParameterInfo parameter = parameters[index];
        if (!StringUtil.IsNullOrEmpty(schema) || (!StringUtil.EqualsIgnoreCase("sys", parameter.GetSchemaName()) && !StringUtil.EqualsIgnoreCase("INFORMATION_SCHEMA", parameter.GetSchemaName()))) {
          string parameterName = parameter.GetParameterName().StartsWith("@") ? parameter.GetParameterName().Substring(1) : parameter.GetParameterName();
          result.Add(EvdeFen.Sql.SpParameterInfo.CreateFrom(parameter, parameter.GetOrdinal(), parameter.GetId(), parameter.GetCatalogName(), parameter.GetSchemaName(), StripProcedureNumber(parameter.GetProcedureName()), parameterName, parameter.GetParamType(), parameter.GetDataType(), parameter.GetColumnSize(), parameter.GetPrecision(), parameter.GetScale(), parameter.GetIsNullable(), parameter.GetIsRequired(), parameter.GetDataTypeName(), parameter.GetDescription()));
        }
      }

      return (EvdeFen.Sql.SpParameterInfo[])result.ToArray(typeof(EvdeFen.Sql.SpParameterInfo));
    }

    /// <summary>
    /// Builds one query over INFORMATION_SCHEMA.COLUMNS, prefixed with the quoted catalog when one
    /// is given so that another database can be read. The query joins system tables for identity,
    /// computed, hidden and, on old servers, key flags. The rows go to ReadColumns together with
    /// the primary key list. Filter values travel as query parameters and are never spliced into
    /// the text.
    /// </summary>
    override public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
      EnsureConnected();
      // Names starting with '##' are global temp tables, which live in tempdb. The schema is
      // cleared so that it no longer filters. For example '##stage' is looked up as catalog
      // tempdb, any schema, table '##stage'.
      if (table != null && table.StartsWith("##")) {
        catalog = "tempdb";
        schema = null;
      }

      Log(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), columnLogLevel);
      string catalogPrefix = StringUtil.IsNullOrEmpty(catalog) ? "" : QuoteIdentifier2(catalog) + ".";
      EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
      ItemList2<string> primaryKeys = new ItemList2<string>();
      // Primary key names are fetched only when the lockFlag bit is set (Connect sets it) and a
      // table is named. Otherwise the list stays empty, and CreateColumnInfo falls back to the
      // IS_KEY column of the result.
      if ((GetConnectionNumber() & lockFlag) > 0 && !StringUtil.IsNullOrEmpty(table)) {
        primaryKeys = GetPrimaryKeyNames(catalog, schema, table);
      }

      TextBuffer criteria = new TextBuffer();
      // All three parameters are always added, even when null, because each criterion below refers
      // to its parameter either way.
      parameters.Add(new EvdeFen.Sql.QueryParameter("TABLE_CATALOG", catalog));
      parameters.Add(new EvdeFen.Sql.QueryParameter("TABLE_SCHEMA", schema));
      parameters.Add(new EvdeFen.Sql.QueryParameter("TABLE_NAME", table));
      // A null argument produces '@TABLE_CATALOG is null'. Because the parameter itself is null,
      // this is true for every row, so the field is not filtered. A value produces an equality
      // test instead. The same pattern repeats for schema and table.
      if (catalog == null) {
        criteria.Append("@TABLE_CATALOG is null ");
      }
      else {
        criteria.Append("TABLE_CATALOG=@TABLE_CATALOG ");
      }

      criteria.Append(" AND ");
      if (schema == null) {
        criteria.Append("@TABLE_SCHEMA is null ");
      }
      else {
        criteria.Append("TABLE_SCHEMA=@TABLE_SCHEMA ");
      }

      criteria.Append(" AND ");
      if (table == null) {
        criteria.Append("@TABLE_NAME is null ");
      }
      else {
        criteria.Append("TABLE_NAME=@TABLE_NAME ");
      }

      // The major version picks the query shape. Version 8 or lower reads the older
      // sysconstraints, sysindexkeys and syscolumns tables and derives IS_KEY from them. Later
      // versions join sys.columns and leave IS_KEY null.
      int version = GetServerVersion().Major;
      TextBuffer query = new TextBuffer();
      // Key detection in this branch rests on bit tests of sysconstraints.status. OBJECT_ID of the
      // three-part name built with QUOTENAME ties the system rows to the matching
      // INFORMATION_SCHEMA row, and every source carries a NOLOCK hint.
      if (version <= 8) {
        query.Append("SELECT ").Append("c.*, ").Append("pk.IS_IDENTITY AS IS_IDENTITY, ").Append("pk.IS_KEY AS IS_KEY, ").Append("cc.IS_COMPUTED AS IS_COMPUTED ").Append("FROM ").Append(catalogPrefix + "INFORMATION_SCHEMA.COLUMNS c ").Append("WITH (NOLOCK) ").Append("LEFT JOIN ").Append("(SELECT * FROM ").Append("(SELECT c.id AS TABLE_ID, ").Append("c.name AS COLUMN_NAME, ").Append("CASE WHEN c.status & 128 = 128 THEN 1 ").Append("ELSE null ").Append("END AS IS_IDENTITY, ").Append("CASE WHEN cs.status & 5 = 5 THEN 0 ").Append("WHEN cs.status & 4 = 4 THEN 0 ").Append("WHEN cs.status & 3 = 3 THEN 0 ").Append("WHEN cs.status & 2 = 2 THEN 0 ").Append("WHEN cs.status & 1 = 1 THEN 1 ").Append("END AS IS_KEY ").Append("FROM sysconstraints AS cs ").Append("WITH (NOLOCK) ").Append("INNER JOIN sysindexkeys AS ik ").Append("WITH (NOLOCK) ").Append("ON cs.id = ik.id ").Append("INNER JOIN syscolumns AS c ").Append("WITH (NOLOCK) ").Append("ON ik.id = c.id ").Append("AND ik.colid = c.colid) AS ccs ").Append("WHERE ccs.IS_KEY = 1) AS pk ").Append("ON pk.COLUMN_NAME = c.COLUMN_NAME ").Append("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ").Append("LEFT JOIN ").Append("(SELECT c.id AS TABLE_ID, ").Append("c.name AS COLUMN_NAME, ").Append("c.iscomputed AS IS_COMPUTED ").Append("FROM syscolumns AS c ").Append("WITH (NOLOCK) ").Append("WHERE c.iscomputed = 1) AS cc ").Append("ON cc.COLUMN_NAME = c.COLUMN_NAME ").Append("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ").Append("WHERE ").Append(criteria);
      }
      else {
        query.Append("SELECT").Append("  c.*,").Append("  cc.IS_COMPUTED AS IS_COMPUTED,");
        // is_hidden is read from sys.columns only for major version 13 or later, or when
        // serverEdition is 1. In every other case the constant 0 still provides an IS_HIDDEN
        // column for CreateColumnInfo to read.
        if (version >= 13 || serverEdition == 1) {
          query.Append("cc.IS_HIDDEN AS IS_HIDDEN,");
        }
        else {
          query.Append("0 AS IS_HIDDEN,");
        }

        // IS_KEY is NULL here, so on newer servers key flags come from the primaryKeys list when
        // it was fetched. The sys.columns join uses the same catalog prefix, so it reads the same
        // database as the COLUMNS view.
        query.Append("  cc.is_identity AS IS_IDENTITY,").Append("  NULL as IS_KEY").Append(" FROM " + catalogPrefix + "INFORMATION_SCHEMA.COLUMNS c WITH (NOLOCK)").Append(" LEFT JOIN " + catalogPrefix + "sys.columns cc WITH (NOLOCK)").Append("  ON cc.name = c.COLUMN_NAME").Append("  AND cc.object_id = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ").Append("WHERE ").Append(criteria);
      }

      // CreateColumnInfo, which takes the same catalog, schema and table arguments, uses them as
      // fallbacks when a row lacks those values. Here they may already be the tempdb values set
      // for '##' tables.
      TableReader reader = ExecuteSimpleQuery(query.ToString(), parameters);
      return ReadColumns(reader, primaryKeys, catalog, schema, table);
    }

    /// <summary>
    /// Only a name equal to 'BINARY' under StringUtil.AreEqual is renamed to 'VARBINARY' before the
    /// base lookup; every other name passes through unchanged.
    /// </summary>
    override public DataTypeInfo2 FindDataType(string typeName, int size, int precision, int scale, bool exact) {
      string name = typeName;
      if (StringUtil.AreEqual(typeName, "BINARY")) {
        name = "VARBINARY";
      }

      return base.FindDataType(name, size, precision, scale, exact);
    }

    /// <summary>
    /// Merges source rows into target with a single MERGE statement built from the columns both
    /// tables share. It throws ProviderError when IsServerCompatible() is false. The target and
    /// source names go through NormalizeIdentifier before their columns are read, and the statement
    /// runs with settings.CommandTimeout.
    /// </summary>
    override public void MergeTables(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target, ConnectionSettings settings) {
      if (!IsServerCompatible()) {
        throw new ProviderError(LocalizedMessages.Format("The merge operation is not supported in {0} data base.", ProviderName()));
      }

      EvdeFen.Sql.SqlTable targetTable = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
      EvdeFen.Sql.SqlTable sourceTable = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(source.GetCatalog()), NormalizeIdentifier(source.GetSchema()), NormalizeIdentifier(source.GetName()));
      EvdeFen.Sql.ColumnInfo[] targetColumns = GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName(), null);
      EvdeFen.Sql.ColumnInfo[] sourceColumns = GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), null);
      ItemList2<EvdeFen.Sql.ColumnInfo> commonColumns = new ItemList2<EvdeFen.Sql.ColumnInfo>();
      // Common columns keep the source column order and are matched to the target by name through
      // FindColumnIndex; source columns that are absent from the target are dropped.
      for (int index = 0; index < sourceColumns.Length; index++) {
        if (TableHelper.FindColumnIndex(targetColumns, sourceColumns[index].GetColumnName(), true) != -1) {
          commonColumns.Add(sourceColumns[index]);
        }
      }

      ItemList2<string> columnNames = new ItemList2<string>();
      ItemList2<int> keyIndexes = new ItemList2<int>();
      for (int index = 0, count = commonColumns.GetCount(); index < count; index++) {
        EvdeFen.Sql.ColumnInfo sourceColumn = commonColumns.Get(index);
        int targetIndex = TableHelper.FindColumnIndex(targetColumns, sourceColumn.GetColumnName(), true);
        EvdeFen.Sql.ColumnInfo targetColumn = targetColumns[targetIndex];
        // Operator precedence groups this as (neither side generated nor hidden) OR source is key
        // OR target is key. A key column is therefore merged even when it is generated or hidden,
        // while any other generated or hidden column is left out.
        if (!sourceColumn.GetIsDbGenerated() && !sourceColumn.GetIsHidden() && !targetColumn.GetIsDbGenerated() && !targetColumn.GetIsHidden() || sourceColumn.GetIsKey() || targetColumn.GetIsKey()) {
          columnNames.Add(sourceColumn.GetColumnName());
          // keyIndexes records positions in columnNames, not in commonColumns, because
          // BuildMergeSql compares them with its own loop index over columnNames. For example,
          // columnNames [id, name] with id matching gives keys [0].
          if (TableHelper.IsMatchColumn(sourceColumn, settings) || TableHelper.IsMatchColumn(targetColumn, settings)) {
            keyIndexes.Add(columnNames.GetCount() - 1);
          }
        }
      }

      int[] keys = new int[keyIndexes.GetCount()];
      for (int index = 0; index < keys.Length; index++) {
        keys[index] = keyIndexes.Get(index);
      }

      string sql = BuildMergeSql(GetQuotedTableName(targetTable), GetQuotedTableName(source), columnNames, keys);
      ExecuteStatement(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0, settings.CommandTimeout);
    }

    /// <summary>
    /// Builds the same MERGE shape as BuildMergeSql, but from explicit lists. Every entry of
    /// columns is inserted; entries also found in keyColumns form the ON clause, and the rest form
    /// UPDATE SET. Table names are shortened to maxTableNameLength before quoting, and the
    /// statement runs through Execute without a command timeout.
    /// </summary>
    override public void MergeTablesByColumns(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target, EvdeFen.Sql.ColumnInfo[] columns, EvdeFen.Sql.ColumnInfo[] keyColumns) {
      string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, maxTableNameLength));
      string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, maxTableNameLength));
      TextBuffer matchCondition = new TextBuffer();
      TextBuffer updateSet = new TextBuffer();
      TextBuffer insertColumns = new TextBuffer();
      TextBuffer insertValues = new TextBuffer();
      foreach (EvdeFen.Sql.ColumnInfo column in columns) {
        string columnName = column.GetColumnName();
        if (insertColumns.GetLength() > 0) {
          insertColumns.Append(",");
        }

        insertColumns.Append(QuoteIdentifier2(columnName));
        if (!(TableHelper.FindColumnIndex(keyColumns, columnName, true) == -1)) {
          if (matchCondition.GetLength() > 0) {
            matchCondition.Append(" AND ");
          }

          matchCondition.Append("A.").Append(QuoteIdentifier2(columnName)).Append("=B.").Append(QuoteIdentifier2(columnName));
        }
        else {
          if (updateSet.GetLength() > 0) {
            updateSet.Append(",");
          }

          updateSet.Append("A.").Append(QuoteIdentifier2(columnName)).Append("=B.").Append(QuoteIdentifier2(columnName));
        }

        if (insertValues.GetLength() > 0) {
          insertValues.Append(",");
        }

        insertValues.Append("B.").Append(QuoteIdentifier2(columnName));
      }

      // When every column is a key, updateSet stays empty and the WHEN MATCHED branch is left out,
      // so matched rows are not changed. Example: columns [id, name] with key [id] give ON
      // (A.id=B.id) WHEN MATCHED THEN UPDATE SET A.name=B.name WHEN NOT MATCHED THEN INSERT
      // (id,name) VALUES (B.id,B.name), with the names quoted.
      string sql = "MERGE " + targetName + " AS A USING " + sourceName + " AS B ON (" + matchCondition.ToString() + ")" + (updateSet.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSet.ToString() : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ");";
      Execute(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
    }

    /// <summary>
    /// Keeps history instead of overwriting rows. Both variants first mark the active target rows
    /// for each incoming key as inactive, then add the new rows. The full variant is chosen when
    /// TrackHistory and UseColumnList are both set. Otherwise BuildSyncSql is used, and its INSERT
    /// is added only when settings.HasOption(4) is false.
    /// </summary>
    override public void MergeTableRows(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target, ConnectionSettings settings) {
      EvdeFen.Sql.SqlTable targetTable = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
      EvdeFen.Sql.SqlTable sourceTable = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(source.GetCatalog()), NormalizeIdentifier(source.GetSchema()), NormalizeIdentifier(source.GetName()));
      string[] keyColumns = settings.KeyColumns;
      // Both names are shortened to maxTableNameLength before quoting, as in MergeTablesByColumns.
      // BuildFullSyncSql does its own shortening from the normalized tables it receives.
      string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(targetTable, maxTableNameLength));
      string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(sourceTable, maxTableNameLength));
      string sql = "";
      if (settings.TrackHistory && settings.UseColumnList) {
        sql = BuildFullSyncSql(targetTable, sourceTable, keyColumns);
      }
      else {
        sql = BuildSyncSql(targetName, sourceName, keyColumns, !settings.HasOption(4));
      }

      ExecuteStatement(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0, settings.CommandTimeout);
    }

    /// <summary>
    /// Produces up to two statements. The UPDATE sets _cdatasync_active to 0 and _cdatasync_end to
    /// the source row's _cdatasync_start on each active target row whose key columns equal those of
    /// a source row. The optional INSERT then copies every source row with SELECT * and no column
    /// list, so source and target need matching column order. Key names are appended as given,
    /// without quoting.
    /// </summary>
    protected internal string BuildSyncSql(string target, string source, string[] keyColumns, bool insertRows) {
      TextBuffer sql = new TextBuffer();
      sql.Append("UPDATE ").Append(target).Append(" SET ").Append(target).Append("._cdatasync_active = 0, ").Append(target).Append("._cdatasync_end = ").Append(source).Append("._cdatasync_start FROM ").Append(source).Append(" WHERE ");
      for (int index = 0; index < keyColumns.Length; index++) {
        if (index != 0) {
          sql.Append(" AND ");
        }

        // Example with the single key id: WHERE T.id = S.id AND T._cdatasync_active = 1; with two
        // keys, the key tests are joined with AND.
        sql.Append(target).Append(".").Append(keyColumns[index]).Append(" = ").Append(source).Append(".").Append(keyColumns[index]);
      }

      sql.Append(" AND ").Append(target).Append("._cdatasync_active = 1;");
      if (insertRows) {
        sql.Append("INSERT INTO ").Append(target).Append(" SELECT * FROM ").Append(source);
      }

      return sql.ToString();
    }

    /// <summary>
    /// Reads the target's columns first, so the INSERT names each target column explicitly and
    /// selects the same names from the source. The UPDATE closes active target rows as in
    /// BuildSyncSql, but with every identifier quoted through QuoteIdentifier.
    /// </summary>
    protected internal string BuildFullSyncSql(EvdeFen.Sql.SqlTable target, EvdeFen.Sql.SqlTable source, string[] keyColumns) {
      EvdeFen.Sql.ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
      string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, maxTableNameLength));
      string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, maxTableNameLength));
      TextBuffer sql = new TextBuffer();
      sql.Append("UPDATE ").Append(targetName).Append(" SET ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 0, ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_end")).Append(" = ").Append(sourceName).Append(".").Append(QuoteIdentifier("_cdatasync_start")).Append(" FROM ").Append(sourceName).Append(" WHERE ");
      for (int index = 0; index < keyColumns.Length; index++) {
        if (index != 0) {
          sql.Append(" AND ");
        }

        sql.Append(targetName).Append(".").Append(QuoteIdentifier(keyColumns[index])).Append(" = ").Append(sourceName).Append(".").Append(QuoteIdentifier(keyColumns[index]));
      }

      sql.Append(" AND ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1;");
      // The column list comes from the target's GetColumns, so every target column must also exist
      // in the source under the same name.
      sql.Append("INSERT INTO ").Append(targetName).Append(" (");
      for (int index = 0; index < columns.Length; index++) {
        sql.Append(QuoteIdentifier(columns[index].GetColumnName()));
        if (index != columns.Length - 1) {
          sql.Append(", ");
        }
        else {
          sql.Append(")");
        }
      }

      sql.Append(" SELECT ");
      for (int index = 0; index < columns.Length; index++) {
        sql.Append("[A].");
        sql.Append(QuoteIdentifier(columns[index].GetColumnName()));
        if (index != columns.Length - 1) {
          sql.Append(", ");
        }
      }

      // The derived table B groups the source by the key columns and keeps max(_cdatasync_start)
      // as T. Joining A to B on the keys and requiring A._cdatasync_start = T keeps only the
      // newest source row per key, and only when that row is active. Example: two source rows for
      // id 5 started at t1 and t2, with t2 later, insert only the t2 row; rows tied at the latest
      // start are all inserted.
      sql.Append(" FROM ").Append(sourceName).Append(" AS [A] ");
      sql.Append("INNER JOIN (SELECT ");
      for (int index = 0; index < keyColumns.Length; index++) {
        if (index != 0) {
          sql.Append(", ");
        }

        sql.Append(QuoteIdentifier(keyColumns[index]));
      }

      sql.Append(", max(").Append(QuoteIdentifier("_cdatasync_start")).Append(") AS [T] FROM ").Append(sourceName).Append(" GROUP BY ");
      for (int index = 0; index < keyColumns.Length; index++) {
        if (index != 0) {
          sql.Append(", ");
        }

        sql.Append(QuoteIdentifier(keyColumns[index]));
      }

      sql.Append(") AS [B] ");
      sql.Append("ON ");
      for (int index = 0; index < keyColumns.Length; index++) {
        if (index != 0) {
          sql.Append(" AND ");
        }

        sql.Append("[A].").Append(QuoteIdentifier(keyColumns[index])).Append(" = [B].").Append(QuoteIdentifier(keyColumns[index]));
      }

      sql.Append(" WHERE [A].").Append(QuoteIdentifier("_cdatasync_start")).Append(" = [B].[T] AND [A].").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1;");
      return sql.ToString();
    }

    /// <summary>
    /// Returns an empty keyword whether or not global is requested. CreateTempTableFrom marks
    /// global temp tables with a '##' name prefix instead.
    /// </summary>
    override public string GetTemporaryKeyword(bool global) {
      return "";
    }

    /// <summary>
    /// Creates and fills the table in one step with SELECT ... INTO, wrapping the given query as a
    /// derived table named sub; options and overwrite are not used. Any failure is rethrown as a
    /// ProviderException that names the table and keeps the original exception as its inner
    /// exception.
    /// </summary>
    override public void CreateTempTable(EvdeFen.Sql.SqlTable table, string query, string options, bool overwrite) {
      string tableName = GetQuotedTableName(table);
      string sql = "SELECT * INTO " + tableName + " FROM (" + query + ") AS sub";
      try {
        Execute(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
      }
      catch (System.Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to create the temp table, table: '" + tableName + "', error: " + StringUtil.GetErrorMessage(ex), ex);
      }
    }

    /// <summary>
    /// Creates an empty copy of source that carries source's primary key. By default the copy is
    /// the global temp table '##' plus the template name, in tempdb, with an empty schema; template
    /// 'orders' gives tempdb table '##orders'. When settings are given and UseGlobalTempTable is
    /// false, the copy takes the template's own name, catalog and schema.
    /// </summary>
    override public EvdeFen.Sql.SqlTable CreateTempTableFrom(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable template, bool forceNew, ConnectionSettings settings) {
      string tempName = "##" + template.GetName();
      string catalog = "tempdb";
      string schema = "";
      if (settings != null && !settings.UseGlobalTempTable) {
        tempName = template.GetName();
        catalog = NormalizeIdentifier(template.GetCatalog());
        schema = NormalizeIdentifier(template.GetSchema());
      }

      // The temp name is normalized like the catalog and schema. The same SqlTable is quoted into
      // the script and returned, so callers address exactly the table the script created.
      EvdeFen.Sql.SqlTable tempTable = new EvdeFen.Sql.SqlTable(catalog, schema, NormalizeIdentifier(tempName));
      TextBuffer script = BuildTempTableScript(source, tempTable, forceNew);
      // Only a non-null settings object supplies a command timeout; with null settings the script
      // runs through plain Execute.
      if (settings != null) {
        ExecuteStatement(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(script.ToString(), null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0, settings.CommandTimeout);
      }
      else {
        Execute(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(script.ToString(), null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
      }
      return tempTable;
    }

    /// <summary>
    /// Runs sp_pkeys with table, owner and qualifier passed as parameters and turns each returned
    /// row into a PrimaryKeyInfo through CreatePrimaryKeyInfo. The reader is closed in the finally
    /// block even when reading throws.
    /// </summary>
    override public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      string sql = "EXEC sp_pkeys @table_name, @table_owner, @table_qualifier; ";
      EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
      parameters.Add(new EvdeFen.Sql.QueryParameter("table_name", table));
      parameters.Add(new EvdeFen.Sql.QueryParameter("table_owner", schema));
      parameters.Add(new EvdeFen.Sql.QueryParameter("table_qualifier", catalog));
      TableReader reader = ExecuteSimpleQuery(sql, parameters);
      ItemList2<EvdeFen.Sql.PrimaryKeyInfo> keys = new ItemList2<EvdeFen.Sql.PrimaryKeyInfo>();
      try {
        while (reader.Advance()) {
          EvdeFen.Sql.PrimaryKeyInfo key = CreatePrimaryKeyInfo(reader);
          keys.Add(key);
        }
      }
      finally {
        if (reader != null) {
          reader.Close();
        }
      }

      return (EvdeFen.Sql.PrimaryKeyInfo[]) keys.ToArray(typeof(EvdeFen.Sql.PrimaryKeyInfo));
    }

    /// <summary>
    /// sp_fkeys is always called with all six parameters. Direction 1 fills only the fktable_*
    /// values, so the rows describe foreign keys declared on the given table. Any other direction
    /// fills the pktable_* values, so the rows describe foreign keys elsewhere that reference it.
    /// ReadForeignKeys turns the reader into the result.
    /// </summary>
    override public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction) {
      string sql = "EXEC sp_fkeys @pktable_name, @pktable_owner, @pktable_qualifier, @fktable_name, @fktable_owner, @fktable_qualifier; ";
      EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
      if (direction == 1) {
        parameters.Add(new EvdeFen.Sql.QueryParameter("pktable_name", null));
        parameters.Add(new EvdeFen.Sql.QueryParameter("pktable_owner", null));
        parameters.Add(new EvdeFen.Sql.QueryParameter("pktable_qualifier", null));
        parameters.Add(new EvdeFen.Sql.QueryParameter("fktable_name", table));
        parameters.Add(new EvdeFen.Sql.QueryParameter("fktable_owner", schema));
        parameters.Add(new EvdeFen.Sql.QueryParameter("fktable_qualifier", catalog));
      }
      else {
        parameters.Add(new EvdeFen.Sql.QueryParameter("pktable_name", table));
        parameters.Add(new EvdeFen.Sql.QueryParameter("pktable_owner", schema));
        parameters.Add(new EvdeFen.Sql.QueryParameter("pktable_qualifier", catalog));
        parameters.Add(new EvdeFen.Sql.QueryParameter("fktable_name", null));
        parameters.Add(new EvdeFen.Sql.QueryParameter("fktable_owner", null));
        parameters.Add(new EvdeFen.Sql.QueryParameter("fktable_qualifier", null));
      }

      TableReader reader = ExecuteSimpleQuery(sql, parameters);
      return ReadForeignKeys(reader, catalog, schema);
    }

    /// <summary>
    /// Casts the base object to CacheTableSynchronizer, which throws InvalidCastException if the
    /// base returns another type. The only change made is that the synchronizer runs without a
    /// transaction.
    /// </summary>
    override protected internal IRowMapper CreateTransferLogger() {
      CacheTableSynchronizer synchronizer = (CacheTableSynchronizer) base.CreateTransferLogger();
      synchronizer.SetTransactional(false);
      return synchronizer;
    }

    /// <summary>
    /// Completes a partly qualified table before the base mapping. If a catalog or a schema is
    /// present, a missing catalog becomes the connection's current database and a missing schema
    /// becomes 'dbo'. A name with neither is passed through untouched. Example: (null, 'sales',
    /// 'orders') becomes (current database, 'sales', 'orders').
    /// </summary>
    override public ColumnDataResult MapRow(EvdeFen.Sql.IResultSet results, EvdeFen.Sql.SqlTable table, ConnectionSettings settings) {
      string catalog = table.GetCatalog();
      string schema = table.GetSchema();
      if (!StringUtil.IsNullOrEmpty(catalog) || !StringUtil.IsNullOrEmpty(schema)) {
        if (StringUtil.IsNullOrEmpty(catalog)) {
          catalog = dbConnection.Database;
        }

        if (StringUtil.IsNullOrEmpty(schema)) {
          schema = "dbo";
        }

        table = new EvdeFen.Sql.SqlTable(catalog, schema, table.GetName());
      }

      return base.MapRow(results, table, settings);
    }

    /// <summary>
    /// Returns a SqlBulkCopyWriter initialized with this object and the settings, or null when
    /// Initialize throws. The failure is only logged, so callers have to check for null.
    /// </summary>
    override public ITableBuilder CreateTableBuilder(ConnectionSettings settings) {
      SqlBulkCopyWriter writer = new SqlBulkCopyWriter();
      try {
        writer.Initialize(this, settings);
        return writer;
      }
      catch (System.Exception ex) {
        Log("Creating the SQLServerBulkCopy is failed. Exception: " + StringUtil.GetErrorMessage(ex), columnLogLevel);
      }

      return null;
    }

    /// <summary>
    /// Locks tables by reading them inside an open transaction, with a single SELECT * ... WHERE 0
    /// = 1 that returns no rows but takes the hinted locks. The locks last until UnlockTables
    /// commits. A null or empty list returns before any state or transaction changes.
    /// </summary>
    override public void LockTables(ItemList2<EvdeFen.Sql.SqlTable> tables, int lockType) {
      if (tables == null || tables.GetCount() == 0) {
        return;
      }

      TextBuffer sql = null;
      string hint;
      // flagOne is tested first, so a lockType carrying both bits gets HOLDLOCK and deleteFlag
      // alone gets TABLOCKX. A lockType with neither bit throws before any SQL is built or any
      // state changes.
      if ((lockType & flagOne) != 0) {
        hint = "HOLDLOCK";
      }
      else if ((lockType & deleteFlag) != 0) {
        hint = "TABLOCKX";
      }
      else {
        throw new ProviderException("SQLServerDataAccess", "The lockType is not supported.");
      }

      // A comma goes between tables, and the WHERE clause follows the last one. For tables a and b
      // with HOLDLOCK the text is SELECT * FROM a WITH (HOLDLOCK),b WITH (HOLDLOCK) WHERE 0 = 1,
      // with the names quoted by GetQuotedTableName.
      for (int index = 0; index < tables.GetCount(); index++) {
        if (sql == null) {
          sql = new TextBuffer();
          sql.Append("SELECT * FROM ");
        }

        sql.Append(GetQuotedTableName(tables.Get(index))).Append(" WITH (").Append(hint).Append(")");
        if (index != tables.GetCount() - 1) {
          sql.Append(",");
        }
        else {
          sql.Append(" WHERE 0 = 1");
        }
      }

      // The old auto-commit value is saved and auto-commit switched off before BeginTransaction,
      // so the SELECT and the locks it takes stay in that transaction until UnlockTables.
      if (sql != null) {
        restoreAutoCommit = GetAutoCommit();
        if (restoreAutoCommit) {
          SetAutoCommit(false);
        }

        BeginTransaction();
        Execute(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql.ToString()), 1), null, 0);
      }
    }

    /// <summary>
    /// Commits the transaction that LockTables began, which releases its locks. Auto-commit is then
    /// reset only when it differs from the value LockTables saved.
    /// </summary>
    override public void UnlockTables() {
      CommitTransaction();
      if (restoreAutoCommit != GetAutoCommit()) {
        SetAutoCommit(restoreAutoCommit);
      }
    }

    /// <summary>
    /// After the base has opened the connection, the edition is queried only when the inherited
    /// shouldOpen flag is set; otherwise serverEdition keeps its previous value.
    /// </summary>
    override protected internal void OpenConnection(bool open) {
      base.OpenConnection(open);
      if (shouldOpen) {
        serverEdition = GetServerEdition();
      }
    }

    override public string ProviderName() {
      return "SQLServer";
    }

    /// <summary>
    /// Loads Microsoft.Data.SqlClient only for that exact provider name; every other name,
    /// including null, loads System.Data.SqlClient. providerVersion and properties are not used.
    /// </summary>
    override protected internal AssemblyLoader CreateDialect(string providerName, string providerVersion, KeyValueMap<string, string> properties) {
      if (StringUtil.AreEqual(providerName, "Microsoft.Data.SqlClient")) {
        return AssemblyLoader.Load("Microsoft.Data.SqlClient");
      }

      return AssemblyLoader.Load("System.Data.SqlClient");
    }

    /// <summary>
    /// Enables both name and type normalization. The nested SqlServerRewriter extends the same
    /// class and is applied to SELECT statements in RewriteQuery.
    /// </summary>
    override protected internal NameAndTypeNormalizer CreateSqlModifier() {
      return new NameAndTypeNormalizer(this, true, true);
    }

    /// <summary>
    /// Builds a TableInfo from one metadata row. When no schema filter was requested, tables in sys
    /// and INFORMATION_SCHEMA, compared case-insensitively, produce null instead of an entry. When
    /// a schema is given, such tables are returned like any other.
    /// </summary>
    override protected internal EvdeFen.Sql.TableInfo CreateTableInfo(TableReader reader, string catalog, string schema, bool includeViews) {
      string catalogName = GetCatalogName2(reader);
      string schemaName = GetSchemaName2(reader);
      EvdeFen.Sql.TableInfo table = new EvdeFen.Sql.TableInfo(catalogName, schemaName, reader.GetString("table_name"), reader.GetString("table_type"), null, null, false, null);
      if (StringUtil.IsNullOrEmpty(schema)) {
        if (StringUtil.EqualsIgnoreCase("sys", table.GetSchemaName()) || StringUtil.EqualsIgnoreCase("INFORMATION_SCHEMA", table.GetSchemaName())) {
          return null;
        }
      }

      return table;
    }

    /// <summary>
    /// Translates lower-case property keys into a SqlClient connection string. 'server' wins over
    /// 'datasource', and 'database' over 'initialcatalog', whenever the first key is present, even
    /// if its value is empty. Values are appended verbatim, and empty optional values are left out.
    /// Example: server db1, database app, user u gives 'Data Source=db1;Initial Catalog=app;User
    /// Id=u;'.
    /// </summary>
    override protected internal string BuildConnectionString(KeyValueMap<string, string> properties) {
      TextBuffer connectionString = new TextBuffer();
      string server = properties.Get("server");
      if (server == null) {
        server = properties.Get("datasource");
      }

      // The server is the only required value; the method throws when it is null or empty, before
      // any other key is read.
      if (StringUtil.IsNullOrEmpty(server)) {
        throw CreateException("You must provide a value for the database to connect to.");
      }

      connectionString.Append("Data Source=").Append(server).Append(";");
      string database = properties.Get("database");
      if (database == null) {
        database = properties.Get("initialcatalog");
      }

      if (!StringUtil.IsNullOrEmpty(database)) {
        connectionString.Append("Initial Catalog=").Append(database).Append(";");
      }

      string integratedSecurity = properties.Get("integratedsecurity");
      if (!StringUtil.IsNullOrEmpty(integratedSecurity)) {
        connectionString.Append("Integrated Security=").Append(integratedSecurity).Append(";");
      }

      string user = properties.Get("user");
      if (user == null) {
        user = properties.Get("userid");
      }

      if (!StringUtil.IsNullOrEmpty(user)) {
        connectionString.Append("User Id=").Append(user).Append(";");
      }

      string password = properties.Get("password");
      if (!StringUtil.IsNullOrEmpty(password)) {
        connectionString.Append("Password=").Append(password).Append(";");
      }

      return connectionString.ToString();
    }

    /// <summary>
    /// Turns one row of the GetColumns query into a ColumnInfo. Catalog, schema and table fall back
    /// to the arguments when the row lacks them, and the type code comes from GetSqlTypeCode
    /// applied to data_type.
    /// </summary>
    override protected internal EvdeFen.Sql.ColumnInfo CreateColumnInfo(TableReader reader, ItemList2<string> primaryKeys, string catalog, string schema, string table) {
      string catalogName = reader.GetString("table_catalog", catalog);
      string schemaName = reader.GetString("table_schema", schema);
      string tableName = reader.GetString("table_name", table);
      string columnName = reader.GetString("column_name");
      string dataTypeName = reader.GetString("data_type");
      bool isIdentity = reader.GetInt("is_identity", 0) > 0;
      bool isComputed = reader.GetInt("IS_COMPUTED") > 0;
      bool isHidden = reader.GetInt("IS_HIDDEN") > 0;
      // A datetime_precision value is present for date and time columns, and it then becomes both
      // size and scale. Otherwise size is numeric_precision, falling back to
      // character_maximum_length and then to 2000. Examples: datetime2(7) gives size 7 and scale
      // 7, decimal(10,2) gives size 10 and scale 2, and nvarchar(50) gives size 50.
      int size = reader.GetInt("datetime_precision", -1);
      int scale = reader.GetInt("numeric_scale");
      if (size > -1) {
        scale = size;
      }
      else {
        size = reader.GetInt("numeric_precision", reader.GetInt("character_maximum_length", 2000));
      }

      int typeCode = GetSqlTypeCode(dataTypeName);
      // The query's IS_KEY is used only when no primary key list was fetched; a non-empty list
      // decides by column name alone.
      bool isKey = reader.GetInt("IS_KEY", 0) == 1;
      if (primaryKeys != null && primaryKeys.GetCount() > 0) {
        isKey = primaryKeys.Contains(columnName);
      }

      // Codes 16 and 23 are what GetSqlTypeCode returns for the varchar and char families. A
      // negative size, such as the character_maximum_length of -1 reported for nvarchar(max),
      // becomes int.MaxValue, so such columns read as unbounded.
      if (typeCode == 16 || typeCode == 23) {
        if (size < 0) {
          size = int.MaxValue;
        }
      }

      // Identity columns are always read-only, whatever ISREADONLY says.
      bool isReadOnly = reader.GetBool("ISREADONLY");
      if (isIdentity) {
        isReadOnly = true;
      }

      string searchable = GetIsSearchable(-99, reader.GetString("data_type"));
      // The extended properties form a flat list of alternating names and values: SystemDataType
      // with the generic name for the code, RealDbDataSourceDataType with the native name, and
      // isSearchable.
      ItemList2<string> extendedProperties = new ItemList2<string>();
      extendedProperties.Add("SystemDataType");
      extendedProperties.Add(RealDbDataAccess.GetTypeNameForCode(typeCode));
      extendedProperties.Add("RealDbDataSourceDataType");
      extendedProperties.Add(dataTypeName);
      extendedProperties.Add("isSearchable");
      extendedProperties.Add(searchable);
      // Code 3 is what GetSqlTypeCode returns for bit. Its size is forced to 1 after the
      // properties are built, so ColumnSizing.GetPrecision receives 1.
      if (typeCode == 3) {
        size = 1;
      }

      // is_nullable is parsed with StringUtil.ParseBool, defaulting to false when the text cannot
      // be read as a bool. The constant arguments 0 and true are the same for every column.
      return new EvdeFen.Sql.ColumnInfo(reader.GetInt("ordinal_position"), catalogName, schemaName, tableName, columnName, typeCode, 0, size, ColumnSizing.GetPrecision(typeCode, size), scale, isComputed, true, isHidden, StringUtil.ParseBool(reader.GetString("is_nullable"), false), isReadOnly, isKey, isIdentity, null, null, extendedProperties);
    }

    /// <summary>
    /// Maps the fixed sp_fkeys result columns. The catalog and schema arguments are not used,
    /// because each row carries its own qualifier and owner for both the key side and the foreign
    /// side.
    /// </summary>
    override protected internal EvdeFen.Sql.ForeignKeyInfo CreateForeignKeyInfo(TableReader reader, string catalog, string schema) {
      return new EvdeFen.Sql.ForeignKeyInfo(reader.GetShort("KEY_SEQ"), reader.GetString("PKTABLE_QUALIFIER"), reader.GetString("PKTABLE_OWNER"), reader.GetString("PKTABLE_NAME"), reader.GetString("PKCOLUMN_NAME"), reader.GetString("FKTABLE_QUALIFIER"), reader.GetString("FKTABLE_OWNER"), reader.GetString("FKTABLE_NAME"), reader.GetString("FKCOLUMN_NAME"), reader.GetString("PK_NAME"), reader.GetString("FK_NAME"), reader.GetInt("DEFERRABILITY"), null);
    }

    /// <summary>
    /// The name is cut at ';' by StripProcedureNumber. The schema falls back to the argument when
    /// specific_schema is missing, while the catalog always comes from the argument.
    /// </summary>
    override protected internal EvdeFen.Sql.SpInfo CreateProcedureInfo(TableReader reader, string catalog, string schema) {
      string name = reader.GetString("specific_name");
      name = StripProcedureNumber(name);
      return new EvdeFen.Sql.SpInfo(catalog, reader.GetString("specific_schema", schema), name, reader.GetString("routine_type"), null, null);
    }

    override protected internal string BuildMaxValueQuery(string columnName, string catalog, string schema, string table) {
      SqlBuilder builder = SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect) SqlServerDialect2.Instance);
      builder.SetBuildOptions(EvdeFen.Sql.RebuildOptions.SQL);
      builder.SetStatement(new EvdeFen.Sql.SqlSelectStatement(builder.GetDialectProcessor()));
      builder.SetLimitOrTop(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1"), null);
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
      EvdeFen.Sql.SqlConstantColumn identityColumn = new EvdeFen.Sql.SqlConstantColumn(columnName, new EvdeFen.Sql.SqlValueExpression("@@IDENTITY"));
      columns.Add(identityColumn);
      builder.SetColumns(columns);
      return builder.Build();
    }

    /// <summary>
    /// xml columns are reported as not searchable; every other type name follows the base rule.
    /// </summary>
    override protected internal string GetIsSearchable(int typeCode, string typeName) {
      if (StringUtil.AreEqual("xml", typeName)) {
        return "false";
      }

      return base.GetIsSearchable(typeCode, typeName);
    }

    /// <summary>
    /// Code 6 is read through ReadValue with storeGmtDateTime, and code 1 through ReadBlob. For
    /// code 17 a TimeSpan from the driver is returned as it is. Any other value under code 17, and
    /// every other code, goes to the base reader.
    /// </summary>
    override protected internal object ReadColumnValue(System.Data.IDataReader reader, int index, int typeCode) {
      if (typeCode == 6) {
        return ReadValue(reader, index, storeGmtDateTime);
      }
      else if (typeCode == 1 || typeCode == 1 || typeCode == 1) {
        return ReadBlob(reader, index);
      }
      else if (typeCode == 17) {
        object value = reader.GetValue(index);
        if (value is System.TimeSpan) {
          return value;
        }
      }

      return base.ReadColumnValue(reader, index, typeCode);
    }

    /// <summary>
    /// Case-insensitive overrides applied before the base mapping; CreateProcedureParameterInfo
    /// calls it. Any name that contains 'hierarchyid' maps to 1, even with extra text around it.
    /// Names not listed here, such as datetime, date or time, are left to the base class.
    /// </summary>
    override protected internal int MapTypeNameToCode(string typeName) {
      if (StringUtil.EqualsIgnoreCase(typeName, "bit")) {
        return 3;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "datetimeoffset")) {
        return 6;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "datetime2")) {
        return 6;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "smalldatetime")) {
        return 6;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "money")) {
        return 7;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "smallmoney")) {
        return 7;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "varbinary")) {
        return 1;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "binary")) {
        return 1;
      }
      else if (StringUtil.Contains(typeName, "hierarchyid", true)) {
        return 1;
      }

      return base.MapTypeNameToCode(typeName);
    }

    /// <summary>
    /// A .NET type whose Name equals 'sqlhierarchyid' under StringUtil.AreEqual maps to 1, like the
    /// hierarchyid type name; every other type goes to the base.
    /// </summary>
    override protected internal int MapTypeToCode(System.Type type) {
      if (StringUtil.AreEqual(type.Name, "sqlhierarchyid")) {
        return 1;
      }

      return base.MapTypeToCode(type);
    }

    override protected internal EvdeFen.Sql.SpParameterInfo CreateProcedureParameterInfo(TableReader reader, string catalog, string schema, string procedureName) {
      string name = reader.GetString("specific_name");
      string schemaName = reader.GetString("specific_schema", schema);
      string parameterName = reader.GetString("parameter_name");
      int typeCode = MapTypeNameToCode(reader.GetString("data_type"));
      int size = reader.GetInt("character_maximum_length", 2000);
      if (typeCode == 17 || typeCode == 6 || typeCode == 5) {
        size = reader.GetInt("datetime_precision", size);
      }
      else if (typeCode == 11 || typeCode == 10 || typeCode == 2 || typeCode == 12 || typeCode == 8 || typeCode == 15 || typeCode == 7 || typeCode == 21) {
        size = reader.GetInt("numeric_precision", size);
      }

      if (typeCode == 3) {
        size = 1;
      }

      int mode = ParseParameterMode(reader.GetString("parameter_mode"));
      return new EvdeFen.Sql.SpParameterInfo(reader.GetInt("ordinal_position"), StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", catalog, schemaName, name, parameterName), catalog, schemaName, name, parameterName, mode, typeCode, size, ColumnSizing.GetPrecision(typeCode, size), reader.GetInt("numeric_scale"), false, false, RealDbDataAccess.GetTypeNameForCode(typeCode), null, null);
    }

    /// <summary>
    /// Maps a native type name, case-insensitively, to the code that CreateColumnInfo uses. Several
    /// families share one code. Every date-time name gives 6. Decimal, numeric and both money types
    /// give 7. Binary, varbinary, image, hierarchyid, geography and timestamp give 1. Any unknown
    /// name, such as xml, falls through to 16, the same code as varchar.
    /// </summary>
    protected internal int GetSqlTypeCode(string typeName) {
      if (StringUtil.EqualsIgnoreCase(typeName, "bit")) {
        return 3;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "datetimeoffset") || StringUtil.EqualsIgnoreCase(typeName, "datetime2") || StringUtil.EqualsIgnoreCase(typeName, "datetime") || StringUtil.EqualsIgnoreCase(typeName, "smalldatetime")) {
        return 6;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "date")) {
        return 5;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "time")) {
        return 17;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "decimal") || StringUtil.EqualsIgnoreCase(typeName, "money") || StringUtil.EqualsIgnoreCase(typeName, "smallmoney") || StringUtil.EqualsIgnoreCase(typeName, "numeric")) {
        return 7;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "varbinary") || StringUtil.EqualsIgnoreCase(typeName, "image")) {
        return 1;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "binary") || StringUtil.EqualsIgnoreCase(typeName, "hierarchyid") || StringUtil.EqualsIgnoreCase(typeName, "geography") || StringUtil.EqualsIgnoreCase(typeName, "timestamp")) {
        return 1;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "bigint")) {
        return 12;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "int")) {
        return 11;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "smallint")) {
        return 10;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "tinyint")) {
        return 2;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "real")) {
        return 15;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "float")) {
        return 8;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "uniqueidentifier")) {
        return 9;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "char") || StringUtil.EqualsIgnoreCase(typeName, "nchar")) {
        return 23;
      }
      else if (StringUtil.EqualsIgnoreCase(typeName, "varchar") || StringUtil.EqualsIgnoreCase(typeName, "nvarchar") || StringUtil.EqualsIgnoreCase(typeName, "text") || StringUtil.EqualsIgnoreCase(typeName, "ntext")) {
        return 16;
      }

      return 16;
    }

    /// <summary>
    /// Boolean parameters are bound as Int32. This matches ConvertValue, which turns bool values
    /// under code 3 into 1 or 0.
    /// </summary>
    override protected internal System.Data.DbType MapDbType(System.Data.DbType type) {
      if (type == System.Data.DbType.Boolean) {
        return System.Data.DbType.Int32;
      }

      return type;
    }

    /// <summary>
    /// Dates are converted by the base first and then range-checked. Code 3 turns a bool into 1 or
    /// 0 and leaves any other value untouched. Code 1 replaces null with SqlBinary.Null and leaves
    /// any other value unconverted. Every other code goes to the base conversion.
    /// </summary>
    override public object ConvertValue(object value, int typeCode, int options) {
      object result = value;
      switch (typeCode) {
        case 27:
        case 5:
        case 6: {
          result = base.ConvertValue(value, typeCode, options);
          if (result is System.DateTime) {
            System.DateTime date = (System.DateTime) result;
            // Values before 1753-01-01 become null when replaceInvalidDates is set. Otherwise they
            // throw.
            if (StringUtil.IsBefore(date, MinDateTime)) {
              if ((options & replaceInvalidDates) > 0) {
                result = null;
                break;
              }
              else {
                throw LocalizedMessages.CreateException("RealDbException", "Data time [{0}] does not fall within the expected range.", value.ToString());
              }
            }
          }

          break;
        }
        case 3: {
          if (value is bool) {
            result = (bool) value ? 1 : 0;
          }

          break;
        }
        case 1: {
          if (value == null) {
            result = System.Data.SqlTypes.SqlBinary.Null;
          }

          break;
        }
        default: {
          result = base.ConvertValue(value, typeCode, options);
          break;
        }
      }

      // A TimeSpan result from any branch is rewritten. With flagFour set it becomes text, so
      // 1:02:03.004 gives '01:02:03.004'. Otherwise it becomes a DateTime on MinDateTime's day
      // plus time.Days days, so 10:30 gives MinDateTime plus 10 h 30 min. The day argument is only
      // valid while Days is between 0 and 30.
      if (result is System.TimeSpan) {
        System.TimeSpan time = (System.TimeSpan) result;
        if ((options & flagFour) > 0) {
          result = string.Format("{0:d2}:{1:d2}:{2:d2}.{3:d3}", time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
        }
        else {
          result = new System.DateTime(1753, 1, time.Days + 1, time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
        }
      }

      return result;
    }

    override protected internal EvdeFen.Sql.TableInfo[] GetTableInfos(string catalog, string schema, bool includeViews) {
      return base.GetTableInfos(catalog, schema, includeViews);
    }

    /// <summary>
    /// Turns a statement tree into T-SQL. Table and column renames become sp_rename calls instead
    /// of ALTER TABLE text. Every other statement is normalized by sqlModifier when one is set,
    /// built with the SqlServerDialect2 builder, then re-parsed and passed to RewriteQuery for
    /// SELECT rewriting and paging.
    /// </summary>
    override public string BuildSqlText(EvdeFen.Sql.SqlStatement statement) {
      if (statement != null && (object) statement is EvdeFen.Sql.SqlAlterTableStatement) {
        EvdeFen.Sql.SqlAlterTableStatement alter = (EvdeFen.Sql.SqlAlterTableStatement) (object) statement;
        if ((object) alter.GetAlterTableAction() is EvdeFen.Sql.ReNameTableAction) {
          EvdeFen.Sql.ReNameTableAction renameTable = (EvdeFen.Sql.ReNameTableAction) (object) alter.GetAlterTableAction();
          // Both names sit inside N'...' literals, so EscapeQuotes doubles any single quote in
          // them. The old name is fully quoted by GetQuotedTableName, while the new name is only
          // normalized, because sp_rename takes a bare new name.
          return StringUtil.Format("EXEC sp_rename N'{0}', N'{1}'", EscapeQuotes(GetQuotedTableName(alter.GetTable())), EscapeQuotes(NormalizeIdentifier(renameTable.GetNameToTable().GetName())));
        }
        else if ((object) alter.GetAlterTableAction() is EvdeFen.Sql.ReNameColumnAction) {
          EvdeFen.Sql.ReNameColumnAction renameColumn = (EvdeFen.Sql.ReNameColumnAction) (object) alter.GetAlterTableAction();
          // The column path is the quoted table followed by the encoded and quoted column name.
          // The third argument, 'COLUMN', tells sp_rename that the object being renamed is a
          // column.
          string columnPath = EscapeQuotes(GetQuotedTableName(alter.GetTable()) + "." + rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(renameColumn.GetSrcColumn().GetColumnName())));
          return StringUtil.Format("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", columnPath, EscapeQuotes(NormalizeIdentifier(renameColumn.GetNameToColumn().GetColumnName())));
        }
      }
      else if (statement != null && (object) statement is EvdeFen.Sql.SqlSelectStatement && ((EvdeFen.Sql.SqlSelectStatement) (object) statement).GetOffset() > 0 && GetServerVersion().Major < 10) {
        throw CreateException("The SQLServer 2005 and below does not support OFFSET keyword.");
      }

      EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(statement);
      if (sqlModifier != null) {
        sqlModifier.Modify(parser);
      }

      EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect) SqlServerDialect2.Instance);
      // rebuildOptions is cloned so that enabling LIMIT and OFFSET here leaves the shared options
      // unchanged for GetQuotedTableName and the paging builder.
      EvdeFen.Sql.RebuildOptions options = rebuildOptions.Clone();
      options.SetUseLimit(true);
      options.SetUseOffset(true);
      builder.SetBuildOptions(options);
      builder.SetStatement(parser.GetStatement());
      string sql = builder.Build();
      return RewriteQuery(EvdeFen.Sql.SqlParser.Parse(sql));
    }

    /// <summary>
    /// Builds the quoted, dotted table reference with the connection dialect and the shared
    /// rebuildOptions. The merge, sync, lock, rename and temp table code all quote table names
    /// through it.
    /// </summary>
    override public string GetQuotedTableName(EvdeFen.Sql.SqlTable table) {
      EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect.GetSqlDialect());
      builder.SetBuildOptions(rebuildOptions);
      return builder.BuildTable(table);
    }

    /// <summary>
    /// For code 16 with useUnicodeString off, the parameter the base just appended, which is the
    /// last in the collection, is switched to SqlDbType.VarChar. The property is set through
    /// reflection, so the call works on whichever SqlClient parameter class CreateDialect loaded.
    /// </summary>
    override protected internal void AddParameter(System.Data.Common.DbCommand command, int ordinal, string name, int typeCode, object value, int direction) {
      base.AddParameter(command, ordinal, name, typeCode, value, direction);
      if (typeCode == 16 && !useUnicodeString) {
        System.Data.Common.DbParameter parameter = command.Parameters[command.Parameters.Count - 1];
        parameter.GetType().GetProperty("SqlDbType").SetValue(parameter, System.Data.SqlDbType.VarChar, null);
      }
    }

    /// <summary>
    /// Lists the native types used for type lookups, each with its code, size limit, create format
    /// and aliases. The server version decides several entries. When the version cannot be read it
    /// stays 0, and the older set is used (image for binary, datetime2 for date and time).
    /// </summary>
    override protected internal ObjectList CreateTypeMap() {
      ObjectList types = new ObjectList();
      int version = 0;
      try {
        version = GetServerVersion().Major;
      }
      catch (System.Exception ex) {
        LogFormat(columnLogLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", StringUtil.GetErrorMessage(ex));
      }

      DataTypeInfo2 nvarcharType = new DataTypeInfo2();
      nvarcharType.NativeName = "nvarchar";
      nvarcharType.TypeCode = 16;
      nvarcharType.MaxSize = 4000;
      nvarcharType.CreateFormat = "nvarchar({0})";
      nvarcharType.CreateParams = "length";
      nvarcharType.GenericName = "VARCHAR";
      nvarcharType.IsPreferred = false;
      nvarcharType.IsFixedScale = true;
      nvarcharType.DefaultPrecision = null;
      nvarcharType.DefaultScale = null;
      nvarcharType.Aliases = new string[] {"nvarchar", "varchar"};
      types.Add(nvarcharType);
      DataTypeInfo2 ncharType = new DataTypeInfo2();
      ncharType.NativeName = "nchar";
      ncharType.TypeCode = 23;
      ncharType.MaxSize = 4000;
      ncharType.CreateFormat = "nchar({0})";
      ncharType.CreateParams = "length";
      ncharType.GenericName = "CHAR";
      ncharType.IsPreferred = false;
      ncharType.IsFixedScale = true;
      ncharType.DefaultPrecision = null;
      ncharType.DefaultScale = null;
      ncharType.Aliases = new string[] {"char", "nchar"};
      types.Add(ncharType);
      // For major versions above 8, the unbounded nvarchar entries are added and marked preferred.
      // The char variant carries SourceTypeCode 16 together with TypeCode 23.
      if (version > 8) {
        DataTypeInfo2 nvarcharMaxType = new DataTypeInfo2();
        nvarcharMaxType.NativeName = "nvarchar";
        nvarcharMaxType.TypeCode = 16;
        nvarcharMaxType.MaxSize = int.MaxValue;
        nvarcharMaxType.CreateFormat = "nvarchar";
        nvarcharMaxType.CreateParams = "max length";
        nvarcharMaxType.GenericName = "VARCHAR";
        nvarcharMaxType.IsPreferred = true;
        nvarcharMaxType.IsFixedScale = true;
        nvarcharMaxType.DefaultPrecision = null;
        nvarcharMaxType.DefaultScale = null;
        nvarcharMaxType.Aliases = new string[] {"nvarchar", "varchar", "char", "nchar"};
        types.Add(nvarcharMaxType);
        DataTypeInfo2 ncharMaxType = new DataTypeInfo2();
        ncharMaxType.NativeName = "nvarchar";
        ncharMaxType.SourceTypeCode = 16;
        ncharMaxType.TypeCode = 23;
        ncharMaxType.MaxSize = int.MaxValue;
        ncharMaxType.CreateFormat = "nvarchar";
        ncharMaxType.CreateParams = "max length";
        ncharMaxType.GenericName = "CHAR";
        ncharMaxType.IsPreferred = true;
        ncharMaxType.IsFixedScale = true;
        ncharMaxType.DefaultPrecision = null;
        ncharMaxType.DefaultScale = null;
        ncharMaxType.Aliases = new string[] {"nvarchar", "varchar", "char", "nchar"};
        types.Add(ncharMaxType);
      }

      DataTypeInfo2 bitType = new DataTypeInfo2();
      bitType.NativeName = "bit";
      bitType.TypeCode = 3;
      bitType.MaxSize = 1;
      bitType.CreateFormat = "bit";
      bitType.CreateParams = null;
      bitType.GenericName = "BIT";
      bitType.IsPreferred = true;
      bitType.IsFixedScale = true;
      bitType.DefaultPrecision = null;
      bitType.DefaultScale = null;
      bitType.Aliases = new string[] {"bit"};
      types.Add(bitType);
      // Newer servers get sized and unbounded binary and varbinary entries, with the unbounded
      // ones preferred. Older servers map both binary generic names to image.
      if (version > 8) {
        DataTypeInfo2 binaryType = new DataTypeInfo2();
        binaryType.NativeName = "binary";
        binaryType.TypeCode = 1;
        binaryType.MaxSize = 8000;
        binaryType.CreateFormat = "binary({0})";
        binaryType.CreateParams = "length";
        binaryType.GenericName = "BINARY";
        binaryType.IsPreferred = false;
        binaryType.IsFixedScale = true;
        binaryType.DefaultPrecision = null;
        binaryType.DefaultScale = null;
        types.Add(binaryType);
        DataTypeInfo2 binaryMaxType = new DataTypeInfo2();
        binaryMaxType.NativeName = "varbinary";
        binaryMaxType.TypeCode = 1;
        binaryMaxType.MaxSize = int.MaxValue;
        binaryMaxType.CreateFormat = "varbinary";
        binaryMaxType.CreateParams = "max length";
        binaryMaxType.GenericName = "BINARY";
        binaryMaxType.IsPreferred = true;
        binaryMaxType.IsFixedScale = true;
        binaryMaxType.DefaultPrecision = null;
        binaryMaxType.DefaultScale = null;
        types.Add(binaryMaxType);
        DataTypeInfo2 varbinaryType = new DataTypeInfo2();
        varbinaryType.NativeName = "varbinary";
        varbinaryType.TypeCode = 1;
        varbinaryType.MaxSize = 4000;
        varbinaryType.CreateFormat = "varbinary({0})";
        varbinaryType.CreateParams = "length";
        varbinaryType.GenericName = "VARBINARY";
        varbinaryType.IsPreferred = false;
        varbinaryType.IsFixedScale = true;
        varbinaryType.DefaultPrecision = null;
        varbinaryType.DefaultScale = null;
        varbinaryType.Aliases = new string[] {"varbinary"};
        types.Add(varbinaryType);
        DataTypeInfo2 varbinaryMaxType = new DataTypeInfo2();
        varbinaryMaxType.NativeName = "varbinary";
        varbinaryMaxType.TypeCode = 1;
        varbinaryMaxType.MaxSize = int.MaxValue;
        varbinaryMaxType.CreateFormat = "varbinary";
        varbinaryMaxType.CreateParams = "max length";
        varbinaryMaxType.GenericName = "VARBINARY";
        varbinaryMaxType.IsPreferred = true;
        varbinaryMaxType.IsFixedScale = true;
        varbinaryMaxType.DefaultPrecision = null;
        varbinaryMaxType.DefaultScale = null;
        varbinaryMaxType.Aliases = new string[] {"varbinary"};
        types.Add(varbinaryMaxType);
      }
      else {
        DataTypeInfo2 imageBinaryType = new DataTypeInfo2();
        imageBinaryType.NativeName = "image";
        imageBinaryType.TypeCode = 1;
        imageBinaryType.MaxSize = int.MaxValue;
        imageBinaryType.CreateFormat = "image";
        imageBinaryType.CreateParams = null;
        imageBinaryType.GenericName = "BINARY";
        imageBinaryType.IsPreferred = true;
        imageBinaryType.IsFixedScale = true;
        imageBinaryType.DefaultPrecision = null;
        imageBinaryType.DefaultScale = null;
        imageBinaryType.Aliases = new string[] {"image"};
        types.Add(imageBinaryType);
        DataTypeInfo2 imageVarbinaryType = new DataTypeInfo2();
        imageVarbinaryType.NativeName = "image";
        imageVarbinaryType.TypeCode = 1;
        imageVarbinaryType.MaxSize = int.MaxValue;
        imageVarbinaryType.CreateFormat = "image";
        imageVarbinaryType.CreateParams = null;
        imageVarbinaryType.GenericName = "VARBINARY";
        imageVarbinaryType.IsPreferred = true;
        imageVarbinaryType.IsFixedScale = true;
        imageVarbinaryType.DefaultPrecision = null;
        imageVarbinaryType.DefaultScale = null;
        imageVarbinaryType.Aliases = new string[] {"image"};
        types.Add(imageVarbinaryType);
      }

      DataTypeInfo2 bigintType = new DataTypeInfo2();
      bigintType.NativeName = "bigint";
      bigintType.TypeCode = 12;
      bigintType.MaxSize = 19;
      bigintType.CreateFormat = "bigint";
      bigintType.CreateParams = null;
      bigintType.GenericName = "BIGINT";
      bigintType.IsPreferred = true;
      bigintType.IsFixedScale = true;
      bigintType.DefaultPrecision = null;
      bigintType.DefaultScale = null;
      types.Add(bigintType);
      DataTypeInfo2 intType = new DataTypeInfo2();
      intType.NativeName = "int";
      intType.TypeCode = 11;
      intType.MaxSize = 10;
      intType.CreateFormat = "int";
      intType.CreateParams = null;
      intType.GenericName = "INTEGER";
      intType.IsPreferred = true;
      intType.IsFixedScale = true;
      intType.DefaultPrecision = null;
      intType.DefaultScale = null;
      types.Add(intType);
      DataTypeInfo2 smallintType = new DataTypeInfo2();
      smallintType.NativeName = "smallint";
      smallintType.TypeCode = 10;
      smallintType.MaxSize = 5;
      smallintType.CreateFormat = "smallint";
      smallintType.CreateParams = null;
      smallintType.GenericName = "SMALLINT";
      smallintType.IsPreferred = true;
      smallintType.IsFixedScale = true;
      smallintType.DefaultPrecision = null;
      smallintType.DefaultScale = null;
      types.Add(smallintType);
      // tinyint carries SourceTypeCode 2, which is GetSqlTypeCode's code for tinyint, and TypeCode
      // 1002 under the generic name UNSIGNED TINYINT.
      DataTypeInfo2 tinyintType = new DataTypeInfo2();
      tinyintType.NativeName = "tinyint";
      tinyintType.SourceTypeCode = 2;
      tinyintType.TypeCode = 1002;
      tinyintType.MaxSize = 5;
      tinyintType.CreateFormat = "tinyint";
      tinyintType.CreateParams = null;
      tinyintType.GenericName = "UNSIGNED TINYINT";
      tinyintType.IsPreferred = true;
      tinyintType.IsFixedScale = true;
      tinyintType.DefaultPrecision = null;
      tinyintType.DefaultScale = null;
      types.Add(tinyintType);
      // float is listed twice: with precision 24 under code 15 and the alias real, and with
      // precision 53 under code 8 and the alias double.
      DataTypeInfo2 realType = new DataTypeInfo2();
      realType.NativeName = "float";
      realType.TypeCode = 15;
      realType.MaxSize = 24;
      realType.CreateFormat = "float({0})";
      realType.CreateParams = "precision";
      realType.GenericName = "FLOAT";
      realType.IsPreferred = true;
      realType.IsFixedScale = true;
      realType.DefaultPrecision = null;
      realType.DefaultScale = null;
      realType.Aliases = new string[] {"float", "real"};
      types.Add(realType);
      DataTypeInfo2 floatType = new DataTypeInfo2();
      floatType.NativeName = "float";
      floatType.TypeCode = 8;
      floatType.MaxSize = 53;
      floatType.CreateFormat = "float({0})";
      floatType.CreateParams = "precision";
      floatType.GenericName = "DOUBLE";
      floatType.IsPreferred = true;
      floatType.IsFixedScale = true;
      floatType.DefaultPrecision = null;
      floatType.DefaultScale = null;
      floatType.Aliases = new string[] {"double", "float"};
      types.Add(floatType);
      // decimal is the only numeric entry with a variable scale. It defaults to precision 38 and
      // scale 0, and it also answers to the names money and numeric.
      DataTypeInfo2 decimalType = new DataTypeInfo2();
      decimalType.NativeName = "decimal";
      decimalType.TypeCode = 7;
      decimalType.MaxSize = 38;
      decimalType.CreateFormat = "decimal({0},{1})";
      decimalType.CreateParams = "precision, scale";
      decimalType.GenericName = "DECIMAL";
      decimalType.IsPreferred = true;
      decimalType.IsFixedScale = false;
      decimalType.DefaultPrecision = "38";
      decimalType.DefaultScale = "0";
      decimalType.Aliases = new string[] {"decimal", "money", "numeric"};
      types.Add(decimalType);
      // Newer servers create native date and time columns; older ones create both through
      // datetime2 with a scale.
      if (version > 8) {
        DataTypeInfo2 dateType = new DataTypeInfo2();
        dateType.NativeName = "date";
        dateType.TypeCode = 5;
        dateType.MaxSize = 3;
        dateType.CreateFormat = "date";
        dateType.CreateParams = null;
        dateType.GenericName = "DATE";
        dateType.IsPreferred = true;
        dateType.IsFixedScale = true;
        dateType.DefaultPrecision = null;
        dateType.DefaultScale = null;
        dateType.Aliases = new string[] {"date"};
        types.Add(dateType);
        DataTypeInfo2 timeType = new DataTypeInfo2();
        timeType.NativeName = "time";
        timeType.TypeCode = 17;
        timeType.MaxSize = 7;
        timeType.CreateFormat = "time({0})";
        timeType.CreateParams = "scale";
        timeType.GenericName = "TIME";
        timeType.IsPreferred = true;
        timeType.IsFixedScale = false;
        timeType.DefaultPrecision = null;
        timeType.DefaultScale = null;
        timeType.Aliases = new string[] {"time"};
        types.Add(timeType);
      }
      else {
        DataTypeInfo2 dateFallbackType = new DataTypeInfo2();
        dateFallbackType.NativeName = "datetime2";
        dateFallbackType.TypeCode = 5;
        dateFallbackType.MaxSize = 7;
        dateFallbackType.CreateFormat = "datetime2({0})";
        dateFallbackType.CreateParams = "scale";
        dateFallbackType.GenericName = "DATE";
        dateFallbackType.IsPreferred = true;
        dateFallbackType.IsFixedScale = false;
        dateFallbackType.DefaultPrecision = null;
        dateFallbackType.DefaultScale = null;
        dateFallbackType.Aliases = new string[] {"date"};
        types.Add(dateFallbackType);
        DataTypeInfo2 timeFallbackType = new DataTypeInfo2();
        timeFallbackType.NativeName = "datetime2";
        timeFallbackType.TypeCode = 17;
        timeFallbackType.MaxSize = 7;
        timeFallbackType.CreateFormat = "datetime2({0})";
        timeFallbackType.CreateParams = "scale";
        timeFallbackType.GenericName = "TIME";
        timeFallbackType.IsPreferred = true;
        timeFallbackType.IsFixedScale = false;
        timeFallbackType.DefaultPrecision = null;
        timeFallbackType.DefaultScale = null;
        timeFallbackType.Aliases = new string[] {"time"};
        types.Add(timeFallbackType);
      }

      // The datetime, datetime2 and smalldatetime names all resolve to datetime2(scale) under code
      // 6. datetimeoffset has its own entry, with code -99 and a fixed datetimeoffset(7).
      DataTypeInfo2 datetimeType = new DataTypeInfo2();
      datetimeType.NativeName = "datetime2";
      datetimeType.TypeCode = 6;
      datetimeType.MaxSize = 7;
      datetimeType.CreateFormat = "datetime2({0})";
      datetimeType.CreateParams = "scale";
      datetimeType.GenericName = "TIMESTAMP";
      datetimeType.IsPreferred = true;
      datetimeType.IsFixedScale = false;
      datetimeType.DefaultPrecision = null;
      datetimeType.DefaultScale = null;
      datetimeType.Aliases = new string[] {"datetime", "datetime2", "smalldatetime"};
      types.Add(datetimeType);
      DataTypeInfo2 datetimeOffsetType = new DataTypeInfo2();
      datetimeOffsetType.NativeName = "datetimeoffset(7)";
      datetimeOffsetType.TypeCode = -99;
      datetimeOffsetType.MaxSize = 7;
      datetimeOffsetType.CreateFormat = "datetimeoffset(7)";
      datetimeOffsetType.CreateParams = null;
      datetimeOffsetType.GenericName = null;
      datetimeOffsetType.IsPreferred = true;
      datetimeOffsetType.IsFixedScale = true;
      datetimeOffsetType.DefaultPrecision = null;
      datetimeOffsetType.DefaultScale = null;
      datetimeOffsetType.Aliases = new string[] {"datetimeoffset"};
      types.Add(datetimeOffsetType);
      DataTypeInfo2 uniqueIdentifierType = new DataTypeInfo2();
      uniqueIdentifierType.NativeName = "uniqueidentifier";
      uniqueIdentifierType.TypeCode = 9;
      uniqueIdentifierType.MaxSize = 16;
      uniqueIdentifierType.CreateFormat = "uniqueidentifier";
      uniqueIdentifierType.CreateParams = null;
      uniqueIdentifierType.GenericName = "UUID";
      uniqueIdentifierType.IsPreferred = false;
      uniqueIdentifierType.IsFixedScale = false;
      uniqueIdentifierType.DefaultPrecision = null;
      uniqueIdentifierType.DefaultScale = null;
      uniqueIdentifierType.Aliases = new string[] {"uniqueidentifier"};
      types.Add(uniqueIdentifierType);
      return types;
    }

    /// <summary>
    /// Returns the primary key column names of a table. It joins sys.index_columns, sys.indexes,
    /// sys.all_columns and INFORMATION_SCHEMA.COLUMNS in the target catalog and keeps only rows of
    /// primary key indexes. Filtering works as in GetColumns: a null argument disables its filter,
    /// and '##' names are looked up in tempdb. The reader is closed in the finally block.
    /// </summary>
    internal override ItemList2<string> GetPrimaryKeyNames(string catalog, string schema, string table) {
      if (table != null && table.StartsWith("##")) {
        catalog = "tempdb";
        schema = null;
      }

      EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
      TextBuffer criteria = new TextBuffer();
      parameters.Add(new EvdeFen.Sql.QueryParameter("TABLE_CATALOG", catalog));
      parameters.Add(new EvdeFen.Sql.QueryParameter("TABLE_SCHEMA", schema));
      parameters.Add(new EvdeFen.Sql.QueryParameter("TABLE_NAME", table));
      criteria.Append(" ");
      if (catalog == null) {
        criteria.Append("@TABLE_CATALOG is null ");
      }
      else {
        criteria.Append("TABLE_CATALOG=@TABLE_CATALOG ");
      }

      criteria.Append(" AND ");
      if (schema == null) {
        criteria.Append("@TABLE_SCHEMA is null ");
      }
      else {
        criteria.Append("TABLE_SCHEMA=@TABLE_SCHEMA ");
      }

      criteria.Append(" AND ");
      if (table == null) {
        criteria.Append("@TABLE_NAME is null ");
      }
      else {
        criteria.Append("TABLE_NAME=@TABLE_NAME ");
      }

      Log(StringUtil.Format("Invoking getPrimaryKeysInternal({0}, {1}, {2})", catalog, schema, table), infoLogLevel);
      string catalogPrefix = StringUtil.IsNullOrEmpty(catalog) ? "" : QuoteIdentifier2(catalog) + ".";
      // The criteria apply through the INFORMATION_SCHEMA join. OBJECT_ID on the name built with
      // QUOTENAME ties each index column to its COLUMNS row, whose catalog, schema and name are
      // then tested.
      string sql = "SELECT c.name as COLUMN_NAME FROM " + catalogPrefix + "sys.index_columns ic WITH (NOLOCK) LEFT JOIN " + catalogPrefix + "sys.indexes i WITH (NOLOCK) ON ic.object_id = i.object_id AND ic.index_id = i.index_id LEFT JOIN " + catalogPrefix + "sys.all_columns c WITH (NOLOCK) ON c.object_id = i.object_id AND c.column_id = ic.column_id LEFT JOIN " + catalogPrefix + "INFORMATION_SCHEMA.COLUMNS sc WITH (NOLOCK) ON ic.object_id = OBJECT_ID(QUOTENAME(sc.TABLE_CATALOG) + '.' + QUOTENAME(sc.TABLE_SCHEMA) + '.' + QUOTENAME(sc.TABLE_NAME)) AND c.name = sc.COLUMN_NAME " + " WHERE " + " i.is_primary_key = 1 AND " + criteria.ToString();
      ItemList2<string> names = new ItemList2<string>();
      TableReader reader = ExecuteSimpleQuery(sql, parameters);
      try {
        while (reader.Advance()) {
          names.Add(reader.GetString("COLUMN_NAME"));
        }
      }
      finally {
        if (reader != null) {
          reader.Close();
        }
      }

      return names;
    }

    /// <summary>
    /// Encodes the identifier with bracket delimiters through EncodeIdentifier, then quotes it with
    /// rebuildOptions. If encoding fails, the raw text is quoted instead.
    /// </summary>
    protected internal string QuoteIdentifier2(string identifier) {
      string encoded = EncodeIdentifier(identifier);
      return rebuildOptions.QuoteIdentifierWithDot(encoded);
    }

    /// <summary>
    /// Case-insensitive match against three provider names; a null or empty name gives false.
    /// </summary>
    public static bool IsSqlServerProvider(string providerName) {
      return !StringUtil.IsNullOrEmpty(providerName) && (StringUtil.EqualsIgnoreCase(providerName, "microsoft sql server") || StringUtil.EqualsIgnoreCase(providerName, "System.Data.SqlClient") || StringUtil.EqualsIgnoreCase(providerName, "Microsoft.Data.SqlClient"));
    }

    /// <summary>
    /// Queries SERVERPROPERTY('Edition') and returns 1 only when the text equals 'SQL Azure'; any
    /// other edition or any error gives 0. Errors while closing the reader are swallowed, so they
    /// cannot replace the result.
    /// </summary>
    private int GetServerEdition() {
      TableReader reader = null;
      try {
        reader = ExecuteSimpleQuery("select convert(varchar(200), serverproperty('Edition')) as [edition];", null);
        reader.Advance();
        string edition = reader.GetString("edition");
        Log("SQLServer edition: " + edition, errorLogLevel);
        if (StringUtil.AreEqual(edition, "SQL Azure")) {
          return 1;
        }
      }
      catch (System.Exception) {
        Log("Unable to get SQLServer edition.", columnLogLevel);
        return 0;
      }
      finally {
        if (reader != null) {
          try {
            reader.Close();
          }
          catch (System.Exception) {
          }
        }
      }

      return 0;
    }

    /// <summary>
    /// Builds the schema list query from an already quoted catalog, or from null. Major version 8
    /// or lower reads sysusers of the current database and never adds the catalog prefix. Newer
    /// servers read sys.schemas, prefixed with the catalog so that another database can be reached.
    /// </summary>
    private string BuildSchemaQuery(string catalog) {
      string excludedSchemas;
      string source;
      string nameColumn;
      if (GetServerVersion().Major <= 8) {
        excludedSchemas = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin'  ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter','public') ";
        source = "sysusers";
        nameColumn = "sysusers.name";
      }
      else {
        excludedSchemas = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin'  ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter') ";
        source = "sys.schemas";
        nameColumn = "sys.schemas.name";
        if (!StringUtil.IsNullOrEmpty(catalog)) {
          source = catalog + "." + source;
          nameColumn = catalog + "." + nameColumn;
        }
      }

      string sql = "select " + nameColumn + " 'TABLE_SCHEMA',";
      // An empty catalog string returns only the listed built-in names, with a null catalog.
      // Otherwise built-in names get a null catalog and all others get a catalog name:
      // PARSENAME(..., 1) strips the brackets from the quoted catalog on newer servers, and
      // DB_NAME() is used when there is no catalog or the server is old. ORDER BY 2, 1 sorts by
      // catalog, then schema.
      if (StringUtil.AreEqual(catalog, "")) {
        sql += "null 'TABLE_CATALOG' ";
      }
      else {
        sql = sql + " CASE WHEN " + nameColumn + "  IN " + excludedSchemas + " THEN null ELSE ";
        if (!StringUtil.IsNullOrEmpty(catalog) && GetServerVersion().Major > 8) {
          sql = sql + "PARSENAME('" + EscapeQuotes(catalog) + "', 1) ";
        }
        else {
          sql += " DB_NAME() ";
        }

        sql += " END 'TABLE_CATALOG' ";
      }

      sql = sql + "   from " + source;
      if (StringUtil.AreEqual(catalog, "")) {
        sql = sql + " where " + nameColumn + " in " + excludedSchemas;
      }

      sql += " order by 2, 1";
      return sql;
    }

    /// <summary>
    /// Builds a T-SQL MERGE with the target aliased A and the source B. A column whose position
    /// appears in keyIndexes joins the ON clause, and every other column goes to UPDATE SET. All
    /// columns are inserted when no match exists. Example: columns [id, name] with keys [0] give ON
    /// (A.id=B.id) ... UPDATE SET A.name=B.name ... INSERT (id,name) VALUES (B.id,B.name), with the
    /// names quoted by QuoteIdentifier2.
    /// </summary>
    private string BuildMergeSql(string target, string source, ItemList2<string> columns, int[] keyIndexes) {
      TextBuffer matchCondition = new TextBuffer();
      TextBuffer updateSet = new TextBuffer();
      TextBuffer insertColumns = new TextBuffer();
      TextBuffer insertValues = new TextBuffer();
      for (int index = 0; index < columns.GetCount(); index++) {
        string column = columns.Get(index);
        if (insertColumns.GetLength() > 0) {
          insertColumns.Append(",");
        }

        insertColumns.Append(QuoteIdentifier2(column));
        bool isKey = false;
        for (int keyIndex = 0; keyIndex < keyIndexes.Length; keyIndex++) {
          if (keyIndexes[keyIndex] == index) {
            isKey = true;
            if (matchCondition.GetLength() > 0) {
              matchCondition.Append(" AND ");
            }

            matchCondition.Append("A.").Append(QuoteIdentifier2(column)).Append("=B.").Append(QuoteIdentifier2(column));
          }
        }

        if (!isKey) {
          if (updateSet.GetLength() > 0) {
            updateSet.Append(",");
          }

          updateSet.Append("A.").Append(QuoteIdentifier2(column)).Append("=B.").Append(QuoteIdentifier2(column));
        }

        if (insertValues.GetLength() > 0) {
          insertValues.Append(",");
        }

        insertValues.Append("B.").Append(QuoteIdentifier2(column));
      }

      // With only key columns the UPDATE branch is left out. The trailing ';' is needed because
      // T-SQL requires a MERGE statement to end with a semicolon.
      return "MERGE " + target + " AS A USING " + source + " AS B ON (" + matchCondition.ToString() + ")" + (updateSet.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSet.ToString() : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ");";
    }

    /// <summary>
    /// Delegates to the SQL dialect with '[' and ']' as delimiters. If the dialect throws, the
    /// failure is logged at columnLogLevel and the identifier is returned unchanged, so callers
    /// still get text to quote.
    /// </summary>
    private string EncodeIdentifier(string identifier) {
      try {
        return dialect.GetSqlDialect().EncodeIdentifier(identifier, "[", "]");
      }
      catch (System.Exception ex) {
        LogFormat(columnLogLevel, "Unable to encode identity '{0}' string. Error: {1}", identifier, ex.Message);
        return identifier;
      }
    }

    /// <summary>
    /// Doubles each single quote so the text can sit inside a T-SQL string literal, turning it's
    /// into it''s. Null and empty strings are returned as they are.
    /// </summary>
    private string EscapeQuotes(string text) {
      if (StringUtil.IsNullOrEmpty(text)) {
        return text;
      }

      TextBuffer builder = new TextBuffer();
      for (int index = 0; index < text.Length; index++) {
        char ch = text[index];
        if (ch == '\'') {
          builder.Append(ch);
        }

        builder.Append(ch);
      }

      return builder.ToString();
    }

    /// <summary>
    /// Cuts a name at its first ';', so 'proc;1' becomes 'proc'. Names without ';', and null or
    /// empty names, are returned unchanged.
    /// </summary>
    private string StripProcedureNumber(string name) {
      if (!StringUtil.IsNullOrEmpty(name)) {
        int separator = name.IndexOf(';');
        if (separator >= 0) {
          name = StringSlicer.Substring(name, 0, separator);
        }
      }

      return name;
    }

    /// <summary>
    /// Only SELECT statements are normalized with PredictTrue and rewritten by SqlServerRewriter:
    /// search becomes CONTAINS, INDEXOF becomes CHARINDEX, and bool constants are converted. Every
    /// statement is then built through BuildPagedQuery, which adds paging when needed.
    /// </summary>
    private string RewriteQuery(EvdeFen.Sql.SqlParser parser) {
      if (parser.GetStatement() != null && (object) parser.GetStatement() is EvdeFen.Sql.SqlSelectStatement) {
        EvdeFen.Sql.NormalizationOptionBuilder options = new EvdeFen.Sql.NormalizationOptionBuilder();
        options.Config(EvdeFen.Sql.NormalizationOptions.PredictTrue, true);
        parser.Normalize(options.Build(), null);
        new SqlServerDataAccess.SqlServerRewriter(this, true, true).Modify(parser);
      }

      return BuildPagedQuery(parser, rebuildOptions, dialect.GetSqlDialect());
    }

    /// <summary>
    /// A query with both a positive limit and a positive offset is wrapped in ROW_NUMBER() instead
    /// of using OFFSET. The ordering moves into the OVER clause, the inner copy loses its ORDER BY,
    /// limit and offset, and the outer query keeps the row window and orders by RowNum.
    /// </summary>
    private string BuildPagedQuery(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.RebuildOptions options, EvdeFen.Sql.Dialect sqlDialect) {
      EvdeFen.Sql.SqlQueryStatement query = parser.GetSelect();
      EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(sqlDialect);
      builder.SetBuildOptions(options);
      if (query != null && query.GetLimit() > 0 && query.GetOffset() > 0) {
        // ROW_NUMBER() needs an ordering, so a paged query without ORDER BY throws.
        if (query.GetOrderBy().Size() <= 0) {
          throw new System.Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
        }

        int offset = query.GetOffset();
        int limit = query.GetLimit();
        query.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, (query.GetLimit() + offset) + ""));
        query.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "" + limit));
        TextBuffer sql = new TextBuffer();
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = query.GetColumns();
        sql.Append("SELECT ").Append(BuildColumnList(columns, "RowConstrainedResult", options)).Append(" FROM (SELECT ROW_NUMBER() OVER (").Append(BuildOrderByClause(query, options)).Append(") AS RowNum, ");
        sql.Append(BuildColumnList(columns, "InnerQueryResult", options)).Append(" FROM ");
        // Cloning leaves query with its ORDER BY, which the OVER clause above already used. The
        // copy is stripped because SQL Server rejects ORDER BY in a derived table without TOP.
        EvdeFen.Sql.SqlQueryStatement inner = (EvdeFen.Sql.SqlQueryStatement) query.Clone();
        inner.SetOrderBy(null);
        inner.SetLimitExpr(null);
        inner.SetOffsetExpr(null);
        sql.Append("(").Append(builder.Build(inner)).Append(") AS InnerQueryResult");
        // The window is 1-based: limit 10 with offset 20 keeps RowNum >= 21 AND RowNum < 31, which
        // is rows 21 to 30.
        sql.Append(") AS RowConstrainedResult WHERE RowNum >= ").Append(offset + 1).Append(" AND RowNum < ").Append(limit + offset + 1).Append(" ORDER BY RowNum");
        return sql.ToString();
      }

      // A query with no limit, or a limit without an offset, is built as it is by the dialect
      // builder.
      return builder.Build(parser.GetStatement());
    }

    /// <summary>
    /// Rebuilds the ORDER BY from each spec's resolved column name, quoted by the options. Example:
    /// a ascending and b descending give 'ORDER BY a ASC ,b DESC '.
    /// </summary>
    private string BuildOrderByClause(EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.RebuildOptions options) {
      string clause = "ORDER BY ";
      for (int index = 0; index < query.GetOrderBy().Size(); index++) {
        string separator = ",";
        EvdeFen.Sql.SqlOrderSpec orderSpec = query.GetOrderBy().Get(index);
        string columnName = options.QuoteIdentifierWithDot(orderSpec.GetResolvedColumnName());
        bool ascending = orderSpec.GetOrder() == EvdeFen.Sql.SortOrder.Asc;
        if (index == 0) {
          separator = "";
        }

        clause = clause + separator + columnName + (ascending ? " ASC " : " DESC ");
      }

      return clause;
    }

    /// <summary>
    /// Lists each select column as alias.columnAlias, both parts quoted, joined with ', '. The
    /// outer select and the ROW_NUMBER select call it with RowConstrainedResult and
    /// InnerQueryResult, so columns are addressed by the aliases the inner query gives them.
    /// </summary>
    private string BuildColumnList(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, string alias, EvdeFen.Sql.RebuildOptions options) {
      TextBuffer list = new TextBuffer();
      foreach (EvdeFen.Sql.SqlColumn column in columns) {
        if (list.GetLength() > 0) {
          list.Append(", ");
        }

        list.Append(options.QuoteIdentifierWithDot(alias)).Append(".").Append(options.QuoteIdentifierWithDot(column.GetAlias()));
      }

      return list.ToString();
    }

    /// <summary>
    /// Maps one sp_pkeys row; KEY_SEQ is the column's position within the key.
    /// </summary>
    private EvdeFen.Sql.PrimaryKeyInfo CreatePrimaryKeyInfo(TableReader reader) {
      return new EvdeFen.Sql.PrimaryKeyInfo(reader.GetShort("KEY_SEQ"), reader.GetString("PK_NAME"), reader.GetString("TABLE_QUALIFIER"), reader.GetString("TABLE_OWNER"), reader.GetString("TABLE_NAME"), reader.GetString("COLUMN_NAME"), null);
    }

    /// <summary>
    /// Generates one T-SQL batch for CreateTempTableFrom. The batch can drop an existing table of
    /// the temp name, then creates an empty copy of the source with SELECT * INTO ... WHERE 1=0. A
    /// cursor over the source's primary key columns builds a comma list of names quoted with
    /// QUOTENAME, which becomes the copy's primary key. Both table names are embedded in N'...'
    /// literals, hence EscapeQuotes.
    /// </summary>
    private TextBuffer BuildTempTableScript(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable tempTable, bool forceNew) {
      string tempName = GetQuotedTableName(tempTable);
      TextBuffer script = new TextBuffer();
      // Older servers cannot declare nvarchar(max), so there the query and key list variables are
      // limited to 4000 characters.
      if (GetServerVersion().Major <= 8) {
        script.Append("DECLARE @column_name nvarchar(255), @query nvarchar(4000), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(4000), @force_new BIT\n");
      }
      else {
        script.Append("DECLARE @column_name nvarchar(255), @query nvarchar(max), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(max), @force_new BIT\n");
      }

      script.Append("SET @table_name = N'").Append(EscapeQuotes(GetQuotedTableName(source))).Append("'\n");
      script.Append("SET @temp_table_name = N'").Append(EscapeQuotes(tempName)).Append("'\n");
      script.Append("SET @force_new = ").Append(forceNew ? "1" : "0").Append("\n");
      script.Append("\n");
      // The drop happens only when forceNew is true and OBJECT_ID finds a user table of that name.
      // Without forceNew, an existing table makes the following SELECT INTO fail.
      script.Append("IF (@force_new = 1) AND (OBJECT_ID(@temp_table_name, 'U') IS NOT NULL)\n");
      script.Append("BEGIN\n");
      script.Append("   SET @query = N'DROP TABLE ' + @temp_table_name\n");
      script.Append("   EXEC sp_executesql @query;\n");
      script.Append("END\n");
      script.Append("\n");
      script.Append("SET @query = N'SELECT * INTO ' + @temp_table_name + ' FROM ' + @table_name + ' WHERE 1=0'\n");
      script.Append("EXEC sp_executesql @query;\n");
      script.Append("\n");
      script.Append("DECLARE contact_cursor CURSOR FOR\n");
      // Key columns come from sysconstraints, sysindexkeys and syscolumns on major version 8 or
      // lower, and from sys.key_constraints of type 'PK' on newer servers.
      if (GetServerVersion().Major <= 8) {
        script.Append("SELECT ccs.COLUMN_NAME FROM\n");
        script.Append("(SELECT c.name as COLUMN_NAME,\n");
        script.Append("CASE WHEN cs.status & 5 = 5 THEN 0\n");
        script.Append("WHEN cs.status & 4 = 4 THEN 0\n");
        script.Append("WHEN cs.status & 3 = 3 THEN 0\n");
        script.Append("WHEN cs.status & 2 = 2 THEN 0\n");
        script.Append("WHEN cs.status & 1 = 1 THEN 1\n");
        script.Append("END AS IS_KEY\n");
        script.Append("FROM sysconstraints cs\n");
        script.Append("INNER JOIN sysindexkeys ik ON cs.id = ik.id\n");
        script.Append("INNER JOIN syscolumns c ON ik.id = c.id AND ik.colid = c.colid\n");
        script.Append("WHERE c.id = OBJECT_ID(@table_name)) AS ccs\n");
        script.Append("WHERE ccs.is_KEY = 1;\n");
      }
      else {
        script.Append("SELECT c.name as COLUMN_NAME FROM sys.key_constraints kc\n");
        script.Append("  INNER JOIN sys.index_columns ic ON kc.parent_object_id = ic.object_id  and kc.unique_index_id = ic.index_id\n");
        script.Append("  INNER JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id WHERE kc.type = 'PK' and c.object_id = OBJECT_ID(@table_name);\n");
      }

      script.Append("\n");
      script.Append("OPEN contact_cursor;\n");
      script.Append("FETCH NEXT FROM contact_cursor\n");
      script.Append("INTO @column_name;\n");
      script.Append("\n");
      // The key list starts as NULL, so the first column is written without a leading comma. Some
      // of the lines below carry no newline; their leading spaces keep the T-SQL tokens apart.
      script.Append("SET @primarykeys = NULL\n");
      script.Append("WHILE @@FETCH_STATUS = 0\n");
      script.Append("BEGIN\n");
      script.Append("  IF @primarykeys IS NULL");
      script.Append("  BEGIN");
      script.Append("    SET @primarykeys = QUOTENAME(@column_name)");
      script.Append("  END");
      script.Append("  ELSE");
      script.Append("  BEGIN");
      script.Append("    SET @primarykeys = @primarykeys + ',' + QUOTENAME(@column_name)");
      script.Append("  END");
      script.Append("  FETCH NEXT FROM contact_cursor\n");
      script.Append("    INTO @column_name;\n");
      script.Append("END\n");
      script.Append("\n");
      script.Append("CLOSE contact_cursor;\n");
      script.Append("DEALLOCATE contact_cursor;");
      // The final statement adds the collected list as PRIMARY KEY, so the copy's key has the
      // source's key columns in cursor order.
      script.Append("SET @query = N'ALTER TABLE ' + @temp_table_name + ' ADD PRIMARY KEY (' + @primarykeys + ')'\n");
      script.Append("EXEC sp_executesql @query;\n");
      return script;
    }

    /// <summary>
    /// Tree visitor that RewriteQuery applies to SELECT statements. Each override either returns a
    /// replacement node or defers to NameAndTypeNormalizer.
    /// </summary>
    internal sealed class SqlServerRewriter : NameAndTypeNormalizer {
      public SqlServerRewriter(RealDbDataAccess dataAccess, bool normalizeNames, bool normalizeTypes) : base(dataAccess, normalizeNames, normalizeTypes) {
      }

      /// <summary>
      /// charindex, in any case, gets its first two arguments swapped. INDEXOF, matched with
      /// AreEqual, becomes CHARINDEX with swapped arguments minus 1, which turns a 1-based position
      /// into a 0-based one. So INDEXOF('abc','b') gives CHARINDEX('b','abc') - 1 = 1, and a
      /// missing value gives 0 - 1 = -1. Both forms read at least two arguments.
      /// </summary>
      override protected EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
        if ((object) column is EvdeFen.Sql.SqlFormulaColumn) {
          EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn) (object) column;
          if (StringUtil.EqualsIgnoreCase(formula.GetColumnName(), "charindex")) {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formula.GetParameters();
            EvdeFen.Sql.SqlExpression first = parameters.Get(0);
            EvdeFen.Sql.SqlExpression second = parameters.Get(1);
            parameters.Set(0, second);
            parameters.Set(1, first);
            return new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters);
          }
          else if (StringUtil.AreEqual(formula.GetColumnName(), "INDEXOF")) {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formula.GetParameters();
            EvdeFen.Sql.SqlExpression first = parameters.Get(0);
            EvdeFen.Sql.SqlExpression second = parameters.Get(1);
            parameters.Set(0, second);
            parameters.Set(1, first);
            EvdeFen.Sql.SqlFormulaColumn charIndex = new EvdeFen.Sql.SqlFormulaColumn("CHARINDEX", formula.GetAlias(), parameters, formula.HasAlias(), formula.GetOverClause());
            return new EvdeFen.Sql.SqlOperationColumn(new EvdeFen.Sql.SqlOperationExpression(EvdeFen.Sql.SqlOperationType.MINUS, charIndex, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1")));
          }
        }

        return column;
      }

      /// <summary>
      /// Tries the search-to-CONTAINS rewrite first. RewriteSearchCriteria returns its own argument
      /// when nothing changed, so the identity test passes unchanged nodes on to the base visitor.
      /// </summary>
      override protected EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode node) {
        EvdeFen.Sql.SqlConditionNode rewritten = null;
        if ((object) node is EvdeFen.Sql.SqlCriteria) {
          rewritten = RewriteSearchCriteria((EvdeFen.Sql.SqlCriteria) (object) node);
        }

        if (rewritten != null && (object) rewritten != (object) node) {
          return rewritten;
        }

        return base.Visit(node);
      }

      /// <summary>
      /// Evaluates constant, non-parameter values. When typeMapper maps the value's type to the
      /// DbType for code 11 and the value's data type is 3, the value is read as a bool and
      /// converted by typeMapper.ConvertValue. The replaceInvalidDates option is passed when the
      /// replaceinvaliddateswithnull connection property is true. In this class, MapDbType maps
      /// Boolean to Int32.
      /// </summary>
      override protected EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression expression) {
        if ((object) expression is EvdeFen.Sql.SqlValueExpression) {
          EvdeFen.Sql.SqlValueExpression valueExpression = (EvdeFen.Sql.SqlValueExpression) (object) expression;
          if (valueExpression.IsEvaluatable() && !valueExpression.IsParameter()) {
            object boolValue = null;
            EvdeFen.Sql.SqlValue value = valueExpression.Evaluate();
            System.Data.DbType dbType = typeMapper.MapDbType(ProviderHelpers.ToDbTypeFromCode(value.GetDataType()));
            if (dbType == ProviderHelpers.ToDbTypeFromCode(11) && value.GetDataType() == 3) {
              boolValue = value.GetValueAsBool(false);
              int options = 0;
              if (StringUtil.ParseBool(typeMapper.GetConnectionProperty("replaceinvaliddateswithnull"), false)) {
                options = RealDbDataAccess.replaceInvalidDates;
              }

              object converted = typeMapper.ConvertValue(boolValue, (int) ProviderHelpers.ToDbTypeFromCode(value.GetDataType()), options);
              return new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue((int) dbType, converted, null));
            }
          }
        }
        else if ((object) expression is EvdeFen.Sql.SqlFormulaColumn) {
          EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn) (object) expression;
          if (StringUtil.AreEqual(formula.GetColumnName(), "INDEXOF")) {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formula.GetParameters();
            EvdeFen.Sql.SqlExpression first = parameters.Get(0);
            EvdeFen.Sql.SqlExpression second = parameters.Get(1);
            parameters.Set(0, second);
            parameters.Set(1, first);
            EvdeFen.Sql.SqlFormulaColumn charIndex = new EvdeFen.Sql.SqlFormulaColumn("CHARINDEX", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
            return new EvdeFen.Sql.SqlOperationExpression(EvdeFen.Sql.SqlOperationType.MINUS, charIndex, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1"));
          }
        }

        return base.Visit(expression);
      }

      /// <summary>
      /// Turns a search(...) formula, in any case, into CONTAINS with grouped parameters and the
      /// same OVER clause, keeping an alias only when one was set. For any other function it
      /// returns null, which RewriteSearchCriteria reads as not rewritten.
      /// </summary>
      private EvdeFen.Sql.SqlFormulaColumn ToContainsFunction(EvdeFen.Sql.SqlFormulaColumn formula) {
        if (StringUtil.EqualsIgnoreCase(formula.GetColumnName(), "search")) {
          if (formula.HasAlias()) {
            return new EvdeFen.Sql.SqlFormulaColumn("CONTAINS", formula.GetAlias(), GroupSearchParameters(formula.GetParameters()), formula.GetOverClause());
          }

          return new EvdeFen.Sql.SqlFormulaColumn("CONTAINS", GroupSearchParameters(formula.GetParameters()), formula.GetOverClause());
        }

        return null;
      }

      /// <summary>
      /// With more than two parameters, all but the last are packed into one expression list, so
      /// CONTAINS gets a column list and a search term: search(a, b, 'x') becomes CONTAINS of the
      /// list (a, b) and 'x'. Two or fewer parameters are returned unchanged.
      /// </summary>
      private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> GroupSearchParameters(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters) {
        if (parameters != null && parameters.Size() > 2) {
          int count = parameters.Size();
          EvdeFen.Sql.SqlExpression[] items = new EvdeFen.Sql.SqlExpression[count - 1];
          for (int index = 0; index < count - 1; index++) {
            items[index] = parameters.Get(index);
          }

          return new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>() {(EvdeFen.Sql.SqlExpression) new EvdeFen.Sql.SqlExpressionList(items), parameters.Get(count - 1)};
        }

        return parameters;
      }

      /// <summary>
      /// Rewrites a comparison in which either side is a search() call. If the other side is a
      /// boolean literal, the operator becomes the custom 'PREDICT TRUE', and a false literal wraps
      /// the result in NOT, so search(col, 'x') = false becomes NOT of the CONTAINS criterion. The
      /// left side is examined after the right, so its boolean settings win when both apply. When
      /// nothing is rewritten, the original criteria object is returned.
      /// </summary>
      private EvdeFen.Sql.SqlConditionNode RewriteSearchCriteria(EvdeFen.Sql.SqlCriteria criteria) {
        EvdeFen.Sql.SqlCriteria original = criteria;
        EvdeFen.Sql.SqlExpression right = criteria.GetRight();
        EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
        bool rightRewritten = false;
        bool leftRewritten = false;
        bool negate = false;
        string customOp = original.GetCustomOp();
        if ((object) right is EvdeFen.Sql.SqlFormulaColumn) {
          right = ToContainsFunction((EvdeFen.Sql.SqlFormulaColumn) (object) right);
          rightRewritten = right != null;
          if (rightRewritten && (object) left is EvdeFen.Sql.SqlValueExpression) {
            EvdeFen.Sql.SqlValue leftValue = left.Evaluate();
            if (leftValue.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN) {
              customOp = "PREDICT TRUE";
              negate = !leftValue.GetValueAsBool(false);
            }
          }
        }

        if ((object) left is EvdeFen.Sql.SqlFormulaColumn) {
          left = ToContainsFunction((EvdeFen.Sql.SqlFormulaColumn) (object) left);
          leftRewritten = left != null;
          if (leftRewritten && (object) right is EvdeFen.Sql.SqlValueExpression) {
            EvdeFen.Sql.SqlValue rightValue = right.Evaluate();
            if (rightValue.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN) {
              customOp = "PREDICT TRUE";
              negate = !rightValue.GetValueAsBool(false);
            }
          }
        }

        EvdeFen.Sql.SqlConditionNode result = null;
        // Each rewritten side replaces its original, and an untouched side is taken from the
        // original criteria; the operator and escape are always kept.
        if (rightRewritten & leftRewritten) {
          result = new EvdeFen.Sql.SqlCriteria(left, original.GetOperator(), customOp, right, original.GetEscape());
        }
        else if (rightRewritten) {
          result = new EvdeFen.Sql.SqlCriteria(original.GetLeft(), original.GetOperator(), customOp, right, original.GetEscape());
        }
        else if (leftRewritten) {
          result = new EvdeFen.Sql.SqlCriteria(left, original.GetOperator(), customOp, original.GetRight(), original.GetEscape());
        }

        if (negate && result != null) {
          return new EvdeFen.Sql.SqlConditionNot(result);
        }
        else if (negate) {
          return new EvdeFen.Sql.SqlConditionNot(criteria);
        }

        if (result != null) {
          return result;
        }

        return criteria;
      }
    }
  }
}
