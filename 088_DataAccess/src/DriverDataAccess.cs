/*
 * Adapts a driver-backed data source to the RealDbDataAccess contract. On connect it reads the
 * driver's settings from SYS_SQLINFO and its table types from sys_tabletypes, and caches both.
 * Metadata calls are answered by querying sys_catalogs and sys_tables or by delegating to the base
 * readers. ReadMetaInfos describes query results from the ADO.NET schema table, and CreateTypeMap
 * publishes a fixed type list, plus UUID when the driver reports it. Write paths build SQL text
 * directly (MERGE, a history-closing UPDATE plus INSERT … SELECT, temp-table creation, a
 * parameterised UPSERT fed row by row through SetUpsertParameters), and OpenConnection must run
 * before the type cache is filled.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Text;

using EvdeFen.Sql;

namespace DataAccess {
  internal class DriverDataAccess : RealDbDataAccess, IRowMapper {
    /// <summary>
    /// Type names read from sys_tabletypes whose TYPE is TABLE or VIEW respectively. Both stay null
    /// until LoadTableTypes finds at least one such row, and Disconnect resets them to null.
    /// GetTables passes them as filters when the caller gives no types.
    /// </summary>
    private string[] tableTypes;
    private string[] viewTypes;

    public DriverDataAccess(IDataConnection connection) : base(connection) {
    }

    /// <summary>
    /// Order matters: the base call opens the connection that LoadCapabilities and LoadTableTypes
    /// query. Capabilities are loaded into the object GetCache returns, so the R flag set there is
    /// already present in the result.
    /// </summary>
    protected internal override void OpenConnection(bool flag) {
      base.OpenConnection(flag);
      capabilities = this.LoadCapabilities(GetCache());
      LoadTableTypes();
    }

    /// <summary>
    /// Clearing the caches after base.Disconnect makes the next OpenConnection reload them. Until
    /// then, GetTables with null types passes null filters, which ReadTableInfos treats as no
    /// filter at all.
    /// </summary>
    public override void Disconnect() {
      base.Disconnect();
      viewTypes = null;
      tableTypes = null;
    }

    public override ProviderCapabilities GetCache() {
      ProviderCapabilities result = base.GetCache();
      result.R = true;
      return result;
    }

    public override string GetServerName() {
      return "EVDEFENDriverDataAccess";
    }

    public override CatalogInfo[] GetCatalogs() {
      this.EnsureConnected();
      // The query aliases CatalogName to TABLE_CATALOG, so the column reaches b under that name.
      return b(this.ExecuteSimpleQuery("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null));
    }

    public override SchemaInfo[] GetSchemas(string catalog) {
      this.EnsureConnected();
      n(StringUtil.YR("Invoking getSchemas({0})", new string[] { catalog }), api);
      return ReadEvdeFenSchemas(catalog);
    }

    public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
      this.EnsureConnected();
      n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), columnLogLevel);
      return this.ReadEvdeFenColumns(catalog, schema, table);
    }

    public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
      // The type list is only formatted when the connection's Verbosity property matches the api
      // level as text. For types {"TABLE","VIEW"} it becomes "{TABLE, VIEW}", and a null or empty
      // array logs an empty string.
      if (StringUtil.Iq(StringUtil.ay(api), app.GetConnectionProperty("Verbosity"))) {
        TextBuffer typeList = new TextBuffer();
        if (types != null && types.Length != 0) {
          typeList.Append("{").Append(types[0]);
          for (int i = 1; i < types.Length; i++) {
            typeList.Append(", ").Append(types[i]);
          }
          typeList.Append("}");
        }
        n(StringUtil.YR("Invoking getTables({0}, {1}, {2})", new string[] { catalog, schema, typeList.ToString() }), api);
      }

      // Each filter is bound as a named parameter rather than spliced into the text, and the
      // catalog branch needs no AND because it is always first. Example: catalog "c", schema null,
      // table "t" gives " WHERE  CatalogName = @catalog AND  TableName = @table" with two
      // parameters. All three null give an empty clause, which reads every row of sys_tables.
      TextBuffer where = new TextBuffer();
      var parameters = new QueryParameterCollection();
      if (catalog != null) {
        if (where.GetLength() == 0) {
          where.Append(" WHERE ");
        }
        where.Append(" CatalogName = @catalog");
        parameters.Add(new QueryParameter("catalog", catalog));
      }
      if (schema != null) {
        if (where.GetLength() == 0) {
          where.Append(" WHERE ");
        }
        else {
          where.Append(" AND ");
        }
        where.Append(" SchemaName = @schema");
        parameters.Add(new QueryParameter("schema", schema));
      }
      if (table != null) {
        if (where.GetLength() == 0) {
          where.Append(" WHERE ");
        }
        else {
          where.Append(" AND ");
        }
        where.Append(" TableName = @table");
        parameters.Add(new QueryParameter("table", table));
      }
      // With no requested types, the same query runs twice: once filtered by the cached table
      // types and once by the view types. The two arrays are then concatenated, tables first. Type
      // filtering happens in ReadTableInfos, not in the SQL.
      if (types == null) {
        TableInfo[] tables = this.QueryTables("SELECT * FROM sys_tables " + where, tableTypes, parameters);
        TableInfo[] views = this.QueryTables("SELECT * FROM sys_tables " + where, viewTypes, parameters);
        return ConcatTables(tables, views);
      }
      else {
        return this.QueryTables("SELECT * FROM sys_tables " + where, types, parameters);
      }
    }

    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      this.EnsureConnected();
      n(StringUtil.YR("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] { catalog, schema, table }), api);
      return ReadEvdeFenPrimaryKeys(catalog, schema, table);
    }

    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) {
      this.EnsureConnected();
      n(StringUtil.YR("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] { catalog, schema, table, string.Concat(kind) }), api);
      return ReadEvdeFenForeignKeys(catalog, schema, table, kind);
    }

    public override string ProviderName() {
      // A non-empty providername connection property overrides the default name. With no app, or
      // an empty property, the fixed name is returned.
      if (app != null) {
        string name = app.GetConnectionProperty("providername");
        if (!StringUtil.IsNullOrEmpty(name)) {
          return name;
        }
      }

      return "EvdeFenDriver";
    }

    protected internal override string BuildConnectionString(KeyValueMap<string, string> properties) {
      return null;
    }

    protected internal override AssemblyLoader CreateDialect(string name, string version, KeyValueMap<string, string> properties) {
      return AssemblyLoader.Y(name);
    }

    protected internal override NameAndTypeNormalizer CreateSqlModifier() {
      return new NameAndTypeNormalizer(this, true, true);
    }

    /// <summary>
    /// Builds one MetaInfo per result column from the reader's schema table, whose rows are indexed
    /// by column position. Optional schema-table columns are probed with Columns.IndexOf before
    /// reading, so providers that omit them get defaults instead of an error.
    /// </summary>
    protected internal override ItemList2<MetaInfo> ReadMetaInfos(IDataReader reader, SqlStatement statement) {
      DataTable schemaTable = reader.GetSchemaTable();
      int fieldCount = reader.FieldCount;
      ItemList2<MetaInfo> result = new ItemList2<MetaInfo>();
      for (int i = 0; i < fieldCount; i++) {
        int ordinal = i;
        DataRow row = schemaTable.Rows[ordinal];
        string catalog = null;
        // Indexing a DataRow by a column name its table lacks throws, so the catalog lookup is
        // wrapped and left null on failure. BaseSchemaName, ColumnName and DataType are read
        // without such guards and must exist.
        try {
          catalog = row["BaseCatalogName"] as string;
        }
        catch (Exception) {
        }
        string schema = row["BaseSchemaName"] as string;
        string tableName = null;
        string tableAlias = null;
        // The parsed statement's resolved table is preferred, but only when its column count
        // equals the reader's field count. Position i must refer to the same column in both for
        // the lookup to be meaningful.
        if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount) {
          SqlTable table = RealDbDataAccess.GetResolvedColumnTable(statement, i);
          if (table != null) {
            tableName = table.GetName();
            tableAlias = table.GetAlias();
          }
        }
        // Fallback order is BaseTableName, then TableName, else null. In this path the alias is
        // always set equal to the table name.
        if (tableName == null) {
          try {
            tableName = row["BaseTableName"] as string;
          }
          catch {
            try {
              tableName = row["TableName"] as string;
            }
            catch {
            }
          }
          tableAlias = tableName;
        }
        string columnName = row["ColumnName"] as string;
        bool isKey = false;
        bool isUnsigned = false;
        // IsKey defaults to false. It also drives the IsNullable default below, so a key column
        // with no IsNullable entry is reported as not nullable.
        isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? RealDbDataAccess.ToBooleanOrDefault(row["IsKey"], false) : false;
        int localDateTime = 0;
        isUnsigned = false;
        int dataType = 16;
        // When DataType is DBNull, DataTypeName is mapped through MapTypeNameToCode, or 16 is used
        // if that is DBNull too. Otherwise CompactDataType is converted by StringUtil.Kh with 16
        // as its second argument. 16 is the code the VARCHAR entry in CreateTypeMap carries.
        if (DBNull.Value.Equals(row["DataType"])) dataType = DBNull.Value.Equals(row["DataTypeName"]) ? 16 : MapTypeNameToCode((string)row["DataTypeName"]); else dataType = StringUtil.Kh((string)row["CompactDataType"], 16);
        String typeName = TypeNames.f(dataType);
        // 9 is the code CreateTypeMap gives its UUID entry, so the name is overridden to match
        // that entry.
        if (dataType == 9) {
          typeName = "UUID";
        }
        // Properties are stored as alternating name and value strings: here SystemDataType
        // followed by the type name.
        ItemList2<string> properties = new ItemList2<string>();
        properties.Add("SystemDataType");
        properties.Add(typeName);
        if (localDateTime != 0) {
          properties.Add("IsLocalDateTime");
          properties.Add("true");
        }
        if (isUnsigned) {
          properties.Add("IsUnsigned");
          properties.Add("true");
        }
        // The Ordinal column, when present, overrides the loop position, falling back to that
        // position. ColumnSize, NumericPrecision and NumericScale default to 0; IsReadOnly and
        // IsAutoIncrement default to false.
        result.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1 ? ToInt32OrDefault(row["Ordinal"], ordinal) : ordinal, catalog, schema, tableName, tableAlias, columnName, columnName, dataType, 0, schemaTable.Columns.IndexOf("ColumnSize") > -1 ? RealDbDataAccess.ToInt32OrDefault(row["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? RealDbDataAccess.ToInt32OrDefault(row["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale") > -1 ? RealDbDataAccess.ToInt32OrDefault(row["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable") > -1 ? RealDbDataAccess.ToBooleanOrDefault(row["IsNullable"], !isKey) : !isKey, schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? RealDbDataAccess.ToBooleanOrDefault(row["IsReadOnly"], false) : false, isKey, schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbDataAccess.ToBooleanOrDefault(row["IsAutoIncrement"], false) : false, null, null, properties));
      }
      return result;
    }

    /// <summary>
    /// Works on options taken from settings.Y() and hands those, not settings, to base.MapRow. The
    /// original settings are still read when B is copied below.
    /// </summary>
    public override ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings) {
      ConnectionSettings options = settings.Y();
      if (options.b(1)) {
        // H is zeroed when C(1) is set, H is nonzero and R(6) is false; the logged text names the
        // capabilities that gate it.
        if (options.C(1) && options.H != 0 && !this.R(6)) {
          options.H = 0;
          i(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(GetUserName()), "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and rename table capabilities.");
        }
        if (options.C(32)) {
          // -33 is ~32 in two's complement, so this clears only the bit worth 32 in N. For
          // example, N = 39 becomes 7.
          options.N &= -33;
          i(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(GetUserName()), "The column data type alteration is disabled.");
        }
      }
      // Only when O exceeds 1: H is zeroed under the second capability check. B is copied from the
      // original settings if GetCache().v is true, and otherwise reset to 0.
      if (options.O > 1) {
        if (options.b(2) && options.a(1) && options.H != 0 && !this.R(7)) {
          options.H = 0;
          i(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(GetUserName()), "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.");
        }
        if (GetCache().v) {
          options.B = settings.B;
        }
        else {
          options.B = 0;
        }
      }
      return base.MapRow(resultSet, table, options);
    }

    /// <summary>
    /// Uses settings.asi as the key column names; both table names are shortened to
    /// maxTableNameLength and then quoted. The history UPDATE runs first. Then, unless
    /// settings.b(4) is set, every source row is copied into the target with INSERT … SELECT *,
    /// which requires both tables to have the same columns in the same order.
    /// </summary>
    public override void MergeTableRows(SqlTable source, SqlTable target, ConnectionSettings settings) {
      string[] keys = settings.asi;
      string targetName = GetQuotedTableName(ShortenTableNameStatic(target, maxTableNameLength));
      string sourceName = GetQuotedTableName(ShortenTableNameStatic(source, maxTableNameLength));
      string updateSql = BuildHistoryUpdateSql(targetName, sourceName, keys);
      o(new SQLQuery(new SqlParser(updateSql), 1), null, 0);
      if (!settings.b(4)) {
        string insertSql = BuildInsertSelectSql(targetName, sourceName);
        o(new SQLQuery(new SqlParser(insertSql), 1), null, 0);
      }
    }

    /// <summary>
    /// Keys are interpolated unquoted and at least one is expected. For target T, source S and keys
    /// {id} the text is: UPDATE T SET _cdatasync_active = false, _cdatasync_end = ( SELECT
    /// _cdatasync_start FROM S WHERE S.id = T.id) WHERE T._cdatasync_active = true AND T.id = (
    /// SELECT id FROM S WHERE S.id = T.id). Only active target rows with a matching source row
    /// change, each taking that row's start as its end.
    /// </summary>
    private string BuildHistoryUpdateSql(string target, string source, string[] keys) {
      TextBuffer sql = new TextBuffer();
      sql.Append("UPDATE ").Append(target).Append(" SET _cdatasync_active = false, _cdatasync_end = ( SELECT _cdatasync_start FROM ").Append(source).Append(" WHERE ");
      for (int i = 0; i < keys.Length; i++) {
        if (i != 0) {
          sql.Append(" AND ");
        }
        sql.Append(source).Append(".").Append(keys[i]).Append(" = ").Append(target).Append(".").Append(keys[i]);
      }
      sql.Append(") WHERE ").Append(target).Append("._cdatasync_active = true AND ");
      for (int j = 0; j < keys.Length; j++) {
        if (j != 0) {
          sql.Append(" AND ");
        }
        sql.Append(target).Append(".").Append(keys[j]).Append(" = ( SELECT ").Append(keys[j]).Append(" FROM ").Append(source).Append(" WHERE ").Append(source).Append(".").Append(keys[j]).Append(" = ").Append(target).Append(".").Append(keys[j]).Append(")");
      }
      return sql.ToString();
    }

    private string BuildInsertSelectSql(string target, string source) {
      return "INSERT INTO " + target + " SELECT * FROM " + source;
    }

    public override SqlTable CreateTempTableFrom(SqlTable source, SqlTable temp, bool dropExisting, ConnectionSettings settings) {
      // Identifiers are normalised before use, so the dropped and the created table share one
      // name.
      SqlTable tempTable = new SqlTable(NormalizeIdentifier(temp.GetCatalog()), NormalizeIdentifier(temp.GetSchema()), NormalizeIdentifier(temp.GetName()));
      if (dropExisting) {
        string tempName = tempTable.GetFullName();
        SqlParser parser = new SqlParser(StringUtil.Yh("DROP TABLE IF EXISTS {0}", QuoteIdentifier(tempName)), null);
        try {
          o(new SQLQuery(parser, 1), null, 0);
        }
        catch (Exception ex) {
          l(RealDbDataAccess.columnLogLevel, "Unable to drop the temp table[{0}], error: {1}", new object[] {
            tempName,
            StringUtil.sw(ex)
          });
        }
      }
      try {
        // The validation errors thrown here are caught below and rethrown through
        // LocalizedMessages with the temp table's full name. Failures from GetColumns or
        // TableHelper are handled the same way.
        if (source == null || StringUtil.IsNullOrEmpty(source.GetName()) || tempTable == null || StringUtil.IsNullOrEmpty(tempTable.GetName())) {
          throw new Exception("Lack of the original table name or temp table name.");
        }
        ColumnInfo[] columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
        if (columns == null || columns.Length < 1) {
          throw new Exception("Lack of the column information.");
        }
        // The temp table copies the source's column definitions exactly as GetColumns returned
        // them.
        TableHelper.CreateTableFromColumns(this, tempTable, columns, null, null, settings);
      }
      catch (Exception ex) {
        throw LocalizedMessages.CreateException(ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] {
          tempTable == null ? "" : tempTable.GetFullName(),
          StringUtil.sw(ex)
        });
      }
      return tempTable;
    }

    public override void MergeTables(SqlTable source, SqlTable temp, ConnectionSettings settings) {
      // Both names are validated before any work. The source's columns are then passed, together
      // with the normalised temp table, to TableHelper.MergeTableData.
      if (source == null || StringUtil.IsNullOrEmpty(source.GetName()) || temp == null || StringUtil.IsNullOrEmpty(temp.GetName())) {
        throw LocalizedMessages.CreateException(ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {
          "UNKNOWN",
          "UNKNOWN",
          "Both the source table name and the temp table name are required."
        });
      }

      ColumnInfo[] columns = null;
      Exception error = null;
      SqlTable tempTable = new SqlTable(NormalizeIdentifier(temp.GetCatalog()), NormalizeIdentifier(temp.GetSchema()), NormalizeIdentifier(temp.GetName()));
      try {
        columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
      }
      catch (Exception ex) {
        error = ex;
      }
      finally {
        // The finally runs whether or not GetColumns threw. If it threw, columns is still null and
        // the captured exception's text is reported; if it returned null or an empty array, the
        // fixed message is used instead. Either way, an exception from GetColumns is replaced by
        // the localized one.
        if (columns == null || columns.Length == 0) {
          string message = "Failed to retrieve the source table schema";
          throw LocalizedMessages.CreateException(ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {
            source.GetFullName(),
            this.GetQuotedTableName(tempTable),
            error != null ? StringUtil.sw(error) : message
          });
        }
      }

      try {
        TableHelper.MergeTableData(this, source, columns, tempTable, settings);
      }
      catch (Exception ex) {
        throw LocalizedMessages.CreateException(ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {
          source.GetFullName(),
          this.GetQuotedTableName(tempTable),
          StringUtil.sw(ex)
        });
      }
    }

    /// <summary>
    /// Builds a single MERGE, with the target aliased D and the source S, assuming both use the
    /// same column names. Example with keys {id} and columns {id, name}: ON (D.id=S.id) WHEN
    /// MATCHED THEN UPDATE SET D.name=S.name WHEN NOT MATCHED THEN INSERT (id, name) VALUES (S.id,
    /// S.name). Each name passes through QuoteIdentifier.
    /// </summary>
    public override void MergeTablesByColumns(SqlTable source, SqlTable target, ColumnInfo[] columns, ColumnInfo[] keys) {
      if (columns == null || columns.Length == 0) {
        throw new Exception("Columns of merge statement cannot be null or empty.");
      }
      if (keys == null || keys.Length == 0) {
        throw new Exception("Column criteria of merge statement cannot be null or empty");
      }
      RealDbDataAccess dataAccess = this;
      string sourceName = dataAccess.GetQuotedTableName(source);
      string sourceAlias = "S";
      string targetName = dataAccess.GetQuotedTableName(target);
      string targetAlias = "D";
      TextBuffer onClause = new TextBuffer();
      TextBuffer setClause = new TextBuffer();
      TextBuffer insertColumns = new TextBuffer();
      TextBuffer insertValues = new TextBuffer();
      for (int i = 0; i < keys.Length; ++i) {
        ColumnInfo sourceKey = keys[i];
        ColumnInfo targetKey = keys[i];
        String sourceKeyName = dataAccess.QuoteIdentifier(sourceKey.GetColumnName());
        String targetKeyName = dataAccess.QuoteIdentifier(targetKey.GetColumnName());
        if (onClause.GetLength() > 0) {
          onClause.Append(" AND ");
        }
        onClause.Append(targetAlias).Append(".").Append(targetKeyName);
        onClause.Append("=");
        onClause.Append(sourceAlias).Append(".").Append(sourceKeyName);
      }
      for (int j = 0; j < columns.Length; ++j) {
        ColumnInfo sourceColumn = columns[j];
        ColumnInfo targetColumn = columns[j];
        string sourceColumnName = dataAccess.QuoteIdentifier(sourceColumn.GetColumnName());
        string targetColumnName = dataAccess.QuoteIdentifier(targetColumn.GetColumnName());
        // Key columns, matched by name through ContainsColumn, are left out of SET but are still
        // inserted. If every column is a key, the WHEN MATCHED branch is omitted entirely.
        if (!ContainsColumn(keys, sourceColumn)) {
          if (setClause.GetLength() > 0) {
            setClause.Append(", ");
          }
          setClause.Append(targetAlias).Append(".").Append(targetColumnName);
          setClause.Append("=");
          setClause.Append(sourceAlias).Append(".").Append(sourceColumnName);
        }
        if (insertColumns.GetLength() > 0) {
          insertColumns.Append(", ");
        }
        insertColumns.Append(targetColumnName);
        if (insertValues.GetLength() > 0) {
          insertValues.Append(", ");
        }
        insertValues.Append(sourceAlias).Append(".").Append(sourceColumnName);
      }
      TextBuffer sql = new TextBuffer();
      sql.Append("MERGE INTO ").Append(targetName).Append(" AS ").Append(targetAlias).Append(" USING ").Append(sourceName).Append(" AS ").Append(sourceAlias).Append(" ON (").Append(onClause).Append(")").Append((setClause.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + setClause : "")).Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(insertColumns).Append(")").Append(" VALUES (").Append(insertValues).Append(");");
      SQLQuery query = new SQLQuery(SqlParser.Parse(sql.ToString()), 1);
      IDataStatement statement = null;
      IResultSet resultSet = null;
      try {
        statement = dataAccess.CreateStatement(query);
        resultSet = dataAccess.ExecuteQuery(statement, new QueryParameterCollection(), 0);
      }
      finally {
        // The result set is closed before the statement. Errors from either Close are swallowed,
        // so they cannot replace an exception raised by execution.
        if (resultSet != null) {
          try {
            resultSet.Close();
          }
          catch (Exception) {
          }
        }
        if (statement != null) {
          try {
            statement.Close();
          }
          catch (Exception) {
          }
        }
      }
    }

    /// <summary>
    /// Matches by column name through StringUtil.Iq, and returns false for an empty array.
    /// </summary>
    public bool ContainsColumn(ColumnInfo[] columns, ColumnInfo column) {
      string name = column.GetColumnName();
      foreach (ColumnInfo item in columns) {
        if (StringUtil.Iq(name, item.GetColumnName())) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Builds the fixed type list in a set order, then asks the connection for its DATATYPES schema
    /// collection. If that call throws, the fixed list is returned without UUID.
    /// </summary>
    protected internal override ObjectList CreateTypeMap() {
      ObjectList types = new ObjectList();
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
      types.Add(varcharType);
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
      types.Add(charType);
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
      types.Add(bitType);
      DataTypeInfo2 binaryType = new DataTypeInfo2();
      binaryType.G = "BINARY";
      binaryType.X = 1;
      binaryType.N = int.MaxValue;
      binaryType.y = "BINARY({0})";
      binaryType.i = "length";
      binaryType.C = "BINARY";
      binaryType.Y = false;
      binaryType.p = true;
      binaryType.m = null;
      binaryType.T = null;
      types.Add(binaryType);
      DataTypeInfo2 varbinaryType = new DataTypeInfo2();
      varbinaryType.G = "VARBINARY";
      varbinaryType.X = 1;
      varbinaryType.N = int.MaxValue;
      varbinaryType.y = "VARBINARY({0})";
      varbinaryType.i = "length";
      varbinaryType.C = "VARBINARY";
      varbinaryType.Y = false;
      varbinaryType.p = true;
      varbinaryType.m = null;
      varbinaryType.T = null;
      types.Add(varbinaryType);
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
      types.Add(bigintType);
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
      types.Add(integerType);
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
      types.Add(smallintType);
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
      types.Add(floatType);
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
      types.Add(doubleType);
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
      types.Add(decimalType);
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
      types.Add(dateType);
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
      types.Add(timeType);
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
      types.Add(timestampType);
      DataTable schema;
      try {
        schema = dbConnection.GetSchema("DATATYPES");
      }
      catch (Exception) {
        return types;
      }

      // Only the first column of each schema row is read, and it is upper-cased before the lookup.
      // A UUID entry is therefore added when the driver lists that name in any letter case.
      ItemList2<string> typeNames = new ItemList2<string>();
      if (schema != null) {
        for (int i = 0; i < schema.Rows.Count; i++) {
          typeNames.Add(((string)schema.Rows[i].ItemArray[0]).ToUpper());
        }
      }

      if (typeNames.Contains("UUID")) {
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
        types.Add(uuidType);
      }

      return types;
    }

    /// <summary>
    /// indexes[i] gives the column used at position i, and -1 skips that position; parameter
    /// numbers follow the position, not the column. Example: indexes {2, -1, 0} emit columns[2] as
    /// p1 and columns[0] as p3, with no p2. Both loops apply the same skip rule, which keeps SQL
    /// placeholders, command parameters and DataTable columns aligned. indexes needs at least
    /// columns.Length entries.
    /// </summary>
    public override DbCommand PrepareUpsertCommand(SqlTable table, ColumnInfo[] columns, int[] indexes, out DataTable data) {
      // options is read before CreateRebuildOptions runs, so formatting uses the options held when
      // the call started.
      RebuildOptions options = rebuildOptions;
      TextBuffer columnList = new TextBuffer();
      TextBuffer valueList = new TextBuffer();
      for (int i = 0; i < columns.Length; i++) {
        if (indexes[i] != -1) {
          ColumnInfo column = columns[indexes[i]];
          if (columnList.GetLength() > 0) {
            columnList.Append(",");
            valueList.Append(",");
          }
          columnList.Append(options.QuoteIdentifierWithDot(column.GetColumnName()));
          valueList.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(options));
        }
      }
      String tableName = GetQuotedTableName(table);
      String sql = "UPSERT INTO " + tableName + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
      CreateRebuildOptions();
      DbCommand command = GetDbConnection().CreateCommand();
      command.CommandText = sql;
      // Each parameter's SourceColumn names a DataTable column, so values come from rows added
      // through SetUpsertParameters. UpdateRowSource.None keeps command results from being written
      // back to those rows.
      command.UpdatedRowSource = UpdateRowSource.None;
      data = new DataTable();
      for (int j = 0; j < columns.Length; j++) {
        if (indexes[j] != -1) {
          ColumnInfo column = columns[indexes[j]];
          DbParameter parameter = command.CreateParameter();
          parameter.SourceColumn = column.GetColumnName();
          parameter.DbType = (DbType)column.GetDataType();
          parameter.ParameterName = "p" + (j + 1);
          command.Parameters.Add(parameter);
          data.Columns.Add(new DataColumn(column.GetColumnName(), typeof(Object)));
        }
      }

      return command;
    }

    /// <summary>
    /// values must follow the column order PrepareUpsertCommand gave the DataTable. Each call adds
    /// exactly one row.
    /// </summary>
    public override void SetUpsertParameters(DataTable table, Object[] values) {
      table.Rows.Add(values);
    }

    protected internal override IRowMapper CreateTransferLogger() {
      string verbosity = app.GetConnectionProperty("Verbosity");
      // level starts at errorLogLevel and keeps that value when Verbosity is empty or
      // StringUtil.Kh throws ProviderException.
      int level = RealDbDataAccess.errorLogLevel;
      if (!StringUtil.IsNullOrEmpty(verbosity)) {
        try {
          level = StringUtil.Kh(verbosity, level);
        }
        catch (ProviderException) {
        }
      }

      return new CacheTableSynchronizer(this, app.GetLogger(), level, GetSyncMode());
    }

    /// <summary>
    /// Reads name/type pairs once per connection and ignores rows whose TYPE is neither TABLE nor
    /// VIEW. The cached arrays are replaced only when at least one table or view was found, so an
    /// empty or failed read keeps the earlier values. Errors are logged rather than thrown, and the
    /// reader is closed in every case.
    /// </summary>
    void LoadTableTypes() {
      TableReader reader = null;
      try {
        reader = this.ExecuteSimpleQuery("SELECT * FROM sys_tabletypes", new QueryParameterCollection());
        ObjectList tables = new ObjectList();
        ObjectList views = new ObjectList();
        while (reader.Advance()) {
          string name = reader.GetString("NAME");
          string type = reader.GetString("TYPE");
          if (StringUtil.Iq("TABLE", type)) {
            tables.Add(name);
          }
          else if (StringUtil.Iq("VIEW", type)) {
            views.Add(name);
          }
        }

        if (tables.f() > 0 || views.f() > 0) {
          this.tableTypes = (string[])tables.ToArray(typeof(string));
          this.viewTypes = (string[])views.ToArray(typeof(string));
        }
      }
      catch (Exception ex) {
        this.l(RealDbDataAccess.columnLogLevel, "Unable to get the tabletypes from the evdefen driver. Error: {0}", new object[] {
          ex.Message
        });
      }
      finally {
        try {
          if (reader != null) {
            reader.Close();
          }
        }
        catch (Exception) {
        }
      }
    }

    int GetSyncMode() {
      // Default is 3. C(16) gives 1 and is checked first, so it wins over C(8), which gives 2.
      int mode = 3;
      if (C(16)) {
        mode = 1;
      }
      else if (this.C(8)) {
        mode = 2;
      }

      return mode;
    }

    /// <summary>
    /// Fills caps from name/value rows; rows with a null value and names not listed below are
    /// skipped. On a query error, the fields set so far stay and the rest keep what GetCache gave.
    /// Either way, f and n are set afterwards, with f built from an empty string when
    /// key_properties was absent.
    /// </summary>
    ProviderCapabilities LoadCapabilities(ProviderCapabilities caps) {
      TableReader reader = null;
      String keyProperties = "";
      try {
        reader = ExecuteSimpleQuery("SELECT * FROM SYS_SQLINFO", new QueryParameterCollection());
        while (reader.Advance()) {
          string name = reader.GetString("NAME");
          string value = reader.GetString("VALUE");
          if (value != null) {
            if (StringUtil.Iq("support_transaction", name)) {
              // Flags are compared to YES here and to true for merge_always,
              // checkcache_use_parentid and realdb, each through StringUtil.Iq.
              caps.v = StringUtil.Iq(value, "YES");
            }
            else if (StringUtil.Iq("sql_cap", name)) {
              caps.S = StringUtil.CX(value, true, ',');
            }
            else if (StringUtil.Iq("merge_always", name)) {
              caps.l = StringUtil.Iq(value, "true");
            }
            else if (StringUtil.Iq("supports_multiple_catalogs", name)) {
              caps.E = StringUtil.Iq(value, "YES");
            }
            else if (StringUtil.Iq("supports_multiple_schemas", name)) {
              caps.P = StringUtil.Iq(value, "YES");
            }
            else if (StringUtil.Iq("replication_skip_tables", name)) {
              caps.g = StringUtil.CX(value, true, ',');
            }
            else if (StringUtil.Iq("replication_min_date_query", name)) {
              caps.u = value;
            }
            else if (StringUtil.Iq("replication_min_function", name)) {
              caps.y = value;
            }
            else if (StringUtil.Iq("replication_start_date", name)) {
              caps.x = value;
            }
            else if (StringUtil.Iq("replication_max_date_query", name)) {
              caps.D = value;
            }
            else if (StringUtil.Iq("replication_max_function", name)) {
              caps.K = value;
            }
            else if (StringUtil.Iq("ignore_intervals_on_initial_replicate", name)) {
              caps.X = StringUtil.CX(value, true, ',');
            }
            else if (StringUtil.Iq("checkcache_use_parentid", name)) {
              caps.a = StringUtil.Iq(value, "true");
            }
            else if (StringUtil.Iq("replication_timecheck_columns", name)) {
              caps.w = StringUtil.CX(value, true, ',');
            }
            else if (StringUtil.Iq("key_properties", name)) {
              keyProperties = value;
            }
            else if (StringUtil.Iq("realdb", name)) {
              caps.I = StringUtil.Iq(value, "true");
            }
          }
        }
      }
      catch (Exception ex) {
        this.l(RealDbDataAccess.columnLogLevel, "Unable to get the capabilities from the evdefen driver. Error: {0}", new object[] {
          ex.Message
        });
      }
      finally {
        try {
          if (reader != null) {
            reader.Close();
          }
        }
        catch (Exception) {
        }
      }

      caps.f = this.SplitKeyProperties(keyProperties);
      caps.n = true;
      return caps;
    }

    /// <summary>
    /// Never returns null: when StringUtil.Cr yields null or nothing, an empty array is returned,
    /// so callers can iterate f without checks.
    /// </summary>
    string[] SplitKeyProperties(string value) {
      string[] parts = StringUtil.Cr(StringUtil.av(value), true, ",");
      if (parts == null || parts.Length == 0) {
        return new string[0];
      }
      return parts;
    }

    /// <summary>
    /// The reader is closed in finally even when reading throws; exceptions are not caught here and
    /// reach GetTables' caller. The count is logged once per call, so a GetTables call with null
    /// types logs twice.
    /// </summary>
    TableInfo[] QueryTables(string sql, string[] types, QueryParameterCollection parameters) {
      TableReader reader = null;
      try {
        reader = this.ExecuteSimpleQuery(sql, parameters);
        TableInfo[] tables = this.ReadTableInfos(reader, types);
        n(string.Concat("Success getTables. tableCount:", tables.Length), RealDbDataAccess.api);
        return tables;
      }
      finally {
        if (reader != null) {
          reader.Close();
        }
      }
    }

    /// <summary>
    /// Columns other than the five standard ones go into each TableInfo's properties as alternating
    /// name and value pairs; with no extra columns, properties stays null. A null types array
    /// disables filtering. Otherwise a row is kept when its TableType matches any entry through
    /// StringUtil.Iq. Missing standard fields default to empty strings.
    /// </summary>
    TableInfo[] ReadTableInfos(TableReader reader, string[] types) {
      ItemList2<TableInfo> result = new ItemList2<TableInfo>();
      if (reader != null) {
        ItemList2<string> columnNames = reader.GetColumnNames();
        ItemList2<string> extraColumns = new ItemList2<string>();
        if (columnNames != null) {
          for (int i = 0; i < columnNames.tG(); i++) {
            string name = columnNames.yG(i);
            if (!StringUtil.Iq("CatalogName", name) && !StringUtil.Iq("SchemaName", name) && !StringUtil.Iq("TableName", name) && !StringUtil.Iq("TableType", name) && !StringUtil.Iq("Description", name)) {
              extraColumns.Add(name);
            }
          }
        }

        while (reader.Advance()) {
          string catalog = reader.GetString("CatalogName", "");
          string schema = reader.GetString("SchemaName", "");
          string tableName = reader.GetString("TableName", "");
          string tableType = reader.GetString("TableType", "");
          string description = reader.GetString("Description", "");
          if (types != null) {
            bool matched = false;
            for (int j = 0; j < types.Length; ++j) {
              if (StringUtil.Iq(tableType, types[j])) {
                matched = true;
                break;
              }
            }
            if (!matched) {
              continue;
            }
          }

          ItemList2<String> properties = null;
          if (extraColumns.tG() > 0) {
            properties = new ItemList2<String>();
            for (int k = 0; k < extraColumns.tG(); ++k) {
              properties.Add(extraColumns.yG(k));
              properties.Add(reader.GetString(extraColumns.yG(k)));
            }
          }

          result.Add(new TableInfo(catalog, schema, tableName, tableType, null, description, false, properties));
        }
      }

      return (TableInfo[])result.T(typeof(TableInfo));
    }
  }
}
