using System;
using System.Security.Cryptography;

namespace ODataProvider {
    // 088's CryptoService, its hash side only (what S2kSpecifier calls): a running hash of one algorithm
    internal sealed partial class HashTransform {
        private IncrementalHash hash;

        // 088's CryptoService.InitializeHashProvider: the hash by its OpenPGP name (PgpNames.US)
        public HashTransform(string name) {
            HashAlgorithmName algorithm;
            switch (name) {
                case "MD5": algorithm = HashAlgorithmName.MD5; break;
                case "SHA1": algorithm = HashAlgorithmName.SHA1; break;
                case "SHA256": algorithm = HashAlgorithmName.SHA256; break;
                case "SHA384": algorithm = HashAlgorithmName.SHA384; break;
                case "SHA512": algorithm = HashAlgorithmName.SHA512; break;
                default: throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
            }
            hash = IncrementalHash.CreateHash(algorithm);
        }

        // 088's CryptoService.AppendHashDataRange: count bytes from offset; final ends the hash
        public void Append(byte[] data, int offset, int count, bool final) {
            hash.AppendData(data, offset, count);
            if (final) Value = hash.GetHashAndReset();
        }

        // 088's CryptoService.GetHashValue: the hash once ended
        public byte[] Value { get; private set; }
    }

    internal static partial class PgpNames {
        // 088's OpenPgpUtil.CreateHash: under the FIPS switch only SHA1/SHA256/SHA384/SHA512/SHA224 (2, 8-11)
        public static HashTransform A(int algorithm) {
            if (Buffers.hdr && algorithm != 2 && (algorithm < 8 || algorithm > 11)) {
                throw new ProtocolException(0x7e, US(algorithm) + " is not a FIPS compliant algorithm.");
            }
            try {
                return new HashTransform(US(algorithm));
            }
            catch (CryptographicException ex) {
                throw new ProtocolException(ex);
            }
        }

        // 088's OpenPgpUtil.FeedData: the first length bytes
        public static void S(HashTransform hash, byte[] data, int length) { W(hash, data, 0, length); }

        // 088's OpenPgpUtil.FeedRange: bytes start to end (exclusive); nothing when end <= start
        public static void W(HashTransform hash, byte[] data, int start, int end) {
            if (hash != null && data != null && end > start) hash.Append(data, start, end - start, false);
        }

        // 088's OpenPgpUtil.FinishHash: the last length bytes, then the hash ends
        public static void H(HashTransform hash, byte[] data, int length) {
            if (hash != null) hash.Append(data ?? EmptyBytes.I, 0, data == null ? 0 : length, true);
        }

        // 088's OpenPgpUtil.CopyResultToArray: the hash appended to output (S2kSpecifier's rounds add up)
        public static void S(HashTransform hash, ByteBuffer output) { output.H(hash.Value); }

        // 088's OpenPgpUtil.AppendRandomBytes
        public static void g(ByteBuffer2 output, int count) { output.E(RandomNumberGenerator.GetBytes(count)); }

        // 088's OpenPgpUtil.AppendDecodedString: the text's ASCII bytes (088's StringUtil2.xW)
        public static void C(ByteBuffer2 output, string text) { output.E(System.Text.Encoding.ASCII.GetBytes(text)); }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2.ub: the other buffer's bytes in place of its own (SecretKeyPacket overwrites a value so, CipherProcessor its IV)
        public void NT(ByteBuffer2 other) { byte[] bytes = other.C(); d(); E(bytes); }

        // 088's ByteBuffer2.n: appends the first count bytes
        public void N(byte[] bytes, int count) { y(bytes, count); }

        // 088's ByteBuffer2's byte append (S2kSpecifier.Write's type, hash and count bytes)
        public void TN(byte value) { E(new[] { value }); }
    }

    internal sealed partial class ByteBuffer {
        // 088's ByteBuffer (DigestState).R: the length
        public int S() { return E(); }

        // 088's ByteBuffer (DigestState).i: the bytes held
        public byte[] N() { return K(); }

        // 088's ByteBuffer (DigestState).p: the first count bytes appended (S2kSpecifier's key is new; CipherProcessor adds pieces)
        public void t(byte[] bytes, int count) { K(bytes, count); }
    }
}
