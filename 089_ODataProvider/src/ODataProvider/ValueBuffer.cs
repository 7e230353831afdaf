/*
 * Collects ints in a growable array tracked by two counters, Count and Offset, plus the last error
 * seen. Append places another buffer's entries after this buffer's Count + Offset entries, then
 * adds the other's counters to its own.
 */
using System;
namespace ODataProvider {
    internal class ValueBuffer {
        public int Count;
        public int Offset;
        public Exception Error;
        public int[] Buffer;
        public ValueBuffer() {
            this.Count = 0;
            this.Offset = 0;
        }
        public void Append (ValueBuffer other) {
            this.EnsureCapacity(other.Count + other.Offset);
            // With no array on the other buffer, its Count entries are written as 1 and nothing is
            // written for its Offset entries.
            if (other.Buffer != null)
                Clock.g(other.Buffer, 0, this.Buffer, this.Count + this.Offset, other.Count + other.Offset);
            else
                for (int i = 0; i < other.Count; i++)
                    this.Buffer[this.Count + this.Offset + i] = 1;
            this.Count += other.Count;
            this.Offset += other.Offset;
            // A null error on the other buffer keeps any earlier error; a non-null one replaces
            // it.
            if (other.Error != null) { this.Error = other.Error; }
        }
        /// <summary>
        /// Starts at 1024 entries and doubles until extra more slots fit after Count + Offset. For
        /// example, 1024 becomes 2048, then 4096. A doubling that overflows is capped at
        /// int.MaxValue, and an array of that length is never grown again.
        /// </summary>
        private void EnsureCapacity (int extra) {
            if (this.Buffer == null)
                this.Buffer = new int[1024];
            while (this.Buffer.Length < extra + this.Count + this.Offset) {
                if (this.Buffer.Length == 2147483647) { return; }
                int size = this.Buffer.Length << 1;
                if (size < 0) { size = int.MaxValue; }
                int[] grown = new int[size];
                Clock.g(this.Buffer, 0, grown, 0, this.Count + this.Offset);
                this.Buffer = grown;
            }
        }
    }
}
