/*
 * Evaluates SQL aggregate and window functions by pairing a FunctionColumn expression node with an
 * Accumulator chosen for the function name. Arguments arrive through ReplaceArgument: the first
 * becomes the main argument and later ones become extra arguments. Bind binds them and creates the
 * accumulator. BindArguments then points the accumulator at a slot in a row list that holds that
 * group's running state. For each row, ComputeValue (reached through the base GetValue) evaluates
 * the arguments and calls Accumulator.Step, which updates that shared state in place. Evaluate2
 * reads the slot back through Finish to produce the result, and the accumulator stays null until
 * Bind has run.
 */
namespace DataAccess {
    internal class FunctionColumn : FormulaColumnBase2, IColumnFlags, CompositeNode, BoundaryEvaluator, IValueStore, IRowItem {
        /// <summary>
        /// Created in Bind and null before that, so AccumulateRow, BindArguments, NeedsPerRowState
        /// and CreateColumnInfo all need Bind to have run first.
        /// </summary>
        private FunctionColumn.Accumulator accumulator;
        /// <summary>
        /// The parsed column this node was built from; it supplies the alias for GetAlias2 and is
        /// registered as a reference in the constructor.
        /// </summary>
        private EvdeFen.Sql.SqlFormulaColumn formulaColumn;
        /// <summary>
        /// Main argument; when it was '*', SetArgument stores an aliased constant-1 column here
        /// instead.
        /// </summary>
        private CompositeNode argument;
        /// <summary>
        /// Arguments after the first, kept in arrival order; this stays null rather than empty when
        /// there are none.
        /// </summary>
        private ItemList2<CompositeNode> extraArguments;
        private int columnPosition;
        private int rowSlot;
        /// <summary>
        /// Cache for CreateColumnInfo, built once from the accumulator's result type and sizing.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo columnInfo;
        /// <summary>
        /// Set when the main argument was '*'. It makes GetArgumentValue return a constant one,
        /// makes CreateAccumulator reject every function except COUNT and COUNT_BIG, and blocks
        /// ReplaceArgument unless the node implements IAggregateTarget.
        /// </summary>
        private bool isStarArgument;
        /// <summary>
        /// The row list last passed to BindArguments, handed back by GetLastArguments.
        /// </summary>
        private IRowList lastArguments;
        /// <summary>
        /// Read when naming a '*' argument that has no alias of its own.
        /// </summary>
        private static int starAliasCounter = 1;
        /// <summary>
        /// When false, ComputeValue skips argument evaluation and only returns the current state.
        /// </summary>
        private bool evaluationEnabled;

        /// <summary>
        /// SetValue here does not store a value: in the base class it adds the parsed column to the
        /// reference list that Contains2 searches. Evaluation starts enabled.
        /// </summary>
        public FunctionColumn(EvdeFen.Sql.SqlFormulaColumn column, BoundaryEvaluator parent) : base(column.GetColumnName(), parent) {
            this.formulaColumn = column;
            this.SetValue(column);
            this.EnableEvaluation();
        }

        protected void EnableEvaluation() {
            this.evaluationEnabled = true;
        }

        protected void DisableEvaluation() {
            this.evaluationEnabled = false;
        }

        /// <summary>
        /// Only checks the function's arguments. RANK, ROW_NUMBER, DENSE_RANK, NTILE and
        /// PERCENT_RANK throw here when orderBy is null, and every other accumulator accepts
        /// anything.
        /// </summary>
        protected void AccumulateRow(BoundaryEvaluator partitionBy, BoundaryEvaluator orderBy) {
            this.accumulator.ValidateArguments(this.GetFunctionName(), (BoundaryEvaluator) this.argument, partitionBy, orderBy);
        }

        /// <summary>
        /// Must run before rows are accumulated. Initialize reuses the state already stored at
        /// row[index] or creates a fresh one, so later Step calls update that same object. The flag
        /// only matters to the count accumulators, where true stops counting.
        /// </summary>
        public void BindArguments(IRowList row, int index, bool flag) {
            this.accumulator.Initialize(row, index, flag);
            this.lastArguments = row;
        }

        /// <summary>
        /// COUNT(*) depends on the constant one here. Step skips null values, so a non-null
        /// constant counts every row, while COUNT(expr) skips rows where expr is null.
        /// </summary>
        protected virtual IRowItem GetArgumentValue(IRowList row) {
            if (!this.isStarArgument) {
                return ((BoundaryEvaluator) this.argument).GetValue(row);
            }
            IRowItem value = ConstantOperand.One;
            return value;
        }

        /// <summary>
        /// Default argument count passed to Step; only the rank-style and percent-rank accumulators
        /// read it.
        /// </summary>
        protected virtual int GetArgumentCount() {
            return 0;
        }

        /// <summary>
        /// Default order flag passed to Step for the ranking accumulators.
        /// </summary>
        protected virtual bool HasOrderClause() {
            return false;
        }

        /// <summary>
        /// Default offset passed to Step; NTILE and PERCENT_RANK hand it to their state objects.
        /// </summary>
        protected virtual int GetDefaultOffset() {
            return -1;
        }

        /// <summary>
        /// Evaluates each extra argument against the row, in order, and returns null rather than an
        /// empty list when there are none.
        /// </summary>
        protected virtual ItemList2<IRowItem> GetExtraValues(IRowList row) {
            ItemList2<IRowItem> values = (ItemList2<IRowItem>) null;
            if (this.extraArguments != null) {
                values = new ItemList2<IRowItem>();
                using (ItemEnumerator<CompositeNode> enumerator = this.extraArguments.GetItemEnumerator()) {
                    while (enumerator.MoveNext()) {
                        CompositeNode node = enumerator.Current;
                        values.Add(((BoundaryEvaluator) node).GetValue(row));
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Types the result from the argument's column info. COUNT and COUNT_BIG are tested before
        /// the '*' check, so they are the only functions that accept '*'. Any name not listed falls
        /// back to ValueAccumulator, which leaves the state unchanged.
        /// </summary>
        protected virtual FunctionColumn.Accumulator CreateAccumulator(CompositeNode node, IQueryContext context) {
            EvdeFen.Sql.ColumnInfo info = node.GetColumnInfo(-1, 0);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Count))
                return (FunctionColumn.Accumulator) new FunctionColumn.CountAccumulator(context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.CountBig))
                return (FunctionColumn.Accumulator) new FunctionColumn.LongCountAccumulator(context);
            if (this.isStarArgument)
                throw new System.Exception("Aggregate function " + this.GetFunctionName().ToUpper() + " cannot contain \'*\' argument");
            // AVG sums like SUM and then divides by the row count in
            // NumericSumAccumulator.FinishValue.
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Avg))
                return (FunctionColumn.Accumulator) new FunctionColumn.NumericSumAccumulator(info, context);
            // VAR, VARP, STDEV and STDEVP share the running-variance code in
            // StatisticsAccumulator. They differ only in the divisor (count minus one for the
            // sample forms, count for the population forms) and in a final square root for the
            // standard deviations.
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Var))
                return (FunctionColumn.Accumulator) new FunctionColumn.SampleStatisticsAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.VarP))
                return (FunctionColumn.Accumulator) new FunctionColumn.StatisticsAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.StDev))
                return (FunctionColumn.Accumulator) new FunctionColumn.SampleStdDevAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.StDevP))
                return (FunctionColumn.Accumulator) new FunctionColumn.StdDevAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Min))
                return (FunctionColumn.Accumulator) new FunctionColumn.MinAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Max))
                return (FunctionColumn.Accumulator) new FunctionColumn.MaxAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Sum))
                return (FunctionColumn.Accumulator) new FunctionColumn.SumAccumulator(info, context);
            // MEDIAN goes to TypedSumAccumulator, which passes values to a ValueListAccumulator
            // state and computes the result at finish.
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Median))
                return (FunctionColumn.Accumulator) new FunctionColumn.TypedSumAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.FirstValue))
                return (FunctionColumn.Accumulator) new FunctionColumn.FirstValueAccumulator(info, context);
            // ROW_NUMBER and RANK share RankAccumulator. The flag picks the starting state: a
            // plain count for ROW_NUMBER and a conditional count for RANK.
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.RowNumber))
                return (FunctionColumn.Accumulator) new FunctionColumn.RankAccumulator(info, context, false);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Rank))
                return (FunctionColumn.Accumulator) new FunctionColumn.RankAccumulator(info, context, true);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.DenseRank))
                return (FunctionColumn.Accumulator) new FunctionColumn.DenseRankAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.Ntile))
                return (FunctionColumn.Accumulator) new FunctionColumn.NtileAccumulator(info, context);
            if (SqlNames.NamesEqual(this.GetFunctionName(), DataAccess.FunctionNames.PercentRank))
                return (FunctionColumn.Accumulator) new FunctionColumn.PercentRankAccumulator(info, context);
            return (FunctionColumn.Accumulator) new FunctionColumn.ValueAccumulator(info, context);
        }

        /// <summary>
        /// True for the SUM-based, COUNT, MIN, MAX and PERCENT_RANK accumulators and false for the
        /// others; it requires Bind.
        /// </summary>
        protected bool NeedsPerRowState() {
            return this.accumulator.NeedsRowState();
        }

        /// <summary>
        /// Arguments are bound before CreateAccumulator runs because that method reads the
        /// argument's column info to type the result. The assert requires ReplaceArgument to have
        /// supplied a main argument.
        /// </summary>
        public override void Bind(IQueryContext context) {
            AssertHelper.Assert(this.argument != null);
            this.argument.Bind(context);
            if (this.extraArguments != null) {
                using (ItemEnumerator<CompositeNode> enumerator = this.extraArguments.GetItemEnumerator()) {
                    while (enumerator.MoveNext())
                        enumerator.Current.Bind(context);
                }
            }
            this.accumulator = this.CreateAccumulator(this.argument, context);
        }

        /// <summary>
        /// The accumulator mutates its shared state and returns it, so the value returned here is
        /// the running state rather than a per-row result. With evaluation disabled, Step gets a
        /// null value and only returns the state.
        /// </summary>
        protected override IRowItem ComputeValue(IRowList row) {
            if (!this.evaluationEnabled)
                return this.accumulator.Step((IRowItem) null, (ItemList2<IRowItem>) null, 0, false, -1);
            ItemList2<IRowItem> extraValues = this.GetExtraValues(row);
            IRowItem value = this.GetArgumentValue(row);
            return this.accumulator.Step(value, extraValues, this.GetArgumentCount(), this.HasOrderClause(), this.GetDefaultOffset());
        }

        /// <summary>
        /// Extra arguments are evaluated and their results dropped. The result comes from the state
        /// in the given row, at the index that was given to BindArguments.
        /// </summary>
        public override IRowItem Evaluate2(IRowList row) {
            if (this.extraArguments != null) {
                using (ItemEnumerator<CompositeNode> enumerator = this.extraArguments.GetItemEnumerator()) {
                    while (enumerator.MoveNext())
                        enumerator.Current.Evaluate2(row);
                }
            }
            return this.accumulator.Finish(row);
        }

        /// <summary>
        /// A '*' argument is replaced by an aliased constant-1 column so later code sees an
        /// ordinary expression. Without an explicit alias it is named from the function name, an
        /// underscore and the counter; for example, name COUNT with counter 1 gives COUNT_1.
        /// </summary>
        private void SetArgument(CompositeNode node) {
            if (node != null && node is BoundarySpec) {
                BoundarySpec spec = (BoundarySpec) node;
                if (SqlNames.NamesEqual(spec.GetColumnName(), "*")) {
                    this.isStarArgument = true;
                    string alias = ((BoundaryEvaluator) spec).GetAlias2();
                    // An alias already present on the '*' column is kept.
                    if (SqlNames.IsNullOrEmpty(alias))
                        alias = this.GetFunctionName() + "_" + (object) FunctionColumn.starAliasCounter;
                    node = (CompositeNode) new AliasedColumn(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1"), (BoundaryEvaluator) this, alias);
                }
            }
            this.argument = node;
        }

        private void AddExtraArgument(CompositeNode node) {
            if (this.extraArguments == null)
                this.extraArguments = new ItemList2<CompositeNode>();
            this.extraArguments.Add(node);
        }

        /// <summary>
        /// Matches by object identity and acts on the first match only, replacing it or removing it
        /// when newNode is null. If the list ends up empty it is reset to null, so GetExtraValues
        /// and GetChildren treat it as absent.
        /// </summary>
        private void ReplaceExtraArgument(CompositeNode oldNode, CompositeNode newNode) {
            if (this.extraArguments == null)
                return;
            for (int index = 0; index < this.extraArguments.GetSize(); ++index) {
                CompositeNode current = this.extraArguments.GetRowAt(index);
                if (oldNode == current) {
                    if (newNode == null) {
                        this.extraArguments.RemoveItemAt(index);
                        break;
                    }
                    this.extraArguments.SetItemAt(index, newNode);
                    break;
                }
            }
            if (this.extraArguments.GetSize() != 0)
                return;
            this.extraArguments = (ItemList2<CompositeNode>) null;
        }

        protected ItemList2<CompositeNode> GetExtraArguments() {
            return this.extraArguments;
        }

        /// <summary>
        /// A null oldNode means append: the first node becomes the main argument and each later one
        /// an extra argument. Otherwise the main argument or the matching extra argument is
        /// replaced.
        /// </summary>
        public override void ReplaceArgument(CompositeNode oldNode, CompositeNode newNode) {
            if (this.isStarArgument && !(this is IAggregateTarget))
                return;
            if (oldNode == null) {
                if (this.argument == null)
                    this.SetArgument(newNode);
                else
                    this.AddExtraArgument(newNode);
            } else if (oldNode == this.argument)
                this.SetArgument(newNode);
            else
                this.ReplaceExtraArgument(oldNode, newNode);
        }

        /// <summary>
        /// Builds a new list on each call with the main argument first and then the extras. It
        /// returns null when no argument is set, which AreEquivalent treats as having no children.
        /// </summary>
        public override ItemList2<CompositeNode> GetChildren() {
            if (this.argument == null)
                return (ItemList2<CompositeNode>) null;
            ItemList2<CompositeNode> children = new ItemList2<CompositeNode>();
            children.Add(this.argument);
            if (this.extraArguments != null)
                children.AddAll(this.extraArguments);
            return children;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only the main argument is consulted; extra arguments do not count.
        /// </summary>
        public override bool HasArguments() {
            if (this.argument != null && this.argument.HasArguments())
                return true;
            return false;
        }

        public override bool IsConstant() {
            return false;
        }

        public override bool IsDeterministic() {
            return true;
        }

        public override string GetExpressionText() {
            return ((BoundaryEvaluator) this.argument).GetExpressionText();
        }

        /// <summary>
        /// True for AVG, MEDIAN, VAR, VARP, STDEV and STDEVP, whose accumulators all derive from
        /// NumericSumAccumulator. Returns false before Bind.
        /// </summary>
        public bool UsesSumAccumulator() {
            if (this.accumulator != null && this.accumulator is FunctionColumn.NumericSumAccumulator)
                return true;
            return false;
        }

        /// <summary>
        /// Compares against the literal COUNT, so a COUNT_BIG node does not match.
        /// </summary>
        public bool IsCountFunction() {
            return SqlNames.NamesEqual(this.GetFunctionName(), "COUNT");
        }

        /// <summary>
        /// Uses the explicit alias first; otherwise ProviderHelpers generates a name from the
        /// formula.
        /// </summary>
        public override string GetAlias2() {
            string alias = this.formulaColumn.GetAlias();
            if (!SqlNames.IsNullOrEmpty(alias))
                return alias;
            return ProviderHelpers.GetFormulaColumnName(this.formulaColumn);
        }

        public override int GetColumnPosition() {
            return this.columnPosition;
        }

        public override void SetPosition(int position) {
            this.columnPosition = position;
        }

        public override int GetRowSlot() {
            return this.rowSlot;
        }

        public override void SetRowSlot(int slot) {
            this.rowSlot = slot;
        }

        /// <summary>
        /// Treats the whole function call as a single operand.
        /// </summary>
        public override BoundaryEvaluator[] GetOperands() {
            return new BoundaryEvaluator[1] {
                (BoundaryEvaluator) this
            };
        }

        /// <summary>
        /// Built once and cached. Sizing passes useDefault true, so it comes from the defaults for
        /// the accumulator's result type, except where SumAccumulator overrides scale and
        /// precision. Requires Bind.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo(int position, int offset) {
            if (this.columnInfo != null)
                return this.columnInfo;
            int dataType = this.accumulator.GetResultType();
            int columnSize = this.accumulator.GetColumnSize(dataType, true);
            int scale = this.accumulator.GetScale(dataType, true);
            int precision = this.accumulator.GetPrecision(dataType, columnSize, true);
            this.columnInfo = (EvdeFen.Sql.ColumnInfo) new EvdeFen.Sql.MetaInfo(position, "", "", "", "", this.GetFunctionName(), this.GetAlias2(), dataType, 0, columnSize, precision, scale, false, false, false, true, true, false, false, (string) null, (string) null, (System.Collections.Generic.IList<string>) null);
            return this.columnInfo;
        }

        public IRowList GetLastArguments() {
            return this.lastArguments;
        }

        /// <summary>
        /// Base for per-function accumulation. The accumulator keeps no totals itself: Initialize
        /// points it at a SequenceCounter stored in the caller's row list, Step folds each non-null
        /// value into that object, and Finish turns the stored object into the final value.
        /// </summary>
        public abstract class Accumulator {
            private IQueryContext context;
            private EvdeFen.Sql.ColumnInfo columnInfo;
            /// <summary>
            /// Running state for the current group; it is the same object as the row list slot at
            /// index.
            /// </summary>
            private SequenceCounter state;
            private int index;

            /// <summary>
            /// Folds one non-null value into state and returns it. The extra values, argument
            /// count, order flag and offset are used only by some subclasses.
            /// </summary>
            public abstract IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset);

            protected static void ThrowOrderByRequired(string functionName) {
                throw new System.Exception("ORDER BY is mandated in the OVER clause for the function " + functionName + ".");
            }

            protected Accumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext queryContext) {
                this.columnInfo = info;
                this.context = queryContext;
            }

            public virtual void ValidateArguments(string functionName, BoundaryEvaluator argument, BoundaryEvaluator partitionBy, BoundaryEvaluator orderBy) {
            }

            protected IQueryContext GetContext() {
                return this.context;
            }

            /// <summary>
            /// Returns the stored state unchanged, as every accumulator that does not override this
            /// does, including SUM, MIN, MAX and COUNT.
            /// </summary>
            public virtual IRowItem FinishValue(SequenceCounter counter) {
                return (IRowItem) counter;
            }

            /// <summary>
            /// Reuses the existing slot when the row list already has an entry at position;
            /// otherwise it starts from a node with a null value. Subclasses override this to start
            /// from a specialised state object.
            /// </summary>
            public virtual SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                return (SequenceCounter) new CloneableValueNode((object) null);
            }

            /// <summary>
            /// Null values are skipped and the unchanged state is returned, so null rows never
            /// reach Accumulate.
            /// </summary>
            public IRowItem Step(IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                if (value == null || value.IsNull())
                    return (IRowItem) this.state;
                return this.Accumulate(this.state, value, extraValues, argumentCount, hasOrder, offset);
            }

            /// <summary>
            /// Reads the state from the given row at the index saved by Initialize, so this row
            /// must use the same slot layout as the one given to BindArguments.
            /// </summary>
            public IRowItem Finish(IRowList row) {
                SequenceCounter counter = (SequenceCounter) row.GetRowAt(this.index);
                return this.FinishValue(counter);
            }

            /// <summary>
            /// Returns -99 when there is no argument column info, as with the count accumulators.
            /// </summary>
            public virtual int GetResultType() {
                if (this.columnInfo != null)
                    return this.columnInfo.GetDataType();
                return -99;
            }

            /// <summary>
            /// With useDefault true, sizing comes from ColumnSizing for the data type and the
            /// argument's own metadata is ignored; the same holds for GetScale and GetPrecision.
            /// </summary>
            public virtual int GetColumnSize(int dataType, bool useDefault) {
                if (this.columnInfo != null && !useDefault)
                    return this.columnInfo.GetColumnSize();
                return ColumnSizing.GetDefaultColumnSize(dataType);
            }

            public virtual int GetScale(int dataType, bool useDefault) {
                if (this.columnInfo != null && !useDefault)
                    return this.columnInfo.GetScale();
                return ColumnSizing.GetDefaultScale(dataType);
            }

            public virtual int GetPrecision(int dataType, int columnSize, bool useDefault) {
                if (this.columnInfo != null && !useDefault)
                    return this.columnInfo.GetPrecision();
                return ColumnSizing.GetDefaultPrecision(dataType, columnSize);
            }

            /// <summary>
            /// Saves the slot index for Finish, then fetches or creates the state in that slot.
            /// </summary>
            public void Initialize(IRowList row, int position, bool flag) {
                this.index = position;
                this.state = this.GetOrCreateValue(row, position, flag);
            }

            public virtual bool NeedsRowState() {
                return false;
            }
        }

        public sealed class ValueAccumulator : FunctionColumn.Accumulator {
            public ValueAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                return (IRowItem) state;
            }
        }

        /// <summary>
        /// The first value is stored directly, widening Int32 and Int16 to long and Byte to int.
        /// Later values are added with ColumnValueHelper.Add, and the state's counter is bumped
        /// once per value. FinishValue is inherited, so SUM returns the sum as stored.
        /// </summary>
        public class SumAccumulator : FunctionColumn.Accumulator {
            public SumAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                // The state is null only until the first non-null value of the group arrives.
                if (state.IsNull()) {
                    object number = value.GetValue();
                    if (value.GetHashPart() == ColumnValueHelper.DataTypeCodes.Int32.GetCode()) {
                        number = (object) (long) (int) number;
                    } else if (value.GetHashPart() == ColumnValueHelper.DataTypeCodes.Int16.GetCode()) {
                        number = (object) (long) (short) number;
                    } else if (value.GetHashPart() == ColumnValueHelper.DataTypeCodes.Byte.GetCode()) {
                        number = (object) (int) (byte) number;
                    }
                    state.SetValue2(number);
                } else {
                    state.SetValue2(ColumnValueHelper.Add((IRowItem) state, (IRowItem) value, this.GetContext()).GetValue());
                }
                state.Increment();
                return (IRowItem) state;
            }

            /// <summary>
            /// Maps the argument type to a wider result type: 2 becomes 11, 10 and 11 become 12,
            /// and every other type passes through.
            /// </summary>
            public override int GetResultType() {
                switch (base.GetResultType()) {
                    case 2:
                        return 11;
                    case 10:
                    case 11:
                        return 12;
                    default:
                        return base.GetResultType();
                }
            }

            /// <summary>
            /// For type 7, useDefault is false, so the argument's own scale and precision are kept;
            /// every other type uses the defaults.
            /// </summary>
            public override int GetScale(int dataType, bool useDefault) {
                return base.GetScale(dataType, dataType != 7);
            }

            public override int GetPrecision(int dataType, int columnSize, bool useDefault) {
                return base.GetPrecision(dataType, columnSize, dataType != 7);
            }

            public override bool NeedsRowState() {
                return true;
            }
        }

        /// <summary>
        /// Example: values 2, 4 and 9 leave the sum 15 with counter 3, so FinishValue stores 15 / 3
        /// = 5.
        /// </summary>
        public class NumericSumAccumulator : FunctionColumn.SumAccumulator {
            private int resultType = -99;

            public NumericSumAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            /// <summary>
            /// Divisor used at finish. It is the row count here and the count minus one in
            /// SampleStatisticsAccumulator.
            /// </summary>
            protected virtual long GetLongValue(SequenceCounter state) {
                return state.GetValue2();
            }

            protected virtual object ToObjectValue(IRowItem value) {
                return value.GetValue();
            }

            /// <summary>
            /// Replaces the stored value with value / divisor, passed through ToObjectValue, which
            /// takes the square root for the standard-deviation accumulators. A null state means no
            /// non-null rows arrived and is returned as it is.
            /// </summary>
            public override IRowItem FinishValue(SequenceCounter state) {
                if (state == null || state.IsNull())
                    return (IRowItem) state;
                IRowItem quotient = ColumnValueHelper.Divide((IRowItem) state, this.GetLongValue(state));
                state.SetValue2(this.ToObjectValue(quotient));
                return (IRowItem) state;
            }

            /// <summary>
            /// Computed once and cached. Type 7 stays 7, and any other type, after SumAccumulator's
            /// mapping, becomes 8.
            /// </summary>
            public override int GetResultType() {
                if (this.resultType != -99)
                    return this.resultType;
                int baseType = base.GetResultType();
                this.resultType = baseType != 7 ? 8 : 7;
                return this.resultType;
            }
        }

        /// <summary>
        /// Hands values to a ValueListAccumulator state; at finish, ComputeResult produces the
        /// result using this class's result type.
        /// </summary>
        public sealed class TypedSumAccumulator : FunctionColumn.NumericSumAccumulator {
            /// <summary>
            /// These flags belong to the accumulator rather than to the per-group state, so the
            /// type check runs only once in the accumulator's lifetime.
            /// </summary>
            private bool isNumeric;
            private bool firstRow = true;

            public TypedSumAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                return (SequenceCounter) new ValueListAccumulator();
            }

            /// <summary>
            /// Only values whose first observed type code is one of the listed numeric codes are
            /// passed to the state. If the first value has another type, isNumeric stays false and
            /// every later value is ignored.
            /// </summary>
            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                if (this.firstRow && !value.IsNull()) {
                    int typeCode = value.GetHashPart();
                    this.isNumeric = typeCode == ColumnValueHelper.DataTypeCodes.Int64.GetCode() || typeCode == ColumnValueHelper.DataTypeCodes.Double.GetCode() || (typeCode == ColumnValueHelper.DataTypeCodes.Single.GetCode() || typeCode == ColumnValueHelper.DataTypeCodes.Int32.GetCode()) || (typeCode == ColumnValueHelper.DataTypeCodes.Decimal.GetCode() || typeCode == ColumnValueHelper.DataTypeCodes.Byte.GetCode() || typeCode == ColumnValueHelper.DataTypeCodes.Int16.GetCode());
                    this.firstRow = false;
                }
                if (this.isNumeric)
                    state.SetValue2((IRowItem) value);
                return (IRowItem) state;
            }

            public override IRowItem FinishValue(SequenceCounter state) {
                if (state == null || state.IsNull())
                    return (IRowItem) state;
                ((ValueListAccumulator) state).ComputeResult(this.GetResultType(), this.GetContext());
                return (IRowItem) state;
            }
        }

        /// <summary>
        /// Running variance using Welford's update. The state's counter holds n, its total holds
        /// the running mean, and its value holds the sum of squared deviations. FinishValue divides
        /// that sum by n for the population forms or by n - 1 for the sample forms.
        /// </summary>
        public class StatisticsAccumulator : FunctionColumn.NumericSumAccumulator {
            public StatisticsAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                return (SequenceCounter) new DataAccess.SumAccumulator();
            }

            /// <summary>
            /// Example: with mean 2 and a squared-deviation sum of 0 after one value, adding 4
            /// gives delta 2, new mean 2 + 2/2 = 3, new delta 1 and product 2. Dividing the sum 2
            /// by n = 2 gives VARP 1, and dividing by n - 1 = 1 gives VAR 2.
            /// </summary>
            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                DataAccess.SumAccumulator sums = (DataAccess.SumAccumulator) state;
                // Counter value before this row is added.
                long count = sums.GetValue2();
                long newCount = count + 1L;
                IRowItem mean = sums.GetTotal();
                IRowItem delta = ColumnValueHelper.Subtract(value, mean, this.GetContext());
                IRowItem newMean = ColumnValueHelper.Add(mean, ColumnValueHelper.Divide(delta, newCount), this.GetContext());
                sums.SetTotal(newMean);
                IRowItem newDelta = ColumnValueHelper.Subtract(value, newMean, this.GetContext());
                object deltaValue = delta.GetValue();
                object newDeltaValue = newDelta.GetValue();
                IRowItem product;
                // Multiplies in decimal only when both deltas are decimal; otherwise both are
                // converted to double, so a mixed pair gives a double product.
                if (deltaValue is decimal && newDeltaValue is decimal) {
                    product = (IRowItem) new TypedValue((object) ((decimal) deltaValue * (decimal) newDeltaValue));
                } else {
                    double left = deltaValue is decimal ? decimal.ToDouble((decimal) deltaValue) : (double) deltaValue;
                    double right = newDeltaValue is decimal ? decimal.ToDouble((decimal) newDeltaValue) : (double) newDeltaValue;
                    product = (IRowItem) new TypedValue((object) (left * right));
                }
                // state and sums are the same object. The product is added to the stored sum, and
                // Increment advances the counter that is read as n on the next row.
                state.SetValue2(state.IsNull() ? product.GetValue() : ColumnValueHelper.Add((IRowItem) state, product, this.GetContext()).GetValue());
                state.Increment();
                return (IRowItem) state;
            }

            protected override object ToObjectValue(IRowItem value) {
                return value.GetValue();
            }

            /// <summary>
            /// Computes the root in double: decimal input is converted to double and back, so
            /// digits beyond double precision are lost. Null stays null.
            /// </summary>
            protected object ComputeSqrt(IRowItem value) {
                if (value.IsNull())
                    return (object) null;
                object number = value.GetValue();
                if (number is decimal) {
                    return (object) (decimal) System.Math.Sqrt(decimal.ToDouble((decimal) number));
                }
                return (object) System.Math.Sqrt((double) number);
            }
        }

        public class SampleStatisticsAccumulator : FunctionColumn.StatisticsAccumulator {
            public SampleStatisticsAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            /// <summary>
            /// Sample divisor, n - 1 instead of n.
            /// </summary>
            protected override long GetLongValue(SequenceCounter state) {
                return state.GetValue2() - 1L;
            }
        }

        public sealed class SampleStdDevAccumulator : FunctionColumn.SampleStatisticsAccumulator {
            public SampleStdDevAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            protected override object ToObjectValue(IRowItem value) {
                return this.ComputeSqrt(value);
            }
        }

        public sealed class StdDevAccumulator : FunctionColumn.StatisticsAccumulator {
            public StdDevAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            protected override object ToObjectValue(IRowItem value) {
                return this.ComputeSqrt(value);
            }
        }

        /// <summary>
        /// Counts non-null argument values, which means every row for '*', whose argument is a
        /// constant one. The counter is incremented and then copied into the value.
        /// </summary>
        public class CountAccumulator : FunctionColumn.Accumulator {
            /// <summary>
            /// Comes from the flag given to BindArguments; when true, Accumulate leaves the count
            /// unchanged.
            /// </summary>
            private bool skipCounting;

            public CountAccumulator(IQueryContext context)
                : base((EvdeFen.Sql.ColumnInfo) null, context) {
            }

            /// <summary>
            /// Narrows the long counter to int for COUNT.
            /// </summary>
            protected virtual object ToCountValue(SequenceCounter state) {
                return (object) (int) state.GetValue2();
            }

            public override SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                this.skipCounting = flag;
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                // The new state starts at 0, so a group with no counted rows finishes as 0 rather
                // than null.
                return (SequenceCounter) new CloneableValueNode((object) 0);
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                if (this.skipCounting)
                    return (IRowItem) state;
                state.Increment();
                state.SetValue2(this.ToCountValue(state));
                return (IRowItem) state;
            }

            public override bool NeedsRowState() {
                return true;
            }

            public override int GetResultType() {
                return 11;
            }
        }

        /// <summary>
        /// Counts the same way, but the value stays long and the result type is 12.
        /// </summary>
        public sealed class LongCountAccumulator : FunctionColumn.CountAccumulator {
            public LongCountAccumulator(IQueryContext context)
                : base(context) {
            }

            protected override object ToCountValue(SequenceCounter state) {
                return (object) state.GetValue2();
            }

            public override int GetResultType() {
                return 12;
            }
        }

        /// <summary>
        /// Keeps the smaller of the stored value and the new one; on a tie the stored value stays.
        /// </summary>
        private sealed class MinAccumulator : FunctionColumn.Accumulator {
            public MinAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                IRowItem chosen;
                if (!state.IsNull()) {
                    chosen = state.CompareTo(value, this.GetContext()) <= 0 ? (IRowItem) state : value;
                } else {
                    chosen = value;
                }
                IRowItem result = chosen;
                state.SetValue2(result.GetValue());
                return (IRowItem) state;
            }

            public override bool NeedsRowState() {
                return true;
            }
        }

        /// <summary>
        /// Keeps the larger of the stored value and the new one; on a tie the stored value stays.
        /// </summary>
        public sealed class MaxAccumulator : FunctionColumn.Accumulator {
            public MaxAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                IRowItem chosen;
                if (!state.IsNull()) {
                    chosen = state.CompareTo(value, this.GetContext()) >= 0 ? (IRowItem) state : value;
                } else {
                    chosen = value;
                }
                IRowItem result = chosen;
                state.SetValue2(result.GetValue());
                return (IRowItem) state;
            }

            public override bool NeedsRowState() {
                return true;
            }
        }

        /// <summary>
        /// Appends each non-null value, together with the extra argument values, to a
        /// ConcatAccumulator state.
        /// </summary>
        public sealed class FirstValueAccumulator : FunctionColumn.Accumulator {
            public FirstValueAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                return (SequenceCounter) new ConcatAccumulator();
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                if (value.IsNull())
                    return (IRowItem) state;
                ((ConcatAccumulator) state).AppendValue(value, extraValues, this.GetContext());
                return (IRowItem) state;
            }
        }

        /// <summary>
        /// Requires ORDER BY, and passes each row to the state object's ProcessRow with the
        /// argument count and order flag. The cast in Accumulate requires every state created here
        /// to derive from the top-level DataAccess.CountAccumulator, not from
        /// FunctionColumn.CountAccumulator.
        /// </summary>
        public class RankAccumulator : FunctionColumn.Accumulator {
            private bool useConditionalCount;

            public RankAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context, bool conditional)
                : base(info, context) {
                this.useConditionalCount = conditional;
            }

            public override void ValidateArguments(string functionName, BoundaryEvaluator argument, BoundaryEvaluator partitionBy, BoundaryEvaluator orderBy) {
                if (orderBy == null)
                    FunctionColumn.Accumulator.ThrowOrderByRequired(functionName);
            }

            public override SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                if (!this.useConditionalCount)
                    return (SequenceCounter) new DataAccess.CountAccumulator();
                return (SequenceCounter) new ConditionalCountAccumulator();
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                ((DataAccess.CountAccumulator) state).ProcessRow(argumentCount, hasOrder, this.GetContext());
                return (IRowItem) state;
            }

            public override int GetResultType() {
                return 12;
            }
        }

        /// <summary>
        /// Same as RANK, except the state starts as an AlwaysCountAccumulator.
        /// </summary>
        public sealed class DenseRankAccumulator : FunctionColumn.RankAccumulator {
            public DenseRankAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context, true) {
            }

            public override SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                return (SequenceCounter) new AlwaysCountAccumulator();
            }
        }

        /// <summary>
        /// The argument gives the bucket count, and it is checked again on every row.
        /// </summary>
        public sealed class NtileAccumulator : FunctionColumn.Accumulator {
            public NtileAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                return (SequenceCounter) new DataAccess.RankAccumulator(1L);
            }

            public override void ValidateArguments(string functionName, BoundaryEvaluator argument, BoundaryEvaluator partitionBy, BoundaryEvaluator orderBy) {
                if (orderBy == null)
                    FunctionColumn.Accumulator.ThrowOrderByRequired(functionName);
                // Requires the argument to be an AliasedColumn whose HasArguments is true.
                if (!(argument is AliasedColumn) || !argument.HasArguments())
                    throw new System.Exception("Only an outer scope or standalone expressions and sub-queries are allowed in the function \'NTILE\'");
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                // GetLength serves as the value's type code here: only 11 and 12 are accepted,
                // read as int and long. Example: code 11 holding 4 gives 4 buckets, while 0 or a
                // negative count throws.
                int typeCode = value.GetLength();
                if (typeCode != 11 && typeCode != 12)
                    throw new System.Exception("Only constant integer value is allowed in the \'NTILE\' argument.");
                long buckets = typeCode == 11 ? (long) (int) value.GetValue() : (long) value.GetValue();
                if (buckets <= 0L)
                    throw new System.Exception("Function \'NTILE\' takes only positive integer values");
                ((DataAccess.RankAccumulator) state).AccumulateRank(buckets, offset, hasOrder);
                return (IRowItem) state;
            }
        }

        /// <summary>
        /// The state starts as an AverageAccumulator with 0.0. For each row, FinalizeAverage gets
        /// the offset, the order flag and whether the argument count is non-zero.
        /// </summary>
        public sealed class PercentRankAccumulator : FunctionColumn.Accumulator {
            public PercentRankAccumulator(EvdeFen.Sql.ColumnInfo info, IQueryContext context)
                : base(info, context) {
            }

            public override SequenceCounter GetOrCreateValue(IRowList row, int position, bool flag) {
                if (row.Count > position)
                    return (SequenceCounter) row.GetRowAt(position);
                return (SequenceCounter) new AverageAccumulator(0.0);
            }

            public override void ValidateArguments(string functionName, BoundaryEvaluator argument, BoundaryEvaluator partitionBy, BoundaryEvaluator orderBy) {
                if (orderBy == null)
                    FunctionColumn.Accumulator.ThrowOrderByRequired(functionName);
            }

            public override IRowItem Accumulate(SequenceCounter state, IRowItem value, ItemList2<IRowItem> extraValues, int argumentCount, bool hasOrder, int offset) {
                ((AverageAccumulator) state).FinalizeAverage(offset, hasOrder, argumentCount != 0);
                return (IRowItem) state;
            }

            public override bool NeedsRowState() {
                return true;
            }

            public override int GetResultType() {
                return 8;
            }
        }
    }
}
