/*
 * Circular output buffer for decoded bytes. Bytes are written directly or copied from earlier
 * output into the window, which is flushed to the attached stream whenever it fills and on Detach.
 */
using System.IO;
using System.Security.Cryptography;

namespace ODataProvider {
    internal sealed class OutputWindow {
        private byte[] buffer;
        private uint position;
        private uint windowSize;
        private uint streamPos;
        private Stream stream;
        public uint totalWritten;
        public void Initialize(uint size) {
            if (windowSize != size) {
                buffer = new byte[size];
            }
            windowSize = size;
            position = streamPos = 0;
        }
        /// <summary>
        /// With solid set, the window keeps its earlier bytes and counters, so copies can reach
        /// data from a previous stream.
        /// </summary>
        public void Attach(Stream output, bool solid) {
            Detach();
            stream = output;
            if (!solid) {
                streamPos = position = totalWritten = 0;
            }
        }
        public void Detach() {
            Flush();
            stream = null;
        }
        /// <summary>
        /// Requires an attached stream whenever bytes are pending.
        /// </summary>
        public void Flush() {
            uint size = position - streamPos;
            if (size == 0) {
                return;
            }
            stream.Write(buffer, (int) streamPos, (int) size);
            if (position >= windowSize) {
                position = 0;
            }
            streamPos = position;
        }
        /// <summary>
        /// A distance of 0 means the previous byte. For example, with windowSize 8, position 2 and
        /// distance 4, pos underflows and adding 8 gives 5. Bytes are copied one at a time, so
        /// overlapping copies repeat recent output.
        /// </summary>
        public void CopyMatch(uint distance, uint len) {
            uint pos = position - distance - 1;
            if (pos >= windowSize) {
                pos += windowSize;
            }
            for (; len > 0; len--) {
                if (pos >= windowSize) {
                    pos = 0;
                }
                buffer[position++] = buffer[pos++];
                if (position >= windowSize) {
                    Flush();
                }
            }
        }
        public void WriteByte(byte value) {
            buffer[position++] = value;
            if (position >= windowSize) {
                Flush();
            }
        }
        public byte PeekByte(uint distance) {
            uint pos = position - distance - 1;
            if (pos >= windowSize) {
                pos += windowSize;
            }
            return buffer[pos];
        }
    }
}
