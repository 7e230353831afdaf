/*
 * Caches one schema: a TableTypeNode for each table and view type the provider reports, keyed by
 * upper-cased type name, and a flat procedure map with its own scope. CatalogNode hands it entries
 * through AddEntry, invalidations through ApplyToTypes, load scopes through SetTypeStates, and
 * reads through Query. Reads follow one rule throughout: listing everything needs a Complete
 * scope, a named lookup succeeds if the name is cached, and otherwise null comes back.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System.Collections;

    sealed class SchemaNode
    {
        private CacheScope procedureState;
        private SafeOrderedMap procedures;
        private ObjectStates states;
        private SchemaInfo schemaInfo;
        private SafeOrderedMap tableTypes;
        private ProviderConnection2 connection;

        internal SchemaNode(SchemaInfo schemaInfo, ProviderConnection2 connection, ObjectStates states)
        {
            this.schemaInfo = schemaInfo;
            this.states = states;
            this.procedureState = CacheScope.None;
            this.procedures = new SafeOrderedMap();
            this.tableTypes = new SafeOrderedMap();
            this.connection = connection;
            // Type nodes exist only for the types this extension reports, fixed at construction.
            ITableTypeExtension extension = connection.GetTableTypeExtension();
            string[] tableTypeNames = extension.GetTableTypes();
            for (int i = 0; i < tableTypeNames.Length; i++)
            {
                this.tableTypes.AddItem(tableTypeNames[i].ToUpper(), new TableTypeNode(tableTypeNames[i], this.states));
            }
            tableTypeNames = extension.GetViewTypes();
            for (int i = 0; i < tableTypeNames.Length; i++)
            {
                // Keys are upper-cased with ToUpper; a name reported twice, or as both a table and
                // a view type, makes AddItem throw, since OrderedDictionary.Add rejects duplicate
                // keys.
                this.tableTypes.AddItem(tableTypeNames[i].ToUpper(), new TableTypeNode(tableTypeNames[i], this.states));
            }
        }

        private static ItemList<object> CollectEntries(CacheScope scope, string name, SafeOrderedMap map)
        {
            ItemList<object> list = new ItemList<object>();
            if (name == null)
            {
                lock (map)
                {
                    IDictionaryEnumerator enumerator = map.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        list.Add(enumerator.Value);
                    }
                }
            }
            else
            {
                string key = SchemaMetadataCache.ToUpperSafe(name);
                if (map.ContainsKey(key))
                {
                    list.Add(map.GetValue(key));
                }
            }
            // e.g. with scope Partial: name null gives null, a cached "P1" gives a one-entry list,
            // and an uncached name gives null; with Complete, an uncached name gives an empty list
            // instead.
            if ((name == null) && (scope != CacheScope.Complete))
            {
                return null;
            }
            if ((list.CM() == 0) && (scope != CacheScope.Complete))
            {
                return null;
            }
            return list;
        }

        public SchemaInfo GetSchemaInfo()
        {
            return this.schemaInfo;
        }

        public void ApplyToTypes(CacheMetadataKind kind, string name)
        {
            if (kind == CacheMetadataKind.Table)
            {
                // Only the types keyed exactly "TABLE" and "VIEW" are invalidated; other reported
                // types keep their entries.
                if (this.tableTypes.ContainsKey("TABLE"))
                {
                    TableTypeNode tableNode = (TableTypeNode)this.tableTypes.GetValue("TABLE");
                    tableNode.SetFilter(name);
                }
            }
            else if (kind == CacheMetadataKind.View)
            {
                if (this.tableTypes.ContainsKey("VIEW"))
                {
                    TableTypeNode viewNode = (TableTypeNode)this.tableTypes.GetValue("VIEW");
                    viewNode.SetFilter(name);
                }
            }
            else if (kind == CacheMetadataKind.Procedure)
            {
                if (name != null)
                {
                    string key = SchemaMetadataCache.ToUpperSafe(name);
                    // The map is copied, the name removed and the copy swapped in; state drops to
                    // Partial even if the name was not cached, since OrderedDictionary.Remove
                    // ignores missing keys.
                    SafeOrderedMap copy = this.procedures.Clone();
                    copy.RemoveItem(key);
                    this.procedures = copy;
                    this.procedureState = CacheScope.Partial;
                }
                else
                {
                    // A null name drops every procedure and resets the scope to None.
                    this.procedures = new SafeOrderedMap();
                    this.procedureState = CacheScope.None;
                }
            }
        }

        public void SetTypeStates(CacheMetadataKind kind, CacheScope scope, string[] types)
        {
            if (kind == CacheMetadataKind.Table)
            {
                using (ItemEnumerator2<TableTypeNode> enumerator = this.GetTypeNodes(types).i())
                {
                    while (enumerator.MoveNext())
                    {
                        TableTypeNode typeNode = enumerator.Current;
                        // A Complete scope is never lowered here; only invalidation through
                        // ApplyToTypes or SetFilter lowers it.
                        if (typeNode.state != CacheScope.Complete)
                        {
                            typeNode.state = scope;
                        }
                    }
                }
            }
            else if ((CacheMetadataKind.Procedure == kind) && (this.procedureState != CacheScope.Complete))
            {
                this.procedureState = scope;
            }
        }

        /// <summary>
        /// A table with no type is filed under "TABLE". A table of a type the provider did not
        /// list is not cached.
        /// </summary>
        public void AddEntry(CacheMetadataKind kind, string name, object entry)
        {
            // Only Table and Procedure entries are stored; other kinds, View included, are
            // ignored.
            if (kind == CacheMetadataKind.Table)
            {
                TableTypeNode typeNode = null;
                // entry must be a TableInfo; its type picks the type node, matched upper-cased.
                string str = ((TableInfo)entry).GetTableType();
                if (str == null)
                {
                    str = "TABLE";
                }
                else
                {
                    str = str.ToUpper();
                }
                if (this.tableTypes.ContainsKey(str))
                {
                    typeNode = (TableTypeNode)this.tableTypes.GetValue(str);
                }
                if (typeNode != null)
                {
                    typeNode.AddEntry(name, entry);
                }
            }
            else if (kind == CacheMetadataKind.Procedure)
            {
                // A procedure with a known name is replaced and moved to the end of the order.
                string key = SchemaMetadataCache.ToUpperSafe(name);
                if (this.procedures.ContainsKey(key))
                {
                    this.procedures.RemoveItem(key);
                    this.procedures.AddItem(key, entry);
                }
                else
                {
                    this.procedures.AddItem(key, entry);
                }
            }
        }

        public ItemList<object> Query(CacheMetadataKind kind, string name, string[] types)
        {
            if (kind == CacheMetadataKind.Procedure)
            {
                return this.GetProcedures(name);
            }
            if (kind == CacheMetadataKind.Table)
            {
                return this.GetTables(name, types);
            }
            // Any other kind, including View and Schema, cannot be answered here.
            return null;
        }

        private ItemList<TableTypeNode> GetTypeNodes(string[] types)
        {
            ItemList<TableTypeNode> list = new ItemList<TableTypeNode>();
            // A null array or a null first element selects every type node; otherwise unknown type
            // names are skipped.
            if ((types == null) || (types[0] == null))
            {
                lock (this.tableTypes)
                {
                    IDictionaryEnumerator enumerator = this.tableTypes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        list.Add((TableTypeNode)enumerator.Value);
                    }
                }
            }
            else
            {
                for (int i = 0; i < types.Length; i++)
                {
                    string key = types[i].ToUpper();
                    if (this.tableTypes.ContainsKey(key))
                    {
                        list.Add((TableTypeNode)this.tableTypes.GetValue(key));
                    }
                }
            }
            return list;
        }

        private ItemList<object> GetProcedures(string name)
        {
            return CollectEntries(this.procedureState, name, this.procedures);
        }

        /// <summary>
        /// As in GetTypeNodes, a null array or a null first element means all types; requested
        /// types the provider does not know are skipped without failing.
        /// </summary>
        private ItemList<object> GetTables(string name, string[] types)
        {
            ItemList<object> list = new ItemList<object>();
            ItemList<string> typeKeys = new ItemList<string>();
            // An empty array, unlike in GetTypeNodes, takes the else branch and yields an empty
            // list.
            if (types == null || (types.Length > 0 && types[0] == null))
            {
                lock (this.tableTypes)
                {
                    IDictionaryEnumerator enumerator = this.tableTypes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        typeKeys.Add((string)enumerator.Key);
                    }
                }
            }
            else
            {
                for (int i = 0; i < types.Length; i++)
                {
                    // Upper-cased to match the keys the constructor made.
                    typeKeys.Add(types[i].ToUpper());
                }
            }
            for (int i = 0; i < typeKeys.CM(); i++)
            {
                string key = typeKeys.hx(i);
                if (this.tableTypes.ContainsKey(key))
                {
                    ItemList<object> entries = ((TableTypeNode)this.tableTypes.GetValue(key)).Collect(name);
                    if (entries == null)
                    {
                        // One type node unable to answer makes the whole result null.
                        return null;
                    }
                    list.H(entries);
                }
            }
            return list;
        }
    }
}
