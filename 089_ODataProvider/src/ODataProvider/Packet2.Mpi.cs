// The pieces of 088's ContainedPacket that the key packets read and write with (KeyPacketBase, and SecretKeyPacket when it
// comes in), under the names 089's PGP files call them: Td the read position, i/l(buffer, strip) an MPI, bp/bk an MPI with and
// without its bytes, P(buffer, count) raw bytes (-1: to the end), ReadTime/WriteTime a 4-octet time in seconds kept in
// milliseconds, the length-prefixed curve OID, CopyState.
using System;

namespace ODataProvider {
    internal partial class Packet2 {
        // 088's ContainedPacket.GetPosition
        protected internal int Td() { return Position; }

        // 088's ContainedPacket.ReadMpi
        protected internal void i(ByteBuffer2 output) { l(output, true); }

        // 088's ContainedPacket.ReadMpiWithFlag: the bit count rounded up to octets; leading zero octets dropped when asked
        protected internal void l(ByteBuffer2 output, bool stripLeadingZeros) {
            int length = (K(2) + 7) / 8;
            EnsureAvailable(length);
            byte[] data = body.C();
            int start = Position;
            int end = Position + length;
            while (stripLeadingZeros && start < end && data[start] == 0) start++;
            output.y(data.AsSpan(start, end - start).ToArray(), end - start);
            Position = end;
        }

        // 088's ContainedPacket.WriteMpiBitCount: the 2-octet bit count alone
        protected internal static void bk(ByteBuffer2 output, byte[] data, int length) {
            if (data == null) throw new ProtocolException(106, PgpNames.Vg(106));
            bx(output, BitCount(data, length, out _), 2);
        }

        // 088's ContainedPacket.WriteMpi: the bit count, then the bytes from the first nonzero one
        protected internal static void bp(ByteBuffer2 output, byte[] data, int length) {
            if (data == null) throw new ProtocolException(106, PgpNames.Vg(106));
            bx(output, BitCount(data, length, out int first), 2);
            output.y(data.AsSpan(first, length - first).ToArray(), length - first);
        }

        // the bits of the number in the first length bytes, and the index of its first nonzero byte
        private static int BitCount(byte[] data, int length, out int first) {
            first = 0;
            while (first < length && data[first] == 0) first++;
            if (first == length) return 0;
            int bits = (length - first) * 8;
            for (int bit = 7; bit >= 0 && (data[first] & (1 << bit)) == 0; bit--) bits--;
            return bits;
        }

        // 088's ContainedPacket.ReadRawBytes: a negative count reads to the end of the body
        protected internal void P(ByteBuffer2 output, int length) {
            if (length < 0) length = body.f() - Position;
            EnsureAvailable(length);
            output.y(body.C().AsSpan(Position, length).ToArray(), length);
            Position += length;
        }

        // 088's ContainedPacket.ReadTimestampMillis: seconds on the wire, milliseconds held
        protected internal long ReadTime() { return (long)(uint)K(4) * 1000L; }

        // 088's ContainedPacket.WriteTimestamp
        protected internal static void WriteTime(ByteBuffer2 output, long millis) { bx(output, (int)(millis / 1000L), 4); }

        // 088's ContainedPacket.ReadLengthPrefixed
        protected internal void ReadLengthPrefixed(ByteBuffer2 output) { P(output, K(1)); }

        // 088's ContainedPacket.WriteLengthPrefixed
        protected internal static void WriteLengthPrefixed(ByteBuffer2 output, byte[] data) {
            if (data == null || data.Length == 0 || data.Length > 255) throw new ProtocolException(106, PgpNames.Vg(106));
            bx(output, data.Length, 1);
            output.E(data);
        }

        // 088's ContainedPacket.CopyState: the tag, state and read position, and the body (its first length bytes when length >= 0)
        protected internal void CopyState(Packet2 source, int length) {
            byte[] data = source.body.C();
            body.d();
            body.y(data, length < 0 ? data.Length : Math.Min(length, data.Length));
            tag = source.tag;
            state = source.state;
            Position = source.Position;
        }
    }
}

namespace ODataProvider {
    internal partial class Packet2 {
        // 088's ContainedPacket.MarkClean: nothing left to encode or decode
        protected internal void Z() { state = 0; }

        // 088's ContainedPacket.AppendBody, SetData's short name (SecretKeyPacket parses its decrypted block this way)
        public void y(byte[] data, int length) { SetData(data, length); }
    }
}
