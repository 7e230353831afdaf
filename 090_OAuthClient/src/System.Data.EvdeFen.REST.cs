/*
 * Holds a group of collections created with the index and answers lookups over them by linear
 * scans. Entries are summed or searched for one fixed value, slots are searched by either of two
 * fields, and offsets are matched to slots by their index. A miss yields -1 for slot lookups and 0
 * for the offset lookup.
 */
namespace OAuthClient
{
    internal sealed class RecordIndex
    {
        internal int Position;
        internal bool IsReady;
        internal int Revision;
        internal int SumLengths()
        {
            // Adds the L of each entry from index 0 up to Entries.F(), so the result is 0 when the
            // loop never runs.
            int num = 0;
            for (int i = 0; i < this.Entries.F(); i++)
            {
                num += this.Entries.E(i).L;
            }
            return num;
        }
        internal int FindIndexOfSlotKey(int slotKey)
        {
            for (int i = 0; i < this.Slots.F(); i++)
            {
                // The first slot whose w equals the key wins, so later duplicates are never
                // reported.
                if (this.Slots.H(i).w == slotKey)
                {
                    return i;
                }
            }
            return -1;
        }
        internal long LastUnmatchedOffset()
        {
            if (this.Offsets.D())
            {
                return 0L;
            }
            // Walks backwards, so the highest index that is not the x of any slot is chosen; with
            // three offsets and slots whose x values are 1 and 2, index 0 is picked and S(0)
            // returned.
            for (int num = this.Offsets.F() - 1; num >= 0; num--)
            {
                if (this.FindSlotIndexById(num) < 0)
                {
                    return this.Offsets.S(num);
                }
            }
            // Also 0 when every index has a slot, the same value returned when D() is true.
            return 0L;
        }
        internal int FindSlotIndexById(int id)
        {
            for (int i = 0; i < this.Slots.F(); i++)
            {
                if (this.Slots.H(i).x == id)
                {
                    return i;
                }
            }
            return -1;
        }
        internal bool ContainsMarkerEntry()
        {
            if (this.Entries != null && this.Entries.F() > 0)
            {
                int num = this.Entries.F();
                for (int i = 0; i < num; i++)
                {
                    // Stops at the first entry whose x equals this fixed value.
                    if (this.Entries.E(i).x == 116459265L)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public RecordIndex()
        {
        }
        /// <summary>
        /// Field initializers run before the empty constructor body, so every collection exists
        /// once an instance is built.
        /// </summary>
        internal IndexOptions Options = new IndexOptions();
        internal ScratchBuffer Scratch = new ScratchBuffer();
        internal JournalWriter Journal = new JournalWriter();
        internal SegmentList Segments = new SegmentList();
        internal OffsetTable Offsets = new OffsetTable();
        internal EntryList Entries = new EntryList();
        internal SlotTable Slots = new SlotTable();
        internal SegmentList Markers = new SegmentList();
    }
}
