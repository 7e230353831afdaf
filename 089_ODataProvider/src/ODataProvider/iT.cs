// iT, the row source over a result set that PivotColumn derives from (088's ResultSetRowSource, PivotColumn's base at the same
// place of 088's SqlHelpers.cs): the role TableFunctionBase already plays for CrossApplyTableFunction (087's ResultSetSource),
// so iT is that class under the names PivotColumn overrides and calls, one line each: Open is its Bind, InitializeSource its
// ReadParameters, BuildColumnInfos its GetColumnInfo, GetResultSet its OpenResultSet, GetResultValue its CreateValue,
// ReplaceChild the list's SetJoin; P the columns built (088's GetNullWeights), R the children's nodes (088's GetChildSources,
// CompositeTerm's GetArray, which TableFunctionBase answers for its columns).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class iT : TableFunctionBase {
        private ColumnInfo[] columns;

        protected iT(string name, IRowNode parent) : base(name, parent) {
        }

        protected abstract void InitializeSource(IQueryContext context);

        protected abstract ColumnInfo[] BuildColumnInfos();

        protected abstract IResultSet GetResultSet(IRowCollection row);

        protected abstract IRowValue GetResultValue(IResultSet results, int index);

        public override void Bind(IQueryContext context) { Open(context); }

        public virtual void Open(IQueryContext context) { base.Bind(context); }

        public override void SetJoin(IJoinNode oldChild, IJoinNode newChild) { ReplaceChild(oldChild, newChild); }

        public virtual void ReplaceChild(IJoinNode oldChild, IJoinNode newChild) { base.SetJoin(oldChild, newChild); }

        protected override void ReadParameters(IQueryContext context) { InitializeSource(context); }

        protected override ColumnInfo[] GetColumnInfo() { return columns = BuildColumnInfos(); }

        protected override IResultSet OpenResultSet(IRowCollection row) { return GetResultSet(row); }

        protected override IRowValue CreateValue(IResultSet results, int index) { return GetResultValue(results, index); }

        protected ColumnInfo[] P() { return columns; }

        protected IRowNode[] R() {
            ItemList2<IRowNode> nodes = new ItemList2<IRowNode>();
            foreach (IJoinNode child in GetChildren()) {
                nodes.AddRange(child.GetArray());
            }
            return nodes.ToArray();
        }
    }
}
