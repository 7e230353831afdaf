/*
 * Holds a list of alternative FilterConditions plus a distinct flag, and combines groups. AndWith
 * pairs every condition of one group with every condition of the other through
 * FilterCondition.And. OrWith merges pairs through FilterCondition.Or, and removes repeated
 * instances. CombineAll negates every item and ANDs the results into a one-item group. Combine
 * folds the items with a forced Or into `combined`, which IsUnknown and IsFalse read, so Combine
 * must run before either of them. Any combination keeps distinct if either input had it.
 */
using EvdeFen.Sql;

namespace DataAccess {
	internal class ConditionGroup {
		 public ConditionGroup(ItemList2<FilterCondition> items, bool distinct) {
			 this.items = items;
			 this.distinct = distinct;
		 }

		 public ConditionGroup(bool hasPredicate, string text, bool? result, CriteriaDisjunction criteria) : this(hasPredicate, text, result, criteria, false) {}

		 public ConditionGroup(bool hasPredicate, string text, bool? result, CriteriaDisjunction criteria, bool distinct) : this(new FilterCondition(hasPredicate, text, result, false, criteria), distinct) {}

		 private ConditionGroup(FilterCondition condition, bool distinct) {
			 items = new ItemList2<FilterCondition>();
			 items.Add(condition);
			 this.distinct = distinct;
		 }

		 public bool IsDistinct() {
			 return distinct;
		 }

		 /// <summary>
		 /// Builds the cross product with this group's items outer and the other group's inner, so
		 /// a 2-item group ANDed with a 3-item group yields 6 conditions in that order.
		 /// </summary>
		 public ConditionGroup AndWith(ConditionGroup other, IQueryContext context) {
			 ItemList2<FilterCondition> combinedItems = new ItemList2<FilterCondition>();
			 using (ItemEnumerator<FilterCondition> outer = (items).i()) {
				 while (outer.MoveNext()) {
					 FilterCondition left = outer.Current;
					 using (ItemEnumerator<FilterCondition> inner = (other.items).i()) {
						 while (inner.MoveNext()) {
							 FilterCondition right = inner.Current;
							 FilterCondition both = left.And(right, context);
							 combinedItems.Add(both);
						 }
					 }
				 }
			 }
			 return new ConditionGroup(combinedItems, distinct || other.distinct);
		 }

		 public ConditionGroup OrWith(ConditionGroup other) {
			 // FilterCondition defines no Equals or GetHashCode, so this set drops only repeated
			 // references, such as `left` added once per refused pairing; its iteration order, and
			 // so the order of the resulting items, is not specified.
			 System.Collections.Generic.HashSet<FilterCondition> unique = new System.Collections.Generic.HashSet<FilterCondition>();
			 using (ItemEnumerator<FilterCondition> outer = (items).i()) {
				 while (outer.MoveNext()) {
					 FilterCondition left = outer.Current;
					 using (ItemEnumerator<FilterCondition> inner = (other.items).i()) {
						 while (inner.MoveNext()) {
							 FilterCondition right = inner.Current;
							 FilterCondition either = left.Or(right, false);
							 if (either != null) {
								 unique.Add(either);
							 } else {
								 unique.Add(left);
								 unique.Add(right);
							 }
						 }
					 }
				 }
			 }
			 ItemList2<FilterCondition> combinedItems = new ItemList2<FilterCondition>();
			 foreach (FilterCondition condition in unique) {
				 combinedItems.Add(condition);
			 }
			 return new ConditionGroup(combinedItems, distinct || other.distinct);
		 }

		 /// <summary>
		 /// Not changes each item in place and returns it, so this group's own conditions are
		 /// negated as a side effect. The result is NOT a AND NOT b ..., the negation of the OR of
		 /// the items, and item 0 is read without a count check.
		 /// </summary>
		 public ConditionGroup CombineAll(IQueryContext context) {
			 FilterCondition result = items.yG(0).Not();
			 for (int index = 1; index < items.tG(); index++) {
				 result = result.And(items.yG(index).Not(), context);
			 }
			 return new ConditionGroup(result, distinct);
		 }

		 /// <summary>
		 /// Forced Or ignores keepSeparate and never returns null, so the fold always yields a
		 /// condition.
		 /// </summary>
		 public void Combine() {
			 FilterCondition result = items.yG(0);
			 for (int index = 1; index < items.tG(); index++) {
				 result = result.Or(items.yG(index), true);
			 }
			 combined = result;
		 }

		 public bool IsUnknown() {
			 return combined.IsUnknown();
		 }

		 public bool IsFalse() {
			 return combined.IsFalse();
		 }

		 public bool HasMultiple() {
			 return items.tG() > 1;
		 }

		 public ItemList2<FilterCondition> GetItems() {
			 return items;
		 }

		 private ItemList2<FilterCondition> items;
		 /// <summary>
		 /// Stays null until Combine runs.
		 /// </summary>
		 private FilterCondition combined;
		 private bool distinct;
	}
}
