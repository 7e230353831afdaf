/*
 * Value list that tracks items implementing IIndexedRowItem and records the largest index they
 * report. Advance steps through the indexes. For each index it builds a list in which every
 * indexed item is replaced by its item at that index. ApplyPlan marks result columns that hold
 * indexed items.
 */
namespace DataAccess {
	internal class RowCursor : ValueList, ColumnKey {
		private int maxIndex;

		private int currentIndex;

		private bool hasIndexedItems;

		public RowCursor(bool descending, string name, BoundaryEvaluator parent, int[] weights, int[] nullWeights)
			: base(name, parent, descending, weights, nullWeights) {
		}

		protected RowCursor(string name, BoundaryEvaluator parent)
			: base(name, parent) {
		}

		public override void InsertRow(IRowItem row) {
			base.InsertRow(row);
			// Only indexed items update maxIndex; ordinary rows leave hasIndexedItems unchanged.
			if (row is IIndexedRowItem) {
				hasIndexedItems = true;
				int num = ((IIndexedRowItem)row).GetIndex();
				if (maxIndex < num) {
					maxIndex = num;
				}
			}
		}

		public override void ReplaceChild(CompositeNode oldNode, CompositeNode newNode) {
			base.ReplaceChild(oldNode, newNode);
			// Once the flag is true it stays true; replacing a window function with another node
			// does not clear it.
			hasIndexedItems = hasIndexedItems || newNode is WindowFunction;
		}

		public override bool HasSpecialItems() {
			return hasIndexedItems;
		}

		public override bool IsFinal() {
			return false;
		}

		public ColumnKey Advance(bool restart) {
			// Without indexed items the cursor stands for itself once: a restart call returns
			// this, and a later call returns null.
			if (!this.HasSpecialItems()) {
				if (!restart) {
					return null;
				}
				return this;
			}
			if (restart) {
				currentIndex = 0;
			}
			if (currentIndex >= maxIndex) {
				return null;
			}
			// When maxIndex is 1, no copy is made and this itself is returned. Otherwise one fresh
			// cursor is reused and cleared for each index.
			bool flag = maxIndex > 1;
			RowCursor template = flag ? ValueList.CreateRowCursor(this.IsDescending(), this.GetName(), this.GetParent(), this.GetWeights(), this.GetNullWeights()) : this;
			RowCursor cursor;
			do {
				cursor = template;
				if (flag) {
					cursor.Clear();
				}
				using (ItemEnumerator<IRowItem> enumerator = this.i()) {
					while (enumerator.MoveNext()) {
						IRowItem current = enumerator.Current;
						IRowItem item = current;
						if (current is IIndexedRowItem) {
							IIndexedRowItem indexed = (IIndexedRowItem)current;
							item = indexed.GetItemAt(currentIndex);
							// An item whose IsIndexed is true abandons the current index: cursor
							// becomes null and the loop moves on. If every remaining index is
							// abandoned, null is returned.
							if (indexed.IsIndexed()) {
								cursor = null;
								break;
							}
						}
						if (flag) {
							cursor.InsertRow(item);
						}
					}
				}
				// currentIndex advances even for an abandoned index, so the next call resumes
				// after it. Only indexes 0 through maxIndex - 1 are visited.
				currentIndex++;
			}
			while (currentIndex < maxIndex && cursor == null);
			return cursor;
		}

		public override void ApplyPlan(JoinResultSet resultSet) {
			if (resultSet == null || !this.HasSpecialItems()) {
				return;
			}
			foreach (ColumnKey item in resultSet.tv()) {
				foreach (IRowItem current in item) {
					// On the first such item in a column, tW is called on the entry that yj
					// returns for that column, and the rest of that column is skipped.
					if (current is IIndexedRowItem && ((IIndexedRowItem)current).IsIndexed()) {
						resultSet.yj(item).tW();
						break;
					}
				}
			}
		}
	}
}
