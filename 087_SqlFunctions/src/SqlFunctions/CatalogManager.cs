/*
 * Top level of a metadata cache tree: catalogs map to CatalogNode, which holds SchemaNode, which
 * in turn holds a TableTypeNode per table type plus a procedure map. AddCatalog files entries down
 * the tree, creating nodes on the way. ApplyChange invalidates a catalog, schema, type or name,
 * and CollectResults reads back, returning null whenever the cached scope cannot vouch that the
 * answer is complete. Invalidation swaps in an edited copy of a map instead of editing in place,
 * so lists already taken stay intact. One ObjectStates instance is handed by reference to every
 * node this manager creates.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System;
    using System.Collections;

    sealed class CatalogManager
    {
        /// <summary>
        /// Milliseconds since the Unix epoch when the first entry was added, or -1 when nothing has
        /// been added since construction or ResetLoadTick.
        /// </summary>
        private long loadTick;
        private ObjectStates states;
        private ProviderConnection2 connection;
        private SafeOrderedMap catalogs;
        /// <summary>
        /// Scope of the catalog list itself; it is public, and this class only lowers it to None or
        /// Partial.
        /// </summary>
        public CacheScope state;

        public CatalogManager(ProviderConnection2 connection, ObjectStates states)
        {
            this.state = CacheScope.None;
            this.states = states;
            this.connection = connection;
            this.loadTick = -1L;
            this.catalogs = new SafeOrderedMap();
        }

        public void ApplyChange(CacheMetadataKind kind, string catalog, string schema, string name)
        {
            if (kind == CacheMetadataKind.Catalog)
            {
                // A null catalog clears the whole cache, including a fresh ObjectStates for nodes
                // created from now on; loadTick is not reset here.
                if (catalog == null)
                {
                    this.states = new ObjectStates();
                    this.catalogs = new SafeOrderedMap();
                    this.state = CacheScope.None;
                }
                else
                {
                    string key = SchemaMetadataCache.ToUpperSafe(catalog);
                    if (this.catalogs.ContainsKey(key))
                    {
                        // Copy, remove, swap: a caller enumerating the old map keeps its entries,
                        // and the list becomes Partial because one catalog is gone.
                        SafeOrderedMap copy = this.catalogs.Clone();
                        copy.RemoveItem(key);
                        this.catalogs = copy;
                        this.state = CacheScope.Partial;
                    }
                }
            }
            else if (catalog != null)
            {
                // Nothing to do when the named catalog is not cached, since FindCatalog returns null.
                CatalogNode catalogNode = this.FindCatalog(catalog);
                if (catalogNode != null)
                {
                    catalogNode.Dispatch(kind, schema, name);
                }
            }
            else
            {
                // With no catalog named, the change is passed to every cached catalog.
                using (ItemEnumerator2<CatalogNode> enumerator = this.GetAllCatalogs().i())
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.Dispatch(kind, schema, name);
                    }
                }
            }
        }

        public void ResetLoadTick()
        {
            this.loadTick = -1L;
        }

        public CatalogNode FindCatalog(string catalog)
        {
            CatalogNode catalogNode = null;
            string key = SchemaMetadataCache.ToUpperSafe(catalog);
            if (this.catalogs.ContainsKey(key))
            {
                catalogNode = (CatalogNode)this.catalogs.GetValue(key);
            }
            return catalogNode;
        }

        public ItemList<CatalogNode> GetAllCatalogs()
        {
            ItemList<CatalogNode> list = new ItemList<CatalogNode>();
            // GetEnumerator works on a clone, so the list is a snapshot and later additions or
            // invalidations do not show in it.
            lock (this.catalogs)
            {
                IDictionaryEnumerator enumerator = this.catalogs.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    list.Add((CatalogNode)enumerator.Value);
                }
            }
            return list;
        }

        public void AddCatalog(CacheMetadataKind kind, string catalog, string schema, string name, object entry)
        {
            string key = SchemaMetadataCache.ToUpperSafe(catalog);
            if (this.loadTick < 0L)
            {
                // Only the first add after construction or ResetLoadTick starts the clock, so
                // IsExpired measures age from that moment.
                this.loadTick = SystemHelpers.NowUnixMillis();
            }
            // For the Catalog kind, entry is ignored and only the name is recorded.
            if (kind == CacheMetadataKind.Catalog)
            {
                if (!this.catalogs.ContainsKey(key))
                {
                    this.catalogs.AddItem(key, new CatalogNode(new CatalogInfo(catalog, null), this.connection, this.states));
                    return;
                }
                // Re-adding a known catalog replaces its node with an empty one, dropping its
                // cached schemas, and moves it to the end of the ordered map.
                this.catalogs.RemoveItem(key);
                this.catalogs.AddItem(key, new CatalogNode(new CatalogInfo(catalog, null), this.connection, this.states));
            }
            else
            {
                CatalogNode catalogNode;
                if (this.catalogs.ContainsKey(key))
                {
                    catalogNode = (CatalogNode)this.catalogs.GetValue(key);
                }
                else
                {
                    // Entries for catalogs not yet cached get a new node whose CatalogInfo holds
                    // only the name.
                    catalogNode = new CatalogNode(new CatalogInfo(catalog, null), this.connection, this.states);
                    this.catalogs.AddItem(key, catalogNode);
                }
                catalogNode.Route(kind, schema, name, entry);
            }
        }

        public ItemList<object> CollectResults(CacheMetadataKind kind, string catalog, string schema, string name, string[] types)
        {
            ItemList<CatalogNode> nodes = new ItemList<CatalogNode>();
            if (catalog == null)
            {
                nodes.H(this.GetAllCatalogs());
            }
            else
            {
                CatalogNode catalogNode = this.FindCatalog(catalog);
                if (catalogNode != null)
                {
                    nodes.Add(catalogNode);
                }
            }
            if (kind == CacheMetadataKind.Catalog)
            {
                // Listing all catalogs needs the manager state to be Complete; a single named
                // catalog is answered from cache if present, and a missing one only counts as an
                // empty answer when the list is Complete.
                if ((catalog == null) && (this.state != CacheScope.Complete))
                {
                    return null;
                }
                if ((nodes.CM() == 0) && (this.state != CacheScope.Complete))
                {
                    return null;
                }
                ItemList<object> catalogInfos = new ItemList<object>();
                ItemEnumerator2<CatalogNode> enumerator = nodes.i();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CatalogNode node = enumerator.Current;
                        catalogInfos.Add(node.GetCatalogInfo());
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                return catalogInfos;
            }
            // The guards are skipped only for Table requests while states.loadState is Complete;
            // every other request needs a Complete list when no catalog is named, and returns null
            // when CM() reports 0 nodes.
            if ((this.states.loadState != CacheScope.Complete) || (kind != CacheMetadataKind.Table))
            {
                if ((catalog == null) && (this.state != CacheScope.Complete))
                {
                    return null;
                }
                if (nodes.CM() == 0)
                {
                    return null;
                }
            }
            ItemList<object> values = new ItemList<object>();
            ItemEnumerator2<CatalogNode> nodeEnumerator = nodes.i();
            try
            {
                while (nodeEnumerator.MoveNext())
                {
                    ItemList<object> result = nodeEnumerator.Current.CollectValues(kind, schema, name, types);
                    if (result == null)
                    {
                        // One catalog unable to answer makes the whole result null, never a
                        // partial list.
                        return null;
                    }
                    values.H(result);
                }
            }
            finally
            {
                if (nodeEnumerator != null)
                {
                    ((IDisposable)nodeEnumerator).Dispose();
                }
            }
            return values;
        }

        public bool IsExpired(int seconds)
        {
            if (this.loadTick < 0L)
            {
                // Never expired while nothing has been loaded.
                return false;
            }
            // seconds is turned into milliseconds; e.g. 30 gives 30000, so the cache counts as
            // expired once more than 30 s have passed since loadTick.
            return ((SystemHelpers.NowUnixMillis() - this.loadTick) > (seconds * 0x3e8));
        }
    }
}
