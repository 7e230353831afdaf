// Ar, the column of an aggregate function call (ColumnResolver makes one for an aggregate without OVER; GroupedFormulaColumn,
// the windowed one, and AggregateColumn, PIVOT's, derive from it), like 088's FunctionColumn on 089's QuerySource (088's
// FormulaColumnBase2): bound, it binds its argument and makes the accumulator AT by the function's name (CreateNode); each row
// folds the argument's value into the running state Ay that the row holds at the column's index (FindRow, after r binds the
// row); GetRow finishes that state. Its names are read off 089's own overrides and calls: SetJoin replaces or (old null)
// appends an argument, the first the argument, the rest extra arguments (g); r binds a row's state, R/S switch evaluation on
// and off, b checks the OVER clause (partition, order) against the function, m whether each row keeps the group's state;
// GetCurrentValue, GetChildValues, GetResultCount, GetIsFirstRow and GetRowLimit are what a row hands the accumulator
// (the argument's value, the extra arguments' values, the peers' step, a new partition, the partition's size). A bare '*'
// argument counts every row: it becomes the constant 1. Of AT it calls, besides the names 089's accumulators override
// (ValidateArguments, SupportsWindow, GetKind, GetWidth, GetWidthRange), the twin's Initialize, Step, Finish and GetColumnSize,
// which no 089 file names.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class Ar : QuerySource, IJoinNode, IBindableStep {
        private AT accumulator;
        private SqlFormulaColumn formulaColumn;
        private IJoinNode argument;
        private ItemList2<IJoinNode> extraArguments;
        private int index;
        private int level;
        private ColumnInfo columnInfo;
        private bool isStarArgument;
        private bool evaluationEnabled;

        public Ar(SqlFormulaColumn column, IRowNode parent) : base(column.GetColumnName(), parent) {
            formulaColumn = column;
            // The formula is registered as a reference of this node (TryWriteValue finds it), as 088's twin does.
            WriteValue(column);
            R();
        }

        protected void R() { evaluationEnabled = true; }

        protected void S() { evaluationEnabled = false; }

        /// <summary>The accumulator checks the OVER clause: the ranking functions refuse one without ORDER BY.</summary>
        protected void b(IRowNode partition, IRowNode order) {
            accumulator.ValidateArguments(GetText(), argument, partition, order);
        }

        /// <summary>The state is read from row at index, or made anew when the row is shorter.</summary>
        public void r(IRowCollection row, int index, bool flag) {
            accumulator.Initialize(row, index, flag);
        }
        // IBindableStep: the executor binds each enabled node (Ar's IsEnabled is true) to its group's row and counts it as an aggregate (JoinExecutorBase.InitializeExpressions)
        void IBindableStep.r(TrackedRow row, int index, bool flag) { r(row, index, flag); }
        public bool OM() { return true; }

        protected virtual IRowValue GetCurrentValue(IRowCollection row) {
            return isStarArgument ? ConstantValue.TrueValue : argument.FindRow(row);
        }

        protected virtual int GetResultCount() { return 0; }

        protected virtual bool GetIsFirstRow() { return false; }

        protected virtual int GetRowLimit() { return -1; }

        /// <summary>Null without extra arguments, so an accumulator gets null rather than an empty list.</summary>
        protected virtual ItemList2<IRowValue> GetChildValues(IRowCollection row) {
            if (extraArguments == null) {
                return null;
            }
            ItemList2<IRowValue> values = new ItemList2<IRowValue>();
            foreach (IJoinNode node in extraArguments) {
                values.Add(node.FindRow(row));
            }
            return values;
        }

        protected virtual AT CreateNode(IJoinNode node, IQueryContext context) {
            ColumnInfo info = node.GetColumnInfo(-1, 0);
            string name = GetText();
            if (NameComparer.K(name, ColumnConstants.F)) return new RowIndexFunction(context);
            if (NameComparer.K(name, "COUNT_BIG")) return new RowIndexValueFunction(context);
            if (isStarArgument) throw new System.Exception("Aggregate function " + name.ToUpper() + " cannot contain '*' argument");
            if (NameComparer.K(name, "AVG")) return new CachedValueAggregate(info, context);
            if (NameComparer.K(name, "VAR")) return new DecrementingAggregate(info, context);
            if (NameComparer.K(name, "VARP")) return new ProductAggregate(info, context);
            if (NameComparer.K(name, "STDEV")) return new SqrtRoundingFunction(info, context);
            if (NameComparer.K(name, "STDEVP")) return new SqrtDecimalFunction(info, context);
            // MaxAggregate keeps the state while it compares lower or equal (087's and 088's MIN at the same place): it is MIN;
            // MinAggregate, which keeps it while it compares greater or equal, is MAX (CompareTo > 0: greater, as CriteriaNode's BIGGER reads it).
            if (NameComparer.K(name, "MIN")) return new MaxAggregate(info, context);
            if (NameComparer.K(name, "MAX")) return new MinAggregate(info, context);
            if (NameComparer.K(name, "SUM")) return new TypedAggregate(info, context);
            // FirstValueAggregate collects the numeric values in AA (088's MEDIAN over ValueListAccumulator).
            if (NameComparer.K(name, "MEDIAN")) return new FirstValueAggregate(info, context);
            // ConditionalAggregate appends each value with the extra arguments to AQ (088's ConcatAccumulator).
            if (NameComparer.K(name, "STRING_AGG")) return new ConditionalAggregate(info, context);
            // By the counters' own steps (AggregateStates): iG counts each row, iO a peer group's rows when the next begins, iw each group.
            if (NameComparer.K(name, ColumnConstants.L)) return new DescendingDistributionFunction(info, context);
            if (NameComparer.K(name, ColumnConstants.H)) return new DistributionFunction(info, context, false);
            if (NameComparer.K(name, ColumnConstants.A)) return new DistributionFunction(info, context, true);
            if (NameComparer.K(name, ColumnConstants.X)) return new NtileFunction(info, context);
            // CountAggregate's state Am and its type 8 (a double) are 088's PERCENT_RANK's.
            if (NameComparer.K(name, ColumnConstants.b)) return new CountAggregate(info, context);
            return new PassThroughAggregate(info, context);
        }

        protected bool m() { return accumulator.SupportsWindow(); }

        public override void Bind(IQueryContext context) {
            argument.Bind(context);
            if (extraArguments != null) {
                foreach (IJoinNode node in extraArguments) {
                    node.Bind(context);
                }
            }
            // Made once the argument is bound: its column info sets the result's type.
            accumulator = CreateNode(argument, context);
        }

        /// <summary>Folds the row's value into the state; with evaluation off, hands the state on unchanged.</summary>
        protected virtual IRowValue GetValue(IRowCollection row) {
            if (!evaluationEnabled) {
                return accumulator.Step(null, null, 0, false, -1);
            }
            ItemList2<IRowValue> extra = GetChildValues(row);
            return accumulator.Step(GetCurrentValue(row), extra, GetResultCount(), GetIsFirstRow(), GetRowLimit());
        }

        protected override IRowValue ResolveElement(IRowCollection rows) { return GetValue(rows); }

        /// <summary>The finished state of the row's group, after the extra arguments are finished.</summary>
        public override IRowValue GetRow(IRowCollection row) {
            if (extraArguments != null) {
                foreach (IJoinNode node in extraArguments) {
                    node.GetRow(row);
                }
            }
            return accumulator.Finish(row);
        }

        private void SetArgument(IJoinNode node) {
            // A bare '*' (a column reference, 088's BoundarySpec) becomes the constant 1 under the column's alias (its GetName2,
            // as ColumnReference keeps it), else under the function's name and "_1".
            if (node is IRowSource2 && NameComparer.K(node.GetText(), "*")) {
                isStarArgument = true;
                string alias = node.GetName2();
                if (NameComparer.P(alias)) {
                    alias = GetText() + "_1";
                }
                node = new AliasedTableExpression(new SqlValueExpression(SqlValueType.NUMBER, "1"), this, alias);
            }
            argument = node;
        }

        protected ItemList2<IJoinNode> g() { return extraArguments; }

        public override void SetJoin(IJoinNode oldNode, IJoinNode newNode) {
            if (isStarArgument && !(this is IRowMerger)) {
                return;
            }
            if (oldNode == null) {
                if (argument == null) {
                    SetArgument(newNode);
                } else {
                    (extraArguments ?? (extraArguments = new ItemList2<IJoinNode>())).Add(newNode);
                }
            } else if (oldNode == argument) {
                SetArgument(newNode);
            } else if (extraArguments != null) {
                int at = extraArguments.IndexOf(oldNode);
                if (at >= 0) {
                    if (newNode == null) {
                        extraArguments.RemoveAt(at);
                    } else {
                        extraArguments[at] = newNode;
                    }
                }
                if (extraArguments.Count == 0) {
                    extraArguments = null;
                }
            }
        }

        /// <summary>Null before an argument is set (QuerySource.AreEquivalent tells it from an empty list).</summary>
        public override ItemList2<IJoinNode> GetChildren() {
            if (argument == null) {
                return null;
            }
            ItemList2<IJoinNode> children = new ItemList2<IJoinNode>();
            children.Add(argument);
            if (extraArguments != null) {
                children.W(extraArguments);
            }
            return children;
        }

        public override bool IsLeaf() { return argument != null && argument.IsLeaf(); }

        public override bool IsRoot() { return false; }

        public override bool IsEnabled() { return true; }

        public override string GetAlias2() {
            string alias = formulaColumn.GetAlias();
            return NameComparer.P(alias) ? FormulaName(formulaColumn) : alias;
        }

        public override int GetIndex() { return index; }

        public override void SetIndex(int index) { this.index = index; }

        public override int GetLevel() { return level; }

        public override void SetLevel(int level) { this.level = level; }

        public override IRowNode[] GetArray() { return new IRowNode[] { this }; }

        /// <summary>Made once, of the accumulator's type with that type's default size, scale and precision.</summary>
        protected override ColumnInfo FetchColumn(int position, int offset) {
            if (columnInfo == null) {
                int type = accumulator.GetKind();
                int size = accumulator.GetColumnSize(type, true);
                int scale = accumulator.GetWidth(type, true);
                int precision = accumulator.GetWidthRange(type, size, true);
                columnInfo = new MetaInfo(position, "", "", "", "", GetText(), GetAlias2(), type, 0, size, precision, scale, false, false, false, true, true, false, false, null, null, null);
            }
            return columnInfo;
        }

        /// <summary>An unaliased call's name, as 088's twin names it: the function and argument names joined by '_', nested
        /// calls in place; over 15 characters, "rsbexpr" and the sum of the character codes.</summary>
        private static string FormulaName(SqlFormulaColumn column) {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            AppendName(column, text);
            string name = text.ToString();
            if (name.Length > 15) {
                long sum = 0;
                foreach (char c in name) {
                    sum += c;
                }
                name = "rsbexpr" + sum;
            }
            return name;
        }

        private static void AppendName(SqlFormulaColumn column, System.Text.StringBuilder text) {
            if (text.Length > 0) {
                text.Append('_');
            }
            text.Append(column.GetColumnName());
            if (column.GetParameters() == null) {
                return;
            }
            foreach (SqlExpression parameter in column.GetParameters()) {
                if (parameter is SqlFormulaColumn) {
                    AppendName((SqlFormulaColumn)parameter, text);
                } else if (!(parameter is SqlWildcardColumn)) {
                    string value = parameter is SqlColumn ? ((SqlColumn)parameter).GetColumnName() : parameter.Evaluate().GetValueAsString("");
                    text.Append('_');
                    foreach (char c in value ?? "") {
                        text.Append(char.IsLetterOrDigit(c) ? c : '_');
                    }
                }
            }
        }
    }
}
