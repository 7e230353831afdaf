/*
 * Exposes a data connection whose metadata, transaction and query operations run named .rsd
 * scripts, falling back to an inner connection when a script is absent or returns nothing. Most
 * methods locate "<name>.rsd" through FindScript, fill an ArgumentList with named inputs, run
 * ExecuteScript, and turn the returned rows into catalog, schema, table, column, index or
 * procedure descriptors. ExecuteQuery sends CREATE, DROP and ALTER TABLE to script-backed helpers
 * and routes other statements to sys_data.rsd or sys_call.rsd. GetColumns and Connect can also
 * write per-table schema files, with the generatingSchemas flag stopping nested metadata calls
 * from starting a second generation pass. The methodFlags field caches method information parsed
 * from the data script.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security;
using EvdeFen.Sql;

namespace ODataProvider
{
  class RdsConnection : DataConnectionBase
  {
    /// <summary>
    /// Format string whose {0} is filled with ProviderInfo.ProductName. It is appended to the error
    /// code of a ConnectorException whose source code is "404", but only when the CaseSensitive
    /// option is on.
    /// </summary>
    private const string CaseSensitiveHint = "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";

    /// <summary>
    /// Static and shared by all instances. EnsureMetadataFields fills it on first use, and
    /// BuildColumnInfos passes it to NameValueCollector as the field list.
    /// </summary>
    private static string[] MetadataFields;
    /// <summary>
    /// Re-entrancy guard. It is set while GetColumns or Connect generates schema files and cleared
    /// in their finally blocks, so nested calls skip generation.
    /// </summary>
    private bool generatingSchemas;
    /// <summary>
    /// -1 means the data script's method list has not been parsed yet. ExecuteQuery replaces it
    /// with the parsed flags once a resource and its info are found.
    /// </summary>
    private int methodFlags = -1;

    /// <summary>
    /// The double cast through object is checked at run time, so an icc that does not implement
    /// IDataConnection2 throws InvalidCastException here.
    /// </summary>
    public RdsConnection(EvdeFen.Sql.IDataConnection icc, EvdeFen.Sql.IDataAccess ida)
      : base((IDataConnection2)(object)icc, ida)
    {
      // empty
    }

    /// <summary>
    /// Appends ".rsd" to the name (for example "sys_tables" becomes "sys_tables.rsd") and resolves
    /// it through the entity provider. It returns null when nothing resolves, otherwise the content
    /// path joined with the file name. Callers test the result with IsNullOrEmpty, so null and
    /// empty both mean "no script".
    /// </summary>
    private string FindScript(string rv)
    {
      string jva = (rv + ".rsd");
      ResourceLocation i = GetEntityProvider().ResolveLocation(jva);
      if (i == null)
      {
        return (null);
      }
      return (StringUtil.ResolvePath(i.ContentPath, jva));
    }
   
    public override bool GetAutoCommit()
    {
      // When the script exists it decides the answer alone. An empty or null result falls through
      // to the final return of true, and the inner connection is not asked.
      string jv = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList ri = new ArgumentList();
        ri.Set("Verb", "GETAUTOCOMMIT");
        ItemList2<DataRow2> ks = ExecuteScript(null, null, null, 0, jv, ri, 0, ConnectionStage.Query);
        if ((ks != null) && (ks.GetCount() > 0))
        {
          // Only the first row's "autocommit" field is read, and a value that cannot be parsed as
          // a boolean also yields true.
          return (StringUtil.ToBool(ks.GetAt(0).GetField("autocommit"), true));
        }
      }
      else if (innerConnection != null)
      {
        return (innerConnection.GetAutoCommit());
      }
      return (true);
    }

    /// <summary>
    /// Same script-first pattern as the other transaction methods: the script gets
    /// Verb=SETAUTOCOMMIT plus "true"/"false", and the inner connection is used only when no
    /// sys_transaction script exists.
    /// </summary>
    public override void SetAutoCommit(bool autocommit)
    {
      string jv = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList py = new ArgumentList();
        py.Set("Verb", "SETAUTOCOMMIT");
        py.Set("AutoCommit", (autocommit ? "true" : "false"));
        ExecuteScript(null, null, null, 0, jv, py, 0, ConnectionStage.Query);
        return;
      }
      if (innerConnection != null)
      {
        innerConnection.SetAutoCommit(autocommit);
      }
    }

    /// <summary>
    /// Sends Verb=BEGIN to sys_transaction when present. Otherwise it delegates to the inner
    /// connection, and it does nothing when neither exists.
    /// </summary>
    public override void BeginTransaction()
    {
      string jv = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList fz = new ArgumentList();
        fz.Set("Verb", "BEGIN");
        ExecuteScript(null, null, null, 0, jv, fz, 0, ConnectionStage.Query);
        return;
      }
      if (innerConnection != null)
      {
        innerConnection.BeginTransaction();
      }
    }

    /// <summary>
    /// Sends Verb=COMMIT to sys_transaction when present, else delegates to the inner connection.
    /// </summary>
    public override void CommitTransaction()
    {
      string jv = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList yz = new ArgumentList();
        yz.Set("Verb", "COMMIT");
        ExecuteScript(null, null, null, 0, jv, yz, 0, ConnectionStage.Query);
        return;
      }
      if (innerConnection != null)
      {
        innerConnection.CommitTransaction();
      }
    }

    /// <summary>
    /// Sends Verb=ROLLBACK to sys_transaction when present, else delegates to the inner connection.
    /// </summary>
    public override void RollbackTransaction()
    {
      string jv = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList xi = new ArgumentList();
        xi.Set("Verb", "ROLLBACK");
        ExecuteScript(null, null, null, 0, jv, xi, 0, ConnectionStage.Query);
        return;
      }
      if (innerConnection != null)
      {
        innerConnection.RollbackTransaction();
      }
    }

    /// <summary>
    /// Unlike the setter, this never consults a script. Without an inner connection it reports -1,
    /// and SetIsolationLevel maps -1 to REPEATABLE READ.
    /// </summary>
    public override int GetIsolationLevel()
    {
      if (innerConnection != null)
      {
        return (innerConnection.GetIsolationLevel());
      }
      return (-1);
    }

    public override void SetIsolationLevel(int isolation)
    {
      string jv = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList ce = new ArgumentList();
        ce.Set("Verb", "SETISOLATIONLEVEL");
        // Only the five listed codes are accepted on the script path: 256, 4096, -1/65536 and
        // 1048576 map to the level names shown. Any other value throws before the script runs. The
        // inner-connection path passes the integer through unchecked.
        switch (isolation)
        {
          case 256:
            {
              ce.Set("IsolationLevel", "READ UNCOMMITTED");
              break;
            }
          case 4096:
            {
              ce.Set("IsolationLevel", "READ COMMITTED");
              break;
            }
          case -1:
          case 65536:
            {
              ce.Set("IsolationLevel", "REPEATABLE READ");
              break;
            }
          case 1048576:
            {
              ce.Set("IsolationLevel", "SERIALIZABLE");
              break;
            }
          default:
            {
              throw (new ConnectorException("ConnectionException", ErrorFactory.FormatMessage("Feature is not supported.", new object[0])));
            }
        }
        ExecuteScript(null, null, null, 0, jv, ce, 0, ConnectionStage.Query);
        return;
      }
      if (innerConnection != null)
      {
        innerConnection.SetIsolationLevel(isolation);
      }
    }

    /// <summary>
    /// Intentionally empty: a reset leaves both this connection and any inner connection untouched.
    /// </summary>
    public override void Reset()
    {
      return;
    }

    /// <summary>
    /// The inner connection's catalogs are added first, then one CatalogInfo per sys_catalogs row,
    /// with no de-duplication. The script is required: its absence throws even when the inner
    /// connection already returned catalogs.
    /// </summary>
    public override CatalogInfo[] GetCatalogs()
    {
      ItemList2<CatalogInfo> kmg = new ItemList2<CatalogInfo>();
      if (innerConnection != null)
      {
        CatalogInfo[] i = innerConnection.GetCatalogs();
        if (i != null)
        {
          foreach (CatalogInfo u in i)
          {
            kmg.Add(u);
          }
        }
      }
      string jv = FindScript("sys_catalogs");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        // Catalog listing runs at the Connect stage with no arguments, so every catalog the script
        // reports is returned.
        ItemList2<DataRow2> ks = ExecuteScript(null, null, null, 0, jv, null, 0, ConnectionStage.Connect);
        if (ks != null)
        {
          NameValueCollector aa = new NameValueCollector(null);
          using (ItemEnumerator<DataRow2> jj = ks.Enumerate())
          {
            while (jj.MoveNext())
            {
              DataRow2 item = jj.Current;
              string c = item.GetField("BaseCatalogName");
              // Each row's name/value pairs from the collector become the CatalogInfo's extra
              // properties, next to the BaseCatalogName field.
              ItemList2<string> n = (ItemList2<string>)aa.CollectPairs(item);
              kmg.Add(new CatalogInfo(c, n));
            }
          }
        }
      }
      else
      {
        throw (
          ErrorFactory.Create(
          "ConnectionException", "Invalid object name '{0}'.", new object[] { "sys_catalogs.rsd" }));
      }
      return (kmg.ToArray(typeof(CatalogInfo)));
    }

    /// <summary>
    /// Inner schemas come first, then script rows. The catalog filter reaches the script as
    /// CatalogName only when non-null, and a missing sys_schemas script throws regardless of inner
    /// results.
    /// </summary>
    public override SchemaInfo[] GetSchemas(string catalog)
    {
      ItemList2<SchemaInfo> kmg = new ItemList2<SchemaInfo>();
      if (innerConnection != null)
      {
        SchemaInfo[] d = innerConnection.GetSchemas(catalog);
        if (d != null)
        {
          foreach (SchemaInfo u in d)
          {
            kmg.Add(u);
          }
        }
      }
      string jv = FindScript("sys_schemas");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList ri = new ArgumentList();
        if (catalog != null)
        {
          ri.Set("CatalogName", catalog);
        }
        ItemList2<DataRow2> ks = ExecuteScript(null, null, null, 0, jv, ri, 0, ConnectionStage.Connect);
        if (ks != null)
        {
          using (ItemEnumerator<DataRow2> jj = ks.Enumerate())
          {
            while (jj.MoveNext())
            {
              DataRow2 rk = jj.Current;
              // Unlike the catalog path, properties here come from GetProperties, which takes
              // every non-null field of the row as a name/value pair.
              ItemList2<string> p = GetProperties(rk);
              kmg.Add(new SchemaInfo(rk.GetField("BaseCatalogName"), rk.GetField("BaseSchemaName"), p));
            }
          }
        }
      }
      else
      {
        throw (
          ErrorFactory.Create(
          "ConnectionException", "Invalid object name '{0}'.", new object[] { "sys_schemas.rsd" }));
      }
      return (kmg.ToArray(typeof(SchemaInfo)));
    }
   
    public override TableInfo[] GetTables(string catalog, string schema, string tableName, string[] objectType)
    {
      // A script result wins even when it is an empty array. The inner connection is asked only
      // when sys_tables.rsd does not exist.
      TableInfo[] f = GetScriptTables(catalog, schema, tableName, objectType);
      if (f != null)
      {
        return (f);
      }
      if (innerConnection != null)
      {
        return (innerConnection.GetTables(catalog, schema, tableName, objectType));
      }
      return (new TableInfo[0]);
    }

    public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName, string columnName)
    {
      // columnName is honoured only by the inner connection; the script path returns all columns
      // of the matched tables.
      ColumnInfo[] a = GetScriptColumns(catalog, schema, tableName);
      if ((a == null) && (innerConnection != null))
      {
        a = innerConnection.GetColumns(catalog, schema, tableName, columnName);
      }
      if (!generatingSchemas)
      {
        bool s = false;
        try
        {
          generatingSchemas = true;
          string b = connection.GetConnectionProperty("GenerateSchemaFiles");
          bool w = connection.GetBoolProperty("_ignore_generateschemafiles", false);
          // Generation runs only when GenerateSchemaFiles is "OnUse" (any case), the
          // _ignore_generateschemafiles property is not true, and some column list was obtained.
          if (StringUtil.EqualsIgnoreCase("OnUse", b) && !w && a != null)
          {
            // The schema lock is taken only when it reports an owner. s records whether it was
            // taken, so the finally block releases only a lock this call acquired.
            if (GetSchemaLock().GetOwner() != null)
            {
              GetSchemaLock().Acquire();
              s = true;
            }
            string bb = null;
            string dl = null;
            string nc = null;
            // Columns arrive grouped by table, and a file is generated each time (catalog, schema,
            // table) changes from the previous column. For example, columns A.x, A.y, B.z give two
            // calls, for A then B. A table that reappears later is generated again, and
            // GenerateSchemaFile's up-to-date check then decides.
            foreach (ColumnInfo p in a)
            {
              if (!StringUtil.AreEqual(nc, p.GetTableName()) || !StringUtil.AreEqual(dl, p.GetSchemaName()) || !StringUtil.AreEqual(bb, p.GetCatalogName()))
              {
                GenerateSchemaFile(p.GetCatalogName(), p.GetSchemaName(), p.GetTableName());
                bb = p.GetCatalogName();
                dl = p.GetSchemaName();
                nc = p.GetTableName();
              }
            }
          }
        }
        finally
        {
          if (s)
          {
            GetSchemaLock().Release();
          }
          // Cleared in finally so an exception from GenerateSchemaFile cannot leave later
          // GetColumns calls permanently skipping generation.
          generatingSchemas = false;
        }
      }
      // A null from both sources becomes an empty array, so callers never receive null here.
      if (a != null)
      {
        return (a);
      }
      return (new ColumnInfo[0]);
    }

    /// <summary>
    /// No script path exists for keys. Without an inner connection this returns null rather than an
    /// empty array, unlike GetTables and GetColumns.
    /// </summary>
    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName)
    {
      if (innerConnection != null)
      {
        return (innerConnection.GetPrimaryKeys(catalog, schema, tableName));
      }
      return (null);
    }

    /// <summary>
    /// Foreign keys come only from the inner connection; null is returned when there is none.
    /// </summary>
    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int typeFlag)
    {
      ForeignKeyInfo[] l = null;
      if (innerConnection != null)
      {
        l = innerConnection.GetForeignKeys(catalog, schema, tableName, typeFlag);
      }
      return (l);
    }

    /// <summary>
    /// Index rows must come from sys_indexes. There is no inner-connection fallback, and a missing
    /// script throws NotSupportedFailure at the end.
    /// </summary>
    public override IndexInfo[] GetIndexes(string catalog, string schema, string tableName)
    {
      ItemList2<IndexInfo> kmg = new ItemList2<IndexInfo>();
      string jv = FindScript("sys_indexes");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ItemList2<DataRow2> ks = null;
        ArgumentList ri = new ArgumentList();
        if (catalog != null)
        {
          ri.Set("CatalogName", catalog);
        }
        if (schema != null)
        {
          ri.Set("SchemaName", schema);
        }
        if (tableName != null)
        {
          ri.Set("TableName", tableName);
        }
        try
        {
          ks = ExecuteScript(null, null, null, 0, jv, ri, 0, ConnectionStage.Query);
        }
        catch (ConnectorException xau)
        {
          // A 404 from the script under the CaseSensitive option is rethrown with the
          // case-sensitivity hint appended, keeping the original as inner exception. Every other
          // failure is rethrown unchanged.
          if (connection.GetBoolOption(DbOptions.CaseSensitive, false) && StringUtil.AreEqual("404", xau.GetSourceCode()))
          {
            throw (ErrorFactory.Create(xau.GetSourceCode(), xau.GetErrorCode() + CaseSensitiveHint, xau, new object[] { ProviderInfo.ProductName }));
          }
          throw;
        }
        // These flags decide whether a row's BaseCatalogName/BaseSchemaName may override the
        // connection's current catalog and schema.
        bool jf = connection.HasOption(DbOptions.SupportsMultipleSchemas);
        bool gf = connection.HasOption(DbOptions.SupportsMultipleCatalogs);
        KeyValueMap<string, int> ba = new KeyValueMap<string, int>();
        int vs = 0;
        using (ItemEnumerator<DataRow2> jj = ks.Enumerate())
        {
          while (jj.MoveNext())
          {
            DataRow2 j2 = jj.Current;
            // Defaults are reread for each row, so one row's override never leaks into the next.
            string te = connection.GetCatalogName();
            string jaf = connection.GetSchemaName();
            // The catalog may be overridden when either flag is set. The schema is overridden only
            // when multiple schemas are supported.
            if (jf || gf)
            {
              if (j2.GetField("BaseCatalogName") != null)
              {
                te = j2.GetField("BaseCatalogName");
              }
              if (jf && j2.GetField("BaseSchemaName") != null)
              {
                jaf = j2.GetField("BaseSchemaName");
              }
            }
            // This overwrites the tableName parameter, so a row without TableName inherits the
            // previous row's table (or the caller's filter for the first row).
            if (j2.GetField("TableName") != null)
            {
              tableName = j2.GetField("TableName");
            }
            string cf = j2.GetField("ColumnName");
            string h = j2.GetField("IndexName");
            // IndexType falls back to 3 when absent or not numeric.
            int m = StringUtil.ToInt(j2.GetField("IndexType"), 3);
            bool q = StringUtil.ToBool(j2.GetField("IsKey"), false);
            // A key column is always reported as unique, whatever IsUnique says.
            bool r = q || StringUtil.ToBool(j2.GetField("IsUnique"), false);
            if (StringUtil.IsNullOrEmpty(h))
            {
              // Without an IndexName a name is derived from catalog, schema and table plus
              // "PRIMARYKEY" for key columns or the column name otherwise. All columns of a key
              // therefore share one generated name.
              h = HashUtil.BuildIndexName(te, jaf, tableName, q ? "PRIMARYKEY" : cf);
            }
            // ba holds the last ordinal used per index name, so columns get 0, 1, 2… within each
            // index. For example, rows idx1/colA, idx1/colB, idx2/colC get ordinals 0, 1, 0.
            if (ba.ContainsKey(h))
            {
              vs = ba.Get(h) + 1;
            }
            else
            {
              vs = 0;
            }
            string o = j2.GetField("IndexSortOrder");
            if (o == null)
            {
              // A missing sort order defaults to "A"; an empty string is kept as is.
              o = "A";
            }
            ba.Set(h, vs);
            kmg.Add(
              new IndexInfo(
              NormalizeCatalog(te), NormalizeSchema(jaf), tableName, h, cf, r, q, m, o, vs, null));
          }
        }
        return (kmg.ToArray(typeof(IndexInfo)));
      }
      throw (new NotSupportedFailure("Get_indexes is not supported."));
    }
  
    /// <summary>
    /// Script rows are added first. The inner connection's procedures are appended afterwards
    /// whether or not a script exists, with no de-duplication.
    /// </summary>
    public override SpInfo[] GetProcedures(string catalog, string schema, string procName)
    {
      ItemList2<SpInfo> kmg = new ItemList2<SpInfo>();
      string jv = FindScript("sys_sps");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ItemList2<DataRow2> ks = null;
        ArgumentList ri = new ArgumentList();
        if (catalog != null)
        {
          ri.Set("CatalogName", catalog);
        }
        if (schema != null)
        {
          ri.Set("SchemaName", schema);
        }
        if (procName != null)
        {
          ri.Set("ProcedureName", procName);
        }
        try
        {
          ks = ExecuteScript(null, null, null, 0, jv, ri, 0, ConnectionStage.Query);
        }
        catch (ConnectorException xau)
        {
          if (connection.GetBoolOption(DbOptions.CaseSensitive, false) && StringUtil.AreEqual("404", xau.GetSourceCode()))
          {
            throw (ErrorFactory.Create(xau.GetSourceCode(), xau.GetErrorCode() + CaseSensitiveHint, xau, new object[] { ProviderInfo.ProductName }));
          }
          throw;
        }
        NameValueCollector aa = new NameValueCollector(null);
        using (ItemEnumerator<DataRow2> jj = ks.Enumerate())
        {
          while (jj.MoveNext())
          {
            DataRow2 a0 = jj.Current;
            string te = a0.GetField("BaseCatalogName");
            string jaf = a0.GetField("BaseSchemaName");
            string ua = a0.GetField("ProcedureName");
            string v = a0.GetField("ProcedureType");
            if (StringUtil.IsNullOrEmpty(v))
            {
              // A missing or empty ProcedureType is reported as "PROCEDURE".
              v = "PROCEDURE";
            }
            string gg = a0.GetField("Description");
            // Rows are filtered again after the script: a null filter or a row with no
            // catalog/schema passes, otherwise StringUtil2.MatchesName must accept the pair. Rows
            // failing either test are dropped.
            bool h = catalog == null || te == null || StringUtil2.MatchesName(catalog, te);
            bool m = schema == null || jaf == null || StringUtil2.MatchesName(schema, jaf);
            if (h && m)
            {
              ItemList2<string> q = (ItemList2<string>)aa.CollectPairs(a0);
              kmg.Add(
                new SpInfo(
                NormalizeCatalog(te), NormalizeSchema(jaf), ua, v, gg, q));
            }
          }
        }
      }
      if (innerConnection != null)
      {
        SpInfo[] mia = innerConnection.GetProcedures(catalog, schema, procName);
        if (mia != null)
        {
          foreach (SpInfo r in mia)
          {
            kmg.Add(r);
          }
        }
      }
      return (kmg.ToArray(typeof(SpInfo)));
    }

    /// <summary>
    /// When sys_spparams exists its rows are the whole answer; the inner connection is used only
    /// when the script is missing.
    /// </summary>
    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procName)
    {
      string jv = FindScript("sys_spparams");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList ri = new ArgumentList();
        DefaultSourceFactory.CreateDefaultSource().SetField("description", "Stored procedure listing from sys script.");
        if (procName != null)
        {
          ri.Set("ProcedureName", procName);
        }
        if (catalog != null)
        {
          ri.Set("CatalogName", catalog);
        }
        if (schema != null)
        {
          ri.Set("SchemaName", schema);
        }
        ItemList2<DataRow2> ks = null;
        try
        {
          ks = ExecuteScript(null, null, null, 0, jv, ri, 0, ConnectionStage.Query);
        }
        catch (ConnectorException xau)
        {
          if (connection.GetBoolOption(DbOptions.CaseSensitive, false) && StringUtil.AreEqual("404", xau.GetSourceCode()))
          {
            throw (ErrorFactory.Create(xau.GetSourceCode(), xau.GetErrorCode() + CaseSensitiveHint, xau, new object[] { ProviderInfo.ProductName }));
          }
          throw;
        }
        int j8 = 0;
        ItemList2<SpParameterInfo> kmg = new ItemList2<SpParameterInfo>();
        NameValueCollector aa = new NameValueCollector(null);
        using (ItemEnumerator<DataRow2> jj = ks.Enumerate())
        {
          while (jj.MoveNext())
          {
            DataRow2 a0 = jj.Current;
            string te = a0.GetField("BaseCatalogName");
            string jaf = a0.GetField("BaseSchemaName");
            string ua = a0.GetField("ProcedureName");
            // Rows with no ProcedureName are skipped and do not use up an ordinal.
            if (StringUtil.IsNullOrEmpty(ua))
            {
              continue;
            }
            string ef = a0.GetField("ParameterName");
            string yb = a0.GetField("Direction");
            string f = a0.GetField("DataTypeName");
            string zb = a0.GetField("ColumnSize");
            if (StringUtil.IsNullOrEmpty(zb))
            {
              // A missing or empty ColumnSize is reported as "2000".
              zb = "2000";
            }
            string h = a0.GetField("NumericScale");
            string gg = a0.GetField("Description");
            // Defaults when the fields are absent: nullable true, required false.
            bool m = StringUtil.ToBool(a0.GetField("IsNullable"), true);
            bool p7 = StringUtil.ToBool(a0.GetField("IsRequired"), false);
            ItemList2<string> aib = (ItemList2<string>)aa.CollectPairs(a0);
            kmg.Add(
              EdmTypeMapper.CreateParameterInfo(
              NormalizeCatalog(te), NormalizeSchema(jaf), ua, ef, yb, m, p7, f, zb, h, gg, j8++, aib));
          }
        }
        return (kmg.ToArray(typeof(SpParameterInfo)));
      }
      if (innerConnection != null)
      {
        return (innerConnection.GetProcedureParameters(catalog, schema, procName));
      }
      return (new SpParameterInfo[0]);
    }

    /// <summary>
    /// No script path exists for functions; they come only from the inner connection, else an empty
    /// array.
    /// </summary>
    public override SpInfo[] GetFunctions(string catalog, string schema, string funcName)
    {
      if (innerConnection != null)
      {
        return (innerConnection.GetFunctions(catalog, schema, funcName));
      }
      return (new SpInfo[0]);
    }

    /// <summary>
    /// Function parameters likewise come only from the inner connection, else an empty array.
    /// </summary>
    public override SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string funcName)
    {
      if (innerConnection != null)
      {
        return (innerConnection.GetFunctionParameters(catalog, schema, funcName));
      }
      return (new SpParameterInfo[0]);
    }

    public override IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int mode)
    {
      IResultSet i1 = null;
      EvdeFen.Sql.SQLQuery data = stmt.GetQuery();
      // kmg is the parsed SQL. Parameters are bound into it before dispatch so the DDL helpers and
      // the scripts see final values.
      SqlParser kmg = data.GetQuery();
      if (!RowHelper.OOr(mode)) // flag 2: already bound (087's HasOption2 at the same place)
      {
        HashUtil.BindParameters(kmg, parameters, connection.GetDateTimeFormats());
      }
      // DDL is checked in order CREATE, DROP, ALTER. Each helper returns null when sys_tables.rsd
      // is missing, which leads to the inner-connection fallback at the end.
      if (kmg.GetCreateTable() != null)
      {
        i1 = CreateTable(data);
      }
      else if (kmg.GetDrop() != null)
      {
        i1 = DropTable(data);
      }
      else
      {
        SqlAlterTableStatement v = kmg.GetAlterTable();
        if (v != null)
        {
          i1 = AlterTable(data);
        }
        else
        {
          int val = data.GetCommandType();
          string lr = ResolveTableName(data, val);
          // A name marking a deleted-rows table is mapped back to its base table before it reaches
          // the script.
          if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(lr))
          {
            lr = EdmTypeMapper.GetBaseTableName(lr);
          }
          string s;
          // Only command type 1 that is not a stored procedure uses sys_data.rsd; every other case
          // uses sys_call.rsd. Both paths are joined directly to the connection location rather
          // than resolved through FindScript.
          if (val == 1 && !kmg.IsStoredProcedure())
          {
            s = StringUtil.Combine(connection.GetLocation(), "sys_data.rsd");
          }
          else
          {
            s = StringUtil.Combine(connection.GetLocation(), "sys_call.rsd");
          }
          ArgumentList ri = null;
          // Internal queries get an empty argument list and skip both procedure validation and the
          // table-existence check.
          if (HashUtil.IsInternalQuery(connection, data))
          {
            ri = new ArgumentList();
          }
          else if (data.GetCommandType() == 4 || kmg.IsStoredProcedure())
          {
            StoredProcedureParameterCollection mhc = null;
            // Output parameters are only known when the statement is a TempTableLoader wrapping a
            // ProcedureStatement; otherwise mhc stays null.
            if (stmt is TempTableLoader)
            {
              StatementBase m = ((TempTableLoader)stmt).GetInnerStatement();
              if (m != null)
              {
                if (m is ProcedureStatement)
                {
                  mhc = ((ProcedureStatement)m).GetOutputParameters();
                }
              }
            }
            int ved = EntityProvider.FlagFileSystem | EntityProvider.FlagScriptManager | EntityProvider.FlagSearchEngine;
            // A missing call script throws only when ValidateStoredProcedure is on. That option
            // defaults to the ValidateStoredProcedureParameters property, which itself defaults to
            // false.
            if (LocateScript(s, ved) == null && connection.GetBoolOption(DbOptions.ValidateStoredProcedure, connection.GetBoolProperty("ValidateStoredProcedureParameters", false)))
            {
              throw (new ConnectorException("CoreException", StringUtil.Format("<{0}> is not a valid stored procedure.", new object[] { lr })));
            }
            ri = BuildProcedureArguments(data, parameters, mhc);
          }
          else
          {
            // The chosen script must resolve, otherwise the statement is rejected as naming an
            // invalid table.
            if (GetEntityProvider().ResolveLocation(s) == null)
            {
              throw (new ConnectorException("CoreException", StringUtil.Format("<{0}> is not a valid table.", new object[] { lr })));
            }
            // With RequiresInputArgs the builder derives arguments from the query and parameters;
            // otherwise the script gets no inputs beyond Table.
            if (connection.GetBoolOption(DbOptions.RequiresInputArgs, false))
            {
              ri = new InputArgumentBuilder(connection).Build(data, parameters);
            }
            else
            {
              ri = new ArgumentList();
            }
            // The method list is read from the script document's info the first time and cached in
            // methodFlags. If the resource or its info is missing, the field stays -1, no flags
            // are applied, and the read is retried on the next query.
            if (methodFlags == -1)
            {
              EntityProvider ep = GetEntityProvider();
              ResourceLocation loc = ep.ResolveLocation(s);
              FileResource res = ep.CreateResourceStream(loc);
              if (res != null && res.GetDocument().GetInfo() != null)
              {
                DataRow2 info = DefaultSourceFactory.CreateDefaultSource();
                info.SetField("mirorel:methods", res.GetDocument().GetInfo().Methods);
                methodFlags = ParseMethodFlags(info);
                ApplyMethodFlags(data.GetQuery(), methodFlags);
              }
            }
            else
            {
              ApplyMethodFlags(data.GetQuery(), methodFlags);
            }
          }
          if (ri != null)
          {
            // Every argument list that exists is told the resolved table name under "Table", after
            // deleted-table mapping.
            ri.Set("Table", lr);
          }
          // This calls the base implementation directly; the override in this class only delegates
          // to it as well.
          i1 = base.ExecuteScriptQuery(stmt, data, parameters, mode, s, ri);
        }
      }
      // The inner connection runs the statement only when every path above produced no result set.
      if (i1 == null && innerConnection != null)
      {
        i1 = innerConnection.ExecuteQuery(stmt, parameters, mode);
      }
      return (i1);
    }

    /// <summary>
    /// The inner connection is tested first, but that does not end the test. A configured
    /// TestConnectionOp command runs next; failing that sys_connect.rsd runs; with neither, error
    /// "600" is thrown.
    /// </summary>
    public override void TestConnection()
    {
      if (innerConnection != null)
      {
        innerConnection.TestConnection();
      }
      System.Type e = ((System.Type)connection.GetOption(DbOptions.TestConnectionOp));
      // The option holds a Type; an instance is created and run through a fresh statement executor
      // with no request or change set.
      CommandBase op = (e == null) ? null : (CommandBase)StringUtil.CreateInstance(e);
      if (op != null)
      {
        GetEntityProvider().ExecuteStatement((StatementRequest)null, (PendingChangeSet)null).Run(op);
        return;
      }
      string jv = FindScript("sys_connect");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ExecuteScript(null, null, null, 0, jv, null, 0, ConnectionStage.Connect);
        return;
      }
      throw (ErrorFactory.Create("600", "This provider does not support testing connections.", new object[0]));
    }

    public override void Connect()
    {
      if (innerConnection != null)
      {
        innerConnection.Connect();
      }
      // With connection pooling, sys_connect.rsd runs at connect time if it exists on disk under
      // the connection location or in the script store.
      if (connection.HasOption(DbOptions.UseConnectionPooling))
      {
        string rv = ("sys_connect.rsd");
        if (StringUtil.PathExists(StringUtil.Combine(connection.GetLocation(), rv)) || GetScriptStore().Contains(rv))
        {
          string pj = StringUtil.Combine(connection.GetLocation(), rv);
          ExecuteScript(null, null, null, 0, pj, null, 0, ConnectionStage.Connect);
        }
      }
      if (!generatingSchemas)
      {
        bool nx = false;
        try
        {
          generatingSchemas = true;
          string b = connection.GetConnectionProperty("GenerateSchemaFiles");
          bool w = connection.GetBoolProperty("_ignore_generateschemafiles", false);
          // "OnStart" generates files for every table and view at connect time, under the same
          // lock and re-entrancy rules as GetColumns' "OnUse" mode.
          if (StringUtil.EqualsIgnoreCase("OnStart", b) && !w)
          {
            if (GetSchemaLock().GetOwner() != null)
            {
              GetSchemaLock().Acquire();
              nx = true;
            }
            // Null catalog and schema are passed as the filters for the table and view listing.
            GenerateSchemaFiles(null, null);
          }
        }
        finally
        {
          if (nx)
          {
            GetSchemaLock().Release();
          }
          generatingSchemas = false;
        }
      }
    }

    /// <summary>
    /// The inner disconnect sits outside the try, so its exceptions reach the caller. Failures of
    /// sys_disconnect.rsd are only logged.
    /// </summary>
    public override void Disconnect()
    {
      if (innerConnection != null)
      {
        innerConnection.Disconnect();
      }
      try
      {
        string jv = FindScript("sys_disconnect");
        if (!StringUtil.IsNullOrEmpty(jv))
        {
          ArgumentList ri = new ArgumentList();
          ExecuteScript(null, null, null, 0, jv, ri, 0, ConnectionStage.Disconnect);
        }
        return;
      }
      catch (System.Exception hf)
      {
        // The formatted exception goes to the General log module and is not rethrown, so
        // disconnect does not fail on script errors.
        connection.ExecuteWithArgs(0, LogModules.General, ExceptionFormatter.Format(hf), new object[0]);
      }
    }

    protected override IResultSet ExecuteScriptQuery(IDataStatement stmt, EvdeFen.Sql.SQLQuery command, QueryParameterCollection parameters, int mode, string rv, ArgumentList properties)
    {
      return (base.ExecuteScriptQuery(stmt, command, parameters, mode, rv, properties));
    }

    /// <summary>
    /// Turns sys_tablecolumns rows into ColumnInfo objects. Visible columns are numbered 0, 1, 2…
    /// in row order, and hidden columns are appended after them with ordinals continuing from the
    /// last visible one. When ial19 is false, hidden columns are dropped entirely; GetScriptColumns
    /// passes true.
    /// </summary>
    public ColumnInfo[] BuildColumnInfos(string tableName, ItemList2<DataRow2> columnCollection, bool ial19)
    {
      ItemList2<ColumnInfo> kmg = new ItemList2<ColumnInfo>();
      ItemList2<ColumnInfo> ooz07 = new ItemList2<ColumnInfo>();
      int jg = 0;
      bool nd = connection.HasOption(DbOptions.SupportsMultipleSchemas);
      bool msi = connection.HasOption(DbOptions.SupportsMultipleCatalogs);
      bool ccb = connection.GetBoolProperty("Normalizeschema", false);
      string yo = connection.GetCatalogName();
      string qp = connection.GetSchemaName();
      // Despite its name this holds IsUpperCaseIdentifiers(). When true, catalog, schema, table
      // and column names are upper-cased.
      bool caseSensitive = connection.IsUpperCaseIdentifiers();
      EnsureMetadataFields();
      NameValueCollector pac = new NameValueCollector(MetadataFields);
      PrecisionCalculator pw = connection.GetPrecisionCalculator();
      for (int x30 = 0; x30 < columnCollection.GetCount(); x30++)
      {
        DataRow2 row = columnCollection.GetAt(x30);
        string a1 = row.GetField("DataTypeName");
        // DataTypeName is preferred; SystemDataType is used only when it is null or empty.
        string ce = StringUtil.IsNullOrEmpty(a1) ? row.GetField("SystemDataType") : a1;
        string rt = row.GetField("References");
        // A non-empty References marks a reference column. Key or reference status is passed to
        // the precision calculator and display-size logic as one flag.
        bool l = !StringUtil.IsNullOrEmpty(rt);
        bool m38 = StringUtil.ToBool(row.GetField("IsKey"), false);
        bool e39 = StringUtil.ToBool(row.GetField("IsReadOnly"), false);
        bool g041 = StringUtil.ToBool(row.GetField("IsDBGenerated"), false);
        bool ih = StringUtil.ToBool(row.GetField("IsAutoIncrement"), false);
        // Scale is looked up under NumericScale, then decimal_digits, then scale. Precision
        // likewise falls back from NumericPrecision to precision.
        string gi = row.GetField("NumericScale");
        if (gi == null)
        {
          gi = row.GetField("NumericScale");
        }
        if (gi == null)
        {
          gi = row.GetField("decimal_digits");
        }
        if (gi == null)
        {
          gi = row.GetField("scale");
        }
        string m = row.GetField("NumericPrecision");
        if (m == null)
        {
          m = row.GetField("precision");
        }
        ResultDataType jm;
        int aac;
        int piq;
        int t;
        int sc;
        string da = NormalizeDataType(ce);
        string k = row.GetField("ColumnSize");
        // "longvarchar" always gets LongVarCharLength. Otherwise a missing or unparseable
        // ColumnSize becomes -1.
        int md = StringUtil.AreEqual("longvarchar", ce)
           ? LongVarCharLength
           : ((k == null)
             ? -1
             : StringUtil.ToInt(k, -1));
        // A type NormalizeDataType does not recognise is exposed as a string: type code 16,
        // precision and scale 0, with the display size computed from the original type.
        if (da == null)
        {
          aac = EdmTypeMapper.GetDataType(ce);
          try
          {
            jm = pw.Calculate(aac, md, m, gi, m38 || l);
          }
          catch (System.Exception qlb)
          {
            // Calculator failures are wrapped as a "DataTypeDescriptor" ConnectorException that
            // keeps the original as inner exception.
            throw (new ConnectorException("DataTypeDescriptor", StringUtil.GetMessage(qlb), qlb));
          }
          piq = pw.GetDisplaySize(aac, jm.ColumnSize, m38 || l);
          t = 0;
          sc = 0;
          da = "string";
          aac = 16;
        }
        else
        {
          aac = EdmTypeMapper.GetDataType(da);
          try
          {
            jm = pw.Calculate(aac, md, m, gi, m38 || l);
          }
          catch (System.Exception vd)
          {
            throw (new ConnectorException("DataTypeDescriptor", StringUtil.GetMessage(vd), vd));
          }
          // For a recognised type the calculator's size, precision and scale are used as they are.
          piq = jm.ColumnSize;
          t = jm.Precision;
          sc = jm.Scale;
        }
        string l71 = row.GetField("IsNullable");
        if (l71 == null)
        {
          l71 = row.GetField("is_nullable");
        }

        // Defaults when the fields are absent: key columns are not nullable and other columns are,
        // and a column is owned by the database only if it is both key and read-only.
        bool hh = StringUtil.ToBool(l71, !m38);
        bool kmq = StringUtil.ToBool(row.GetField("IsOwnedByDB"), m38 && e39);
        bool cdc = StringUtil.ToBool(row.GetField("IsHidden"), false);
        // With the Normalizeschema property on, a Normalized field that parses as false hides the
        // column; empty or unparseable values leave it visible.
        if (!cdc && ccb)
        {
          string j74 = row.GetField("Normalized");
          if (!StringUtil.IsNullOrEmpty(j74) && !StringUtil.ToBool(j74, true))
          {
            cdc = true;
          }
        }
        // A column is kept unless it is hidden and the caller asked to exclude hidden columns.
        if (!(!ial19 && cdc))
        {
          // yo and qp are declared outside the loop, so a catalog or schema set by one row (and
          // any upper-casing) carries over to later rows that lack those fields.
          if (nd || msi)
          {
            if (row.GetField("BaseCatalogName") != null)
            {
              yo = row.GetField("BaseCatalogName");
            }
            if (nd && row.GetField("BaseSchemaName") != null)
            {
              qp = row.GetField("BaseSchemaName");
            }
          }
          string tn = row.GetField("TableName");
          if (tn == null)
          {
            tn = tableName;
          }
          string vz = row.GetField("ColumnName");
          if (caseSensitive)
          {
            if (yo != null)
            {
              yo = yo.ToUpper();
            }
            if (qp != null)
            {
              qp = qp.ToUpper();
            }
            if (tn != null)
            {
              tn = tn.ToUpper();
            }
            if (vz != null)
            {
              vz = vz.ToUpper();
            }
          }
          // Visible columns take the next ordinal. Hidden ones get a placeholder 0 here and are
          // renumbered after the loop.
          int wu8;
          if (!cdc)
          {
            wu8 = jg++;
          }
          else
          {
            wu8 = 0;
          }
          int vu = wu8;
          int g6f = EdmTypeMapper.GetBinaryDataType(da);
          string yoa = row.GetField("Description");
          ItemList2<string> abb = (ItemList2<string>)pac.CollectPairs(row);
          if (cdc)
          {
            ColumnInfo l7e = new ColumnInfo(
              0, yo, qp, tn, vz,
              aac, g6f, piq, t, sc, g041, kmq,
              cdc, hh, e39, m38, ih, yoa, rt, abb);
            ooz07.Add(l7e);
          }
          else
          {
            ColumnInfo ea = new ColumnInfo(
              vu, yo, qp, tn, vz,
              aac, g6f, piq, t, sc, g041, kmq,
              cdc, hh, e39, m38, ih, yoa, rt, abb);
            kmg.Add(ea);
          }
        }
      }
      // Hidden columns are re-created with ordinals continuing from jg. For example, rows a
      // (visible), h (hidden), b (visible) end as a=0, b=1, h=2.
      using (ItemEnumerator<ColumnInfo> mcc = ooz07.Enumerate())
      {
        while (mcc.MoveNext())
        {
          ColumnInfo ei = mcc.Current;
          ColumnInfo n = ColumnInfo.CreateFrom(
            ei, jg++, ei.GetCatalogName(), ei.GetSchemaName(),
            ei.GetTableName(), ei.GetTableAlias(), ei.GetColumnName(),
            ei.GetColumnAlias(), ei.GetDataType(), ei.GetBinaryDataType(),
            ei.GetColumnSize(), ei.GetPrecision(), ei.GetScale(),
            ei.GetIsDbGenerated(), ei.GetIsOwnedByDB(), ei.GetIsHidden(),
            ei.GetIsNullable(), ei.GetIsReadonly(), ei.GetIsKey(),
            ei.GetIsAutoIncrement(), ei.GetDescription(), ei.GetReference());
          kmg.Add(n);
        }
      }
      return (kmg.ToArray(typeof(ColumnInfo)));
    }

  
    /// <summary>
    /// Returns null only when sys_tablecolumns is missing, which lets GetColumns ask the inner
    /// connection. When schema access is disabled, the empty collection yields a non-null empty
    /// array instead.
    /// </summary>
    private ColumnInfo[] GetScriptColumns(string catalog, string schema, string tableName)
    {
      ItemList2<DataRow2> columnCollection = new ItemList2<DataRow2>();
      string jv = FindScript("sys_tablecolumns");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList ri = new ArgumentList();
        if (tableName != null)
        {
          ri.Set("TableName", tableName);
        }
        if (catalog != null)
        {
          ri.Set("CatalogName", catalog);
        }
        if (schema != null)
        {
          ri.Set("SchemaName", schema);
        }
        // The script runs only when schema access is not disabled.
        if (columnCollection.GetCount() == 0 && !connection.IsSchemaDisabled())
        {
          try
          {
            columnCollection = ExecuteScript(null, null, null, 0, jv, ri, 0, ConnectionStage.Query);
          }
          catch (ConnectorException xau)
          {
            if (connection.GetBoolOption(DbOptions.CaseSensitive, false) && StringUtil.AreEqual("404", xau.GetSourceCode()))
            {
              throw (
                ErrorFactory.Create(
                xau.GetSourceCode(), xau.GetErrorCode()
                 + CaseSensitiveHint, xau, new object[] { ProviderInfo.ProductName }));
            }
            throw;
          }
        }
        // true keeps hidden columns in the result.
        return (BuildColumnInfos(tableName, columnCollection, true));
      }
      return (null);
    }
   
    /// <summary>
    /// Returns null only when sys_tables is missing. Otherwise it returns the filtered script rows,
    /// possibly none, and GetTables does not consult the inner connection.
    /// </summary>
    private TableInfo[] GetScriptTables(string catalog, string schema, string tableName, string[] objectType)
    {
      string jv = FindScript("sys_tables");
      if (!StringUtil.IsNullOrEmpty(jv))
      {
        ArgumentList ri = new ArgumentList();
        if (catalog != null)
        {
          ri.Set("CatalogName", catalog);
        }
        if (schema != null)
        {
          ri.Set("SchemaName", schema);
        }
        if (tableName != null)
        {
          ri.Set("TableName", tableName);
        }
        if (objectType != null)
        {
          // Requested object types are sent to the script as a list and also re-checked per row
          // below.
          ri.Set("TableType", new List<string>(objectType));
        }
        ItemList2<DataRow2> ks = null;
        ItemList2<TableInfo> kmg = new ItemList2<TableInfo>();
        if (ks == null || ks.GetCount() < 1)
        {
          try
          {
            ks = ExecuteScript(null, null, null, 0, jv, ri, 0, ConnectionStage.Query);
          }
          catch (ConnectorException xau)
          {
            if (connection.GetBoolOption(DbOptions.CaseSensitive, false) && StringUtil.AreEqual("404", xau.GetSourceCode()))
            {
              throw (
                ErrorFactory.Create(
                xau.GetSourceCode(), xau.GetErrorCode()
                 + CaseSensitiveHint, xau, new object[] { ProviderInfo.ProductName }));
            }
            throw;
          }
        }
        ArgumentList nlb1 = new ArgumentList();
        // Table names listed in ReplicationSkipGetDeleted are stored lower-cased as keys for the
        // SupportGetDeleted override.
        foreach (string umg in connection.GetListOption(DbOptions.ReplicationSkipGetDeleted))
        {
          nlb1.Set(umg.ToLower(), true);
        }
        NameValueCollector aa = new NameValueCollector(null);
        using (ItemEnumerator<DataRow2> jj = ks.Enumerate())
        {
          while (jj.MoveNext())
          {
            DataRow2 a0 = jj.Current;
            string p9 = a0.GetField("TableType");
            // When types are requested, rows with an empty TableType or one not in the list
            // (case-insensitive) are skipped.
            if (objectType != null && (StringUtil.IsNullOrEmpty(p9) || !StringUtil.ContainsIgnoreCase(objectType, p9)))
            {
              continue;
            }
            string te = a0.GetField("BaseCatalogName");
            string jaf = a0.GetField("BaseSchemaName");
            string vh = a0.GetField("TableName");
            string gg = a0.GetField("Description");
            bool g5 = StringUtil.ToBool(a0.GetField("IsHidden"), false);
            // Same matching rule as procedures: a null filter or a row without catalog/schema
            // passes, otherwise MatchesName decides.
            bool m = catalog == null || te == null || StringUtil2.MatchesName(catalog, te);
            bool p = schema == null || jaf == null || StringUtil2.MatchesName(schema, jaf);
            if (m && p)
            {
              // SupportGetDeleted defaults to true and is forced false for listed tables. It is
              // written back into the row before CollectPairs, so the table's properties carry the
              // final value.
              bool v = StringUtil.ToBool(a0.GetField("SupportGetDeleted"), true);
              if (v)
              {
                string ve = StringUtil.ToLowerKey(vh);
                if (nlb1.ContainsKey(ve))
                {
                  v = false;
                }
              }
              a0.SetField("SupportGetDeleted", ((v) ? "true" : "false"));
              ItemList2<string> q = (ItemList2<string>)aa.CollectPairs(a0);
              kmg.Add(new TableInfo(NormalizeCatalog(te), NormalizeSchema(jaf), vh, p9, null, gg, g5, q));
            }
          }
        }
        return (kmg.ToArray(typeof(TableInfo)));
      }
      return (null);
    }
    
    /// <summary>
    /// Returns null when sys_tables is missing so ExecuteQuery can fall back to the inner
    /// connection. The script receives the table name, the original SQL text and per-column lists.
    /// </summary>
    private IResultSet CreateTable(EvdeFen.Sql.SQLQuery stmt)
    {
      SqlParser kmg = stmt.GetQuery();
      string jv = FindScript("sys_tables");
      if (StringUtil.IsNullOrEmpty(jv))
      {
        return (null);
      }
      SqlCreateTableStatement v = kmg.GetCreateTable();
      ArgumentList ri = new ArgumentList();
      ri.Set("table", v.GetTableName());
      ri.Set("query", kmg.GetOriginal());
      AddColumnDefinitions(ri, v.GetColumnDefinitions(), false);
      bool jg = false;
      // The "create" feature skips both checks below: the script's method list and the existence
      // test.
      if (connection.HasFeature("create"))
      {
        jg = true;
      }
      if (!jg)
      {
        // Without that feature, the first row of the script info must list a method containing
        // "post" (case-insensitive) or the statement is rejected.
        string ri8 = GetScriptInfo(jv, true)
           .GetAt(0).GetField("info:methods");
        if (((ri8 == null) || !ri8.ToLower().Contains("post")))
        {
          throw
            (ErrorFactory.Create(
            "ExecuteException", "The query cannot be executed: " +
            "[CREATE TABLE] is not supported.", new object[0]));
        }
        // An existing table is an error unless IF NOT EXISTS was given, in which case an empty
        // result set is returned and no script runs.
        if (connection.FindTables((string)null, (string)null, v.GetTableName()).GetCount() > 0)
        {
          if (v.GetCreateIfNotExists())
          {
            return (new ResultFactory(connection, null).SetResult(new ColumnInfo[0], new ItemList<ObjectList>()).ToResultSet());
          }
          throw
            (ErrorFactory.Create(
            "ExecuteException", "The table [{0}] already exists.",
            new object[] { v.GetTableName() }));
        }
      }
      // The script runs in a temporary statement with command type 1 and action 1. The statement
      // is closed in finally even if the script throws, and success returns a count of 0.
      IDataStatement ica = new TempTableLoader(connection, new EvdeFen.Sql.SQLQuery(kmg, 1, (string)null, (string)null));
      try
      {
        ExecuteScript(ica, ica.GetQuery(), null, 0, jv, ri, 1, ConnectionStage.Execute);
        return (new ResultFactory(connection, null).SetResult(0).ToResultSet());
      }
      finally
      {
        ica.Close();
      }
    }

    /// <summary>
    /// Mirrors CreateTable, except the method list must contain "delete" and the table must already
    /// exist.
    /// </summary>
    private IResultSet DropTable(EvdeFen.Sql.SQLQuery stmt)
    {
      SqlParser kmg = stmt.GetQuery();
      string jv = FindScript("sys_tables");
      if (StringUtil.IsNullOrEmpty(jv))
      {
        return (null);
      }
      SqlDropStatement v = kmg.GetDrop();
      ArgumentList ri = new ArgumentList();
      ri.Set("table", v.GetTableName());
      ri.Set("query", kmg.GetOriginal());
      bool jg = false;
      if (connection.HasFeature("drop"))
      {
        jg = true;
      }
      if (!jg)
      {
        string ri8 = GetScriptInfo(jv, true)
           .GetAt(0).GetField("info:methods");
        if (((ri8 == null) || !ri8.ToLower().Contains("delete")))
        {
          throw
            (ErrorFactory.Create(
            "ExecuteException", "The query cannot be executed: " +
            "[DROP TABLE] is not supported.", new object[0]));
        }
        SqlTable hm = v.GetTable();
        if (connection.FindTables(hm.GetCatalog(), hm.GetSchema(), hm.GetName()).GetCount() <= 0)
        {
          // DROP … IF EXISTS on a missing table returns -1 without running the script.
          if (v.GetDropIfExist())
          {
            return (new ResultFactory(connection, null).SetResult(-1).ToResultSet());
          }
          throw
            (ErrorFactory.Create(
            "ExecuteException", "The table [{0}] does not exist.", new object[]
      {
       v.GetTableName()
      }));
        }
      }
      IDataStatement ica = new TempTableLoader(connection, new EvdeFen.Sql.SQLQuery(kmg, 1, (string)null, (string)null));
      try
      {
        // Action 3 is passed for drop; the temporary statement is closed in finally.
        ExecuteScript(ica, ica.GetQuery(), null, 0, jv, ri, 3, ConnectionStage.Execute);
        return (new ResultFactory(connection, null).SetResult(0).ToResultSet());
      }
      finally
      {
        ica.Close();
      }
    }
    
    /// <summary>
    /// Unlike CREATE and DROP, the script is located by checking the connection directory and
    /// script store for the bare file name. That same bare name is then given to GetScriptInfo and
    /// ExecuteScript.
    /// </summary>
    private IResultSet AlterTable(EvdeFen.Sql.SQLQuery stmt)
    {
      SqlParser kmg = stmt.GetQuery();
      string jv = "sys_tables.rsd";
      if (!new ContentInspector(StringUtil.Combine(connection.GetLocation(), jv)).Exists() && !GetScriptStore().Contains(jv))
      {
        return (null);
      }
      SqlAlterTableStatement v = kmg.GetAlterTable();
      ArgumentList ri = new ArgumentList();
      ri.Set("table", v.GetTableName());
      ri.Set("query", kmg.GetOriginal());
      AlterTableAction l = (AlterTableAction)v.GetAlterTableAction(); // the engine's one AlterAction subclass, cast as 087's twin casts it
      SqlAlterOptions f = l.GetAlterOption();
      // Only add, alter and drop column are mapped; any other option leaves "alteroption" unset.
      switch (f)
      {
        case SqlAlterOptions.ADD_COLUMN:
          {
            ri.Set("alteroption", "ADD COLUMN");
            break;
          }
        case SqlAlterOptions.ALTER_COLUMN:
          {
            ri.Set("alteroption", "ALTER COLUMN");
            break;
          }
        case SqlAlterOptions.DROP_COLUMN:
          {
            ri.Set("alteroption", "DROP COLUMN");
            break;
          }
      }
      AddColumnDefinitions(ri, l.GetColumnDefinitions(), l.GetAlterOption() == SqlAlterOptions.DROP_COLUMN);
      bool jg = false;
      if (connection.HasFeature("alter"))
      {
        jg = true;
      }
      // Without the "alter" feature, the method list must contain "merge" and the table must
      // exist, unless IF EXISTS turns a missing table into an empty result.
      if (!jg)
      {
        string ri8 = GetScriptInfo(jv, true).GetAt(0).GetField("info:methods");
        if (((ri8 == null) || !ri8.ToLower().Contains("merge")))
        {
          throw
            (ErrorFactory.Create(
            "ExecuteException", "The query cannot be executed: " +
            "[ALTER TABLE] is not supported.", new object[0]));
        }
        SqlTable hm = v.GetTable();
        if (connection.FindTables(hm.GetCatalog(), hm.GetSchema(), hm.GetName()).GetCount() <= 0)
        {
          if (v.HasIfExists())
          {
            return (new ResultFactory(connection, null).SetResult(new ColumnInfo[0], new ItemList<ObjectList>()).ToResultSet());
          }
          throw
            (ErrorFactory.Create(
            "ExecuteException", "The table [{0}] does not exist.",
            new object[] { v.GetTableName() }));
        }
      }
      IDataStatement ica = new TempTableLoader(connection, new EvdeFen.Sql.SQLQuery(kmg, 1, (string)null, (string)null));
      try
      {
        // Action 2 is passed for alter; the temporary statement is closed in finally.
        ExecuteScript(ica, ica.GetQuery(), null, 0, jv, ri, 2, ConnectionStage.Execute);
        return (new ResultFactory(connection, null).SetResult(0).ToResultSet());
      }
      finally
      {
        ica.Close();
      }
    }
   
    /// <summary>
    /// Builds nine parallel lists with one entry per column in definition order, so index i in
    /// every list describes column i. Booleans are written as "true"/"false". A null columnDefs
    /// leaves properties untouched.
    /// </summary>
    private static void AddColumnDefinitions(ArgumentList properties, SqlCollection<SqlColumnDefinition> columnDefs, bool nullColumnDef)
    {
      if (columnDefs != null)
      {
        ItemList2<string> i0 = new ItemList2<string>();
        ItemList2<string> v1 = new ItemList2<string>();
        ItemList2<string> ji2 = new ItemList2<string>();
        ItemList2<string> ja3 = new ItemList2<string>();
        ItemList2<string> va4 = new ItemList2<string>();
        ItemList2<string> r5 = new ItemList2<string>();
        ItemList2<string> na6 = new ItemList2<string>();
        ItemList2<string> a7 = new ItemList2<string>();
        ItemList2<string> da8 = new ItemList2<string>();
        foreach (SqlColumnDefinition column in columnDefs)
        {
          i0.Add(column.ColumnName);
          v1.Add(column.DataType);
          ji2.Add(column.ProviderDataType);
          ja3.Add((((column.IsKey) ? "true" : "false")));
          va4.Add(column.ColumnSize);
          r5.Add(column.Scale);
          na6.Add((((column.IsNullable) ? "true" : "false")));
          a7.Add(column.DefaultValue);
          da8.Add(column.AutoIncrement);
        }
        properties.Set("columnname", i0);
        properties.Set("datatype", v1);
        properties.Set("rsbdatatype", ji2);
        properties.Set("iskey", ja3);
        properties.Set("columnsize", va4);
        properties.Set("scale", r5);
        properties.Set("isnullable", na6);
        properties.Set("columndefault", a7);
        properties.Set("autoincrement", da8);
      }
    }
   
    /// <summary>
    /// Produces a flat alternating list of name, value, name, value from each field's first value,
    /// skipping fields whose first value is null. For example, A="1", B=null, C="x" gives [A, 1, C,
    /// x].
    /// </summary>
    private static ItemList2<string> GetProperties(DataRow2 properties)
    {
      string[] k3 = properties.GetFieldNames();
      ItemList2<string> kmg = new ItemList2<string>();
      for (int x = 0; x < k3.Length; x++)
      {
        string jv = k3[x];
        if (properties.GetFieldValue(jv, 0) != null)
        {
          kmg.Add(jv);
          kmg.Add(properties.GetFieldValue(jv, 0));
        }
      }
      return (kmg);
    }

    /// <summary>
    /// Fills the shared static field list on first call; later calls find it non-null and keep the
    /// existing array.
    /// </summary>
    private static void EnsureMetadataFields()
    {
      if (MetadataFields == null)
      {
        MetadataFields = new string[]
        {
          "IsKey", "IsReadOnly", "IsDBGenerated", "IsAutoIncrement", "NumericScale", "ColumnSize",
          "IsNullable", "TableName", "IsOwnedByDB", "IsHidden", "ColumnName", "BaseCatalogName",
          "BaseSchemaName", "Description", "References", "DataTypeName", "decimal_digits", "scale"
        };
      }
    }

    /// <summary>
    /// Writes "&lt;table&gt;.rsd" under the connection location by running the CreateSchema.mirorel
    /// script. The permission check throws to the caller, while script failures are only logged, so
    /// one failing table does not stop a generation loop.
    /// </summary>
    private void GenerateSchemaFile(string bn, string dl, string nc)
    {
      if ((connection.GetTimeout() & ProviderFeature.CreateSchema) == 0u) // the permission bits (ODataConnection2.GetTimeout gives them; 087 reads its config handle's here)
      {
        throw
          (ErrorFactory.Create(
          "CreateSchema", "The provider does not allow the \"{0}\" operation.",
          new object[1] { "CREATE SCHEMA" }));
      }
      string rv = "CreateSchema";
      string jva = nc + ".rsd";
      try
      {
        // An up-to-date file is left alone. Errors while checking the state are swallowed and
        // generation proceeds.
        if (EdmTypeMapper.GetSchemaState(connection.GetLocation(), GetScriptStore(), nc) == SchemaFileState.UpToDate)
        {
          return;
        }
      }
      catch (System.Exception)
      {
      }
      ArgumentList ri = new ArgumentList();
      string a40 = "FileName";
      // The connection location is created if it does not exist, so the script has a directory to
      // write into.
      string j0 = connection.GetLocation();
      if (!StringUtil.PathExists(j0))
      {
        StringUtil.CreateDirectory(j0);
      }
      ri.Set("TableName", nc);
      ri.Set(a40, StringUtil.Combine(j0, jva));
      // Schema and catalog are sent only when the connection supports multiple of them. An empty
      // value falls back to the "schema" or "catalog" connection property and is omitted if still
      // empty.
      if (connection.HasOption(DbOptions.SupportsMultipleSchemas))
      {
        if (StringUtil.IsNullOrEmpty(dl))
        {
          dl = connection.GetConnectionProperty("schema");
        }
        if (!StringUtil.IsNullOrEmpty(dl))
        {
          ri.Set("SchemaName", dl);
        }
      }
      if (connection.HasOption(DbOptions.SupportsMultipleCatalogs))
      {
        if (StringUtil.IsNullOrEmpty(bn))
        {
          bn = connection.GetConnectionProperty("catalog");
        }
        if (!StringUtil.IsNullOrEmpty(bn))
        {
          ri.Set("CatalogName", bn);
        }
      }
      try
      {
        ExecuteScript(null, null, null, 0, rv + ".mirorel", ri, 1, ConnectionStage.Execute);
      }
      catch (System.Exception bg)
      {
        connection.ExecuteWithArgs(0, LogModules.General, StringUtil.GetMessage(bg), new object[0]);
      }
    }
    
    /// <summary>
    /// Tables and views are listed separately. A failure in either is logged through WriteErrorCode
    /// and leaves that array empty, so the other list is still processed.
    /// </summary>
    private void GenerateSchemaFiles(string pu, string hcd)
    {
      TableInfo[] ja = new TableInfo[0];
      TableInfo[] r = new TableInfo[0];
      try
      {
        ColumnFlags ma = new ColumnFlags();
        ma.IsVisible = connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
        ma.IsSortable = false;
        ja = connection.GetTablesWithFlags(pu, hcd, null, ma);
      }
      catch (System.Exception bg)
      {
        connection.WriteErrorCode(bg, 0);
      }
      try
      {
        ColumnFlags ev = new ColumnFlags();
        ev.IsVisible = connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
        ev.IsSortable = false;
        r = connection.GetViewsWithFlags(pu, hcd, null, ev);
      }
      catch (System.Exception bg)
      {
        connection.WriteErrorCode(bg, 0);
      }
      int na = 0;
      while (na < ja.Length)
      {
        TableInfo ek = ja[na];
        // Only entries typed exactly "TABLE" (any case) get files from the table list, and only
        // "VIEW" from the view list; other types are skipped.
        if (StringUtil.EqualsIgnoreCase("TABLE", ek.GetTableType()))
        {
          GenerateSchemaFile(ek.GetCatalogName(), ek.GetSchemaName(), ek.GetTableName());
        }
        na += 1;
      }
      int ma27 = 0;
      while (ma27 < r.Length)
      {
        TableInfo zb = r[ma27];
        if (StringUtil.EqualsIgnoreCase("VIEW", zb.GetTableType()))
        {
          GenerateSchemaFile(zb.GetCatalogName(), zb.GetSchemaName(), zb.GetTableName());
        }
        ma27 += 1;
      }
    }
  }
}
