// AT, the accumulator of an aggregate or window function (Ar makes one by the function's name, CachedValueAggregate.cs
// and AggregateColumn.cs derive from it), like 088's FunctionColumn.Accumulator: Initialize binds the running state Ay
// that a row holds at the column's index (made anew when the row is shorter), Step folds a value into it (a null value
// leaves it as it is, as SQL aggregates skip NULLs), Finish finishes the state of a row's group. 089's accumulators
// override each role under one of two names, so each pair is one slot: CreateState/EvaluateNode make the state (088's
// GetOrCreateValue; AggregateColumn overrides EvaluateNode, the others CreateState), Evaluate/ApplyAggregate fold a value
// (088's Accumulate; AggregateColumn overrides ApplyAggregate), Accumulate(state) finishes it (088's FinishValue), and
// GetKind/GetTypeCode give the result's data type (088's GetResultType: RowIndexFunction's 11 and 12 and
// DistributionFunction's 12 stand where 088's COUNT, COUNT_BIG and RANK give them); GetWidth and GetWidthRange are the
// scale and precision (Ar reads them so), SupportsWindow 088's NeedsRowState, P the query context, R the OVER check's
// refusal.
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class AT {
        private readonly ColumnInfo columnInfo;
        private readonly IQueryContext context;
        private Ay state;
        private int index;

        protected AT(ColumnInfo info, IQueryContext context) {
            this.columnInfo = info;
            this.context = context;
        }

        protected IQueryContext P() { return context; }

        /// <summary>The ranking functions' refusal of an OVER clause without ORDER BY.</summary>
        public static void R(string name) {
            throw new System.Exception("ORDER BY is mandated in the OVER clause for the function " + name + ".");
        }

        public virtual void ValidateArguments(string name, IRowNode argument, IRowNode partition, IRowNode over) {
        }

        public virtual Ay CreateState(IRowCollection rows, int index, bool flag) {
            return EvaluateNode(rows, index, flag);
        }

        /// <summary>The state the row already holds at index, else a new one holding null.</summary>
        public virtual Ay EvaluateNode(IRowCollection rows, int index, bool flag) {
            if (rows.Count > index) {
                return (Ay)(object)rows.GetRowAt(index);
            }
            return new US(null);
        }

        public virtual IRowValue Evaluate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber) {
            return ApplyAggregate(state, value, arguments, peers, isNewGroup, rowNumber);
        }

        public virtual IRowValue ApplyAggregate(Ay state, IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber) {
            return state;
        }

        public virtual IRowValue Accumulate(Ay state) {
            return state;
        }

        /// <summary>Runs before Step and Finish: it sets the state they work on and the index Finish reads.</summary>
        public void Initialize(IRowCollection rows, int index, bool flag) {
            this.index = index;
            this.state = CreateState(rows, index, flag);
        }

        public IRowValue Step(IRowValue value, ItemList2<IRowValue> arguments, int peers, bool isNewGroup, int rowNumber) {
            if (value == null || value.IsNull()) {
                return state;
            }
            return Evaluate(state, value, arguments, peers, isNewGroup, rowNumber);
        }

        public IRowValue Finish(IRowCollection rows) {
            return Accumulate((Ay)(object)rows.GetRowAt(index));
        }

        public virtual int GetKind() {
            return GetTypeCode();
        }

        /// <summary>The argument's data type; -99, unknown, without one.</summary>
        public virtual int GetTypeCode() {
            return columnInfo != null ? columnInfo.GetDataType() : -99;
        }

        public virtual int GetColumnSize(int type, bool useDefault) {
            return columnInfo != null && !useDefault ? columnInfo.GetColumnSize() : TypeNameResolver.A(type, null, null)[0];
        }

        public virtual int GetWidth(int type, bool useDefault) {
            return columnInfo != null && !useDefault ? columnInfo.GetScale() : TypeNameResolver.A(type, null, null)[2];
        }

        public virtual int GetWidthRange(int type, int size, bool useDefault) {
            return columnInfo != null && !useDefault ? columnInfo.GetPrecision() : TypeNameResolver.K(type, size);
        }

        public virtual bool SupportsWindow() {
            return false;
        }
    }
}
