/*
 * Base for window results. Each instance takes its TypedValue value from a static counter, so the
 * values run 0, 1, 2 across all windows. IsIndexed reports whether MarkFinalized has run.
 */
namespace DataAccess
{
	internal abstract class WindowNode : TypedValue, IIndexedRowItem, IRowItem
	{
		public virtual IIndexedRowItem GetItemAt(int index) {
			return index <= 0 ? this : null;
		}

		public virtual int GetIndex() {
			return 1;
		}

		private static int nextId = 0;
		private bool finalized;

		public WindowNode() : base(nextId++, 11, false) {
		}

		public bool IsIndexed() {
			return finalized;
		}

		public virtual void MarkFinalized() {
			finalized = true;
		}
	}
}
