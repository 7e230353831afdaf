/*
 * Holds a two-operand term whose operands are set one at a time and read back through getters or a
 * lazily built child list. Binding goes to each operand that is present. ResolveOperands (via
 * FindRow) and Evaluate (via GetRow) both require both operands and hand their two results to a
 * subclass hook. Setting either operand drops the cached child list, so the next GetChildren call
 * rebuilds it.
 */
using EvdeFen.Sql;
namespace ODataProvider {
	//
	// Base class for terms with two operands.
	//
	internal abstract class BinaryOperation : TermBase {
		private IJoinNode left;					// First  operand
		private IJoinNode right;					// Second operand

		/// <summary>
		/// Cached list of the non-null operands, left first; it stays null until GetChildren builds
		/// it and is reset whenever an operand changes.
		/// </summary>
		private ItemList2<IJoinNode> children;

		protected abstract IRowValue CombineOperands(IRowValue p0,IRowValue p1);
		protected abstract IRowValue ApplyOperator(IRowValue p0,IRowValue p1);
		protected BinaryOperation(string s, IRowNode p) : base(s, p) {}

		internal void SetLeft(IJoinNode operand) {
			this.left = operand;
			this.children = null;
		}
		internal void SetRight(IJoinNode operand) {
			this.right = operand;
			this.children = null;
		}

		internal IJoinNode GetLeft() {
			return this.left;
		}

		internal IJoinNode GetRight() {
			return this.right;
		}

		public override void ReplaceChild(IJoinNode oldChild,IJoinNode newChild) {
			// Both checks run, so a node that is both operands gets replaced in both places.
			if(left == oldChild ) {
				SetLeft(newChild);
			}
			if(right == oldChild ) {
				SetRight(newChild);
			}
		}

		public override bool IsResolved() {
			return (left==null || ((IRowNode)left).IsLeaf()) && (right==null||((IRowNode)right).IsLeaf());
		}
		public override void Accept(IQueryContext pm) {
			if(left!=null) left.Bind(pm);
			if(right!=null) right.Bind(pm);
		}
		public override ItemList2<IJoinNode> GetChildren() {
			if(children==null && (left!=null || right!=null)) {
				children = new ItemList2<IJoinNode>();
				if(left!=null) {
					children.Add(left);
				}
				if(right!=null) {
					children.Add(right);
				}
			}
			return children;
		}
		protected override IRowValue ResolveOperands(IRowCollection pm) {
			Assertions.Check(left != null && right != null);
			return CombineOperands(((IRowNode)left).FindRow(pm), ((IRowNode)right).FindRow(pm));
		}

		public override IRowValue Evaluate(IRowCollection pm) {
			Assertions.Check(left != null && right != null);
			return ApplyOperator(left.GetRow(pm), right.GetRow(pm));
		}
	}
}
