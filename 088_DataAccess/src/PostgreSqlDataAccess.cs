/*
 * Adapts the shared relational data-access base to PostgreSQL. It builds connection strings,
 * answers catalog, schema, procedure, column and key lookups, supplies a type map, and writes the
 * SQL text for table locking, merges, change-tracking sync and temp tables. Members that read
 * databaseName or maxTableNameLength rely on OpenConnection having run first, since that is where
 * both are set. Identifier arguments pass through StringUtil.av whenever the rebuild options
 * report lowercase storage, and generated SQL is handed to o wrapped in a SQLQuery. A nested
 * rewriter turns INDEXOF calls into STRPOS minus one.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;

namespace DataAccess
{
  internal class PostgreSqlDataAccess : RealDbDataAccess
  {
    /// <summary>
    /// Name of the connected database, read from dbConnection.Database in OpenConnection; it is the
    /// only catalog this class reports, and an empty value stops the open with an exception.
    /// </summary>
    private string databaseName;
    /// <summary>
    /// Chooses the merge SQL in MergeTables: true gives an INSERT ... ON CONFLICT upsert, false
    /// gives an UPDATE followed by an INSERT of the missing rows. OpenConnection sets it to false
    /// each time the connection opens.
    /// </summary>
    private bool useOnConflict;
    /// <summary>
    /// Built on the first GetWriteBackInfo call and returned by every later call.
    /// </summary>
    private IDbCommandRunner cdcSource;

    public PostgreSqlDataAccess(IDataConnection connection) : base(connection)
    {
    }

    /// <summary>
    /// Starts from the base options and sets the two identifier-case flags from the connection
    /// properties, with false given to StringUtil.Id as the fallback. These flags decide whether
    /// identifiers pass through StringUtil.av in the lookups and builders below.
    /// </summary>
    public override RebuildOptions CreateRebuildOptions()
    {
      RebuildOptions options = base.CreateRebuildOptions();
      options.SetStoresLowercaseIdentifiers(StringUtil.Id(GetConnectionProperty("storeslowercaseidentifiers"), false));
      options.SetStoresUpperCaseIdentifiers(StringUtil.Id(GetConnectionProperty("storesuppercaseidentifiers"), false));
      return options;
    }

    public override ProviderCapabilities GetCache()
    {
      // The result is stored in the inherited capabilities field before it is changed and
      // returned, so that field and the return value are the same object.
      capabilities = base.GetCache();
      capabilities.R = true;
      capabilities.f = new string[2]
      {
        "database",
        "server"
      };
      capabilities.E = true;
      capabilities.P = true;
      capabilities.v = true;
      capabilities.I = true;
      capabilities.asq = true;
      capabilities.asp = ProviderCapabilities.G;
      return capabilities;
    }

    public override string GetServerName()
    {
      return "PostgreSQLDataAccess";
    }

    public override CatalogInfo[] GetCatalogs()
    {
      // The single catalog is databaseName, which OpenConnection sets, so the connection must be
      // open before this is useful.
      EnsureConnected();
      n("Invoking getCatalogs()", api);
      n("Single Catalog:" + databaseName, api);
      return new CatalogInfo[1]
      {
        new CatalogInfo(databaseName, null)
      };
    }

    public override SchemaInfo[] GetSchemas(string catalog)
    {
      EnsureConnected();
      // The catalog is passed through StringUtil.av only when the rebuild options say identifiers
      // are stored lowercase. The same pattern recurs in the lookups below.
      catalog = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(catalog) : catalog);
      n(StringUtil.YR("Invoking getSchemas({0})", new string[1]
      {
        catalog
      }), api);
      return ReadEvdeFenSchemas(catalog);
    }

    public override SpInfo[] GetProcedures(string catalog, string schema, string procedureName)
    {
      EnsureConnected();
      catalog = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(catalog) : catalog);
      schema = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(schema) : schema);
      n(StringUtil.YR("Invoking getProcedures({0}, {1})", new string[2]
      {
        catalog,
        schema
      }), api);
      // Reads function names and their descriptions straight from pg_catalog, joining pg_proc to
      // its namespace. specific_catalog is always NULL here, because GetProcedureCatalog supplies
      // databaseName instead. procedureName is not part of this SQL; it is passed on to
      // ReadProcedures with the rows.
      string sql = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type " + " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p " + " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " + " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " + " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " + " WHERE p.pronamespace=n.oid ";
      if (!string.IsNullOrEmpty(schema))
      {
        // Single quotes are doubled so the schema value stays inside the LIKE literal. For
        // example, the input o'x becomes 'o''x'. Because this is a LIKE pattern, % and _ in the
        // schema act as wildcards.
        sql = sql + " AND n.nspname LIKE '" + schema.Replace("'", "''") + "' ";
      }
      sql += " ORDER BY specific_schema, specific_name ";
      // The schema filter is added only when a schema is given. With a null or empty schema, every
      // schema's functions are returned, ordered by schema and then by name.
      TableReader reader = ExecuteSimpleQuery(sql, null);
      return ReadProcedures(reader, catalog, schema, procedureName);
    }

    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName)
    {
      EnsureConnected();
      catalog = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(catalog) : catalog);
      schema = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(schema) : schema);
      procedureName = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(procedureName) : procedureName);
      n(StringUtil.YR("Invoking getProcedureParameters({0}, {1}, {2})", new string[3]
      {
        catalog,
        schema,
        procedureName
      }), api);
      // Parameters come from the ADO.NET GetSchema "ProcedureParameters" collection, using
      // catalog, schema and procedure name as restrictions in that order.
      TableReader reader = new TableReader(dbConnection.GetSchema("ProcedureParameters", new string[3]
      {
        catalog,
        schema,
        procedureName
      }));
      return ReadProcedureParameters(reader, catalog, schema, procedureName);
    }

    public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
    {
      EnsureConnected();
      catalog = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(catalog) : catalog);
      schema = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(schema) : schema);
      table = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(table) : table);
      n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", new string[3]
      {
        catalog,
        schema,
        table
      }), columnLogLevel);
      return ReadEvdeFenColumns(catalog, schema, table);
    }

    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
    {
      EnsureConnected();
      catalog = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(catalog) : catalog);
      schema = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(schema) : schema);
      table = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(table) : table);
      n(StringUtil.YR("Invoking getPrimaryKeys({0}, {1}, {2})", new string[3]
      {
        catalog,
        schema,
        table
      }), api);
      return ReadEvdeFenPrimaryKeys(catalog, schema, table);
    }

    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
    {
      EnsureConnected();
      catalog = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(catalog) : catalog);
      schema = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(schema) : schema);
      table = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(table) : table);
      n(StringUtil.YR("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[4]
      {
        catalog,
        schema,
        table,
        keyType.ToString()
      }), api);
      return ReadEvdeFenForeignKeys(catalog, schema, table, keyType);
    }

    public override ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings)
    {
      ConnectionSettings copy = settings.Y();
      // When both settings checks pass, bit 32 is cleared from N, because -33 equals ~32. For
      // example, N = 37 becomes 37 & ~32 = 5. The result of settings.Y() is what gets changed and
      // passed to the base, not the settings argument.
      if (copy.b(1) && copy.C(32))
      {
        copy.N &= -33;
        i(columnLogLevel, (ILogModule)LogEntry2.SqlCache.WithChannel(GetUserName()), "The column data type alteration is disabled.");
      }
      return base.MapRow(resultSet, table, copy);
    }

    public override void LockTables(ItemList2<SqlTable> tables, int lockType)
    {
      // A null or empty list sends no SQL at all.
      if (tables == null || tables.tG() == 0)
      {
        return;
      }
      TextBuffer sql = null;
      // Builds one statement that locks every table. For tables a and b with the flagOne bit set,
      // the text is "BEGIN WORK;LOCK TABLE a,b IN SHARE MODE NOWAIT". The transaction it opens
      // stays open until UnlockTables sends COMMIT WORK.
      for (int index = 0; index < tables.tG(); index++)
      {
        if (sql == null)
        {
          sql = new TextBuffer();
          sql.Append("BEGIN WORK;LOCK TABLE ");
        }
        sql.Append(rebuildOptions.QuoteIdentifierWithDot(tables.yG(index).GetFullName()));
        if (index != tables.tG() - 1)
        {
          sql.Append(",");
        }
        else
        {
          sql.Append(" IN ");
          // The mode is chosen only after the last table name. The flagOne bit wins and gives
          // SHARE. Otherwise the deleteFlag bit is required and gives ACCESS EXCLUSIVE. With
          // neither bit set, an exception is thrown and nothing is sent. NOWAIT makes PostgreSQL
          // fail at once instead of waiting for a conflicting lock.
          if ((lockType & flagOne) != 0)
          {
            sql.Append("SHARE");
          }
          else
          {
            if ((lockType & deleteFlag) == 0)
            {
              throw new ProviderException("PostgreSQLDataAccess", "The lockType is not supported.");
            }
            sql.Append("ACCESS EXCLUSIVE");
          }
          sql.Append(" MODE NOWAIT");
        }
      }
      if (sql != null)
      {
        o(new SQLQuery(SqlParser.Parse(sql.ToString()), 1), null, 0);
      }
    }

    public override void UnlockTables()
    {
      // Ends the transaction that LockTables opened with BEGIN WORK, which releases the locks it
      // took.
      SqlParser parser = new SqlParser("COMMIT WORK;", null, StatementType.UNKNOWN);
      o(new SQLQuery(parser, 1), null, 0);
    }

    public override string GetQuotedTableName(SqlTable table)
    {
      // Quoting follows the dialect's builder, configured with the current rebuild options, so the
      // case flags from CreateRebuildOptions shape the quoted name.
      SqlBuilder builder = SqlBuilder.CreateBuilder(dialect.rQ());
      builder.SetBuildOptions(rebuildOptions);
      return builder.BuildTable(table);
    }

    public override void MergeTables(SqlTable source, SqlTable target, ConnectionSettings settings)
    {
      string sql;
      if (useOnConflict)
      {
        // Upsert path: a single INSERT ... ON CONFLICT built from the target's columns and its
        // match columns.
        sql = BuildUpsertSql(source, target, settings);
      }
      else
      {
        // Default path: an UPDATE of matching rows, then an INSERT of source rows that have no
        // match, sent together as one text.
        sql = BuildUpdateInsertSql(source, target, settings);
      }
      o(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
    }

    public override void MergeTableRows(SqlTable changes, SqlTable target, ConnectionSettings settings)
    {
      // Both table names are passed through NormalizeIdentifier part by part before any SQL is
      // built from them.
      SqlTable targetTable = new SqlTable(NormalizeIdentifier(target.GetCatalog()), NormalizeIdentifier(target.GetSchema()), NormalizeIdentifier(target.GetName()));
      SqlTable changesTable = new SqlTable(NormalizeIdentifier(changes.GetCatalog()), NormalizeIdentifier(changes.GetSchema()), NormalizeIdentifier(changes.GetName()));
      string[] keys = settings.asi;
      string text = "";
      // When settings.L and settings.ase are both true, the keyed variant is used, which inserts
      // only the latest change per key. Otherwise the plain sync-mark variant is used, and it
      // inserts all change rows only when settings.b(4) is false.
      text = ((!settings.L || !settings.ase) ? BuildSyncMarkSql(targetTable, changesTable, keys, !settings.b(4)) : BuildKeyedUpdateSql(targetTable, changesTable, keys));
      o(new SQLQuery(new SqlParser(text, null, StatementType.UNKNOWN), 1), null, 0);
    }

    protected internal string BuildSyncMarkSql(SqlTable target, SqlTable changes, string[] keys, bool insertRows)
    {
      // Both names are cut by ShortenTableNameStatic to maxTableNameLength, the limit set in
      // OpenConnection, before quoting.
      string text = GetQuotedTableName(ShortenTableNameStatic(target, maxTableNameLength));
      string text2 = GetQuotedTableName(ShortenTableNameStatic(changes, maxTableNameLength));
      TextBuffer sql = new TextBuffer();
      // Closes the currently active target rows that share a key with a change row. Each one gets
      // active = false and its end set to that change row's start. Key names are appended here
      // exactly as given, without QuoteIdentifier.
      sql.Append("UPDATE ").Append(text).Append(" SET _cdatasync_active = false, _cdatasync_end = ").Append(text2)
        .Append("._cdatasync_start FROM ")
        .Append(text2)
        .Append(" WHERE ");
      // Keys are joined with AND. For keys ["id","ver"] on target t and changes c, the condition
      // reads "t.id = c.id AND t.ver = c.ver".
      for (int i = 0; i < keys.Length; i++)
      {
        if (i != 0)
        {
          sql.Append(" AND ");
        }
        sql.Append(text).Append(".").Append(keys[i]).Append(" = ")
          .Append(text2)
          .Append(".")
          .Append(keys[i]);
      }
      // The UPDATE ends with a semicolon, so the optional INSERT that follows becomes a second
      // statement in the same text.
      sql.Append(" AND ").Append(text).Append("._cdatasync_active = true;");
      if (insertRows)
      {
        // The column list comes from the target table's metadata, and the same list is used on
        // both sides of INSERT ... SELECT. The changes table therefore has to carry columns with
        // those names.
        ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
        TextBuffer columnList = new TextBuffer();
        for (int i = 0; i < columns.Length; i++)
        {
          string columnName = columns[i].GetColumnName();
          if (columnList.GetLength() > 0)
          {
            columnList.Append(",");
          }
          columnList.Append(QuoteIdentifier(columnName));
        }
        sql.Append("INSERT INTO ").Append(text).Append("(")
          .Append(columnList)
          .Append(") SELECT ")
          .Append(columnList)
          .Append(" FROM ")
          .Append(text2);
      }
      return sql.ToString();
    }

    protected internal string BuildKeyedUpdateSql(SqlTable target, SqlTable changes, string[] keys)
    {
      // Like BuildSyncMarkSql, but every identifier is quoted. It always appends an INSERT that
      // copies only the newest active change row per key.
      ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
      string text = GetQuotedTableName(ShortenTableNameStatic(target, maxTableNameLength));
      string text2 = GetQuotedTableName(ShortenTableNameStatic(changes, maxTableNameLength));
      TextBuffer sql = new TextBuffer();
      // First statement: closes the active target rows matched by key. Each gets active = false
      // and end set to the change row's start.
      sql.Append("UPDATE ").Append(text).Append(" SET ").Append(QuoteIdentifier("_cdatasync_active"))
        .Append(" = false, ")
        .Append(QuoteIdentifier("_cdatasync_end"))
        .Append(" = ")
        .Append(text2)
        .Append(".")
        .Append(QuoteIdentifier("_cdatasync_start"))
        .Append(" FROM ")
        .Append(text2)
        .Append(" WHERE ");
      for (int i = 0; i < keys.Length; i++)
      {
        if (i != 0)
        {
          sql.Append(" AND ");
        }
        sql.Append(text).Append(".").Append(QuoteIdentifier(keys[i])).Append(" = ")
          .Append(text2)
          .Append(".")
          .Append(QuoteIdentifier(keys[i]));
      }
      sql.Append(" AND ").Append(text).Append(".").Append(QuoteIdentifier("_cdatasync_active"))
        .Append(" = true;");
      // Second statement: inserts into every target column, in metadata order.
      sql.Append("INSERT INTO ").Append(text).Append(" (");
      for (int j = 0; j < columns.Length; j++)
      {
        sql.Append(QuoteIdentifier(columns[j].GetColumnName()));
        if (j != columns.Length - 1)
        {
          sql.Append(", ");
        }
        else
        {
          sql.Append(")");
        }
      }
      sql.Append(" SELECT ");
      // Values come from the changes table under alias "A", column by column in the same order as
      // the insert list.
      for (int l = 0; l < columns.Length; l++)
      {
        sql.Append("\"A\"" + ".");
        sql.Append(QuoteIdentifier(columns[l].GetColumnName()));
        if (l != columns.Length - 1)
        {
          sql.Append(", ");
        }
      }
      sql.Append(" FROM ").Append(text2).Append(" AS ")
        .Append("\"A\"")
        .Append(" ");
      // Subquery "B" gives, for each key, the largest start value among the change rows, exposed
      // as "T".
      sql.Append("INNER JOIN (SELECT ");
      for (int m = 0; m < keys.Length; m++)
      {
        if (m != 0)
        {
          sql.Append(", ");
        }
        sql.Append(QuoteIdentifier(keys[m]));
      }
      sql.Append(", max(").Append(QuoteIdentifier("_cdatasync_start")).Append(") AS \"T\" FROM ")
        .Append(text2)
        .Append(" GROUP BY ");
      for (int groupIndex = 0; groupIndex < keys.Length; groupIndex++)
      {
        if (groupIndex != 0)
        {
          sql.Append(", ");
        }
        sql.Append(QuoteIdentifier(keys[groupIndex]));
      }
      sql.Append(") AS \"B\" ");
      sql.Append("ON ");
      for (int joinIndex = 0; joinIndex < keys.Length; joinIndex++)
      {
        if (joinIndex != 0)
        {
          sql.Append(" AND ");
        }
        sql.Append("\"A\"" + ".").Append(QuoteIdentifier(keys[joinIndex]))
          .Append(" = ")
          .Append("\"B\"" + ".")
          .Append(QuoteIdentifier(keys[joinIndex]));
      }
      // Only the change row whose start equals its key's maximum, and which is active, is
      // inserted. For example, if id 1 has change rows with start 10 and 20, only the row with
      // start 20 is copied. Two rows that tie on the maximum would both be inserted.
      sql.Append(" WHERE ").Append("\"A\"" + ".").Append(QuoteIdentifier("_cdatasync_start"))
        .Append(" = ")
        .Append("\"B\"" + ".\"T\" AND ")
        .Append("\"A\"" + ".")
        .Append(QuoteIdentifier("_cdatasync_active"))
        .Append(" = true;");
      return sql.ToString();
    }

    public override SqlTable CreateTempTableFrom(SqlTable source, SqlTable temp, bool dropExisting, ConnectionSettings settings)
    {
      // The temp table uses only the name from temp, with no catalog or schema, optionally passed
      // through StringUtil.av.
      string text = temp.GetName();
      text = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(text) : text);
      SqlTable sqlTable = new SqlTable(text);
      string text2 = GetQuotedTableName(sqlTable);
      // StringUtil.av is applied to the quoted name as well, so the DROP statement uses the same
      // case as the created table.
      text2 = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(text2) : text2);
      if (dropExisting)
      {
        string sQLExpr = StringUtil.YR("DROP TABLE IF EXISTS {0};\n", new string[1]
        {
          text2
        });
        // A failed drop is reported through l with the table name and error text and does not stop
        // the create that follows.
        try
        {
          o(new SQLQuery(new SqlParser(sQLExpr, null, StatementType.UNKNOWN), 1), null, 0);
        }
        catch (Exception ex2)
        {
          l(columnLogLevel, "Unable to drop the temp table[{0}], error: {1}", new object[2]
          {
            text,
            StringUtil.sw(ex2)
          });
        }
      }
      try
      {
        // Columns are read from the source table. A null or empty result raises an exception,
        // which the catch below wraps with the table name.
        ColumnInfo[] columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
        if (columns == null || columns.Length < 1)
        {
          throw new Exception("Lack of the column information.");
        }
        // The table is created as LOCAL TEMP by default, including when settings is null. Only
        // non-null settings with j false produce an ordinary table.
        string tempFlag = "LOCAL TEMP";
        if (settings != null && !settings.j)
        {
          tempFlag = "";
        }
        TableHelper.CreateTableFromColumns(this, sqlTable, columns, tempFlag, null, settings);
      }
      catch (Exception ex3)
      {
        // Any failure in the lookup or the create is rethrown as one localized exception that
        // names the table and includes the inner error text.
        throw LocalizedMessages.CreateException(ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[2]
        {
          sqlTable == null ? "" : sqlTable.GetFullName(),
          StringUtil.sw(ex3)
        });
      }
      return sqlTable;
    }

    public override SqlTable ShortenTableName(SqlTable table, bool dropQualifiers)
    {
      SqlTable sqlTable = base.ShortenTableName(table, dropQualifiers);
      // With dropQualifiers, catalog and schema are removed from the shortened table while its
      // name and any alias are kept. For example, db.public.orders AS o becomes orders AS o.
      if (dropQualifiers)
      {
        if (sqlTable.HasAlias())
        {
          return new SqlTable(null, null, sqlTable.GetName(), sqlTable.GetAlias());
        }
        return new SqlTable(null, null, sqlTable.GetName(), null);
      }
      return sqlTable;
    }

    public override string ProviderName()
    {
      return "PostgreSQL";
    }

    protected internal override AssemblyLoader CreateDialect(string providerName, string assemblyName, KeyValueMap<string, string> properties)
    {
      // The dialect always comes from one fixed assembly name, whatever providerName, assemblyName
      // and properties are passed in.
      return AssemblyLoader.Y("System.Data.CData.PostgreSQL");
    }

    public override IDbCommandRunner GetWriteBackInfo(bool timestamped, bool firstFlag, bool secondFlag)
    {
      // Created lazily. The timestamped and flag arguments only matter on the first call, and
      // later calls return the first instance whatever they pass. The replication slot name comes
      // from the "logicalreplicationslot" connection property.
      if (cdcSource == null)
      {
        string connectionProperty = app.GetConnectionProperty("logicalreplicationslot");
        if (timestamped)
        {
          cdcSource = new TimestampedCdcSource(this, connectionProperty, app, firstFlag, secondFlag);
        }
        else
        {
          cdcSource = new BasicCdcSource(this, connectionProperty, app);
        }
      }
      return cdcSource;
    }

    protected internal override void OpenConnection(bool open)
    {
      // The length limit is read from "tablenamemaxsize" with 63 as the fallback. A value over 63,
      // or exactly -1, is reset to 63. For example, 100 becomes 63 and 40 stays 40. The limit is
      // set before base.OpenConnection runs.
      maxTableNameLength = StringUtil.Kh(GetConnectionProperty("tablenamemaxsize"), 63);
      if (maxTableNameLength > 63 || maxTableNameLength == -1)
      {
        maxTableNameLength = 63;
      }
      base.OpenConnection(open);
      // After a successful open, databaseName is captured for the catalog methods, and an empty
      // name aborts with an exception. useOnConflict is reset to false here, so MergeTables uses
      // the update-then-insert path.
      if (shouldOpen)
      {
        databaseName = dbConnection.Database;
        if (StringUtil.IsNullOrEmpty(databaseName))
        {
          throw CreateException("The database name is empty.");
        }
        useOnConflict = false;
      }
    }

    protected internal override NameAndTypeNormalizer CreateSqlModifier()
    {
      // The rewriter applied to SQL is the nested IndexOfRewriter, with both of its normalize
      // flags set to true.
      return new IndexOfRewriter(this, true, true);
    }

    protected internal override string GetCatalogName2(TableReader reader)
    {
      // Every row reports the connected database as its catalog, whatever the reader holds.
      return databaseName;
    }

    protected internal override string GetProcedureCatalog(TableReader reader)
    {
      return databaseName;
    }

    public override void SetCommandTimeout(DbCommand command, int timeout)
    {
      command.CommandTimeout = timeout;
    }

    protected internal override string BuildConnectionString(KeyValueMap<string, string> properties)
    {
      TextBuffer builder = new TextBuffer();
      // Host and port are required, and a null or empty value for either throws. Database, user id
      // and password are appended only when non-empty. For example, host db1 and port 5432 alone
      // give "Host=db1;Port=5432;". Values are appended verbatim, with no escaping.
      string text = properties.J("host");
      if (text == null || text.Length <= 0)
      {
        throw new ProviderException("PostgreSQL", "You must provide a server to connect.");
      }
      builder.Append("Host=").Append(text).Append(";");
      string text2 = properties.J("port");
      if (text2 == null || text2.Length <= 0)
      {
        throw new ProviderException("PostgreSQL", "To connect please provide a value for port.");
      }
      builder.Append("Port=").Append(text2).Append(";");
      string text3 = properties.J("database");
      if (text3 != null && text3.Length > 0)
      {
        builder.Append("Database=").Append(text3).Append(";");
      }
      string text4 = properties.J("userid");
      if (text4 != null && text4.Length > 0)
      {
        builder.Append("UserName=").Append(text4).Append(";");
      }
      string text5 = properties.J("password");
      if (text5 != null && text5.Length > 0)
      {
        builder.Append("Password=").Append(text5).Append(";");
      }
      return builder.ToString();
    }

    protected internal override string BuildMaxValueQuery(string column, string catalog, string schema, string table)
    {
      // The table is quoted through GetQuotedTableName, then both it and the column may pass
      // through StringUtil.av.
      string text = GetQuotedTableName(new SqlTable(catalog, schema, table));
      text = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(text) : text);
      column = (rebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil.av(column) : column);
      // The column appears quoted inside MAX but unquoted as the alias. For example, column Id on
      // table t gives SELECT MAX("Id") AS Id FROM t.
      return StringUtil.YR("SELECT MAX(\"{0}\") AS {1} FROM {2}", new string[3]
      {
        column,
        column,
        text
      });
    }

    protected internal override IRowMapper CreateTransferLogger()
    {
      return base.CreateTransferLogger();
    }

    public override object ConvertValue(object value, int dataType, int targetType)
    {
      if (value is DateTimeValue)
      {
        DateTimeValue dateTimeValue = (DateTimeValue)value;
        // A DateTimeValue whose ix() is 2 is swapped for the result of RealDbDataAccess.ToTimeSpan
        // and then still goes through the base conversion.
        if (dateTimeValue.ix() == 2)
        {
          value = RealDbDataAccess.ToTimeSpan(dateTimeValue);
        }
      }
      else if (value != null && dataType == 3 && !(value is bool))
      {
        // For data type 3, the code that the type map gives boolean, a non-bool value skips the
        // base conversion. It becomes true only if Equals(1) holds, so a boxed int 1 gives true,
        // while a long 1 or the string "1" gives false.
        return value.Equals(1);
      }
      return base.ConvertValue(value, dataType, targetType);
    }

    protected internal override object ReadColumnValue(System.Data.IDataReader reader, int index, int dataType)
    {
      // Code 6 is the code the type map gives timestamp. Those values are read through ReadValue
      // with storeGmtDateTime; every other code goes to the base.
      if (dataType == 6)
      {
        return ReadValue(reader, index, storeGmtDateTime);
      }
      return base.ReadColumnValue(reader, index, dataType);
    }

    public static bool IsPostgreSqlProvider(string name)
    {
      // A null or empty name gives false. Otherwise the name is checked with StringUtil.IL against
      // the short name first and then against the full assembly name.
      if (!StringUtil.IsNullOrEmpty(name))
      {
        if (!StringUtil.IL(name, "postgresql"))
        {
          return StringUtil.IL(name, "System.Data.CData.PostgreSQL");
        }
        return true;
      }
      return false;
    }

    protected internal override int MapTypeNameToCode(string typeName)
    {
      // These codes match the codes set for the same types in CreateTypeMap: smallint 10, integer
      // 11, bigint 12, float 15, float8 8 and bytea 1. Any other name is left to the base mapping.
      if (StringUtil.IL(typeName, "int2"))
      {
        return 10;
      }
      if (StringUtil.IL(typeName, "int4"))
      {
        return 11;
      }
      if (StringUtil.IL(typeName, "int8"))
      {
        return 12;
      }
      if (StringUtil.IL(typeName, "float4"))
      {
        return 15;
      }
      if (StringUtil.IL(typeName, "float8"))
      {
        return 8;
      }
      if (StringUtil.IL(typeName, "bytea"))
      {
        return 1;
      }
      return base.MapTypeNameToCode(typeName);
    }

    protected internal override ObjectList CreateTypeMap()
    {
      // Entries are added in a fixed order. The server types text and bytea each appear in two
      // entries with different values, and decimal is the only entry whose m and T are set.
      ObjectList typeMap = new ObjectList();
      DataTypeInfo2 varcharType = new DataTypeInfo2();
      varcharType.G = "varchar";
      varcharType.X = 16;
      varcharType.N = 10485760;
      varcharType.y = "varchar({0})";
      varcharType.i = "length";
      varcharType.C = "VARCHAR";
      varcharType.Y = false;
      varcharType.p = true;
      varcharType.m = null;
      varcharType.T = null;
      typeMap.Add(varcharType);
      DataTypeInfo2 textType = new DataTypeInfo2();
      textType.G = "text";
      textType.X = 16;
      textType.N = int.MaxValue;
      textType.y = "text";
      textType.i = null;
      textType.C = "VARCHAR";
      textType.Y = true;
      textType.p = true;
      textType.m = null;
      textType.T = null;
      typeMap.Add(textType);
      DataTypeInfo2 charType = new DataTypeInfo2();
      charType.G = "char";
      charType.X = 23;
      charType.N = 10485760;
      charType.y = "char({0})";
      charType.i = "length";
      charType.C = "CHAR";
      charType.Y = false;
      charType.p = true;
      charType.m = null;
      charType.T = null;
      typeMap.Add(charType);
      DataTypeInfo2 charTextType = new DataTypeInfo2();
      charTextType.G = "text";
      charTextType.O = 16;
      charTextType.X = 23;
      charTextType.N = int.MaxValue;
      charTextType.y = "text";
      charTextType.i = null;
      charTextType.C = "CHAR";
      charTextType.Y = true;
      charTextType.p = true;
      charTextType.m = null;
      charTextType.T = null;
      typeMap.Add(charTextType);
      DataTypeInfo2 booleanType = new DataTypeInfo2();
      booleanType.G = "boolean";
      booleanType.X = 3;
      booleanType.N = 5;
      booleanType.y = "boolean";
      booleanType.i = null;
      booleanType.C = "BIT";
      booleanType.Y = true;
      booleanType.p = true;
      booleanType.m = null;
      booleanType.T = null;
      typeMap.Add(booleanType);
      DataTypeInfo2 binaryType = new DataTypeInfo2();
      binaryType.G = "bytea";
      binaryType.X = 1;
      binaryType.N = int.MaxValue;
      binaryType.y = "bytea";
      binaryType.i = null;
      binaryType.C = "BINARY";
      binaryType.Y = true;
      binaryType.p = true;
      binaryType.m = null;
      binaryType.T = null;
      typeMap.Add(binaryType);
      DataTypeInfo2 varbinaryType = new DataTypeInfo2();
      varbinaryType.G = "bytea";
      varbinaryType.X = 1;
      varbinaryType.N = int.MaxValue;
      varbinaryType.y = "bytea";
      varbinaryType.i = null;
      varbinaryType.C = "VARBINARY";
      varbinaryType.Y = true;
      varbinaryType.p = true;
      varbinaryType.m = null;
      varbinaryType.T = null;
      typeMap.Add(varbinaryType);
      DataTypeInfo2 bigintType = new DataTypeInfo2();
      bigintType.G = "bigint";
      bigintType.X = 12;
      bigintType.N = 19;
      bigintType.y = "bigint";
      bigintType.i = null;
      bigintType.C = "BIGINT";
      bigintType.Y = true;
      bigintType.p = true;
      bigintType.m = null;
      bigintType.T = null;
      typeMap.Add(bigintType);
      DataTypeInfo2 integerType = new DataTypeInfo2();
      integerType.G = "integer";
      integerType.X = 11;
      integerType.N = 10;
      integerType.y = "integer";
      integerType.i = null;
      integerType.C = "INTEGER";
      integerType.Y = true;
      integerType.p = true;
      integerType.m = null;
      integerType.T = null;
      typeMap.Add(integerType);
      DataTypeInfo2 smallintType = new DataTypeInfo2();
      smallintType.G = "smallint";
      smallintType.X = 10;
      smallintType.N = 5;
      smallintType.y = "smallint";
      smallintType.i = null;
      smallintType.C = "SMALLINT";
      smallintType.Y = true;
      smallintType.p = true;
      smallintType.m = null;
      smallintType.T = null;
      typeMap.Add(smallintType);
      DataTypeInfo2 floatType = new DataTypeInfo2();
      floatType.G = "float";
      floatType.X = 15;
      floatType.N = 24;
      floatType.y = "float({0})";
      floatType.i = "precision";
      floatType.C = "FLOAT";
      floatType.Y = true;
      floatType.p = true;
      floatType.m = null;
      floatType.T = null;
      typeMap.Add(floatType);
      DataTypeInfo2 doubleType = new DataTypeInfo2();
      doubleType.G = "float8";
      doubleType.X = 8;
      doubleType.N = 53;
      doubleType.y = "float8";
      doubleType.i = null;
      doubleType.C = "DOUBLE";
      doubleType.Y = true;
      doubleType.p = true;
      doubleType.m = null;
      doubleType.T = null;
      typeMap.Add(doubleType);
      DataTypeInfo2 decimalType = new DataTypeInfo2();
      decimalType.G = "decimal";
      decimalType.X = 7;
      decimalType.N = 38;
      decimalType.y = "decimal({0}, {1})";
      decimalType.i = "precision, scale";
      decimalType.C = "DECIMAL";
      decimalType.Y = true;
      decimalType.p = false;
      decimalType.m = "38";
      decimalType.T = "0";
      typeMap.Add(decimalType);
      DataTypeInfo2 dateType = new DataTypeInfo2();
      dateType.G = "date";
      dateType.X = 5;
      dateType.N = 3;
      dateType.y = "date";
      dateType.i = null;
      dateType.C = "DATE";
      dateType.Y = true;
      dateType.p = true;
      dateType.m = null;
      dateType.T = null;
      typeMap.Add(dateType);
      DataTypeInfo2 timeType = new DataTypeInfo2();
      timeType.G = "time";
      timeType.X = 17;
      timeType.N = 5;
      timeType.y = "time";
      timeType.i = null;
      timeType.C = "TIME";
      timeType.Y = true;
      timeType.p = true;
      timeType.m = null;
      timeType.T = null;
      typeMap.Add(timeType);
      DataTypeInfo2 timestampType = new DataTypeInfo2();
      timestampType.G = "timestamp";
      timestampType.X = 6;
      timestampType.N = 8;
      timestampType.y = "timestamp";
      timestampType.i = null;
      timestampType.C = "TIMESTAMP";
      timestampType.Y = true;
      timestampType.p = true;
      timestampType.m = null;
      timestampType.T = null;
      typeMap.Add(timestampType);
      DataTypeInfo2 uuidType = new DataTypeInfo2();
      uuidType.G = "uuid";
      uuidType.X = 9;
      uuidType.N = 32;
      uuidType.y = "uuid";
      uuidType.i = null;
      uuidType.C = "UUID";
      uuidType.Y = false;
      uuidType.p = false;
      uuidType.m = null;
      uuidType.T = null;
      typeMap.Add(uuidType);
      return typeMap;
    }

    protected internal override void AddParameter(DbCommand command, int index, string name, int dataType, object value, int direction)
    {
      base.AddParameter(command, index, name, dataType, value, direction);
      // The base call is expected to append the new parameter last, which is why the last entry in
      // command.Parameters is treated as the one just added. For a byte[] value, its Size is set
      // to the array length.
      if (value is byte[])
      {
        DbParameter dbParameter = command.Parameters[command.Parameters.Count - 1];
        dbParameter.Size = ((byte[])value).Length;
        dbParameter.Value = value;
      }
    }

    protected internal override string ProcessProcedureText(string text, QueryParameterCollection parameters)
    {
      // Procedure text is returned unchanged, and the parameters are ignored.
      return text;
    }

    protected internal override ItemList2<MetaInfo> ReadMetaInfos(System.Data.IDataReader reader, SqlStatement statement)
    {
      DataTable schemaTable = reader.GetSchemaTable();
      int fieldCount = reader.FieldCount;
      ItemList2<MetaInfo> metaInfos = new ItemList2<MetaInfo>();
      for (int i = 0; i < fieldCount; i++)
      {
        int ordinal = i;
        DataRow dataRow = schemaTable.Rows[ordinal];
        string catalog = null;
        // The DataRow indexer throws when the schema table has no such column, so a missing
        // BaseCatalogName leaves catalog null instead of failing. BaseSchemaName has no such
        // guard.
        try
        {
          catalog = (dataRow["BaseCatalogName"] as string);
        }
        catch (Exception)
        {
        }
        string schema = dataRow["BaseSchemaName"] as string;
        string text = null;
        string text2 = null;
        // The table and alias come from the parsed statement only when the statement's column
        // count equals the reader's field count. Otherwise position i could point at the wrong
        // column.
        if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
        {
          SqlTable sqlTable = GetResolvedColumnTable(statement, i);
          if (sqlTable != null)
          {
            text = sqlTable.GetName();
            text2 = sqlTable.GetAlias();
          }
        }
        if (text == null)
        {
          // Fallback: BaseTableName first, then TableName, and the alias is set to the table name.
          try
          {
            text = (dataRow["BaseTableName"] as string);
          }
          catch
          {
            try
            {
              text = (dataRow["TableName"] as string);
            }
            catch
            {
            }
          }
          text2 = text;
        }
        string text3 = dataRow["ColumnName"] as string;
        bool isKey = false;
        if (schemaTable.Columns.IndexOf("IsKey") > -1)
        {
          isKey = ToBooleanOrDefault(dataRow["IsKey"], false);
        }
        int dataType = 16;
        // When DataType is DBNull, the code comes from DataTypeName through MapTypeNameToCode, or
        // is 16 if that is also DBNull. Otherwise CompactDataType is run through StringUtil.Kh
        // with 16 as the fallback.
        if (DBNull.Value.Equals(dataRow["DataType"]))
        {
          dataType = ((!DBNull.Value.Equals(dataRow["DataTypeName"])) ? MapTypeNameToCode((string)dataRow["DataTypeName"]) : 16);
        }
        else
        {
          dataType = StringUtil.Kh((string)dataRow["CompactDataType"], 16);
        }
        string value = TypeNames.f(dataType);
        // Code 9 is the uuid code from the type map, and its name is forced to "UUID" whatever
        // TypeNames.f returns.
        if (dataType == 9)
        {
          value = "UUID";
        }
        ItemList2<string> extraInfo = new ItemList2<string>();
        extraInfo.Add("SystemDataType");
        extraInfo.Add(value);
        // Each optional schema column is read only if it is present. Defaults apply otherwise: the
        // loop index for the ordinal, 0 for size, precision and scale, false for the flags, and
        // "nullable unless key" for IsNullable.
        metaInfos.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1 ? ToInt32OrDefault(dataRow["Ordinal"], ordinal) : ordinal, catalog, schema, text, text2, text3, text3, dataType, 0, schemaTable.Columns.IndexOf("ColumnSize") > -1 ? ToInt32OrDefault(dataRow["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? ToInt32OrDefault(dataRow["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale") > -1 ? ToInt32OrDefault(dataRow["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable") > -1 ? ToBooleanOrDefault(dataRow["IsNullable"], !isKey) : (!isKey), schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? ToBooleanOrDefault(dataRow["IsReadOnly"], false) : false, isKey, schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? ToBooleanOrDefault(dataRow["IsAutoIncrement"], false) : false, null, null, extraInfo));
      }
      return metaInfos;
    }

    private string BuildUpsertSql(SqlTable source, SqlTable target, ConnectionSettings settings)
    {
      // Collects every target column name, and separately the positions of the columns
      // TableHelper.IsMatchColumn accepts, which become the ON CONFLICT key.
      ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
      ItemList2<string> columnNames = new ItemList2<string>();
      ItemList2<int> keyIndexList = new ItemList2<int>();
      int i = 0;
      for (int count = columns.Length; i < count; i++)
      {
        ColumnInfo columnInfo = columns[i];
        columnNames.Add(columnInfo.GetColumnName());
        if (TableHelper.IsMatchColumn(columnInfo, settings))
        {
          keyIndexList.Add(i);
        }
      }
      int[] array = new int[keyIndexList.tG()];
      for (int j = 0; j < array.Length; j++)
      {
        array[j] = keyIndexList.yG(j);
      }
      return BuildOnConflictSql(GetQuotedTableName(target), GetQuotedTableName(source), columnNames, array);
    }

    private string BuildUpdateInsertSql(SqlTable source, SqlTable target, ConnectionSettings settings)
    {
      ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
      // The update statement comes first, so rows already in the target are refreshed before the
      // missing ones are inserted. The UPDATE ends with a semicolon, so the joined text holds two
      // statements.
      string str = BuildUpdateSql(columns, source, target, settings);
      string str2 = BuildInsertMissingSql(columns, source, target, settings);
      return str + str2;
    }

    private string BuildUpdateSql(ColumnInfo[] columns, SqlTable source, SqlTable target, ConnectionSettings settings)
    {
      TextBuffer sql = new TextBuffer();
      TextBuffer condition = new TextBuffer();
      // Every target column is assigned from source alias B, including the match columns. The
      // WHERE clause pairs A and B on the match columns only.
      sql.Append("UPDATE ").Append(GetQuotedTableName(target)).Append(" AS A");
      sql.Append(" SET ");
      for (int index = 0; index < columns.Length; index++)
      {
        ColumnInfo columnInfo = columns[index];
        string text = columnInfo.GetColumnName();
        if (index != 0)
        {
          sql.Append(",");
        }
        sql.Append(QuoteIdentifier(text)).Append("=").Append("B.")
          .Append(QuoteIdentifier(text));
        if (TableHelper.IsMatchColumn(columnInfo, settings))
        {
          if (condition.GetLength() > 0)
          {
            condition.Append(" AND ");
          }
          condition.Append("A.").Append(QuoteIdentifier(text)).Append("=");
          condition.Append("B.").Append(QuoteIdentifier(text));
        }
      }
      sql.Append(" FROM ").Append(GetQuotedTableName(source)).Append(
        " AS B");
      // With no match columns, the condition is empty and the text ends in " WHERE ;".
      sql.Append(" WHERE ").Append(condition.ToString()).Append(";");
      return sql.ToString();
    }

    private string BuildInsertMissingSql(ColumnInfo[] columns, SqlTable source, SqlTable target, ConnectionSettings settings)
    {
      TextBuffer insert = new TextBuffer();
      TextBuffer outerSelect = new TextBuffer();
      TextBuffer innerSelect = new TextBuffer();
      TextBuffer joinCondition = new TextBuffer();
      TextBuffer whereClause = new TextBuffer();
      insert.Append("INSERT INTO ").Append(GetQuotedTableName(target));
      insert.Append(" (");
      outerSelect.Append("SELECT ");
      innerSelect.Append("SELECT ");
      for (int index = 0; index < columns.Length; index++)
      {
        ColumnInfo columnInfo = columns[index];
        string text = columnInfo.GetColumnName();
        if (index != 0)
        {
          insert.Append(",");
          outerSelect.Append(",");
          innerSelect.Append(",");
        }
        insert.Append(QuoteIdentifier(text));
        outerSelect.Append("T." + QuoteIdentifier(text));
        innerSelect.Append("S." + QuoteIdentifier(text));
        // The first match column decides the anti-join test: a source row whose D side of that
        // column is NULL has no target row with the same key.
        if (TableHelper.IsMatchColumn(columnInfo, settings))
        {
          if (whereClause.GetLength() == 0)
          {
            whereClause.Append(" WHERE ").Append("D.").Append(QuoteIdentifier(text))
              .Append(" IS NULL ");
          }
          // All match columns join S to D with AND. For keys id and ver the join reads ON S.id =
          // D.id AND S.ver = D.ver.
          if (joinCondition.GetLength() == 0)
          {
            joinCondition.Append(" ON ");
            joinCondition.Append("S.").Append(QuoteIdentifier(text)).Append(" = ")
              .Append("D.")
              .Append(QuoteIdentifier(text));
          }
          else
          {
            joinCondition.Append(" AND ").Append("S.").Append(QuoteIdentifier(text))
              .Append(" = ")
              .Append("D.")
              .Append(QuoteIdentifier(text));
          }
        }
      }
      innerSelect.Append(" FROM ").Append(GetQuotedTableName(source)).Append(
        " AS S");
      innerSelect.Append(" LEFT JOIN ").Append(GetQuotedTableName(target)).Append(
        " AS D");
      innerSelect.Append(joinCondition.ToString());
      innerSelect.Append(whereClause.ToString());
      // The inner anti-join SELECT is wrapped as derived table T, and the INSERT reads all columns
      // from T in target column order.
      outerSelect.Append(" FROM (")
        .Append(innerSelect.ToString())
        .Append(") AS T");
      insert.Append(") ")
        .Append(outerSelect.ToString());
      return insert.ToString();
    }

    private string BuildOnConflictSql(string target, string source, ItemList2<string> columnNames, int[] keyIndexes)
    {
      TextBuffer keyList = new TextBuffer();
      TextBuffer updateList = new TextBuffer();
      TextBuffer columnList = new TextBuffer();
      // The conflict target lists the match columns in target order. PostgreSQL requires a unique
      // index or constraint on exactly these columns for ON CONFLICT to be accepted.
      for (int i = 0; i < keyIndexes.Length; i++)
      {
        if (keyList.GetLength() > 0)
        {
          keyList.Append(",");
        }
        keyList.Append(QuoteIdentifier(columnNames.yG(keyIndexes[i])));
      }
      // Every column is overwritten from the excluded row, which holds the values proposed for
      // insertion, including the key columns themselves.
      for (int j = 0; j < columnNames.tG(); j++)
      {
        string text = columnNames.yG(j);
        if (updateList.GetLength() > 0)
        {
          updateList.Append(",");
          columnList.Append(",");
        }
        updateList.Append(QuoteIdentifier(text)).Append("=").Append("excluded.")
          .Append(QuoteIdentifier(text));
        columnList.Append(QuoteIdentifier(text));
      }
      // The INSERT has no column list, so the selected source columns must line up with the
      // target's column order. For columns id and name with key id, the text reads INSERT INTO t
      // SELECT id,name FROM s ON CONFLICT (id) DO UPDATE SET id=excluded.id,name=excluded.name,
      // with names as QuoteIdentifier returns them.
      return "INSERT INTO " + target + " " + "SELECT " + columnList + " " + "FROM " + source
        + " " + "ON CONFLICT (" + keyList + ") " + "DO UPDATE SET "
        + updateList.ToString();
    }

    /// <summary>
    /// Rewrites INDEXOF into STRPOS(...) - 1 and leaves everything else to NameAndTypeNormalizer.
    /// STRPOS is 1-based and returns 0 when nothing is found, so INDEXOF('abc','b') gives 2 - 1 =
    /// 1, and a missing substring gives -1.
    /// </summary>
    private sealed class IndexOfRewriter : NameAndTypeNormalizer
    {
      public IndexOfRewriter(RealDbDataAccess access, bool normalizeNames, bool normalizeTypes)
        : base(access, normalizeNames, normalizeTypes)
      {
      }

      protected override SqlExpression Visit(SqlExpression expression)
      {
        if ((object)expression is SqlFormulaColumn)
        {
          SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)(object)expression;
          if (StringUtil.Iq(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
          {
            // The parameters, alias and OVER clause are carried over unchanged. Only the function
            // name changes, and the minus-one operation wraps the call.
            SqlFormulaColumn sqlFormulaColumn2 = new SqlFormulaColumn("STRPOS", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
            return new SqlOperationExpression(SqlOperationType.MINUS, sqlFormulaColumn2, new SqlValueExpression(SqlValueType.NUMBER, "1"));
          }
        }
        return base.Visit(expression);
      }

      protected override SqlColumn Visit(SqlColumn column)
      {
        if ((object)column is SqlFormulaColumn)
        {
          SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)(object)column;
          if (StringUtil.Iq(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
          {
            SqlFormulaColumn sqlFormulaColumn2 = new SqlFormulaColumn("STRPOS", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
            // The column form wraps the same expression in a SqlOperationColumn, so the rewrite
            // also applies in select lists where a column is expected.
            return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, sqlFormulaColumn2, new SqlValueExpression(SqlValueType.NUMBER, "1")));
          }
        }
        return base.Visit(column);
      }
    }
  }
}
