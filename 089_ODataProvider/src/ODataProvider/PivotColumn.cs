/*
 * Turns a pivot formula into one output column per pivot value. Parse reads the parameters: the
 * first names the aggregation, and the rest are the pivot values. Open builds a PivotResultSet
 * over this column's infos. For each row, GetResultSet loads the row's last slot, a keyed map of
 * buckets, so GetResultValue can read one value per pivot value by position.
 */
namespace ODataProvider {
    internal sealed class PivotColumn : iT {
        private bool isCountAggregation;
        private ItemList2<string> pivotValues;
        private PivotResultSet resultSet;
        public PivotColumn(EvdeFen.Sql.SqlFormulaColumn column, IRowNode parent, ItemList2<EvdeFen.Sql.SqlTable> tables) : base(column.GetAlias(), parent) {
            Parse(column);
        }
        private void Parse(EvdeFen.Sql.SqlFormulaColumn column) {
            // At least two parameters are required, one aggregation name and one or more pivot
            // values; fewer throws.
            if (column.GetParameters() == null || column.GetParameters().Size() < 2) {
                throw new System.Exception("Wrong pivot data.");
            }
            this.pivotValues = new ItemList2<string>();
            string aggregation;
            for (int index = 1; index < column.GetParameters().Size(); index++) {
                string name = ((EvdeFen.Sql.SqlColumn)(object)column.GetParameters().Get(index)).GetColumnName();
                this.pivotValues.Add(name);
            }
            aggregation = ((EvdeFen.Sql.SqlColumn)(object)column.GetParameters().Get(0)).GetColumnName();
            // Only this marker name selects count semantics, which changes what the result set
            // reports for pivot values missing from a row.
            isCountAggregation = NameComparer.K(aggregation, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
        }
        /// <summary>
        /// A non-null new child whose text equals a pivot value name is dropped without calling the
        /// base; a null new child always reaches the base.
        /// </summary>
        public override void ReplaceChild(IJoinNode oldChild, IJoinNode newChild) {
            if (newChild != null) {
                using (ItemEnumerator<string> enumerator = this.pivotValues.A()) {
                    while (enumerator.MoveNext()) {
                        string name = enumerator.get_Current();
                        if (NameComparer.K(newChild.GetText(), name)) {
                            return;
                        }
                    }
                }
            }
            base.ReplaceChild(oldChild, newChild);
        }
        public override void Open(IQueryContext context) {
            base.Open(context);
            resultSet = new PivotResultSet(P(), this.pivotValues, isCountAggregation);
        }
        /// <summary>
        /// Does nothing; the result set is created in Open instead.
        /// </summary>
        protected override void InitializeSource(IQueryContext context) {
        }
        /// <summary>
        /// Every output column copies type, size, precision and flags from the first node's column
        /// info and takes the pivot value as both its name and its label. For example, pivot values
        /// A and B yield two infos named A and B.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo[] BuildColumnInfos() {
            IRowNode[] nodes = R();
            if (nodes == null || nodes.Length < 1) {
                throw new System.Exception("Pivot column should be specified.");
            }
            EvdeFen.Sql.ColumnInfo source = nodes[0].GetColumnInfo(nodes[0].GetLevel(), 0);
            EvdeFen.Sql.ColumnInfo[] infos = new EvdeFen.Sql.ColumnInfo[this.pivotValues.Ux()];
            int position = 0;
            using (ItemEnumerator<string> enumerator = this.pivotValues.A()) {
                while (enumerator.MoveNext()) {
                    string name = enumerator.get_Current();
                    EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.MetaInfo(this.GetIndex(), source.GetCatalogName(), source.GetSchemaName(), GetText(), GetText(), name, name, source.GetDataType(), source.GetBinaryDataType(), source.GetColumnSize(), source.GetPrecision(), source.GetScale(), source.GetIsDbGenerated(), source.GetIsOwnedByDB(), source.GetIsHidden(), source.GetIsNullable(), source.GetIsReadonly(), source.GetIsKey(), source.GetIsAutoIncrement(), null, null, null);
                    infos[position++] = info;
                }
            }
            return infos;
        }
        protected override EvdeFen.Sql.IResultSet GetResultSet(IRowCollection row) {
            // Only the row's last slot is loaded; LoadRow also resets the cursor, so Next yields
            // exactly one row for this load.
            resultSet.LoadRow(row.GetRowAt(row.Count - 1));
            return resultSet;
        }
        protected override IRowValue GetResultValue(EvdeFen.Sql.IResultSet results, int index) {
            return (IRowValue)results.GetValue(index);
        }
    }
}
