/*
 * Caches TrackedRow values keyed by RowKeyGroup, in the order set by the comparer from
 * ComparerKeyedMap. AddIfAbsent and FindValue swap a null key for one shared placeholder term, so
 * null can be stored and found like any other key. AddIfAbsent keeps the first value stored under
 * a key.
 */
using EvdeFen.Sql;
namespace ODataProvider {
    internal class ExpressionKeyedMap : ComparerKeyedMap<RowKeyGroup, TrackedRow>, RowSet, IKeyedCache<RowKeyGroup, TrackedRow> {
        public ExpressionKeyedMap(IQueryContext context) : base(context) {}

        public void AddIfAbsent(RowKeyGroup key, TrackedRow value) {
            if (key == null) {
                key = NullKey;
            }
            if (!ContainsKey(key)) {
                Add(key, value);
            }
        }

        public TrackedRow FindValue(RowKeyGroup key) {
            if (key == null) {
                key = NullKey;
            }
            if (ContainsKey(key)) {
                return Get(key);
            }
            return null;
        }

        /// <summary>
        /// A null list clears the whole map, while a given list removes only the keys it holds.
        /// </summary>
        public void RemoveAll(ItemList2<RowKeyGroup> keys) {
            if (keys == null) {
                Clear();
                return;
            }
            using (ItemEnumerator<RowKeyGroup> enumerator = keys.A()) {
                while (enumerator.MoveNext()) {
                    RowKeyGroup key = enumerator.Current;
                    Remove(key);
                }
            }
        }

        public bool IsEmpty() {
            return Count == 0;
        }
        /// <summary>
        /// This placeholder is shared by every instance and has a constant hash code of 0.
        /// </summary>
        private static ExpandableTerm NullKey = new ExpressionKeyedMap.NullKeyExpression();
        private sealed class NullKeyExpression : ExpandableTerm {
            public NullKeyExpression() : base("pseudonull", (IRowNode) null) {}

            public override int GetHashCode() {
                return 0;
            }
        }
    }
}
