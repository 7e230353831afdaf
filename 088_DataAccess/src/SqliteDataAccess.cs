/*
 * Adapts the shared RealDbDataAccess machinery to SQLite. Metadata calls report one fixed catalog,
 * EvdeFen, and one schema named after ProviderName. Tables, views and columns are read from the
 * ADO.NET connection's GetSchema collections and turned into info objects by the Create*Info
 * overrides. Writes go through PrepareUpsertCommand, which must run first to produce the command
 * and the DataTable that SetUpsertParameters later fills with rows. Every statement built here
 * names only the bare table through GetQuotedTableName. BuildConnectionString checks the database
 * file before connecting, and OnConnected then adjusts parsing for data sources starting with a
 * backslash.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
using System.Data.Common;

namespace DataAccess {
  /// <summary>
  /// The SQLite Driver.
  /// </summary>
  internal class SqliteDataAccess : RealDbDataAccess {
    /// <summary>
    /// Creates a new <see cref="SqliteDataAccess" /> object with the specified client connection.
    /// </summary>
    /// <param name="connection">
    /// The client object.
    /// </param>
    public SqliteDataAccess(IDataConnection connection) : base(connection) {}

    /// <summary>
    /// Builds the capabilities object on the first call and returns that same instance on every
    /// later call; "data source" is the single string placed in f.
    /// </summary>
    public override ProviderCapabilities GetCache() {
      if (capabilities == null) {
        capabilities = new ProviderCapabilities();
        capabilities.F = false;
        capabilities.f = new string[] {
          "data source"
        };
        capabilities.v = true;
        capabilities.I = true;
      }
      return capabilities;
    }

    public override string GetServerName() {
      return "SQLiteDataAccess";
    }

    /// <summary>
    /// Returns exactly one catalog, EvdeFen, whatever the database file holds; GetCatalogName2
    /// reports the same name, so catalog values from metadata rows agree with this list.
    /// </summary>
    public override CatalogInfo[] GetCatalogs() {
      EnsureConnected();
      n("Invoking getCatalogs()", api);
      n("Single Catalog:EvdeFen", api);
      return new CatalogInfo[] {
        new CatalogInfo("EvdeFen", null)
      };
    }

    public override SchemaInfo[] GetSchemas(string catalog) {
      EnsureConnected();
      n(StringUtil.YR("Invoking getSchemas({0})", new String[] {
        catalog
      }), api);
      // A null catalog counts as a match; any catalog that StringUtil.Iq does not match against
      // EvdeFen yields an empty array instead of an error.
      if (catalog != null && !StringUtil.Iq(catalog, "EvdeFen")) {
        return new SchemaInfo[0];
      } else {
        n(StringUtil.YR("Single Schema. Catalog:{0}, Schema:{1}", new String[] {
          "EvdeFen",
          ProviderName()
        }), api);
        return new SchemaInfo[] {
          new SchemaInfo("EvdeFen", ProviderName(), null)
        };
      }
    }

    /// <summary>
    /// Catalog and schema are ignored because only the single fixed catalog and schema exist here,
    /// so lookup is by table name alone; GetForeignKeys below does the same.
    /// </summary>
    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      return ReadSqlitePrimaryKeys(table);
    }

    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) {
      return ReadSqliteForeignKeys(table, keyType);
    }

    public override ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings) {
      // The flags are changed on the object returned by settings.Y(), and that object, not
      // settings, is what the base mapper receives.
      ConnectionSettings adjusted = settings.Y();
      // When adjusted.b(1) holds, bits 32 and 16 of N are cleared and each clearing is logged, so
      // the base mapping runs without column type or size alteration; for example N = 48 becomes 0
      // and N = 33 becomes 1.
      if (adjusted.b(1)) {
        if (adjusted.C(32)) {
          adjusted.N &= ~32;
          i(columnLogLevel, LogEntry2.LogManager.b(GetUserName()), "The column data type alteration is disabled.");
        }
        if (adjusted.C(16)) {
          adjusted.N &= ~16;
          i(columnLogLevel, LogEntry2.LogManager.b(GetUserName()), "The column size alteration is disabled.");
        }
      }
      return base.MapRow(resultSet, table, adjusted);
    }

    public override DbCommand PrepareUpsertCommand(SqlTable table, ColumnInfo[] columns, int[] ordinals, out DataTable parameterTable) {
      RebuildOptions quoteOptions = rebuildOptions;
      TextBuffer columnList = new TextBuffer();
      TextBuffer valueList = new TextBuffer();
      for (int index = 0; index < ordinals.Length; index++) {
        if (ordinals[index] != -1) {
          ColumnInfo column = columns[ordinals[index]];
          if (columnList.GetLength() > 0) {
            columnList.Append(",");
            valueList.Append(",");
          }
          columnList.Append(quoteOptions.QuoteIdentifierWithDot(column.GetColumnName()));
          // The VALUES placeholder is rendered with rebuildOptions, while the matching
          // ParameterName below comes from the same @pN text via CreateRebuildOptions(); both
          // loops skip the same positions, so placeholders and parameters stay aligned.
          valueList.Append(new SqlValueExpression("@p" + (index + 1)).GetValueAsNamedParameter(quoteOptions));
        }
      }
      string tableName = GetQuotedTableName(table);
      string sql = "REPLACE INTO " + tableName + " (" + columnList.ToString() + ") " + "VALUES (" + valueList.ToString() + ")";
      RebuildOptions parameterOptions = CreateRebuildOptions();
      DbCommand command = GetDbConnection().CreateCommand();
      command.CommandText = sql;
      // No output values are copied back to the source row after execution.
      command.UpdatedRowSource = UpdateRowSource.None;
      // parameterTable gets one object-typed column per added parameter, in parameter order and
      // named like each parameter's SourceColumn, so rows added by SetUpsertParameters line up
      // with the command's parameters.
      parameterTable = new DataTable();
      for (int position = 0; position < ordinals.Length; position++) {
        if (ordinals[position] != -1) {
          ColumnInfo column = columns[ordinals[position]];
          DbParameter parameter = command.CreateParameter();
          parameter.SourceColumn = column.GetColumnName();
          // The column's type code is cast straight to the DbType enumeration, so a code such as
          // 16 becomes DbType.String and 11 becomes DbType.Int32.
          parameter.DbType = (DbType)column.GetDataType();
          parameter.ParameterName = new SqlValueExpression("@p" + (position + 1)).GetValueAsNamedParameter(parameterOptions);
          command.Parameters.Add(parameter);
          parameterTable.Columns.Add(new DataColumn(column.GetColumnName(), typeof (object)));
        }
      }
      return command;
    }

    /// <summary>
    /// values must follow the column order built by PrepareUpsertCommand, that is, the order of the
    /// non -1 ordinals; DataRowCollection.Add throws ArgumentException when given more values than
    /// the table has columns.
    /// </summary>
    public override void SetUpsertParameters(DataTable parameterTable, object[] values) {
      parameterTable.Rows.Add(values);
    }

    /// <summary>
    /// The returned table carries the normalized catalog, schema and name of target, but
    /// GetQuotedTableName drops catalog and schema, so both statements name bare tables. CREATE
    /// TABLE ... AS SELECT * copies the source's columns and rows into a new table; without
    /// dropExisting, an existing table of that name makes SQLite reject the CREATE.
    /// </summary>
    public override SqlTable CreateTempTableFrom(SqlTable source, SqlTable target, bool dropExisting, ConnectionSettings settings) {
      SqlTable tempTable = new SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
      string tempName = GetQuotedTableName(tempTable);
      string sourceName = GetQuotedTableName(source);

      // Dropping runs before creation so the CREATE does not collide with an earlier copy, and IF
      // EXISTS keeps the drop from failing when there is none.
      if (dropExisting) {
        String dropTemplate="DROP TABLE IF EXISTS {0};\n";
        string dropSql=StringUtil.YR(dropTemplate, new String[] { tempName });
        o(new SQLQuery(new SqlParser(dropSql, (SqlStatement)null, StatementType.DROP),1), (QueryParameterCollection)null, 0);
      }

      string createSql = StringUtil.YR("CREATE TABLE {0} AS SELECT * FROM {1};", new String[] {tempName, sourceName});
      o(new SQLQuery(new SqlParser(createSql, (SqlStatement)null, StatementType.CREATE), 1), (QueryParameterCollection)null, 0);
      return tempTable;
    }

    /// <summary>
    /// catalog and schema are not used as GetSchema restrictions and are only passed on to
    /// ReadTables. The tables flag picks between the Tables collection, restricted in its fourth
    /// slot to TABLE, and the Views collection with no restrictions set.
    /// </summary>
    protected internal override TableInfo[] GetTableInfos(string catalog, string schema, bool tables) {
      EnsureConnected();
      n(StringUtil.YR("Invoking getTables({0}, {1})", new string[] { catalog, schema }), api);
      TableReader reader;
      
      if (tables) {
	      reader = new TableReader(dbConnection.GetSchema("Tables", new [] { null, null, null, "TABLE" }));
	  } else {
	  	reader=new TableReader(dbConnection.GetSchema("Views",new string[] {null,null,null}));
	  }

      return ReadTables(reader, catalog, schema, tables);
    }

    /// <summary>
    /// The base work runs first; then the live connection's connection string is checked for a data
    /// source that starts with a backslash.
    /// </summary>
    protected internal override void OnConnected(DbConnection connection) {
      base.OnConnected(connection);
      EnableParseViaFramework(connection);
    }

    public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
      EnsureConnected();
      n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), columnLogLevel);
      // Only the table name, in the third restriction slot, limits the Columns collection, and
      // ReadColumns starts with an empty name list.
      TableReader reader = new TableReader(dbConnection.GetSchema("Columns", new [] { null, null, table }));
      return ReadColumns(reader, new ItemList2<string>(), catalog, schema, table);
    }

    /// <summary>
    /// SQLite has no stored procedures, so after the connection check and log entry an empty array
    /// is returned; GetProcedureParameters does the same.
    /// </summary>
    public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      EnsureConnected();
      n(StringUtil.YR("Invoking getProcedures({0}, {1})", new string[] { catalog, schema }), api);
      return new SpInfo[0];
    }

    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      EnsureConnected();
      n(StringUtil.YR("Invoking getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schema, procedure }), api);
      return new SpParameterInfo[0];
    }

    public override string ProviderName() {
      return "SQLite";
    }

    /// <summary>
    /// name, version and properties are ignored; the fixed name System.Data.SQLite is always handed
    /// to AssemblyLoader.Y.
    /// </summary>
    protected internal override AssemblyLoader CreateDialect(string name, string version, KeyValueMap<string, string> properties) {
      return AssemblyLoader.Y("System.Data.SQLite");
    }

    /// <summary>
    /// The rewrite visitor defined at the end of this class is used, with both of its base options
    /// false.
    /// </summary>
    protected internal override NameAndTypeNormalizer CreateSqlModifier() {
      return new RewriteVisitor(this, false, false);
    }

    /// <summary>
    /// Every metadata row gets EvdeFen as catalog and SQLite as schema through GetSchemaName2,
    /// whatever the reader holds, which matches GetCatalogs and GetSchemas.
    /// </summary>
    protected internal override string GetCatalogName2(TableReader reader) {
      return "EvdeFen";
    }

    protected internal override string GetSchemaName2(TableReader reader) {
      return ProviderName();
   }

    /// <summary>
    /// The database property wins, and datasource is read only when database is absent. A null or
    /// empty value, or a path for which ContentInspector.Exists is false, raises ProviderException
    /// before any connection is attempted. Only the Data Source key is written, with the value
    /// appended as given, so database = app.db yields Data Source=app.db and all other properties
    /// are left out.
    /// </summary>
    protected internal override string BuildConnectionString(KeyValueMap<string, string> properties) {
      string database = properties.Get("database");
      if (database == null) {
        database = properties.Get("datasource");
      }
      if (database == null || database.Length <= 0) {
        throw new ProviderException("SQLite", "You must provide a value for the database to connect to.");
      }
      ContentInspector file = new ContentInspector(database);
      if (!file.Exists()) {
        throw new ProviderException("SQLite", "The specified database could not be found: " + database + ".");
      }
      TextBuffer builder = new TextBuffer();
      builder.Append("Data Source=").Append(database);
      return builder.ToString();
    }

    /// <summary>
    /// Catalog, schema and table come from the row, falling back to the method arguments. The type
    /// code passes through MapTypeNameToCode, so a type name matching blob gets code 1.
    /// </summary>
    protected internal override ColumnInfo CreateColumnInfo(TableReader reader, ItemList2<string> names, string catalog, string schema, string table) {
      String table_catalog = reader.GetString("table_catalog", catalog );
      String table_schema = reader.GetString("table_schema", schema);
      String table_name = reader.GetString("table_name", table);
      String column_name = reader.GetString("column_name");
      int dataType = MapTypeNameToCode(reader.GetString("data_type"));
      // Size is datetime_precision, with numeric_precision, then character_maximum_length, then
      // 2000 supplied as nested default arguments.
      int columnSize = reader.GetInt("datetime_precision",reader.GetInt("numeric_precision",reader.GetInt("character_maximum_length",2000)));
      string format = GetIsSearchable(-99, reader.GetString("data_type"));
      // extendedProperties alternates keys and values: SystemDataType with the type name for the
      // code, then isSearchable with the value from GetIsSearchable.
      ItemList2<string> extendedProperties = new ItemList2<string>();
      extendedProperties.Add("SystemDataType");
      extendedProperties.Add(RealDbDataAccess.GetTypeNameForCode(dataType));
      extendedProperties.Add("isSearchable");
      extendedProperties.Add(format);
      return new ColumnInfo(reader.GetInt("ordinal_position"), table_catalog, table_schema, table_name, column_name, dataType, 0, columnSize, ColumnSizing.q(dataType, columnSize), reader.GetInt("numeric_scale"), false, true, false, reader.GetBool("isnullable"),reader.GetBool("ISREADONLY"), reader.GetBool("PRIMARY_KEY"), reader.GetBool("AUTOINCREMENT"), null, null, extendedProperties);
    }

    /// <summary>
    /// KEY_SEQ is read as a short, and catalog and schema come from the fixed GetCatalogName2 and
    /// GetSchemaName2 values rather than the row; the schema and table arguments are not consulted.
    /// </summary>
    protected internal override PrimaryKeyInfo CreatePrimaryKeyInfo(TableReader reader, string schema, string table) {
      return new PrimaryKeyInfo(reader.GetShort("KEY_SEQ"), reader.GetString("PK_NAME"), GetCatalogName2(reader), this.GetSchemaName2(reader), reader.GetString("TABLE_NAME"), reader.GetString("COLUMN_NAME"), null);
    }

    /// <summary>
    /// The primary and foreign sides receive the same fixed catalog and schema, since there is only
    /// one of each.
    /// </summary>
    protected internal override ForeignKeyInfo CreateForeignKeyInfo(TableReader reader, string schema, string table) {
      return new ForeignKeyInfo(reader.GetShort("KEY_SEQ"), GetCatalogName2(reader), this.GetSchemaName2(reader), reader.GetString("PKTABLE_NAME"), reader.GetString("PKCOLUMN_NAME"), GetCatalogName2(reader), this.GetSchemaName2(reader), reader.GetString("FKTABLE_NAME"), reader.GetString("FKCOLUMN_NAME"), reader.GetString("PK_NAME"), reader.GetString("FK_NAME"), reader.GetInt("DEFERRABILITY"), null);
    }

    /// <summary>
    /// The column text is used both inside MAX and as its alias, so column id on table t gives
    /// SELECT MAX(id) AS id FROM followed by the quoted bare name of t.
    /// </summary>
    protected internal override string BuildMaxValueQuery(string column, string catalog, string schema, string table) {
      return StringUtil.YR("SELECT MAX({0}) AS {1} FROM {2}", new String[] {
        column, column, GetQuotedTableName(new SqlTable(catalog, schema, table))
      });
    }

    /// <summary>
    /// Boolean parameters are sent as Int32, matching ConvertValue, which turns bool values for
    /// code 3 into 1 or 0; every other type passes through unchanged.
    /// </summary>
    protected internal override DbType MapDbType(DbType type) {
      if (type == DbType.Boolean) {
		return DbType.Int32;
      }
      return type;
    }

    /// <summary>
    /// Null returns null before any conversion. Codes follow the DbType numbering used by
    /// PrepareUpsertCommand, so 17 is Time and 3 is Boolean. Values not handled below go to the
    /// base conversion.
    /// </summary>
    public override object ConvertValue(object value, int dataType, int size) {
      if (value == null) {
        return null;
      }

      if (dataType == 17) {
        if (value is TimeValue) {
          return ((TimeValue)value).ToString();
        }

		if (value is TimeSpan) {
		  TimeSpan ts = (TimeSpan)value;
		  // Only the Hours, Minutes, Seconds and Milliseconds components are written, so days are
		  // dropped: a span of 1 day, 2 hours, 3 minutes and 4.5 seconds becomes 02:03:04.500.
		  return String.Format("{0:d2}:{1:d2}:{2:d2}.{3:d3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
		}
      }

	  if (dataType == 3 && value is bool) {
		// true becomes a boxed 1 and false a boxed 0 before the base conversion runs.
		value=((bool)value==true)?1:0;
	  }

      return base.ConvertValue(value, dataType, size);
    }

    protected internal override IRowMapper CreateTransferLogger() {
      // The level starts at errorLogLevel. A non-empty Verbosity property is passed to
      // StringUtil.Kh with that level as default, and a ProviderException from it leaves the level
      // unchanged because the assignment never happens.
      string verbosity = app.GetConnectionProperty("Verbosity");
      int level = errorLogLevel;
      if (!StringUtil.IsNullOrEmpty(verbosity)) {
        try {
          level = StringUtil.Kh(verbosity, level);
        } catch (ProviderException) {}
      }
      // The synchronizer is set non-transactional before it is returned.
      CacheTableSynchronizer synchronizer = new CacheTableSynchronizer(this, app.GetLogger(), level, 2);
      synchronizer.SetTransactional(false);
      return synchronizer;
    }

    
    /// <summary>
    /// Builds a new list on every call, with one DataTypeInfo2 per type name: VARCHAR, CHAR, BIT,
    /// BINARY, VARBINARY, BIGINT, INTEGER, SMALLINT, FLOAT, DOUBLE, DECIMAL, DATE, TIME, TIMESTAMP
    /// and UUID. Each is paired with a SQLite name among TEXT, INT, BLOB, BIGINT, REAL, DATE and
    /// DATETIME. UUID is the only entry with Y and p set to false.
    /// </summary>
    protected internal override ObjectList CreateTypeMap() {
	  ObjectList typeMap = new ObjectList();
	  DataTypeInfo2 varcharType = new DataTypeInfo2();
	  varcharType.G = "TEXT";
	  varcharType.X = 16;
	  varcharType.N = 2147483647;
	  varcharType.y = "TEXT";
	  varcharType.i = null;
	  varcharType.C = "VARCHAR";
	  varcharType.Y = true;
	  varcharType.p = true;
	  varcharType.m = null;
	  varcharType.T = null;
	  typeMap.Add(varcharType);
	  DataTypeInfo2 charType = new DataTypeInfo2();
	  charType.G = "TEXT";
	  charType.O=16;
	  charType.X = 23;
	  charType.N = 2147483647;
	  charType.y = "TEXT";
	  charType.i = null;
	  charType.C = "CHAR";
	  charType.Y = true;
	  charType.p = true;
	  charType.m = null;
	  charType.T = null;
	  typeMap.Add(charType);
	  DataTypeInfo2 bitType = new DataTypeInfo2();
	  bitType.G = "INT";
	  bitType.X = 3;
	  bitType.N = 10;
	  bitType.y = "INT";
	  bitType.i = null;
	  bitType.C = "BIT";
	  bitType.Y = true;
	  bitType.p = true;
	  bitType.m = null;
	  bitType.T = null;
	  typeMap.Add(bitType);
	  DataTypeInfo2 binaryType = new DataTypeInfo2();
	  binaryType.G = "BLOB";
	  binaryType.X = 1;
	  binaryType.N = 2147483647;
	  binaryType.y = "BLOB";
	  binaryType.i = null;
	  binaryType.C = "BINARY";
	  binaryType.Y = true;
	  binaryType.p = true;
	  binaryType.m = null;
	  binaryType.T = null;
	  typeMap.Add(binaryType);
	  DataTypeInfo2 varbinaryType = new DataTypeInfo2();
	  varbinaryType.G = "BLOB";
	  varbinaryType.X = 1;
	  varbinaryType.N = 2147483647;
	  varbinaryType.y = "BLOB";
	  varbinaryType.i = null;
	  varbinaryType.C = "VARBINARY";
	  varbinaryType.Y = true;
	  varbinaryType.p = true;
	  varbinaryType.m = null;
	  varbinaryType.T = null;
	  typeMap.Add(varbinaryType);
	  DataTypeInfo2 bigintType = new DataTypeInfo2();
	  bigintType.G = "BIGINT";
	  bigintType.X = 12;
	  bigintType.N = 10;
	  bigintType.y = "BIGINT";
	  bigintType.i = null;
	  bigintType.C = "BIGINT";
	  bigintType.Y = true;
	  bigintType.p = true;
	  bigintType.m = null;
	  bigintType.T = null;
	  typeMap.Add(bigintType);
	  DataTypeInfo2 integerType = new DataTypeInfo2();
	  integerType.G = "INT";
	  integerType.X = 11;
	  integerType.N = 10;
	  integerType.y = "INT";
	  integerType.i = null;
	  integerType.C = "INTEGER";
	  integerType.Y = true;
	  integerType.p = true;
	  integerType.m = null;
	  integerType.T = null;
	  typeMap.Add(integerType);
	  DataTypeInfo2 smallintType = new DataTypeInfo2();
	  smallintType.G = "INT";
	  smallintType.X = 10;
	  smallintType.N = 10;
	  smallintType.y = "INT";
	  smallintType.i = null;
	  smallintType.C = "SMALLINT";
	  smallintType.Y = true;
	  smallintType.p = true;
	  smallintType.m = null;
	  smallintType.T = null;
	  typeMap.Add(smallintType);
	  DataTypeInfo2 floatType = new DataTypeInfo2();
	  floatType.G = "REAL";
	  floatType.X = 15;
	  floatType.N = 53;
	  floatType.y = "REAL";
	  floatType.i = null;
	  floatType.C = "FLOAT";
	  floatType.Y = true;
	  floatType.p = true;
	  floatType.m = null;
	  floatType.T = null;
	  typeMap.Add(floatType);
	  DataTypeInfo2 doubleType = new DataTypeInfo2();
	  doubleType.G = "REAL";
	  doubleType.X = 8;
	  doubleType.N = 53;
	  doubleType.y = "REAL";
	  doubleType.i = null;
	  doubleType.C = "DOUBLE";
	  doubleType.Y = true;
	  doubleType.p = true;
	  doubleType.m = null;
	  doubleType.T = null;
	  typeMap.Add(doubleType);
	  DataTypeInfo2 decimalType = new DataTypeInfo2();
	  decimalType.G = "REAL";
	  decimalType.X = 7;
	  decimalType.N = 53;
	  decimalType.y = "REAL";
	  decimalType.i = null;
	  decimalType.C = "DECIMAL";
	  decimalType.Y = true;
	  decimalType.p = true;
	  decimalType.m = null;
	  decimalType.T = null;
	  typeMap.Add(decimalType);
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
	  typeMap.Add(dateType);
	  DataTypeInfo2 timeType = new DataTypeInfo2();
	  timeType.G = "DATETIME";
	  timeType.X = 17;
	  timeType.N = 5;
	  timeType.y = "DATETIME";
	  timeType.i = null;
	  timeType.C = "TIME";
	  timeType.Y = true;
	  timeType.p = true;
	  timeType.m = null;
	  timeType.T = null;
	  typeMap.Add(timeType);
	  DataTypeInfo2 timestampType = new DataTypeInfo2();
	  timestampType.G = "DATETIME";
	  timestampType.X = 6;
	  timestampType.N = 8;
	  timestampType.y = "DATETIME";
	  timestampType.i = null;
	  timestampType.C = "TIMESTAMP";
	  timestampType.Y = true;
	  timestampType.p = true;
	  timestampType.m = null;
	  timestampType.T = null;
	  typeMap.Add(timestampType);
	  DataTypeInfo2 uuidType = new DataTypeInfo2();
	  uuidType.G = "BLOB";
	  uuidType.X = 9;
	  uuidType.N = 16;
	  uuidType.y = "BLOB";
	  uuidType.i = null;
	  uuidType.C = "UUID";
	  uuidType.Y = false;
	  uuidType.p = false;
	  uuidType.m = null;
	  uuidType.T = null;
	  typeMap.Add(uuidType);
	  return typeMap;
	}
    
	/// <summary>
	/// Names that StringUtil.IL matches against blob get code 1 here, and everything else is
	/// resolved by the base mapping.
	/// </summary>
	protected internal override int MapTypeNameToCode(string typeName) {
	  if (StringUtil.IL(typeName, "blob")) {
	    return 1;
	  }
	  return base.MapTypeNameToCode(typeName);
    }

    public override string GetQuotedTableName(SqlTable table) {
      // Catalog and schema are dropped and only the name is quoted, since this access layer
      // exposes a single catalog and schema; every statement built in this class relies on this.
      SqlTable unqualified = new SqlTable(null, null, table.GetName(), null);
      return base.GetQuotedTableName(unqualified);
    }

    private void EnableParseViaFramework(DbConnection connection) {
      // The connection string is parsed with DbConnectionStringBuilder so its keys can be
      // inspected, and both datasource and data source are accepted as the key. A value starting
      // with a backslash, such as a network share path, sets the flag; if both keys appear, either
      // one can set it.
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connection.ConnectionString;
      bool isNetworkPath = false;
      foreach (string key in builder.Keys) {
        if (StringUtil.Iq("datasource", key) || StringUtil.Iq("data source", key)) {
          string dataSource = builder[key] as string;
          if (dataSource!=null && dataSource.StartsWith("\\", StringComparison.Ordinal)) {
            isNetworkPath = true;
          }
        }
      }
      if (isNetworkPath) {
        try {
          // ParseViaFramework is set by reflection only when the connection's type exposes it as a
          // public instance property; other provider types are left alone.
          System.Reflection.PropertyInfo property = connection.GetType().GetProperty("ParseViaFramework", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
          if (property != null) {
            property.SetValue(connection, true, new Object[0]);
          }
        } catch (Exception error) {
          n(StringUtil.YR("Setting ParseViaFramework is failed. Error:{0}", new[] {
            StringUtil.sw(error)
          }), api);
        }
      }
    }

    public static bool IsSqliteConnectionString(String value) {
      // Null or empty input returns false; otherwise the result is whether StringUtil.IL matches
      // either sqlite or System.Data.SQLite.
      return !StringUtil.IsNullOrEmpty(value) && (StringUtil.IL(value, "sqlite") || StringUtil.IL(value, "System.Data.SQLite"));
    }

    /// <summary>
    /// Rewrites statements for SQLite. INDEXOF calls become INSTR(...) - 1 in both expressions and
    /// columns, keeping alias, parameters and over clause. New column definitions get NOCASE
    /// collation unless the type mapper stores values case-sensitively. SQLite's INSTR is 1-based
    /// and returns 0 when nothing is found, so INDEXOF('abc', 'b') becomes 2 - 1 = 1 and a miss
    /// becomes -1.
    /// </summary>
    private sealed class RewriteVisitor : NameAndTypeNormalizer {
      public RewriteVisitor(RealDbDataAccess dataAccess, bool firstOption, bool secondOption) : base(dataAccess, firstOption, secondOption) {}

      /// <summary>
      /// Called for every expression.
      /// </summary>
      /// <param name="expression">
      /// the expression to be visited.
      /// </param>
      protected override SqlExpression Visit(SqlExpression expression) {
        if (expression is SqlFormulaColumn) {
          SqlFormulaColumn formula = (SqlFormulaColumn)expression;
          if (StringUtil.Iq(formula.GetColumnName(), "INDEXOF")) {
            SqlFormulaColumn instr = new SqlFormulaColumn("INSTR", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
            return new SqlOperationExpression(SqlOperationType.MINUS, instr, new SqlValueExpression(SqlValueType.NUMBER, "1"));
          }
        }
        return base.Visit(expression);
      }

      /// <summary>
      /// Called for every column.
      /// </summary>
      /// <param name="column">
      /// the column to be visited.
      /// </param>
      protected override SqlColumn Visit(SqlColumn column) {
        if (column is SqlFormulaColumn) {
          SqlFormulaColumn formula = (SqlFormulaColumn)column;
          if (StringUtil.Iq(formula.GetColumnName(), "INDEXOF")) {
            SqlFormulaColumn instr = new SqlFormulaColumn("INSTR", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
            // A column visit must return a SqlColumn, so the same subtraction is wrapped in
            // SqlOperationColumn; formulas other than INDEXOF fall through to the base visit.
            return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, instr, new SqlValueExpression(SqlValueType.NUMBER, "1")));
          }
        }
        return base.Visit(column);
      }

      protected override SqlColumnDefinition Visit(SqlColumnDefinition definition) {
        // The base visit runs first, and COLLATE is then set on the object from Clone() rather
        // than on the base result itself.
        SqlColumnDefinition result = base.Visit(definition);
        if (!typeMapper.storeValueAsCaseSensitive) {
          result = (SqlColumnDefinition)result.Clone();
          result.COLLATE = "NOCASE";
        }
        return result;
      }
    }
  }
}
