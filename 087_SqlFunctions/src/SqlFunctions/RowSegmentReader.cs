using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Reads a flat list as rows of 19 values. The offset starts at -19 so the first Advance moves
    /// to row 0.
    /// </summary>
    internal class RowSegmentReader
    {
        private string[] values;

        private int offset;

        public RowSegmentReader(IStringListSource source)
        {
            this.values = source.GetItems();
            this.offset = -19;
        }

        public bool Advance()
        {
            bool noValues = this.values == null;
            bool result;
            if (noValues)
            {
                result = false;
            }
            else
            {
                int segmentSize = 19;
                int next = this.offset + segmentSize;
                // A trailing partial row is skipped. For example, 40 values give two rows.
                bool pastEnd = next + segmentSize > this.values.Length;
                if (pastEnd)
                {
                    result = false;
                }
                else
                {
                    this.offset = next;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Value 8 is read as the flag. A missing or unparsable value counts as true.
        /// </summary>
        public bool ReadFlag()
        {
            try
            {
                return StringUtil2.ToBool(this.GetValueAt(8), true);
            }
            catch (Exception)
            {
            }
            return true;
        }

        public string GetValueAt(int index)
        {
            bool inRange = -1 < index && index < 19;
            string result;
            if (inRange)
            {
                result = this.values[this.offset + index];
            }
            else
            {
                result = null;
            }
            return result;
        }
    }
}
