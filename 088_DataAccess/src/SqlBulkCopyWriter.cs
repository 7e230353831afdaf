/*
 * Writes a DataTable into a SQL Server table through a SqlBulkCopy type that is found by
 * reflection in the assembly of the live connection, and caches that type process-wide. It also
 * builds SQL Server metadata and paging SQL for an ODBC route, and wraps a standard provider that
 * normalizes identifiers and creates and merges temp tables. The file ends with an in-memory data
 * access that returns preset columns, tables, keys and result sets, with one shared instance per
 * lower-cased name. For the writer, Initialize must run before AddTable and LoadTable, and
 * SetTransaction must run before LoadTable for the copy to join that transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Reflection;

using EvdeFen;
using EvdeFen.Sql;
using System.Data.Common;
using System.Data;

namespace DataAccess {
  /// <summary>
  /// Holds the state for one bulk load. AddTable leaves the table name unset when dataAccess is
  /// null. LoadTable dereferences both dataAccess and settings, so Initialize has to come first.
  /// </summary>
  internal sealed class SqlBulkCopyWriter : ITableBuilder {
    /// <summary>
    /// When this is null or empty, LoadTable adds no column mappings, and the bulk copy falls back
    /// to its own ordinal mapping of source to destination columns.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] columns;
    private string tableName;
    private SqlServerDataAccess dataAccess;
    /// <summary>
    /// Passed as the external transaction argument of the bulk copy constructor; null when
    /// SetTransaction was never called.
    /// </summary>
    private DbTransaction transaction;
    /// <summary>
    /// Source of the bulk copy timeout and batch size; null until Initialize runs.
    /// </summary>
    private ConnectionSettings settings;

    public void Initialize(SqlServerDataAccess access, ConnectionSettings connectionSettings) {
      this.dataAccess = access;
      this.settings = connectionSettings;
    }

    /// <summary>
    /// The quoted name is stored only when Initialize has supplied a data access; otherwise
    /// GetTableName keeps returning null.
    /// </summary>
    public void AddTable(SqlTable table) {
      if (this.dataAccess != null) {
        this.tableName = this.dataAccess.GetQuotedTableName(table);
      }
    }

    public void SetColumns(EvdeFen.Sql.ColumnInfo[] columnInfos) {
      this.columns = columnInfos;
    }

    public string GetTableName() {
      return this.tableName;
    }

    /// <summary>
    /// Every call creates a new bulk copy object and closes it at the end. All property and method
    /// names are matched as strings at run time against the cached type.
    /// </summary>
    public void LoadTable(DataTable table) {
      this.EnsureBulkCopyTypes();
      // IsLoaded is false when no SqlBulkCopy type or no Default options value was found, for
      // example when the connection came from a non-SqlClient provider.
      if (bulkCopyTypes == null || !bulkCopyTypes.IsLoaded())
      {
        throw new ProviderException("SQLServerDataAccess", "There is no SqlBulkCopy class in the SqlClient assembly.");
      }
      object bulkCopy = null;
      try
      {
        // Activator picks the constructor whose parameters fit the runtime types of connection,
        // options value and transaction, in that order.
        bulkCopy = (object) Activator.CreateInstance(bulkCopyTypes.BulkCopyType, (object) this.dataAccess.GetDbConnection(), (object) bulkCopyTypes.DefaultOptions, (object) this.transaction);
        bulkCopyTypes.BulkCopyType.GetProperty("DestinationTableName").SetValue(bulkCopy, (object) this.tableName, (object[]) null);
        // The timeout and batch size are read from the settings passed to Initialize.
        bulkCopyTypes.BulkCopyType.GetProperty("BulkCopyTimeout").SetValue(bulkCopy, (object) this.settings.K, (object[]) null);
        bulkCopyTypes.BulkCopyType.GetProperty("BatchSize").SetValue(bulkCopy, (object) this.settings.t, (object[]) null);
        // Each listed column is mapped to a destination of the same name, with both sides wrapped
        // by BracketIdentifier; a column Amount gives the mapping [Amount] to [Amount].
        if (this.columns != null && this.columns.Length != 0)
        {
          object obj = bulkCopyTypes.BulkCopyType.GetProperty("ColumnMappings").GetValue(bulkCopy, (object[]) null);
          MethodInfo method = bulkCopyTypes.BulkCopyType.GetProperty("ColumnMappings").PropertyType.GetMethod("Add", new Type[] { typeof (string), typeof (string) });
          for (int index = 0; index < this.columns.Length; ++index)
            method.Invoke(obj, new object[] { (object) this.BracketIdentifier(this.columns[index].GetColumnName()), (object) this.BracketIdentifier(this.columns[index].GetColumnName()) });
        }
        // Looks up the WriteToServer overload that takes exactly a DataTable, so other overloads
        // are never chosen.
        bulkCopyTypes.BulkCopyType.GetMethod("WriteToServer", new Type[] { typeof (DataTable) }).Invoke(bulkCopy, new object[] { (object) table });
      }
      catch (TargetInvocationException ex)
      {
        Exception ex1;
        for (ex1 = (Exception) ex; ex1.InnerException != null; ex1 = ex1.InnerException)
        {
          ;
        }
        throw ex1;
      }
      finally
      {
        // Close runs whether the write succeeded or failed; it is skipped only when construction
        // itself threw and bulkCopy is still null.
        if (bulkCopy != null)
          bulkCopyTypes.BulkCopyType.GetMethod("Close").Invoke(bulkCopy, (object[]) null);
      }
    }

    /// <summary>
    /// Affects only later LoadTable calls, because the transaction is read when the bulk copy
    /// object is built.
    /// </summary>
    public void SetTransaction(DbTransaction dbTransaction)
    {
      this.transaction = dbTransaction;
    }

    public void ClearTable() {
    }

    /// <summary>
    /// Adds brackets without any other change; a name Order becomes [Order].
    /// </summary>
    public string BracketIdentifier(string name) {
      return "[" + name + "]";
    }

    /// <summary>
    /// Shared by every writer in the process. Once loaded, the types found on the first suitable
    /// connection's assembly are reused for all later loads.
    /// </summary>
    private static SqlBulkCopyWriter.BulkCopyTypes bulkCopyTypes = new SqlBulkCopyWriter.BulkCopyTypes();

    /// <summary>
    /// Carries the reflected SqlBulkCopy type and the boxed Default value of its options enum.
    /// </summary>
    private sealed class BulkCopyTypes {
      public Type BulkCopyType;
      public object DefaultOptions;

      /// <summary>
      /// Both parts must be present. A found type without a Default options value still counts as
      /// not loaded, so the lookup runs again on the next call.
      /// </summary>
      public bool IsLoaded() {
        if (this.BulkCopyType == (Type)null || this.DefaultOptions == null)
          return false;
        return true;
      }
    }

    /// <summary>
    /// Uses double-checked locking. The outer test skips the lock once the types are loaded, and
    /// the inner test keeps two threads from resolving at the same time. With a null connection
    /// nothing is set, and LoadTable then throws its ProviderException.
    /// </summary>
    private void EnsureBulkCopyTypes() {
      if (!bulkCopyTypes.IsLoaded()) {
        lock (bulkCopyTypes)
        {
          if (!bulkCopyTypes.IsLoaded()) {
            DbConnection connection = this.dataAccess.GetDbConnection();
            if (connection != null)
            {
              Assembly assembly = connection.GetType().Assembly;
              // Searches only the assembly that defines the connection's runtime type. The
              // Microsoft.Data.SqlClient name is tried first, then System.Data.SqlClient, and the
              // first type found wins.
              string[] strArray = new string[2] { "Microsoft.Data.SqlClient.SqlBulkCopy", "System.Data.SqlClient.SqlBulkCopy" };
              foreach (string name in strArray)
              {
                bulkCopyTypes.BulkCopyType = assembly.GetType(name);
                if (bulkCopyTypes.BulkCopyType != (Type)null)
                  break;
              }
              Type type = (Type) null;
              string[] strArray2 = new string[2] { "Microsoft.Data.SqlClient.SqlBulkCopyOptions", "System.Data.SqlClient.SqlBulkCopyOptions" };
              foreach (string name in strArray2)
              {
                type = assembly.GetType(name);
                if (type != (Type)null)
                  break;
              }
              if (type != (Type)null)
              {
                // Enum members are public static fields, so scanning them for the one that
                // StringUtil.Iq matches to Default yields the boxed Default enum value. The loop
                // stops at the first match.
                FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (FieldInfo info in fields)
                {
                  if (StringUtil.Iq(info.Name, "Default"))
                  {
                    bulkCopyTypes.DefaultOptions = info.GetValue((object) null);
                    break;
                  }
                }
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Only SqlServerDialect2.WriteTerm is overridden. It returns the parameter name verbatim for a
  /// constant column whose expression is a parameter starting with @@, and null for every other
  /// expression.
  /// </summary>
  internal sealed class SqlServerDialect2 : Dialect {
    /// <summary>
    /// Single shared instance, used by BuildSqlText when it creates its builder.
    /// </summary>
    public static SqlServerDialect2 Instance = new SqlServerDialect2();

    public override string WriteTerm(SqlExpression a)
    {
      SqlConstantColumn constantColumn = a as SqlConstantColumn;
      if (constantColumn != null)
      {
        SqlValueExpression valueExpression = constantColumn.GetExpr() as SqlValueExpression;
        if (valueExpression != null && valueExpression.IsParameter() && valueExpression.GetParameterName().StartsWith("@@"))
          return valueExpression.GetParameterName();
      }
      return (string) null;
    }
  }

  /// <summary>
  /// Column metadata, SQL text and procedure info for SQL Server reached over ODBC, built on the
  /// OdbcProvider base.
  /// </summary>
  internal class SqlServerOdbcMetadata : OdbcProvider {
    public SqlServerOdbcMetadata(EvdeFen.Sql.IDataConnection connection) :
            base(connection) {
    }

    /// <summary>
    /// Builds one of two column queries, chosen by GetServerVersion().P. Both read
    /// INFORMATION_SCHEMA.COLUMNS and left-join key and computed-column flags from the system
    /// tables. The result goes to ReadColumns.
    /// </summary>
    public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
        this.EnsureConnected();
        this.n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.columnLogLevel);
        // A non-empty catalog becomes a quoted name followed by a dot, so the views are read from
        // that database. A null or empty catalog gives no prefix, and the connection's current
        // database is used.
        string s = StringUtil.IsNullOrEmpty(catalog) ? string.Empty : this.QuoteIdentifier3(catalog) + ".";
        EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
        // Every filter value is added twice because each filter in the WHERE text uses two
        // positional markers, as in (TABLE_CATALOG=? or ? is null). The order catalog, catalog,
        // schema, schema, table, table must match the clause. A null value makes the second test
        // true and turns that filter off.
        parameters.Add(new EvdeFen.Sql.QueryParameter(string.Empty, (object) catalog));
        parameters.Add(new EvdeFen.Sql.QueryParameter(string.Empty, (object) catalog));
        parameters.Add(new EvdeFen.Sql.QueryParameter(string.Empty, (object) schema));
        parameters.Add(new EvdeFen.Sql.QueryParameter(string.Empty, (object) schema));
        parameters.Add(new EvdeFen.Sql.QueryParameter(string.Empty, (object) table));
        parameters.Add(new EvdeFen.Sql.QueryParameter(string.Empty, (object) table));
        string paramIndex = "where (TABLE_CATALOG=? or ? is null) and (TABLE_SCHEMA=? or ? is null) and (TABLE_NAME=? or ? is null)";
        // Values of P up to 8 use sysconstraints, sysindexkeys and syscolumns. Larger values use
        // the sys catalog views below, which also return IS_HIDDEN.
        if (this.GetServerVersion().P <= 8) {
            TextBuffer kyr = new TextBuffer();
            // IS_IDENTITY is 1 when syscolumns status has bit 128 set. IS_KEY is 1 only when
            // constraint status has bit 1 and none of the earlier CASE branches match: status 1
            // gives 1, while 3 and 5 give 0. Only rows with IS_KEY 1 are joined.
            kyr.Append("SELECT ").Append("c.*, ").Append("pk.IS_IDENTITY AS IS_IDENTITY, ").Append("pk.IS_KEY AS IS_KEY, ").Append("cc.IS_COMPUTED AS IS_COMPUTED ").Append("FROM ").Append(s + "INFORMATION_SCHEMA.COLUMNS c ").Append("WITH (NOLOCK) ").Append("LEFT JOIN ").Append("(SELECT * FROM ").Append("(SELECT c.id AS TABLE_ID, ").Append("c.name AS COLUMN_NAME, ").Append("CASE WHEN c.status & 128 = 128 THEN 1 ").Append("ELSE null ").Append("END AS IS_IDENTITY, ").Append("CASE WHEN cs.status & 5 = 5 THEN 0 ").Append("WHEN cs.status & 4 = 4 THEN 0 ").Append("WHEN cs.status & 3 = 3 THEN 0 ").Append("WHEN cs.status & 2 = 2 THEN 0 ").Append("WHEN cs.status & 1 = 1 THEN 1 ").Append("END AS IS_KEY ").Append("FROM sysconstraints AS cs ").Append("WITH (NOLOCK) ").Append("INNER JOIN sysindexkeys AS ik ").Append("WITH (NOLOCK) ").Append("ON cs.id = ik.id ").Append("INNER JOIN syscolumns AS c ").Append("WITH (NOLOCK) ").Append("ON ik.id = c.id ").Append("AND ik.colid = c.colid) AS ccs ").Append("WHERE ccs.IS_KEY = 1) AS pk ").Append("ON pk.COLUMN_NAME = c.COLUMN_NAME ").Append("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ").Append("LEFT JOIN ").Append("(SELECT c.id AS TABLE_ID, ").Append("c.name AS COLUMN_NAME, ").Append("c.iscomputed AS IS_COMPUTED ").Append("FROM syscolumns AS c ").Append("WITH (NOLOCK) ").Append("WHERE c.iscomputed = 1) AS cc ").Append("ON cc.COLUMN_NAME = c.COLUMN_NAME ").Append("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ").Append(paramIndex);
            TableReader resultSet = this.ExecuteSimpleQuery(kyr.ToString(), parameters);
            return this.ReadColumns(resultSet, new ItemList2<string>(), catalog, schema, table);
        }
        TextBuffer kyr1 = new TextBuffer();
        // The pk join takes key_constraints of type PK through their index columns. IS_IDENTITY
        // comes from that join, so it is filled only for primary-key columns. The cc join flags
        // computed columns and always gives IS_HIDDEN 0. Both joins match on column name and the
        // OBJECT_ID of the bracketed three-part table name.
        kyr1.Append("SELECT ").Append("c.*, ").Append("pk.IS_IDENTITY AS IS_IDENTITY, ").Append("pk.IS_KEY AS IS_KEY, ").Append("cc.IS_COMPUTED AS IS_COMPUTED, ").Append("cc.IS_HIDDEN AS IS_HIDDEN ").Append("FROM ").Append(s + "INFORMATION_SCHEMA.COLUMNS c ").Append("WITH (NOLOCK) ").Append("LEFT JOIN ").Append("(SELECT ").Append("c.object_id AS TABLE_ID, ").Append("c.name AS COLUMN_NAME, ").Append("c.is_identity AS IS_IDENTITY, ").Append("1 AS IS_KEY ").Append("FROM ").Append(s + "sys.key_constraints kc ").Append("WITH (NOLOCK) ").Append("INNER JOIN ").Append(s + "sys.index_columns ic ").Append("WITH (NOLOCK) ").Append("ON ").Append("kc.parent_object_id = ic.object_id ").Append("AND kc.unique_index_id = ic.index_id ").Append("INNER JOIN ").Append(s + "sys.columns AS c ").Append("WITH (NOLOCK) ").Append("ON ").Append("ic.object_id = c.object_id ").Append("AND ic.column_id = c.column_id ").Append("WHERE kc.type = 'PK') AS pk ").Append("ON ").Append("pk.COLUMN_NAME = c.COLUMN_NAME ").Append("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ").Append("LEFT JOIN ").Append("(SELECT ").Append("c.object_id AS TABLE_ID, ").Append("c.name AS COLUMN_NAME, ").Append("c.is_computed AS IS_COMPUTED, ").Append("0 AS IS_HIDDEN ").Append("FROM ").Append(s).Append("sys.columns c ").Append("WITH (NOLOCK) ").Append("WHERE IS_COMPUTED = 1 ").Append(") AS cc ").Append("ON ").Append("cc.COLUMN_NAME = c.COLUMN_NAME ").Append("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ").Append(paramIndex);
        TableReader resultSet1 = this.ExecuteSimpleQuery(kyr1.ToString(), parameters);
        return this.ReadColumns(resultSet1, new ItemList2<string>(), catalog, schema, table);
    }

    /// <summary>
    /// Rename actions on ALTER TABLE become sp_rename calls. A SELECT with a positive offset is
    /// rejected when P is below 10. Everything else is modified, built with SqlServerDialect2,
    /// parsed again and passed through BuildPagedSql.
    /// </summary>
    public override string BuildSqlText(EvdeFen.Sql.SqlStatement sql) {
        if (sql != null && sql is EvdeFen.Sql.SqlAlterTableStatement) {
            EvdeFen.Sql.SqlAlterTableStatement sqlAlterTableStatement = (EvdeFen.Sql.SqlAlterTableStatement) sql;
            if (sqlAlterTableStatement.GetAlterTableAction() is EvdeFen.Sql.ReNameTableAction) {
                EvdeFen.Sql.ReNameTableAction alterTableAction = (EvdeFen.Sql.ReNameTableAction) sqlAlterTableStatement.GetAlterTableAction();
                // Both names pass through EscapeQuotes, so renaming to O'Brien produces
                // N'O''Brien' inside the EXEC text.
                return StringUtil.YR("EXEC sp_rename N'{0}', N'{1}'", this.EscapeQuotes(this.GetQuotedTableName(sqlAlterTableStatement.GetTable())), this.EscapeQuotes(this.NormalizeIdentifier(alterTableAction.GetNameToTable().GetName())));
            }
            if (sqlAlterTableStatement.GetAlterTableAction() is EvdeFen.Sql.ReNameColumnAction) {
                EvdeFen.Sql.ReNameColumnAction alterTableAction = (EvdeFen.Sql.ReNameColumnAction) sqlAlterTableStatement.GetAlterTableAction();
                // The object argument is the quoted table, a dot and the encoded old column name.
                // The third argument COLUMN tells sp_rename to rename a column.
                string str = this.EscapeQuotes(this.GetQuotedTableName(sqlAlterTableStatement.GetTable()) + "." + this.rebuildOptions.QuoteIdentifierWithDot(this.EncodeIdentifier(alterTableAction.GetSrcColumn().GetColumnName())));
                return StringUtil.YR("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", str, this.EscapeQuotes(this.NormalizeIdentifier(alterTableAction.GetNameToColumn().GetColumnName())));
            }
        } else if (sql != null && sql is EvdeFen.Sql.SqlSelectStatement && ((EvdeFen.Sql.SqlSelectStatement) sql).GetOffset() > 0 && this.GetServerVersion().P < 10)
          throw this.CreateException("The SQLServer 2005 and below does not support OFFSET keyword.");
        EvdeFen.Sql.SqlParser sqlParser = new EvdeFen.Sql.SqlParser(sql);
        // The null test and the call each create a fresh NameAndTypeNormalizer; only the second
        // one modifies the parsed statement.
        if (this.CreateSqlModifier() != null)
            this.CreateSqlModifier().Modify(sqlParser);
        EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect) SqlServerDialect2.Instance);
        // Works on a clone so that enabling limit and offset here leaves the shared
        // rebuildOptions, later passed to BuildPagedSql, unchanged.
        EvdeFen.Sql.RebuildOptions clone = this.rebuildOptions.Clone();
        clone.SetUseLimit(true);
        clone.SetUseOffset(true);
        builder.SetBuildOptions(clone);
        builder.SetStatement(sqlParser.GetStatement());
        string sql1 = builder.Build();
        // Parsing the built text again gives BuildPagedSql a statement it can rewrite when both a
        // limit and an offset are present.
        return this.BuildPagedSql(EvdeFen.Sql.SqlParser.Parse(sql1), this.rebuildOptions, this.dialect.rQ());
    }

    protected internal override NameAndTypeNormalizer CreateSqlModifier() {
      return new NameAndTypeNormalizer((RealDbDataAccess) this, true, true);
    }

    /// <summary>
    /// Returns null for procedures in schema sys. The last character of the name decides the type,
    /// 1 for PROCEDURE and anything else for FUNCTION. The last two characters are then removed:
    /// abc;1 gives abc as a PROCEDURE. The name needs at least two characters.
    /// </summary>
    protected internal override EvdeFen.Sql.SpInfo CreateProcedureInfo(TableReader reader, string catalog, string schema) {
      string schemaName = reader.GetString("PROCEDURE_SCHEM", schema);
      if (StringUtil.Iq("sys", schemaName))
        return (EvdeFen.Sql.SpInfo) null;
      string procedureName = reader.GetString("PROCEDURE_NAME");
      string procedureType = (string) null;
      if (StringUtil.IL("1", procedureName.ToCharArray()[procedureName.Length - 1].ToString()))
        procedureType = "PROCEDURE";
      else
        procedureType = "FUNCTION";
      return new EvdeFen.Sql.SpInfo(catalog, schemaName, procedureName.Trim().Substring(0, procedureName.Length - 2), procedureType, (string) null, (IList<string>) null);
    }

    /// <summary>
    /// Maps one INFORMATION_SCHEMA row, extended with the joined flags, to a ColumnInfo. Size is
    /// the first of datetime_precision, numeric_precision and character_maximum_length that GetInt
    /// returns without using its fallback, with 2000 as the last default.
    /// </summary>
    protected internal override EvdeFen.Sql.ColumnInfo CreateColumnInfo(
      TableReader reader,
      ItemList2<string> names,
      string catalog,
      string schema,
      string table)
    {
      string catalogName = reader.GetString("table_catalog", catalog);
      string schemaName = reader.GetString("table_schema", schema);
      string tableName = reader.GetString("table_name", table);
      string columnName = reader.GetString("column_name");
      string dataType = reader.GetString("data_type");
      bool isIdentity = reader.GetInt("is_identity", 0) > 0;
      bool isComputed = reader.GetInt("IS_COMPUTED") > 0;
      bool isHidden = reader.GetInt("IS_HIDDEN") > 0;
      int size = reader.GetInt("datetime_precision", reader.GetInt("numeric_precision", reader.GetInt("character_maximum_length", 2000)));
      int type = this.GetDataTypeCode(dataType);
      bool isKey = reader.GetInt("IS_KEY", 0) == 1;
      // Code 16 is what GetDataTypeCode returns for unlisted names. SQL Server reports a maximum
      // length of -1 for max types, so nvarchar(max) ends up with size int.MaxValue.
      if (type == 16 && size < 0)
        size = int.MaxValue;
      bool isReadOnly = reader.GetBool("ISREADONLY");
      // Identity columns are always reported read-only, whatever ISREADONLY says.
      if (isIdentity)
        isReadOnly = true;
      string searchable = this.GetIsSearchable(-99, reader.GetString("data_type"));
      // A flat key/value list: SystemDataType followed by the type name, then isSearchable
      // followed by its value.
      ItemList2<string> attributes = new ItemList2<string>();
      attributes.Add("SystemDataType");
      attributes.Add(RealDbDataAccess.GetTypeNameForCode(type));
      attributes.Add("isSearchable");
      attributes.Add(searchable);
      // Code 3 comes from bit, which is reported with size 1 regardless of the precision read
      // above.
      if (type == 3)
        size = 1;
      // Nullability is parsed from the is_nullable text by StringUtil.Id with false as its second
      // argument.
      return new EvdeFen.Sql.ColumnInfo(reader.GetInt("ordinal_position"), catalogName, schemaName, tableName, columnName, type, 0, size, ColumnSizing.q(type, size), reader.GetInt("numeric_scale"), isComputed, true, isHidden, StringUtil.Id(reader.GetString("is_nullable"), false), isReadOnly, isKey, isIdentity, (string) null, (string) null, (IList<string>) attributes);
    }

    public override string ProviderName() {
      return "SQLServerODBC";
    }

    protected internal override AssemblyLoader CreateDialect(string path, string property, KeyValueMap<string, string> dialectProperties) {
        return new DefaultProviderFactory();
    }

    /// <summary>
    /// Encodes the identifier with bracket delimiters through the dialect, then lets rebuildOptions
    /// apply its dot-aware quoting.
    /// </summary>
    public string QuoteIdentifier3(string identifier) {
      string s = this.EncodeIdentifier(identifier);
      return this.rebuildOptions.QuoteIdentifierWithDot(s);
    }

    /// <summary>
    /// Null or empty input gives false; otherwise the result is StringUtil.IL against
    /// System.Data.Odbc:SQLServer.
    /// </summary>
    public static bool IsSqlServerOdbc(string provider) {
      return !StringUtil.IsNullOrEmpty(provider) && StringUtil.IL(provider, "System.Data.Odbc:SQLServer");
    }

    /// <summary>
    /// Rewrites a SELECT only when both limit and offset are positive, and requires an ORDER BY in
    /// that case. Anything else is built unchanged. With offset 20 and limit 10, the outer filter
    /// is RowNum &gt;= 21 AND RowNum &lt; 31, so rows 21 to 30 are returned.
    /// </summary>
    private string BuildPagedSql(EvdeFen.Sql.SqlParser sqlParser, EvdeFen.Sql.RebuildOptions rebuildOptions, EvdeFen.Sql.Dialect dialect) {
        EvdeFen.Sql.SqlQueryStatement sqlQueryStatement = sqlParser.GetSelect();
        EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect);
        builder.SetBuildOptions(rebuildOptions);
        if (sqlQueryStatement != null && sqlQueryStatement.GetLimit() > 0 && sqlQueryStatement.GetOffset() > 0) {
            if (sqlQueryStatement.GetOrderBy().Size() <= 0)
                throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
            int offset = sqlQueryStatement.GetOffset();
            int limit = sqlQueryStatement.GetLimit();
            sqlQueryStatement.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, string.Concat((object) (sqlQueryStatement.GetLimit() + offset))));
            sqlQueryStatement.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, string.Concat((object) limit)));
            TextBuffer kyr = new TextBuffer();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = sqlQueryStatement.GetColumns();
            // The outer query lists the columns by alias under RowConstrainedResult, and the
            // middle query lists them under InnerQueryResult beside ROW_NUMBER over the original
            // ordering.
            kyr.Append("SELECT ").Append(this.BuildColumnList(columns, "RowConstrainedResult", rebuildOptions)).Append(" FROM (SELECT ROW_NUMBER() OVER (").Append(this.BuildOrderBy(sqlQueryStatement, rebuildOptions)).Append(") AS RowNum, ");
            kyr.Append(this.BuildColumnList(columns, "InnerQueryResult", rebuildOptions)).Append(" FROM ");
            // The ORDER BY has already been written into the ROW_NUMBER clause. It is removed,
            // together with limit and offset, from the copy that becomes the innermost query.
            EvdeFen.Sql.SqlQueryStatement sql = (EvdeFen.Sql.SqlQueryStatement) sqlQueryStatement.Clone();
            sql.SetOrderBy(null);
            sql.SetLimitExpr(null);
            sql.SetOffsetExpr(null);
            kyr.Append("(").Append(builder.Build((EvdeFen.Sql.SqlStatement) sql)).Append(") AS InnerQueryResult");
            // RowNum starts at 1, hence offset + 1 for the first row and an exclusive bound of
            // limit + offset + 1.
            kyr.Append(") AS RowConstrainedResult WHERE RowNum >= ").Append((object) (offset + 1)).Append(" AND RowNum < ").Append((object) (limit + offset + 1)).Append(" ORDER BY RowNum");
            return kyr.ToString();
        }
        return builder.Build(((EvdeFen.Sql.SqlParser) sqlParser).GetStatement());
    }

    /// <summary>
    /// Doubles every single quote for use inside an N'...' literal: O'Brien becomes O''Brien. Null
    /// or empty input is returned as is.
    /// </summary>
    private string EscapeQuotes(string text) {
      if (StringUtil.IsNullOrEmpty(text))
        return text;
      TextBuffer kyr = new TextBuffer();
      for (int index = 0; index < text.Length; ++index)
      {
        char ch = text[index];
        if ((int) ch == 39)
          kyr.Append(ch);
        kyr.Append(ch);
      }
      return kyr.ToString();
    }

    /// <summary>
    /// If the dialect throws, the failure is logged and the identifier is returned unencoded, so
    /// callers always get a string back.
    /// </summary>
    private string EncodeIdentifier(string identifier) {
        try {
            return this.dialect.rQ().EncodeIdentifier(identifier, "[", "]");
        }
        catch (Exception ex) {
            this.l(RealDbDataAccess.columnLogLevel, "Unable to encode identity '{0}' string. Error: {1}", new object[] {identifier, ex.Message});
            return identifier;
        }
    }

    /// <summary>
    /// Produces a comma-separated list of qualifier.alias pairs, each part quoted by
    /// rebuildOptions. With aliases id and name, the list has two entries under the given
    /// qualifier. The alias is used, not the expression.
    /// </summary>
    private string BuildColumnList(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, string b, EvdeFen.Sql.RebuildOptions rebuildOptions) {
        TextBuffer kyr = new TextBuffer();
        using (IEnumerator<EvdeFen.Sql.SqlColumn> enumerator = columns.GetEnumerator()) {
            while (((IEnumerator) enumerator).MoveNext()) {
                EvdeFen.Sql.SqlColumn current = enumerator.Current;
                if (kyr.GetLength() > 0)
                    kyr.Append(", ");
                kyr.Append(rebuildOptions.QuoteIdentifier(b)).Append(".").Append(rebuildOptions.QuoteIdentifier(current.GetAlias()));
            }
        }
        return kyr.ToString();
    }

    /// <summary>
    /// Uses each spec's resolved column name and omits the comma before the first. Specs a
    /// ascending and b descending give ORDER BY a ASC ,b DESC with the names quoted. An empty list
    /// yields just ORDER BY, but BuildPagedSql rejects that case first.
    /// </summary>
    private string BuildOrderBy(EvdeFen.Sql.SqlQueryStatement outerQuery, EvdeFen.Sql.RebuildOptions rebuildOptions) {
        string str1 = "ORDER BY "
            ;
        for (int index = 0; index < outerQuery.GetOrderBy().Size(); ++index) {

            string str2 = ",";
            EvdeFen.Sql.SqlOrderSpec sqlOrderSpec = outerQuery.GetOrderBy().Get(index);
            string str3 = rebuildOptions.QuoteIdentifier(sqlOrderSpec.GetResolvedColumnName());
            bool flag = sqlOrderSpec.GetOrder() == EvdeFen.Sql.SortOrder.Asc;
            if (index == 0)
                str2 = string.Empty;
            str1 = str1 + str2 + (str3 + (flag ? " ASC " : " DESC "));
        }
        return str1;
    }

    /// <summary>
    /// Groups SQL Server type names into numeric codes used by CreateColumnInfo. Any name matched
    /// by none of the tests falls through to 16.
    /// </summary>
    private int GetDataTypeCode(string type) {
     if (StringUtil.IL(type, "bit"))
        return 3;
      if (StringUtil.IL(type, "datetimeoffset") || StringUtil.IL(type, "datetime2") || (StringUtil.IL(type, "datetime") || StringUtil.IL(type, "smalldatetime")))
        return 6;
      if (StringUtil.IL(type, "date"))
        return 5;
      if (StringUtil.IL(type, "time"))
          return 17;
      if (StringUtil.IL(type, "decimal") || StringUtil.IL(type, "money") || (StringUtil.IL(type, "smallmoney") || StringUtil.IL(type, "numeric")))
        return 7;
      if (StringUtil.IL(type, "varbinary") || StringUtil.IL(type, "binary") || (StringUtil.IL(type, "hierarchyid") || StringUtil.IL(type, "image")) || (StringUtil.IL(type, "geography") || StringUtil.IL(type, "timestamp")))
        return 1;
      if (StringUtil.IL(type, "bigint"))
        return 12;
      if (StringUtil.IL(type, "int"))
        return 11;
      if (StringUtil.IL(type, "smallint"))
        return 10;
      if (StringUtil.IL(type, "tinyint"))
        return 2;
      if (StringUtil.IL(type, "real"))
        return 15;
      if (StringUtil.IL(type, "float"))
        return 8;
      if (StringUtil.IL(type, "uniqueidentifier"))
        return 9;
      return 16;
    }
  }

  /// <summary>
  /// Standard provider: names go through NormalizeIdentifier before the base lookups, and catalog
  /// and schema listings come back empty.
  /// </summary>
  internal class SqlServerStandardMetadata : RealDbDataAccess
  {
    public SqlServerStandardMetadata(IDataConnection connection) :
            base(connection) {
    }

    protected internal override void OpenConnection(bool setidentifierquote) {
      base.OpenConnection(setidentifierquote);
      this.dialect.f(this.rebuildOptions);
    }

    /// <summary>
    /// Always returns an empty array after connecting and logging.
    /// </summary>
    public override EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
      this.EnsureConnected();
      this.l(RealDbDataAccess.api, "Invoking getCatalogs()");
      return new EvdeFen.Sql.CatalogInfo[0];
    }

    public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string cat) {
      this.EnsureConnected();
      cat = this.NormalizeIdentifier(cat);
      this.l(RealDbDataAccess.api, "Invoking getSchemas({0})", cat);
      return new EvdeFen.Sql.SchemaInfo[0];
    }

    public override EvdeFen.Sql.ColumnInfo[] GetColumns(
      string catalog,
      string schema,
      string table,
      string fieldatt)
    {
      // Catalog, schema and table are normalized before the base lookup, as in GetIndexes and
      // GetProcedureParameters, so all lookups see names in the same form.
      catalog = this.NormalizeIdentifier(catalog);
      schema = this.NormalizeIdentifier(schema);
      table = this.NormalizeIdentifier(table);
      return base.GetColumns(catalog, schema, table, fieldatt);
    }

    public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table) {
      catalog = this.NormalizeIdentifier(catalog);
      schema = this.NormalizeIdentifier(schema);
      table = this.NormalizeIdentifier(table);
      return base.GetIndexes(catalog, schema, table);
    }

    public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(
      string catalog,
      string schema,
      string procedure)
    {
      catalog = this.NormalizeIdentifier(catalog);
      schema = this.NormalizeIdentifier(schema);
      procedure = this.NormalizeIdentifier(procedure);
      return base.GetProcedureParameters(catalog, schema, procedure);
    }

    public override ColumnDataResult MapRow(
      EvdeFen.Sql.IResultSet resultSet,
      EvdeFen.Sql.SqlTable table,
      ConnectionSettings settings)
    {
      // -33 is the bitwise complement of 32, so the assignment below clears only the 32 bit of N
      // and keeps all other bits.
      ConnectionSettings rd = settings.Y();
      if (rd.b(1) && rd.C(32))
      {
        rd.N &= -33;
        this.i(RealDbDataAccess.columnLogLevel, (EvdeFen.Sql.ILogModule) LogEntry2.SqlCache.WithChannel(this.GetUserName()), "The column data type alteration is disabled.");
      }
      return base.MapRow(resultSet, table, rd);
    }

    /// <summary>
    /// Builds a normalized temp table name with parentheses replaced by underscores, so tmp(1)
    /// becomes tmp_1_. It optionally drops an existing table, where a failure is only logged. It
    /// then recreates the source's columns, and any error there is rethrown as a localized
    /// exception.
    /// </summary>
    public override EvdeFen.Sql.SqlTable CreateTempTableFrom(
      EvdeFen.Sql.SqlTable source,
      EvdeFen.Sql.SqlTable temp,
      bool dropExisting,
      ConnectionSettings settings) {
        EvdeFen.Sql.SqlTable sqlTable = new EvdeFen.Sql.SqlTable(this.NormalizeIdentifier(temp.GetCatalog()), this.NormalizeIdentifier(temp.GetSchema()), this.NormalizeIdentifier(this.SanitizeTableName(temp.GetName())));
        if (dropExisting) {
            string str = this.GetQuotedTableName(sqlTable);
            // The DROP text is passed with a null statement and UNKNOWN type, so it is not built
            // from a parsed SqlStatement.
            EvdeFen.Sql.SqlParser sqlParser = new EvdeFen.Sql.SqlParser(StringUtil.Yh("DROP TABLE IF EXISTS {0}", str), (EvdeFen.Sql.SqlStatement) null, EvdeFen.Sql.StatementType.UNKNOWN);
            try {
                this.o(new EvdeFen.Sql.SQLQuery(sqlParser, 1), (EvdeFen.Sql.QueryParameterCollection) null, 0);
            } catch (System.Exception ex) {
                this.l(RealDbDataAccess.columnLogLevel, "Unable to drop the temp table[{0}], error: {1}", str, StringUtil.sw(ex));
            }
        }
        try {
            if (source == null || StringUtil.IsNullOrEmpty(source.GetName()) || StringUtil.IsNullOrEmpty(sqlTable.GetName()))
                throw new Exception("Lack of the original table name or temp table name.");
            EvdeFen.Sql.ColumnInfo[] columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), (string) null);
            if (columns == null || columns.Length < 1)
                throw new Exception("Lack of the column information.");
            TableHelper.CreateTableFromColumns((ISessionAccess) this, sqlTable, columns, (string) null, (string) null, settings);
        } catch (System.Exception ex) {
            throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", (object) (sqlTable == null ? string.Empty : sqlTable.GetFullName()), (object) StringUtil.sw(ex));
        }
        return sqlTable;
    }

    /// <summary>
    /// Checks both names, reads the source columns, then hands data movement to
    /// TableHelper.MergeTableData. Every failure surfaces as the same localized merge message.
    /// </summary>
    public override void MergeTables(
      EvdeFen.Sql.SqlTable source,
      EvdeFen.Sql.SqlTable temp,
      ConnectionSettings settings) {
      if (source == null || StringUtil.IsNullOrEmpty(source.GetName()) || (temp == null || StringUtil.IsNullOrEmpty(temp.GetName())))
        throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", (object) "UNKNOWN", (object) "UNKNOWN", (object) "Both the source table name and the temp table name are required.");
      EvdeFen.Sql.ColumnInfo[] columns = (EvdeFen.Sql.ColumnInfo[]) null;
      System.Exception useql = (System.Exception) null;
      EvdeFen.Sql.SqlTable sqlTable = new EvdeFen.Sql.SqlTable(this.NormalizeIdentifier(temp.GetCatalog()), this.NormalizeIdentifier(temp.GetSchema()), this.NormalizeIdentifier(temp.GetName()));
      try {
        columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), (string) null);
      } catch (System.Exception ex) {
        useql = ex;
      } finally {
        // This finally also runs on success, where columns are present and nothing happens. On
        // failure, an exception from GetColumns is replaced by the localized one carrying its
        // text. An empty result without an exception uses the fixed message instead.
        if (columns == null || columns.Length == 0) {
          string str = "Failed to retrieve the source table schema";
          throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", (object) source.GetFullName(), (object) this.GetQuotedTableName(sqlTable), useql == null ? (object) str : (object) StringUtil.sw(useql));
        }
      }
        try {
            TableHelper.MergeTableData((RealDbDataAccess) this, source, columns, sqlTable, settings);
        } catch (System.Exception ex) {
            throw LocalizedMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", (object) source.GetFullName(), (object) this.GetQuotedTableName(sqlTable), (object) StringUtil.sw(ex));
        }
    }

    /// <summary>
    /// A providername connection property overrides the default name.
    /// </summary>
    public override string ProviderName()
    {
      string s = this.GetConnectionProperty("providername");
      if (!StringUtil.IsNullOrEmpty(s))
        return s;
      return "SQLStandardDriver";
    }

    protected internal override AssemblyLoader CreateDialect(
      string path,
      string property,
      KeyValueMap<string, string> dialectProperties)
    {
      return AssemblyLoader.Y(path);
    }

    protected internal override NameAndTypeNormalizer CreateSqlModifier() {
      return (NameAndTypeNormalizer) null;
    }

    protected internal override string BuildConnectionString(
      KeyValueMap<string, string> lwo)
    {
      return (string) null;
    }

    /// <summary>
    /// Clones the base options so the two identifier-case flags set here do not change them. Each
    /// flag is parsed by StringUtil.Id from its connection property, with false as the second
    /// argument.
    /// </summary>
    public override EvdeFen.Sql.RebuildOptions CreateRebuildOptions() {
      EvdeFen.Sql.RebuildOptions rebuildOptions = base.CreateRebuildOptions().Clone();
      string str1 = this.GetConnectionProperty("storeslowercaseidentifiers");
      string str2 = this.GetConnectionProperty("storesuppercaseidentifiers");
      rebuildOptions.SetStoresLowercaseIdentifiers(StringUtil.Id(str1, false));
      rebuildOptions.SetStoresUpperCaseIdentifiers(StringUtil.Id(str2, false));
      return rebuildOptions;
    }

    /// <summary>
    /// Characters 40 and 41 are the round brackets; each becomes an underscore and all other
    /// characters are kept. Null or empty input is returned unchanged.
    /// </summary>
    private string SanitizeTableName(string lk) {
      if (StringUtil.IsNullOrEmpty(lk))
        return lk;
      TextBuffer kyr = new TextBuffer();
      for (int ndo = 0; ndo < lk.Length; ++ndo)
      {
        char ch = lk[ndo];
        if ((int) ch == 40 || (int) ch == 41)
          kyr.Append('_');
        else
          kyr.Append(ch);
      }
      return kyr.ToString();
    }

    public override string GetServerName() {
      return "SQLStandardDataAccess";
    }
  }

  /// <summary>
  /// In-memory data access whose public fields are filled in by its users. Instances are shared
  /// through the static instances map, keyed by lower-cased name, for the life of the process.
  /// </summary>
  internal class MockDataAccess : RealDbDataAccess {
        private string name;
        public ColumnDataResult Result;
        public EvdeFen.Sql.ColumnInfo[] Columns;
        public EvdeFen.Sql.TableInfo[] Tables;
        public EvdeFen.Sql.PrimaryKeyInfo[] PrimaryKeys;
        public ProviderCapabilities Capabilities;
        public KeyValueMap<string, EvdeFen.Sql.IResultSet> ResultSets = new KeyValueMap<string, EvdeFen.Sql.IResultSet>();
        private bool autoCommit;
        /// <summary>
        /// Hides the base member with a static get-or-create. The name is lower-cased for both
        /// lookup and storage, so Orders and orders share one instance. The name must not be null.
        /// </summary>
        public static new MockDataAccess GetConnectionProperty(string mockName) {
            string lower = mockName.ToLower();
            if (MockDataAccess.instances.ContainsKey((object) lower))
                return MockDataAccess.instances.J(lower);
            MockDataAccess rx = new MockDataAccess((EvdeFen.Sql.IDataConnection) null);
            rx.name = mockName;
            MockDataAccess.instances.x(mockName.ToLower(), rx);
            return rx;
        }

        /// <summary>
        /// The connection string must contain a mockname pair; otherwise ReadMockName returns null
        /// and ToLower throws.
        /// </summary>
        public static MockDataAccess GetOrCreate(EvdeFen.Sql.IDataConnection mdkq) {
            string str = MockDataAccess.ReadMockName(mdkq).ToLower();
            MockDataAccess rx = MockDataAccess.GetConnectionProperty(str);
            if (rx == null) {
                rx = new MockDataAccess(mdkq);
                rx.name = str;
                MockDataAccess.instances.x(str.ToLower(), rx);
            }
            // Each call rebinds the shared instance to the latest connection, so earlier holders
            // of the same mock name see that change too.
            rx.app = mdkq;
            return rx;
        }

        /// <summary>
        /// Defaults are one primary key testKey on account.id, a list of twelve supported
        /// operations, and auto-commit on.
        /// </summary>
        protected internal MockDataAccess(EvdeFen.Sql.IDataConnection connection) :
            base(connection) {
            this.Capabilities = new ProviderCapabilities();
            this.Capabilities.R = true;
            this.PrimaryKeys = new EvdeFen.Sql.PrimaryKeyInfo[1] {
                new EvdeFen.Sql.PrimaryKeyInfo(1, "testKey", (string) null, (string) null, "account", "id", (System.Collections.Generic.IList<string>) null)
            };
            this.Capabilities.S = new string[12]
            {
        "CREATE",
        "ALTER",
        "DROP",
        "INSERT",
        "UPDATE",
        "DELETE",
        "MERGE",
        "BULKINSERT",
        "BULKUPDATE",
        "BULKDELETE",
        "ORDERBY",
        "LIMIT"
            };
            this.autoCommit = true;
        }

        public override void Connect() {
        }

        /// <summary>
        /// Records the call through TraceLog and returns the preset Columns whatever the arguments
        /// are.
        /// </summary>
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(
          string catalog,
          string schema,
          string table,
          string fieldatt) {
            TraceLog.Trace("getColumns", new object[] { catalog, schema, table });
            return this.Columns;
        }

        public virtual EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(
          string catalog,
          string schema,
          string table) {
            return this.PrimaryKeys;
        }

        public override EvdeFen.Sql.TableInfo[] GetTables(
          string catalog,
          string schema,
          string table,
          string[] tableTypes) {
            return this.Tables;
        }

        /// <summary>
        /// Looks up ResultSets by the statement's original SQL text; text with no entry returns
        /// null.
        /// </summary>
        public override EvdeFen.Sql.IResultSet ExecuteQuery(
          EvdeFen.Sql.IDataStatement stmt,
          EvdeFen.Sql.QueryParameterCollection parameters,
          int cellLimitAttr) {
            string original = stmt.GetQuery().GetQuery().GetOriginal();
            TraceLog.Trace("executeQuery", new object[] { stmt.GetQuery().GetQuery().GetOriginal(), (object) parameters });
            if (this.ResultSets.ContainsKey((object) original))
                return this.ResultSets.J(original);
            return (EvdeFen.Sql.IResultSet) null;
        }

        public override string ProviderName() {
            return "TestDataAccess";
        }

        protected internal override string BuildConnectionString(
          KeyValueMap<string, string> dialectProperties) {
            return (string) null;
        }

        protected internal override AssemblyLoader CreateDialect(
          string path,
          string property,
          KeyValueMap<string, string> dialectProperties) {
            return (AssemblyLoader) null;
        }

        protected internal override NameAndTypeNormalizer CreateSqlModifier() {
            return (NameAndTypeNormalizer) null;
        }

        public override ProviderCapabilities GetCache() {
            return this.Capabilities;
        }

        public override string GetServerName() {
            return (string) null;
        }

        /// <summary>
        /// Reads every row until Next returns false, then returns the preset Result regardless of
        /// the rows.
        /// </summary>
        public override ColumnDataResult MapRow(
          EvdeFen.Sql.IResultSet rs,
          EvdeFen.Sql.SqlTable table,
          ConnectionSettings setParam) {
            while (rs.Next()) ;
            return this.Result;
        }

        /// <summary>
        /// Records the query text before delegating to the base cancel.
        /// </summary>
        public override void CancelQuery(EvdeFen.Sql.IDataStatement stmt) {
            TraceLog.Trace("cancelQuery", new object[] { stmt.GetQuery().GetQuery().GetOriginal() });
            base.CancelQuery(stmt);
        }

        /// <summary>
        /// Auto-commit is kept only in this field, and GetAutoCommit returns it.
        /// </summary>
        public override void SetAutoCommit(bool autocommit) {
            this.autoCommit = autocommit;
        }

        public override bool GetAutoCommit() {
            return this.autoCommit;
        }

        /// <summary>
        /// Returns an array of two nulls.
        /// </summary>
        protected internal override string[] ResolveIdentifierInfo() {
            return new string[2];
        }

        /// <summary>
        /// Null or empty input gives false; otherwise the result is StringUtil.IL against test.
        /// </summary>
        public static bool IsMockConnection(string str) {
            return !StringUtil.IsNullOrEmpty(str) && StringUtil.IL(str, "test");
        }

        /// <summary>
        /// Walks all key/value pairs of the connection string. A pair whose Version matches
        /// mockname gives the lower-cased Location, and the last such pair wins. Any exception is
        /// swallowed and leaves the result null.
        /// </summary>
        private static string ReadMockName(EvdeFen.Sql.IDataConnection mdkq) {
            string str = null;
            try {
                ConnectionStringParser stp = new ConnectionStringParser(mdkq.GetConnectionProperty("connectionstring"));
                ProviderInfo2 stg;
                while ((stg = stp.ReadPair()) != null) {
                    if (StringUtil.Iq("mockname", stg.Version))
                        str = stg.Location.ToLower();
                }
            } catch (System.Exception) {
            }
            return str;
        }

        /// <summary>
        /// Backs GetConnectionProperty and GetOrCreate. Entries are never removed.
        /// </summary>
        private static KeyValueMap<string, MockDataAccess> instances = new KeyValueMap<string, MockDataAccess>();
    }
}
