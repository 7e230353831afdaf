// Packet2's body machinery, whose readable twin is 088's ContainedPacket (the base of 088's OnePassSignaturePacket) under
// the names 089's packets call: the encoded body with its state (0 clean, 1 to encode, 2 to decode; a new tag (l) marks it to
// encode), ReadBody/WriteBody (088's DecodeBody/EncodeBody), H() EnsureDecoded, E() MarkDirty, K ReadUnsignedInt, H(buffer)
// ReadKeyId, bx WriteUnsignedInt, bD WriteKeyId, ftp the description that ToString builds (088's DescriptionBuffer, Describe);
// GetData/GetDataLength/SetData are GetEncoded/GetEncodedLength/AppendBody under the names SecureBlackbox.cs calls them.
// PgpNames holds the tables of 088's OpenPgpUtil that the packets print.
using System;

namespace ODataProvider {
    internal partial class Packet2 {
        private readonly ByteBuffer2 body = new ByteBuffer2();
        private int state;
        protected internal int Position;
        // 088's ContainedPacket.DescriptionBuffer
        protected internal ByteBuffer2 ftp = new ByteBuffer2();

        // 088's ContainedPacket.GetEncoded: the body, encoded again when a field changed
        public byte[] GetData() {
            if (state == 1) {
                body.d();
                WriteBody(body);
                state = 0;
            }
            return body.C();
        }

        // 088's ContainedPacket.GetEncodedLength
        public int GetDataLength() { return GetData().Length; }

        // 088's ContainedPacket.AppendBody (its body.a replaces the content): raw bytes, decoded when a field is next read
        public void SetData(byte[] data, int length) {
            body.d();
            body.y(data, length);
            state = 2;
        }

        // 088's ContainedPacket.DecodeBody
        protected internal virtual void ReadBody() {
        }

        // 088's ContainedPacket.EncodeBody
        protected internal virtual void WriteBody(ByteBuffer2 output) {
        }

        // 088's ContainedPacket.EnsureDecoded: decoding starts from offset 0
        protected internal void H() {
            if (state == 2) {
                Position = 0;
                ReadBody();
                state = 0;
            }
        }

        // 088's ContainedPacket.MarkDirty: the cached body dropped, encoded again on the next GetData
        protected internal void E() {
            body.d();
            state = 1;
        }

        // 088's ContainedPacket.ReadUnsignedInt: 1 to 4 octets, big-endian
        protected internal int K(int size) {
            if (size < 1 || size > 4) {
                throw new ProtocolException(105, PgpNames.Vg(105));
            }
            EnsureAvailable(size);
            byte[] data = body.C();
            int value = 0;
            for (int i = 0; i < size; i++) {
                value = (value << 8) | data[Position + i];
            }
            Position += size;
            return value;
        }

        // 088's ContainedPacket.WriteUnsignedInt
        protected internal static void bx(ByteBuffer2 output, int value, int size) {
            if (size < 1 || size > 4) {
                throw new ProtocolException(106, PgpNames.Vg(106));
            }
            byte[] bytes = new byte[size];
            for (int i = size - 1; i >= 0; i--) {
                bytes[i] = (byte)value;
                value >>= 8;
            }
            output.E(bytes);
        }

        // 088's ContainedPacket.ReadKeyId: the next 8 octets
        protected internal void H(ByteBuffer2 output) {
            EnsureAvailable(8);
            output.E(body.C().AsSpan(Position, 8).ToArray());
            Position += 8;
        }

        // 088's ContainedPacket.WriteKeyId
        protected internal static void bD(ByteBuffer2 output, byte[] keyId, int length) {
            if (keyId == null || length != 8) {
                throw new ProtocolException(106, PgpNames.Vg(106));
            }
            output.y(keyId, length);
        }

        // 088's ContainedPacket.EnsureAvailable: a truncated body is error 105
        protected internal void EnsureAvailable(int count) {
            if (Position + count > body.f()) {
                throw new ProtocolException(105, PgpNames.Vg(105));
            }
        }

        // 088's ContainedPacket.Describe: tag, packet name and encoded length
        public override string ToString() {
            int length = GetDataLength();
            ftp.d();
            ftp.N("packet tag:\t");
            ftp.d(f());
            ftp.N(",\t");
            ftp.N(PgpNames.Tag(f()));
            ftp.N(",\tlen: ");
            ftp.d(length);
            return ftp.N();
        }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2.R: a number appended as text
        public void d(int value) { N(value.ToString()); }

        // 088's ByteBuffer2.T: whether it holds exactly the first count bytes
        public bool Z(byte[] bytes, int count) {
            if (count != f()) return false;
            byte[] held = C();
            for (int i = 0; i < count; i++) {
                if (held[i] != bytes[i]) return false;
            }
            return true;
        }
    }

    // The tables of 088's OpenPgpUtil that the packets print
    internal static partial class PgpNames {
        // 088's OpenPgpUtil.GetErrorMessage
        public static string Vg(int code) {
            switch (code) {
                case 0x65: return "Cannot decode ASCII Armor data.";
                case 0x66: return "Unknown ASCII Armor data type.";
                case 0x67: return "Checksum failed.";
                case 0x68: return "Unknown ASCII Armor header.";
                case 0x69: return "Cannot decode PGP Packet.";
                case 0x6a: return "Cannot encode PGP Packet.";
                case 0x6b: return "Unknown PGP Packet tag.";
                case 0x6f: return "Internal error.";
                case 0x70: return "Feature not supported.";
                case 0x71: return "Secret data was not encrypted.";
                case 0x72: return "Cannot find the key.";
                case 120: return "Cannot create signature.";
                case 0x79: return "Invalid UserId.";
                case 0x7a: return "Invalid passphrase.";
                case 0x7b: return "Data encryption failed.";
                case 0x80: return "Invalid key usage.";
                case 0x81: return "Component is busy.";
                case 130: return "Cannot decrypt data.";
                case 0x83: return "Data is not compressed.";
                case 0x8d: return "No input data.";
                case 0x93: return "Cannot decode kbx keyring.";
            }
            return "";
        }

        // 088's OpenPgpUtil.DescribeSignatureType
        public static string Ut(int type) {
            switch (type) {
                case 0: return "Signature of a binary document";
                case 1: return "Signature of a canonical text document";
                case 2: return "Standalone signature";
                case 0x10: return "Generic certification of a User ID and Public-Key packet";
                case 0x11: return "Persona certification of a User ID and Public-Key packet";
                case 0x12: return "Casual certification of a User ID and Public-Key packet";
                case 0x13: return "Positive certification of a User ID and Public-Key packet";
                case 0x18: return "Subkey Binding Signature";
                case 0x19: return "Primary Key Binding Signature";
                case 0x1f: return "Signature directly on a key";
                case 0x20: return "Key revocation signature";
                case 40: return "Subkey revocation signature";
                case 0x30: return "Certification revocation signature";
                case 0x40: return "Timestamp signature";
                case 80: return "Third-Party Confirmation signature";
            }
            return "Unsupported Signature Type!!!";
        }

        // 088's OpenPgpUtil.DescribePacketType
        public static string Tag(int tag) {
            switch (tag) {
                case 1: return "Public-Key Encrypted Session Key Packet";
                case 2: return "Signature Packet";
                case 3: return "Symmetric-Key Encrypted Session Key Packet";
                case 4: return "One-Pass Signature Packet";
                case 5: return "Secret-Key Packet";
                case 6: return "Public-Key Packet";
                case 7: return "Secret-Subkey Packet";
                case 8: return "Compressed Data Packet";
                case 9: return "Symmetrically Encrypted Data Packet";
                case 10: return "Marker Packet (Obsolete Literal Packet)";
                case 11: return "Literal Data Packet";
                case 12: return "Trust Packet";
                case 13: return "User ID Packet";
                case 14: return "Public-Subkey Packet";
                case 0x11: return "User Attribute Packet";
                case 0x12: return "Symmetrically Encrypted Integrity Protected Data Packet";
                case 0x13: return "Modification Detection Code Packet";
            }
            return "UNKNOWN Packet!!!";
        }

        // 088's OpenPgpUtil.GetHashAlgorithmName
        public static string US(int algorithm) {
            switch (algorithm) {
                case 1: return "MD5";
                case 2: return "SHA1";
                case 3: return "RIPEMD160";
                case 8: return "SHA256";
                case 9: return "SHA384";
                case 10: return "SHA512";
                case 11: return "SHA224";
            }
            return "Unsupported Hash Algorithm!!!";
        }

        // 088's OpenPgpUtil.GetPublicKeyAlgorithmName
        public static string UW(int algorithm) {
            switch (algorithm) {
                case 1: return "RSA";
                case 2: return "RSA Encrypt-Only";
                case 3: return "RSA Sign-Only";
                case 0x10: return "ElGamal";
                case 0x11: return "DSA";
                case 0x12: return "ECDH";
                case 0x13: return "ECDSA";
                case 0x16: return "EdDSA";
                case 0xff: return "RSA-Legacy";
            }
            return "Unsupported public-key Algorithm!!!";
        }

        // 088's OpenPgpUtil.AppendChecksumBytes: the first length bytes as hex (StringUtil2.q(8, ...), format 8 is hex)
        public static void X(byte[] data, int length, ByteBuffer2 output) {
            output.N(Convert.ToHexString(data, 0, Math.Min(length, data.Length)));
        }
    }
}
