/*
 * Stores one join plan per SQL table and merges plans. CombineAnd and CombineOr use whichever
 * argument is non-null as the receiver and return null when both are null. AddPlan folds a new
 * plan into an existing one with CombineAnd at Weak strength, and GetLimitedPlan reads a plan back
 * at a requested strength.
 */
namespace ODataProvider {
	internal class ExpressionMap : KeyValueMap<EvdeFen.Sql.SqlTable, JoinPlan> {
		public static JoinPlan CombineAnd(JoinPlan left, JoinPlan right, JoinStrength strength, PlanContext context) {
			if (left != null) {
				return left.N(right, strength, context);
			}
			if (right != null) {
				return right.N(left, strength, context);
			}
			return null;
		}
		public static JoinPlan CombineOr(JoinPlan left, JoinPlan right, JoinStrength strength, PlanContext context) {
			if (left != null) {
				return left.C(right, strength, context);
			}
			if (right != null) {
				return right.C(left, strength, context);
			}
			return null;
		}
		public void AddPlan(EvdeFen.Sql.SqlTable table, JoinPlan plan, PlanContext context) {
			if (plan == null) {
				return;
			}
			var v = ContainsKey(table) ? this.N(table) : null;
			if (v == null) {
				this.N(table, plan);
				return;
			}
			// A second plan for the same table is merged rather than replacing the first; if the
			// merge yields null, the earlier plan stays in place.
			v = ExpressionMap.CombineAnd(v, plan, JoinStrength.Weak, context);
			if (v != null) {
				this.N(table, v);
			}
		}
		public JoinPlan GetLimitedPlan(EvdeFen.Sql.SqlTable table, int index, JoinStrength strength, PlanContext context) {
			var v = ContainsKey(table) ? this.N(table) : null;
			v = (v == null) ? null : v.N(null, strength, context);
			if (v != null) {
				v = v.N(strength);
			}
			// A negative index skips the final N(table, index) call.
			if (v != null && index >= 0) {
				v.N(table, index);
			}
			return v;
		}
	}
}
