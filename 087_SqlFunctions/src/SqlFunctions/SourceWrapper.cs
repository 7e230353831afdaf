/*
 * A base for expressions that wrap one inner ChildNode and delegate to it. Subclasses decide,
 * through WrapRow and WrapRowSource, how a resolved value or a resolved type is wrapped.
 * ReplaceTerm sets the inner node and drops the cached terms list, which GetTerms rebuilds lazily.
 * Every member except GetTerms and BuildColumnInfo uses inner without a null check, so ReplaceTerm
 * must run before them.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {

	abstract class SourceWrapper : ExpressionBase {

		private ChildNode inner;
		private ItemList<ChildNode> terms;

		protected SourceWrapper(String fName, ICondition dependent) : base(fName, dependent) {
		}

		protected ICondition GetInner() {
			return inner;
		}

		/// <summary>
		/// The child argument is ignored, and the parent argument becomes the wrapped node.
		/// </summary>
		public override void ReplaceTerm(ChildNode child, ChildNode parent) {
			this.inner = parent;
			terms = null;
		}

		/// <summary>
		/// Returns null while no inner node is set. Otherwise it returns a one-item list that is
		/// reused until the next ReplaceTerm.
		/// </summary>
		public override ItemList<ChildNode> GetTerms() {
			if(terms != null) {
				return terms;
			}
			if(inner != null) {
				terms = new ItemList<ChildNode>();
				terms.Add(inner);
			}
			return terms;
		}

		public override bool IsConstant() {
			return ((ICondition)inner).IsConstant();
		}

		public override String GetColumnAlias() {
			return inner.GetColumnAlias();
		}

		public override void Visit(IQueryContext tableResolver) {
			inner.Visit(tableResolver);
		}

		protected override IComparableValue EvaluateNodes(IRow resolver) {
			return this.WrapRow(((ICondition)inner).ResolveResultType(resolver));
		}

		public override IComparableValue ResolveTypeWith(IRow resolver) {
			return this.WrapRowSource(inner.ResolveTypeWith(resolver));
		}

		/// <summary>
		/// Without an inner node, the column info is built from this node's own description.
		/// </summary>
		protected override ColumnInfo BuildColumnInfo(int tableNo, int columnNo) {
			if(inner != null) {
				return inner.GetColumnInfo(tableNo, columnNo);
			}
			return this.CreateColumnInfo(tableNo);
		}

		protected abstract IComparableValue WrapRow(IComparableValue value);

		protected abstract IComparableValue WrapRowSource(IComparableValue value);
	}
}
