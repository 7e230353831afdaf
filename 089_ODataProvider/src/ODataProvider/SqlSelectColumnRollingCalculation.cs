/*
 * Evaluates scalar function calls in a select list. FormulaColumnBase keeps the argument nodes,
 * the query context and the column metadata, and routes GetValueFor and ComputeValue to two
 * abstract evaluation methods. Open must run first, because it stores the context and builds the
 * metadata. FunctionFormulaColumn binds its argument nodes and resolves the result type through a
 * wrapper context that looks up column metadata in those nodes first. On each row it gathers the
 * argument values, calls the formula's function and wraps the result with the recorded data type.
 */
namespace ODataProvider {
    internal abstract class FormulaColumnBase : TermBase {
        /// <summary>
        /// Created on first use by GetOutputColumns, so it is never null when read through that
        /// method.
        /// </summary>
        private ItemList2<IJoinNode> children;
        private EvdeFen.Sql.ColumnInfo columnInfo;
        private IQueryContext context;
        protected abstract EvdeFen.Sql.ColumnInfo CreateColumnInfo(IQueryContext p0);
        protected abstract IRowValue EvaluateValue(IRowCollection p0);
        protected abstract IRowValue EvaluateCurrent(IRowCollection p0);
        internal FormulaColumnBase(EvdeFen.Sql.SqlFormulaColumn column, string name, IRowNode parent) : base(name, parent) {
            this.Or(column);
        }
        protected IQueryContext GetContext() {
            return context;
        }
        /// <summary>
        /// Until Open has cached columnInfo this falls back to A(level); afterwards, level and kind
        /// are ignored.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo GetColumnInfo(int level, int kind) {
            if (columnInfo == null) {
                return A(level);
            }
            return columnInfo;
        }
        /// <summary>
        /// A null oldChild appends newChild. Otherwise the first child identical by reference is
        /// replaced in place, and nothing changes if none matches.
        /// </summary>
        public override void ReplaceChild(IJoinNode oldChild, IJoinNode newChild) {
            ItemList2<IJoinNode> list = this.GetOutputColumns();
            if (oldChild == null) {
                list.Add(newChild);
                return;
            }
            for (int index = 0; index < list.Ux(); index++) {
                if ((object)list.VI(index) == (object)oldChild) {
                    list.C(index, newChild);
                    return;
                }
            }
        }
        public override ItemList2<IJoinNode> GetOutputColumns() {
            if (children == null) {
                children = new ItemList2<IJoinNode>();
            }
            return children;
        }
        /// <summary>
        /// True for an empty list; false as soon as any child is not a leaf.
        /// </summary>
        public override bool AllChildrenValid() {
            using (ItemEnumerator<IJoinNode> enumerator = this.GetOutputColumns().A()) {
                while (enumerator.MoveNext()) {
                    if (!((IRowNode)enumerator.get_Current()).IsLeaf()) {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Stores the context that GetContext returns during later evaluation, then builds and
        /// caches the metadata.
        /// </summary>
        public override void Open(IQueryContext context) {
            this.context = context;
            columnInfo = CreateColumnInfo(context);
        }
        protected override IRowValue GetValueFor(IRowCollection row) {
            return EvaluateValue(row);
        }
        public override IRowValue ComputeValue(IRowCollection row) {
            return this.EvaluateCurrent(row);
        }
    }
    internal sealed class FunctionFormulaColumn : FormulaColumnBase {
        private EvdeFen.Sql.IFormula formula;
        private string alias;
        private EvdeFen.Sql.FormulaEvaluationContext evaluationContext;
        private EvdeFen.Sql.FunctionEvaluationContext functionContext;
        /// <summary>
        /// Starts at int.MaxValue; SetSizeHint changes it only for a column without a parent.
        /// </summary>
        private int sizeHint = 2147483647;
        /// <summary>
        /// Holds -99 until CreateColumnInfo records the formula's result type; every ValueHolder
        /// built later carries this type.
        /// </summary>
        private int dataType = -99;
        public FunctionFormulaColumn(EvdeFen.Sql.SqlFormulaColumn column, EvdeFen.Sql.IFormula formula, string name, IRowNode parent, EvdeFen.Sql.FormulaEvaluationContext context) : base(column, name, parent) {
            alias = column.GetAlias();
            // When NameComparer.P(alias) is true, the name argument becomes the alias.
            if (NameComparer.P(alias)) {
                alias = name;
            }
            evaluationContext = context;
            functionContext = new FunctionFormulaColumn.FunctionContextWrapper(context);
            this.formula = formula;
            // A function with no parameters gets one placeholder child; both evaluation methods
            // skip it, so the function is still called with no arguments.
            if (column.GetParameters().Size() == 0) {
                ReplaceChild(null, new FunctionFormulaColumn.EmptyPlaceholderColumn(parent));
            }
        }
        /// <summary>
        /// Every argument node is bound before the result type is requested, because the metadata
        /// wrapper reads column info from these nodes. The type is also handed to functionContext,
        /// and its DataType is kept in dataType.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo(IQueryContext context) {
            FunctionFormulaColumn.MetadataContextWrapper metadataContext;
            EvdeFen.Sql.ResultDataType resultType;
            EvdeFen.Sql.ColumnInfo info;
            using (ItemEnumerator<IJoinNode> enumerator = this.GetOutputColumns().A()) {
                while (enumerator.MoveNext()) {
                    enumerator.get_Current().Bind(context);
                }
            }
            metadataContext = new FunctionFormulaColumn.MetadataContextWrapper(evaluationContext, this.GetOutputColumns());
            resultType = formula.GetResultDataType(metadataContext);
            functionContext.SetFunctionResultDataType(resultType);
            // The info uses index -1 and empty catalog, schema and table names, with the alias as
            // its label; size, precision and scale come from the formula's result type.
            info = new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", GetText(), alias, resultType.DataType, 0, resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true, true, false, false, null, null, null);
            dataType = info.GetDataType();
            return info;
        }
        public override void SetSizeHint(int size) {
            if (GetParent() == null) {
                this.sizeHint = size;
            }
        }
        public override int GetSizeHint() {
            return this.sizeHint;
        }
        /// <summary>
        /// Reads each argument with FindRow in child order; EvaluateCurrent does the same with
        /// GetRow.
        /// </summary>
        protected override IRowValue EvaluateValue(IRowCollection row) {
            ItemList2<object> arguments = new ItemList2<object>();
            using (ItemEnumerator<IJoinNode> enumerator = this.GetOutputColumns().A()) {
                while (enumerator.MoveNext()) {
                    IJoinNode child = enumerator.get_Current();
                    if (!((object)child is FunctionFormulaColumn.EmptyPlaceholderColumn)) {
                        object value = ((IRowNode)child).FindRow(row).GetValue();
                        arguments.Add(value);
                    }
                }
            }
            // The third argument comes from GetContext(), so Open must have run before any row is
            // evaluated.
            return new ValueHolder(formula.GetFunction(evaluationContext).Evaluate(functionContext, arguments.K(typeof(object))), dataType, GetContext().HasAggregates());
        }
        protected override IRowValue EvaluateCurrent(IRowCollection row) {
            ItemList2<object> arguments = new ItemList2<object>();
            using (ItemEnumerator<IJoinNode> enumerator = this.GetOutputColumns().A()) {
                while (enumerator.MoveNext()) {
                    IJoinNode child = enumerator.get_Current();
                    if (!((object)child is FunctionFormulaColumn.EmptyPlaceholderColumn)) {
                        IRowValue value = child.GetRow(row);
                        // A child that returns null contributes a null argument, which keeps
                        // argument positions aligned with the children.
                        if (value != null) {
                            object raw = value.GetValue();
                            arguments.Add(raw);
                        } else {
                            arguments.Add(null);
                        }
                    }
                }
            }
            return new ValueHolder(formula.GetFunction(evaluationContext).Evaluate(functionContext, arguments.K(typeof(object))), dataType, GetContext().HasAggregates());
        }
        /// <summary>
        /// Forwards connection, comparer and converters to the wrapped formula context;
        /// CreateColumnInfo sets its function result type.
        /// </summary>
        internal sealed class FunctionContextWrapper : EvdeFen.Sql.FunctionEvaluationContext {
            private EvdeFen.Sql.FormulaEvaluationContext inner;
            public FunctionContextWrapper(EvdeFen.Sql.FormulaEvaluationContext inner) {
                this.inner = inner;
            }
            public override EvdeFen.Sql.IDataConnection GetConnection() {
                return inner.GetConnection();
            }
            public override EvdeFen.Sql.IValueComparer GetComparer() {
                return inner.GetComparer();
            }
            public override EvdeFen.Sql.IValueConverter GetConverter() {
                return inner.GetConverter();
            }
            public override EvdeFen.Sql.IValueConverter GetClientConverter() {
                return inner.GetClientConverter();
            }
        }
        /// <summary>
        /// Stands for a missing argument: binding does nothing, both row lookups return NullValue,
        /// and CloneNode keeps the same parent.
        /// </summary>
        private sealed class EmptyPlaceholderColumn : AliasedTableExpression {
            public EmptyPlaceholderColumn(IRowNode parent) : base(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NULL, (string)null), parent, (string)null) {
            }
            public override void Bind(IQueryContext context) {
            }
            public override IRowValue FindRow(IRowCollection row) {
                return ConstantValue.NullValue;
            }
            public override IRowValue GetRow(IRowCollection row) {
                return ConstantValue.NullValue;
            }
            protected override QueryExpressionBase CloneNode() {
                return new FunctionFormulaColumn.EmptyPlaceholderColumn(GetParent());
            }
        }
        /// <summary>
        /// Used only while resolving the result type. It delegates everything to the inner context
        /// except GetMetadata, which first searches the argument nodes.
        /// </summary>
        private sealed class MetadataContextWrapper : EvdeFen.Sql.FormulaEvaluationContext {
            private EvdeFen.Sql.FormulaEvaluationContext inner;
            private ItemList2<IJoinNode> columns;
            public MetadataContextWrapper(EvdeFen.Sql.FormulaEvaluationContext inner, ItemList2<IJoinNode> columns) {
                this.inner = inner;
                this.columns = columns;
            }
            public override EvdeFen.Sql.IDataConnection GetConnection() {
                return inner.GetConnection();
            }
            public override EvdeFen.Sql.IValueConverter GetConverter() {
                return inner.GetConverter();
            }
            public override EvdeFen.Sql.IValueConverter GetClientConverter() {
                return inner.GetClientConverter();
            }
            public override EvdeFen.Sql.IValueComparer GetComparer() {
                return inner.GetComparer();
            }
            /// <summary>
            /// Matches on the column's alias and, when the column has a table, on that table's
            /// alias; if nothing matches, the inner context answers.
            /// </summary>
            public override EvdeFen.Sql.ColumnInfo GetMetadata(EvdeFen.Sql.SqlColumn column) {
                EvdeFen.Sql.ColumnInfo info = FindColumnInfo(columns, column.GetAlias(), column.GetTable() == null ? null : column.GetTable().GetAlias());
                if (info != null) {
                    return info;
                }
                return inner.GetMetadata(column);
            }
            public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.SqlFormulaColumn column) {
                return inner.GetFunction(column);
            }
            public override bool GetAcceptSourceDateTimeString() {
                return inner.GetAcceptSourceDateTimeString();
            }
            public override SqlFunctions.TypedHashtable<string, object> GetPreEvaluateValues() {
                return inner.GetPreEvaluateValues();
            }
            /// <summary>
            /// Searches depth-first and returns the first match. A node with children is searched
            /// only through them and is never matched itself. A childless node matches when it is
            /// an IRowSource2, is not a leaf and its name equals name; the table alias is checked
            /// only when NameComparer.P(tableAlias) is false.
            /// </summary>
            private EvdeFen.Sql.ColumnInfo FindColumnInfo(ItemList2<IJoinNode> nodes, string name, string tableAlias) {
                using (ItemEnumerator<IJoinNode> enumerator = nodes.A()) {
                    while (enumerator.MoveNext()) {
                        foreach (IRowNode node in enumerator.get_Current().GetArray()) {
                            ItemList2<IJoinNode> children = node.GetChildren();
                            if (children != null) {
                                EvdeFen.Sql.ColumnInfo found = FindColumnInfo(children, name, tableAlias);
                                if (found == null) {
                                    continue;
                                }
                                return found;
                            }
                            if ((object)node is IRowSource2 && !node.IsLeaf() && NameComparer.K(node.GetName2(), name)) {
                                if (NameComparer.P(tableAlias) || NameComparer.K(node.GetAlias2(), tableAlias)) {
                                    return node.GetColumnInfo(-1, 0);
                                }
                            }
                        }
                    }
                }
                return null;
            }
        }
    }
}
