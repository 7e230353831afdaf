/*
 * Caches database metadata for one connection. Catalog, schema, table and procedure listings go
 * through a CatalogManager. Columns, indexes, procedure parameters, primary keys and imported and
 * exported foreign keys each sit in a string-keyed table of ExpiringValue entries stamped with
 * their save time. Every entry key comes from BuildCacheKey, so lookups with a table name use an
 * exact key, and lookups without one trim a built key and scan the stored keys. Cache* methods
 * fill the stores, GetCached* methods read them, IsCached checks expiry against the timeout, and
 * RemoveCached and ResetCaches drop data. Completion flags in ObjectStates decide whether a
 * partial key lookup may scan.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
/// <summary>
/// Catalog and Schema are copied from the connection at construction and replace every null catalog
/// or schema argument. As a result, a lookup with nulls and one with the connection's own names
/// reach the same key.
/// </summary>
internal sealed class SchemaMetadataCache
{
  // private variables
  private String Catalog;
  private String Schema;
  private CatalogManager catalogManager;
  private ProviderConnection2 connection;
  /// <summary>
  /// Set by CacheColumns once the connection's QueryFullMetadata option passes the "Columns" check.
  /// After that, a per-table miss in GetCachedColumns returns an empty array instead of null.
  /// ResetCaches clears it when it rebuilds the stores.
  /// </summary>
  private bool fullColumnsLoaded = false;
  /// <summary>
  /// Completion flags shared with the CatalogManager built in the constructor. viewState gates
  /// primary key scans, procState gates imported key scans, functionState gates exported key scans,
  /// and loadState takes the table status. RemoveCached for listing kinds and ResetCaches replace
  /// this with a fresh instance.
  /// </summary>
  private ObjectStates objectStates;
  /// <summary>
  /// Starts at 1 and is changed only by IncrementUse and DecrementUse.
  /// </summary>
  private int useCount = 1;
  /// <summary>
  /// The one lock object GetSyncLock returns for the Rows kind, whatever names are passed.
  /// </summary>
  private System.Object m_RowsLock = new System.Object();
  /// <summary>
  /// Lock objects for every other kind, keyed like the stores. GetSyncLock creates them on first
  /// request and never removes them.
  /// </summary>
  private TypedHashtable<string, System.Object> m_RowsLockHash = new TypedHashtable<string, System.Object>();
  /// <summary>
  /// Each of these six tables maps a BuildCacheKey string to an ExpiringValue. Its Payload holds
  /// the info array for one catalog, schema and object, and CreatedAt holds the save time in Unix
  /// milliseconds. RemoveCached swaps in edited copies instead of changing a table in place.
  /// </summary>
  private TypedHashtable<string, ExpiringValue> primaryKeyCache = new TypedHashtable<string, ExpiringValue>();
  private TypedHashtable<string, ExpiringValue> indexCache = new TypedHashtable<string, ExpiringValue>();
  private TypedHashtable<string, ExpiringValue> columnCache = new TypedHashtable<string, ExpiringValue>();
  private TypedHashtable<string, ExpiringValue> parameterCache = new TypedHashtable<string, ExpiringValue>();
  private TypedHashtable<string, ExpiringValue> importedKeyCache = new TypedHashtable<string, ExpiringValue>();
  private TypedHashtable<string, ExpiringValue> exportedKeyCache = new TypedHashtable<string, ExpiringValue>();
  /// <summary>
  /// Passed unchanged to every IsExpired call on the CatalogManager and on stored entries.
  /// </summary>
  private int timeout;

  // constructor
  public SchemaMetadataCache(ProviderConnection2 conn, int cacheTimeout)
  {
    // Catalog and Schema are read only here, so later changes to the connection's current catalog
    // or schema do not reach this cache.
    Catalog = conn.GetCatalogName();
    Schema = conn.GetSchemaName();
    connection = conn;
    timeout = cacheTimeout;
    useCount = 1;
    // The same ObjectStates instance goes to the CatalogManager, so a flag set through either side
    // is visible to the other until a reset replaces the field.
    objectStates = new ObjectStates();
    catalogManager = new CatalogManager(conn, objectStates);
  }

  /// <summary>
  /// Returns "" for null and otherwise the text uppercased under the current culture's casing
  /// rules.
  /// </summary>
  public static String ToUpperSafe(String s)
  {
    return s != null ? s.ToUpper() : "";
  }

  /// <summary>
  /// Joins the three parts into one key, with each part followed by a NUL character and a null part
  /// written as nothing, then uppercases the result so keys ignore letter case. For example, ("db",
  /// "dbo", "Orders") gives "DB\0DBO\0ORDERS\0", and (null, "dbo", null) gives "\0DBO\0\0". Every
  /// key therefore holds exactly three separators, so catalog "a" with schema "b" yields
  /// "A\0B\0\0", while catalog "ab" yields "AB\0\0\0".
  /// </summary>
  public static String BuildCacheKey(String s, String sa, String i)
  {
    String r = null;
    if(s != null)
    {
      if(sa != null)
      {
        if(i != null)
        {
          r = s + "\0" + sa + "\0" + i + "\0";
        }
        else
        {
          r = s + "\0" + sa + "\0\0";
        }
      }
      else
      {
        if(i != null)
        {
          r = s + "\0\0" + i + "\0";
        }
        else
        {
          r = s + "\0\0\0";
        }
      }
    }
    else
    {
      if(sa != null)
      {
        if(i != null)
        {
          r = "\0" + sa + "\0" + i + "\0";
        }
        else
        {
          r = "\0" + sa + "\0\0";
        }
      }
      else
      {
        if(i != null)
        {
          r = "\0\0" + i + "\0";
        }
        else
        {
          r = "\0\0\0";
        }
      }
    }
    // Uppercasing happens after the join, so the NUL separators are left as they are and every
    // stored and probed key shares one case.
    return r.ToUpper();
  }

  public void CacheCatalogs(EvdeFen.Sql.CatalogInfo[] cis)
  {
    // Each catalog is stored under the Catalogs kind, wrapped in a CatalogNode that shares this
    // cache's connection and ObjectStates.
    for(int n = 0; n < cis.Length; n++)
      catalogManager.AddCatalog(CacheMetadataKind.Catalogs, cis[n].GetCatalogName(), null, null, new CatalogNode(cis[n], connection, objectStates));
  }
  public EvdeFen.Sql.CatalogInfo[] GetCachedCatalogs()
  {
    // CollectResults with every filter null asks for all cached catalogs. Its list is copied item
    // by item into a typed array, and a null list is returned as null.
    ItemList<Object> t = catalogManager.CollectResults(CacheMetadataKind.Catalogs, null, null, null, null);
    if(t != null)
    {
      EvdeFen.Sql.CatalogInfo[] catalogInfo = new EvdeFen.Sql.CatalogInfo[t.CM()];
      for(int j = 0; j < catalogInfo.Length; j++) catalogInfo[j] = (EvdeFen.Sql.CatalogInfo)t.hx(j);
      return catalogInfo;
    }
    else
    {
      return null;
    }
  }

  public void CacheSchemas(String dbccatalog, EvdeFen.Sql.SchemaInfo[] sis)
  {
    for(int n = 0; n < sis.Length; n++)
    {
      EvdeFen.Sql.SchemaInfo si = sis[n];
      // The catalog comes from ResolveCatalog: the schema entry's own catalog first, then the
      // argument, then the connection catalog.
      String catalogName = ResolveCatalog(dbccatalog, si.GetCatalogName());
      String schemaName = si.GetSchemaName();
      // Schemas are filed with the schema name in the object slot and an empty schema slot.
      catalogManager.AddCatalog(CacheMetadataKind.Schemas, catalogName, null, schemaName, si);
    }
  }
  public EvdeFen.Sql.SchemaInfo[] GetCachedSchemas(String dbccatalog)
  {
    ItemList<Object> t = catalogManager.CollectResults(CacheMetadataKind.Schemas, dbccatalog, null, null, null);
    if(t != null)
    {
      EvdeFen.Sql.SchemaInfo[] schemaInfo = new EvdeFen.Sql.SchemaInfo[t.CM()];
      for(int j = 0; j < schemaInfo.Length; j++) schemaInfo[j] = (EvdeFen.Sql.SchemaInfo)t.hx(j);
      return schemaInfo;
    }
    else
    {
      return null;
    }
  }

  public void CacheTables(String dbccatalog, String dbcschema, EvdeFen.Sql.TableInfo[] tis)
  {
    for(int n = 0; n < tis.Length; n++)
    {
      EvdeFen.Sql.TableInfo ti = tis[n];
      // The catalog and schema come from the table entry when it names them, then from the
      // arguments, then from the connection, so one call can store tables from several schemas.
      String catalogName = ResolveCatalog(dbccatalog, ti.GetCatalogName());
      String schemaName = ResolveSchema(dbcschema, ti.GetSchemaName());
      catalogManager.AddCatalog(CacheMetadataKind.Tables, catalogName, schemaName, ti.GetTableName(), ti);
    }
  }
  public EvdeFen.Sql.TableInfo[] GetCachedTables(String dbccatalog, String dbcschema, String table, String[] table_types)
  {
    // When the connection does not report multi-catalog support, any requested catalog is replaced
    // by the connection's own; the next check does the same for schemas. Both option lookups
    // default to false.
    if(!connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) dbccatalog = Catalog;
    if(!connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) dbcschema = Schema;
    ItemList<Object> t = catalogManager.CollectResults(CacheMetadataKind.Tables, dbccatalog, dbcschema, table, table_types);
    if(t != null)
    {
      ItemList<EvdeFen.Sql.TableInfo> tables = new ItemList<EvdeFen.Sql.TableInfo>(t.CM());
      for(int j = 0; j < t.CM(); j++)
      {
        EvdeFen.Sql.TableInfo ti = (EvdeFen.Sql.TableInfo)t.hx(j);
        // A null table_types keeps every table; otherwise only tables whose type passes
        // StringUtil2.cY against the list are kept. The list was also passed to CollectResults
        // above.
        if(table_types == null || StringUtil2.cY(table_types, ti.GetTableType())) tables.Add(ti);
      }
      return tables.n();
    }
    else
    {
      return null;
    }
  }

  public void CacheProcedures(String dbccatalog, String dbcschema, EvdeFen.Sql.SpInfo[] sis)
  {
    for(int n = 0; n < sis.Length; n++)
    {
      EvdeFen.Sql.SpInfo si = sis[n];
      String catalogName = ResolveCatalog(dbccatalog, si.GetCatalogName());
      String schemaName = ResolveSchema(dbcschema, si.GetSchemaName());
      catalogManager.AddCatalog(CacheMetadataKind.Procedures, catalogName, schemaName, si.GetProcedureName(), si);
    }
  }
  public EvdeFen.Sql.SpInfo[] GetCachedProcedures(String dbccatalog, String dbcschema, String sp)
  {
    // The same catalog and schema substitution as in GetCachedTables, but there is no type filter
    // for procedures.
    if(!connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) dbccatalog = Catalog;
    if(!connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) dbcschema = Schema;
    ItemList<Object> t = catalogManager.CollectResults(CacheMetadataKind.Procedures, dbccatalog, dbcschema, sp, null);
    if(t != null)
    {
      EvdeFen.Sql.SpInfo[] storedProcedures = new EvdeFen.Sql.SpInfo[t.CM()];
      for(int j = 0; j < storedProcedures.Length; j++) storedProcedures[j] = (EvdeFen.Sql.SpInfo)t.hx(j);
      return storedProcedures;
    }
    else
    {
      return null;
    }
  }

  /// <summary>
  /// With a table name, reads the single entry under its full key. Without one, it gathers the
  /// columns of every stored table whose key passes the catalog/schema probe built below. A null
  /// catalog or schema first becomes the connection's own.
  /// </summary>
  public EvdeFen.Sql.ColumnInfo[] GetCachedColumns(String dbccatalog, String dbcschema, String dbctable)
  {
    String catalog_name;
    if(dbccatalog == null) dbccatalog = Catalog;
    if(dbcschema == null) dbcschema = Schema;
    catalog_name = BuildCacheKey(dbccatalog, dbcschema, dbctable);
    if(dbctable != null)
    {
      if(columnCache.ContainsKey(catalog_name))
      {
        return (EvdeFen.Sql.ColumnInfo[])columnCache.Get(catalog_name).Payload;
      }
      else
      {
        // On a miss it returns an empty array once a full column load has been recorded, and
        // otherwise null.
        return fullColumnsLoaded ? new EvdeFen.Sql.ColumnInfo[0] : null;
      }
    }
    else
    {
      ItemList<EvdeFen.Sql.ColumnInfo> columns = null;
      String key;
      // The probe is a trimmed key, and StringUtil2.ge on catalog and schema picks the trim. With
      // "db" and "dbo", "DB\0DBO\0\0" minus one character leaves "DB\0DBO\0". With the catalog
      // alone, "DB\0\0\0" minus two leaves "DB\0". In the last branch, dropping three leaves only
      // the catalog text.
      if(!StringUtil2.ge(dbccatalog))
      {
        if(!StringUtil2.ge(dbcschema))
        {
          key = BuildCacheKey(dbccatalog, dbcschema, null);
          key = key.Substring(0, key.Length - 1);
        }
        else
        {
          key = BuildCacheKey(dbccatalog, null, null);
          key = key.Substring(0, key.Length - 2);
        }
      }
      else
      {
        key = BuildCacheKey(dbccatalog, null, null);
        key = key.Substring(0, key.Length - 3);
      }
      // Every stored key is tested against the probe with StringUtil2.w, and the arrays of the
      // keys that pass are appended in enumeration order. The list is created on the first hit, so
      // no hits means a null result, not an empty array.
      ItemEnumerator em = columnCache.GetKeyReader();
      while(em.lA())
      {
        String non = (String)em.lV();
        if(StringUtil2.w(non, key, false))
        {
          if(columns == null) columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
          foreach(EvdeFen.Sql.ColumnInfo column in (EvdeFen.Sql.ColumnInfo[])columnCache.Get(non).Payload)
            columns.Add(column);
        }
      }
      if(columns != null)
      {
        return columns.n();
      }
      else
      {
        return null;
      }
    }
  }

  /// <summary>
  /// Exact-key lookup only. A null procedure name leaves the object slot empty, so it matches only
  /// an entry that CacheProcedureParameters stored with a null name.
  /// </summary>
  public EvdeFen.Sql.SpParameterInfo[] GetCachedProcedureParameters(String dbccatalog, String dbcschema, String dbctype)
  {
    String catalog_name;
    if(dbccatalog == null) dbccatalog = Catalog;
    if(dbcschema == null) dbcschema = Schema;
    catalog_name = BuildCacheKey(dbccatalog, dbcschema, dbctype);
    if(parameterCache.ContainsKey(catalog_name))
    {
      return (EvdeFen.Sql.SpParameterInfo[])parameterCache.Get(catalog_name).Payload;
    }
    else
    {
      return null;
    }
  }

  /// <summary>
  /// The same exact-key rule as procedure parameters; indexes have no partial scan.
  /// </summary>
  public EvdeFen.Sql.IndexInfo[] GetCachedIndexes(String dbccatalog, String dbcschema, String dbctable)
  {
    String catalog_name;
    if(dbccatalog == null) dbccatalog = Catalog;
    if(dbcschema == null) dbcschema = Schema;
    catalog_name = BuildCacheKey(dbccatalog, dbcschema, dbctable);
    if(indexCache.ContainsKey(catalog_name))
    {
      return (EvdeFen.Sql.IndexInfo[])indexCache.Get(catalog_name).Payload;
    }
    else
    {
      return null;
    }
  }

  /// <summary>
  /// Reads one table's primary keys by exact key. If that misses, it scans only when viewState
  /// shows a whole-scope load was stored. Without a table name it scans the stored keys against a
  /// catalog/schema prefix, again only after such a load. Every other path returns null.
  /// </summary>
  public EvdeFen.Sql.PrimaryKeyInfo[] GetCachedPrimaryKeys(String dbccatalog, String dbcschema, String dbctable)
  {
    if(dbccatalog == null) dbccatalog = Catalog;
    if(dbcschema == null) dbcschema = Schema;
    if(dbctable != null)
    {
      String catalog_name = BuildCacheKey(dbccatalog, dbcschema, dbctable);
      if(primaryKeyCache.ContainsKey(catalog_name))
      {
        return (EvdeFen.Sql.PrimaryKeyInfo[])primaryKeyCache.Get(catalog_name).Payload;
      }
      else if(objectStates.viewState == CacheScope.Complete)
      {
        // For the table-only fallback, the probe drops the catalog slot. BuildCacheKey(null,
        // "dbo", "Orders") is "\0DBO\0ORDERS\0", and Substring(1) leaves "DBO\0ORDERS\0". With no
        // schema, "\0\0ORDERS\0" minus two leaves "ORDERS\0". Stored keys are tested against this
        // tail with StringUtil2.k.
        String key = null;
        ItemList<EvdeFen.Sql.PrimaryKeyInfo> primaryKeys = null;
        if(!StringUtil2.ge(dbcschema))
        {
          if(StringUtil2.ge(dbccatalog))
          {
            key = BuildCacheKey(null, dbcschema, dbctable);
            key = key.Substring(1);
          }
        }
        else
        {
          key = BuildCacheKey(null, null, dbctable);
          key = key.Substring(2);
        }
        ItemEnumerator em = primaryKeyCache.GetKeyReader();
        while(em.lA())
        {
          String non = (String)em.lV();
          if(StringUtil2.k(non, key, false))
          {
            if(primaryKeys == null) primaryKeys = new ItemList<EvdeFen.Sql.PrimaryKeyInfo>();
            foreach(EvdeFen.Sql.PrimaryKeyInfo primaryKey in (EvdeFen.Sql.PrimaryKeyInfo[])primaryKeyCache.Get(non).Payload)
              primaryKeys.Add(primaryKey);
          }
        }
        if(primaryKeys != null)
        {
          return primaryKeys.n();
        }
      }
    }
    else
    {
      String key;
      ItemList<EvdeFen.Sql.PrimaryKeyInfo> primaryKeys = null;
      // The prefix trims match GetCachedColumns, but the scan runs only after a whole-scope
      // primary key load has set viewState.
      if(objectStates.viewState == CacheScope.Complete)
      {
        if(!StringUtil2.ge(dbccatalog))
        {
          if(!StringUtil2.ge(dbcschema))
          {
            key = BuildCacheKey(dbccatalog, dbcschema, null);
            key = key.Substring(0, key.Length - 1);
          }
          else
          {
            key = BuildCacheKey(dbccatalog, null, null);
            key = key.Substring(0, key.Length - 2);
          }
        }
        else
        {
          key = BuildCacheKey(dbccatalog, null, null);
          key = key.Substring(0, key.Length - 3);
        }
        ItemEnumerator em = primaryKeyCache.GetKeyReader();
        while(em.lA())
        {
          String non = (String)em.lV();
          if(StringUtil2.w(non, key, false))
          {
            if(primaryKeys == null) primaryKeys = new ItemList<EvdeFen.Sql.PrimaryKeyInfo>();
            foreach(EvdeFen.Sql.PrimaryKeyInfo primaryKey in (EvdeFen.Sql.PrimaryKeyInfo[])primaryKeyCache.Get(non).Payload)
              primaryKeys.Add(primaryKey);
          }
        }
      }
      if(primaryKeys != null)
      {
        return primaryKeys.n();
      }
    }
    return null;
  }

  /// <summary>
  /// Follows the same scheme as GetCachedPrimaryKeys. ImportedKeys reads the imported store, with
  /// scans gated by procState; ExportedKeys reads the exported store, with scans gated by
  /// functionState. Any other kind returns null.
  /// </summary>
  public EvdeFen.Sql.ForeignKeyInfo[] GetCachedForeignKeys(String dbccatalog, String dbcschema, String dbctable, CacheMetadataKind type)
  {
    if(dbccatalog == null) dbccatalog = Catalog;
    if(dbcschema == null) dbcschema = Schema;
    if(dbctable != null)
    {
      String catalog_name = BuildCacheKey(dbccatalog, dbcschema, dbctable);
      if(type == CacheMetadataKind.ImportedKeys)
      {
        if(importedKeyCache.ContainsKey(catalog_name))
        {
          return (EvdeFen.Sql.ForeignKeyInfo[])importedKeyCache.Get(catalog_name).Payload;
        }
        else if(objectStates.procState == CacheScope.Complete)
        {
          String key = null;
          ItemList<EvdeFen.Sql.ForeignKeyInfo> fks = null;
          if(!StringUtil2.ge(dbcschema))
          {
            if(StringUtil2.ge(dbccatalog))
            {
              key = BuildCacheKey(null, dbcschema, dbctable);
              key = key.Substring(1);
            }
          }
          else
          {
            key = BuildCacheKey(null, null, dbctable);
            key = key.Substring(2);
          }
          ItemEnumerator em = importedKeyCache.GetKeyReader();
          while(em.lA())
          {
            String non = (String)em.lV();
            if(StringUtil2.k(non, key, false))
            {
              if(fks == null) fks = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
              foreach(EvdeFen.Sql.ForeignKeyInfo fk in (EvdeFen.Sql.ForeignKeyInfo[])importedKeyCache.Get(non).Payload)
                fks.Add(fk);
            }
          }
          if(fks != null)
          {
            return fks.n();
          }
        }
      }
      else if(type == CacheMetadataKind.ExportedKeys)
      {
        if(exportedKeyCache.ContainsKey(catalog_name))
        {
          return (EvdeFen.Sql.ForeignKeyInfo[])exportedKeyCache.Get(catalog_name).Payload;
        }
        else if(objectStates.functionState == CacheScope.Complete)
        {
          String key = null;
          ItemList<EvdeFen.Sql.ForeignKeyInfo> fks = null;
          if(!StringUtil2.ge(dbcschema))
          {
            if(StringUtil2.ge(dbccatalog))
            {
              key = BuildCacheKey(null, dbcschema, dbctable);
              key = key.Substring(1);
            }
          }
          else
          {
            key = BuildCacheKey(null, null, dbctable);
            key = key.Substring(2);
          }
          ItemEnumerator em = exportedKeyCache.GetKeyReader();
          while(em.lA())
          {
            String non = (String)em.lV();
            if(StringUtil2.k(non, key, false))
            {
              if(fks == null) fks = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
              foreach(EvdeFen.Sql.ForeignKeyInfo fk in (EvdeFen.Sql.ForeignKeyInfo[])exportedKeyCache.Get(non).Payload)
                fks.Add(fk);
            }
          }
          if(fks != null)
          {
            return fks.n();
          }
        }
      }
    }
    else
    {
      // The prefix is built once and shared by the imported and exported branches below. Without
      // the matching completion flag, nothing is scanned and null is returned.
      ItemList<EvdeFen.Sql.ForeignKeyInfo> fks = null;
      String key;
      if(!StringUtil2.ge(dbccatalog))
      {
        if(!StringUtil2.ge(dbcschema))
        {
          key = BuildCacheKey(dbccatalog, dbcschema, null);
          key = key.Substring(0, key.Length - 1);
        }
        else
        {
          key = BuildCacheKey(dbccatalog, null, null);
          key = key.Substring(0, key.Length - 2);
        }
      }
      else
      {
        key = BuildCacheKey(dbccatalog, null, null);
        key = key.Substring(0, key.Length - 3);
      }
      if(type == CacheMetadataKind.ImportedKeys && objectStates.procState == CacheScope.Complete)
      {
        ItemEnumerator em = importedKeyCache.GetKeyReader();
        while(em.lA())
        {
          String non = (String)em.lV();
          if(StringUtil2.w(non, key, false))
          {
            if(fks == null) fks = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
            foreach(EvdeFen.Sql.ForeignKeyInfo fk in (EvdeFen.Sql.ForeignKeyInfo[])importedKeyCache.Get(non).Payload)
              fks.Add(fk);
          }
        }
        if(fks != null)
        {
          return fks.n();
        }
      }
      else if(type == CacheMetadataKind.ExportedKeys && objectStates.functionState == CacheScope.Complete)
      {
        ItemEnumerator em = exportedKeyCache.GetKeyReader();
        while(em.lA())
        {
          String non = (String)em.lV();
          if(StringUtil2.w(non, key, false))
          {
            if(fks == null) fks = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
            foreach(EvdeFen.Sql.ForeignKeyInfo fk in (EvdeFen.Sql.ForeignKeyInfo[])exportedKeyCache.Get(non).Payload)
              fks.Add(fk);
          }
        }
        if(fks != null)
        {
          return fks.n();
        }
      }
    }
    return null;
  }

  // SaveMetaData
  public void CacheIndexes(String dbccatalog, String dbcschema, String dbctable, EvdeFen.Sql.IndexInfo[] indexes)
  {
    // An empty or null array is still saved, as an empty entry under the argument key. A table
    // stored with no indexes then reads back as an empty array instead of a miss.
    if(indexes == null || indexes.Length == 0)
    {
      String catalog_name = BuildCacheKey(ResolveCatalog(dbccatalog, null), ResolveSchema(dbcschema, null), dbctable);
      SaveIndexes(catalog_name, new EvdeFen.Sql.IndexInfo[0]);
      return;
    }
    // The catalog and schema in the key come from the first index when it names them, then from
    // the arguments, then from the connection.
    String dbcc = BuildCacheKey(ResolveCatalog(dbccatalog, indexes[0].GetCatalogName()), ResolveSchema(dbcschema, indexes[0].GetSchemaName()), dbctable);
    SaveIndexes(dbcc, indexes);
  }

  public void CachePrimaryKeys(String dbccatalog, String dbcschema, String dbctable, EvdeFen.Sql.PrimaryKeyInfo[] pks)
  {
    // Stores an empty result under the argument key, the same way CacheIndexes does.
    if(pks == null || pks.Length == 0)
    {
      String catalog_name = BuildCacheKey(ResolveCatalog(dbccatalog, null), ResolveSchema(dbcschema, null), dbctable);
      SavePrimaryKeys(catalog_name, new EvdeFen.Sql.PrimaryKeyInfo[0]);
      return;
    }
    // This call may cover several tables: it has no table name, or a null catalog or schema on a
    // connection that supports several. In that case rows are grouped by each row's own catalog,
    // schema and table, and each group is saved separately.
    if(dbctable == null || (dbccatalog == null && connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) || (dbcschema == null && connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)))
    {
      // For example, rows for DB.DBO.A, DB.DBO.B and DB.DBO.A again give two groups:
      // "DB\0DBO\0A\0" with two rows and "DB\0DBO\0B\0" with one. Names that differ only in case
      // land in the same group because BuildCacheKey uppercases.
      TypedHashtable<String, ItemList<EvdeFen.Sql.PrimaryKeyInfo>> tables = new TypedHashtable<String, ItemList<EvdeFen.Sql.PrimaryKeyInfo>>();
      for(int n = 0, l = pks.Length; n < l; n++)
      {
        EvdeFen.Sql.PrimaryKeyInfo pk = pks[n];
        String catalog_name = ResolveCatalog(dbccatalog, pk.GetCatalogName());
        String schema_name = ResolveSchema(dbcschema, pk.GetSchemaName());
        String table_name = pk.GetTableName();
        ItemList<EvdeFen.Sql.PrimaryKeyInfo> pks_vector;
        String catalog = BuildCacheKey(catalog_name, schema_name, table_name);
        if(tables.ContainsKey(catalog))
        {
          pks_vector = tables.Get(catalog);
        }
        else
        {
          pks_vector = new ItemList<EvdeFen.Sql.PrimaryKeyInfo>();
          tables.Put(catalog, pks_vector);
        }
        pks_vector.Add(pk);
      }
      ItemEnumerator em = tables.GetKeyReader();
      while(em.lA())
      {
        String non = (String)em.lV();
        ItemList<EvdeFen.Sql.PrimaryKeyInfo> pks_vector = tables.Get(non);
        SavePrimaryKeys(non, pks_vector.n());
      }
      // viewState is marked Complete only when the load had no table and no catalog or schema
      // narrowing it on a connection that supports several. That flag enables the scanning paths
      // in GetCachedPrimaryKeys.
      if(dbctable == null && (!connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) || dbccatalog == null) && (!connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) || dbcschema == null))
      {
        objectStates.viewState = CacheScope.Complete;
      }
    }
    else
    {
      // Single-table path: every row is stored under the first row's catalog and schema.
      String dbc = BuildCacheKey(ResolveCatalog(dbccatalog, pks[0].GetCatalogName()), ResolveSchema(dbcschema, pks[0].GetSchemaName()), dbctable);
      SavePrimaryKeys(dbc, pks);
    }
  }

  public void CacheForeignKeys(String dbccatalog, String dbcschema, String dbctable, int type, EvdeFen.Sql.ForeignKeyInfo[] fks)
  {
    // An empty or null array stores an empty entry, subject to the type rule in SaveForeignKeys.
    if(fks == null || fks.Length == 0)
    {
      String catalog_name = BuildCacheKey(ResolveCatalog(dbccatalog, null), ResolveSchema(dbcschema, null), dbctable);
      SaveForeignKeys(catalog_name, type, new EvdeFen.Sql.ForeignKeyInfo[0]);
      return;
    }
    if(dbctable == null || (dbccatalog == null && connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) || (dbcschema == null && connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)))
    {
      TypedHashtable<String, ItemList<EvdeFen.Sql.ForeignKeyInfo>> tables = new TypedHashtable<String, ItemList<EvdeFen.Sql.ForeignKeyInfo>>();
      for(int n = 0; n < fks.Length; n++)
      {
        EvdeFen.Sql.ForeignKeyInfo fk = fks[n];
        // Type 1 groups rows by the foreign-key side, the referencing table. Any other type groups
        // them by the primary-key side. SaveForeignKeys keeps only types 1 and 2.
        String catalog_name = ResolveCatalog(dbccatalog, type == 1 ? fk.GetFkCatalogName() : fk.GetPkCatalogName());
        String schema_name = ResolveSchema(dbcschema, type == 1 ? fk.GetFkSchemaName() : fk.GetPkSchemaName());
        String table_name = type == 1 ? fk.GetFkTableName() : fk.GetPkTableName();
        ItemList<EvdeFen.Sql.ForeignKeyInfo> fks_vector;
        String catalog = BuildCacheKey(catalog_name, schema_name, table_name);
        if(tables.ContainsKey(catalog))
        {
          fks_vector = tables.Get(catalog);
        }
        else
        {
          fks_vector = new ItemList<EvdeFen.Sql.ForeignKeyInfo>();
          tables.Put(catalog, fks_vector);
        }
        fks_vector.Add(fk);
      }
      ItemEnumerator em = tables.GetKeyReader();
      while(em.lA())
      {
        String non = (String)em.lV();
        ItemList<EvdeFen.Sql.ForeignKeyInfo> fks_vector = tables.Get(non);
        SaveForeignKeys(non, type, fks_vector.n());
      }
      // A whole-scope load sets procState for type 1 or functionState for type 2. These flags gate
      // the scans in GetCachedForeignKeys.
      if(dbctable == null && (!connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) || dbccatalog == null) && (!connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) || dbcschema == null))
      {
        if(type == 1)
        {
          objectStates.procState = CacheScope.Complete;
        }
        else
        {
          if(type == 2)
          {
            objectStates.functionState = CacheScope.Complete;
          }
        }
      }
    }
    else
    {
      // Single-table path: the key's catalog and schema come from the first row, on the side
      // chosen by type.
      String dbc = BuildCacheKey(ResolveCatalog(dbccatalog, type == 1 ? fks[0].GetFkCatalogName() : fks[0].GetPkCatalogName()), ResolveSchema(dbcschema, type == 1 ? fks[0].GetFkSchemaName() : fks[0].GetPkSchemaName()), dbctable);
      SaveForeignKeys(dbc, type, fks);
    }
  }

  public void CacheColumns(String dbccatalog, String dbcschema, String dbctable, EvdeFen.Sql.ColumnInfo[] columns)
  {
    // Empty results are stored as an empty entry and return before the full-load check at the end.
    if(columns == null || columns.Length == 0)
    {
      String dbc = BuildCacheKey(ResolveCatalog(dbccatalog, null), ResolveSchema(dbcschema, null), dbctable);
      SaveColumns(dbc, new EvdeFen.Sql.ColumnInfo[0]);
      return;
    }
    // Uses the same multi-table grouping as CachePrimaryKeys, but no completion flag is set for
    // columns.
    if(dbctable == null || (dbccatalog == null && connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) || (dbcschema == null && connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)))
    {
      TypedHashtable<String, ItemList<EvdeFen.Sql.ColumnInfo>> tables = new TypedHashtable<String, ItemList<EvdeFen.Sql.ColumnInfo>>();
      for(int n = 0, l = columns != null ? columns.Length : 0; n < l; n++)
      {
        EvdeFen.Sql.ColumnInfo column = columns[n];
        String catalog_name = ResolveCatalog(dbccatalog, column.GetCatalogName());
        String schema_name = ResolveSchema(dbcschema, column.GetSchemaName());
        String table_name = column.GetTableName();
        ItemList<EvdeFen.Sql.ColumnInfo> columns_vector;
        String catalog = BuildCacheKey(catalog_name, schema_name, table_name);
        if(tables.ContainsKey(catalog))
        {
          columns_vector = tables.Get(catalog);
        }
        else
        {
          columns_vector = new ItemList<EvdeFen.Sql.ColumnInfo>();
          tables.Put(catalog, columns_vector);
        }
        columns_vector.Add(column);
      }
      ItemEnumerator em = tables.GetKeyReader();
      while(em.lA())
      {
        String non = (String)em.lV();
        ItemList<EvdeFen.Sql.ColumnInfo> columns_vector = tables.Get(non);
        SaveColumns(non, columns_vector.n());
      }
    }
    else
    {
      String dbc = BuildCacheKey(ResolveCatalog(dbccatalog, columns[0].GetCatalogName()), ResolveSchema(dbcschema, columns[0].GetSchemaName()), dbctable);
      SaveColumns(dbc, columns);
    }
    // Runs after either storing path. The option value is cast to a string array and passed with
    // "Columns" to StringUtil2.ck; a result above -1 sets fullColumnsLoaded. Only ResetCaches sets
    // it back to false.
    if(StringUtil2.ck((String[])connection.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Columns") > -1)
      fullColumnsLoaded = true;
  }

  public void CacheProcedureParameters(String dbccatalog, String dbcschema, String dbctype, EvdeFen.Sql.SpParameterInfo[] parameters)
  {
    // An empty or null array stores an empty entry under the argument key. Otherwise the key takes
    // its catalog and schema from the first parameter when it names them.
    if(parameters == null || parameters.Length == 0)
    {
      String dbc = BuildCacheKey(ResolveCatalog(dbccatalog, null), ResolveSchema(dbcschema, null), dbctype);
      SaveParameters(dbc, new EvdeFen.Sql.SpParameterInfo[0]);
      return;
    }
    String dbc2 = BuildCacheKey(ResolveCatalog(dbccatalog, parameters[0].GetCatalogName()), ResolveSchema(dbcschema, parameters[0].GetSchemaName()), dbctype);
    SaveParameters(dbc2, parameters);
  }

  // METADATA STATUS
  public void SetStatus(CacheMetadataKind type, String dbccatalog, String dbcschema, String[] tables, CacheScope newstatus)
  {
    // Routes a status change by kind: the catalog list, one or all catalogs, tables, or
    // procedures. Any other kind is ignored.
    switch(type)
    {
    case CacheMetadataKind.Catalogs: InitializationStatus(newstatus); break;
    case CacheMetadataKind.Schemas: CatalogStatus(dbccatalog, newstatus); break;
    case CacheMetadataKind.Tables: SetEntryState(dbccatalog, dbcschema, tables, newstatus); break;
    case CacheMetadataKind.Procedures: StoredProcedureStatus(dbccatalog, dbcschema, newstatus); break;
    default: break;
    }
  }

  public void ResetCaches()
  {
    // The check runs under the CatalogManager lock. When the manager reports expiry, the manager
    // and the index, column and parameter stores are rebuilt, while the primary and foreign key
    // stores are kept. The ObjectStates field is replaced on every call.
    lock(GetLockTarget(CacheMetadataKind.Catalogs, null, null, null))
    {
      if(catalogManager.IsExpired(timeout))
      {
        catalogManager = new CatalogManager(connection, new ObjectStates());
        indexCache = new TypedHashtable<String, ExpiringValue>();
        columnCache = new TypedHashtable<String, ExpiringValue>();
        parameterCache = new TypedHashtable<String, ExpiringValue>();
        fullColumnsLoaded = false;
      }
      objectStates = new ObjectStates();
    }
  }

  // ISCACHED
  public bool IsCached(CacheMetadataKind type, String dbccatalog, String dbcschema, String table)
  {
    // For listing kinds, returns what CatalogManager.IsExpired reports. For per-object kinds,
    // returns true on the first matching entry whose IsExpired is true, and false when no entry
    // matches.
    if(type == CacheMetadataKind.Catalogs || type == CacheMetadataKind.Schemas || type == CacheMetadataKind.Tables || type == CacheMetadataKind.Views || type == CacheMetadataKind.Procedures)
    {
      return catalogManager.IsExpired(timeout);
    }
    else
    {
      if(table != null)
      {
        if(dbccatalog != null)
        {
          // Only the schema needs a default on this path, because the catalog is already non-null.
          String dbcs = dbcschema == null ? Schema : dbcschema;
          String dbct = BuildCacheKey(dbccatalog, dbcs, table);
          if(type == CacheMetadataKind.Columns)
          {
            if(columnCache.ContainsKey(dbct))
              return columnCache.Get(dbct).IsExpired(timeout);
          }
          else if(type == CacheMetadataKind.Indexes)
          {
            if(indexCache.ContainsKey(dbct))
              return indexCache.Get(dbct).IsExpired(timeout);
          }
          else if(type == CacheMetadataKind.ProcedureParameters)
          {
            if(parameterCache.ContainsKey(dbct))
              return parameterCache.Get(dbct).IsExpired(timeout);
          }
          else if(type == CacheMetadataKind.PrimaryKeys)
          {
            if(primaryKeyCache.ContainsKey(dbct))
              return primaryKeyCache.Get(dbct).IsExpired(timeout);
          }
          else if(type == CacheMetadataKind.ImportedKeys)
          {
            if(importedKeyCache.ContainsKey(dbct))
              return importedKeyCache.Get(dbct).IsExpired(timeout);
          }
          else if(type == CacheMetadataKind.ExportedKeys)
          {
            if(exportedKeyCache.ContainsKey(dbct))
              return exportedKeyCache.Get(dbct).IsExpired(timeout);
          }
        }
        else
        {
          // The probe is the key with an empty catalog slot, passed to StringHelper.Y with the
          // number of empty leading slots. (null, null, "T") gives "\0\0T\0" with 2, and (null,
          // "dbo", "T") gives "\0DBO\0T\0" with 1.
          String wildcard;
          if(dbcschema == null)
          {
            wildcard = BuildCacheKey(null, null, table);
            wildcard = StringHelper.Y(wildcard, 2);
          }
          else
          {
            wildcard = BuildCacheKey(null, dbcschema, table);
            wildcard = StringHelper.Y(wildcard, 1);
          }
          if(type == CacheMetadataKind.Columns)
          {
            ItemEnumerator em = columnCache.GetKeyReader();
            while(em.lA())
            {
              String non = (String)em.lV();
              if(StringUtil2.k(non, wildcard, false) && columnCache.Get(non).IsExpired(timeout))
                return true;
            }
          }
          else if(type == CacheMetadataKind.Indexes)
          {
            ItemEnumerator em = indexCache.GetKeyReader();
            while(em.lA())
            {
              String non = (String)em.lV();
              if(StringUtil2.k(non, wildcard, false) && indexCache.Get(non).IsExpired(timeout))
                return true;
            }
          }
          else if(type == CacheMetadataKind.ProcedureParameters)
          {
            ItemEnumerator em = parameterCache.GetKeyReader();
            while(em.lA())
            {
              String non = (String)em.lV();
              if(StringUtil2.k(non, wildcard, false) && parameterCache.Get(non).IsExpired(timeout))
                return true;
            }
          }
          else if(type == CacheMetadataKind.PrimaryKeys)
          {
            ItemEnumerator em = primaryKeyCache.GetKeyReader();
            while(em.lA())
            {
              String non = (String)em.lV();
              if(StringUtil2.k(non, wildcard, false) && primaryKeyCache.Get(non).IsExpired(timeout))
                return true;
            }
          }
          else if(type == CacheMetadataKind.ImportedKeys)
          {
            ItemEnumerator em = importedKeyCache.GetKeyReader();
            while(em.lA())
            {
              String non = (String)em.lV();
              if(StringUtil2.k(non, wildcard, false) && importedKeyCache.Get(non).IsExpired(timeout))
                return true;
            }
          }
          else if(type == CacheMetadataKind.ExportedKeys)
          {
            ItemEnumerator em = exportedKeyCache.GetKeyReader();
            while(em.lA())
            {
              String non = (String)em.lV();
              if(StringUtil2.k(non, wildcard, false) && exportedKeyCache.Get(non).IsExpired(timeout))
                return true;
            }
          }
        }
      }
      else
      {
        String wildcard;
        // Builds the same prefix probes as GetCachedColumns, but here a null check picks the trim
        // rather than StringUtil2.ge. Stored keys are then tested with StringUtil2.w.
        if(dbccatalog != null)
        {
          if(dbcschema != null)
          {
            wildcard = BuildCacheKey(dbccatalog, dbcschema, null);
            wildcard = wildcard.Substring(0, wildcard.Length - 1);
          }
          else
          {
            wildcard = BuildCacheKey(dbccatalog, null, null);
            wildcard = wildcard.Substring(0, wildcard.Length - 2);
          }
        }
        else
        {
          wildcard = BuildCacheKey(dbccatalog, null, null);
          wildcard = wildcard.Substring(0, wildcard.Length - 3);
        }
        if(type == CacheMetadataKind.Columns)
        {
          ItemEnumerator em = columnCache.GetKeyReader();
          while(em.lA())
          {
            String non = (String)em.lV();
            if(StringUtil2.w(non, wildcard, false) && columnCache.Get(non).IsExpired(timeout))
              return true;
          }
        }
        else if(type == CacheMetadataKind.Indexes)
        {
          ItemEnumerator em = indexCache.GetKeyReader();
          while(em.lA())
          {
            String non = (String)em.lV();
            if(StringUtil2.w(non, wildcard, false) && indexCache.Get(non).IsExpired(timeout))
              return true;
          }
        }
        else if(type == CacheMetadataKind.ProcedureParameters)
        {
          ItemEnumerator em = parameterCache.GetKeyReader();
          while(em.lA())
          {
            String non = (String)em.lV();
            if(StringUtil2.w(non, wildcard, false) && parameterCache.Get(non).IsExpired(timeout))
              return true;
          }
        }
        else if(type == CacheMetadataKind.PrimaryKeys)
        {
          ItemEnumerator em = primaryKeyCache.GetKeyReader();
          while(em.lA())
          {
            String non = (String)em.lV();
            if(StringUtil2.w(non, wildcard, false) && primaryKeyCache.Get(non).IsExpired(timeout))
              return true;
          }
        }
        else if(type == CacheMetadataKind.ImportedKeys)
        {
          ItemEnumerator em = importedKeyCache.GetKeyReader();
          while(em.lA())
          {
            String non = (String)em.lV();
            if(StringUtil2.w(non, wildcard, false) && importedKeyCache.Get(non).IsExpired(timeout))
              return true;
          }
        }
        else if(type == CacheMetadataKind.ExportedKeys)
        {
          ItemEnumerator em = exportedKeyCache.GetKeyReader();
          while(em.lA())
          {
            String non = (String)em.lV();
            if(StringUtil2.w(non, wildcard, false) && exportedKeyCache.Get(non).IsExpired(timeout))
              return true;
          }
        }
      }
    }
    return false;
  }

  // RESET
  public void RemoveCached(CacheMetadataKind type, String catalog, String schema, String table)
  {
    // Names are first normalized by GetLoadResetNames. Listing kinds go to
    // CatalogManager.ApplyChange and also replace ObjectStates, dropping every completion flag.
    // Per-object kinds remove one exact key.
    String[] names = GetLoadResetNames(type, catalog, schema, table);
    Object lock_object;
    switch(type)
    {
    case CacheMetadataKind.Catalogs:
    case CacheMetadataKind.Schemas:
    case CacheMetadataKind.Tables:
    case CacheMetadataKind.Procedures:
      lock_object = GetLockTarget(type, catalog, schema, table);
      lock(lock_object)
      {
        catalogManager.ApplyChange(type, names[0], names[1], names[2]);
        objectStates = new ObjectStates();
      }
      break;
    case CacheMetadataKind.Columns:
      // The first check skips the lock when nothing is stored. The check is repeated under the
      // lock because another thread may remove the entry in between. The key is taken out of a
      // clone and the field then points at that clone, so code already enumerating the old table
      // never sees it change.
      String dbct_l = BuildCacheKey(names[0], names[1], names[2]);
      if(!columnCache.ContainsKey(dbct_l))
        break;
      lock_object = GetLockTarget(type, catalog, schema, table);
      lock(lock_object)
      {
      if(columnCache.ContainsKey(dbct_l))
      {
        TypedHashtable<String, ExpiringValue> hash = (TypedHashtable<String, ExpiringValue>)columnCache.Clone();
        hash.Take(dbct_l);
        columnCache = hash;
      }
      }
      break;
    case CacheMetadataKind.Indexes:
      String dbct_i = BuildCacheKey(names[0], names[1], names[2]);
      if(!indexCache.ContainsKey(dbct_i))
        break;
      lock_object = GetLockTarget(type, catalog, schema, table);
      lock(lock_object)
      {
      if(indexCache.ContainsKey(dbct_i))
      {
        TypedHashtable<String, ExpiringValue> hash = (TypedHashtable<String, ExpiringValue>)indexCache.Clone();
        hash.Take(dbct_i);
        indexCache = hash;
      }
      }
      break;
    case CacheMetadataKind.ProcedureParameters:
      String dbct_p = BuildCacheKey(names[0], names[1], names[2]);
      if(!parameterCache.ContainsKey(dbct_p))
        break;
      lock_object = GetLockTarget(type, catalog, schema, table);
      lock(lock_object)
      {
      if(parameterCache.ContainsKey(dbct_p))
      {
        TypedHashtable<String, ExpiringValue> hash = (TypedHashtable<String, ExpiringValue>)parameterCache.Clone();
        hash.Take(dbct_p);
        parameterCache = hash;
      }
      }
      break;
    case CacheMetadataKind.PrimaryKeys:
      String dbct_k = BuildCacheKey(names[0], names[1], names[2]);
      if(!primaryKeyCache.ContainsKey(dbct_k))
        break;
      lock_object = GetLockTarget(type, catalog, schema, table);
      lock(lock_object)
      {
      if(primaryKeyCache.ContainsKey(dbct_k))
      {
        TypedHashtable<String, ExpiringValue> hash = (TypedHashtable<String, ExpiringValue>)primaryKeyCache.Clone();
        hash.Take(dbct_k);
        primaryKeyCache = hash;
      }
      }
      break;
    case CacheMetadataKind.ImportedKeys:
      String dbct_k2 = BuildCacheKey(names[0], names[1], names[2]);
      if(!importedKeyCache.ContainsKey(dbct_k2))
        break;
      lock_object = GetLockTarget(type, catalog, schema, table);
      lock(lock_object)
      {
      if(importedKeyCache.ContainsKey(dbct_k2))
      {
        TypedHashtable<String, ExpiringValue> hash = (TypedHashtable<String, ExpiringValue>)importedKeyCache.Clone();
        hash.Take(dbct_k2);
        importedKeyCache = hash;
      }
      }
      break;
    case CacheMetadataKind.ExportedKeys:
      String dbct_k3 = BuildCacheKey(names[0], names[1], names[2]);
      if(!exportedKeyCache.ContainsKey(dbct_k3))
        break;
      lock_object = GetLockTarget(type, catalog, schema, table);
      lock(lock_object)
      {
      if(exportedKeyCache.ContainsKey(dbct_k3))
      {
        TypedHashtable<String, ExpiringValue> hash = (TypedHashtable<String, ExpiringValue>)exportedKeyCache.Clone();
        hash.Take(dbct_k3);
        exportedKeyCache = hash;
      }
      }
      break;
    default:
      break;
    }
  }

  public void ClearStore()
  {
    // Only the CatalogManager's load tick is reset; the per-object stores are left as they are.
    catalogManager.ResetLoadTick();
  }

  public Object GetSyncLock(CacheMetadataKind type, String catalog, String schema, String table)
  {
    // Rows always share one lock. Other kinds get one lock per normalized key, so (Columns, null,
    // null, "orders") and (Columns, "DB", "DBO", "Orders") share "DB\0DBO\0ORDERS\0" when the
    // connection's catalog is DB and its schema is DBO.
    if(type == CacheMetadataKind.Rows)
    {
      return m_RowsLock;
    }
    else
    {
      String[] names = GetLoadResetNames(type, catalog, schema, table);
      String catalog_name = BuildCacheKey(names[0], names[1], names[2]);
      // The first check avoids taking the lock once the object exists. The second check, under the
      // lock, stops two first callers from installing different objects.
      if(!m_RowsLockHash.ContainsKey(catalog_name))
      {
        lock(m_RowsLockHash)
        {
          if(!m_RowsLockHash.ContainsKey(catalog_name))
            m_RowsLockHash.Put(catalog_name, new Object());
        }
      }
      return m_RowsLockHash.Get(catalog_name);
    }
  }
  public Object GetLockTarget(CacheMetadataKind type, String catalog, String schema, String table)
  {
    // Every kind and name maps to the current CatalogManager instance.
    return catalogManager;
  }

  public void SetTableStatus(CacheMetadataKind type, CacheScope newstatus)
  {
    // Only the Tables kind writes loadState; other kinds are ignored.
    if(type == CacheMetadataKind.Tables)
    {
      objectStates.loadState = newstatus;
    }
  }

  public void IncrementUse()
  {
    useCount++;
  }

  public void DecrementUse()
  {
    useCount--;
  }

  // PRIVATE METHODS - save metadata
  private void SaveColumns(String key, EvdeFen.Sql.ColumnInfo[] columns)
  {
    // Each save replaces any entry under the same key with a new one stamped with the current
    // time, which restarts its expiry. The other save methods follow the same pattern.
    ExpiringValue cache = new ExpiringValue();
    cache.Payload = columns;
    cache.CreatedAt = SystemHelpers.NowUnixMillis();
    columnCache.Put(key, cache);
  }
  private void SaveIndexes(String key, EvdeFen.Sql.IndexInfo[] indexes)
  {
    ExpiringValue cache = new ExpiringValue();
    cache.Payload = indexes;
    cache.CreatedAt = SystemHelpers.NowUnixMillis();
    indexCache.Put(key, cache);
  }
  private void SaveParameters(String key, EvdeFen.Sql.SpParameterInfo[] parameters)
  {
    ExpiringValue cache = new ExpiringValue();
    cache.Payload = parameters;
    cache.CreatedAt = SystemHelpers.NowUnixMillis();
    parameterCache.Put(key, cache);
  }
  private void SavePrimaryKeys(String key, EvdeFen.Sql.PrimaryKeyInfo[] primaryKeys)
  {
    ExpiringValue cache = new ExpiringValue();
    cache.Payload = primaryKeys;
    cache.CreatedAt = SystemHelpers.NowUnixMillis();
    primaryKeyCache.Put(key, cache);
  }
  private void SaveForeignKeys(String key, int type, EvdeFen.Sql.ForeignKeyInfo[] fks)
  {
    ExpiringValue cache = new ExpiringValue();
    cache.Payload = fks;
    cache.CreatedAt = SystemHelpers.NowUnixMillis();
    // Type 1 goes to the imported store and type 2 to the exported store; any other value stores
    // nothing.
    if(type == 1)
    {
      importedKeyCache.Put(key, cache);
    }
    else if(type == 2)
    {
      exportedKeyCache.Put(key, cache);
    }
  }

  // PRIVATE METHODS - set metadata status
  private void InitializationStatus(CacheScope status)
  {
    // The status changes only while the catalog list is not Complete; once Complete, it stays that
    // way whatever is passed.
    if(catalogManager.state != CacheScope.Complete)
      catalogManager.state = status;
  }

  private void CatalogStatus(String catalog, CacheScope status)
  {
    // A null catalog applies the status to every cached catalog, and a named catalog that is not
    // cached is skipped. Catalogs already Complete are never changed.
    if(catalog == null)
    {
      ItemList<CatalogNode> catalogs = catalogManager.GetAllCatalogs();
      for(int n = 0; n < catalogs.CM(); n++)
      {
        CatalogNode c = catalogs.hx(n);
        if(c.state != CacheScope.Complete)
          c.state = status;
      }
    }
    else
    {
      CatalogNode c = catalogManager.FindCatalog(catalog);
      if(c != null)
        if(c.state != CacheScope.Complete)
          c.state = status;
    }
  }

  public void SetEntryState(String catalog, String schema, String[] tables, CacheScope status)
  {
    // The table status goes to CatalogNode.RequestLoad for one catalog or, when the catalog is
    // null, for every cached one. An uncached catalog name does nothing.
    if(catalog == null)
    {
      ItemList<CatalogNode> catalogs = catalogManager.GetAllCatalogs();
      for(int n = 0; n < catalogs.CM(); n++)
      {
        CatalogNode catal = catalogs.hx(n);
        catal.RequestLoad(schema, tables, status);
      }
    }
    else
    {
      CatalogNode catal = catalogManager.FindCatalog(catalog);
      if(catal != null)
      {
        catal.RequestLoad(schema, tables, status);
      }
    }
  }

  private void StoredProcedureStatus(String catalog, String schema, CacheScope status)
  {
    // The procedure status goes to CatalogNode.SetStateFor for the schema, across every cached
    // catalog when none is named.
    if(catalog == null)
    {
      ItemList<CatalogNode> catalogs = catalogManager.GetAllCatalogs();
      for(int n = 0; n < catalogs.CM(); n++)
      {
        CatalogNode catal = catalogs.hx(n);
        catal.SetStateFor(schema, status);
      }
    }
    else
    {
      CatalogNode catal = catalogManager.FindCatalog(catalog);
      if(catal != null)
        catal.SetStateFor(schema, status);
    }
  }

  private String ResolveCatalog(String dbccatalog, String name)
  {
    // Prefers the entry's own name. If StringUtil2.ge holds for it, the argument is used, and if
    // ge holds for that as well, the connection catalog. For example, an entry catalog "sales"
    // wins over an argument "hr". ResolveSchema below applies the same order with Schema.
    String r = name;
    if(StringUtil2.ge(name)) r = dbccatalog;
    if(StringUtil2.ge(r)) r = Catalog;
    return r;
  }

  private String ResolveSchema(String dbcschema, String name)
  {
    String r = name;
    if(StringUtil2.ge(name)) r = dbcschema;
    if(StringUtil2.ge(r)) r = Schema;
    return r;
  }

  private String[] GetLoadResetNames(CacheMetadataKind type, String catalog, String schema, String table)
  {
    // Clears the parts a kind does not key on and fills missing higher parts from the connection.
    // Catalogs keep nothing, Schemas keep the catalog, Tables and Procedures keep catalog and
    // schema, and other kinds keep all three. For example, (Tables, null, "hr", "T") gives
    // {Catalog, "hr", null}.
    switch(type)
    {
    case CacheMetadataKind.Catalogs:
      table = null;
      schema = null;
      catalog = null;
      break;
    case CacheMetadataKind.Schemas:
      catalog = catalog != null ? catalog : Catalog;
      table = null;
      schema = null;
      break;
    case CacheMetadataKind.Tables:
    case CacheMetadataKind.Procedures:
      catalog = catalog != null ? catalog : Catalog;
      schema = schema != null ? schema : Schema;
      table = null;
      break;
    default:
      catalog = catalog != null ? catalog : Catalog;
      schema = schema != null ? schema : Schema;
      break;
    }
    return new String[]{catalog, schema, table};
  }
}

}
