// ValueHolder's hash, like its twin 087's DataValue.GetHashCode: the held value's own hash, -1 for null, so that rows of
// equal values (RowValueTerm, whose list hash is made of its values' hashes and which CompositeTerm.CompareTo checks
// first) hash alike, as SlicedResultSet's rows of one key and the other row sets need them to.
namespace ODataProvider {
    internal partial class ValueHolder {
        public override int GetHashCode() {
            object held = GetValue();
            return held == null ? -1 : held.GetHashCode();
        }
    }
}
