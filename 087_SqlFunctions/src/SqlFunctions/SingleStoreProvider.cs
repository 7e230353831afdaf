/*
 * Supplies two database-specific metadata providers and the dialect pieces behind one of them.
 * SingleStoreProvider reuses the MySQL data access. It adds a primary-key pass over the columns
 * that base returns, and it declares a fixed list of eighteen type mappings. SqlAnywhereProvider
 * answers schema, table, column, procedure and key requests, clearing the catalog in most calls.
 * It reads either the connection's GetSchema collections or its own joins over the sys catalog
 * tables. It hands out one static SqlAnywhereDescriptor as its dialect provider, and that
 * descriptor hands out one static SqlAnywhereDialect, which builds ALTER fragments and TOP/START
 * AT paging text from a shared RebuildOptions object.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// MySQL-based access that marks primary-key columns itself and states SingleStore type mappings;
  /// it never builds a connection string of its own, since that method throws.
  /// </summary>
  internal class SingleStoreProvider : MySqlDataAccess {

    public SingleStoreProvider(IDataConnection connection) : base(connection) {
    }

    public override void Connect() {
      base.Connect();
    }

    /// <summary>
    /// Takes the column array from the MySQL base, then runs SHOW KEYS on the table and replaces,
    /// in place, each entry whose name passes ch against the COLUMN_NAME of a key row that passed
    /// the PRIMARY check. The same array object is returned, holding the replaced elements.
    /// Example: with key rows (PRIMARY, id) and (idx_name, name), if only the first passes the
    /// key-name check, only the id entry is rebuilt.
    /// </summary>
    public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      ColumnInfo[] columns = base.GetColumns(catalog, schema, table);
      // The table reference comes from BuildTableName over a SqlTable of the three given parts, so
      // its qualification follows the base's rules for catalog and schema.
      string sql = "SHOW KEYS FROM " + BuildTableName(new SqlTable(catalog, schema, table));
      // Null is passed as the parameter set because the statement has no placeholders.
      DataRowCursor keys = ExecuteSimpleQuery(sql, null);
      while(keys.ReadNext())  {
        string keyColumn = keys.GetString("COLUMN_NAME");
        // Only key rows whose KEY_NAME passes ch against PRIMARY reach the column scan; rows for
        // other indexes are skipped.
        if(!StringUtil2.ch(keys.GetString("KEY_NAME"), "PRIMARY"))  {
          continue;
        }
        // The inner scan covers every column, so a key column name that passes ch for more than
        // one entry rebuilds each of them.
        for(int i = 0; i < columns.Length; i++)  {
          ColumnInfo column = columns[i];
          // A column named in several keys is simply rebuilt again. Columns not named in the primary
          // key keep the values base returned.
          if(StringUtil2.ch(keyColumn, column.GetColumnName()))  {
            // CreateFrom gets back every value the column already had, except the literal true
            // placed after GetIsReadonly; nothing else about the column changes.
            columns[i] = ColumnInfo.CreateFrom(column, column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), true, column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
          }
        }
      }
      return columns;
    }

    /// <summary>
    /// Fixed name for this provider, independent of the connection or its properties.
    /// </summary>
    protected internal override string GetProviderName() {
      return "SingleStore";
    }

    /// <summary>
    /// Ignores catalog, schema and properties and returns whatever DataProvider.GetProvider gives
    /// for the CData SingleStore name.
    /// </summary>
    protected internal override DataProvider CreateDialect(string catalog, string schema, TypedHashtable<string, string> properties) {
      return DataProvider.GetProvider("System.Data.CData.SingleStore");
    }

    /// <summary>
    /// Always throws ProviderException, so callers cannot obtain a connection string from this
    /// class.
    /// </summary>
    protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
      throw new ProviderException("SingleStore", "The SingleStore could not invoked this method.");
    }

    /// <summary>
    /// Builds a new list on every call, holding eighteen entries in a fixed order. Each entry sets
    /// the same fields: a DDL name, a ProviderDbType code, a ColumnSize, a CreateFormat, the
    /// CreateParameters names, a DataType label and the fixed-length and precision flags. A
    /// CreateFormat has one placeholder for each name in CreateParameters, for example VARCHAR({0})
    /// with length and DECIMAL({0}, {1}) with precision, scale. Entries without parameters use the
    /// bare type name.
    /// </summary>
    protected internal override ObjectList CreateTypeMappings() {
      ObjectList mappings = new ObjectList();
      ColumnTypeInfo varcharType = new ColumnTypeInfo();
      varcharType.TypeName = "VARCHAR";
      varcharType.ProviderDbType = 16;
      varcharType.ColumnSize = 255;
      varcharType.CreateFormat = "VARCHAR({0})";
      varcharType.CreateParameters = "length";
      varcharType.DataType = "VARCHAR";
      varcharType.IsFixedLength = false;
      varcharType.IsFixedPrecisionScale = true;
      varcharType.Prefix = null;
      varcharType.all = null;
      mappings.Add(varcharType);
      // VARCHAR and LONGTEXT share code 16 and the VARCHAR label. They differ in ColumnSize (255
      // against int.MaxValue), in the length parameter and in IsFixedLength.
      ColumnTypeInfo longTextType = new ColumnTypeInfo();
      longTextType.TypeName = "LONGTEXT";
      longTextType.ProviderDbType = 16;
      longTextType.ColumnSize = int.MaxValue;
      longTextType.CreateFormat = "LONGTEXT";
      longTextType.CreateParameters = null;
      longTextType.DataType = "VARCHAR";
      longTextType.IsFixedLength = true;
      longTextType.IsFixedPrecisionScale = true;
      longTextType.Prefix = null;
      longTextType.all = null;
      mappings.Add(longTextType);
      ColumnTypeInfo bitType = new ColumnTypeInfo();
      bitType.TypeName = "BIT";
      bitType.ProviderDbType = 3;
      bitType.ColumnSize = 5;
      bitType.CreateFormat = "BIT";
      bitType.CreateParameters = null;
      bitType.DataType = "BIT";
      bitType.IsFixedLength = true;
      bitType.IsFixedPrecisionScale = true;
      bitType.Prefix = null;
      bitType.all = null;
      mappings.Add(bitType);
      // LONGBLOB is the one entry in this list with the BINARY label, sized at int.MaxValue.
      ColumnTypeInfo longBlobType = new ColumnTypeInfo();
      longBlobType.TypeName = "LONGBLOB";
      longBlobType.ProviderDbType = 1;
      longBlobType.ColumnSize = int.MaxValue;
      longBlobType.CreateFormat = "LONGBLOB";
      longBlobType.CreateParameters = null;
      longBlobType.DataType = "BINARY";
      longBlobType.IsFixedLength = true;
      longBlobType.IsFixedPrecisionScale = true;
      longBlobType.Prefix = null;
      longBlobType.all = null;
      mappings.Add(longBlobType);
      ColumnTypeInfo bigIntType = new ColumnTypeInfo();
      bigIntType.TypeName = "BIGINT";
      bigIntType.ProviderDbType = 12;
      bigIntType.ColumnSize = 19;
      bigIntType.CreateFormat = "BIGINT";
      bigIntType.CreateParameters = null;
      bigIntType.DataType = "BIGINT";
      bigIntType.IsFixedLength = true;
      bigIntType.IsFixedPrecisionScale = true;
      bigIntType.Prefix = null;
      bigIntType.all = null;
      mappings.Add(bigIntType);
      ColumnTypeInfo intType = new ColumnTypeInfo();
      intType.TypeName = "INT";
      intType.ProviderDbType = 11;
      intType.ColumnSize = 10;
      intType.CreateFormat = "INT";
      intType.CreateParameters = null;
      intType.DataType = "INTEGER";
      intType.IsFixedLength = true;
      intType.IsFixedPrecisionScale = true;
      intType.Prefix = null;
      intType.all = null;
      mappings.Add(intType);
      ColumnTypeInfo smallIntType = new ColumnTypeInfo();
      smallIntType.TypeName = "SMALLINT";
      smallIntType.ProviderDbType = 10;
      smallIntType.ColumnSize = 5;
      smallIntType.CreateFormat = "SMALLINT";
      smallIntType.CreateParameters = null;
      smallIntType.DataType = "SMALLINT";
      smallIntType.IsFixedLength = true;
      smallIntType.IsFixedPrecisionScale = true;
      smallIntType.Prefix = null;
      smallIntType.all = null;
      mappings.Add(smallIntType);
      ColumnTypeInfo floatType = new ColumnTypeInfo();
      floatType.TypeName = "FLOAT";
      floatType.ProviderDbType = 15;
      floatType.ColumnSize = 24;
      floatType.CreateFormat = "FLOAT";
      floatType.CreateParameters = null;
      floatType.DataType = "FLOAT";
      floatType.IsFixedLength = true;
      floatType.IsFixedPrecisionScale = true;
      floatType.Prefix = null;
      floatType.all = null;
      mappings.Add(floatType);
      ColumnTypeInfo doubleType = new ColumnTypeInfo();
      doubleType.TypeName = "DOUBLE";
      doubleType.ProviderDbType = 8;
      doubleType.ColumnSize = 53;
      doubleType.CreateFormat = "DOUBLE";
      doubleType.CreateParameters = null;
      doubleType.DataType = "DOUBLE";
      doubleType.IsFixedLength = true;
      doubleType.IsFixedPrecisionScale = true;
      doubleType.Prefix = null;
      doubleType.all = null;
      mappings.Add(doubleType);
      // DECIMAL is the only entry here with non-null Prefix and all values. Apart from the UUID
      // entry, it is also the only one with IsFixedPrecisionScale false.
      ColumnTypeInfo decimalType = new ColumnTypeInfo();
      decimalType.TypeName = "DECIMAL";
      decimalType.ProviderDbType = 7;
      decimalType.ColumnSize = 65;
      decimalType.CreateFormat = "DECIMAL({0}, {1})";
      decimalType.CreateParameters = "precision, scale";
      decimalType.DataType = "DECIMAL";
      decimalType.IsFixedLength = true;
      decimalType.IsFixedPrecisionScale = false;
      decimalType.Prefix = "30";
      decimalType.all = "0";
      mappings.Add(decimalType);
      ColumnTypeInfo dateType = new ColumnTypeInfo();
      dateType.TypeName = "DATE";
      dateType.ProviderDbType = 5;
      dateType.ColumnSize = 3;
      dateType.CreateFormat = "DATE";
      dateType.CreateParameters = null;
      dateType.DataType = "DATE";
      dateType.IsFixedLength = true;
      dateType.IsFixedPrecisionScale = true;
      dateType.Prefix = null;
      dateType.all = null;
      mappings.Add(dateType);
      ColumnTypeInfo timeType = new ColumnTypeInfo();
      timeType.TypeName = "TIME";
      timeType.ProviderDbType = 17;
      timeType.ColumnSize = 5;
      timeType.CreateFormat = "TIME";
      timeType.CreateParameters = null;
      timeType.DataType = "TIME";
      timeType.IsFixedLength = true;
      timeType.IsFixedPrecisionScale = true;
      timeType.Prefix = null;
      timeType.all = null;
      mappings.Add(timeType);
      // DATETIME is the only entry in this list given Synonyms, holding its own name; its label is
      // TIMESTAMP and its format takes a precision.
      ColumnTypeInfo dateTimeType = new ColumnTypeInfo();
      dateTimeType.TypeName = "DATETIME";
      dateTimeType.ProviderDbType = 6;
      dateTimeType.ColumnSize = 6;
      dateTimeType.CreateFormat = "DATETIME({0})";
      dateTimeType.CreateParameters = "precision";
      dateTimeType.DataType = "TIMESTAMP";
      dateTimeType.IsFixedLength = true;
      dateTimeType.IsFixedPrecisionScale = true;
      dateTimeType.Prefix = null;
      dateTimeType.all = null;
      dateTimeType.Synonyms = new string[] {
          "DATETIME"
        };
      mappings.Add(dateTimeType);
      // The four unsigned entries use codes above 1000 and put UNSIGNED before the base type in
      // the name, the format and the label; INT becomes UNSIGNED INTEGER in the label only.
      ColumnTypeInfo unsignedTinyIntType = new ColumnTypeInfo();
      unsignedTinyIntType.TypeName = "UNSIGNED TINYINT";
      unsignedTinyIntType.ProviderDbType = 1002;
      unsignedTinyIntType.ColumnSize = 3;
      unsignedTinyIntType.CreateFormat = "UNSIGNED TINYINT";
      unsignedTinyIntType.CreateParameters = null;
      unsignedTinyIntType.DataType = "UNSIGNED TINYINT";
      unsignedTinyIntType.IsFixedLength = true;
      unsignedTinyIntType.IsFixedPrecisionScale = true;
      unsignedTinyIntType.Prefix = null;
      unsignedTinyIntType.all = null;
      mappings.Add(unsignedTinyIntType);
      ColumnTypeInfo unsignedSmallIntType = new ColumnTypeInfo();
      unsignedSmallIntType.TypeName = "UNSIGNED SMALLINT";
      unsignedSmallIntType.ProviderDbType = 1010;
      unsignedSmallIntType.ColumnSize = 5;
      unsignedSmallIntType.CreateFormat = "UNSIGNED SMALLINT";
      unsignedSmallIntType.CreateParameters = null;
      unsignedSmallIntType.DataType = "UNSIGNED SMALLINT";
      unsignedSmallIntType.IsFixedLength = true;
      unsignedSmallIntType.IsFixedPrecisionScale = true;
      unsignedSmallIntType.Prefix = null;
      unsignedSmallIntType.all = null;
      mappings.Add(unsignedSmallIntType);
      ColumnTypeInfo unsignedIntType = new ColumnTypeInfo();
      unsignedIntType.TypeName = "UNSIGNED INT";
      unsignedIntType.ProviderDbType = 1011;
      unsignedIntType.ColumnSize = 10;
      unsignedIntType.CreateFormat = "UNSIGNED INT";
      unsignedIntType.CreateParameters = null;
      unsignedIntType.DataType = "UNSIGNED INTEGER";
      unsignedIntType.IsFixedLength = true;
      unsignedIntType.IsFixedPrecisionScale = true;
      unsignedIntType.Prefix = null;
      unsignedIntType.all = null;
      mappings.Add(unsignedIntType);
      ColumnTypeInfo unsignedBigIntType = new ColumnTypeInfo();
      unsignedBigIntType.TypeName = "UNSIGNED BIGINT";
      unsignedBigIntType.ProviderDbType = 1012;
      unsignedBigIntType.ColumnSize = 19;
      unsignedBigIntType.CreateFormat = "UNSIGNED BIGINT";
      unsignedBigIntType.CreateParameters = null;
      unsignedBigIntType.DataType = "UNSIGNED BIGINT";
      unsignedBigIntType.IsFixedLength = true;
      unsignedBigIntType.IsFixedPrecisionScale = true;
      unsignedBigIntType.Prefix = null;
      unsignedBigIntType.all = null;
      mappings.Add(unsignedBigIntType);
      ColumnTypeInfo uuidType = new ColumnTypeInfo();
      // The type name includes the length, as does the create format, since the type takes no
      // create parameters.
      uuidType.TypeName = "VARCHAR(36)";
      // UUID columns are declared as a 36-character VARCHAR. They differ from the plain VARCHAR
      // entry in code 9, the UUID label and IsFixedPrecisionScale false.
      uuidType.ProviderDbType = 9;
      uuidType.ColumnSize = 36;
      uuidType.CreateFormat = "VARCHAR(36)";
      uuidType.CreateParameters = null;
      uuidType.DataType = "UUID";
      uuidType.IsFixedLength = false;
      uuidType.IsFixedPrecisionScale = false;
      uuidType.Prefix = null;
      uuidType.all = null;
      mappings.Add(uuidType);
      return mappings;
    }

    /// <summary>
    /// True only when ge on the name is false and cF accepts it against the CData SingleStore
    /// provider name.
    /// </summary>
    public static bool GetParameterDirection(string providerName) {
      return !StringUtil2.ge(providerName) && StringUtil2.cF(providerName, "System.Data.CData.SingleStore");
    }
  }
  /// <summary>
  /// Metadata provider for SQL Anywhere built on GenericMetaDataProvider. Catalog arguments are
  /// cleared or left out of the queries, schemas are user names from sys.sysuser, and key
  /// information comes from direct sys catalog joins.
  /// </summary>
  internal class SqlAnywhereProvider : GenericMetaDataProvider {

    public SqlAnywhereProvider(EvdeFen.Sql.IDataConnection connection) : base(connection) {
    }

    /// <summary>
    /// Discards the caller's catalog, so ReadSchemas always receives null. Each sys.sysuser user
    /// name becomes a schema, with TABLE_CATALOG selected as NULL to match.
    /// </summary>
    public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
      catalog = null;
      // The connection must be open before the query runs, so most readers here call
      // EnsureConnected first.
      EnsureConnected();
      return ReadSchemas(ExecuteSimpleQuery("SELECT user_name as TABLE_SCHEMA, NULL as TABLE_CATALOG FROM sys.sysuser", null), catalog);
    }

    /// <summary>
    /// Builds the list of primary-key column names first, through this class's GetPrimaryKeys. It
    /// then reads the Columns collection restricted by schema and table and lets ReadColumns
    /// combine the two. The log line always shows a null catalog, since it was cleared beforehand.
    /// </summary>
    public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      catalog = null;
      schema = NormalizeIdentifier(schema);
      table = NormalizeIdentifier(table);
      EnsureConnected();
      LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", new string[] {
          catalog,
          schema,
          table
        }), RealDbDataAccessBase.DebugLogLevel);
      // The catalog is already null here; GetPrimaryKeys does not clear it itself. A null result
      // leaves keyColumns empty, so ReadColumns receives no key names.
      PrimaryKeyInfo[] primaryKeys = GetPrimaryKeys(catalog, schema, table);
      ItemList<string> keyColumns = new ItemList<string>();
      DataRowCursor cursor;
      if(primaryKeys != null) {
        foreach(PrimaryKeyInfo primaryKey in primaryKeys) {
          keyColumns.Add(primaryKey.GetColumnName());
        }
      }
      // The restriction array holds schema then table, with no catalog slot; null entries are
      // passed as they are.
      cursor = new DataRowCursor(Connection.GetSchema("Columns", new string[] {
          schema,
          table
        }));
      return ReadColumns(cursor, keyColumns, catalog, schema, table);
    }

    /// <summary>
    /// Only clears the catalog before handing the whole request to the base.
    /// </summary>
    public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
      catalog = null;
      return base.GetTables(catalog, schema, table, tableTypes);
    }

    /// <summary>
    /// The Procedures collection is restricted by schema alone; the procedure argument is not in
    /// the restriction array and is only passed on to ReadProcedures.
    /// </summary>
    public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      catalog = null;
      EnsureConnected();
      LogQuery(StringUtil2.QG("Invoking getProcedures({0}, {1}, {2})", new string[] {
          catalog,
          schema,
          procedure
        }), RealDbDataAccessBase.DebugLogLevel);
      DataRowCursor cursor = new DataRowCursor(Connection.GetSchema("Procedures", new string[] {
          schema
        }));
      return ReadProcedures(cursor, catalog, schema, procedure);
    }

    /// <summary>
    /// ProcedureParameters is restricted by schema and procedure name, with the catalog cleared
    /// first as in the other readers.
    /// </summary>
    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      catalog = null;
      EnsureConnected();
      LogQuery(StringUtil2.QG("Invoking getProcedureParameters({0}, {1}, {2})", new string[] {
          catalog,
          schema,
          procedure
        }), RealDbDataAccessBase.DebugLogLevel);
      DataRowCursor cursor = new DataRowCursor(Connection.GetSchema("ProcedureParameters", new string[] {
          schema,
          procedure
        }));
      return ReadProcedureParameters(cursor, catalog, schema, procedure);
    }

    /// <summary>
    /// Unlike most readers here, the catalog passes through unchanged, but it only reaches the log
    /// line, because ReadPrimaryKeys leaves it out of its SQL.
    /// </summary>
    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      EnsureConnected();
      LogQuery(StringUtil2.QG("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] {
          catalog,
          schema,
          table
        }), RealDbDataAccessBase.DebugLogLevel);
      return ReadPrimaryKeys(catalog, schema, table);
    }

    /// <summary>
    /// foreignKeyType is logged as text by concatenating it with an empty string. In
    /// ReadForeignKeys it decides which side of the relation the schema and table filters apply to.
    /// </summary>
    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int foreignKeyType) {
      EnsureConnected();
      LogQuery(StringUtil2.QG("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] {
          catalog,
          schema,
          table,
          "" + foreignKeyType
        }), RealDbDataAccessBase.DebugLogLevel);
      return ReadForeignKeys(catalog, schema, table, foreignKeyType);
    }

    /// <summary>
    /// The Tables restriction is schema, no name filter, then BASE or VIEW by the flag, so base
    /// tables and views come from separate calls.
    /// </summary>
    protected internal override TableInfo[] ReadTableInfos(string catalog, string schema, bool baseTables) {
      DataRowCursor cursor = new DataRowCursor(Connection.GetSchema("Tables", new string[] {
          schema,
          null,
          baseTables ? "BASE" : "VIEW"
        }));
      return ReadTables(cursor, catalog, schema, baseTables);
    }

    protected internal override CatalogSchemaModifier CreateQueryModifier() {
      return new CatalogSchemaModifier(this, false, true);
    }

    /// <summary>
    /// Returns the static Descriptor shared by all instances; the arguments are ignored.
    /// </summary>
    protected internal override DataProvider CreateDialect(string catalog, string schema, TypedHashtable<string, string> properties) {
      return Descriptor;
    }

    /// <summary>
    /// A name passing ch against bit gets code 3, the same ProviderDbType the bit mapping below
    /// uses; all other names fall back to base.
    /// </summary>
    protected internal override int GetTypeCodeByName(string typeName) {
      if(StringUtil2.ch(typeName, "bit")) {
        return 3;
      }
      return base.GetTypeCodeByName(typeName);
    }

    /// <summary>
    /// Boolean parameters are declared as Int32. This pairs with ConvertValue, which turns bool
    /// values into 1 or 0.
    /// </summary>
    protected internal override System.Data.DbType MapDbType(System.Data.DbType dbType) {
      if(dbType == System.Data.DbType.Boolean) {
        return System.Data.DbType.Int32;
      }
      return dbType;
    }

    /// <summary>
    /// true becomes a boxed 1 and false a boxed 0; every other value goes to base with typeCode and
    /// precision unchanged.
    /// </summary>
    protected internal override object ConvertValue(object value, int typeCode, int precision) {
      if(value is bool) {
        return ((bool)value) ? 1 : 0;
      }
      return base.ConvertValue(value, typeCode, precision);
    }

    /// <summary>
    /// Produces thirteen mappings on every call: ten fixed ones, then two date and time entries
    /// that depend on the server version, then datetime. The version is read first so the branch
    /// below can choose between them.
    /// </summary>
    protected internal override ObjectList CreateTypeMappings() {
      ObjectList mappings = new ObjectList();
      int serverVersion = 0;
      try  {
        serverVersion = GetServerVersion().D;
      } catch(Exception e) {
        LogMessage(RealDbDataAccessBase.InfoLogLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", new string[] {
            StringUtil2.QA(e)
          });
      }
      // nvarchar and ntext share code 16 and the VARCHAR label; nvarchar takes a length with a
      // 4000 size, while ntext has no parameter and an int.MaxValue size.
      ColumnTypeInfo nvarcharType = new ColumnTypeInfo();
      nvarcharType.TypeName = "nvarchar";
      nvarcharType.ProviderDbType = 16;
      nvarcharType.ColumnSize = 4000;
      nvarcharType.CreateFormat = "nvarchar({0})";
      nvarcharType.CreateParameters = "length";
      nvarcharType.DataType = "VARCHAR";
      nvarcharType.IsFixedLength = false;
      nvarcharType.IsFixedPrecisionScale = true;
      nvarcharType.Prefix = null;
      nvarcharType.all = null;
      mappings.Add(nvarcharType);
      ColumnTypeInfo ntextType = new ColumnTypeInfo();
      ntextType.TypeName = "ntext";
      ntextType.ProviderDbType = 16;
      ntextType.ColumnSize = int.MaxValue;
      ntextType.CreateFormat = "ntext";
      ntextType.CreateParameters = null;
      ntextType.DataType = "VARCHAR";
      ntextType.IsFixedLength = true;
      ntextType.IsFixedPrecisionScale = true;
      ntextType.Prefix = null;
      ntextType.all = null;
      mappings.Add(ntextType);
      ColumnTypeInfo bitType = new ColumnTypeInfo();
      bitType.TypeName = "bit";
      bitType.ProviderDbType = 3;
      bitType.ColumnSize = 1;
      bitType.CreateFormat = "bit";
      bitType.CreateParameters = null;
      bitType.DataType = "BIT";
      bitType.IsFixedLength = true;
      bitType.IsFixedPrecisionScale = true;
      bitType.Prefix = null;
      bitType.all = null;
      bitType.Synonyms = new string[] {
          "bit"
        };
      mappings.Add(bitType);
      ColumnTypeInfo varbinaryType = new ColumnTypeInfo();
      varbinaryType.TypeName = "varbinary";
      varbinaryType.ProviderDbType = 1;
      varbinaryType.ColumnSize = 1000;
      varbinaryType.CreateFormat = "varbinary({0})";
      varbinaryType.CreateParameters = "length";
      varbinaryType.DataType = "BINARY";
      varbinaryType.IsFixedLength = false;
      varbinaryType.IsFixedPrecisionScale = true;
      varbinaryType.Prefix = null;
      varbinaryType.all = null;
      // varbinary lists image, varbinary and binary as its Synonyms, all under the BINARY label.
      varbinaryType.Synonyms = new string[] {
          "image",
          "varbinary",
          "binary"
        };
      mappings.Add(varbinaryType);
      ColumnTypeInfo bigIntType = new ColumnTypeInfo();
      bigIntType.TypeName = "bigint";
      bigIntType.ProviderDbType = 12;
      bigIntType.ColumnSize = 19;
      bigIntType.CreateFormat = "bigint";
      bigIntType.CreateParameters = null;
      bigIntType.DataType = "BIGINT";
      bigIntType.IsFixedLength = true;
      bigIntType.IsFixedPrecisionScale = true;
      bigIntType.Prefix = null;
      bigIntType.all = null;
      bigIntType.Synonyms = new string[] {
          "bigint"
        };
      mappings.Add(bigIntType);
      ColumnTypeInfo intType = new ColumnTypeInfo();
      intType.TypeName = "int";
      intType.ProviderDbType = 11;
      intType.ColumnSize = 10;
      intType.CreateFormat = "int";
      intType.CreateParameters = null;
      intType.DataType = "INTEGER";
      intType.IsFixedLength = true;
      intType.IsFixedPrecisionScale = true;
      intType.Prefix = null;
      intType.all = null;
      intType.Synonyms = new string[] {
          "int"
        };
      mappings.Add(intType);
      ColumnTypeInfo smallIntType = new ColumnTypeInfo();
      smallIntType.TypeName = "smallint";
      smallIntType.ProviderDbType = 10;
      smallIntType.ColumnSize = 5;
      smallIntType.CreateFormat = "smallint";
      smallIntType.CreateParameters = null;
      smallIntType.DataType = "SMALLINT";
      smallIntType.IsFixedLength = true;
      smallIntType.IsFixedPrecisionScale = true;
      smallIntType.Prefix = null;
      smallIntType.all = null;
      smallIntType.Synonyms = new string[] {
          "smallint"
        };
      mappings.Add(smallIntType);
      ColumnTypeInfo floatType = new ColumnTypeInfo();
      floatType.TypeName = "float";
      floatType.ProviderDbType = 15;
      floatType.ColumnSize = 24;
      floatType.CreateFormat = "float({0})";
      floatType.CreateParameters = "precision";
      floatType.DataType = "FLOAT";
      floatType.IsFixedLength = true;
      floatType.IsFixedPrecisionScale = true;
      floatType.Prefix = null;
      floatType.all = null;
      floatType.Synonyms = new string[] {
          "float"
        };
      mappings.Add(floatType);
      ColumnTypeInfo doubleType = new ColumnTypeInfo();
      // This entry and the one above are both named float and created as float({0}) with a
      // precision. They are told apart by code 15 against 8, ColumnSize 24 against 53, the FLOAT
      // or DOUBLE label and the double synonym.
      doubleType.TypeName = "float";
      doubleType.ProviderDbType = 8;
      doubleType.ColumnSize = 53;
      doubleType.CreateFormat = "float({0})";
      doubleType.CreateParameters = "precision";
      doubleType.DataType = "DOUBLE";
      doubleType.IsFixedLength = true;
      doubleType.IsFixedPrecisionScale = true;
      doubleType.Prefix = null;
      doubleType.all = null;
      doubleType.Synonyms = new string[] {
          "double"
        };
      mappings.Add(doubleType);
      // decimal carries money and numeric as synonyms, with a 38 size and Prefix 38, where the
      // SingleStore decimal uses 65 and 30.
      ColumnTypeInfo decimalType = new ColumnTypeInfo();
      decimalType.TypeName = "decimal";
      decimalType.ProviderDbType = 7;
      decimalType.ColumnSize = 38;
      decimalType.CreateFormat = "decimal({0},{1})";
      decimalType.CreateParameters = "precision, scale";
      decimalType.DataType = "DECIMAL";
      decimalType.IsFixedLength = true;
      decimalType.IsFixedPrecisionScale = false;
      decimalType.Prefix = "38";
      decimalType.all = "0";
      decimalType.Synonyms = new string[] {
          "decimal",
          "money",
          "numeric"
        };
      mappings.Add(decimalType);
      // Example: a D value of 9 adds separate date and time types; 8 or below, including the 0
      // left by a failed lookup, takes the else branch.
      if(serverVersion > 8) {
        ColumnTypeInfo dateType = new ColumnTypeInfo();
        dateType.TypeName = "date";
        dateType.ProviderDbType = 5;
        dateType.ColumnSize = 3;
        dateType.CreateFormat = "date";
        dateType.CreateParameters = null;
        dateType.DataType = "DATE";
        dateType.IsFixedLength = true;
        dateType.IsFixedPrecisionScale = true;
        dateType.Prefix = null;
        dateType.all = null;
        dateType.Synonyms = new string[] {
            "date"
          };
        mappings.Add(dateType);
        ColumnTypeInfo timeType = new ColumnTypeInfo();
        timeType.TypeName = "time";
        timeType.ProviderDbType = 17;
        timeType.ColumnSize = 5;
        timeType.CreateFormat = "time";
        timeType.CreateParameters = null;
        timeType.DataType = "TIME";
        timeType.IsFixedLength = true;
        timeType.IsFixedPrecisionScale = true;
        timeType.Prefix = null;
        timeType.all = null;
        timeType.Synonyms = new string[] {
            "time"
          };
        mappings.Add(timeType);
      }
      else {
        // Both legacy entries are named and created as datetime but keep the DATE and TIME labels,
        // codes 5 and 17, and date and time as synonyms.
        ColumnTypeInfo legacyDateType = new ColumnTypeInfo();
        legacyDateType.TypeName = "datetime";
        legacyDateType.ProviderDbType = 5;
        legacyDateType.ColumnSize = 3;
        legacyDateType.CreateFormat = "datetime";
        legacyDateType.CreateParameters = null;
        legacyDateType.DataType = "DATE";
        legacyDateType.IsFixedLength = true;
        legacyDateType.IsFixedPrecisionScale = true;
        legacyDateType.Prefix = null;
        legacyDateType.all = null;
        legacyDateType.Synonyms = new string[] {
            "date"
          };
        mappings.Add(legacyDateType);
        ColumnTypeInfo legacyTimeType = new ColumnTypeInfo();
        legacyTimeType.TypeName = "datetime";
        legacyTimeType.ProviderDbType = 17;
        legacyTimeType.ColumnSize = 5;
        legacyTimeType.CreateFormat = "datetime";
        legacyTimeType.CreateParameters = null;
        legacyTimeType.DataType = "TIME";
        legacyTimeType.IsFixedLength = true;
        legacyTimeType.IsFixedPrecisionScale = true;
        legacyTimeType.Prefix = null;
        legacyTimeType.all = null;
        legacyTimeType.Synonyms = new string[] {
            "time"
          };
        mappings.Add(legacyTimeType);
      }
      // Added after the branch in both cases, so datetime is always last; on the legacy path three
      // entries share the datetime name.
      ColumnTypeInfo dateTimeType = new ColumnTypeInfo();
      dateTimeType.TypeName = "datetime";
      dateTimeType.ProviderDbType = 6;
      dateTimeType.ColumnSize = 8;
      dateTimeType.CreateFormat = "datetime";
      dateTimeType.CreateParameters = null;
      dateTimeType.DataType = "TIMESTAMP";
      dateTimeType.IsFixedLength = true;
      dateTimeType.IsFixedPrecisionScale = true;
      dateTimeType.Prefix = null;
      dateTimeType.all = null;
      dateTimeType.Synonyms = new string[] {
          "datetime"
        };
      mappings.Add(dateTimeType);
      return mappings;
    }

    /// <summary>
    /// Reads primary-key columns from sys.sysidxcol joined to columns, tables, indexes and users,
    /// keeping index_category 1. Schema filters on the owning user name and table on the table
    /// name, and a null argument skips that filter.
    /// </summary>
    protected internal PrimaryKeyInfo[] ReadPrimaryKeys(string catalog, string schema, string table) {
      ItemList<PrimaryKeyInfo> keys = new ItemList<PrimaryKeyInfo>();
      try  {
        TextBuilder sql = new TextBuilder();
        QueryParameterCollection parameters = new QueryParameterCollection();
        // Each condition starts with AND because the fixed SELECT already ends in a where clause.
        // Parameters are added in the same order as their ? marks, schema before table.
        if(schema != null) {
          sql.oS(" AND ");
          sql.oS(" u.user_name = ?");
          parameters.Add(new QueryParameter("schema", schema));
        }
        if(table != null) {
          sql.oS(" AND ");
          sql.oS(" t.table_name = ?");
          parameters.Add(new QueryParameter("table", table));
        }
        // KeySeq adds one to sequence, so a sequence of 0 is reported as KeySeq 1.
        sql.Ko(0, "SELECT (i.sequence + 1) as KeySeq, c.column_name as ColumnName, t.table_name as TableName, idx.index_name as KeyName, u.user_name as SchemaName, NULL as CatalogName\nFROM \nsys.sysidxcol as i \nleft join sys.SYSTABCOL c on i.column_id = c.column_id and i.table_id = c.table_id \nleft join sys.SYSTAB t on c.table_id = t.table_id \nleft join sys.sysidx idx on i.table_id = idx.table_id and i.index_id = idx.index_id \nleft join sys.sysuser u on t.creator = u.user_id\nwhere idx.index_category = 1");
        DataRowCursor cursor = null;
        // The inner finally calls ResetCursor even when reading fails, before the outer catch
        // wraps the error.
        try  {
          cursor = ExecuteSimpleQuery(sql.ToString(), parameters);
          while(cursor.ReadNext())  {
            // CatalogName is selected as NULL in the query, so every key built here has a null
            // catalog; the last argument is null.
            PrimaryKeyInfo key = new PrimaryKeyInfo(cursor.GetShort("KeySeq"), cursor.GetString("KeyName"), cursor.GetString("CatalogName"), cursor.GetString("SchemaName"), cursor.GetString("TableName"), cursor.GetString("ColumnName"), null);
            keys.Add(key);
          }
        } finally  {
          if(cursor != null) {
            cursor.ResetCursor();
          }
        }
      } catch(Exception e) {
        // Any exception, including one raised while building the query, becomes a
        // ProviderException tagged RealDbDataAccess, carrying the message from
        // GetExceptionMessage.
        throw new ProviderException("RealDbDataAccess", ProviderException2.GetExceptionMessage(e));
      }
      // Logging happens only on success, because every failure leaves through the throw above.
      LogQuery("Success getPrimaryKeyInfos. Count:" + keys.CM(), RealDbDataAccessBase.DebugLogLevel);
      return keys.f(typeof(PrimaryKeyInfo));
    }

    /// <summary>
    /// Reads foreign-key column pairs from sys.SYSFKEY joined to index columns, both tables, both
    /// columns, both indexes and both owners, with any filters built from foreignKeyType.
    /// </summary>
    protected internal ForeignKeyInfo[] ReadForeignKeys(string catalog, string schema, string table, int foreignKeyType) {
      ItemList<ForeignKeyInfo> keys = new ItemList<ForeignKeyInfo>();
      try  {
        TextBuilder sql = new TextBuilder();
        QueryParameterCollection parameters = new QueryParameterCollection();
        string schemaColumn = "";
        string tableColumn = "";
        // Type 1 filters on the foreign-key table's owner and name (uf, tf); any other value
        // filters on the referenced table (up, tp). Example: type 1 with table Orders returns keys
        // declared in Orders, while another type returns keys that point at Orders.
        if(foreignKeyType == 1) {
          schemaColumn = "uf.user_name";
          tableColumn = "tf.table_name";
        }
        else {
          schemaColumn = "up.user_name";
          tableColumn = "tp.table_name";
        }
        if(schema != null) {
          // The fixed SELECT has no where clause, so the first condition opens with WHERE and a
          // later one with AND, chosen by whether sql.P() is 0.
          if(sql.P() == 0) {
            sql.oS(" WHERE ");
          }
          else {
            sql.oS(" AND ");
          }
          sql.oS(" ").oS(schemaColumn).oS(" = ?");
          parameters.Add(new QueryParameter("schema", schema));
        }
        if(table != null) {
          if(sql.P() == 0) {
            sql.oS(" WHERE ");
          }
          else {
            sql.oS(" AND ");
          }
          sql.oS(" ").oS(tableColumn).oS(" = ?");
          parameters.Add(new QueryParameter("table", table));
        }
        // KeySeq is sequence plus one, as in ReadPrimaryKeys, and both catalog columns are
        // selected as NULL.
        sql.Ko(0, "SELECT (i.sequence + 1) as KeySeq, idx.index_name as ForeignKeyName, idxp.index_name as PrimaryKeyName, NULL as CatalogName, uf.user_name as SchemaName, tf.table_name as TableName, cf.column_name as ColumnName, \nNULL as ReferencedCatalogName, up.user_name as ReferencedSchemaName, tp.table_name as ReferencedTableName,  cp.column_name as ReferencedColumnName\nFROM \nsys.SYSFKEY as f\nright join sys.sysidxcol as i on f.foreign_index_id = i.index_id and f.foreign_table_id = i.table_id \nleft join sys.SYSTAB tf on f.foreign_table_id = tf.table_id \nleft join sys.SYSTAB tp on f.primary_table_id = tp.table_id \nleft join sys.SYSTABCOL cf on i.column_id = cf.column_id and i.table_id = cf.table_id \nleft join sys.SYSTABCOL cp on i.primary_column_id = cp.column_id and f.primary_table_id = cp.table_id \nleft join sys.sysidx idx on i.table_id = idx.table_id and i.index_id = idx.index_id\nleft join sys.sysidx idxp on f.primary_table_id = idxp.table_id and f.primary_index_id = idxp.index_id\nleft join sys.sysuser uf on tf.creator = uf.user_id\nleft join sys.sysuser up on tp.creator = up.user_id\n");
        DataRowCursor cursor = null;
        try  {
          cursor = ExecuteSimpleQuery(sql.ToString(), parameters);
          while(cursor.ReadNext())  {
            // The constructor takes the referenced side first, then the foreign side, then the
            // primary and foreign key names.
            ForeignKeyInfo key = new ForeignKeyInfo(cursor.GetShort("KeySeq"), cursor.GetString("ReferencedCatalogName"), cursor.GetString("ReferencedSchemaName"), cursor.GetString("ReferencedTableName"), cursor.GetString("ReferencedColumnName"), cursor.GetString("CatalogName"), cursor.GetString("SchemaName"), cursor.GetString("TableName"), cursor.GetString("ColumnName"), cursor.GetString("PrimaryKeyName"), cursor.GetString("ForeignKeyName"), 7, null);
            keys.Add(key);
          }
        } finally  {
          if(cursor != null) {
            cursor.ResetCursor();
          }
        }
      } catch(Exception e) {
        throw new ProviderException("RealDbDataAccess", ProviderException2.GetExceptionMessage(e));
      }
      // The count is logged only when the query and all reads succeeded.
      LogQuery("Success getCDataForeignKeyInfos. Count:" + keys.CM(), RealDbDataAccessBase.DebugLogLevel);
      return keys.f(typeof(ForeignKeyInfo));
    }

    /// <summary>
    /// Same shape as the SingleStore name check, run against the Sap.Data.SQLAnywhere name.
    /// </summary>
    public static bool IsSqlAnywhereProvider(string providerName) {
      return !StringUtil2.ge(providerName) && StringUtil2.cF(providerName, "Sap.Data.SQLAnywhere");
    }
    /// <summary>
    /// One descriptor shared by every SqlAnywhereProvider and returned from its CreateDialect.
    /// </summary>
    public static DataProvider Descriptor = new SqlAnywhereDescriptor();
  }
  /// <summary>
  /// Provider descriptor whose type-name methods all return null, with MaxPrecision 0 and identity,
  /// Unicode default and last-insert-id all reported as false. Dialect work goes through the shared
  /// SqlAnywhereDialect.
  /// </summary>
  internal sealed class SqlAnywhereDescriptor : DataProvider {

    /// <summary>
    /// The same name that IsSqlAnywhereProvider checks for.
    /// </summary>
    public override string ProviderName() {
      return "Sap.Data.SQLAnywhere";
    }

    public override Dialect GetDialect() {
      return SharedDialect;
    }

    public override RebuildOptions GetRebuildOptions() {
      return DefaultRebuildOptions;
    }

    public override string TinyIntTypeName() {
      return null;
    }

    public override string BitTypeName() {
      return null;
    }

    public override string IntTypeName() {
      return null;
    }

    public override string BigIntTypeName() {
      return null;
    }

    public override string FloatTypeName() {
      return null;
    }

    protected internal override int MaxPrecision() {
      return 0;
    }

    public override string TimeTypeName() {
      return null;
    }

    public override string DateTimeTypeName() {
      return null;
    }

    public override string TextTypeName() {
      return null;
    }

    public override string StringTypeName(bool unicode, int length) {
      return null;
    }

    public override bool SupportsIdentity() {
      return false;
    }

    public override bool IsUnicodeDefault() {
      return false;
    }

    public override bool SupportsLastInsertId() {
      return false;
    }

    /// <summary>
    /// Returns null rather than SQL; table rename text is produced by BuildAlterAction in
    /// SqlAnywhereDialect.
    /// </summary>
    public override string RenameTableSql(string oldName, string newName) {
      return null;
    }

    /// <summary>
    /// Returns a fresh instance; there is no instance state to copy, as the shared members are
    /// static.
    /// </summary>
    protected internal override DataProvider CloneProvider() {
      return new SqlAnywhereDescriptor();
    }
    /// <summary>
    /// Created once and returned by GetDialect to every descriptor, clones included.
    /// </summary>
    private static Dialect SharedDialect = new SqlAnywhereDialect();
    /// <summary>
    /// The same RebuildOptions object as SqlAnywhereDialect.DefaultRebuildOptions, so a change
    /// through one is seen through the other.
    /// </summary>
    public static RebuildOptions DefaultRebuildOptions = SqlAnywhereDialect.DefaultRebuildOptions;
  }
  /// <summary>
  /// Adds SQL Anywhere forms for four table alter options and for paging; everything else comes
  /// from the base Dialect.
  /// </summary>
  internal sealed class SqlAnywhereDialect : Dialect {

    /// <summary>
    /// Each handled branch returns a fragment that starts with a space and holds only the action,
    /// for example " ALTER &lt;quoted column&gt; &lt;type&gt;". Other alter options and non-table
    /// actions go to base.
    /// </summary>
    public override string BuildAlterAction(AlterAction action) {
      if(action is AlterTableAction) {
        AlterTableAction tableAction = (AlterTableAction)action;
        SqlAlterOptions option = tableAction.GetAlterOption();
        SqlCollection<SqlColumnDefinition> definitions = ((AlterTableAction)action).GetColumnDefinitions();
        if(tableAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN) {
          // Exactly one definition is required; zero or several throw ProviderException, so a
          // multi-column change has to arrive as separate actions.
          if(definitions.Size() != 1) {
            throw new ProviderException("SQLAnywhere", "Alter column action must have one column definition.");
          }
          TextBuilder alterSql = new TextBuilder();
          alterSql.oS(" ALTER");
          SqlColumnDefinition alterColumn = definitions.Get(0);
          alterSql.oS(" ").oS(DefaultRebuildOptions.QuoteIdentifierWithDot(QuoteHelper.j(alterColumn.ColumnName, DefaultRebuildOptions)));
          // The type text comes from DialectUtilities.AppendDataType using only the definition's
          // data type, size and scale.
          alterSql.oS(" ").oS(DialectUtilities.AppendDataType(alterColumn.DataType, alterColumn.ColumnSize, alterColumn.Scale));
          return alterSql.ToString();
        }
        else if(option == SqlAlterOptions.DROP_COLUMN) {
          if(definitions.Size() != 1) {
            throw new ProviderException("SQLAnywhere", "Drop column action must have one column definition.");
          }
          TextBuilder dropSql = new TextBuilder();
          dropSql.oS(" DROP");
          SqlColumnDefinition dropColumn = definitions.Get(0);
          dropSql.oS(" ").oS(DefaultRebuildOptions.QuoteIdentifierWithDot(QuoteHelper.j(dropColumn.ColumnName, DefaultRebuildOptions)));
          return dropSql.ToString();
        }
        else if(option == SqlAlterOptions.RENAME_TABLE) {
          // The cast expects a RENAME_TABLE action to be a ReNameTableAction; any other
          // AlterTableAction carrying this option throws InvalidCastException.
          ReNameTableAction renameTable = (ReNameTableAction)tableAction;
          TextBuilder renameTableSql = new TextBuilder();
          renameTableSql.oS(" RENAME ");
          // Only the new name is written, formatted by FormatTableName with the dialect's
          // RebuildOptions.
          renameTableSql.oS(FormatTableName(renameTable.GetNameToTable()));
          return renameTableSql.ToString();
        }
        else if(option == SqlAlterOptions.RENAME_COLUMN) {
          // Writes " RENAME old TO new", quoting both names the same way as ALTER and DROP; the
          // cast follows the same rule as the table rename.
          ReNameColumnAction renameColumn = (ReNameColumnAction)tableAction;
          TextBuilder renameColumnSql = new TextBuilder();
          renameColumnSql.oS(" RENAME");
          renameColumnSql.oS(" ").oS(DefaultRebuildOptions.QuoteIdentifierWithDot(QuoteHelper.j(renameColumn.GetSrcColumn().GetColumnName(), DefaultRebuildOptions)));
          renameColumnSql.oS(" TO ").oS(DefaultRebuildOptions.QuoteIdentifierWithDot(QuoteHelper.j(renameColumn.GetNameToColumn().GetColumnName(), DefaultRebuildOptions)));
          return renameColumnSql.ToString();
        }
      }
      return base.BuildAlterAction(action);
    }

    /// <summary>
    /// Builds TOP n and adds START AT only for a positive offset, incremented by one: a limit of 10
    /// with an offset of 20 gives "TOP 10 START AT 21 ". Without a limit the offset is ignored and
    /// the result is an empty string.
    /// </summary>
    public override string BuildLimitOffset(SqlExpression limit, SqlExpression offset) {
      TextBuilder sql = new TextBuilder();
      if(limit != null) {
        sql.oS("TOP ").oS(limit.Evaluate().GetValueAsString(""));
        if(offset != null) {
          // The offset text goes through z with 0; only a result above 0 writes START AT, so an
          // offset of 0 adds nothing after TOP.
          int start = StringUtil2.z(offset.Evaluate().GetValueAsString(""), 0);
          if(start > 0) {
            start++;
            sql.oS(" START AT ").oS(start).oS(" ");
          }
        }
      }
      return sql.ToString();
    }
    /// <summary>
    /// Formats the table with a fresh SqlBuilder set to the dialect's shared RebuildOptions.
    /// </summary>
    private string FormatTableName(SqlTable table) {
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetBuildOptions(DefaultRebuildOptions);
      return builder.BuildTable(table);
    }
    /// <summary>
    /// Shared by this dialect's quoting calls and by SqlAnywhereDescriptor, holding "[{0}]", "?"
    /// and five flags as given.
    /// </summary>
    public static RebuildOptions DefaultRebuildOptions = new RebuildOptions("[{0}]", "?", false, true, false, false, false);
  }
}
