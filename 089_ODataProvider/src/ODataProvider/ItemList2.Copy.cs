// ItemList2.CopyItems, the items as an array, as src/ODataProvider/ProcedureStatement.cs reads them.
namespace ODataProvider {
    public partial class ItemList2<T> {
        public T[] CopyItems() { return ToArray(); }
    }
}
