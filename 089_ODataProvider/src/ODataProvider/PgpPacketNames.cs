// The long names under which SecureBlackbox.cs (SignaturePacket, ValuePacket and the subpackets, like 088's dao230) calls
// Packet2 and the buffers, each the member of 088's ContainedPacket/ByteBuffer2 given in its comment; a subpacket is a packet
// made with SetTag(tag, critical) (088's SetSubpacketTag). IssuerFingerprint is 088's IssuerFingerprintPacket; SignedSubject,
// held by no part, the literal data packet (tag 11) whose data a signature of type 0 or 1 covers (RFC 4880 5.9).
using System;
using System.Text;

namespace ODataProvider {
    internal partial class Packet2 {
        private bool subpacket;
        private bool critical;
        private bool newFormat = true;

        // 088's ContainedPacket.EnsureDecoded / MarkDirty / MarkClean
        protected internal void EnsureRead() { H(); }
        protected internal void MarkModified() { E(); }
        protected internal void CommitData() { Z(); }

        // 088's ContainedPacket.SetTag / SetSubpacketTag
        public void SetTag(int tag) { l(tag); }
        public void SetTag(int tag, bool critical) {
            l(tag);
            subpacket = true;
            this.critical = critical;
        }

        // 088's ContainedPacket.GetTag / IsSubpacket / IsCritical / SetNewFormat
        public int GetTag() { return f(); }
        public bool IsValid() { return subpacket; }
        public bool IsCritical() { return critical; }
        public void SetNewFormat(bool value) { newFormat = value; }

        // 088's ContainedPacket.GetEncoded
        public byte[] N() { return GetData(); }

        // 088's ContainedPacket.DescriptionBuffer
        protected internal ByteBuffer2 Dump { get { return ftp; } }

        // 088's ContainedPacket.Position, GetPosition, ResetPosition, HasMoreData
        protected internal int Offset { get { return Position; } set { Position = value; } }
        protected internal int GetOffset() { return Position; }
        protected internal void ResetReader() { Position = 0; }
        protected internal bool HasMoreData() { return Position < body.f(); }

        // 088's ContainedPacket.ReadUnsignedInt / ReadRawBytes / ReadBodyBytes / ReadKeyId / ReadMpi
        protected internal int ReadInt(int size) { return K(size); }
        protected internal void ReadBytes(ByteBuffer2 output, int length) { P(output, length); }
        protected internal void ReadString(ByteBuffer2 output, int length) { P(output, length); }
        protected internal void ReadKeyId(ByteBuffer2 output) { H(output); }
        protected internal void ReadMpi(ByteBuffer2 output) { i(output); }

        // 088's ContainedPacket.ReadElement: the S2K specifier parses itself from the read position
        protected internal void y(S2kSpecifier specifier) {
            EnsureAvailable(2);
            Position += specifier.Parse(body.C(), Position);
        }

        // 088's ContainedPacket.WriteElement
        protected internal static void N(ByteBuffer2 output, S2kSpecifier specifier) {
            if (specifier == null) throw new ProtocolException(106, PgpNames.Vg(106));
            specifier.Write(output);
        }

        // 088's ContainedPacket.WriteUnsignedInt / WriteKeyId / WriteMpi / WriteString
        protected internal static void WriteInt(ByteBuffer2 output, int value, int size) { bx(output, value, size); }
        protected internal static void WriteKeyId(ByteBuffer2 output, byte[] keyId, int length) { bD(output, keyId, length); }
        protected internal static void WriteMpi(ByteBuffer2 output, byte[] data, int length) { bp(output, data, length); }
        protected internal static void WriteString(ByteBuffer2 output, string value) { PgpNames.C(output, value); }

        // 088's ContainedPacket.WriteSubpacketList
        protected internal static void DumpSubpackets(string title, ObjectList2 packets, ByteBuffer2 output) {
            if (packets == null || packets.Count == 0) return;
            output.N("\r\n\t" + title + ": ");
            for (int k = 0; k < packets.Count; k++) {
                output.N("\r\n\t\t");
                output.N(packets[k].ToString());
            }
        }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2 q/g/R/x/V/b (append), qx (the bytes from an offset), f (the text), a (replace), M (set the text)
        public void AppendAll(byte[] bytes) { E(bytes); }
        public void AppendByte(byte value) { TN(value); }
        public void AppendInt(int value) { d(value); }
        public void AppendLong(long value) { N(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void AppendText(string text) { N(text); }
        public void AppendChar(char c) { Z(c); }
        public void Append(byte[] bytes, int count) { y(bytes, count); }
        public byte[] Nd(int offset) { return C().AsSpan(offset).ToArray(); }
        public byte[] GetBytesFrom(int offset) { return Nd(offset); }
        public string GetText() { return N(); }
        public void SetText(string text) { H(text); }
        public void SetBytes(byte[] bytes, int count) { d(); y(bytes, count); }

        // 088's ByteBuffer2.uR: whether it holds exactly these bytes
        public bool Tm(byte[] bytes) { return bytes != null && Z(bytes, bytes.Length); }
    }

    internal sealed partial class ByteBuffer {
        // 088's DigestState.i / R
        public byte[] GetBytes() { return N(); }
        public int GetLength() { return S(); }
    }

    internal partial class Buffers {
        // 088's OpenPgpUtil.IsFipsMode (EmptyBytes.hmp, hdr here)
        public static bool FipsMode { get { return hdr; } }
    }

    // 088's PgpPlaceholders.y: ZLIB, BZip2, ZIP, none
    internal static class PacketConstants {
        public static readonly byte[] DefaultCompressionAlgorithms = { 2, 3, 1, 0 };
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.a(data, offset, length)
        public static byte[] SubArray(byte[] data, int offset, int length) { return data.AsSpan(offset, length).ToArray(); }

        // 088's StringUtil2.n: a copy (null stays null)
        public static byte[] g(byte[] data) { return data == null ? null : (byte[])data.Clone(); }

        // 088's StringUtil2.Tn: reversed in place
        public static void iO(byte[] data) { Array.Reverse(data); }
    }

    // 088's IssuerFingerprintPacket: subpacket 33, a version octet and the issuer's fingerprint
    internal sealed class IssuerFingerprint : ValuePacket {
        private int version = 4;
        private readonly ByteBuffer2 fingerprint = new ByteBuffer2();

        public IssuerFingerprint() {
            Initialize(33, 4, false);
            IndentLevel = 3;
        }

        public byte[] GetFingerprint() { EnsureRead(); return fingerprint.C(); }

        protected internal override void WriteBody(ByteBuffer2 output) {
            WriteInt(output, version, 1);
            output.E(fingerprint.C());
        }

        protected internal override void ReadBody() {
            version = ReadInt(1);
            fingerprint.d();
            ReadBytes(fingerprint, -1);
        }

        public override string ToString() {
            base.ToString();
            Dump.AppendText("\r\n\t\t\tVersion: ");
            Dump.AppendInt(version);
            Dump.AppendText("\r\n\t\t\tIssuer Fingerprint: ");
            PgpNames.X(GetFingerprint(), fingerprint.f(), Dump);
            return Dump.GetText();
        }
    }

    // The literal data packet (tag 11) as a signature reads it: format, file name, date, then the data it signs
    internal class SignedSubject : Packet2 {
        private readonly ByteBuffer2 data = new ByteBuffer2();

        public SignedSubject() { l(11); }

        public byte[] GetSignedData() { EnsureRead(); return data.C(); }

        public int GetSignedDataLength() { EnsureRead(); return data.f(); }

        protected internal override void ReadBody() {
            ReadInt(1);
            ByteBuffer2 skipped = new ByteBuffer2();
            ReadBytes(skipped, ReadInt(1));
            ReadInt(4);
            data.d();
            ReadBytes(data, -1);
        }
    }
}
