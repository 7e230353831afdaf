/*
 * Adapts the shared change-capture data access layer to a driver that describes itself through
 * system tables such as sys_catalogs, sys_tables, sys_tabletypes and SYS_SQLINFO. Initialize reads
 * the capability rows and caches the table and view type names, and GetTables later uses those
 * cached names as its default type filter, so catalog browsing depends on Initialize having run on
 * the current connection. ReadColumnMetadata turns an ADO.NET schema table into MetaInfo entries,
 * and CreateDataTypeMap supplies a fixed type table plus one optional extra type. The write path
 * adjusts result-mapping options, replaces history-style tables, creates and merges temp tables
 * through MERGE statements, and builds parameterized UPSERT commands. A small subclass fixes the
 * provider and data access names and forces one capability flag after initialization.
 */
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace ODataProvider
{
	/// <summary>
	/// The CData OData adapter data access implementation.
	/// </summary>
  partial class DriverDataAccess : ChangeCaptureAccess, IResultMapper
  {
    //cache the temporary tables as including "sys_tabletypes" spends some time
    private string[] mTempTables;
    /// <summary>
    /// Names of the table types whose kind is VIEW, kept alongside mTempTables for the TABLE kind;
    /// both stay null unless cacheTempTablesAndViews finds at least one TABLE or VIEW row, and
    /// Disconnect resets them to null.
    /// </summary>
    private string[] mTempViews;

    public DriverDataAccess(IDataConnection conn) : base(conn)
    {
    }

    /// <summary>
    /// Order matters here: the base initialization runs first, then the defaults from
    /// GetCapabilities are overlaid with the SYS_SQLINFO rows, and only then is the table type
    /// cache filled; the subclass override relies on running after all three.
    /// </summary>
    protected internal override void Initialize(bool checkTableTypes)
    {
      base.Initialize(checkTableTypes);
      mCapabilities = RetrieveCapabilities(GetCapabilities());
      cacheTempTablesAndViews();
    }

    /// <summary>
    /// Clearing the cached type names means that until Initialize runs again, GetTables passes null
    /// type filters and so returns unfiltered rows from both of its lookups.
    /// </summary>
    public override void Disconnect()
    {
      base.Disconnect();
      this.mTempViews = null;
      mTempTables = null;
    }

    /// <summary>
    /// Starts from the base defaults and marks the alternative merge implementation as available;
    /// RetrieveCapabilities builds on the object this returns.
    /// </summary>
    public override ConnectionOptions GetCapabilities()
    {
      ConnectionOptions result = base.GetCapabilities();
      result.hasAlternativeMergeImpl = true;
      return result;
    }

    public override string GetDataAccessName()
    {
      return "CDATADriverDataAccess";
    }

    /// <summary>
    /// The alias renames the CatalogName column to TABLE_CATALOG, which is the column name the
    /// result carries when it is handed to WrapGetCatalogs.
    /// </summary>
    public override CatalogInfo[] GetCatalogs()
    {
      CheckConnection();
      return WrapGetCatalogs(ExecuteQuery("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null));
    }

    public override SchemaInfo[] GetSchemas(string catalog)
    {
      CheckConnection();
      // Logged at detailed verbosity, while GetColumns below logs at information level, so column
      // lookups show up at a lower verbosity setting.
      LogMessage(StringUtil.Format("Invoking getSchemas({0})", new string[] { catalog }), VerbosityDetailed);
      return WrapGetSchemas(catalog);
    }

    public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
    {
      CheckConnection();
      LogMessage(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), VerbosityInformation);
      return WrapGetColumns(catalog, schema, table);
    }

    public override TableInfo[] GetTables(String catalog, String schema, String table, String[] types)
    {
      // The type list is formatted only when the Verbosity property string equals the detailed
      // level number exactly; for types {"TABLE","VIEW"} the log shows "{TABLE, VIEW}", and a null
      // or empty array logs an empty string.
      if (StringUtil.AreEqual(StringUtil.FromInt(VerbosityDetailed), connection.GetConnectionProperty("Verbosity")))
      {
        StringBuilder sb = new StringBuilder();
        if (types != null && types.Length > 0)
        {
          sb.Append("{").Append(types[0]);
          for (int i = 1; i < types.Length; i++)
          {
            sb.Append(", ").Append(types[i]);
          }
          sb.Append("}");
        }
        LogMessage(StringUtil.Format("Invoking getTables({0}, {1}, {2})", new string[] { catalog, schema, sb.ToString() }), VerbosityDetailed);
      }

      // The filter is built from whichever of catalog, schema and table are non-null, joined with
      // AND and bound as named parameters; for catalog null, schema "dbo" and table "T" the suffix
      // becomes " WHERE  SchemaName = @schema AND  TableName = @table" with two parameters, and
      // with all three null it stays empty so every row is read.
      StringBuilder tableQuery = new StringBuilder();
      QueryParameterCollection parameters = new QueryParameterCollection();

      if (catalog != null)
      {
        if (tableQuery.Length == 0)
        {
          tableQuery.Append(" WHERE ");
        }
        tableQuery.Append(" CatalogName = @catalog");
        parameters.Add(new QueryParameter("catalog", catalog));
      }
      if (schema != null)
      {
        if (tableQuery.Length == 0)
        {
          tableQuery.Append(" WHERE ");
        }
        else
        {
          tableQuery.Append(" AND ");
        }
        tableQuery.Append(" SchemaName = @schema");
        parameters.Add(new QueryParameter("schema", schema));
      }
      if (table != null)
      {
        if (tableQuery.Length == 0)
        {
          tableQuery.Append(" WHERE ");
        }
        else
        {
          tableQuery.Append(" AND ");
        }
        tableQuery.Append(" TableName = @table");
        parameters.Add(new QueryParameter("table", table));
      }

      // With no caller filter, the same query runs twice, once filtered by the cached TABLE kinds
      // and once by the cached VIEW kinds, and the two lists are combined; if the cache is null
      // each run is unfiltered.
      if (types == null)
      {
        TableInfo[] tables = WrapGetTables("SELECT * FROM sys_tables " + tableQuery, mTempTables, parameters);
        TableInfo[] views = WrapGetTables("SELECT * FROM sys_tables " + tableQuery, mTempViews, parameters);
        return combineTables(tables, views);
      }
      else
      {
        // Caller-supplied types are matched exactly against the TableType column of each row in
        // ReadTables.
        return WrapGetTables("SELECT * FROM sys_tables " + tableQuery, types, parameters);
      }
    }

    public override PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String table)
    {
      CheckConnection();
      LogMessage(StringUtil.Format("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] { catalog, schema, table }), VerbosityDetailed);
      return WrapGetPrimaryKeys(catalog, schema, table);
    }

    public override ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int asImported)
    {
      CheckConnection();
      // The integer flag is turned into text by string concatenation so it can sit in the string
      // array the formatter takes.
      LogMessage(StringUtil.Format("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] { catalog, schema, table, asImported + "" }), VerbosityDetailed);
      return ImportForeignKeys(catalog, schema, table, asImported);
    }

    /// <summary>
    /// A non-blank "providername" connection property overrides the fixed default name; with no
    /// connection or a blank property the default is returned.
    /// </summary>
    public override string GetProviderName()
    {
      if (connection != null)
      {
        string tmpname = connection.GetConnectionProperty("providername");
        if (!StringUtil.IsNullOrWhiteSpace(tmpname))
        {
          return tmpname;
        }
      }
      return "CDataDriver";
    }

    protected internal override string GetConnectionOptions(KeyValueMap<string, string> providerProperties)
    {
      return null;
    }

    /// <summary>
    /// Only the product name is used to build the result; the version and provider properties are
    /// ignored.
    /// </summary>
    protected internal override ProviderResult ParseObjectName(string productName, string productVersion, KeyValueMap<string, string> providerProperties)
    {
      return ProviderResult.CreateAnsi(productName);
    }

    protected internal override SqlNameNormalizer CreateSqlDialect()
    {
      return new SqlNameNormalizer(this, true, true);
    }

    /// <summary>
    /// Produces one MetaInfo per field of the reader, taking row i of the schema table as the
    /// description of field i.
    /// </summary>
    protected internal override ItemList2<MetaInfo> ReadColumnMetadata(IDataReader rowSet, SqlStatement statement)
    {
      DataTable metadata = rowSet.GetSchemaTable();
      int attributeCount = rowSet.FieldCount;
      ItemList2<MetaInfo> metaInfos = new ItemList2<MetaInfo>();
      for (int i = 0; i < attributeCount; i++)
      {
        int index = i;

        DataRow info = metadata.Rows[index];
        string catalog = null;
        // Reading a column that the schema table does not have makes the DataRow indexer throw, so
        // the catalog stays null when BaseCatalogName is absent.
        try
        {
          catalog = info["BaseCatalogName"] as string;
        }
        catch (Exception)
        {
        }
        string schema = info["BaseSchemaName"] as string;
        string tableName = null, baseTable = null;
       
        // The parsed statement is used for table names only when it lists exactly as many columns
        // as the reader has fields, so that statement column i lines up with field i; its name
        // becomes tableName and its alias becomes baseTable.
        if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == attributeCount)
        {
          SqlTable column = GetColumn(statement, i);
          if (column != null)
          {
            tableName = column.GetName();
            baseTable = column.GetAlias();
          }
        }
        // Falls back to the schema table, trying BaseTableName and then TableName, and in this
        // case the base table is the same as the table name.
        if (tableName == null)
        {
          try
          {
            tableName = info["BaseTableName"] as string;
          }
          catch
          {
            try
            {
              tableName = info["TableName"] as string;
            }
            catch { }
          }
          baseTable = tableName;
        }

        string colName = info["ColumnName"] as string;

        bool isPrimaryKey = false;
        // IsKey is read only when the schema table has that column, and an unreadable value counts
        // as not a key.
        isPrimaryKey = (metadata.Columns.IndexOf("IsKey") > -1 ? NaiveBooleanValue(info["IsKey"], false) : false);

        //CData drivers use a CompactDataType to get better insight into
        // the type, but getting the int value for the type.
        int sqlType = 16;
        // The type code is chosen in three steps: when DataType is DBNull, DataTypeName is mapped
        // through GetDataType, or 16 is kept when that is DBNull too; otherwise the
        // CompactDataType string is parsed with 16 as the fallback.
        if (System.DBNull.Value.Equals(info["DataType"]))
        {
          if (System.DBNull.Value.Equals(info["DataTypeName"]))
          {
            sqlType = 16;
          }
          else
          {
            sqlType = GetDataType((string)info["DataTypeName"]);
          }
        }
        else
        {
          sqlType = StringUtil.NaiveIntParse((string)info["CompactDataType"], 16);
        }

        ItemList2<string> props = new ItemList2<string>();

        {
          // The extra properties are a flat key/value list, here the pair "SystemDataType" and the
          // EDM type name for the code.
          string tn = EdmTypeMapper.GetTypeName(sqlType);

          // Override the typeName for uuids so they are recognized.
          if (sqlType == 9)
          {
            tn = "UUID";
          }

          props.Add("SystemDataType");
          props.Add(tn);
        }

        // Optional schema columns are read only when present and default to 0 or false;
        // nullability defaults to the opposite of the key flag, so with IsKey true and no
        // IsNullable column the field is reported as not nullable.
        metaInfos.Add(new MetaInfo(
            (metadata.Columns.IndexOf("Ordinal") > -1) ? NaiveIntValue(info["Ordinal"], index) : index,
            catalog,
            schema,
            tableName,
            baseTable,
            colName,
            colName,
            sqlType,
            0,
            (metadata.Columns.IndexOf("ColumnSize") > -1) ? NaiveIntValue(info["ColumnSize"], 0) : 0,
            (metadata.Columns.IndexOf("NumericPrecision") > -1) ? NaiveIntValue(info["NumericPrecision"], 0) : 0,
            (metadata.Columns.IndexOf("NumericScale") > -1) ? NaiveIntValue(info["NumericScale"], 0) : 0,
            false,
            false,
            false,
            (metadata.Columns.IndexOf("IsNullable") > -1) ? NaiveBooleanValue(info["IsNullable"], !isPrimaryKey) : !isPrimaryKey,
            (metadata.Columns.IndexOf("IsReadOnly") > -1) ? NaiveBooleanValue(info["IsReadOnly"], false) : false,
            isPrimaryKey,
            (metadata.Columns.IndexOf("IsAutoIncrement") > -1) ? NaiveBooleanValue(info["IsAutoIncrement"], false) : false,
            null, null,
            props));
      }
      return metaInfos;
    }

    /// <summary>
    /// Adjustments are made on the result of options.Copy(), and the requested transaction mode is
    /// read back from the original options when it is kept.
    /// </summary>
    public override ValueBuffer MapResult(IResultSet data, SqlTable upsertTable, CacheOptions options)
    {
      CacheOptions reqCopy = options.Copy();

      // The backup manager is switched off, with an information log, when option 1 is present and
      // enabled but capability 6 is missing.
      if (reqCopy.HasOption(1) && reqCopy.IsEnabled(1) && reqCopy.BackupManager != 0 && !HasCapability(6))
      {
        reqCopy.BackupManager = 0;
        LogInternal(VerbosityInformation, (ILogModule)LogModules.Default.Get(GetLogSource()), "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and rename table capabilities.", Array.Empty<object>());
      }
      // Only modes above 1 check option 2 against capability 7 and settle the transaction mode;
      // transactions are kept only if SYS_SQLINFO reported support_transaction as YES, otherwise
      // the mode is set to 0.
      if (reqCopy.Mode > 1)
      {
        if (reqCopy.HasOption(2) && reqCopy.IsRequested(1) && reqCopy.BackupManager != 0 && !HasCapability(7))
        {
          reqCopy.BackupManager = 0;
          LogInternal(VerbosityInformation, (ILogModule)LogModules.Default.Get(GetLogSource()), "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.", Array.Empty<object>());
        }
        if (mCapabilities.txSupport)
        {
          reqCopy.TransactionMode = options.TransactionMode;
        }
        else
        {
          reqCopy.TransactionMode = 0;
        }
      }
      return base.MapResult(data, upsertTable, reqCopy);
    }

    /// <summary>
    /// Works in two statements: first the active target rows that have a matching key in the source
    /// are closed, then, unless option 4 is set, every source row is appended. Because the update
    /// runs first, only rows already in the target are candidates for closing.
    /// </summary>
    public override void ReplaceTable(SqlTable sourceTable, SqlTable targetTable, CacheOptions options)
    {
      //update table set _cdatasync_active = FALSE
      // ,_cdatasync_end = (select _cdatasync_start From table where table.keycol0 = srcAlias.keycol0 ...)
      // where srcAlias._cdatasync_active = TRUE
      // and table.keycol0 = (select keycol0 from table where table.keycol0 = srcAlias.keycol0 ...)
      string[] keyCols = options.KeyColumns;
      // Both tables are qualified with the current naming context and wrapped before being placed
      // in the SQL text.
      string targetName = GetWrappedName(QualifyTable(targetTable, mNamingContext));
      string sourceName = GetWrappedName(QualifyTable(sourceTable, mNamingContext));
      string updateQuery = GetEndDatesUpdateStatement(targetName, sourceName, keyCols);
      // The statement is executed as raw SQL with an UNKNOWN statement type, and any rows it
      // returns are not read here.
      ExecuteQuery(new SQLQuery(new SqlParser(updateQuery, null, StatementType.UNKNOWN), 1), null, 0);

      if (!options.HasOption(4))
      {
        //insert into table select * from srcAlias
        string insertQuery = GetNewRowsUpdateStatement(targetName, sourceName);
        ExecuteQuery(new SQLQuery(new SqlParser(insertQuery, null, StatementType.UNKNOWN), 1), null, 0);
      }
    }

    /// <summary>
    /// Constructs the query that closes the active rows of the target table
    /// which have a matching row in the source table.
    /// </summary>
    /// <param name="targetTable"> Target Table </param>
    /// <param name="sourceTable"> Source Table </param>
    /// <param name="keys"> Array containing names of key columns </param>
    /// <returns> Query to update end dates of the matching active rows in the target. </returns>
    private string GetEndDatesUpdateStatement(string targetTable, string sourceTable, string[] keys)
    {
      // For keys ["id"], target T and source S this yields "UPDATE T SET _cdatasync_active =
      // false, _cdatasync_end = ( SELECT _cdatasync_start FROM S WHERE S.id = T.id) WHERE
      // T._cdatasync_active = true AND T.id = ( SELECT id FROM S WHERE S.id = T.id)"; key names
      // are appended as given, without wrapping.
      StringBuilder query = new StringBuilder();
      query.Append("UPDATE ").Append(targetTable).Append(" SET _cdatasync_active = false" + ", _cdatasync_end = ( SELECT _cdatasync_start FROM ").Append(sourceTable).Append(" WHERE ");
      for (int i = 0; i < keys.Length; i++)
      {
        if (i != 0)
        {
          query.Append(" AND ");
        }
        query.Append(sourceTable).Append(".").Append(keys[i]).Append(" = ").Append(targetTable).Append(".").Append(keys[i]);
      }

      query.Append(") WHERE ").Append(targetTable).Append("._cdatasync_active = true AND ");
      for (int i = 0; i < keys.Length; i++)
      {
        if (i != 0)
        {
          query.Append(" AND ");
        }
        query.Append(targetTable).Append(".").Append(keys[i]).Append(" = ( SELECT ").Append(keys[i]).Append(" FROM ").Append(sourceTable).Append(" WHERE ").Append(sourceTable).Append(".").Append(keys[i]).Append(" = ").Append(targetTable).Append(".").Append(keys[i]).Append(")");
      }

      return query.ToString();
    }

    /// <summary>
    /// SELECT * with no column list relies on the source and target having the same columns in the
    /// same order.
    /// </summary>
    private string GetNewRowsUpdateStatement(string targetTable, string sourceTable)
    {
      return "INSERT INTO " + targetTable + " SELECT * FROM " + sourceTable;
    }

    /// <summary>
    /// The temp table's name, catalog and schema are each passed through EnsureTempTableName;
    /// MergeTempTable applies the same derivation, so passing the same table to both addresses the
    /// same temp table.
    /// </summary>
    public override SqlTable CreateTempTable(SqlTable templateTable, SqlTable schemaTable, bool removeIfExisting, CacheOptions opts)
    {
      string newTableName = EnsureTempTableName(schemaTable.GetName());

      SqlTable tempTable = SqlTable.CreateBuilder(EnsureTempTableName(schemaTable.GetCatalog()), EnsureTempTableName(schemaTable.GetSchema()), newTableName).Build();
      if (removeIfExisting)
      {
        string tName = tempTable.GetFullName();
        // A failed drop is only logged, so creation is still attempted and any clash surfaces as a
        // creation error.
        SqlParser dropQuery = new SqlParser("DROP TABLE IF EXISTS " + Wrap(tName), null, StatementType.UNKNOWN);
        try
        {
          ExecuteQuery(new SQLQuery(dropQuery, 1), null, 0);
        }
        catch (Exception sqlEx)
        {
          LogInternal(VerbosityInformation, "Unable to drop the temp table[{0}], error: {1}", new object[] { tName, StringUtil.ConcatExceptionWithCauses(sqlEx) });
        }
      }

      try
      {
        if (templateTable == null || StringUtil.IsNullOrWhiteSpace(templateTable.GetName()) || tempTable == null || StringUtil.IsNullOrWhiteSpace(tempTable.GetName()))
        {
          throw new Exception("Lack of the original table name or temp table name.");
        }

        // Column definitions come from the template table, while schemaTable supplies only the
        // location and name of the temp table.
        ColumnInfo[] columnInfos = GetColumns(templateTable.GetCatalog(), templateTable.GetSchema(), templateTable.GetName(), null);
        if (columnInfos == null || columnInfos.Length < 1)
        {
          throw new Exception("Lack of the column information.");
        }
        SqlTableHelper2.CreateTableFromColumns(this, tempTable, columnInfos, null, null, opts);
      }
      catch (Exception createTableEx)
      {
        // Every failure in validation, column lookup or creation is rethrown as one provider error
        // naming the temp table and the full exception chain.
        throw ErrorMessages2.CreateError(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] { tempTable == null ? "" : tempTable.GetFullName(), StringUtil.ConcatExceptionWithCauses(createTableEx) });
      }
      return tempTable;
    }

    /// <summary>
    /// Requires named source and target tables; the data is merged from the source, described by
    /// its own column list, into the temp table derived from the target.
    /// </summary>
    public override void MergeTempTable(SqlTable source, SqlTable target, CacheOptions opts)
    {
      if (source == null || StringUtil.IsNullOrWhiteSpace(source.GetName()) || target == null || StringUtil.IsNullOrWhiteSpace(target.GetName()))
      {
        throw ErrorMessages2.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required." });
      }
      ColumnInfo[] columnInfos = null;
      Exception columnInfoEx = null;

      string tempTableName = EnsureTempTableName(target.GetName());
      SqlTable tempTable = SqlTable.CreateBuilder(EnsureTempTableName(target.GetCatalog()), EnsureTempTableName(target.GetSchema()), tempTableName).Build();
      try
      {
        columnInfos = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
      }
      catch (Exception sqlEx)
      {
        columnInfoEx = sqlEx;
      }
      finally
      {
        // The check sits in finally so it raises the error both when GetColumns threw and when it
        // returned no columns; the message carries the exception chain if there was one, otherwise
        // a fixed text.
        if (columnInfos == null || columnInfos.Length == 0)
        {
          string message = "Failed to retrieve the source table schema";
          throw ErrorMessages2.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { source.GetFullName(), GetWrappedName(tempTable), columnInfoEx != null ? StringUtil.ConcatExceptionWithCauses(columnInfoEx) : message });
        }
      }
      try
      {
        SqlTableHelper2.MergeTableData(this, source, columnInfos, tempTable, opts);
      }
      catch (Exception ex)
      {
        throw ErrorMessages2.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { source.GetFullName(), GetWrappedName(tempTable), StringUtil.ConcatExceptionWithCauses(ex) });
      }
    }

    /// <summary>
    /// For columns [id, a] and criteria [id] this builds "MERGE INTO T AS D USING S AS S ON
    /// (D.id=S.id) WHEN MATCHED THEN UPDATE SET D.a=S.a WHEN NOT MATCHED THEN INSERT (id, a) VALUES
    /// (S.id, S.a);" with wrapped names; when every column is a criteria column the WHEN MATCHED
    /// clause is left out.
    /// </summary>
    public override void ExecuteMergeStatement(SqlTable source, SqlTable target, ColumnInfo[] columns, ColumnInfo[] criteriaColumns, CacheOptions opts)
    {
      if (columns == null || columns.Length == 0)
      {
        throw new Exception("Columns of merge statement cannot be null or empty.");
      }
      if (criteriaColumns == null || criteriaColumns.Length == 0)
      {
        throw new Exception("Column criteria of merge statement cannot be null or empty");
      }

      // MERGE INTO target AS D USING source AS S ON (D.x=S.x AND D.y=S.y) WHEN MATCHED THEN UPDATE SET a=S.a,b=S.b WHEN NOT MATCHED THEN INSERT (x,y,a,b) VALUES (S.x,S.y,S.a,S.b)

      ChangeCaptureAccess databaseAccess = this;
      string sourceTableName = databaseAccess.GetWrappedName(source);
      string sourceTableAlias = "S";
      string destinationTableName = databaseAccess.GetWrappedName(target);
      string destinationTableAlias = "D";
      StringBuilder onColumns = new StringBuilder();
      StringBuilder updateColumns = new StringBuilder();
      StringBuilder insertColumnNames = new StringBuilder();
      StringBuilder insertColumnAliases = new StringBuilder();

      for (int i = 0; i < criteriaColumns.Length; i++)
      {
        ColumnInfo criteriaColumn = criteriaColumns[i];
        ColumnInfo originalCriteriaColumn = criteriaColumns[i];
        // The source and destination column names come from the same ColumnInfo, so each column
        // must have the same name in both tables.
        string sourceColumnName = databaseAccess.Wrap(criteriaColumn.GetColumnName());
        string destinationColumnName = databaseAccess.Wrap(originalCriteriaColumn.GetColumnName());
        if (onColumns.Length > 0)
        {
          onColumns.Append(" AND ");
        }
        onColumns.Append(destinationTableAlias).Append(".").Append(destinationColumnName);
        onColumns.Append("=");
        onColumns.Append(sourceTableAlias).Append(".").Append(sourceColumnName);
      }
      for (int i = 0; i < columns.Length; i++)
      {
        ColumnInfo columnInfo = columns[i];
        ColumnInfo originalColumnInfo = columns[i];
        string sourceColumnName = databaseAccess.Wrap(columnInfo.GetColumnName());
        string destinationColumnName = databaseAccess.Wrap(originalColumnInfo.GetColumnName());
        // Criteria columns are only compared in ON and never updated; every column, criteria or
        // not, goes into the INSERT lists.
        if (!ContainsColumn(criteriaColumns, columnInfo))
        {
          if (updateColumns.Length > 0)
          {
            updateColumns.Append(", ");
          }
          updateColumns.Append(destinationTableAlias).Append(".").Append(destinationColumnName);
          updateColumns.Append("=");
          updateColumns.Append(sourceTableAlias).Append(".").Append(sourceColumnName);
        }
        if (insertColumnNames.Length > 0)
        {
          insertColumnNames.Append(", ");
        }
        insertColumnNames.Append(destinationColumnName);
        if (insertColumnAliases.Length > 0)
        {
          insertColumnAliases.Append(", ");
        }
        insertColumnAliases.Append(sourceTableAlias).Append(".").Append(sourceColumnName);
      }
      StringBuilder mergeQuery = new StringBuilder();
      mergeQuery.Append("MERGE INTO ").Append(destinationTableName).Append(" AS ").Append(destinationTableAlias).Append(" USING ").Append(sourceTableName).Append(" AS ").Append(sourceTableAlias).Append(" ON (").Append(onColumns).Append(")").Append((updateColumns.Length > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateColumns : "")).Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(insertColumnNames).Append(")").Append(" VALUES (").Append(insertColumnAliases).Append(");");
      SQLQuery mergeSqlQuery = new SQLQuery(SqlParser.Parse(mergeQuery.ToString()), 1);
      IDataStatement statement = null;
      IResultSet rs = null;
      try
      {
        statement = databaseAccess.CreateStatement(mergeSqlQuery);
        rs = databaseAccess.ExecuteQuery(statement, new QueryParameterCollection(), 0);
      }
      finally
      {
        if (rs != null)
        {
          try
          {
            rs.Close();
          }
          catch (Exception)
          {
          }
        }
        if (statement != null)
        {
          try
          {
            statement.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Matches by column name through StringUtil.AreEqual, returning on the first hit; an empty
    /// array gives false.
    /// </summary>
    public bool ContainsColumn(ColumnInfo[] primaryColumns,ColumnInfo columnInfo)
    {
        string columnInfoName = columnInfo.GetColumnName();
        foreach (ColumnInfo columnInfo2 in primaryColumns)
        {
            if (StringUtil.AreEqual(columnInfoName, columnInfo2.GetColumnName()))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Implements the typing information.
    /// </summary>
    protected internal override ObjectList CreateDataTypeMap()
    {
      // Fourteen fixed mappings are always returned; BINARY and VARBINARY share data type code 1,
      // and DECIMAL is the only one with scale bounds and a two-argument format.
      ObjectList result = new ObjectList();

      // Hard code the types as they should all be supported.
      TypeMapping t1 = new TypeMapping();
      t1.typeName = "VARCHAR";
      t1.dataType = 16;
      t1.precision = int.MaxValue;
      t1.nativeFormatString = "VARCHAR({0})";
      t1.formatParameters = "length";
      t1.createParams = "VARCHAR";
      t1.nullable = false;
      t1.unsigned = true;
      t1.minScale = null;
      t1.maxScale = null;
      result.Add(t1);

      TypeMapping t2 = new TypeMapping();
      t2.typeName = "CHAR";
      t2.dataType = 23;
      t2.precision = int.MaxValue;
      t2.nativeFormatString = "CHAR({0})";
      t2.formatParameters = "length";
      t2.createParams = "CHAR";
      t2.nullable = false;
      t2.unsigned = true;
      t2.minScale = null;
      t2.maxScale = null;
      result.Add(t2);

      TypeMapping t3 = new TypeMapping();
      t3.typeName = "BIT";
      t3.dataType = 3;
      t3.precision = 1;
      t3.nativeFormatString = "BIT";
      t3.formatParameters = null;
      t3.createParams = "BIT";
      t3.nullable = true;
      t3.unsigned = true;
      t3.minScale = null;
      t3.maxScale = null;
      result.Add(t3);

      TypeMapping t4 = new TypeMapping();
      t4.typeName = "BINARY";
      t4.dataType = 1;
      t4.precision = int.MaxValue;
      t4.nativeFormatString = "BINARY({0})";
      t4.formatParameters = "length";
      t4.createParams = "BINARY";
      t4.nullable = false;
      t4.unsigned = true;
      t4.minScale = null;
      t4.maxScale = null;
      result.Add(t4);

      TypeMapping t5 = new TypeMapping();
      t5.typeName = "VARBINARY";
      t5.dataType = 1;
      t5.precision = int.MaxValue;
      t5.nativeFormatString = "VARBINARY({0})";
      t5.formatParameters = "length";
      t5.createParams = "VARBINARY";
      t5.nullable = false;
      t5.unsigned = true;
      t5.minScale = null;
      t5.maxScale = null;
      result.Add(t5);

      TypeMapping t6 = new TypeMapping();
      t6.typeName = "BIGINT";
      t6.dataType = 12;
      t6.precision = 19;
      t6.nativeFormatString = "BIGINT";
      t6.formatParameters = null;
      t6.createParams = "BIGINT";
      t6.nullable = true;
      t6.unsigned = true;
      t6.minScale = null;
      t6.maxScale = null;
      result.Add(t6);

      TypeMapping t7 = new TypeMapping();
      t7.typeName = "INTEGER";
      t7.dataType = 11;
      t7.precision = 10;
      t7.nativeFormatString = "INTEGER";
      t7.formatParameters = null;
      t7.createParams = "INTEGER";
      t7.nullable = true;
      t7.unsigned = true;
      t7.minScale = null;
      t7.maxScale = null;
      result.Add(t7);

      TypeMapping t8 = new TypeMapping();
      t8.typeName = "SMALLINT";
      t8.dataType = 10;
      t8.precision = 5;
      t8.nativeFormatString = "SMALLINT";
      t8.formatParameters = null;
      t8.createParams = "SMALLINT";
      t8.nullable = true;
      t8.unsigned = true;
      t8.minScale = null;
      t8.maxScale = null;
      result.Add(t8);

      TypeMapping t9 = new TypeMapping();
      t9.typeName = "FLOAT";
      t9.dataType = 15;
      t9.precision = 24;
      t9.nativeFormatString = "FLOAT";
      t9.formatParameters = null;
      t9.createParams = "FLOAT";
      t9.nullable = true;
      t9.unsigned = true;
      t9.minScale = null;
      t9.maxScale = null;
      result.Add(t9);

      TypeMapping t10 = new TypeMapping();
      t10.typeName = "DOUBLE";
      t10.dataType = 8;
      t10.precision = 53;
      t10.nativeFormatString = "DOUBLE";
      t10.formatParameters = null;
      t10.createParams = "DOUBLE";
      t10.nullable = true;
      t10.unsigned = true;
      t10.minScale = null;
      t10.maxScale = null;
      result.Add(t10);

      TypeMapping t11 = new TypeMapping();
      t11.typeName = "DECIMAL";
      t11.dataType = 7;
      t11.precision = 38;
      t11.nativeFormatString = "DECIMAL({0},{1})";
      t11.formatParameters = "precision, scale";
      t11.createParams = "DECIMAL";
      t11.nullable = true;
      t11.unsigned = false;
      t11.minScale = "38";
      t11.maxScale = "0";
      result.Add(t11);

      TypeMapping t12 = new TypeMapping();
      t12.typeName = "DATE";
      t12.dataType = 5;
      t12.precision = 3;
      t12.nativeFormatString = "DATE";
      t12.formatParameters = null;
      t12.createParams = "DATE";
      t12.nullable = true;
      t12.unsigned = true;
      t12.minScale = null;
      t12.maxScale = null;
      result.Add(t12);

      TypeMapping t13 = new TypeMapping();
      t13.typeName = "TIME";
      t13.dataType = 17;
      t13.precision = 5;
      t13.nativeFormatString = "TIME";
      t13.formatParameters = null;
      t13.createParams = "TIME";
      t13.nullable = true;
      t13.unsigned = true;
      t13.minScale = null;
      t13.maxScale = null;
      result.Add(t13);

      TypeMapping t14 = new TypeMapping();
      t14.typeName = "TIMESTAMP";
      t14.dataType = 6;
      t14.precision = 8;
      t14.nativeFormatString = "TIMESTAMP";
      t14.formatParameters = null;
      t14.createParams = "TIMESTAMP";
      t14.nullable = true;
      t14.unsigned = true;
      t14.minScale = null;
      t14.maxScale = null;
      result.Add(t14);

      DataTable datatypes = null;
      try
      {
        // Asks the driver for its DATATYPES schema; if that call throws, only the fixed mappings
        // are returned.
        datatypes = SchemaProvider.GetSchema("DATATYPES");
      }
      catch (Exception)
      {
        //older connectors do not support the DATATYPES schema, fallback...
        return result;
      }

      ItemList2<string> typeNames = new ItemList2<string>();
      if (datatypes != null)
      {
          for (int i = 0; i < datatypes.Rows.Count; i++)
          {
            // The first item of each row is taken as the type name and upper-cased, so the UUID
            // check below is not case-sensitive.
            typeNames.Add(((string)datatypes.Rows[i].ItemArray[0]).ToUpper());
          }
      } 

        // UUID is added only when the driver lists it, and with code 9, the same code
        // ReadColumnMetadata renames to UUID; a null schema table leaves the list empty and skips
        // it.
        if(typeNames.Contains("UUID")) {
          // Add the UUID type as a String type.
          TypeMapping t15 = new TypeMapping();
          t15.typeName = "UUID";
          t15.dataType = 9;
          t15.precision = 16;
          t15.nativeFormatString = "UUID";
          t15.formatParameters = null;
          t15.createParams = "UUID";
          t15.nullable = false;
          t15.unsigned = false;
          t15.minScale = null;
          t15.maxScale = null;
          result.Add(t15);
        }

        return result;
    }

    /// <summary>
    /// </summary>
    /// <param name="targetTable"> the target table to insert the data to. </param>
    /// <param name="columns"> all columns from the target table in the same order as in the data to insert. </param>
    /// <param name="dataColumnIndices"> 0 based indices of corresponding normal columns in the transfered data. The size of this array MUST be equal to columns.length.
    ///        A value of -1 means a value for this normal columns should be look for among the context columns in the context columns which all have
    ///        a value of -1 in this array. </param>
    /// <param name="metadata"> filled with metadata of the constructed statement
    /// </param>
    /// <returns> SQL upsert statement </returns>
    public override System.Data.Common.DbCommand CreateUpsertCommand(SqlTable targetTable, ColumnInfo[] columns, int[] dataColumnIndices, out DataTable metadata)
    {
      // Only positions whose index is not -1 get a field and a placeholder, and the column used is
      // columns[dataColumnIndices[i]]; placeholders are numbered by position plus one, so indices
      // [0, -1, 1] give @p1 and @p3.
      RebuildOptions opt = mRebuildOptions;
      StringBuilder fields = new StringBuilder();
      StringBuilder placeholders = new StringBuilder();
      for (int i = 0; i < columns.Length; i++)
      {
        if (dataColumnIndices[i] != -1)
        {
          ColumnInfo column = columns[dataColumnIndices[i]];
          if (fields.Length > 0)
          {
              fields.Append(",");
              placeholders.Append(",");
          }
          fields.Append(opt.QuoteIdentifierWithDot(column.GetColumnName()));
          placeholders.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(opt));
        }
      }
      string insertCommand = "UPSERT INTO " + GetWrappedName(targetTable) + " (" + fields.ToString() + ") VALUES (" + placeholders.ToString() + ")";
      // The connection is ensured before a new connection object is asked for the command.
      EnsureConnection();
      System.Data.Common.DbCommand cmd = CreateConnection().CreateCommand();
      cmd.CommandText = insertCommand;
      // UpdateRowSource.None means no output parameters or returned rows are applied back to the
      // source row.
      cmd.UpdatedRowSource = System.Data.UpdateRowSource.None;
      metadata = new DataTable();
      // Parameters are created in the same loop order and with the same "p" + (i + 1) names as the
      // placeholders, so text and parameter list line up; the column's data type code is cast
      // directly to DbType, and metadata gets one object column per parameter.
      for (int i = 0; i < columns.Length; i++)
      {
        if (dataColumnIndices[i] != -1)
        {
          ColumnInfo column = columns[dataColumnIndices[i]];
          System.Data.Common.DbParameter param = cmd.CreateParameter();
          param.SourceColumn = column.GetColumnName();
          param.DbType = (System.Data.DbType)column.GetDataType();
          param.ParameterName = "p" + (i + 1);
          cmd.Parameters.Add(param);
          metadata.Columns.Add(new DataColumn(column.GetColumnName(), typeof(object)));
        }
      }
      return cmd;
    }

    public override void AddRow(DataTable table, object[] row)
    {
      table.Rows.Add(row);
    }

    protected internal override IResultMapper CreateLogger()
    {
      // A blank Verbosity property gives DefaultVerbosity, and so does a value that cannot be
      // parsed, whether the parser falls back to its default argument or throws
      // ConnectorException.
      string vStr = connection.GetConnectionProperty("Verbosity");
      int logLevel;
      if (StringUtil.IsNullOrWhiteSpace(vStr))
      {
        logLevel = DefaultVerbosity;
      }
      else
      {
        try
        {
          logLevel = StringUtil.NaiveIntParse(vStr, DefaultVerbosity);
        }
        catch (ConnectorException)
        {
          logLevel = DefaultVerbosity;
        }
      }
      // The logger also receives the temp table kind chosen from the driver's capabilities.
      return new MergeStrategyBase(this, connection.GetLogger(), logLevel, GetTempTableInfoType());
    }

    /// <summary>
    /// Tries to cache some metainformation about temporary tables and views.
    /// If the information is available it is significantly faster to run select statements against the cache because creating the table types cost some extra requests.
    /// Call before import.
    /// </summary>
    private void cacheTempTablesAndViews()
    {
      RowReader rs = null;
      try
      {
        // Each row's NAME is sorted by its TYPE column into the TABLE or VIEW list with an exact,
        // case-sensitive comparison.
        rs = ExecuteQuery("SELECT * FROM sys_tabletypes", new QueryParameterCollection());
        List<string> tables = new List<string>();
        List<string> views = new List<string>();
        while (rs.Read())
        {
          string type = rs.GetString("NAME");
          string kind = rs.GetString("TYPE");
          if (StringUtil.AreEqual("TABLE", kind))
          {
            tables.Add(type);
          }
          else if (StringUtil.AreEqual("VIEW", kind))
          {
            views.Add(type);
          }
          // else this is a different kind of temporary table, e.g. "QUERY"
        }
        // The fields are replaced only when at least one TABLE or VIEW kind was found, so an empty
        // result leaves them as they were, which is null after construction or Disconnect.
        if (tables.Count > 0 || views.Count > 0)
        {
          mTempTables = tables.ToArray();
          mTempViews = views.ToArray();
        }
      }
      catch (Exception e)
      {
        //We could be using an older adapter that does not support "sys_tabletypes"
        LogInternal(VerbosityInformation, "Unable to get the tabletypes from the cdata driver. Error: {0}", new object[] { e.Message });
      }
      finally
      {
        // The reader is closed on every path, and an error while closing is ignored so it cannot
        // hide the logged query error.
        try
        {
          if (rs != null)
          {
            rs.Close();
          }
        }
        catch (Exception)
        {
          //ignore any errors here.
        }
      }
    }

    /// <summary>
    /// </summary>
    /// <returns> the type of temporary tables used by the connectors. </returns>
    private int GetTempTableInfoType()
    {
      // Capability 16 is checked before capability 8, so it wins when both are supported; with
      // neither, the default 3 is returned.
      int tableType = 3;
      if (IsCapabilitySupported(16))
      {
        tableType = 1;
      }
      else if (IsCapabilitySupported(8))
      {
        tableType = 2;
      }

      return tableType;
    }

    /// <summary>
    /// Initializes the Capabilites settings for the given core properties.
    /// </summary>
    /// <param name="core"> The core capabilities. These should be parsed from the driver's
    ///  database (e.g. sys_sqlinfo for the CData drivers). </param>
    /// <returns> The final resulting capabilities for the given settings. </returns>
    private ConnectionOptions RetrieveCapabilities(ConnectionOptions core)
    {
      RowReader rs = null;
      string keyProperties = "";
      try
      {
        // Each row is a NAME/VALUE pair; rows with a null value and unknown names are skipped, and
        // a repeated name overwrites the earlier value.
        rs = ExecuteQuery("SELECT * FROM SYS_SQLINFO", new QueryParameterCollection());
        while (rs.Read())
        {
          string key = rs.GetString("NAME");
          string value = rs.GetString("VALUE");
          if (value != null)
          {
            if ("support_transaction".Equals(key))
            {
              // Flags compare the value exactly and case-sensitively, some against "YES" and
              // others against "true", so other spellings leave the flag false.
              core.txSupport = "YES".Equals(value);
            }
            else if ("sql_cap".Equals(key))
            {
              core.capabilities = StringUtil.SplitString(value,true,',');
            }
            else if ("merge_always".Equals(key))
            {
              core.mergeAsUpsert = "true".Equals(value);
            }
            else if ("supports_multiple_catalogs".Equals(key))
            {
              core.supportsCatalogs = "YES".Equals(value);
            }
            else if ("supports_multiple_schemas".Equals(key))
            {
              core.supportsSchemas = "YES".Equals(value);
            }
            else if ("replication_skip_tables".Equals(key))
            {
              core.skipTables = StringUtil.SplitString(value, true, ',');
            }
            else if ("replication_min_date_query".Equals(key))
            {
              core.minDateQuery = value;
            }
            else if ("replication_min_function".Equals(key))
            {
              core.minDateFunction = value;
            }
            else if ("replication_start_date".Equals(key))
            {
              core.replicationStartValue = value;
            }
            else if ("replication_max_date_query".Equals(key))
            {
              core.maxDateQuery = value;
            }
            else if ("replication_max_function".Equals(key))
            {
              core.maxDateFunction = value;
            }
            else if ("ignore_intervals_on_initial_replicate".Equals(key))
            {
              core.ignoreIntervalsOnFirstReplicate = StringUtil.SplitString(value, true, ',');
            }
            else if ("checkcache_use_parentid".Equals(key))
            {
              core.useParentId = "true".Equals(value);
            }
            else if ("replication_timecheck_columns".Equals(key))
            {
              core.timeCheckColumns = StringUtil.SplitString(value, true, ',');
            }
            else if ("key_properties".Equals(key))
            {
              keyProperties = value;
            }
            else if("realdb".Equals(key))
            {
              core.realDb = "true".Equals(value);
            }
          }
        }
      }
      catch (Exception e)
      {
        //We could be using an older adapter that does not support "SYS_SQLINFO"
        LogInternal(VerbosityInformation, "Unable to get the capabilities from the cdata driver. Error: {0}", new object[] { e.Message });
      }
      finally
      {
        try
        {
          if (rs != null)
          {
            rs.Close();
          }
        }
        catch (Exception)
        {
          //ignore any errors here.
        }
      }


      // This runs after the try, so idColumns is set even when the SYS_SQLINFO query fails; values
      // applied before a failure mid-loop are kept too.
      core.idColumns = ParseColumnArray(keyProperties);

      //Call this to acknowledge we understand how the core fulfils some basic
      // capabilities.
      core.softCommit = true;

      // The same object that was passed in is returned after being changed in place.
      return core;
    }

    private string[] ParseColumnArray(string value)
    {
      // The value is unquoted first and then split on commas; a null or empty split result becomes
      // an empty array, so the returned array is never null.
      string[] rawEntries = StringUtil.SplitString(StringUtil.UnQuoteIdentifier(value), true, ",");
      if (rawEntries == null || rawEntries.Length == 0)
      {
        return new string[0];
      }

      return rawEntries;
    }

    private TableInfo[] WrapGetTables(string query, string[] types, QueryParameterCollection parameters)
    {
      RowReader rs = null;
      try
      {
        // The reader is closed in finally even when ReadTables throws, and the table count is
        // logged only on success.
        rs = ExecuteQuery(query, parameters);
        TableInfo[] tables = ReadTables(rs, types);
        LogMessage("Success getTables. tableCount:" + tables.Length, VerbosityDetailed);
        return tables;
      }
      finally
      {
        if (rs != null)
        {
          rs.Close();
        }
      }
    }

    /// <summary>
    /// Any result column other than the five standard ones is carried per row as a name/value pair,
    /// so a result with one extra column named Extra gives props ["Extra", value]; props stays null
    /// when there are no extra columns.
    /// </summary>
    private TableInfo[] ReadTables(RowReader rs, string[] types)
    {
      ItemList2<TableInfo> result = new ItemList2<TableInfo>();
      if (rs != null)
      {
        ItemList2<string> columnNames = rs.GetColumnNames();
        ItemList2<string> extraColumns = new ItemList2<string>();
        if (columnNames != null)
        {
          for (int i = 0; i < columnNames.Size(); i++)
          {
            string name = columnNames.Get(i);
            if (!StringUtil.AreEqual("CatalogName", name) && !StringUtil.AreEqual("SchemaName", name) && !StringUtil.AreEqual("TableName", name) && !StringUtil.AreEqual("TableType", name) && !StringUtil.AreEqual("Description", name))
            {
              extraColumns.Add(name);
            }
          }
        }
        while (rs.Read())
        {
          // Standard columns that are missing or null read as empty strings.
          string catalog = rs.GetStringOrDefault("CatalogName", "");
          string schema = rs.GetStringOrDefault("SchemaName", "");
          string tableName = rs.GetStringOrDefault("TableName", "");
          string tableType = rs.GetStringOrDefault("TableType", "");
          string description = rs.GetStringOrDefault("Description", "");
          // A null types array lets every row through, while an empty array matches nothing and so
          // skips every row.
          if (types != null)
          {
            bool matches = false;
            for (int i = 0; i < types.Length; i++)
            {
              if (StringUtil.AreEqual(tableType, types[i]))
              {
                matches = true;
                break;
              }
            }
            if (!matches)
            {
              continue;
            }
          }
          ItemList2<string> props = null;
          if (extraColumns.Size() > 0)
          {
            props = new ItemList2<string>();
            for (int i = 0; i < extraColumns.Size(); i++)
            {
              props.Add(extraColumns.Get(i));
              props.Add(rs.GetString(extraColumns.Get(i)));
            }
          }
          result.Add(new TableInfo(catalog, schema, tableName, tableType, null, description, false, props));
        }
      }
      return result.ToArray(typeof(TableInfo));
    }
  }
  ///for Dynamics365.
  class Dynamics365DataAccess : DriverDataAccess
  {
    public Dynamics365DataAccess(IDataConnection conn) : base(conn)
    {
    }

    public override string GetProviderName()
    {
      return "Dynamics365";
    }

    /// <summary>
    /// After the base initialization, mCapabilities is replaced by a fresh GetCapabilities()
    /// result, which does not pass through RetrieveCapabilities, and realDb is then forced to true.
    /// </summary>
    protected internal override void Initialize(bool checkTableTypes)
    {
      base.Initialize(checkTableTypes);
      EnsureCapabilities();
    }

    public static bool IsDynamics365Provider(string connClassName)
    {
      // Only the two literal class names are accepted, compared with StringUtil.Equals; a null or
      // blank name gives false.
      return !StringUtil.IsNullOrWhiteSpace(connClassName) && (StringUtil.Equals(connClassName, "Dynamics365") || StringUtil.Equals(connClassName, "System.Data.CData.Dynamics365"));
    }

    private void EnsureCapabilities()
    {
      mCapabilities = GetCapabilities();
      mCapabilities.realDb = true;
    }

    public override string GetDataAccessName()
    {
      // Overrides the name returned by the base class, so this subclass reports its own data
      // access name.
      return "CDATADynamics365DataAccess";
    }
  }
}
