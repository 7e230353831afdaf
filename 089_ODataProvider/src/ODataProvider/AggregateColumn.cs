/*
 * Collects pivot data into per-key buckets for a formula column. Each incoming value is a pair:
 * its first element picks a bucket key, and its second element is added to that bucket. The
 * buckets live in an ExpressionKeyedMap, which is stored as the aggregate's value and later read
 * back by PivotResultSet.
 */
namespace ODataProvider {
    internal sealed class AggregateColumn : Ar {
        public AggregateColumn(EvdeFen.Sql.SqlFormulaColumn column, IRowNode parent) : base(column, parent) {
        }
        protected override AT CreateNode(IJoinNode node, IQueryContext context) {
            return new AggregateColumn.AggregateValueNode(node.GetColumnInfo(-1, 1), context);
        }
        private sealed class AggregateValueNode : AT {
            public AggregateValueNode(EvdeFen.Sql.ColumnInfo info, IQueryContext context) : base(info, context) {
            }
            public override Ay EvaluateNode(IRowCollection row, int index, bool first) {
                Ay result = base.EvaluateNode(row, index, first);
                // A fresh empty map is installed only when index is at or past the row count;
                // otherwise the value from the base evaluation is kept.
                if (row.Count <= index) {
                    ExpressionKeyedMap map = new ExpressionKeyedMap(P());
                    result.SetValue(map);
                }
                return result;
            }
            public override IRowValue ApplyAggregate(Ay aggregate, IRowValue value, ItemList2<IRowValue> values, int index, bool first, int limit) {
                // Element 0 of the pair becomes the bucket key through the same CreateKey that
                // PivotResultSet uses for its lookups.
                ExpandableTerm pair = (ExpandableTerm)(object)value;
                IRowValue pivotValue = pair.GetRowAt(0);
                IRowValue dataValue = pair.GetRowAt(1);
                RowKeyGroup key = PivotResultSet.CreateKey(pivotValue);
                ExpressionKeyedMap map = (ExpressionKeyedMap)aggregate.GetValue();
                TrackedRow entry = map.FindValue(key);
                // The first value seen for a key creates its bucket; later values with an equal
                // key are appended to the same entry.
                if (entry == null) {
                    entry = new FlaggedRow(0, true, key);
                    map.AddIfAbsent(key, entry);
                }
                entry.AddValue(dataValue);
                return aggregate;
            }
        }
    }
}
