/*
 * Caches the entries of one table type, keyed through SchemaMetadataCache.ToUpperSafe, with a
 * scope saying whether the list is complete. AddEntry stores, Collect reads under the same null
 * rules as SchemaNode, and SetFilter invalidates.
 */
namespace SqlFunctions
{
    sealed class TableTypeNode
    {
        /// <summary>
        /// Public; SchemaNode.SetTypeStates sets it unless it is already Complete, and SetFilter
        /// lowers it.
        /// </summary>
        public CacheScope state;
        private string typeName;
        private ObjectStates states;
        private SafeOrderedMap entries;

        public TableTypeNode(string typeName, ObjectStates states)
        {
            this.typeName = typeName;
            this.entries = new SafeOrderedMap();
            this.states = states;
            this.state = CacheScope.None;
        }

        public void AddEntry(string name, object entry)
        {
            string key = SchemaMetadataCache.ToUpperSafe(name);
            if (this.entries.ContainsKey(key))
            {
                // Removing then adding moves a replaced entry to the end of the order.
                this.entries.RemoveItem(key);
                this.entries.AddItem(key, entry);
            }
            else
            {
                this.entries.AddItem(key, entry);
            }
        }

        public ItemList<object> Collect(string name)
        {
            ItemList<object> list = new ItemList<object>();
            if (name == null)
            {
                lock (this.entries)
                {
                    System.Collections.IDictionaryEnumerator enumerator = this.entries.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        list.Add(enumerator.Value);
                    }
                }
            }
            else
            {
                string key = SchemaMetadataCache.ToUpperSafe(name);
                if (this.entries.ContainsKey(key))
                {
                    list.Add(this.entries.GetValue(key));
                }
            }
            // Listing all needs Complete; a named lookup returns the cached entry, or null when it
            // is missing unless Complete, which gives an empty list.
            if ((name == null) && (this.state != CacheScope.Complete))
            {
                return null;
            }
            if ((list.CM() == 0) && (this.state != CacheScope.Complete))
            {
                return null;
            }
            return list;
        }

        public void SetFilter(string name)
        {
            if (name == null)
            {
                // A null name clears every entry and resets the scope to None.
                this.entries = new SafeOrderedMap();
                this.state = CacheScope.None;
            }
            else
            {
                string key = SchemaMetadataCache.ToUpperSafe(name);
                // Copy, remove and swap, so lists already collected keep the entry; the scope
                // becomes Partial even when the name was not cached.
                SafeOrderedMap copy = this.entries.Clone();
                copy.RemoveItem(key);
                this.entries = copy;
                this.state = CacheScope.Partial;
            }
        }
    }
}
