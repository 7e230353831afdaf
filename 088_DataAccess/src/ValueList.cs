/*
 * Abstract base for expression lists that also act as row items, evaluators and value sinks. Each
 * instance takes an id from a static counter. BindContext pads the weight arrays to the item count
 * and binds every item, and CompareRows later reads those weights. Evaluation builds a fresh
 * RowCursor through CreateEmptyCopy and fills it with each item's result. Many flags either ask
 * the parent evaluator or are fixed at false.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
	internal abstract partial class ValueList : ExpressionList, CompositeNode, BoundaryEvaluator, IValueStore, IRowItem, IValueSink {
		/// <summary>
		/// Incremented once per constructed list, giving successive lists increasing ids that are
		/// passed to the base.
		/// </summary>
		private static int nextId;

		/// <summary>
		/// Stays -1 until SetPosition is called.
		/// </summary>
		private int position = -1;

		private BoundaryEvaluator parent;

		private bool descending;

		private string name;

		private int[] weights;

		private int[] nullWeights;

		/// <summary>
		/// CreateEmptyCopy and RowCursor.Advance both use this factory, and it returns a RowCursor
		/// whatever the caller's own type.
		/// </summary>
		public static RowCursor CreateRowCursor(bool descending, string name, BoundaryEvaluator parent, int[] weights, int[] nullWeights) {
			return new RowCursor(descending, name, parent, weights, nullWeights);
		}

		protected ValueList(string name, BoundaryEvaluator parent, bool descending, int[] weights, int[] nullWeights)
			: base(nextId++) {
			this.parent = parent;
			this.descending = descending;
			this.name = name;
			this.weights = weights;
			this.nullWeights = nullWeights;
		}

		protected ValueList(string name, BoundaryEvaluator parent)
			: this(name, parent, false, null, null) {
		}

		protected ValueList(string name, BoundaryEvaluator parent, bool descending)
			: this(name, parent, descending, null, null) {
		}

		private int[] NormalizeWeights(int[] source) {
			// A null array, or one shorter than the item count (tG), is replaced by a new array of
			// that length padded with 1. For example, {2} with three items gives {2,1,1}. An array
			// that is long enough is returned as it is.
			if (source == null || source.Length < this.tG()) {
				int[] array = new int[this.tG()];
				int i;
				for (i = 0; source != null && i < source.Length; i++) {
					array[i] = source[i];
				}
				while (i < array.Length) {
					array[i] = 1;
					i++;
				}
				return array;
			}
			return source;
		}

		protected bool IsDescending() {
			return descending;
		}

		protected int[] GetWeights() {
			return weights;
		}

		protected int[] GetNullWeights() {
			return nullWeights;
		}

		public void SetDescending(bool value) {
			descending = value;
		}

		/// <summary>
		/// SetValue, SetValue2 and SetOriginalValue all discard their argument.
		/// </summary>
		public void SetValue(object value) {
		}

		public bool Contains2(object value) {
			// Null is never contained. Any other value is looked up in each child, and each child
			// is cast to IValueStore for that lookup.
			if (value == null) {
				return false;
			}
			using ItemEnumerator<CompositeNode> enumerator = this.GetChildren().i();
			while (enumerator.MoveNext()) {
				if (((IValueStore)enumerator.Current).Contains2(value)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true as soon as any one value is found, and false for a null or empty list.
		/// </summary>
		public bool ContainsAll(ItemList2<object> values) {
			if (values == null) {
				return false;
			}
			using ItemEnumerator<object> enumerator = values.i();
			while (enumerator.MoveNext()) {
				object value = enumerator.Current;
				if (this.Contains2(value)) {
					return true;
				}
			}
			return false;
		}

		public virtual IValueSink CreateEmptyCopy(bool descending) {
			// The copy has no parent and no items, and it uses the same weight array references.
			return ValueList.CreateRowCursor(descending, name, null, weights, nullWeights);
		}

		public BoundaryEvaluator GetParent() {
			return parent;
		}

		public virtual void ReplaceChild(CompositeNode oldNode, CompositeNode newNode) {
			// A null oldNode appends newNode at the end.
			if ((object)oldNode == null) {
				Add(newNode);
				return;
			}
			int num = 0;
			using ItemEnumerator<IRowItem> enumerator = this.i();
			while (enumerator.MoveNext()) {
				// Only the first item that is the same reference is replaced: it is removed and
				// newNode is inserted at its index. An unmatched oldNode leaves the list
				// unchanged.
				if ((object)enumerator.Current == oldNode) {
					Remove(oldNode);
					this.l(num, (IRowItem)newNode);
					break;
				}
				num++;
			}
		}

		public bool IsConstant() {
			using ItemEnumerator<IRowItem> enumerator = this.i();
			while (enumerator.MoveNext()) {
				// Every item is cast to BoundaryEvaluator. An empty list counts as constant.
				if (!((BoundaryEvaluator)enumerator.Current).XO()) {
					return false;
				}
			}
			return true;
		}

		public virtual bool IsGrouped() {
			return false;
		}

		public virtual bool IsDistinct() {
			return false;
		}

		public bool IsVolatile() {
			return false;
		}

		public bool IsCorrelated() {
			return false;
		}

		/// <summary>
		/// Without a parent, HasOuterScope, HasDeferredScope and the default HasSpecialItems and
		/// IsFinal return false; with one, they ask the parent.
		/// </summary>
		public bool HasOuterScope() {
			return this.GetParent() != null && this.GetParent().Xm();
		}

		public bool HasDeferredScope() {
			return this.GetParent() != null && this.GetParent().XF();
		}

		public virtual bool HasSpecialItems() {
			return this.GetParent() != null && this.GetParent().XA();
		}

		public virtual bool IsFinal() {
			return this.GetParent() != null && this.GetParent().XP();
		}

		public virtual void Prepare(JoinResultSet resultSet) {
		}

		public virtual void BindContext(IQueryContext context) {
			// CompareRows reads weights[i] and nullWeights[i], so these arrays need at least as
			// many entries as the list has items. This padding supplies that unless SetWeights
			// already did.
			weights = this.NormalizeWeights(weights);
			nullWeights = this.NormalizeWeights(nullWeights);
			using ItemEnumerator<IRowItem> enumerator = this.i();
			while (enumerator.MoveNext()) {
				((CompositeNode)enumerator.Current).I(context);
			}
		}

		public virtual IRowItem EvaluateAll(IRowList rows) {
			// Each item's XK result goes into a new empty RowCursor with this list's ordering; the
			// list itself is left unchanged.
			IValueSink result = this.CreateEmptyCopy(descending);
			using ItemEnumerator<IRowItem> enumerator = this.i();
			while (enumerator.MoveNext()) {
				IRowItem item = ((BoundaryEvaluator)enumerator.Current).XK(rows);
				result.InsertRow(item);
			}
			return result;
		}

		public virtual IRowItem EvaluateSelf(IRowList rows) {
			return this;
		}

		public IRowItem EvaluateEach(IRowList rows) {
			// Unlike EvaluateAll, this uses each item's F result and always builds an ascending
			// copy.
			IValueSink result = this.CreateEmptyCopy(false);
			using ItemEnumerator<IRowItem> enumerator = this.i();
			while (enumerator.MoveNext()) {
				IRowItem current = enumerator.Current;
				result.InsertRow(((CompositeNode)current).F(rows));
			}
			return result;
		}

		public void SetValue2(object value) {
		}

		public void SetOriginalValue(object value) {
		}

		public bool IsNull() {
			using ItemEnumerator<IRowItem> enumerator = this.i();
			while (enumerator.MoveNext()) {
				// An empty list counts as null; a single non-null item makes the list non-null.
				if (!enumerator.Current.IsNull()) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Compares the hash codes; only the sign of a nonzero result is
		/// meaningful for ordering.
		/// </summary>
		protected virtual int CompareHash(IRowItem other) {
			return this.GetHashCode().CompareTo(other.GetHashCode());
		}

		public virtual int CompareTo(IRowItem other, IQueryContext context) {
			if (other == null) {
				// A null other makes this compare as greater, with int.MaxValue.
				return int.MaxValue;
			}
			if ((object)this == other) {
				return 0;
			}
			// When the context's HasWhere is false, unequal hashes decide the order before any
			// item is compared.
			if (!context.HasWhere()) {
				int num = this.CompareHash(other);
				if (num != 0) {
					return num;
				}
			}
			// Assumes other is an IValueSink; only the items both lists have are compared.
			IValueSink sink = (IValueSink)other;
			// The comparison stops at the shorter length, so {1,2} and {1,2,3} compare equal here.
			for (int i = 0; i < this.tG() && i < ((ExpressionList)sink).tG(); i++) {
				IRowItem item = this.GetRowAt(i);
				IRowItem otherItem = sink.GetRowAt(i);
				int num2 = item.CompareTo(otherItem, context);
				if (num2 != 0) {
					return num2;
				}
			}
			return 0;
		}

		public virtual int CompareRows(IValueSink other, IQueryContext context) {
			if (other == null) {
				return int.MaxValue;
			}
			if ((object)this == other) {
				return 0;
			}
			for (int i = 0; i < this.tG() && i < ((ExpressionList)other).tG(); i++) {
				IRowItem item = this.GetRowAt(i);
				IRowItem otherItem = other.GetRowAt(i);
				int num = item.CompareTo(otherItem, context);
				if (num != 0) {
					// A nonzero item result is scaled by the position's weight, and also by its
					// null weight when either side is null. For example, a result of 1 with weight
					// -1 and null weight 2 gives -2.
					num *= weights[i];
					if (otherItem.IsNull() || item.IsNull()) {
						num *= nullWeights[i];
					}
					return num;
				}
			}
			// When all shared items are equal, an ascending list breaks the tie by the difference
			// in GetCapacity, while a descending one reports equal.
			if (!descending) {
				return this.GetCapacity() - other.GetCapacity();
			}
			return 0;
		}

		public int GetHashPart() {
			return SessionContext.DataTypeCodes.acm.Y();
		}

		public int GetLength() {
			return -99;
		}

		public ItemList2<CompositeNode> GetChildren() {
			// A new list is built on every call, and every item is cast to CompositeNode.
			ItemList2<CompositeNode> children = new ItemList2<CompositeNode>();
			using ItemEnumerator<IRowItem> enumerator = this.i();
			while (enumerator.MoveNext()) {
				IRowItem current = enumerator.Current;
				children.Add((CompositeNode)current);
			}
			return children;
		}

		public string GetTableName() {
			return null;
		}

		public string GetLabel() {
			return null;
		}

		public int GetPosition() {
			return position;
		}

		public virtual void SetPosition(int value) {
			position = value;
		}

		public void OnPositionChanged(int value) {
		}

		public int MaxCost() {
			return int.MaxValue;
		}

		public virtual ColumnInfo GetColumnInfo(int ordinal, int index) {
			// An out-of-range index describes the list itself. The label is empty because GetLabel
			// returns null, and the entry also gives the name, a null table name and the item
			// count.
			if (index < 0 || index >= this.tG()) {
				string text = this.GetLabel();
				if (text == null) {
					text = "";
				}
				return new MetaInfo(ordinal, "", "", text, text, this.GetName(), this.GetTableName(), 13, 0, this.tG(), 0, 0, false, false, false, true, true, false, false, null, null, null);
			}
			// An in-range index delegates to that item's Q with the given ordinal and 0.
			return ((CompositeNode)this.GetRowAt(index)).Q(ordinal, 0);
		}

		public string GetName() {
			return name;
		}

		public virtual BoundaryEvaluator[] GetSources() {
			ItemList2<BoundaryEvaluator> list = new ItemList2<BoundaryEvaluator>();
			using ItemEnumerator<CompositeNode> enumerator = this.GetChildren().i();
			while (enumerator.MoveNext()) {
				// Joins every child's Xr array in child order, keeping duplicates.
				BoundaryEvaluator[] array = enumerator.Current.Xr();
				foreach (BoundaryEvaluator item in array) {
					list.Add(item);
				}
			}
			return list.T(typeof(BoundaryEvaluator));
		}

		public bool IsEquivalentTo(BoundaryEvaluator other, IQueryContext context) {
			// The names must first match through StringUtil.Iq before the deeper equivalence check
			// runs.
			if (!StringUtil.Iq(this.GetName(), other.Xs())) {
				return false;
			}
			return FormulaColumnBase2.AreEquivalent(this, other, context);
		}

		public void ObserveItem(IRowItem item) {
		}

		public IRowItem GetNull() {
			return null;
		}

		public virtual bool IsSingleRow() {
			return false;
		}

		public bool IsRowIndependent() {
			return false;
		}

		public void SetWeights(int[] weights, int[] nullWeights) {
			// Both arrays are stored as given; BindContext pads them if it runs afterwards.
			this.weights = weights;
			this.nullWeights = nullWeights;
		}

		public virtual void ApplyPlan(JoinResultSet resultSet) {
		}

		public virtual void Finish() {
		}
	}
}
