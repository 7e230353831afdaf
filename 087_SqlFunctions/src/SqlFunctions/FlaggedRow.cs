/*
 * A row of comparable values that carries a flag that can be cleared and the key it was created
 * under. Copies made through CloneWithDepth keep the source's flag and key and sit one depth level
 * deeper than their source.
 */
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class FlaggedRow : TypeList, IPendingRow, IRow, IList<IComparableValue>, ICollection<IComparableValue>, IEnumerable<IComparableValue>, IEnumerable
	{
		private bool flagged;

		private IValueChain key;

		public FlaggedRow(int capacity, bool isFlagged, IValueChain rowKey)
			: base(capacity)
		{
			flagged = isFlagged;
			key = rowKey;
		}

		private FlaggedRow(FlaggedRow source, int depth)
			: base(source, depth)
		{
			flagged = source.flagged;
			key = source.key;
		}

		public bool IsFlagged()
		{
			return flagged;
		}

		public void ClearFlag()
		{
			// Once cleared, the flag cannot be set again on this instance.
			flagged = false;
		}

		public IValueChain GetKey()
		{
			return key;
		}

		protected override TypeList CloneWithDepth()
		{
			return new FlaggedRow(this, GetDepth() + 1);
		}
	}
}
