/*
 * Holds one catalog's part of the metadata cache: schema nodes keyed through
 * SchemaMetadataCache.ToUpperSafe, plus this catalog's CatalogInfo. CatalogManager calls Route to
 * file entries, Dispatch to invalidate and CollectValues to read. RequestLoad and SetStateFor pass
 * load scopes down to the schemas' table-type and procedure states. Reads return null unless the
 * relevant state is Complete or the exact names asked for are cached, and schema removal copies
 * the map before swapping it in.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System;
    using System.Collections;

    sealed class CatalogNode
    {
        /// <summary>
        /// Scope of this catalog's schema list; it is public, and this class only lowers it to None
        /// or Partial.
        /// </summary>
        public CacheScope state;
        private ObjectStates states;
        private CatalogInfo catalogInfo;
        private ProviderConnection2 connection;
        private SafeOrderedMap schemas;

        public CatalogNode(CatalogInfo catalogInfo, ProviderConnection2 connection, ObjectStates states)
        {
            this.catalogInfo = catalogInfo;
            this.states = states;
            this.connection = connection;
            this.state = CacheScope.None;
            this.schemas = new SafeOrderedMap();
        }

        public CatalogInfo GetCatalogInfo()
        {
            return this.catalogInfo;
        }

        public void Dispatch(CacheMetadataKind kind, string schema, string name)
        {
            if (kind == CacheMetadataKind.Schema)
            {
                if (schema == null)
                {
                    // A null schema drops all cached schemas together with their tables and
                    // procedures.
                    this.schemas = new SafeOrderedMap();
                    this.state = CacheScope.None;
                }
                else
                {
                    string key = SchemaMetadataCache.ToUpperSafe(schema);
                    if (this.schemas.ContainsKey(key))
                    {
                        // Copy-on-write, so lists taken earlier keep their nodes; Partial marks
                        // that the schema list now has a gap.
                        SafeOrderedMap copy = this.schemas.Clone();
                        copy.RemoveItem(key);
                        this.schemas = copy;
                        this.state = CacheScope.Partial;
                    }
                }
            }
            else if (schema != null)
            {
                // Nothing is done if the schema is not cached, because FindSchema returns null
                // for unknown names.
                SchemaNode schemaNode = this.FindSchema(schema);
                if (schemaNode != null)
                {
                    schemaNode.ApplyToTypes(kind, name);
                }
            }
            else
            {
                // With no schema named, every cached schema applies the change.
                using (ItemEnumerator2<SchemaNode> enumerator = this.GetSchemas().i())
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.ApplyToTypes(kind, name);
                    }
                }
            }
        }

        public SchemaNode FindSchema(string schema)
        {
            SchemaNode schemaNode = null;
            string key = SchemaMetadataCache.ToUpperSafe(schema);
            if (this.schemas.ContainsKey(key))
            {
                schemaNode = (SchemaNode)this.schemas.GetValue(key);
            }
            return schemaNode;
        }

        private ItemList<SchemaNode> GetSchemas()
        {
            ItemList<SchemaNode> list = new ItemList<SchemaNode>();
            // Returns a snapshot; schemas added after the call are not in it.
            lock (this.schemas)
            {
                IDictionaryEnumerator enumerator = this.schemas.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    list.Add((SchemaNode)enumerator.Value);
                }
            }
            return list;
        }

        public void RequestLoad(string schema, string[] types, CacheScope scope)
        {
            // Sets the given scope on the table-type nodes named in types, or all of them when
            // types or its first element is null, for one schema or, with a null schema, for every
            // cached one.
            this.ApplyStates(CacheMetadataKind.Table, scope, schema, types);
        }

        public void SetStateFor(string schema, CacheScope scope)
        {
            // Same for the procedure state; schemas not yet cached are not touched.
            this.ApplyStates(CacheMetadataKind.Procedure, scope, schema, null);
        }

        public void Route(CacheMetadataKind kind, string schema, string name, object entry)
        {
            if (kind == CacheMetadataKind.Schema)
            {
                // For Schema entries the key comes from name, not schema, and entry must be a
                // SchemaInfo.
                string key = SchemaMetadataCache.ToUpperSafe(name);
                if (!this.schemas.ContainsKey(key))
                {
                    this.schemas.AddItem(key, new SchemaNode((SchemaInfo)entry, this.connection, this.states));
                }
                else
                {
                    // Re-adding a schema replaces its node with an empty one, dropping its tables
                    // and procedures, and moves it to the end of the order.
                    this.schemas.RemoveItem(key);
                    this.schemas.AddItem(key, new SchemaNode((SchemaInfo)entry, this.connection, this.states));
                }
                return;
            }
            SchemaNode schemaNode = null;
            string schemaKey = SchemaMetadataCache.ToUpperSafe(schema);
            if (this.schemas.ContainsKey(schemaKey))
            {
                schemaNode = (SchemaNode)this.schemas.GetValue(schemaKey);
            }
            else
            {
                // A schema first seen through a table or procedure gets a SchemaInfo built from
                // this catalog's name (null when catalogInfo is null) and the schema name.
                schemaNode = new SchemaNode(new SchemaInfo((this.catalogInfo == null) ? null : this.catalogInfo.GetCatalogName(), schema, null), this.connection, this.states);
                this.schemas.AddItem(schemaKey, schemaNode);
            }
            schemaNode.AddEntry(kind, name, entry);
        }

        public ItemList<object> CollectValues(CacheMetadataKind kind, string schema, string name, string[] types)
        {
            ItemList<SchemaNode> nodes = new ItemList<SchemaNode>();
            if (schema == null)
            {
                nodes.H(this.GetSchemas());
            }
            else
            {
                SchemaNode schemaNode = this.FindSchema(schema);
                if (schemaNode != null)
                {
                    nodes.Add(schemaNode);
                }
            }
            if (CacheMetadataKind.Schema == kind)
            {
                // All schemas can only be listed from cache when this node's state is Complete; a
                // named schema that is cached is returned regardless, and a missing one gives an
                // empty list only when Complete.
                if ((schema == null) && (this.state != CacheScope.Complete))
                {
                    return null;
                }
                if ((nodes.CM() == 0) && (this.state != CacheScope.Complete))
                {
                    return null;
                }
                ItemList<object> schemaInfos = new ItemList<object>();
                ItemEnumerator2<SchemaNode> enumerator = nodes.i();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        SchemaNode node = enumerator.Current;
                        schemaInfos.Add(node.GetSchemaInfo());
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                return schemaInfos;
            }
            // Only a Table request while states.loadState is Complete bypasses these guards;
            // missing schemas then simply contribute nothing.
            if ((states.loadState != CacheScope.Complete) || (CacheMetadataKind.Table != kind))
            {
                if ((schema == null) && (this.state != CacheScope.Complete))
                {
                    return null;
                }
                if ((nodes.CM() == 0) && (this.state != CacheScope.Complete))
                {
                    return null;
                }
            }
            ItemList<object> values = new ItemList<object>();
            ItemEnumerator2<SchemaNode> nodeEnumerator = nodes.i();
            try
            {
                while (nodeEnumerator.MoveNext())
                {
                    ItemList<object> result = nodeEnumerator.Current.Query(kind, name, types);
                    if (result == null)
                    {
                        // Any schema that cannot answer makes the whole result null.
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

        private void ApplyStates(CacheMetadataKind kind, CacheScope scope, string schema, string[] types)
        {
            // A null schema applies to every cached schema; a named one that is not cached is
            // ignored.
            if (schema == null)
            {
                using (ItemEnumerator2<SchemaNode> enumerator = this.GetSchemas().i())
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.SetTypeStates(kind, scope, types);
                    }
                }
            }
            else
            {
                SchemaNode schemaNode = this.FindSchema(schema);
                if (schemaNode != null)
                {
                    schemaNode.SetTypeStates(kind, scope, types);
                }
            }
        }
    }
}
