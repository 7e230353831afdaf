// ItemList2.y(count), room made for that many items (RowDeduplicator before it adds a row's values, where 087's twin
// ResultRowSet.CreateRow calls Reserve, its list's SetCapacity).
namespace ODataProvider {
    public partial class ItemList2<T> {
        public void y(int count) {
            if (Capacity < count) {
                Capacity = count;
            }
        }
    }
}
