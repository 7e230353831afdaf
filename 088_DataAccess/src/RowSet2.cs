/*
 * Descending row cursor with an empty name. Its row comparison uses CompareTo, and its hash
 * comparison always reports equality. Nested RowSet2 rows are added directly, bypassing
 * RowCursor's index tracking.
 */
namespace DataAccess {
	internal class RowSet2 : RowCursor {
		public RowSet2()
			: base(descending: true, "", null, null, null) {
		}

		public override int CompareRows(IValueSink other, IQueryContext context) {
			return this.CompareTo(other, context);
		}

		protected override int CompareHash(IRowItem other) {
			// Returning 0 means CompareTo always goes on to compare the items themselves.
			return 0;
		}

		public override void InsertRow(IRowItem row) {
			if (row is RowSet2) {
				this.Add(row);
			} else {
				base.InsertRow(row);
			}
		}
	}
}
