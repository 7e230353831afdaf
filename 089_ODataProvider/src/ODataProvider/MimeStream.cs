using System;

namespace ODataProvider {
    /// <summary>
    /// 088's BoundarySearchStream under 089's short names: a buffered input that stops at a boundary (l sets it, t the
    /// strict MIME match: a boundary counts only when '-', CR, LF, space or tab follows). A read that reaches the boundary
    /// gives the bytes before it, the next read -2 (the boundary skipped), -1 at the end of the source; d reads up to the
    /// boundary as bytes, y as text.
    /// </summary>
    internal sealed class MimeStream : ByteSink {
        private readonly ByteSink source;
        private byte[] boundary;
        private byte[] buffer = new byte[20000];
        private int bufferLimit = 20000;
        private int offset;
        private int size;
        private int boundaryAt = 20001;
        private int limit;
        private System.IO.IOException pendingError;
        private bool open = true;
        private bool strict;

        // 088's BoundarySearchStream(source, boundary)
        public MimeStream(ByteSink source, byte[] boundary) {
            this.source = source;
            this.boundary = boundary;
        }

        private void LocateBoundary() {
            limit = size - boundary.Length + 1;
            int at = offset;
            while (true) {
                at = IndexOf(at);
                if (!strict || at == -1 || buffer.Length <= at + boundary.Length) {
                    break;
                }
                byte trailing = buffer[at + boundary.Length];
                if (trailing == '-' || trailing == 0xD || trailing == 0xA || trailing == 0x20 || trailing == 0x9) {
                    break;
                }
                at += boundary.Length;
            }
            boundaryAt = at == -1 ? size + 1 : at;
        }

        private int IndexOf(int from) {
            if (boundary.Length == 0 || from >= size) {
                return -1;
            }
            int found = buffer.AsSpan(from, size - from).IndexOf(boundary);
            return found < 0 ? -1 : from + found;
        }

        // 088's SetStrictBoundary
        public void t(bool value) { strict = value; }

        // 088's SetBoundary: the buffer is scanned anew (refilled first when the boundary cannot fit in the unread data)
        public void l(byte[] value) {
            boundary = value;
            if (offset + value.Length > size) {
                Fill(bufferLimit);
            }
            LocateBoundary();
        }

        // 088's Cycle and Grow: the unread bytes moved to the start of a buffer of that size, the rest read from the source;
        // a source that gives nothing more is at its end
        private void Fill(int capacity) {
            int remain = size - offset;
            byte[] target = capacity == buffer.Length ? buffer : new byte[capacity];
            Array.Copy(buffer, offset, target, 0, remain);
            limit -= offset;
            buffer = target;
            bufferLimit = capacity;
            offset = 0;
            try {
                int wanted = capacity - remain;
                int read = wanted > 0 ? source.Read(buffer, remain, wanted) : 0;
                if (read < 0 || (read == 0 && wanted > 0)) {
                    open = false;
                    read = 0;
                }
                size = remain + read;
            }
            catch (System.IO.IOException e) {
                pendingError = e;
            }
        }

        public override int ReadByte() {
            if (pendingError != null) throw pendingError;
            if (!open) {
                return offset >= size ? -1 : buffer[offset++];
            }
            if (offset == boundaryAt) {
                offset += boundary.Length;
                LocateBoundary();
                return -2;
            }
            if (offset == limit) {
                Fill(bufferLimit);
                LocateBoundary();
                return ReadByte();
            }
            return buffer[offset++];
        }

        public override int Read(byte[] data, int start, int count) {
            if (pendingError != null) throw pendingError;
            if (!open) {
                int rest = Math.Min(count, size - offset);
                if (rest == 0) {
                    return -1;
                }
                Array.Copy(buffer, offset, data, start, rest);
                offset += rest;
                return rest;
            }
            if (offset == boundaryAt) {
                offset += boundary.Length;
                LocateBoundary();
                return -2;
            }
            if (offset + count >= boundaryAt && boundaryAt < size) {
                int before = boundaryAt - offset;
                Array.Copy(buffer, offset, data, start, before);
                offset = boundaryAt;
                return before;
            }
            if (offset + count + boundary.Length > size) {
                // the source gives more or is at its end, so the next round ends
                Fill(Math.Max(bufferLimit, count + boundary.Length));
                LocateBoundary();
                return Read(data, start, count);
            }
            Array.Copy(buffer, offset, data, start, count);
            offset += count;
            return count;
        }

        // 088's ReadAllBytes: the bytes up to the boundary (or the end)
        public byte[] d() {
            byte[] chunk = new byte[20000];
            var all = new ByteBuffer();
            int n;
            while ((n = JI(chunk)) >= 0) {
                all.Ma(chunk, 0, n);
            }
            return all.K();
        }

        // 088's ReadAllText: the same as text in the charset
        public string y(TextCharset codec) { return codec.l(d()); }

        public override void Close() { source.Close(); }
    }
}
