using System.Data.Common;
using System.Data.CData.GoogleAnalytics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DataAccess;

namespace DataAccess {
    /// <summary>
    /// Cursor over an in-memory byte array; position marks the last byte read, so it starts one
    /// before the next byte.
    /// </summary>
    class ByteBufferReader : PacketReader {
        private byte[] data;

        /// <summary>
        /// The stateful position within the array.
        /// </summary>
        private int position;

        /// <summary>
        /// The length of the memory buffer allocated to the cursor.
        /// </summary>
        private int length;

        /// <summary>
        /// -1 means no mark is stored; Align clears the mark after use, so each mark restores only
        /// once.
        /// </summary>
        private int mark;

        /// <summary>
        /// Remembers the current position for future restoration.
        /// </summary>
        public override void Reset() {
            mark = position;
        }

        /// <summary>
        /// Restores the stream to the last remembered position.
        /// </summary>
        public override void Align() {
            if (mark > -1) {
                position = mark;
            }
            mark = -1;
        }

        /// <summary>
        /// Moves the stream to the given absolute position.
        /// </summary>
        /// <param name="newPosition">The position of the next byte to read.</param>
        public override void Skip(int newPosition) {
            // Stores one less because reads pre-increment; Skip(5) makes the next read return
            // data[5].
            position = newPosition - 1;
        }

        /// <summary>
        /// Returns the remaining number of bytes in the stream.
        /// </summary>
        public override int GetPosition() {
            // Bytes left to read: length 10 with position 3 gives 6.
            return this.length - (position + 1);
        }

        /// <summary>
        /// Evaluates whether the context has reached its physical end.
        /// </summary>
        /// <returns><c>true</c> if more data is available; otherwise <c>false</c>.</returns>
        public override bool ReadBoolean() {
            return position + 1 < this.length;
        }

        /// <summary>
        /// Adjusts the stream by a specific offset.
        /// </summary>
        /// <param name="offset">The magnitude of the forward adjustment.</param>
        public override void SetPosition(int offset) {
            position += offset;
        }

        /// <summary>
        /// Returns the next byte and moves the index forward.
        /// </summary>
        public override int ReadByte2() {
            // Masking gives 0 to 255; reading past the end throws IndexOutOfRangeException.
            return 255 & data[++position];
        }

        /// <summary>
        /// Extracts a contiguous block of bytes from the buffer.
        /// </summary>
        /// <param name="destination">The destination array.</param>
        /// <param name="offset">The offset within the destination.</param>
        /// <param name="count">The number of bytes to write.</param>
        /// <returns>The number of bytes copied.</returns>
        public override int ReadRaw(byte[] destination, int offset, int count) {
            // Copies from the byte after the last one read, then moves the cursor by count.
            Clock.Y(data, position + 1, destination, offset, count);
            position += count;
            return count;
        }

        private static byte[] EmptyBuffer = new byte[0];
    }
}
