using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace ODataProvider {
    // What CipherProcessor calls of its engine, whose twin is 090's CryptoAlgorithm (src/CipherSupport.cs,
    // 088's CryptoService over BouncyCastle) under 089's names: a sets the cipher up, f/g (PgpCrypto.cs, which hand over
    // to Symmetric once a ran) encrypt and decrypt a piece, E starts AES-GCM or ChaCha20-Poly1305 and y/Q run their pieces,
    // the key and block size tables and PBKDF2. XTS (mode 7) has no provider and is refused, as in 090.
    internal sealed partial class HashTransform {
        private IBufferedCipher symmetric;
        private string aeadName;
        private byte[] aeadKey;
        private bool aeadEncrypt;
        private IAeadCipher aead;

        // 090's CryptoAlgorithm.q (088's CryptoService.InitializeSymmetric): the flag is set when decrypting
        public void a(string algorithm, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, int providerType, string options) {
            string name = algorithm.ToLowerInvariant();
            ICipherParameters parameters = new KeyParameter(key);
            switch (name) {
                case "aes-gcm":
                case "chacha20-poly1305":
                    aeadName = name;
                    aeadKey = key;
                    aeadEncrypt = !decrypt;
                    return;
                case "rc4":
                    symmetric = new BufferedStreamCipher(new RC4Engine());
                    break;
                case "chacha20":
                    symmetric = new BufferedStreamCipher(iv.Length == 12 ? new ChaCha7539Engine() : new ChaChaEngine());
                    parameters = new ParametersWithIV(parameters, iv);
                    break;
                case "salsa20":
                    symmetric = new BufferedStreamCipher(new Salsa20Engine());
                    parameters = new ParametersWithIV(parameters, iv);
                    break;
                default:
                    IBlockCipher block = BlockEngine(name, iv);
                    if (mode != CipherMode.ECB) {
                        parameters = new ParametersWithIV(parameters, iv, 0, block.GetBlockSize());
                    }
                    symmetric = Mode(block, mode, padding, FeedbackSize(options, block.GetBlockSize() * 8));
                    break;
            }
            symmetric.Init(!decrypt, parameters);
        }

        // 090's CryptoAlgorithm.a(iv, tag, aad) (088's CryptoService.SetSymmetricIv): the AEAD's IV, tag length (bytes) and additional data
        public void E(byte[] iv, int tagSize, byte[] associatedData) {
            if (aeadName == null) {
                throw new CryptographicException("The symmetric algorithm is not an AEAD algorithm.");
            }
            aead = aeadName == "aes-gcm" ? new GcmBlockCipher(AesUtilities.CreateEngine()) : new Org.BouncyCastle.Crypto.Modes.ChaCha20Poly1305();
            aead.Init(aeadEncrypt, new AeadParameters(new KeyParameter(aeadKey), (tagSize > 0 ? tagSize : 16) * 8, iv, associatedData));
        }

        // 090's CryptoAlgorithm.q(data...) (088's SymmetricEncryptFinal, AEAD): final appends the tag
        public byte[] y(byte[] data, int offset, int count, bool final) { return Aead(data, offset, count, final); }

        // 090's CryptoAlgorithm.a(data...) (088's SymmetricDecryptFinal, AEAD): final checks the tag
        public byte[] Q(byte[] data, int offset, int count, bool final) { return Aead(data, offset, count, final); }

        private byte[] Aead(byte[] data, int offset, int count, bool final) {
            if (aead == null) {
                throw new CryptographicException("The AEAD IV is not set.");
            }
            try {
                byte[] output = new byte[final ? aead.GetOutputSize(count) : aead.GetUpdateOutputSize(count)];
                int length = aead.ProcessBytes(data, offset, count, output, 0);
                if (final) {
                    length += aead.DoFinal(output, length);
                }
                return StringHelper.FD(output, 0, length);
            } catch (InvalidCipherTextException ex) {
                throw new CryptographicException(ex.Message, ex);
            } catch (DataLengthException ex) {
                throw new CryptographicException(ex.Message, ex);
            }
        }

        // 090's CryptoAlgorithm.Stream (088's ManagedSymmetricProvider.Process): a piece, or the last one with its padding
        private byte[] Symmetric(byte[] data, int offset, int count, bool final) {
            try {
                return final ? symmetric.DoFinal(data, offset, count) : symmetric.ProcessBytes(data, offset, count) ?? new byte[0];
            } catch (InvalidCipherTextException ex) {
                throw new CryptographicException(ex.Message, ex);
            } catch (DataLengthException ex) {
                throw new CryptographicException(ex.Message, ex);
            }
        }

        private static IBlockCipher BlockEngine(string name, byte[] iv) {
            switch (name) {
                case "aes": return AesUtilities.CreateEngine();
                case "3des": case "tripledes": return new DesEdeEngine();
                case "des": return new DesEngine();
                case "rc2": return new RC2Engine();
                case "cast5": case "cast128": return new Cast5Engine();
                case "blowfish": return new BlowfishEngine();
                case "twofish": return new TwofishEngine();
                case "idea": return new IdeaEngine();
                case "tea": return new TeaEngine();
                case "xtea": case "blocktea": return new XteaEngine();
                case "rijndael": return new RijndaelEngine(iv != null && iv.Length > 0 ? iv.Length * 8 : 128);
                default: throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
            }
        }

        private static IBufferedCipher Mode(IBlockCipher block, CipherMode mode, PaddingMode padding, int feedbackBits) {
            switch ((int)mode) {
                case (int)CipherMode.CBC: return Padded(new CbcBlockCipher(block), padding);
                case (int)CipherMode.ECB: return Padded(block, padding);
                case (int)CipherMode.OFB: return new BufferedBlockCipher(new OfbBlockCipher(block, feedbackBits));
                case (int)CipherMode.CFB: return new BufferedBlockCipher(new CfbBlockCipher(block, feedbackBits));
                case (int)CipherMode.CTS: return new CtsBlockCipher(new CbcBlockCipher(block));
                case 6: return new BufferedBlockCipher(new SicBlockCipher(block));
                default: throw new CryptographicException("Unsupported cipher mode.");
            }
        }

        private static IBufferedCipher Padded(IBlockCipher mode, PaddingMode padding) {
            switch (padding) {
                case PaddingMode.PKCS7: return new PaddedBufferedBlockCipher(mode, new Pkcs7Padding());
                case PaddingMode.Zeros: return new PaddedBufferedBlockCipher(mode, new ZeroBytePadding());
                case PaddingMode.ANSIX923: return new PaddedBufferedBlockCipher(mode, new X923Padding());
                case PaddingMode.ISO10126: return new PaddedBufferedBlockCipher(mode, new ISO10126d2Padding());
                default: return new BufferedBlockCipher(mode);
            }
        }

        // the "FeedbackSize=n" option in bits, else the block's
        private static int FeedbackSize(string options, int blockBits) {
            const string key = "FeedbackSize=";
            int start = options == null ? -1 : options.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (start < 0) {
                return blockBits;
            }
            start += key.Length;
            int end = start;
            while (end < options.Length && char.IsDigit(options[end])) {
                end++;
            }
            return int.Parse(options.Substring(start, end - start), System.Globalization.CultureInfo.InvariantCulture);
        }

        // 090's CryptoAlgorithm.yZ (088's GetSymmetricBlockSize): bits
        public static int Jp(string algorithm) {
            switch (algorithm.ToLowerInvariant()) {
                case "aes": case "twofish": case "rijndael": case "aes-gcm": case "chacha20-poly1305": return 128;
                case "3des": case "tripledes": case "des": case "rc2": case "cast5": case "cast128": case "blowfish": case "idea": case "rc4": case "tea": case "xtea": case "blocktea": case "xxtea": return 64;
                case "chacha20": case "salsa20": return 512;
            }
            return -1;
        }

        // 090's CryptoAlgorithm.yP (088's GetSymmetricKeySize): bits
        public static int Jk(string algorithm) {
            switch (algorithm.ToLowerInvariant()) {
                case "aes": case "twofish": case "rijndael": case "chacha20": case "salsa20": case "aes-gcm": case "chacha20-poly1305": return 256;
                case "3des": case "tripledes": case "cast5": case "cast128": case "blowfish": case "idea": case "rc4": case "tea": case "xtea": case "blocktea": case "xxtea": return 128;
                case "des": case "rc2": return 64;
            }
            return -1;
        }

        // 090's CryptoAlgorithm.YE (088's IsKeySizeAllowed): min, max and step of the key in bits
        public static bool rS(string algorithm, int keySize) {
            int[] range;
            switch (algorithm.ToLowerInvariant()) {
                case "aes": case "rijndael": range = new[] { 128, 256, 64 }; break;
                case "aes-gcm": range = new[] { 128, 256, 8 }; break;
                case "des": range = new[] { 64, 64, 0 }; break;
                case "idea": case "tea": range = new[] { 128, 128, 0 }; break;
                case "rc2": case "cast5": case "cast128": range = new[] { 112, 128, 8 }; break;
                case "rc4": range = new[] { 112, 2048, 8 }; break;
                case "3des": case "tripledes": range = new[] { 128, 192, 64 }; break;
                case "blowfish": range = new[] { 112, 448, 1 }; break;
                case "twofish": range = new[] { 128, 256, 8 }; break;
                case "chacha20": case "chacha20-poly1305": range = new[] { 256, 256, 0 }; break;
                case "salsa20": range = new[] { 128, 256, 128 }; break;
                default: range = new[] { 0, 0, 0 }; break;
            }
            return InRange(keySize, range);
        }

        // 090's CryptoAlgorithm.YQ (088's IsKeySizeSupported): min, max and step of the block in bits
        public static bool rv(string algorithm, int blockSize) {
            int[] range;
            switch (algorithm.ToLowerInvariant()) {
                case "aes": case "aes-gcm": case "twofish": range = new[] { 128, 128, 0 }; break;
                case "rc4": range = new[] { 8, 2048, 8 }; break;
                case "xxtea": range = new[] { 64, int.MaxValue, 32 }; break;
                case "rijndael": range = new[] { 128, 256, 64 }; break;
                case "chacha20": case "chacha20-poly1305": case "salsa20": range = new[] { 512, 512, 0 }; break;
                case "des": case "idea": case "rc2": case "3des": case "tripledes": case "blowfish": case "cast5": case "cast128": case "tea": case "xtea": case "blocktea": range = new[] { 64, 64, 0 }; break;
                default: range = new[] { 0, 0, 0 }; break;
            }
            return InRange(blockSize, range);
        }

        private static bool InRange(int size, int[] range) { return size >= range[0] && size <= range[1] && (range[2] == 0 || size % range[2] == 0); }

        // 090's CryptoAlgorithm.yS: whether the FIPS mode lets a cipher through besides AES (2 is 3DES)
        public static bool JI(int id) { return id == 0 || id == 2; }

        // 090's CryptoAlgorithm.q(name, ...) (088's DeriveKeyPbkdf2): the name "HMACSHA1" .. "HMACSHA512" as CipherProcessor writes it
        public static byte[] E(string hmacName, byte[] password, byte[] salt, int iterations, int length) {
            string hash = hmacName.ToUpperInvariant().Replace("HMAC", "");
            return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, new HashAlgorithmName(hash == "RIPEMD160" ? "SHA1" : hash), length);
        }
    }

    // 090's Pbkdf1Generator: PBKDF1 of the KeyPassword when its algorithm is a plain hash (SHA1, MD5): .NET's
    // PasswordDeriveBytes gives the key and then the IV
    internal sealed class Pbkdf1Deriver {
        private byte[] salt = new byte[0];
        private string hashName = "SHA1";
        private string password = "";

        // 090's Pbkdf1Generator.M: the salt
        public void m(byte[] value) { salt = value ?? new byte[0]; }

        // 090's Pbkdf1Generator.S: the hash name
        public void d(string name) { hashName = name; }

        // 090's Pbkdf1Generator.g: the password
        public void S(string value) { password = value ?? ""; }

        // 090's Pbkdf1Generator.c: key and IV filled
        public void H(int iterations, byte[] key, byte[] iv) {
#pragma warning disable SYSLIB0041
            using (PasswordDeriveBytes deriver = new PasswordDeriveBytes(password, salt, hashName, iterations)) {
#pragma warning restore SYSLIB0041
                Array.Copy(deriver.GetBytes(key.Length), key, key.Length);
                Array.Copy(deriver.GetBytes(iv.Length), iv, iv.Length);
            }
        }
    }

    // 090's CipherUtil: CipherProcessor's hex, file, random and encoding helpers
    internal static class ConversionHelper {
        // 090's CipherUtil.o: hex text decoded and appended
        public static void C(string hex, ByteBuffer2 output) { output.E(Convert.FromHexString(hex ?? "")); }

        // 090's CipherUtil.E: the bytes as hex text appended
        public static void N(byte[] data, int length, ByteBuffer2 output) { output.N(Convert.ToHexString(data, 0, length)); }

        // 090's CipherUtil.i: whether the text is hex
        public static bool P(string text) {
            if (string.IsNullOrEmpty(text) || text.Length % 2 != 0) {
                return false;
            }
            foreach (char c in text) {
                if (!f(c)) {
                    return false;
                }
            }
            return true;
        }

        // 090's CipherUtil.B: whether a character is a hex digit
        public static bool f(char c) { return Uri.IsHexDigit(c); }

        // 090's CipherUtil.P: whether a file is there
        public static bool C(string path) { return File.Exists(path); }

        // 090's CipherUtil.V: a file's length
        public static long m(string path) { return new FileInfo(path).Length; }

        // 090's CipherUtil.a: random bytes appended (a new IV), as PgpNames.g
        public static void N(ByteBuffer2 output, int count) { PgpNames.g(output, count); }

        // 090's CipherUtil.W: the error of a cipher the FIPS mode refuses
        public static void N(string algorithm) { throw new ProtocolException(501, algorithm + " is not a FIPS compliant algorithm."); }

        // 090's CipherUtil.q: a piece of output in the EncryptedDataEncoding (1 Base64, 2 hex, 3 base64url; 0 as it is)
        public static byte[] d(int encoding, byte[] data, int offset, int length) {
            byte[] part = StringHelper.FD(data, offset, length);
            switch (encoding) {
                case 1: return Encoding.ASCII.GetBytes(Convert.ToBase64String(part));
                case 2: return Encoding.ASCII.GetBytes(Convert.ToHexString(part));
                case 3: return Encoding.ASCII.GetBytes(Convert.ToBase64String(part).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
            }
            return part;
        }

        // 090's CipherUtil.P(encoding, ...): a piece of input decoded from the EncryptedDataEncoding
        public static byte[] C(int encoding, byte[] data, int offset, int length) {
            string text = Encoding.ASCII.GetString(data, offset, length).Trim();
            switch (encoding) {
                case 1: return Convert.FromBase64String(text);
                case 2: return Convert.FromHexString(text);
                case 3:
                    text = text.Replace('-', '+').Replace('_', '/');
                    return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
            }
            return StringHelper.FD(data, offset, length);
        }
    }

    internal static partial class StringHelper {
        // 090's StringUtil.r (088's StringUtil2.V on bytes): bytes decoded from a coding, 1 Base64, 8 hex text
        public static byte[] y(int kind, byte[] data) {
            string text = Encoding.ASCII.GetString(data).Trim();
            if (kind == 1) {
                return l(text);
            }
            if (kind != 8) {
                throw new ArgumentOutOfRangeException(nameof(kind), kind, "Unknown byte encoding.");
            }
            return Wl(text);
        }
    }

    internal sealed partial class ByteBuffer2 {
        // 090's ByteBuffer text search: where the text first holds value, -1 when it does not
        public int TH(string value) { return N().IndexOf(value, StringComparison.Ordinal); }

        // 090's ByteBuffer text replace: each oldValue replaced by newValue
        public void TT(string oldValue, string newValue) { H(N().Replace(oldValue, newValue)); }

        // the text put in upper case (CipherProcessor's KeyPasswordAlgorithm before its HMAC test)
        public void m() { H(N().ToUpperInvariant()); }

        // 090's PacketByteBufferNames.B: the text put in lower case (CipherProcessor's KeyPasswordAlgorithm before its checks)
        public void H() { H(N().ToLowerInvariant()); }

        // the text's character at index
        public char Nq(int index) { return N()[index]; }

        // 088's ByteBuffer2.va appended: a text formatted in the printf manner (TL)
        public void C(string format, params object[] args) { N(TL(format, args)); }
    }

    internal sealed partial class ByteBuffer {
        // 090's ByteQueue.mE: the first count bytes dropped
        public void SS(int count) { K(0, count); }

        // 090's ByteQueue.E(string): a text's UTF-8 bytes appended
        public void S(string text) { u(Encoding.UTF8.GetBytes(text ?? "")); }
    }

    internal abstract partial class ByteSink {
        // 090's DataStream.Tf: a buffer read (the count, 0 or less at the end)
        public int JI(byte[] data) { return ReadAll(data); }

        // 090's DataStream.ms: a range written
        public void rL(byte[] data, int offset, int count) { Write(data, offset, count); }
    }

    internal static partial class CollectionHelper {
        // 090's Array.Copy at the same call: count items from one array to another
        public static void K(Array source, int sourceIndex, Array target, int targetIndex, int count) { Array.Copy(source, sourceIndex, target, targetIndex, count); }
    }
}
