// ItemList2.CopyItems, the items as an array, as ProcedureStatement.cs (in the knot) reads them.
namespace ODataProvider {
    public partial class ItemList2<T> {
        public T[] CopyItems() { return ToArray(); }
    }
}
