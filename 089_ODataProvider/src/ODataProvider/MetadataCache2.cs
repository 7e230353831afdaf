/*
 * Caches database metadata for one connection. Catalogs, schemas, tables, procedures and functions
 * go into a CacheStore. Columns, indexes, procedure and function parameters, primary keys and
 * exported and imported foreign keys each sit in a map keyed by BuildCacheKey. Add methods resolve
 * missing catalog and schema names from the object, then the caller, then the connection defaults,
 * and store the array in a CacheEntry. Get methods apply defaults and read one key, or scan every
 * key against a prefix or tail cut from a key. HasValidEntry and InvalidateEntries use the same
 * keys, and ForkWith lets several caches share their two lock objects.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    internal sealed class MetadataCache2
    {
        /// <summary>
        /// Read from the connection in both constructors. Substituted for missing catalog and
        /// schema names, so keys built with and without explicit names for the same object can
        /// coincide.
        /// </summary>
        private string defaultSchema;
        private string defaultCatalog;
        /// <summary>
        /// Built from options in the constructor. It is the only place that catalogs, schemas,
        /// tables, procedures and functions are written to or read from; the maps below never hold
        /// them.
        /// </summary>
        private CacheStore store;
        /// <summary>
        /// Returned by GetEntryLock for CacheKind.ExternalLock. ForkWith hands this same object to
        /// the new cache, so a cache and its forks lock on one object.
        /// </summary>
        private object externalLock = new object();
        /// <summary>
        /// Returned by GetSharedLock whatever its arguments and taken by InvalidateEntries. Like
        /// externalLock, it is passed to each fork.
        /// </summary>
        private object sharedLock = new object();
        /// <summary>
        /// One lock object per normalized name key, created on first request by GetEntryLock. The
        /// kind is not part of the key, so column and index requests for the same table receive the
        /// same object.
        /// </summary>
        private KeyValueMap<string, object> entryLocks = new KeyValueMap<string, object>();
        /// <summary>
        /// This and the next six maps go from a BuildCacheKey key to a CacheEntry whose Payload is
        /// the array for one table, procedure or function. An empty array is stored when a fetch
        /// returned nothing, which Get methods hand back instead of null.
        /// </summary>
        private KeyValueMap<string, CacheEntry> indexes = new KeyValueMap<string, CacheEntry>();
        private KeyValueMap<string, CacheEntry> columns = new KeyValueMap<string, CacheEntry>();
        private KeyValueMap<string, CacheEntry> procedureParameters = new KeyValueMap<string, CacheEntry>();
        private KeyValueMap<string, CacheEntry> functionParameters = new KeyValueMap<string, CacheEntry>();
        private KeyValueMap<string, CacheEntry> primaryKeys = new KeyValueMap<string, CacheEntry>();
        private KeyValueMap<string, CacheEntry> exportedForeignKeys = new KeyValueMap<string, CacheEntry>();
        private KeyValueMap<string, CacheEntry> importedForeignKeys = new KeyValueMap<string, CacheEntry>();
        /// <summary>
        /// Set to true by AddColumns when options.a lists Columns and the fetch was not empty.
        /// Nothing in this class sets it back to false, and ClearAll leaves it alone.
        /// </summary>
        private bool hasAllColumns;
        private MetadataCacheOptions options;
        /// <summary>
        /// Starts at 1 in both constructors; AddRef and ReleaseRef move it by one.
        /// </summary>
        private int refCount;
        /// <summary>
        /// Handed to store.Q and to every entry's IsExpired in HasValidEntry, so entries are judged
        /// against the version this cache was created with.
        /// </summary>
        private int openVersion;
        /// <summary>
        /// Takes the default names and metadata options from the connection, then builds the store
        /// from options. The lock objects stay the fresh ones from the field initializers. If
        /// QueryFullMetadata holds something other than a string array, the cast throws
        /// InvalidCastException; null passes through.
        /// </summary>
        public MetadataCache2(ODataConnection2 _cxn, int _openVersion)
        {
            defaultCatalog = _cxn.GetCatalogName();
            defaultSchema = _cxn.GetSchemaName();
            openVersion = _openVersion;
            refCount = 1;
            options = new MetadataCacheOptions();
            options.s = _cxn.GetTableTypeExtension();
            options.a = (string[]) _cxn.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata);
            options.w = _cxn.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
            options.I = _cxn.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
            store = new CacheStore(options);
        }

        /// <summary>
        /// Performs the same setup as the public constructor, then overwrites both lock fields with
        /// the objects passed in. The result has its own store, maps and options but locks on the
        /// same objects as the cache it was forked from.
        /// </summary>
        private MetadataCache2(ODataConnection2 _cxn, int _openVersion, Object _lock, Object _userLock)
        {
            defaultCatalog = _cxn.GetCatalogName();
            defaultSchema = _cxn.GetSchemaName();
            openVersion = _openVersion;
            refCount = 1;
            options = new MetadataCacheOptions();
            options.s = _cxn.GetTableTypeExtension();
            options.a = (string[]) _cxn.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata);
            options.w = _cxn.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
            options.I = _cxn.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
            store = new CacheStore(options);
            externalLock = _lock;
            sharedLock = _userLock;
        }

        /// <summary>
        /// Makes a cache for another connection or open version that starts empty but shares
        /// externalLock and sharedLock with this one. The new cache's refCount starts at 1 and this
        /// cache's count is not changed.
        /// </summary>
        public MetadataCache2 ForkWith(ODataConnection2 _cxn, int _openVersion)
        {
            return new MetadataCache2(_cxn, _openVersion, externalLock, sharedLock);
        }

        /// <summary>
        /// Null becomes an empty string; any other input is upper-cased with the current culture,
        /// as string.ToUpper() does.
        /// </summary>
        public static string ToUpperSafe(string input)
        {
            if (input != null)
                return input.ToUpper();

            return "";
        }

        /// <summary>
        /// Appends a NUL character after each of the three names, leaving a segment empty for a
        /// null name, then upper-cases the whole key so lookups ignore case. For example, ("Sales",
        /// "dbo", "Orders") gives SALES NUL DBO NUL ORDERS NUL, and (null, null, null) gives three
        /// NULs. A null name and an empty name produce the same segment. As long as names contain
        /// no NUL, every key has exactly three, which the prefix and tail cuts elsewhere depend on.
        /// </summary>
        public static string BuildCacheKey(string _catalogName, string _schemaName, string _tableOrSpName)
        {
            String key = null;
            if (_catalogName != null)
            {
                if (_schemaName != null)
                {
                    if (_tableOrSpName != null)
                        key = _catalogName + "\0" + _schemaName + "\0" + _tableOrSpName + "\0";
                    else
                        key = _catalogName + "\0" + _schemaName + "\0\0";
                }
                else
                {
                    if (_tableOrSpName != null)
                        key = _catalogName + "\0\0" + _tableOrSpName + "\0";
                    else
                        key = _catalogName + "\0\0\0";
                }
            }
            else
            {
                if (_schemaName != null)
                {
                    if (_tableOrSpName != null)
                        key = "\0" + _schemaName + "\0" + _tableOrSpName + "\0";
                    else
                        key = "\0" + _schemaName + "\0\0";
                }
                else
                {
                    if (_tableOrSpName != null)
                        key = "\0\0" + _tableOrSpName + "\0";
                    else
                        key = "\0\0\0";
                }
            }

            // Culture-sensitive upper-casing of the whole key, so orders and ORDERS collide, and a
            // name whose upper case differs by culture can map to different keys on different
            // threads' cultures.
            return key.ToUpper();
        }

        /// <summary>
        /// Stores each catalog under its own name in the Catalogs part of the store, wrapped in a
        /// global::CacheEntry built with options. A null array throws NullReferenceException at
        /// Length.
        /// </summary>
        public void AddCatalogs(CatalogInfo[] _catalogs)
        {
            for (int i = 0; i < _catalogs.Length; i++)
                store.W(CacheKind.Catalogs, _catalogs[i].GetCatalogName(), null, null, new global::CacheEntry(_catalogs[i], options));
        }

        /// <summary>
        /// Asks the store with every filter null and casts each item to CatalogInfo. Returns null
        /// when the store gives back no list, which callers must distinguish from an empty array.
        /// </summary>
        public CatalogInfo[] GetCatalogs()
        {
            ItemList2<object> cache = store.m(CacheKind.Catalogs, null, null, null, null);
            if (cache != null)
            {
                CatalogInfo[] infos = new CatalogInfo[cache.Ux()];

                for (int i = 0; i < infos.Length; i++)
                    infos[i] = (CatalogInfo) cache.VI(i);

                return infos;
            }
            return null;
        }

        /// <summary>
        /// Each schema's catalog is resolved from its own catalog name, then the argument, then
        /// defaultCatalog. The schema name goes in the last name position of store.W, where tables
        /// put the table name, and the middle position stays null.
        /// </summary>
        public void AddSchemas(string _catalogName, SchemaInfo[] _schemas)
        {
            for (int i = 0; i < _schemas.Length; i++)
            {
                SchemaInfo si = _schemas[i];
                String catalogName = ResolveCatalogName(_catalogName, si.GetCatalogName());
                String schemaName = (String)si.GetSchemaName();
                store.W(CacheKind.Schemas, catalogName, null, schemaName, si);
            }
        }

        /// <summary>
        /// Unlike the table, procedure and function getters, this passes _catalogName to the store
        /// as given, without substituting defaultCatalog.
        /// </summary>
        public SchemaInfo[] GetSchemas(string _catalogName)
        {
            ItemList2<object> cache = store.m(CacheKind.Schemas, _catalogName, null, null, null);
            if (cache != null)
            {
                SchemaInfo[] infos = new SchemaInfo[cache.Ux()];

                for (int i = 0; i < infos.Length; i++)
                    infos[i] = (SchemaInfo) cache.VI(i);

                return infos;
            }
            return null;
        }

        /// <summary>
        /// Catalog and schema are resolved per table from the table's own names before the
        /// arguments. One call can therefore spread tables over several catalog and schema slots
        /// even when the arguments name only one.
        /// </summary>
        public void AddTables(string _catalogName, string _schemaName, TableInfo[] _tables)
        {
            for (int i = 0; i < _tables.Length; i++)
            {
                TableInfo ti = _tables[i];
                String catalogName = ResolveCatalogName(_catalogName, ti.GetCatalogName());
                String schemaName = (String) this.ResolveSchemaName(_schemaName, ti.GetSchemaName());
                String name = (String)ti.GetTableName();
                store.W(CacheKind.Tables, catalogName, schemaName, name, ti);
            }
        }

        /// <summary>
        /// When options.I (SupportsMultipleCatalogs) is false, the caller's catalog is replaced by
        /// defaultCatalog even if non-null; options.w does the same for the schema. The store's
        /// list is then filtered again by table type with StringUtil.TA, and the filter is skipped
        /// when _types is null.
        /// </summary>
        public TableInfo[] GetTables(string _catalogName, string _schemaName, string _tableName, string[] _types)
        {
            if (!options.I)
                _catalogName = defaultCatalog;
            if (!options.w)
                _schemaName = defaultSchema;

            ItemList2<object> cache = store.m(CacheKind.Tables, _catalogName, _schemaName, _tableName, _types);
            if (cache != null)
            {
                ItemList2<TableInfo> al = new ItemList2<TableInfo>(cache.Ux());

                for (int i = 0; i < cache.Ux(); i++)
                {
                    TableInfo info = (TableInfo) cache.VI(i);
                    if (_types == null || StringUtil.TA(_types, info.GetTableType()))
                        al.Add(info);
                }

                // Returns whatever array H builds from the filtered list; the null return below is
                // only for the case where the store returned no list at all.
                return al.H();
            }
            return null;
        }

        /// <summary>
        /// Resolves names as AddTables does and stores under CacheKind.Sps with the procedure name
        /// in the last position.
        /// </summary>
        public void AddProcedures(string _catalogName, string _schemaName, SpInfo[] _sps)
        {
            for (int i = 0; i < _sps.Length; i++)
            {
                SpInfo ti = _sps[i];
                String catalogName = ResolveCatalogName(_catalogName, ti.GetCatalogName());
                String schemaName = (String)this.ResolveSchemaName(_schemaName, ti.GetSchemaName());
                String name = (String)ti.GetProcedureName();
                store.W(CacheKind.Sps, catalogName, schemaName, name, ti);
            }
        }

        /// <summary>
        /// Applies the same default substitution as GetTables but with no type filter, so the
        /// store's list is copied into an array as is.
        /// </summary>
        public SpInfo[] GetProcedures(string _catalogName, string _schemaName, string _spName)
        {
            if (!options.I)
                _catalogName = defaultCatalog;
            if (!options.w)
                _schemaName = defaultSchema;

            ItemList2<object> cache = store.m(CacheKind.Sps, _catalogName, _schemaName, _spName, null);
            if (cache != null)
            {
                SpInfo[] infos = new SpInfo[cache.Ux()];

                for (int i = 0; i < infos.Length; i++)
                    infos[i] = (SpInfo) cache.VI(i);

                return infos;
            }
            return null;
        }

        /// <summary>
        /// Functions are SpInfo objects as well and go into the store under CacheKind.SpCols.
        /// GetFunctions reads that kind back, and SetEntryState routes it to SetFunctionState.
        /// Function parameters live separately in functionParameters under CacheKind.SpColumns.
        /// </summary>
        public void AddFunctions(string _catalogName, string _schemaName, SpInfo[] _sps)
        {
            for (int i = 0; i < _sps.Length; i++)
            {
                SpInfo ti = _sps[i];
                String catalogName = ResolveCatalogName(_catalogName, ti.GetCatalogName());
                String schemaName = (String)this.ResolveSchemaName(_schemaName, ti.GetSchemaName());
                String name = (String)ti.GetProcedureName();
                store.W(CacheKind.SpCols, catalogName, schemaName, name, ti);
            }
        }

        /// <summary>
        /// Same default substitution and copying as GetProcedures, reading CacheKind.SpCols.
        /// </summary>
        public SpInfo[] GetFunctions(string _catalogName, string _schemaName, string _spName)
        {
            if (!options.I)
                _catalogName = defaultCatalog;
            if (!options.w)
                _schemaName = defaultSchema;

            ItemList2<object> cache = store.m(CacheKind.SpCols, _catalogName, _schemaName, _spName, null);
            if (cache != null)
            {
                SpInfo[] sps = new SpInfo[cache.Ux()];

                for (int i = 0; i < sps.Length; i++)
                    sps[i] = (SpInfo) cache.VI(i);

                return sps;
            }
            return null;
        }

        /// <summary>
        /// Only null names are defaulted here, whereas GetTables overrides even non-null names when
        /// multiple catalogs or schemas are unsupported. With a table name the answer comes from
        /// one key: the stored array, an empty array when hasAllColumns is set, or null. Without a
        /// table name, it joins the columns of every key that StringUtil.TN accepts against a
        /// prefix, and returns null when no key matched.
        /// </summary>
        public ColumnInfo[] GetColumns(string _catalogName, string _schemaName, string _tableName)
        {
            if (_catalogName == null)
                _catalogName = defaultCatalog;
            if (_schemaName == null)
                _schemaName = defaultSchema;

            string key = BuildCacheKey(_catalogName, _schemaName, _tableName);

            if (_tableName != null)
            {
                if (columns.ContainsKey(key))
                    return (ColumnInfo[])((CacheEntry)columns.N(key)).Payload;
                else if (hasAllColumns)
                    return new ColumnInfo[] {};
                else
                    return null;
            }

            ItemList2<ColumnInfo> al = null;

            String start = null;

            // Prefix example: catalog C and schema S give C NUL S NUL NUL, and dropping the last
            // character leaves C NUL S NUL, the start of every key in that schema. With only a
            // catalog, C NUL NUL NUL minus two characters leaves C NUL.
            if (!StringUtil.Nm(_catalogName))
            {
                if (!StringUtil.Nm(_schemaName))
                {
                    start = (String)BuildCacheKey(_catalogName, _schemaName, null);
                    start = start.Substring(0, start.Length - 1);
                }
                else
                {
                    start = (String)BuildCacheKey(_catalogName, null, null);
                    start = start.Substring(0, start.Length - 2);
                }
            }
            else
            {
                // Reached when StringUtil.Nm is true for the catalog. All three NULs are cut,
                // leaving only the upper-cased catalog text.
                start = (String)BuildCacheKey(_catalogName, null, null);
                start = start.Substring(0, start.Length - 3);
            }

            // Keys come in whatever order the map's enumerator yields, so the joined array
            // promises no table order; each table's columns stay together in their stored order.
            KeyEnumerator e = this.columns.v();
            while (e.OUI())
            {
                String k = (String) e.OUL();
                if (StringUtil.TN(k, start, false))
                {
                    if (al == null)
                        al = new ItemList2<ColumnInfo>();

                    ColumnInfo[] cols = (ColumnInfo[])((CacheEntry)this.columns.N(k)).Payload;
                    for (int j = 0; j < cols.Length; j++)
                        al.Add(cols[j]);
                }
            }

            if (al != null)
                return al.H();
            else
                return null;
        }

        /// <summary>
        /// Exact-key lookup only, with no prefix scan and no empty-array answer like hasAllColumns
        /// gives for columns; a missing key yields null.
        /// </summary>
        public SpParameterInfo[] GetProcedureParameters(string _catalogName, string _schemaName, string _spName)
        {
            if (_catalogName == null)
                _catalogName = defaultCatalog;
            if (_schemaName == null)
                _schemaName = defaultSchema;

            String key = BuildCacheKey(_catalogName, _schemaName, _spName);

            if (procedureParameters.ContainsKey(key))
                return (SpParameterInfo[])((CacheEntry)procedureParameters.N(key)).Payload;
            else
                return null;
        }

        /// <summary>
        /// Same single-key lookup as GetProcedureParameters, against functionParameters.
        /// </summary>
        public SpParameterInfo[] GetFunctionParameters(string _catalogName, string _schemaName, string _spName)
        {
            if (_catalogName == null)
                _catalogName = defaultCatalog;
            if (_schemaName == null)
                _schemaName = defaultSchema;

            String key = BuildCacheKey(_catalogName, _schemaName, _spName);

            if (functionParameters.ContainsKey(key))
                return (SpParameterInfo[])((CacheEntry)functionParameters.N(key)).Payload;
            else
                return null;
        }

        /// <summary>
        /// Same single-key lookup, against indexes; indexes are never gathered across tables.
        /// </summary>
        public IndexInfo[] GetIndexes(string _catalogName, string _schemaName, string _tableName)
        {
            if (_catalogName == null)
                _catalogName = defaultCatalog;
            if (_schemaName == null)
                _schemaName = defaultSchema;

            String key = BuildCacheKey(_catalogName, _schemaName, _tableName);

            if (indexes.ContainsKey(key))
                return (IndexInfo[]) ((CacheEntry)indexes.N(key)).Payload;
            else
                return null;
        }

        /// <summary>
        /// With a table name, the exact key is tried first. If it misses and options.O is Full,
        /// which only AddPrimaryKeys sets after a fetch for all tables, the keys are scanned with
        /// StringUtil.Tr against the schema and table parts of a key. Without a table name, an
        /// answer comes only after such a full fetch, by collecting keys under a catalog or
        /// catalog-and-schema prefix; otherwise the result is null.
        /// </summary>
        public PrimaryKeyInfo[] GetPrimaryKeys(string _catalogName, string _schemaName, string _tableName)
        {
            if (_catalogName == null)
                _catalogName = defaultCatalog;
            if (_schemaName == null)
                _schemaName = defaultSchema;

            if (_tableName != null)
            {
                String key = BuildCacheKey(_catalogName, _schemaName, _tableName);

                if (primaryKeys.ContainsKey(key))
                    return (PrimaryKeyInfo[]) ((CacheEntry)primaryKeys.N(key)).Payload;
                else if (options.O == CacheScope.Full)
                {
                    String start = null;
                    ItemList2<PrimaryKeyInfo> ret = null;
                    // Both names were already defaulted above, so the Nm tests see default values
                    // when the caller passed null. Tail example: schema DBO and table T give NUL
                    // DBO NUL T NUL, and removing the first character leaves DBO NUL T NUL. When
                    // the schema passes Nm, NUL NUL T NUL minus two leaves T NUL.
                    if (!StringUtil.Nm(_schemaName))
                    {
                        if (StringUtil.Nm(_catalogName))
                        {
                            start = (String)BuildCacheKey(null, _schemaName, _tableName);
                            start = start.Substring(1);
                        }
                    }
                    else
                    {
                        start = (String)BuildCacheKey(null, null, _tableName);
                        start = start.Substring(2);
                    }

                    KeyEnumerator e = this.primaryKeys.v();
                    while (e.OUI())
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.Tr(k, start, false))
                        {
                            if (ret == null)
                                ret = new ItemList2<PrimaryKeyInfo>();

                            PrimaryKeyInfo[] info = (PrimaryKeyInfo[])((CacheEntry)primaryKeys.N(k)).Payload;
                            for (int j = 0; j < info.Length; j++)
                                ret.Add(info[j]);
                        }
                    }

                    if (ret != null)
                        return ret.H();
                    else
                        return null;
                }
                else
                    return null;
            }
            else
            {
                // Uses the same prefix construction as GetColumns, but only once options.O is
                // Full; before that a catalog-wide request always gets null.
                ItemList2<PrimaryKeyInfo> ret = null;

                if (options.O == CacheScope.Full)
                {
                    String start = null;

                    if (!StringUtil.Nm(_catalogName))
                    {
                        if (!StringUtil.Nm(_schemaName))
                        {
                            start = (String)BuildCacheKey(_catalogName, _schemaName, null);
                            start = start.Substring(0, start.Length - 1);
                        }
                        else
                        {
                            start = (String)BuildCacheKey(_catalogName, null, null);
                            start = start.Substring(0, start.Length - 2);
                        }
                    }
                    else
                    {
                        start = (String)BuildCacheKey(_catalogName, null, null);
                        start = start.Substring(0, start.Length - 3);
                    }

                    KeyEnumerator e = this.primaryKeys.v();
                    while (e.OUI())
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false))
                        {
                            if (ret == null)
                                ret = new ItemList2<PrimaryKeyInfo>();

                            PrimaryKeyInfo[] info = (PrimaryKeyInfo[])((CacheEntry)primaryKeys.N(k)).Payload;
                            for (int j = 0; j < info.Length; j++)
                                ret.Add(info[j]);
                        }
                    }
                    if (ret != null)
                        return ret.H();
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// type picks the map: ForeignKeysExported reads exportedForeignKeys and options.r,
        /// ForeignKeysImported reads importedForeignKeys and options.V, and any other kind gives
        /// null. The steps follow GetPrimaryKeys: exact key, then a StringUtil.Tr tail scan after a
        /// full fetch, or a StringUtil.TN prefix scan when no table is named.
        /// </summary>
        public ForeignKeyInfo[] GetForeignKeys(string _catalogName, string _schemaName, string _tableName, CacheKind type)
        {
            if (_catalogName == null)
                _catalogName = defaultCatalog;
            if (_schemaName == null)
                _schemaName = defaultSchema;

            if (_tableName != null)
            {
                String key = BuildCacheKey(_catalogName, _schemaName, _tableName);

                if (type == CacheKind.ForeignKeysExported)
                {
                    if (exportedForeignKeys.ContainsKey(key))
                        return (ForeignKeyInfo[]) ((CacheEntry)exportedForeignKeys.N(key)).Payload;
                    else if (options.r == CacheScope.Full)
                    {
                        // The tail is built the same way as in GetPrimaryKeys, with the catalog
                        // part cut from a key of schema and table.
                        String start = null;
                        ItemList2<ForeignKeyInfo> ret = null;
                        if (!StringUtil.Nm(_schemaName))
                        {
                            if (StringUtil.Nm(_catalogName))
                            {
                                start = (String)BuildCacheKey(null, _schemaName, _tableName);
                                start = start.Substring(1);
                            }
                        }
                        else
                        {
                            start = (String)BuildCacheKey(null, null, _tableName);
                            start = start.Substring(2);
                        }

                        KeyEnumerator e = this.exportedForeignKeys.v();
                        while (e.OUI())
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false))
                            {
                                if (ret == null)
                                    ret = new ItemList2<ForeignKeyInfo>();

                                ForeignKeyInfo[] info = (ForeignKeyInfo[])((CacheEntry)exportedForeignKeys.N(k)).Payload;
                                for (int j = 0; j < info.Length; j++)
                                    ret.Add(info[j]);
                            }
                        }
                        if (ret != null)
                            return ret.H();
                        else
                            return null;
                    }
                    else
                        return null;
                }
                else if (type == CacheKind.ForeignKeysImported)
                {
                    if (importedForeignKeys.ContainsKey(key))
                        return (ForeignKeyInfo[]) ((CacheEntry)importedForeignKeys.N(key)).Payload;
                    else if (options.V == CacheScope.Full)
                    {
                        String start = null;
                        ItemList2<ForeignKeyInfo> ret = null;
                        if (!StringUtil.Nm(_schemaName))
                        {
                            if (StringUtil.Nm(_catalogName))
                            {
                                start = (String)BuildCacheKey(null, _schemaName, _tableName);
                                start = start.Substring(1);
                            }
                        }
                        else
                        {
                            start = (String)BuildCacheKey(null, null, _tableName);
                            start = start.Substring(2);
                        }

                        KeyEnumerator e = this.importedForeignKeys.v();
                        while (e.OUI())
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false))
                            {
                                if (ret == null)
                                    ret = new ItemList2<ForeignKeyInfo>();

                                ForeignKeyInfo[] info = (ForeignKeyInfo[])((CacheEntry)importedForeignKeys.N(k)).Payload;
                                for (int j = 0; j < info.Length; j++)
                                    ret.Add(info[j]);
                            }
                        }
                        if (ret != null)
                            return ret.H();
                        else
                            return null;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            else
            {
                ItemList2<ForeignKeyInfo> ret = null;

                String start = null;

                // The prefix is built before the type and Full checks, so it is computed even when
                // the result will be null.
                if (!StringUtil.Nm(_catalogName))
                {
                    if (!StringUtil.Nm(_schemaName))
                    {
                        start = (String)BuildCacheKey(_catalogName, _schemaName, null);
                        start = start.Substring(0, start.Length - 1);
                    }
                    else
                    {
                        start = (String)BuildCacheKey(_catalogName, null, null);
                        start = start.Substring(0, start.Length - 2);
                    }
                }
                else
                {
                    start = (String)BuildCacheKey(_catalogName, null, null);
                    start = start.Substring(0, start.Length - 3);
                }

                // A catalog-wide answer needs the Full marker for the requested direction; a fetch
                // recorded for the other direction does not count.
                if (type == CacheKind.ForeignKeysExported && options.r == CacheScope.Full)
                {
                    KeyEnumerator e = this.exportedForeignKeys.v();
                    while (e.OUI())
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false))
                        {
                            if (ret == null)
                                ret = new ItemList2<ForeignKeyInfo>();

                            ForeignKeyInfo[] info = (ForeignKeyInfo[])((CacheEntry)exportedForeignKeys.N(k)).Payload;
                            for (int j = 0; j < info.Length; j++)
                                ret.Add(info[j]);
                        }
                    }
                    if (ret != null)
                        return ret.H();
                    else
                        return null;
                }
                else if (type == CacheKind.ForeignKeysImported && options.V == CacheScope.Full)
                {
                    KeyEnumerator e = this.importedForeignKeys.v();
                    while (e.OUI())
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false))
                        {
                            if (ret == null)
                                ret = new ItemList2<ForeignKeyInfo>();

                            ForeignKeyInfo[] info = (ForeignKeyInfo[])((CacheEntry)importedForeignKeys.N(k)).Payload;
                            for (int j = 0; j < info.Length; j++)
                                ret.Add(info[j]);
                        }
                    }
                    if (ret != null)
                        return ret.H();
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// A null or empty array is stored as an empty array under a key from the arguments and
        /// defaults, so the next GetIndexes for that table returns an empty array instead of null.
        /// Otherwise the whole array goes under one key, whose catalog and schema come from the
        /// first index and whose table name is _tableName as given.
        /// </summary>
        public void AddIndexes(string _catalogName, string _schemaName, string _tableName, IndexInfo[] _indexes)
        {
            if (_indexes == null || _indexes.Length == 0)
            {
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, null), this.ResolveSchemaName(_schemaName, null), _tableName);
                StoreIndexes(key, new IndexInfo[0]);
                return;
            }

            String k = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, _indexes[0].GetCatalogName()), this.ResolveSchemaName(_schemaName, _indexes[0].GetSchemaName()), _tableName);
            StoreIndexes(k, _indexes);
        }

        /// <summary>
        /// An empty result is stored as an empty array. When no table is named, or catalog or
        /// schema is null on a connection that supports several, the keys may belong to many
        /// tables. They are then grouped by a key built from each key's own catalog, schema and
        /// table, and each group is stored separately. A fully named request stores the array under
        /// one key from the first entry's names.
        /// </summary>
        public void AddPrimaryKeys(string _catalogName, string _schemaName, string _tableName, PrimaryKeyInfo[] _keys)
        {
            if (_keys == null || _keys.Length == 0)
            {
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, null), this.ResolveSchemaName(_schemaName, null), _tableName);
                StorePrimaryKeys(key, new PrimaryKeyInfo[0]);
                return;
            }

            // Example: _tableName null with keys for tables A and B in catalog C and schema S. Two
            // groups form and are stored under the C S A and C S B keys. Keys already cached for
            // other tables are left alone.
            if (_tableName == null || (_catalogName == null && options.I) || (_schemaName == null && options.w))
            {
                KeyValueMap<string, ItemList2<PrimaryKeyInfo>> tmp = new KeyValueMap<string, ItemList2<PrimaryKeyInfo>>();
                for (int i = 0, len = _keys.Length; i < len; i++)
                {
                    PrimaryKeyInfo k = _keys[i];
                    String catalogName = (String)this.ResolveCatalogName(_catalogName, k.GetCatalogName());
                    String schemaName = (String)this.ResolveSchemaName(_schemaName, k.GetSchemaName());
                    String tableName = (String)k.GetTableName();

                    ItemList2<PrimaryKeyInfo> keysArray;
                    String key = (String)BuildCacheKey(catalogName, schemaName, tableName);
                    if (tmp.ContainsKey(key))
                        keysArray = tmp.N(key);
                    else
                    {
                        keysArray = new ItemList2<PrimaryKeyInfo>();
                        tmp.N(key, keysArray);
                    }

                    keysArray.Add(k);
                }

                KeyEnumerator e = tmp.v();
                while (e.OUI())
                {
                    String key = (String) e.OUL();
                    ItemList2<PrimaryKeyInfo> _k = (ItemList2<PrimaryKeyInfo>)tmp.N(key);
                    PrimaryKeyInfo[] keys = (PrimaryKeyInfo[])_k.H();
                    StorePrimaryKeys(key, keys);
                }

                // Marks primary keys as fully loaded only when the fetch named no table and put no
                // catalog or schema restriction where the connection supports several. Nothing in
                // this class resets options.O.
                if (_tableName == null && (!options.I || _catalogName == null) && (!options.w || _schemaName == null))
                    options.O = CacheScope.Full;
            }
            else
            {
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, _keys[0].GetCatalogName()), this.ResolveSchemaName(_schemaName, _keys[0].GetSchemaName()), _tableName);
                StorePrimaryKeys(key, _keys);
            }
        }

        /// <summary>
        /// _type 1 goes to exportedForeignKeys and groups each entry by its foreign-key side names
        /// (GetFk...). _type 2 goes to importedForeignKeys and groups by the primary-key side
        /// names. Empty results, grouping and single-table storage otherwise follow AddPrimaryKeys.
        /// </summary>
        public void AddForeignKeys(string _catalogName, string _schemaName, string _tableName, int _type, ForeignKeyInfo[] _keys)
        {
            if (_keys == null || _keys.Length == 0)
            {
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, null), this.ResolveSchemaName(_schemaName, null), _tableName);
                this.StoreForeignKeys(key, _type, new ForeignKeyInfo[0]);
                return;
            }

            if (_tableName == null || (_catalogName == null && options.I) || (_schemaName == null && options.w))
            {
                KeyValueMap<string, ItemList2<ForeignKeyInfo>> tmp = new KeyValueMap<string, ItemList2<ForeignKeyInfo>>();
                for (int i = 0; i < _keys.Length; i++)
                {
                    ForeignKeyInfo k = _keys[i];

                    String catalogName = (String)this.ResolveCatalogName(_catalogName, _type == 1 ? k.GetFkCatalogName() : k.GetPkCatalogName());
                    String schemaName = (String)this.ResolveSchemaName(_schemaName, _type == 1 ? k.GetFkSchemaName() : k.GetPkSchemaName());
                    // The table used for grouping is taken from the same side as catalog and
                    // schema, so a key never mixes names from both sides of a relation.
                    String tableName = (String)(_type == 1 ? k.GetFkTableName() : k.GetPkTableName());

                    ItemList2<ForeignKeyInfo> keysArray;
                    String key = (String)BuildCacheKey(catalogName, schemaName, tableName);
                    if (tmp.ContainsKey(key))
                        keysArray = tmp.N(key);
                    else
                    {
                        keysArray = new ItemList2<ForeignKeyInfo>();
                        tmp.N(key, keysArray);
                    }

                    keysArray.Add(k);
                }

                KeyEnumerator e = tmp.v();
                while (e.OUI())
                {
                    String key = (String) e.OUL();
                    ItemList2<ForeignKeyInfo> _k = (ItemList2<ForeignKeyInfo>)tmp.N(key);
                    ForeignKeyInfo[] keys = (ForeignKeyInfo[])_k.H();
                    this.StoreForeignKeys(key, _type, keys);
                }

                // Same full-fetch test as AddPrimaryKeys, recorded separately per direction in
                // options.r or options.V, which GetForeignKeys checks for the matching direction.
                if (_tableName == null && (!options.I || _catalogName == null) && (!options.w || _schemaName == null))
                {
                    if (_type == 1)
                        options.r = CacheScope.Full;
                    else if (_type == 2)
                        options.V = CacheScope.Full;
                }
            }
            else
            {
                // A fully named request takes catalog and schema from the first entry on the side
                // chosen by _type and stores the whole array under that one key.
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, (_type == 1) ? _keys[0].GetFkCatalogName() : _keys[0].GetPkCatalogName()), this.ResolveSchemaName(_schemaName, (_type == 1) ? _keys[0].GetFkSchemaName() : _keys[0].GetPkSchemaName()), _tableName);
                this.StoreForeignKeys(key, _type, _keys);
            }
        }

        /// <summary>
        /// Follows the empty, grouping and single-table paths of AddPrimaryKeys. There is no Full
        /// marker for columns; instead hasAllColumns is set at the end when options.a lists
        /// Columns. That does not happen for an empty result, since that path returns early.
        /// </summary>
        public void AddColumns(string _catalogName, string _schemaName, string _tableName, ColumnInfo[] _cols)
        {
            if (_cols == null || _cols.Length == 0)
            {
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, null), this.ResolveSchemaName(_schemaName, null), _tableName);
                StoreColumns(key, new ColumnInfo[0]);
                return;
            }

            if (_tableName == null || (_catalogName == null && options.I) || (_schemaName == null && options.w))
            {
                KeyValueMap<string, ItemList2<ColumnInfo>> tmp = new KeyValueMap<string, ItemList2<ColumnInfo>>();
                for (int i = 0, len = _cols == null ? 0 : _cols.Length; i < len; i++)
                {
                    ColumnInfo k = _cols[i];
                    String catalogName = (String)this.ResolveCatalogName(_catalogName, k.GetCatalogName());
                    String schemaName = (String)this.ResolveSchemaName(_schemaName, k.GetSchemaName());
                    String tableName = (String)k.GetTableName();

                    ItemList2<ColumnInfo> keysArray;
                    String key = (String)BuildCacheKey(catalogName, schemaName, tableName);
                    if (tmp.ContainsKey(key))
                        keysArray = tmp.N(key);
                    else
                    {
                        keysArray = new ItemList2<ColumnInfo>();
                        tmp.N(key, keysArray);
                    }

                    keysArray.Add(k);
                }

                KeyEnumerator e = tmp.v();
                while (e.OUI())
                {
                    String key = (String) e.OUL();
                    ItemList2<ColumnInfo> _k = (ItemList2<ColumnInfo>)tmp.N(key);
                    ColumnInfo[] cols = (ColumnInfo[])_k.H();
                    StoreColumns(key, cols);
                }
            }
            else
            {
                // The table part comes from _tableName, while catalog and schema come from the
                // first column, so all columns are assumed to share them.
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, _cols[0].GetCatalogName()), this.ResolveSchemaName(_schemaName, _cols[0].GetSchemaName()), _tableName);
                StoreColumns(key, _cols);
            }

            // We have column information.
            if (StringUtil.TE((String[]) options.a, "Columns") > -1)
                hasAllColumns = true;
        }

        /// <summary>
        /// Stores the whole array under one key from the first parameter's catalog and schema and
        /// the given procedure name. An empty result is kept as an empty array, which
        /// GetProcedureParameters then returns instead of null.
        /// </summary>
        public void AddProcedureParameters(string _catalogName, string _schemaName, string _spName, SpParameterInfo[] _cols)
        {
            if (_cols == null || _cols.Length == 0)
            {
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, null), this.ResolveSchemaName(_schemaName, null), _spName);
                StoreProcedureParameters(key, new SpParameterInfo[0]);
                return;
            }

            String k = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, _cols[0].GetCatalogName()), this.ResolveSchemaName(_schemaName, _cols[0].GetSchemaName()), _spName);
            StoreProcedureParameters(k, _cols);
        }

        /// <summary>
        /// Same as AddProcedureParameters but into functionParameters, the map
        /// GetFunctionParameters reads and CacheKind.SpColumns refers to.
        /// </summary>
        public void AddFunctionParameters(string _catalogName, string _schemaName, string _spName, SpParameterInfo[] _cols)
        {
            if (_cols == null || _cols.Length == 0)
            {
                String key = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, null), this.ResolveSchemaName(_schemaName, null), _spName);
                StoreFunctionParameters(key, new SpParameterInfo[0]);
                return;
            }

            String k = (String) BuildCacheKey(this.ResolveCatalogName(_catalogName, _cols[0].GetCatalogName()), this.ResolveSchemaName(_schemaName, _cols[0].GetSchemaName()), _spName);
            StoreFunctionParameters(k, _cols);
        }

        /// <summary>
        /// Routes a scope value for one of the store-held kinds. _schemaName becomes the schema
        /// filter and _tableName the table, procedure or function filter, while _tableTypes is used
        /// only for tables. Any other kind, including CacheKind.Procedures, is ignored.
        /// </summary>
        public void SetEntryState(CacheKind type, string _schemaName, string _tableName, string[] _tableTypes, CacheScope value)
        {
            if (type == CacheKind.Catalogs)
                SetCatalogState(value);
            else if (type == CacheKind.Schemas)
                SetSchemaState(_schemaName, value);
            else if (type == CacheKind.Tables)
                SetTableState(_schemaName, _tableName, _tableTypes, value);
            else if (type == CacheKind.Sps)
                SetProcedureState(_schemaName, _tableName, value);
            else if (type == CacheKind.SpCols)
                SetFunctionState(_schemaName, _tableName, value);
        }

        /// <summary>
        /// For store-held kinds, including Procedures, the answer is store.Q(openVersion). For map
        /// kinds it is what IsExpired(openVersion) gives. With all names given, that is the one
        /// entry's result, or false when it is absent. With a null catalog or no table name, it is
        /// true once any key passing the Tr tail or TN prefix test gives true. Unlisted kinds give
        /// false.
        /// </summary>
        public bool HasValidEntry(CacheKind type, string _catalogName, string _schemaName, string _tableName)
        {
            if (type == CacheKind.Catalogs || type == CacheKind.Schemas || type == CacheKind.Tables || type == CacheKind.Sps || type == CacheKind.Procedures || type == CacheKind.SpCols)
                return store.Q(openVersion);

            if (_tableName != null)
            {
                if (_catalogName != null)
                {
                    // Only the schema is defaulted here; a null catalog is not replaced by
                    // defaultCatalog but sends the call to the scanning branch below.
                    String schemaName = _schemaName == null ? defaultSchema : _schemaName;
                    String key = (String) BuildCacheKey(_catalogName, schemaName, _tableName);

                    if (type == CacheKind.Columns)
                    {
                        if (columns.ContainsKey(key))
                            return ((CacheEntry)columns.N(key)).IsExpired(openVersion);
                    }
                    else if (type == CacheKind.Indexes)
                    {
                        if (indexes.ContainsKey(key))
                            return ((CacheEntry)indexes.N(key)).IsExpired(openVersion);
                    }
                    else if (type == CacheKind.SpParameters)
                    {
                        if (procedureParameters.ContainsKey(key))
                            return ((CacheEntry)procedureParameters.N(key)).IsExpired(openVersion);
                    }
                    else if (type == CacheKind.SpColumns)
                    {
                        if (functionParameters.ContainsKey(key))
                            return ((CacheEntry)functionParameters.N(key)).IsExpired(openVersion);
                    }
                    else if (type == CacheKind.PrimaryKeys)
                    {
                        if (primaryKeys.ContainsKey(key))
                            return ((CacheEntry)primaryKeys.N(key)).IsExpired(openVersion);
                    }
                    else if (type == CacheKind.ForeignKeysExported)
                    {
                        if (exportedForeignKeys.ContainsKey(key))
                            return ((CacheEntry)exportedForeignKeys.N(key)).IsExpired(openVersion);
                    }
                    else if (type == CacheKind.ForeignKeysImported)
                    {
                        if (importedForeignKeys.ContainsKey(key))
                            return ((CacheEntry)importedForeignKeys.N(key)).IsExpired(openVersion);
                    }
                }
                else // _catalogName == null
                {
                    // The tail is built as in GetPrimaryKeys from the raw schema argument, which
                    // this branch does not default.
                    String start;
                    if (_schemaName == null)
                    {
                        start = (String)BuildCacheKey(null, null, _tableName);
                        start = start.Substring(2);
                    }
                    else
                    {
                        start = (String)BuildCacheKey(null, _schemaName, _tableName);
                        start = start.Substring(1);
                    }

                    if (type == CacheKind.Columns)
                    {
                        for (KeyEnumerator e = this.columns.v(); e.OUI(); )
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false) && ((CacheEntry)this.columns.N(k)).IsExpired(openVersion))
                                return true;
                        }
                    }
                    else if (type == CacheKind.Indexes)
                    {
                        for (KeyEnumerator e = this.indexes.v(); e.OUI(); )
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false) && ((CacheEntry)this.indexes.N(k)).IsExpired(openVersion))
                                return true;
                        }
                    }
                    else if (type == CacheKind.SpParameters)
                    {
                        for (KeyEnumerator e = this.procedureParameters.v(); e.OUI(); )
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false) && ((CacheEntry)this.procedureParameters.N(k)).IsExpired(openVersion))
                                return true;
                        }
                    }
                    else if (type == CacheKind.SpColumns)
                    {
                        for (KeyEnumerator e = this.functionParameters.v(); e.OUI(); )
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false) && ((CacheEntry)this.functionParameters.N(k)).IsExpired(openVersion))
                                return true;
                        }
                    }
                    else if (type == CacheKind.PrimaryKeys)
                    {
                        for (KeyEnumerator e = this.primaryKeys.v(); e.OUI(); )
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false) && ((CacheEntry)this.primaryKeys.N(k)).IsExpired(openVersion))
                                return true;
                        }
                    }
                    else if (type == CacheKind.ForeignKeysExported)
                    {
                        for (KeyEnumerator e = this.exportedForeignKeys.v(); e.OUI(); )
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false) && ((CacheEntry)this.exportedForeignKeys.N(k)).IsExpired(openVersion))
                                return true;
                        }
                    }
                    else if (type == CacheKind.ForeignKeysImported)
                    {
                        for (KeyEnumerator e = this.importedForeignKeys.v(); e.OUI(); )
                        {
                            String k = (String) e.OUL();
                            if (StringUtil.Tr(k, start, false) && ((CacheEntry)this.importedForeignKeys.N(k)).IsExpired(openVersion))
                                return true;
                        }
                    }
                }
            }
            else // _tableName == null
            {
                // The prefix is built from the caller's names as given; unlike the Get methods,
                // neither catalog nor schema is defaulted first.
                String start;
                if (_catalogName != null)
                {
                    if (_schemaName != null)
                    {
                        start = (String)BuildCacheKey(_catalogName, _schemaName, null);
                        start = start.Substring(0, start.Length - 1);
                    }
                    else
                    {
                        start = (String)BuildCacheKey(_catalogName, null, null);
                        start = start.Substring(0, start.Length - 2);
                    }
                }
                else
                {
                    start = (String)BuildCacheKey(_catalogName, null, null);
                    start = start.Substring(0, start.Length - 3);
                }

                if (type == CacheKind.Columns)
                {
                    for (KeyEnumerator e = this.columns.v(); e.OUI(); )
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false) && ((CacheEntry)this.columns.N(k)).IsExpired(openVersion))
                            return true;
                    }
                }
                else if (type == CacheKind.Indexes)
                {
                    for (KeyEnumerator e = this.indexes.v(); e.OUI(); )
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false) && ((CacheEntry)this.indexes.N(k)).IsExpired(openVersion))
                            return true;
                    }
                }
                else if (type == CacheKind.SpParameters)
                {
                    for (KeyEnumerator e = this.procedureParameters.v(); e.OUI(); )
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false) && ((CacheEntry)this.procedureParameters.N(k)).IsExpired(openVersion))
                            return true;
                    }
                }
                else if (type == CacheKind.SpColumns)
                {
                    for (KeyEnumerator e = this.functionParameters.v(); e.OUI(); )
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false) && ((CacheEntry)this.functionParameters.N(k)).IsExpired(openVersion))
                            return true;
                    }
                }
                else if (type == CacheKind.PrimaryKeys)
                {
                    for (KeyEnumerator e = this.primaryKeys.v(); e.OUI(); )
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false) && ((CacheEntry)this.primaryKeys.N(k)).IsExpired(openVersion))
                            return true;
                    }
                }
                else if (type == CacheKind.ForeignKeysExported)
                {
                    for (KeyEnumerator e = this.exportedForeignKeys.v(); e.OUI(); )
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false) && ((CacheEntry)this.exportedForeignKeys.N(k)).IsExpired(openVersion))
                            return true;
                    }
                }
                else if (type == CacheKind.ForeignKeysImported)
                {
                    for (KeyEnumerator e = this.importedForeignKeys.v(); e.OUI(); )
                    {
                        String k = (String) e.OUL();
                        if (StringUtil.TN(k, start, false) && ((CacheEntry)this.importedForeignKeys.N(k)).IsExpired(openVersion))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Names are normalized for the kind first, so store-held kinds lose at least the table
        /// name, and Catalogs loses all three. Those kinds go to store.t, followed by options.B(),
        /// under the shared lock. Map kinds build one exact key and touch only that entry.
        /// </summary>
        public void InvalidateEntries(CacheKind type, string _catalogName, string _schemaName, string _tableName)
        {
            String[] clean = this.NormalizeNames(type, _catalogName, _schemaName, _tableName);
            object l = GetSharedLock(type, _catalogName, _schemaName, _tableName);

            switch(type)
            {
                case CacheKind.Catalogs :
                case CacheKind.Schemas :
                case CacheKind.Tables :
                case CacheKind.Sps :
                case CacheKind.SpCols :
                {
                    lock(l)
                    {
                        store.t(type, clean[0], clean[1], clean[2]);
                        options.B();
                    }
                }
                break;
                case CacheKind.Columns:
                {
                    // The key is tested without the lock, then again inside it, because another
                    // thread may have changed the map between the two tests. C is then called on
                    // the object Clone returns, and that object replaces the field, so the map
                    // other methods read without a lock is not itself passed to C.
                    String key = (String)BuildCacheKey(clean[0], clean[1], clean[2]);
                    if (columns.ContainsKey(key))
                    {
                        lock(l)
                        {
                            if (columns.ContainsKey(key))
                            {
                                KeyValueMap<string, CacheEntry> tmp = (KeyValueMap<string, CacheEntry>)columns.Clone();
                                tmp.C(key);
                                columns = tmp;
                            }
                        }
                    }
                }
                break;
                case CacheKind.Indexes:
                {
                    String key = (String)BuildCacheKey(clean[0], clean[1], clean[2]);
                    if (indexes.ContainsKey(key))
                    {
                        lock(l)
                        {
                            if (indexes.ContainsKey(key))
                            {
                                KeyValueMap<string, CacheEntry> tmp = (KeyValueMap<string, CacheEntry>)indexes.Clone();
                                tmp.C(key);
                                indexes = tmp;
                            }
                        }
                    }
                }
                break;
                case CacheKind.SpParameters:
                {
                    String key = (String)BuildCacheKey(clean[0], clean[1], clean[2]);
                    if (procedureParameters.ContainsKey(key))
                    {
                        lock(l)
                        {
                            if (procedureParameters.ContainsKey(key))
                            {
                                KeyValueMap<string, CacheEntry> tmp = (KeyValueMap<string, CacheEntry>)procedureParameters.Clone();
                                tmp.C(key);
                                procedureParameters = tmp;
                            }
                        }
                    }
                }
                break;
                case CacheKind.SpColumns:
                {
                    String key = (String)BuildCacheKey(clean[0], clean[1], clean[2]);
                    if (functionParameters.ContainsKey(key))
                    {
                        lock(l)
                        {
                            if (functionParameters.ContainsKey(key))
                            {
                                KeyValueMap<string, CacheEntry> tmp = (KeyValueMap<string, CacheEntry>)functionParameters.Clone();
                                tmp.C(key);
                                functionParameters = tmp;
                            }
                        }
                    }
                }
                break;
                case CacheKind.PrimaryKeys:
                {
                    String key = (String)BuildCacheKey(clean[0], clean[1], clean[2]);
                    if (primaryKeys.ContainsKey(key))
                    {
                        lock(l)
                        {
                            if (primaryKeys.ContainsKey(key))
                            {
                                KeyValueMap<string, CacheEntry> tmp = (KeyValueMap<string, CacheEntry>)primaryKeys.Clone();
                                tmp.C(key);
                                primaryKeys = tmp;
                            }
                        }
                    }
                }
                break;
                case CacheKind.ForeignKeysExported:
                {
                    String key = (String)BuildCacheKey(clean[0], clean[1], clean[2]);
                    if (exportedForeignKeys.ContainsKey(key))
                    {
                        lock(l)
                        {
                            if (exportedForeignKeys.ContainsKey(key))
                            {
                                KeyValueMap<string, CacheEntry> tmp = (KeyValueMap<string, CacheEntry>)exportedForeignKeys.Clone();
                                tmp.C(key);
                                exportedForeignKeys = tmp;
                            }
                        }
                    }
                }
                break;
                case CacheKind.ForeignKeysImported:
                {
                    String key = (String)BuildCacheKey(clean[0], clean[1], clean[2]);
                    if (importedForeignKeys.ContainsKey(key))
                    {
                        lock(l)
                        {
                            if (importedForeignKeys.ContainsKey(key))
                            {
                                KeyValueMap<string, CacheEntry> tmp = (KeyValueMap<string, CacheEntry>)importedForeignKeys.Clone();
                                tmp.C(key);
                                importedForeignKeys = tmp;
                            }
                        }
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Only the store is passed to P; the seven maps and hasAllColumns are not touched here.
        /// </summary>
        public void ClearAll()
        {
            store.P();
        }

        /// <summary>
        /// CacheKind.ExternalLock returns externalLock whatever the names. Otherwise names are
        /// normalized for the kind, so Tables, Sps and SpCols drop the table name and share one
        /// lock per catalog and schema. The object for a key is created on first request under
        /// lock(entryLocks), with a second check inside, so two threads asking at once receive the
        /// same object.
        /// </summary>
        public object GetEntryLock(CacheKind type, string _catalogName, string _schemaName, string _tableName)
        {
            if (type == CacheKind.ExternalLock)
                return externalLock;

            String[] clean = this.NormalizeNames(type, _catalogName, _schemaName, _tableName);

            String key = (String)BuildCacheKey(clean[0], clean[1], clean[2]);

            if (!entryLocks.ContainsKey(key))
            {
                lock(entryLocks)
                {
                    if (!entryLocks.ContainsKey(key))
                        entryLocks.N(key, new object());
                }
            }
            // Read after the block without holding entryLocks; once a key has an object it is not
            // replaced in this class.
            return entryLocks.N(key);
        }

        /// <summary>
        /// Ignores every argument and returns sharedLock, so all kinds and names in this cache and
        /// its forks serialize on one object.
        /// </summary>
        public object GetSharedLock(CacheKind type, string _catalogName, string _schemaName, string _tableName)
        {
            return sharedLock;
        }

        /// <summary>
        /// Only CacheKind.Tables has an effect, writing options.jaz; other kinds are ignored.
        /// </summary>
        public void SetDataSource(CacheKind type, CacheScope value)
        {
            if (type == CacheKind.Tables)
                options.jaz = value;
        }

        /// <summary>
        /// Adds one to refCount; ReleaseRef subtracts one, and neither acts on the resulting value.
        /// </summary>
        public void AddRef()
        {
            refCount += 1;
        }

        public void ReleaseRef()
        {
            refCount -= 1;
        }

        /// <summary>
        /// Despite its name, _catalogName holds a complete key from BuildCacheKey. The array
        /// reference itself becomes the Payload, and CreatedTicks is taken from Clock.t(). The
        /// other Store methods below follow the same pattern for their own maps.
        /// </summary>
        private void StoreColumns(string _catalogName, ColumnInfo[] _cols)
        {
            CacheEntry p = new CacheEntry();
            p.Payload = _cols;
            p.CreatedTicks = Clock.t();
            this.columns.N(_catalogName, p);
        }

        private void StoreIndexes(string _catalogName, IndexInfo[] _cols)
        {
            CacheEntry p = new CacheEntry();
            p.Payload = _cols;
            p.CreatedTicks = Clock.t();
            this.indexes.N(_catalogName, p);
        }

        private void StoreProcedureParameters(string _catalogName, SpParameterInfo[] _cols)
        {
            CacheEntry p = new CacheEntry();
            p.Payload = _cols;
            p.CreatedTicks = Clock.t();
            this.procedureParameters.N(_catalogName, p);
        }

        private void StoreFunctionParameters(string _catalogName, SpParameterInfo[] _cols)
        {
            CacheEntry p = new CacheEntry();
            p.Payload = _cols;
            p.CreatedTicks = Clock.t();
            this.functionParameters.N(_catalogName, p);
        }

        private void StorePrimaryKeys(string _catalogName, PrimaryKeyInfo[] _keys)
        {
            CacheEntry p = new CacheEntry();
            p.Payload = _keys;
            p.CreatedTicks = Clock.t();
            this.primaryKeys.N(_catalogName, p);
        }

        /// <summary>
        /// _type 1 writes exportedForeignKeys and 2 writes importedForeignKeys; for other values
        /// the entry is built but not put in either map.
        /// </summary>
        private void StoreForeignKeys(string _catalogName, int _type, ForeignKeyInfo[] _keys)
        {
            CacheEntry p = new CacheEntry();
            p.Payload = _keys;
            p.CreatedTicks = Clock.t();
            if (_type == 1)
                exportedForeignKeys.N(_catalogName, p);
            else if (_type == 2)
                importedForeignKeys.N(_catalogName, p);
        }

        /// <summary>
        /// Once store.jaw is Full, it stays Full; any other state is overwritten with value.
        /// </summary>
        private void SetCatalogState(CacheScope value)
        {
            if (store.jaw != CacheScope.Full)
                store.jaw = value;
        }

        /// <summary>
        /// A null filter updates every entry listed by store.v(); a name updates only the entry
        /// store.A returns, and nothing when it returns null. In both cases, an entry whose a is
        /// already Full keeps Full.
        /// </summary>
        private void SetSchemaState(string nameFilter, CacheScope value)
        {
            if (nameFilter == null)
            {
                ItemList2<global::CacheEntry> ss = store.v();
                for (int i = 0; i < ss.Ux(); i++)
                {
                    global::CacheEntry s = ((global::CacheEntry)ss.VI(i));
                    if (s.a != CacheScope.Full)
                        s.a = value;
                }
            }
            else
            {
                global::CacheEntry s = store.A(nameFilter);
                if (s != null && s.a != CacheScope.Full)
                    s.a = value;
            }
        }

        /// <summary>
        /// Public, unlike the other state setters. With a null schema filter, the table filter,
        /// type filter and value go to C on every entry from store.v(); otherwise only to the entry
        /// store.A finds. No Full check is made at this level.
        /// </summary>
        public void SetTableState(string schemaNameFilter, string tableNameFilter, string[] typeFilter, CacheScope value)
        {
            if (schemaNameFilter == null)
            {
                ItemList2<global::CacheEntry> ss = store.v();
                for (int i = 0; i < ss.Ux(); i++)
                    ss.VI(i).C(tableNameFilter, typeFilter, value);
            }
            else
            {
                global::CacheEntry s = store.A(schemaNameFilter);
                if (s != null)
                    s.C(tableNameFilter, typeFilter, value);
            }
        }

        /// <summary>
        /// Same pattern as SetTableState, calling N with the procedure filter and value.
        /// </summary>
        private void SetProcedureState(string schemaNameFilter, string spNameFilter, CacheScope value)
        {
            if (schemaNameFilter == null)
            {
                ItemList2<global::CacheEntry> ss = store.v();
                for (int i = 0; i < ss.Ux(); i++)
                    ss.VI(i).N(spNameFilter, value);
            }
            else
            {
                global::CacheEntry s = store.A(schemaNameFilter);
                if (s != null)
                    s.N(spNameFilter, value);
            }
        }

        /// <summary>
        /// Same pattern again, calling the two-argument C with the function filter and value.
        /// </summary>
        private void SetFunctionState(string schemaNameFilter, string spNameFilter, CacheScope value)
        {
            if (schemaNameFilter == null)
            {
                ItemList2<global::CacheEntry> ss = store.v();
                for (int i = 0; i < ss.Ux(); i++)
                    ss.VI(i).C(spNameFilter, value);
            }
            else
            {
                global::CacheEntry s = store.A(schemaNameFilter);
                if (s != null)
                    s.C(spNameFilter, value);
            }
        }

        /// <summary>
        /// Preference order: the object's own catalog, then the caller's, then defaultCatalog. Each
        /// step is taken when StringUtil.Nm is true for the previous candidate. For example, if Nm
        /// is true for the object's catalog and false for Sales, the argument Sales is used.
        /// </summary>
        private String ResolveCatalogName(String _catalogName, String _objectCatalogName)
        {
            String catalogName = _objectCatalogName;
            if (StringUtil.Nm(_objectCatalogName))
                catalogName = _catalogName;
            if (StringUtil.Nm(catalogName))
                catalogName = defaultCatalog;

            return catalogName;
        }

        /// <summary>
        /// Same preference order for schemas: the object's schema, then the caller's, then
        /// defaultSchema, each step decided by StringUtil.Nm.
        /// </summary>
        private String ResolveSchemaName(String _schemaName, String _objectSchemaName)
        {
            String schemaName = _objectSchemaName;
            if (StringUtil.Nm(_objectSchemaName))
                schemaName = _schemaName;
            if (StringUtil.Nm(schemaName))
                schemaName = defaultSchema;

            return schemaName;
        }

        /// <summary>
        /// Clears the names a kind is not keyed on and defaults the rest. Catalogs keeps none;
        /// Schemas keeps only the catalog; Tables, Sps and SpCols keep catalog and schema; every
        /// other kind keeps all three. Only null is replaced by a default here, and the result is
        /// ordered catalog, schema, table for BuildCacheKey.
        /// </summary>
        private String[] NormalizeNames(CacheKind _type, String _catalogName, String _schemaName, String _tableName)
        {
            switch(_type)
            {
                case CacheKind.Catalogs:
                {
                    _tableName = null;
                    _schemaName = null;
                    _catalogName = null;
                    break;
                }
                case CacheKind.Schemas:
                {
                    _catalogName = _catalogName != null ? _catalogName : defaultCatalog;
                    _tableName = null;
                    _schemaName = null;
                    break;
                }
                case CacheKind.Tables:
                case CacheKind.Sps:
                case CacheKind.SpCols:
                {
                    _catalogName = _catalogName != null ? _catalogName : defaultCatalog;
                    _schemaName = _schemaName != null ? _schemaName : defaultSchema;
                    _tableName = null;
                    break;
                }
                default :
                {
                    _catalogName = _catalogName != null ? _catalogName : defaultCatalog;
                    _schemaName = _schemaName != null ? _schemaName : defaultSchema;
                    break;
                }
            }

            String[] s = { _catalogName, _schemaName, _tableName };
            return s;
        }

    }
}
