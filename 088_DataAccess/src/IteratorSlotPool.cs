/*
 * Tracks the numbered iterator slots of one user connection as a growable list of states: in use,
 * free, or listed (free and already reported). AcquireSlot reuses the lowest free index, and
 * ReleaseSlot marks a slot free. ListReleasedSlots reports free slots once and marks them listed,
 * and a listed slot is not reused until ReleaseInUse makes it free again. All access is serialized
 * on one lock object.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class IteratorSlotPool
	{
		private ItemList2<int> states;

		private object syncRoot = new object();

		private static int StateInUse = 1;

		private static int StateListed = 2;

		private static int StateFree = 3;

		public IteratorSlotPool()
		{
			this.states = new ItemList2<int>();
		}

		public ItemList2<string> ListReleasedSlots()
		{
			ItemList2<string> released = new ItemList2<string>();
			lock (syncRoot)
			{
				for (int i = 0; i < this.states.tG(); i++)
				{
					if (this.states.yG(i) == StateFree)
					{
						released.Add(StringUtil.ay(i));
						this.states.n(i, StateListed);
					}
				}
			}
			return released;
		}

		public int AcquireSlot()
		{
			int slot = -1;
			lock (syncRoot)
			{
				for (int i = 0; i < this.states.tG(); i++)
				{
					if (this.states.yG(i) == StateFree)
					{
						slot = i;
						break;
					}
				}
				// Example: states [in use, listed] have no free entry, so an in-use entry is
				// appended and index 2 is returned.
				if (slot < 0)
				{
					this.states.Add(StateInUse);
					slot = this.states.tG() - 1;
				}
				else
				{
					this.states.n(slot, StateInUse);
				}
				return slot;
			}
		}

		public void ReleaseSlot(int slot)
		{
			lock (syncRoot)
			{
				if (slot < 0 || slot >= this.states.tG())
				{
					throw ErrorFactory.Y("MIRORELIterator", "Should not happen.", new object[0]);
				}
				this.states.n(slot, StateFree);
			}
		}

		public void ReleaseInUse()
		{
			lock (syncRoot)
			{
				for (int i = 0; i < this.states.tG(); i++)
				{
					if (this.states.yG(i) == StateListed)
					{
						this.states.n(i, StateFree);
					}
				}
			}
		}

		public void Reset()
		{
			lock (syncRoot)
			{
				this.states = new ItemList2<int>();
			}
		}
	}
}
