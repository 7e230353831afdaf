/*
 * Expression node with up to two operand nodes, left and right. The setters and ReplaceArgument
 * drop the cached child list, so GetChildren rebuilds it lazily on its next call. Bind passes the
 * query context to each operand that is present. Both evaluation paths require both operands and
 * hand their two results to the subclass's Combine or Compute.
 */
using EvdeFen.Sql;

namespace DataAccess {
	internal abstract class BinaryOperation : ExpressionColumnBase {
		private CompositeNode left;

		private CompositeNode right;

		private ItemList2<CompositeNode> children;

		protected BinaryOperation(string name, BoundaryEvaluator parent)
			: base(name, parent) {
		}

		internal void SetLeft(CompositeNode node) {
			left = node;
			// Clearing the cache makes GetChildren rebuild the list with the new operand instead
			// of returning the old one.
			children = null;
		}

		internal void SetRight(CompositeNode node) {
			right = node;
			children = null;
		}

		internal CompositeNode GetLeft2() {
			return left;
		}

		internal CompositeNode GetRight2() {
			return right;
		}

		public override ItemList2<CompositeNode> GetChildren() {
			if (children != null) {
				return children;
			}
			// With neither operand set, children stays null, so null is returned rather than an
			// empty list.
			if (left != null || right != null) {
				children = new ItemList2<CompositeNode>();
				if (left != null) {
					children.Add(left);
				}
				if (right != null) {
					children.Add(right);
				}
			}
			return children;
		}

		public override void ReplaceArgument(CompositeNode oldNode, CompositeNode newNode) {
			// This is a reference comparison, not Equals. If both sides hold the same node, both
			// are replaced.
			if ((object)left == oldNode) {
				left = newNode;
				children = null;
			}
			if ((object)right == oldNode) {
				right = newNode;
				children = null;
			}
		}

		public override bool HasArguments() {
			// A missing operand counts as passing the check, so a node with no operands returns
			// true.
			return (left == null || left.XO()) && (right == null || right.XO());
		}

		public override void Bind(IQueryContext context) {
			if (left != null) {
				left.I(context);
			}
			if (right != null) {
				right.I(context);
			}
		}

		protected override IRowItem CreateValue(IRowList rows) {
			// CreateValue casts both operands to BoundaryEvaluator and calls XK on them, while
			// Evaluate2 calls F on them directly.
			AssertHelper.Assert(left != null && right != null);
			return Combine(((BoundaryEvaluator)left).XK(rows), ((BoundaryEvaluator)right).XK(rows));
		}

		public override IRowItem Evaluate2(IRowList rows) {
			AssertHelper.Assert(left != null && right != null);
			return Compute(left.F(rows), right.F(rows));
		}

		protected abstract IRowItem Combine(IRowItem first, IRowItem second);

		protected abstract IRowItem Compute(IRowItem first, IRowItem second);
	}
}
