/*
 * Presents one pivot bucket map as a one-row result set with one column per pivot value. The
 * constructor turns each pivot value name into a lookup key. LoadRow looks up each key in the map
 * and caches the first element of the entry it finds. Next then yields that single row once per
 * load.
 */
namespace ODataProvider {
    internal sealed class PivotResultSet : EvdeFen.Sql.IResultSet {
        private EvdeFen.Sql.ColumnInfo[] columns;
        private IRowValue[] values;
        private RowKeyGroup[] keys;
        private bool countAggregation;
        /// <summary>
        /// Builds a one-element composite term around the value; keys made here are matched against
        /// the map entries that AggregateColumn creates with this same method.
        /// </summary>
        public static RowKeyGroup CreateKey(IRowValue value) {
            ExpandableTerm term = CompositeTerm.CreateTerm(true, "", (IRowNode)null, new int[]{1}, new int[]{1});
            ((IRecordList)term).AddValue(value);
            return term;
        }
        private int position = -1;
        public PivotResultSet(EvdeFen.Sql.ColumnInfo[] columns, ItemList2<string> pivotValues, bool countAggregation) {
            this.columns = columns;
            values = new IRowValue[this.columns.Length];
            keys = new RowKeyGroup[this.columns.Length];
            for (int index = 0; index < this.columns.Length; index++) {
                // Pivot values are indexed by column position, so pivotValues needs at least as
                // many entries as there are columns.
                keys[index] = CreateKey(new ValueHolder((object)pivotValues.VI(index), 16, false));
            }
            this.countAggregation = countAggregation;
        }
        public void LoadRow(IRowValue row) {
            ExpressionKeyedMap map = (ExpressionKeyedMap)row.GetValue();
            for (int index = 0; index < columns.Length; index++) {
                if (map.ContainsKey(keys[index])) {
                    values[index] = map.FindValue(keys[index]).GetRowAt(0);
                } else {
                    // A pivot value missing from the map yields UnknownValue under count
                    // aggregation and NullValue otherwise.
                    values[index] = countAggregation ? ConstantValue.UnknownValue : ConstantValue.NullValue;
                }
            }
            position = -1;
        }
        public bool Previous() {
            return false;
        }
        public bool Next() {
            // From -1, the first Next moves to 0 and returns true; every later call returns false
            // until LoadRow or Absolute(-1) resets the position.
            if (position + 1 > 0) {
                return false;
            }
            position++;
            return true;
        }
        public bool Absolute(int row) {
            if (row == -1) {
                position = -1;
                return true;
            }
            return false;
        }
        public void Close() {
        }
        public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
            return columns;
        }
        public object GetValue(int index) {
            // An index outside the column range returns null instead of throwing.
            if (index < 0 || index >= columns.Length) {
                return null;
            }
            return values[index];
        }
        public object GetValue(int index, int type) {
            return GetValue(index);
        }
        public int GetColumnCount() {
            return columns.Length;
        }
        public int GetRowsAffected() {
            return 0;
        }
        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
        }
    }
}
