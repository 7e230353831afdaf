/*
 * Computes a formula column over groups of rows. Bind picks an optional partition child
 * (IsSelected) and an optional order child (IsExpanded) and creates a keyed map for each.
 * SetRowIndex is then called for every row to collect it. Without either child, the first row's
 * value is copied into each row. With only a partition, rows of a partition receive the value held
 * by that partition's first row. With an order child, rows are stored by order key. GetMergedRows
 * runs after collection, walks the ordered rows so that rows with equal keys share one value, and
 * clears the maps for the next evaluation.
 */
namespace ODataProvider {
    internal sealed class GroupedFormulaColumn : Ar, IRowMerger, IRowNode, IValueSink {
        /// <summary>
        /// Maps each partition key to the first row seen for it, and that row serves as the group's
        /// shared state; it exists only when Bind found a partition child.
        /// </summary>
        private RowSet partitionMap;
        private IRowNode partitionNode;
        /// <summary>
        /// Rows stored under the order child's value, with a comparer built from the query context;
        /// iterating its Keys drives the pass in GetMergedRows.
        /// </summary>
        private IKeyedCache<IRecordList, IRowCollection> orderedRows;
        private IRowNode orderNode;
        /// <summary>
        /// Holds the value when there is neither a partition nor an order child; it is set by the
        /// first SetRowIndex call and cleared in GetMergedRows.
        /// </summary>
        private IRowCollection firstRow;
        /// <summary>
        /// Slot of the row that ApplyState reads into currentValue; it is taken from the first node
        /// given to SetNodes and stays 0 otherwise.
        /// </summary>
        private int valueIndex;
        /// <summary>
        /// These four fields are written together by ApplyState and read back through
        /// GetCurrentValue, GetResultCount, GetIsFirstRow and GetRowLimit, so they always reflect
        /// the latest ApplyState call.
        /// </summary>
        private IRowValue currentValue;
        private int resultCount;
        private bool isFirstRow;
        private int rowLimit;
        public GroupedFormulaColumn(EvdeFen.Sql.SqlFormulaColumn column, IRowNode parent) : base(column, parent) {
            // A formula without parameters gets a constant-true expression as its join.
            if (column.GetParameters() == null || column.GetParameters().Size() == 0) {
                SetJoin(null, new AliasedTableExpression(EvdeFen.Sql.SqlValueExpression.GetTrueValueInstance(), (IRowNode)this, ""));
            }
        }
        /// <summary>
        /// Overwrites one slot by removing it and reinserting at the same index, so the row length
        /// is unchanged.
        /// </summary>
        private static void ReplaceAt(IRowCollection rows, int index, IRowValue value) {
            rows.RemoveAt(index);
            rows.Insert(index, value);
        }
        /// <summary>
        /// The state is stored before FindRow is called with a null row; a null row makes
        /// GetCurrentValue return currentValue, so these assignments must precede that call.
        /// </summary>
        private void ApplyState(IRowCollection row, IRowCollection source, int count, bool first, int limit) {
            r(source, this.GetIndex(), false);
            currentValue = row.GetRowAt(valueIndex);
            resultCount = count;
            isFirstRow = first;
            this.rowLimit = limit;
            this.FindRow((IRowCollection)null);
        }
        /// <summary>
        /// The index is set before r and FindRow run, so both see it.
        /// </summary>
        public IRowValue MergeRows(IRowCollection target, IRowCollection source, int index) {
            SetIndex(index);
            r(source, index, true);
            return this.FindRow(target);
        }
        /// <summary>
        /// Must be called for every row before GetMergedRows, which reads the maps and firstRow
        /// filled here.
        /// </summary>
        public void SetRowIndex(IRowCollection row, int limit) {
            // Without a partition or an order child, the first row of the evaluation holds the value.
            // Every later row receives a copy of that value in this column's slot.
            if (this.partitionNode == null && orderNode == null) {
                R();
                if (firstRow == null) {
                    firstRow = row;
                }
                ApplyState(row, firstRow, 0, false, limit);
                ReplaceAt(row, this.GetIndex(), firstRow.GetRowAt(this.GetIndex()));
                return;
            }
            // The partition key is marked read-only before it is used for lookup and insertion.
            if (this.partitionNode != null) {
                bool unordered = orderNode == null;
                R();
                RowKeyGroup key = (RowKeyGroup)(object)this.partitionNode.GetRow(row);
                key.SetReadOnly(true);
                IRowCollection group = partitionMap.FindValue(key);
                // The first row of a partition loses slot 0 and is stored as the partition's
                // entry; when there is no order child it also supplies the state with first set to
                // true.
                if (group == null) {
                    row.RemoveAt(0);
                    partitionMap.AddIfAbsent(key, (TrackedRow)(object)row);
                    if (unordered) {
                        ApplyState(row, row, 0, true, limit);
                    }
                    group = row;
                } else if (unordered) {
                    ApplyState(row, group, 0, false, limit);
                    ReplaceAt(row, this.GetIndex(), group.GetRowAt(this.GetIndex()));
                }
                group.RemoveAt(group.GetVersion() + 1);
            }
            // With an order child every row is also stored by its order key; unlike the partition
            // key, this key is left writable.
            if (orderNode != null) {
                IRecordList orderKey = (IRecordList)(object)orderNode.GetRow(row);
                orderKey.SetReadOnly(false);
                orderedRows.Add2(orderKey, row);
            }
        }
        /// <summary>
        /// Without an order child, this only calls GetRow on firstRow or on each partition group
        /// and returns null. Otherwise it returns all collected rows in key iteration order, each
        /// with this column's slot filled in.
        /// </summary>
        public ItemList2<IRowCollection> GetMergedRows(IQueryContext context) {
            R();
            ItemList2<IRowCollection> result;
            IRowCollection currentGroup, current;
            IRecordList previousKey;
            int limit;
            if (orderNode == null) {
                if (this.partitionNode == null) {
                    this.GetRow(firstRow);
                    firstRow = null;
                    return null;
                }
                foreach (TrackedRow group in partitionMap.Values()) {
                    this.GetRow(group);
                }
                partitionMap.Clear();
                return null;
            }
            result = new ItemList2<IRowCollection>();
            currentGroup = null;
            current = null;
            previousKey = null;
            // Without a partition, limit stays the number of order keys; with a partition it
            // becomes the group's GetVersion() whenever the group changes.
            limit = orderedRows.Keys().Count;
            foreach (IRecordList key in orderedRows.Keys()) {
                IRowCollection row = orderedRows.Get(key);
                result.Add(row);
                int comparison;
                // The first key always counts as a change (comparison 1), so a value is computed
                // for it.
                if (previousKey == null) {
                    previousKey = key;
                    current = row;
                    comparison = 1;
                } else {
                    // The key is read-only only for the comparison and is restored in finally.
                    // previousKey advances only when keys differ, so each run of equal keys is
                    // compared with its first member.
                    key.SetReadOnly(true);
                    try {
                        comparison = key.Sort(previousKey, context);
                        if (comparison != 0) {
                            previousKey = key;
                        }
                    } finally {
                        key.SetReadOnly(false);
                    }
                }
                bool newGroup = false;
                Ay value;
                // A changed order key starts a fresh copy of the current state; equal keys skip
                // this block and reuse current. For example, keys 1, 1, 2 make the second row
                // share the first row's copy, and the third row gets a new one.
                if (comparison != 0) {
                    Ay aggregate;
                    if (this.partitionNode != null) {
                        RowKeyGroup groupKey = (RowKeyGroup)(object)this.partitionNode.GetRow(row);
                        groupKey.SetReadOnly(true);
                        IRowCollection group = partitionMap.FindValue(groupKey);
                        // The partition change is detected by reference: the group object looked
                        // up in the map differs from the previous one.
                        if ((object)group != (object)currentGroup) {
                            currentGroup = group;
                            newGroup = true;
                            limit = group.GetVersion();
                        }
                    }
                    current = current.Copy();
                    aggregate = ((Ay)(object)current.GetRowAt(this.GetIndex())).N();
                    this.GetRow(current);
                    // On a partition change, C() is applied to the aggregate and comparison is
                    // normalized to 1, so a negative comparison result never reaches ApplyState
                    // together with a new group.
                    if (newGroup) {
                        aggregate.C();
                        comparison = 1;
                    }
                    ReplaceAt(current, this.GetIndex(), aggregate);
                }
                ApplyState(row, current, comparison, newGroup, limit);
                value = (Ay)(object)current.GetRowAt(this.GetIndex());
                // When m() is false, the row receives N() of the shared value instead of the value
                // held in current.
                if (!m()) {
                    value = value.N();
                }
                ReplaceAt(row, this.GetIndex(), value);
            }
            // Skipped when no rows were collected.
            if (current != null) {
                this.GetRow(current);
            }
            // Both maps are emptied so the next evaluation starts fresh; the path without an order
            // child clears firstRow instead.
            orderedRows.Clear();
            if (this.partitionNode != null) {
                partitionMap.Clear();
            }
            return result;
        }
        /// <summary>
        /// True only when GetText() matches one of five ColumnConstants names under NameComparer.K.
        /// </summary>
        public bool IsMerged() {
            return NameComparer.K(GetText(), ColumnConstants.L) || NameComparer.K(GetText(), ColumnConstants.H) || NameComparer.K(GetText(), ColumnConstants.A) || NameComparer.K(GetText(), ColumnConstants.X) || NameComparer.K(GetText(), ColumnConstants.b);
        }
        public override ItemList2<IJoinNode> GetChildren() {
            return base.GetChildren();
        }
        /// <summary>
        /// The children are copied before the loop, and SetJoin(child, null) runs for every child,
        /// whether it is selected, expanded or neither.
        /// </summary>
        public override void Bind(IQueryContext context) {
            base.Bind(context);
            ItemList2<IJoinNode> children = g();
            if (children != null) {
                ItemList2<IJoinNode> copy = new ItemList2<IJoinNode>();
                copy.W(children);
                using (ItemEnumerator<IJoinNode> enumerator = copy.A()) {
                    while (enumerator.MoveNext()) {
                        IJoinNode child = enumerator.get_Current();
                        // If several children are selected or expanded, the last one wins and gets
                        // a new map.
                        if (child.IsSelected()) {
                            partitionMap = new ExpressionKeyedMap(context);
                            this.partitionNode = child;
                        } else if (child.IsExpanded()) {
                            orderedRows = new ComparerKeyedMap<IRecordList, IRowCollection>(context);
                            orderNode = child;
                        }
                        SetJoin(child, null);
                    }
                }
            }
            b(this.partitionNode, orderNode);
            S();
        }
        protected override ItemList2<IRowValue> GetChildValues(IRowCollection row) {
            return null;
        }
        protected override IRowValue GetValue(IRowCollection row) {
            return base.GetValue(row);
        }
        /// <summary>
        /// A null row yields currentValue, the value captured by the latest ApplyState.
        /// </summary>
        protected override IRowValue GetCurrentValue(IRowCollection row) {
            if (row != null) {
                return base.GetCurrentValue(row);
            }
            return currentValue;
        }
        protected override int GetResultCount() {
            return resultCount;
        }
        protected override bool GetIsFirstRow() {
            return isFirstRow;
        }
        protected override int GetRowLimit() {
            return this.rowLimit;
        }
        /// <summary>
        /// An empty list leaves valueIndex unchanged.
        /// </summary>
        public void SetNodes(ItemList2<IRowNode> nodes) {
            if (nodes.Ux() > 0) {
                valueIndex = nodes.VI(0).GetIndex();
            }
        }
        public override bool IsEnabled() {
            return false;
        }
        public override bool HasChildren() {
            return false;
        }
        public override bool HasParent() {
            return true;
        }
    }
}
