/*
 * Holds the parts of one indexed entry (header, metadata, settings, offsets, records, slots and
 * two raw buffers) and answers lookups over them. Each lookup is a linear scan, and the results of
 * the slot searches feed the offset search.
 */
namespace DataAccess
{
    internal sealed class EntryIndex
    {
        internal int Revision;
        internal bool IsSealed;
        internal int Flags;

        internal HeaderInfo Header = new HeaderInfo();
        internal MetaTable Metadata = new MetaTable();
        internal SettingsBlock Settings = new SettingsBlock();
        internal RawBuffer Links = new RawBuffer();
        internal OffsetTable Offsets = new OffsetTable();
        internal RecordList Records = new RecordList();
        internal SlotList Slots = new SlotList();
        internal RawBuffer Payload = new RawBuffer();

        public EntryIndex()
        {
        }

        /// <summary>
        /// Adds up the K value of each record from index 0 up to Records.E(), giving 0 when the
        /// loop never runs.
        /// </summary>
        internal int TotalSize()
        {
            int total = 0;
            for (int i = 0; i < Records.E(); i++)
            {
                total += Records.C(i).K;
            }
            return total;
        }

        /// <summary>
        /// Gives the first slot index whose Y equals id, or -1 when no slot matches.
        /// </summary>
        internal int IndexOfSlotId(int id)
        {
            for (int i = 0; i < Slots.E(); i++)
            {
                if (Slots.J(i).Y == id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Walks offset positions from the highest down and returns the offset at the first
        /// position i that no slot's p equals. It gives 0 when Offsets.Y() is true or when every
        /// position is matched, so a result of 0 cannot be told apart from a stored zero offset.
        /// </summary>
        internal long LastUnresolvedOffset()
        {
            if (Offsets.Y())
            {
                return 0L;
            }
            for (int i = Offsets.E() - 1; i >= 0; i--)
            {
                if (IndexOfSlotKey(i) < 0)
                {
                    return Offsets.a(i);
                }
            }
            return 0L;
        }

        /// <summary>
        /// Gives the first slot index whose p equals key, or -1 when no slot matches.
        /// </summary>
        internal int IndexOfSlotKey(int key)
        {
            for (int i = 0; i < Slots.E(); i++)
            {
                if (Slots.J(i).p == key)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Is true as soon as any record's E equals the fixed constant, and false when Records is
        /// null or empty.
        /// </summary>
        internal bool HasMarker()
        {
            if (Records != null && Records.E() > 0)
            {
                for (int count = Records.E(), i = 0; i < count; i++)
                {
                    if (Records.C(i).E == 116459265L)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
