/*
 * Keeps a byte window over an input stream for match searching. Bytes are read into Buffer, the
 * current position advances, and old bytes are moved to the front as the buffer's end nears.
 * position and bytesFilled are counted from bufferStart, so the three together locate the data.
 * Subclasses can shift all of these counters at once with MoveStart.
 */
using System;
using System.IO;

namespace ODataProvider {
    internal class SlidingWindow {
        public byte[] Buffer;
        private Stream stream;
        private uint posLimit;
        private bool streamEnded;
        private uint lastSafePosition;
        public uint bufferStart;
        public uint bufferCapacity;
        public uint position;
        private uint keepSizeBefore;
        private uint keepSizeAfter;
        public uint bytesFilled;
        /// <summary>
        /// Keeps keepSizeBefore bytes before the current position, plus one more when possible, by
        /// moving them to index 0 and lowering bufferStart by the same amount.
        /// </summary>
        public void ShiftBuffer() {
            uint offset = bufferStart + position - keepSizeBefore;
            if (offset > 0) {
                --offset;
            }
            uint numBytes = bufferStart + bytesFilled - offset;
            for (uint i = 0; i < numBytes; i++) {
                Buffer[i] = Buffer[offset + i];
            }
            bufferStart -= offset;
        }
        /// <summary>
        /// Reads until the buffer is full or the stream reports its end. posLimit is how far
        /// position may go before the next refill. While reading, it sits keepSizeAfter bytes short
        /// of the data. At end of stream it becomes the data's end, capped at lastSafePosition.
        /// </summary>
        public virtual void FillBuffer() {
            if (streamEnded) {
                return;
            }
            while (true) {
                int size = 0 - (int) bufferStart + (int) bufferCapacity - (int) bytesFilled;
                if (size == 0) {
                    return;
                }
                int count = stream.Read(Buffer, (int) (bufferStart + bytesFilled), size);
                if (count == 0) {
                    posLimit = bytesFilled;
                    if (bufferStart + posLimit > lastSafePosition) {
                        posLimit = lastSafePosition - bufferStart;
                    }
                    streamEnded = true;
                    return;
                }
                bytesFilled += (uint) count;
                if (bytesFilled >= position + keepSizeAfter) {
                    posLimit = bytesFilled - keepSizeAfter;
                }
            }
        }
        private void FreeBuffer() {
            Buffer = null;
        }
        public void AllocateBuffers(uint keepBefore, uint keepAfter, uint reserve) {
            keepSizeBefore = keepBefore;
            keepSizeAfter = keepAfter;
            uint capacity = keepBefore + keepAfter + reserve;
            if (Buffer == null || bufferCapacity != capacity) {
                FreeBuffer();
                bufferCapacity = capacity;
                Buffer = new byte[bufferCapacity];
            }
            // Past this index fewer than keepAfter bytes of room remain, so AdvancePosition shifts
            // the buffer there.
            lastSafePosition = bufferCapacity - keepAfter;
        }
        public void SetStream(Stream input) {
            stream = input;
        }
        public void CloseStream() {
            stream = null;
        }
        public void ResetState() {
            bufferStart = position = bytesFilled = 0;
            streamEnded = false;
            FillBuffer();
        }
        public void AdvancePosition() {
            if (++position > posLimit) {
                if (bufferStart + position > lastSafePosition) {
                    ShiftBuffer();
                }
                FillBuffer();
            }
        }
        public byte ReadByteAt(int index) {
            return Buffer[(int) (bufferStart + position + index)];
        }
        /// <summary>
        /// distance is passed in minus one, hence the increment. Near the end of the stream, limit
        /// is cut to the bytes actually read. For example, position 100, index 0 and distance 3
        /// compare from bytes 100 and 96 onward.
        /// </summary>
        public uint CountMatchingBytes(int index, uint distance, uint limit) {
            if (streamEnded && position + index + limit > bytesFilled) {
                limit = bytesFilled - (uint) ((long) position + index);
            }
            distance++;
            uint start = bufferStart + position + (uint) index;
            uint i = 0;
            for (; i < limit && Buffer[start + i] == Buffer[start + i - distance]; i++) {
            }
            return i;
        }
        public uint AvailableBytes() {
            return bytesFilled - position;
        }
        public void MoveStart(int offset) {
            bufferStart += (uint) offset;
            posLimit -= (uint) offset;
            position -= (uint) offset;
            bytesFilled -= (uint) offset;
        }
    }
}
