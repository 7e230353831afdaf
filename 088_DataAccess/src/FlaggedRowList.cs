/*
 * Expression list that carries a locked flag and a lock token; a clone made through CloneList
 * keeps both values.
 */
namespace DataAccess
{
	using EvdeFen.Sql;
	using System.Collections;
	using System.Collections.Generic;

	internal class FlaggedRowList : ExpressionList, ColumnItem, IRowList, IList<IRowItem>, ICollection<IRowItem>, IEnumerable<IRowItem>, IEnumerable
	{
		private bool locked;

		private ColumnKey lockToken;

		public FlaggedRowList(int capacity, bool locked, ColumnKey lockToken) : base(capacity)
		{
			this.locked = locked;
			this.lockToken = lockToken;
		}

		private FlaggedRowList(FlaggedRowList other) : base(other)
		{
			this.locked = other.locked;
			this.lockToken = other.lockToken;
		}

		public bool IsLocked()
		{
			return this.locked;
		}

		/// <summary>
		/// Unlocking is one-way: the flag can be set to true only through a constructor.
		/// </summary>
		public void Unlock()
		{
			this.locked = false;
		}

		public ColumnKey GetLockToken()
		{
			return this.lockToken;
		}

		protected override ExpressionList CloneList()
		{
			return new FlaggedRowList(this);
		}
	}
}
