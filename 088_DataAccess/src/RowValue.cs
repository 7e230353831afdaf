/*
 * Value list bound to a query context, whose equality and hash depend on that context. Equals uses
 * CompareTo. When the context's HasWhere is true, the hash is built from item values with strings
 * lowercased, so values that differ only in case hash alike.
 */
namespace DataAccess {
	internal partial class RowValue : ValueList {
		public static string TypeTag = "ROWVALUE";

		private IQueryContext context;

		public RowValue(string name, BoundaryEvaluator parent, IQueryContext context)
			: base(name, parent) {
			this.context = context;
		}

		public RowValue(IQueryContext context)
			: this("", null, context) {
		}

		public override void SetPosition(int value) {
			if (this.GetParent() != null) {
				// A row with a parent forwards its position to the parent through P instead of
				// storing it.
				this.GetParent().P(value);
				return;
			}
			base.SetPosition(value);
		}

		public override bool Equals(object obj) {
			// The cast throws for an argument that is not an IRowItem.
			IRowItem item = (IRowItem)obj;
			return this.CompareTo(item, context) == 0;
		}

		public override int GetHashCode() {
			if (!context.HasWhere()) {
				return base.GetHashCode();
			}
			int i = 1;
			using ItemEnumerator<IRowItem> enumerator = this.i();
			while (enumerator.MoveNext()) {
				IRowItem current = enumerator.Current;
				if (current == null) {
					continue;
				}
				object obj = current.GetValue();
				if (obj is string) {
					obj = ((string)obj).ToLower();
				}
				// Null items are skipped, but a null value contributes 0. For example, values "A"
				// and null give 31 * (31 * 1 + hash("a")) + 0.
				i = 31 * i + ((obj == null) ? 0 : obj.GetHashCode());
			}
			return i;
		}
	}
}
