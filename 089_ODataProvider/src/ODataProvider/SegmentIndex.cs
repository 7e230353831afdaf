using System;

namespace ODataProvider
{
	internal sealed class SegmentIndex
	{
		internal int Version;

		internal bool IsDirty;

		internal int Generation;

		internal HeaderInfo Header = new HeaderInfo();

		internal RunConfig Config = new RunConfig();

		internal PendingQueue Pending = new PendingQueue();

		internal Histogram Marks = new Histogram();

		internal Ledger Ledger = new Ledger();

		internal RecordList Records = new RecordList();

		internal SlotList Slots = new SlotList();

		internal Histogram Overflow = new Histogram();

		/// <summary>
		/// Plain int addition, so a large sum wraps without an error.
		/// </summary>
		internal int SumTotals()
		{
			int num = 0;
			for (int i = 0; i < Records.Count(); i++)
			{
				num += Records.GetAt(i).Total;
			}
			return num;
		}

		/// <summary>
		/// Matches on slot Total, not Key, and returns the first matching position, or -1.
		/// </summary>
		internal int FindSlotIndex(int value)
		{
			for (int i = 0; i < Slots.Count(); i++)
			{
				if (Slots.GetAt(i).Total == value)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the value of the highest ledger position whose index is not used as a key by any
		/// slot. Returns 0 when the ledger is empty or every position has a matching slot.
		/// </summary>
		internal long GetTailValue()
		{
			if (Ledger.IsEmpty())
			{
				return 0L;
			}
			// The walk runs from the newest position downwards, so a later unmatched position wins
			// over an earlier one.
			for (int num = Ledger.Count() - 1; num >= 0; num--)
			{
				if (FindSlotByKey(num) < 0)
				{
					return Ledger.GetValue(num);
				}
			}
			return 0L;
		}

		internal int FindSlotByKey(int key)
		{
			for (int i = 0; i < Slots.Count(); i++)
			{
				if (Slots.GetAt(i).Key == key)
				{
					return i;
				}
			}
			return -1;
		}

		internal bool HasMarkerRecord()
		{
			// A null record list gives false instead of throwing.
			if (Records != null && Records.Count() > 0)
			{
				int num = Records.Count();
				for (int i = 0; i < num; i++)
				{
					if (Records.GetAt(i).Marker == 116459265L)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
