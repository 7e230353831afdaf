// TermBase, the base of the planner's computed terms (BinaryOperation, FormulaColumnBase and the window functions under it),
// like 087's ExpressionBase over its ExpressionNode (089's QuerySource): a term's value is evaluated by the subclass, it
// has no alias, its arity and depth are int.MaxValue, and it stands alone as its own array. Its implementers name the
// members of QuerySource otherwise, so each name leads to the next: SetJoin to ReplaceChild (087's ReplaceTerm),
// GetChildren to GetOutputColumns (GetTerms), IsLeaf to IsResolved to AllChildrenValid (IsConstant: FormulaColumnBase asks
// IsLeaf of its terms at the same place), Bind to Accept to Open (Visit), FindRow's ResolveElement to ResolveOperands to
// GetValueFor (ResolveType to EvaluateNodes), GetRow to Evaluate to ComputeValue (ResolveTypeWith), FetchColumn to the
// protected GetColumnInfo (BuildColumnInfo), A to CreateColumnInfo, Or to WriteValue (AddAttached), SetSizeHint to
// SetPosition (087's SetLength: FunctionFormulaColumn and RowNumberWindow keep it only without a parent, as FormulaColumn
// and RowNumberColumn do; the base ignores it).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class TermBase : QuerySource, IJoinNode {
        protected TermBase(string name, IRowNode parent) : base(name, parent) {
        }

        protected abstract new ColumnInfo GetColumnInfo(int index, int offset);
        public abstract void ReplaceChild(IJoinNode oldChild, IJoinNode newChild);
        public abstract ItemList2<IJoinNode> GetOutputColumns();
        public abstract bool AllChildrenValid();
        public abstract void Open(IQueryContext context);
        protected abstract IRowValue GetValueFor(IRowCollection row);
        public abstract IRowValue ComputeValue(IRowCollection row);

        protected override ColumnInfo FetchColumn(int index, int offset) { return GetColumnInfo(index, offset); }
        public override void SetJoin(IJoinNode oldNode, IJoinNode newNode) { ReplaceChild(oldNode, newNode); }
        public override ItemList2<IJoinNode> GetChildren() { return GetOutputColumns(); }
        public override bool IsLeaf() { return IsResolved(); }
        public virtual bool IsResolved() { return AllChildrenValid(); }
        public override void Bind(IQueryContext context) { Accept(context); }
        public virtual void Accept(IQueryContext context) { Open(context); }
        protected override IRowValue ResolveElement(IRowCollection rows) { return ResolveOperands(rows); }
        protected virtual IRowValue ResolveOperands(IRowCollection rows) { return GetValueFor(rows); }
        public override IRowValue GetRow(IRowCollection rows) { return Evaluate(rows); }
        public virtual IRowValue Evaluate(IRowCollection rows) { return ComputeValue(rows); }

        protected ColumnInfo A(int index) { return CreateColumnInfo(index); }
        internal void Or(object attached) { WriteValue(attached); }

        public override string GetAlias2() { return null; }
        public override int GetIndex() { return int.MaxValue; }
        public override int GetLevel() { return int.MaxValue; }
        public override IRowNode[] GetArray() { return new IRowNode[] { this }; }

        public virtual void SetSizeHint(int size) { SetPosition(size); }
        public virtual int GetSizeHint() { return GetPosition(); }
        public virtual void SetPosition(int position) {
        }
        /// <summary>int.MaxValue, the value both implementers start from (no caller reads a term's position).</summary>
        public virtual int GetPosition() { return int.MaxValue; }
    }
}
