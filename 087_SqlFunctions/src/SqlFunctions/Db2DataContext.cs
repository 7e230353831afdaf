/*
 * Adapts the shared relational data-access base to DB2. It reads catalog, schema, column and key
 * metadata from sys_* tables through ExecuteSimpleQuery, and builds the connection string from a
 * property table. It also defines the type mappings and value conversions and emits DB2-specific
 * statements (DROP/CREATE TABLE LIKE, MERGE) through ExecuteNonQuery. GetColumns may first collect
 * foreign keys with GetForeignKeyInfo and hands them to readColumns to attach referenced names.
 * MergeRows reuses GetColumns to find key columns before BuildMergeStatement. The static
 * rebuildOptions clone is shared by every instance and drives quoting and upper-casing, and a
 * nested rewriter turns INDEXOF calls into LOCATE minus one.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
  /// <summary>
  ///  Provides functionality to access DB2 database.
  /// </summary>
  internal class Db2DataContext : RealDbDataAccessBase
  {
    public Db2DataContext(IDataConnection connection) : base(connection)
    {
    }

    /// <summary>
    /// True when the provider string equals "db2" or "System.Data.CData.DB2" ignoring case; an
    /// empty value, as judged by StringUtil2.IsEmpty, returns false before any comparison.
    /// </summary>
    public static bool IsDb2Name(string provider)
    {
      return (!StringUtil2.IsEmpty(provider) && (StringUtil2.EqualsIgnoreCase(provider, "db2") || StringUtil2.EqualsIgnoreCase(provider, "System.Data.CData.DB2")));
    }

    /// <summary>
    /// Returns recommended fetch rebuild options for this database context.
    /// </summary>
    protected internal override RebuildOptions CreateRebuildOptions()
    {
      // Hands out the static shared instance itself, so every context receives the same object and
      // a change made through it is seen by all of them.
      return rebuildOptions;
    }

    public override ProviderOptions ConfigureSettings()
    {
      // Starts from the base settings and overrides only the flags below; the result is also kept
      // in Capabilities, so later reads of that property see the DB2 values.
      Capabilities = base.ConfigureSettings();
      Capabilities.IncludeViews = true;
      Capabilities.SupportedTypes = new string[] { "database", "server" };
      Capabilities.UseNativeParameters = true;
      Capabilities.AllowNullDates = true;
      Capabilities.UseQuotedIdentifiers = true;
      // The context reports itself as read-only, even though the same class also issues DROP,
      // CREATE and MERGE statements.
      Capabilities.IsReadOnly = true;

      return Capabilities;
    }

    /// <summary>
    /// Returns the list of catalogs available on the Database.
    /// </summary>
    public override CatalogInfo[] GetCatalogs()
    {
      EnsureConnected();

      LogQuery("Invoking getCatalogs()", DebugLogLevel);
      // No filter is applied; every row of sys_catalogs is read and handed to ReadCatalogs.
      return ReadCatalogs(ExecuteSimpleQuery("SELECT CatalogName FROM sys_catalogs", null));
    }

    /// <summary>
    /// Returns the list of schemas available on the database for a given catalog.
    /// </summary>
    public override SchemaInfo[] GetSchemas(string catalog)
    {
      EnsureConnected();

      LogQuery(string.Format("Invoking getSchemas({0})", catalog), DebugLogLevel);
      // The query itself has no WHERE clause and returns schemas of every catalog; the catalog
      // argument is only passed on to ReadSchemas, and the aliases rename the result columns to
      // TABLE_SCHEMA and TABLE_CATALOG.
      return ReadSchemas(ExecuteSimpleQuery("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG  FROM sys_schemas", null), catalog);
    }

    /// <summary>
    /// Returns the list of columns for the table specified.
    /// </summary>
    public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
    {
      EnsureConnected();

      LogQuery(string.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, tableName), DebugLogLevel);
      try
      {
        // Each non-null argument adds one LIKE condition, so % and _ inside a name act as
        // wildcards; single quotes are doubled to keep the value inside the literal. Example:
        // catalog null, schema "a'b", table "T" gives " WHERE  SchemaName LIKE 'a''b' AND
        // TableName LIKE 'T'".
        StringBuilder WhereClause = new StringBuilder();
        // Stays empty: the filter values are inlined into the SQL text rather than bound as
        // parameters.
        QueryParameterCollection param = new QueryParameterCollection();
        if (catalog != null)
        {
          if (WhereClause.Length == 0)
          {
            WhereClause.Append(" WHERE ");
          }
          WhereClause.Append(" CatalogName LIKE '").Append(catalog.Replace("'", "''")).Append("'");
        }
        if (schema != null)
        {
          if (WhereClause.Length == 0)
          {
            WhereClause.Append(" WHERE ");
          }
          else
          {
            WhereClause.Append(" AND ");
          }
          WhereClause.Append(" SchemaName LIKE '").Append(schema.Replace("'", "''")).Append("'");
        }
        if (tableName != null)
        {
          if (WhereClause.Length == 0)
          {
            WhereClause.Append(" WHERE ");
          }
          else
          {
            WhereClause.Append(" AND ");
          }
          WhereClause.Append(" TableName LIKE '").Append(tableName.Replace("'", "''")).Append("'");
        }

        // The SELECT is prefixed after the conditions are built; with all three arguments null the
        // text is just the SELECT, returning every column of every table.
        WhereClause.Insert(0, "SELECT * FROM sys_tablecolumns");

        DataRowCursor dataReader = null;

        try
        {
          RealDbDataAccessBase.DataSourceDescriptor[] fks = null;

          // Foreign keys are fetched only when the FetchFlag2 bit is set in the value from
          // GetConnectionId and a table name is given; otherwise fks stays null and readColumns
          // skips the matching.
          if ((GetConnectionId() & FetchFlag2) != 0 && !StringUtil2.IsEmpty(tableName))
          {
            fks = GetForeignKeyInfo(catalog, schema, tableName);
          }

          dataReader = ExecuteSimpleQuery(WhereClause.ToString(), param);
          return readColumns(dataReader, fks);
        }
        finally
        {
          // Runs whether readColumns returns or throws, so the cursor is reset on both paths.
          if (dataReader != null)
          {
            dataReader.ResetCursor();
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure inside the try, including one from GetForeignKeyInfo, is rethrown as a
        // ProviderException carrying only the derived message. EnsureConnected runs before the
        // try, so its exceptions are not wrapped.
        throw new ProviderException("DB2DataContext", ProviderException2.GetExceptionMessage(ex));
      }
    }

    /// <summary>
    /// Returns the primary key columns associated with the table.
    /// </summary>
    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName)
    {
      EnsureConnected();

      LogQuery(string.Format("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, tableName), DebugLogLevel);
      // Logs the call, then leaves the lookup entirely to the base reader.
      return ReadEvdeFenPrimaryKeys(catalog, schema, tableName);
    }

    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int constraintType)
    {
      EnsureConnected();

      LogQuery(string.Format("Invoking getForeignKeys({0}, {1}, {2}, {3})", catalog, schema, tableName, constraintType), DebugLogLevel);
      // Same pattern as GetPrimaryKeys: constraintType is only logged here and forwarded
      // unchanged.
      return ReadEvdeFenForeignKeys(catalog, schema, tableName, constraintType);
    }

    public override ValidationResult ApplyColumnTypeChanges(IResultSet resultSet, SqlTable table, ParseOptions options)
    {
      // Works on a clone so the caller's options keep their flags after this call.
      ParseOptions importOptions = options.Clone();

      // Remove column mapping options
      if (importOptions.HasParseFlag(1) && importOptions.HasValidationFlag(32))
      {
        WriteLog(InfoLogLevel, "[" + GetDisplayName() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
        // -33 is every bit except 32, so only validation flag 32 is cleared. Example: flags 40
        // (32+8) become 8.
        importOptions.validationFlags &= -33;
      }

      return base.ApplyColumnTypeChanges(resultSet, table, importOptions);
    }

    public override void MergeRows(SqlTable parentTable, SqlTable childTable, ParseOptions importOptions)
    {
      // Only the child's catalog, schema and name are normalized here; parentTable is used as
      // given when its name is built below.
      SqlTable childTableEscaped = new SqlTable(NormalizeIdentifier(childTable.GetCatalog()), NormalizeIdentifier(childTable.GetSchema()), NormalizeIdentifier(childTable.GetName()));

      // Column metadata comes from GetColumns, so this step runs the sys_tablecolumns query and
      // possibly the foreign-key query, and any failure arrives as a ProviderException.
      ColumnInfo[] columns = GetColumns(childTableEscaped.GetCatalog(), childTableEscaped.GetSchema(), childTableEscaped.GetName());
      ItemList<int> pkIndex = new ItemList<int>();
      ItemList<string> columnNameList = new ItemList<string>();
      for (int i = 0, len = columns.Length; i < len; i++)
      {
        ColumnInfo column = columns[i];

        // Add the column information
        columnNameList.Add(column.GetColumnName());

        // Records the position of each key column in the same order as columnNameList, so the
        // indexes line up with the names BuildMergeStatement walks.
        if (TableOperations.IsKeyColumn(column, importOptions))
        {
          pkIndex.Add(i);
        }
      }

      // Copies the collected positions into a plain array. Example: columns ID, NAME, CODE with ID
      // and CODE as keys give {0, 2}.
      int[] importKeys = new int[pkIndex.GetCount()];
      for (int i = 0; i < importKeys.Length; i++)
      {
        importKeys[i] = pkIndex.GetAt(i);
      }

      // The child table is the MERGE target (A) and the parent is the source (B), so rows flow
      // from parentTable into childTable.
      string query = BuildMergeStatement(BuildTableName(childTableEscaped), BuildTableName(parentTable), columnNameList, importKeys);

      SQLQuery queryObject = new SQLQuery(new SqlParser(query, null, StatementType.UNKNOWN), 1);
      ExecuteNonQuery(queryObject, null, 0);
    }

    public override SqlTable CreateTempTable(SqlTable rootTable, SqlTable originalParent, bool isOverwrite, ParseOptions importOptions)
    {
      SqlTable parentTable = new SqlTable(NormalizeIdentifier(rootTable.GetCatalog()), NormalizeIdentifier(rootTable.GetSchema()), NormalizeIdentifier(rootTable.GetName()));
      SqlTable childTable = new SqlTable(NormalizeIdentifier(originalParent.GetCatalog()), NormalizeIdentifier(originalParent.GetSchema()), NormalizeIdentifier(originalParent.GetName()));

      string parentTableSql = BuildTableName(parentTable);
      string childTableSql = BuildTableName(childTable);

      // With overwrite set, the drop runs inside a compound block whose handler for SQLSTATE 42704
      // (undefined name) does nothing, so a missing child table is not an error. The name sits
      // inside a quoted EXECUTE IMMEDIATE string, hence the doubled quotes.
      if (isOverwrite)
      {
        string dropSql;
          dropSql =
              "BEGIN\n" +
              "  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704' BEGIN END;\n" +
              "  EXECUTE IMMEDIATE 'DROP TABLE " + childTableSql.Replace("'", "''") + "';\n" +
              "END\n";

        SQLQuery dropTableQuery = new SQLQuery(new SqlParser(dropSql, null, StatementType.UNKNOWN), 1);
        ExecuteNonQuery(dropTableQuery, null, 0);
      }

      // CREATE TABLE ... LIKE copies the column definitions of the parent (the normalized
      // rootTable) into the new child table named after originalParent.
      string createSql = "CREATE TABLE {0} LIKE {1}";
      SQLQuery createTableQuery = new SQLQuery(new SqlParser(string.Format(createSql, childTableSql, parentTableSql), null, StatementType.UNKNOWN), 1);
      ExecuteNonQuery(createTableQuery, null, 0);

      // Returns the normalized names, not the caller's originalParent object.
      return childTable;
    }

    protected internal override string GetProviderName() { return "DB2"; }

    protected internal override DataProvider CreateDialect(string catalog, string schema, TypedHashtable<string, string> properties)
    {
      // Always the same dialect; catalog, schema and properties are ignored.
      return DataProvider.GetProvider("System.Data.CData.DB2");
    }

    protected internal override CatalogSchemaModifier CreateQueryModifier()
    {
      // Both modifyCatalog and modifySchema are enabled for the INDEXOF rewriter.
      return new IndexOfRewriter(this, true, true);
    }

    protected internal override string BuildConnectionString(TypedHashtable<string, string> connectionProperties)
    {
      StringBuilder sb = new StringBuilder();
      string server = connectionProperties.Get("server");
      // Server and port are required and throw a ProviderException when null or empty. Database,
      // user and password are optional and are skipped when empty.
      if (server == null || server.Length <= 0)
      {
        throw new ProviderException("DB2", "You must provide a server to connect.");
      }
      // Server, port and database are appended as given, while user and password pass through
      // QuoteConnectionValue. Example: server "h", port "50000", no database, user "u" gives
      // "Server=h;Port=50000;User=" plus the quoted user and ";".
      sb.Append("Server=").Append(server).Append(";");

      string port = connectionProperties.Get("port");
      if (port == null || port.Length <= 0)
      {
         throw new ProviderException("DB2", "To connect please provide a value for port.");
      }
      sb.Append("Port=").Append(port).Append(";");

      string database = connectionProperties.Get("database");
      if (database != null && database.Length > 0)
      {
        sb.Append("Database=").Append(database).Append(";");
      }

      string user = connectionProperties.Get("user");
      if (user != null && user.Length > 0)
      {
        sb.Append("User=").Append(QuoteConnectionValue(user)).Append(";");
      }

      string password = connectionProperties.Get("password");
      if (password != null && password.Length > 0)
      {
        sb.Append("Password=").Append(QuoteConnectionValue(password)).Append(";");
      }

      return sb.ToString();
    }

    protected internal override string GetIdentityValueSql(string colName, string catalog, string schema, string tableName)
    {
      // The identity value is read as the column's current maximum rather than from a sequence or
      // identity function.
      string parentTableSql = BuildTableName(new SqlTable(catalog, schema, tableName));
      // When the options say DB2 stores upper-case identifiers, both the built table name and the
      // column are upper-cased. Example: column "id" becomes "SELECT MAX(ID) AS ID FROM " plus the
      // upper-cased table name.
      parentTableSql = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(parentTableSql) : parentTableSql;
      colName = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(colName) : colName;
      return string.Format("SELECT MAX({0}) AS {0} FROM {1}", colName, parentTableSql);
    }

    /// <summary>
    /// Returns the mapping of vendor specified datatype for this database provider.
    /// </summary>
    protected internal override ObjectList CreateTypeMappings()
    {
      ObjectList list = new ObjectList();

      // Several entries share a DataType with increasing ColumnSize. VARCHAR maps to VARCHAR up to
      // 4000, then CLOB at 1048576 and CLOB({0}) at int.MaxValue. BINARY steps through BINARY 255,
      // VARBINARY 32704, BLOB 1048576 and BLOB({0}) at int.MaxValue.
      ColumnTypeInfo vc_nv_varying_4000 = new ColumnTypeInfo();
      vc_nv_varying_4000.ColumnSize = 4000;
      vc_nv_varying_4000.CreateFormat = "VARCHAR({0})";
      vc_nv_varying_4000.CreateParameters = "length";
      vc_nv_varying_4000.DataType = "VARCHAR";
      vc_nv_varying_4000.IsFixedLength = false;
      vc_nv_varying_4000.IsFixedPrecisionScale = true;
      vc_nv_varying_4000.Prefix = null;
      vc_nv_varying_4000.Suffix = null;
      vc_nv_varying_4000.ProviderDbType = 16;
      vc_nv_varying_4000.TypeName = "VARCHAR";
      list.Add(vc_nv_varying_4000);

      ColumnTypeInfo vc_nv_varying = new ColumnTypeInfo();
      vc_nv_varying.ColumnSize = 1048576;
      // This CLOB entry takes no length parameter and is marked fixed length, unlike the CLOB({0})
      // entry that follows.
      vc_nv_varying.CreateFormat = "CLOB";
      vc_nv_varying.CreateParameters = null;
      vc_nv_varying.DataType = "VARCHAR";
      vc_nv_varying.IsFixedLength = true;
      vc_nv_varying.IsFixedPrecisionScale = true;
      vc_nv_varying.Prefix = null;
      vc_nv_varying.Suffix = null;
      vc_nv_varying.ProviderDbType = 16;
      vc_nv_varying.TypeName = "CLOB";
      list.Add(vc_nv_varying);

      ColumnTypeInfo vc_nv_varying_max = new ColumnTypeInfo();
      vc_nv_varying_max.ColumnSize = int.MaxValue;
      vc_nv_varying_max.CreateFormat = "CLOB({0})";
      vc_nv_varying_max.CreateParameters = "length";
      vc_nv_varying_max.DataType = "VARCHAR";
      vc_nv_varying_max.IsFixedLength = false;
      vc_nv_varying_max.IsFixedPrecisionScale = true;
      vc_nv_varying_max.Prefix = null;
      vc_nv_varying_max.Suffix = null;
      vc_nv_varying_max.ProviderDbType = 16;
      vc_nv_varying_max.TypeName = "CLOB";
      list.Add(vc_nv_varying_max);

      // BIT values are stored as SMALLINT, with the same size and create format as the plain
      // SMALLINT entry further down.
      ColumnTypeInfo vc_bool = new ColumnTypeInfo();
      vc_bool.ColumnSize = 5;
      vc_bool.CreateFormat = "SMALLINT";
      vc_bool.CreateParameters = null;
      vc_bool.DataType = "BIT";
      vc_bool.IsFixedLength = true;
      vc_bool.IsFixedPrecisionScale = true;
      vc_bool.Prefix = null;
      vc_bool.Suffix = null;
      vc_bool.ProviderDbType = 3;
      vc_bool.TypeName = "SMALLINT";
      list.Add(vc_bool);

      // Despite taking a length, BINARY here is marked variable length, like the VARBINARY entry
      // after it.
      ColumnTypeInfo vc_varbinary = new ColumnTypeInfo();
      vc_varbinary.ColumnSize = 255;
      vc_varbinary.CreateFormat = "BINARY({0})";
      vc_varbinary.CreateParameters = "length";
      vc_varbinary.DataType = "BINARY";
      vc_varbinary.IsFixedLength = false;
      vc_varbinary.IsFixedPrecisionScale = true;
      vc_varbinary.Prefix = null;
      vc_varbinary.Suffix = null;
      vc_varbinary.ProviderDbType = 1;
      vc_varbinary.TypeName = "BINARY";
      list.Add(vc_varbinary);

      ColumnTypeInfo vc_varbin = new ColumnTypeInfo();
      vc_varbin.ColumnSize = 32704;
      vc_varbin.CreateFormat = "VARBINARY({0})";
      vc_varbin.CreateParameters = "length";
      vc_varbin.DataType = "BINARY";
      vc_varbin.IsFixedLength = false;
      vc_varbin.Prefix = null;
      vc_varbin.IsFixedPrecisionScale = true;
      vc_varbin.Suffix = null;
      vc_varbin.ProviderDbType = 1;
      vc_varbin.TypeName = "VARBINARY";
      list.Add(vc_varbin);

      ColumnTypeInfo vc_varbin_max = new ColumnTypeInfo();
      vc_varbin_max.ColumnSize = 1048576;
      vc_varbin_max.CreateFormat = "BLOB";
      vc_varbin_max.CreateParameters = null;
      vc_varbin_max.DataType = "BINARY";
      vc_varbin_max.IsFixedLength = true;
      vc_varbin_max.IsFixedPrecisionScale = true;
      vc_varbin_max.Prefix = null;
      vc_varbin_max.Suffix = null;
      vc_varbin_max.ProviderDbType = 1;
      vc_varbin_max.TypeName = "BLOB";
      list.Add(vc_varbin_max);

      ColumnTypeInfo vc_varbinary_max = new ColumnTypeInfo();
      vc_varbinary_max.ColumnSize = int.MaxValue;
      vc_varbinary_max.CreateFormat = "BLOB({0})";
      vc_varbinary_max.CreateParameters = "length";
      vc_varbinary_max.DataType = "BINARY";
      vc_varbinary_max.IsFixedPrecisionScale = true;
      vc_varbinary_max.IsFixedLength = false;
      vc_varbinary_max.Prefix = null;
      vc_varbinary_max.Suffix = null;
      vc_varbinary_max.ProviderDbType = 1;
      vc_varbinary_max.TypeName = "BLOB";
      list.Add(vc_varbinary_max);

      ColumnTypeInfo vc_bigint = new ColumnTypeInfo();
      vc_bigint.ColumnSize = 20;
      vc_bigint.CreateFormat = "BIGINT";
      vc_bigint.CreateParameters = null;
      vc_bigint.DataType = "BIGINT";
      vc_bigint.IsFixedLength = true;
      vc_bigint.IsFixedPrecisionScale = true;
      vc_bigint.Prefix = null;
      vc_bigint.Suffix = null;
      vc_bigint.ProviderDbType = 12;
      vc_bigint.TypeName = "BIGINT";
      list.Add(vc_bigint);

      ColumnTypeInfo vc_int = new ColumnTypeInfo();
      vc_int.ColumnSize = 10;
      vc_int.CreateFormat = "INT";
      vc_int.CreateParameters = null;
      vc_int.DataType = "INTEGER";
      vc_int.IsFixedLength = true;
      vc_int.IsFixedPrecisionScale = true;
      vc_int.Prefix = null;
      vc_int.Suffix = null;
      vc_int.ProviderDbType = 11;
      vc_int.TypeName = "INT";
      list.Add(vc_int);

      ColumnTypeInfo vc_smallint = new ColumnTypeInfo();
      vc_smallint.ColumnSize = 5;
      vc_smallint.CreateFormat = "SMALLINT";
      vc_smallint.CreateParameters = null;
      vc_smallint.DataType = "SMALLINT";
      vc_smallint.IsFixedLength = true;
      vc_smallint.IsFixedPrecisionScale = true;
      vc_smallint.Prefix = null;
      vc_smallint.Suffix = null;
      vc_smallint.ProviderDbType = 10;
      vc_smallint.TypeName = "SMALLINT";
      list.Add(vc_smallint);

      ColumnTypeInfo vc_real = new ColumnTypeInfo();
      vc_real.ColumnSize = 24;
      vc_real.CreateFormat = "REAL";
      vc_real.CreateParameters = null;
      vc_real.DataType = "FLOAT";
      vc_real.IsFixedLength = true;
      vc_real.IsFixedPrecisionScale = true;
      vc_real.Prefix = null;
      vc_real.Suffix = null;
      vc_real.ProviderDbType = 15;
      vc_real.TypeName = "REAL";
      list.Add(vc_real);

      ColumnTypeInfo vc_double = new ColumnTypeInfo();
      vc_double.ColumnSize = 53;
      vc_double.CreateFormat = "DOUBLE";
      vc_double.CreateParameters = null;
      vc_double.DataType = "DOUBLE";
      vc_double.IsFixedLength = true;
      vc_double.IsFixedPrecisionScale = true;
      vc_double.Prefix = null;
      vc_double.Suffix = null;
      vc_double.ProviderDbType = 8;
      vc_double.TypeName = "DOUBLE";
      list.Add(vc_double);

      // The only entry with two create parameters, precision then scale, filling the {0} and {1}
      // of DECIMAL({0}, {1}); it also sets Prefix "31" and Suffix "0".
      ColumnTypeInfo vc_numeric = new ColumnTypeInfo();
      vc_numeric.ColumnSize = 31;
      vc_numeric.CreateFormat = "DECIMAL({0}, {1})";
      vc_numeric.CreateParameters = "precision, scale";
      vc_numeric.IsFixedLength = true;
      vc_numeric.DataType = "DECIMAL";
      vc_numeric.IsFixedPrecisionScale = false;
      vc_numeric.Prefix = "31";
      vc_numeric.Suffix = "0";
      vc_numeric.ProviderDbType = 7;
      vc_numeric.TypeName = "DECIMAL";
      list.Add(vc_numeric);

      ColumnTypeInfo vc_date = new ColumnTypeInfo();
      vc_date.ColumnSize = 10;
      vc_date.CreateFormat = "DATE";
      vc_date.CreateParameters = null;
      vc_date.DataType = "DATE";
      vc_date.IsFixedLength = true;
      vc_date.IsFixedPrecisionScale = true;
      vc_date.Prefix = null;
      vc_date.Suffix = null;
      vc_date.ProviderDbType = 5;
      vc_date.TypeName = "DATE";
      list.Add(vc_date);

      ColumnTypeInfo vc_time = new ColumnTypeInfo();
      vc_time.ColumnSize = 8;
      vc_time.CreateFormat = "TIME";
      vc_time.CreateParameters = null;
      vc_time.DataType = "TIME";
      vc_time.IsFixedLength = true;
      vc_time.IsFixedPrecisionScale = true;
      vc_time.Prefix = null;
      vc_time.Suffix = null;
      vc_time.ProviderDbType = 17;
      vc_time.TypeName = "TIME";
      list.Add(vc_time);

      ColumnTypeInfo vc_timestamp = new ColumnTypeInfo();
      vc_timestamp.ColumnSize = 32;
      vc_timestamp.CreateFormat = "TIMESTAMP";
      vc_timestamp.CreateParameters = null;
      vc_timestamp.DataType = "TIMESTAMP";
      vc_timestamp.IsFixedLength = true;
      vc_timestamp.IsFixedPrecisionScale = true;
      vc_timestamp.Prefix = null;
      vc_timestamp.Suffix = null;
      vc_timestamp.ProviderDbType = 6;
      vc_timestamp.TypeName = "TIMESTAMP";
      list.Add(vc_timestamp);

      // UUID columns are created as VARCHAR(36); ProviderDbType 9 here matches the type that
      // ConvertValue turns into a string.
      ColumnTypeInfo vc_uuid = new ColumnTypeInfo();
      vc_uuid.TypeName = "VARCHAR(36)";
      vc_uuid.ProviderDbType = 9;
      vc_uuid.ColumnSize = 36;
      vc_uuid.CreateFormat = "VARCHAR(36)";
      vc_uuid.CreateParameters = null;
      vc_uuid.DataType = "UUID";
      vc_uuid.IsFixedLength = false;
      vc_uuid.IsFixedPrecisionScale = false;
      vc_uuid.Prefix = null;
      vc_uuid.Suffix = null;
      list.Add(vc_uuid);

      return list;
    }

    /// <summary>
    /// DateValue is checked first, so a date is never stringified even when type is 9. A null value
    /// with type 9 is returned as null.
    /// </summary>
    protected internal override object ConvertValue(object value, int type, int maxlength)
    {
      if (value is DateValue)
        return ReadTimeValue((DateValue)value, StoreGmtDateTime);
      if (type == 9)
        return value == null ? null : value.ToString();

      // Every other value and type goes through the base conversion unchanged.
      return base.ConvertValue(value, type, maxlength);
    }

    #region Private Methods
    private ColumnInfo[] readColumns(DataRowCursor dataReader, RealDbDataAccessBase.DataSourceDescriptor[] fks)
    {
      ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();

      while (dataReader.ReadNext())
      {
        string colName = dataReader.GetString("ColumnName");
        string tableName = dataReader.GetString("TableName");
        string schemaName = dataReader.GetString("SchemaName");
        string catalogName = dataReader.GetString("CatalogName");
        // A missing Length falls back to 2000 and a missing DataType to -99, through
        // GetIntOrDefault.
        int length = dataReader.GetIntOrDefault("Length", 2000);
        int iType = dataReader.GetIntOrDefault("DataType", -99);
        string rawName = null;

        // Column names are compared case-sensitively and the first matching foreign key wins. The
        // catalog and schema parts use QuoteIdentifierWithDot's output directly, while table and
        // column each get an explicit "." before them.
        if (fks != null)
        {
          foreach (RealDbDataAccessBase.DataSourceDescriptor fk in fks)
          {
            if (StringUtil2.CaseSensitiveCompare(fk.ColumnName, colName))
            {
              StringBuilder rn = new StringBuilder();
              rn.Append(rebuildOptions.QuoteIdentifierWithDot(fk.ReferencedCatalog));
              rn.Append(rebuildOptions.QuoteIdentifierWithDot(fk.ReferencedSchema));
              rn.Append(".").Append(rebuildOptions.QuoteIdentifierWithDot(fk.ReferencedTable));
              rn.Append(".").Append(rebuildOptions.QuoteIdentifierWithDot(fk.ReferencedColumn));
              rawName = rn.ToString();
              break;
            }
          }
        }

        // Each column carries the pair "SystemDataType" and the name GetTypeNameByCode returns for
        // its numeric type.
        ItemList<string> attributes = new ItemList<string>();
        attributes.Add("SystemDataType");
        attributes.Add(GetTypeNameByCode(iType));

        // IsNullable is read as text and cast with a false default, while the other flags are read
        // as booleans directly.
        columns.Add(new ColumnInfo(dataReader.GetInt("Ordinal"), catalogName, schemaName, tableName, colName, iType, 2,
                                   length, dataReader.GetInt("NumericPrecision"), dataReader.GetInt("NumericScale"), dataReader.GetBool("IsGeneratedColumn"), true,
                                   dataReader.GetBool("IsHidden"), StringUtil2.Cast(dataReader.GetString("IsNullable"), false),
                                   dataReader.GetBool("IsReadOnly"), dataReader.GetBool("IsKey"), dataReader.GetBool("IsAutoIncrement"), dataReader.GetString("Description"), rawName, attributes));
      }

      return columns.ToArray(typeof(ColumnInfo));
    }

    /// <summary>
    /// Reads foreign-key rows for the same filters as GetColumns, appended with AND after the
    /// IsForeignKey condition. The result has one descriptor per key column, pairing the local
    /// column with the referenced catalog, schema, table and column.
    /// </summary>
    private RealDbDataAccessBase.DataSourceDescriptor[] GetForeignKeyInfo(string catalog, string schema, string tableName)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("SELECT * FROM SYS_KEYCOLUMNS WHERE IsForeignKey = TRUE");
      if (catalog != null)
      {
        sb.Append(" AND CatalogName LIKE '").Append(catalog.Replace("'", "''")).Append("'");
      }
      if (schema != null)
      {
        sb.Append(" AND SchemaName LIKE '").Append(schema.Replace("'", "''")).Append("'");
      }
      if (tableName != null)
      {
        sb.Append(" AND TableName LIKE '").Append(tableName.Replace("'", "''")).Append("'");
      }

      DataRowCursor dataReader = null;

      try
      {
        // Exceptions are not caught here; they propagate to GetColumns, which wraps them, while
        // the finally still resets the cursor.
        dataReader = ExecuteSimpleQuery(sb.ToString(), new QueryParameterCollection());
        ItemList<RealDbDataAccessBase.DataSourceDescriptor> fks = new ItemList<RealDbDataAccessBase.DataSourceDescriptor>();
        while (dataReader.ReadNext())
        {
          string colName = dataReader.GetString("ColumnName");
          string pkCatalogName = dataReader.GetString("ReferencedCatalogName");
          string pkSchemaName = dataReader.GetString("ReferencedSchemaName");
          string pkTableName = dataReader.GetString("ReferencedTableName");
          string pkColumnName = dataReader.GetString("ReferencedColumnName");

          fks.Add(new RealDbDataAccessBase.DataSourceDescriptor(colName, pkCatalogName, pkSchemaName, pkTableName, pkColumnName));
        }

        return fks.ToArray(typeof(RealDbDataAccessBase.DataSourceDescriptor));
      }
      finally
      {
        if (dataReader != null)
        {
          dataReader.ResetCursor();
        }
      }
    }

    /// <summary>
    /// Builds one MERGE statement in the column order given. Key columns form the ON clause joined
    /// by AND, non-key columns form the UPDATE SET list, and every column goes into the INSERT list
    /// and VALUES. Example: ID, NAME with keys {0} gives ON (A.ID=B.ID), UPDATE SET A.NAME=B.NAME
    /// and INSERT (ID,NAME) VALUES (B.ID,B.NAME), with each name quoted.
    /// </summary>
    private string BuildMergeStatement(string targetTable, string sourceTable, ItemList<string> columnNames, int[] keyIndexes)
    {
      // Upper-casing is applied to the already built table names and to each column before
      // quoting, matching GetIdentityValueSql.
      targetTable = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(targetTable) : targetTable;
      sourceTable = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(sourceTable) : sourceTable;

      StringBuilder insertColumns = new StringBuilder();
      StringBuilder onClause = new StringBuilder();
      StringBuilder insertValues = new StringBuilder();
      StringBuilder updateSet = new StringBuilder();

      for (int i = 0; i < columnNames.GetCount(); i++)
      {
        string column = columnNames.GetAt(i);
        column = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.ToUpper(column) : column;

        if (insertColumns.Length > 0)
        {
          insertColumns.Append(",");
        }
        insertColumns.Append(QuoteIdentifier(column));

        bool isKey = false;
        // Linear scan of the key positions for each column; break stops after the first match, so
        // a repeated index adds only one ON condition.
        for (int k = 0; k < keyIndexes.Length; k++)
        {
          if (keyIndexes[k] == i)
          {
            isKey = true;
            if (onClause.Length > 0)
            {
              onClause.Append(" AND ");
            }
            onClause.Append("A.").Append(QuoteIdentifier(column)).Append("=B.").Append(QuoteIdentifier(column));
            break;
          }
        }

        if (!isKey)
        {
          if (updateSet.Length > 0)
          {
            updateSet.Append(",");
          }
          updateSet.Append("A.").Append(QuoteIdentifier(column)).Append("=B.").Append(QuoteIdentifier(column));
        }

        if (insertValues.Length > 0)
        {
          insertValues.Append(",");
        }
        insertValues.Append("B.").Append(QuoteIdentifier(column));
      }

      // When every column is a key, updateSet is empty and the WHEN MATCHED branch is left out, so
      // matching rows are left unchanged.
      return "MERGE INTO " + targetTable + " A USING " + sourceTable + " B ON (" + onClause.ToString() + ")"
        + (updateSet.Length > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSet.ToString() : "")
        + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
    }
    #endregion

    #region Fields
    /// <summary>
    /// A single clone of the DB2 defaults shared by all instances; CreateRebuildOptions,
    /// GetIdentityValueSql, readColumns and BuildMergeStatement all read from it.
    /// </summary>
    private static EvdeFen.Sql.RebuildOptions rebuildOptions = EvdeFen.Sql.RebuildOptions.DB2.Clone();
    #endregion

    /// <summary>
    /// Rewrites INDEXOF(p0, p1) into LOCATE(p1, p0) - 1. DB2's LOCATE takes the search string first
    /// and returns a 1-based position, or 0 when absent. Example: INDEXOF('abc', 'c') becomes
    /// LOCATE('c', 'abc') - 1 = 2, and a missing string gives -1.
    /// </summary>
    private sealed class IndexOfRewriter : CatalogSchemaModifier
    {
      public IndexOfRewriter(RealDbDataAccessBase owner, bool modifyCatalog, bool modifySchema) : base(owner, modifyCatalog, modifySchema)
      {
      }
      protected override SqlExpression Visit (SqlExpression expression) {
        if (expression is SqlFormulaColumn) {
          SqlFormulaColumn formulaColumn = (SqlFormulaColumn)expression;
          // The name match is case-sensitive, so only the exact spelling INDEXOF is rewritten.
          if (StringUtil2.CaseSensitiveCompare(formulaColumn.GetColumnName(), "INDEXOF")) {
            var parameters = formulaColumn.GetParameters();
            var parameter0 = parameters.Get(0);
            var parameter1 = parameters.Get(1);
            // The swap changes the formula's own parameter list in place before that list is
            // reused by the new LOCATE formula.
            parameters.Set(0, parameter1);
            parameters.Set(1, parameter0);
            var newFormula = new SqlFormulaColumn("LOCATE", formulaColumn.GetAlias(), parameters, formulaColumn.HasAlias(), formulaColumn.GetOverClause());
            return new SqlOperationExpression(SqlOperationType.MINUS,
              newFormula,
              new SqlValueExpression(SqlValueType.NUMBER, "1")
            );
          }
        }
        // Anything that is not an INDEXOF formula goes to the base visitor unchanged.
        return base.Visit(expression);
      }

      /// <summary>
      /// Same rewrite for select-list positions; the subtraction is wrapped in SqlOperationColumn
      /// so a column is returned, and the original alias stays on the inner LOCATE formula.
      /// </summary>
      protected override SqlColumn Visit (SqlColumn column) {
        if (column is SqlFormulaColumn) {
          SqlFormulaColumn formulaColumn = (SqlFormulaColumn)column;
          if (StringUtil2.CaseSensitiveCompare(formulaColumn.GetColumnName(), "INDEXOF")) {
            var parameters = formulaColumn.GetParameters();
            var parameter0 = parameters.Get(0);
            var parameter1 = parameters.Get(1);
            parameters.Set(0, parameter1);
            parameters.Set(1, parameter0);
            var newFormula = new SqlFormulaColumn("LOCATE", formulaColumn.GetAlias(), parameters, formulaColumn.HasAlias(), formulaColumn.GetOverClause());
            return new SqlOperationColumn(
              new SqlOperationExpression(SqlOperationType.MINUS,
                newFormula,
                new SqlValueExpression(SqlValueType.NUMBER, "1")
              )
            );
          }
        }
        return base.Visit(column);
      }
    }
  }
}
