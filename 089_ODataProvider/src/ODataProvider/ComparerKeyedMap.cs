/*
 * A map ordered by ExpressionComparer, which lets each key compare itself to another through its
 * own Sort with the query context. Keys and Values expose the base collections as methods.
 */
using System;
using System.Collections.Generic;
namespace ODataProvider {
    internal class ComparerKeyedMap<TKey, TValue> : FunctionMap<TKey, TValue>, IKeyedCache<TKey, TValue> where TKey : IRecordList {
        public ComparerKeyedMap(IQueryContext context) : base((IComparer<TKey>) new ComparerKeyedMap<TKey, TValue>.ExpressionComparer(context)) {}

        public System.Collections.Generic.ICollection<TKey> Keys() {
            return base.Keys;
        }

        public System.Collections.Generic.ICollection<TValue> Values() {
            return base.Values;
        }
        public sealed class ExpressionComparer : IComparer<TKey> {
            private IQueryContext context;
            public ExpressionComparer(IQueryContext queryContext) {
                context = queryContext;
            }

            /// <summary>
            /// A null left key sorts before any non-null key by returning -2147483647, and two
            /// nulls count as equal. A null right key is passed to left.Sort unchanged.
            /// </summary>
            public int Compare(TKey left, TKey right) {
                if (left != null) {
                    return left.Sort((IRecordList) right, context);
                }
                if (right != null) {
                    return -2147483647;
                }
                return 0;
            }
        }
    }
}
