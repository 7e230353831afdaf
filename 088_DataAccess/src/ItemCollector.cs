namespace DataAccess {
    using EvdeFen.Sql;
    
    /// <summary>
    /// Collects items.
    /// </summary>
    class ItemCollector : IPageHandler {
        /// <summary>
        /// Add an item.
        /// </summary>
        public void AddItem(ConnectionProperties2 item) {
            ((MirorelItemView)(object)item).SetWritable(true);
            // Each item is marked writable before it is stored.
            D.Add(item);
        }

        /// <summary>
        /// Returns all items.
        /// </summary>
        /// <return>items.</return>
        internal ItemList2<ConnectionProperties2> GetItems() {
            return D;
        }

        /// <summary>
        /// Returns all items then empties the item list.
        /// </summary>
        /// <return>items.</return>
        internal ItemList2<ConnectionProperties2> TakeItems() {
            // The current list is returned and a new one takes its place, so callers keep the old
            // items without seeing later additions.
            ItemList2<ConnectionProperties2> v = D;
            D = new ItemList2<ConnectionProperties2>();
            return v;
        }

        private ItemList2<ConnectionProperties2> D = new ItemList2<ConnectionProperties2>();
    }
}
