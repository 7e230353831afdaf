/*
 * Reads a flat array of names from an INameListSource as fixed records of 19 values each. Advance
 * moves to the next record and must have succeeded before GetValue is used.
 */
namespace DataAccess {
    using System;

    using EvdeFen.Sql;

    internal class RowReader {
        private String[] values = null;
        private int offset;

        public RowReader(INameListSource row) {
            this.values = row.GetNames();
            // Starting one record before zero makes the first Advance land on offset 0; 38 names
            // give records at offsets 0 and 19.
            this.offset = -19;
        }

        public bool Advance() {
            if(this.values == null) {
                return false;
            }
            int index = this.offset + 19;
            if(index >= this.values.Length) {
                return false;
            }
            this.offset = index;
            return true;
        }

        public bool ReadFlag() {
            try {
                // Field 8 is read with true as the default, and any exception also yields true.
                return StringUtil.Id(this.GetValue(8), true);
            }
            catch(System.Exception) {
                return true;
            }
        }

        public String GetValue(int index) {
            // Indexes outside 0 to 18 give null instead of reading into a neighbouring record.
            return index<0 || index> 18 ? null : this.values[this.offset + index];
        }
    }
}
