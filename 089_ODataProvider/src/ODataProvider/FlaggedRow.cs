/*
 * A row of values that remembers whether it is new and which RowKeyGroup owns it. The new flag is
 * set once at construction and can only be cleared, through MarkAsPersisted. CloneList goes
 * through the private copy constructor, so a clone keeps both the flag and the owner.
 */
using System.Collections.Generic;
namespace ODataProvider {
    internal class FlaggedRow : ExpressionList, TrackedRow, IRowCollection, System.Collections.Generic.IList<IRowValue>, System.Collections.Generic.ICollection<IRowValue>, System.Collections.Generic.IEnumerable<IRowValue>, System.Collections.IEnumerable {
        private bool newRow;
        private RowKeyGroup owner;
        public FlaggedRow(int capacity, bool isNew, RowKeyGroup rowOwner) : base(capacity) {
            newRow = isNew;
            owner = rowOwner;
        }

        private FlaggedRow(FlaggedRow other) : base((IRowCollection) other) {
            newRow = other.newRow;
            owner = other.owner;
        }

        public bool IsNew() {
            return newRow;
        }

        public void MarkAsPersisted() {
            newRow = false;
        }

        public RowKeyGroup GetOwner() {
            return owner;
        }

        protected override ExpressionList CloneList() {
            return new FlaggedRow(this);
        }
    }
}
