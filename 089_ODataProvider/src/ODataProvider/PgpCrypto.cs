// The algorithm tables and crypto calls of 088's OpenPgpUtil and CryptoService that SignaturePacket and SecretKeyPacket make,
// under the names they call: the signature over a digest with RSA (PKCS#1), DSA, ECDSA or EdDSA (r and s fixed-width, as
// SignDigest splits them in half), the symmetric cipher of a secret key (CFB over the OpenPGP block ciphers: HashTransform's
// f encrypts, g decrypts), RSA encryption for SecretKeyPacket's check of d (JU/JG/Jb), and DhNumber, 088's BigNumber (VH
// compares, S the inverse modulo the other).
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math.EC.Rfc8032;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace ODataProvider {
    internal static partial class PgpNames {
        // 088's OpenPgpUtil.GetUnixTimestamp: now, in milliseconds
        public static long GetCurrentTime() { return Clock.t(); }

        // 088's OpenPgpUtil.ContainsByte
        public static bool Contains(byte[] data, byte value) { return data != null && Array.IndexOf(data, value) >= 0; }

        // 088's OpenPgpUtil.IsBitSet
        public static bool IsBitSet(byte value, int bit) { return (value & (1 << bit)) != 0; }

        // 088's OpenPgpUtil.ReadBigEndianInt
        public static int ReadBigEndian(byte[] data, int offset, int length) {
            int value = 0;
            for (int k = 0; k < length; k++) value = (value << 8) | data[offset + k];
            return value;
        }

        // 088's OpenPgpUtil.AppendLongValue
        public static void WriteBigEndian(ByteBuffer2 output, long value, int size) {
            for (int k = size - 1; k >= 0; k--) output.TN((byte)(value >> (8 * k)));
        }

        // 088's OpenPgpUtil.IsNullOrEmpty / FormatErrorMessage / AppendChecksum16
        public static bool Vo(string text) { return string.IsNullOrEmpty(text); }
        public static string K(int code, string detail) { return Vg(code) + " " + detail; }
        public static void g(byte[] data, int length, ByteBuffer2 output) {
            int sum = 0;
            for (int k = 0; data != null && k < length; k++) sum = (sum + data[k]) & 0xffff;
            output.TN((byte)(sum >> 8));
            output.TN((byte)sum);
        }

        // 088's OpenPgpUtil.ExportEcPoint: the number's unsigned big-endian bytes
        public static byte[] o(DhNumber value) { return value.Value.ToByteArrayUnsigned(); }

        // the names SignaturePacket calls for 088's OpenPgpUtil tables and hash steps
        public static string GetErrorMessage(int code) { return Vg(code); }
        public static string GetHashAlgorithmName(int algorithm) { return US(algorithm); }
        public static string GetPublicKeyAlgorithmName(int algorithm) { return UW(algorithm); }
        public static string GetSignatureTypeName(int type) { return Ut(type); }
        public static string GetSymmetricAlgorithmName(int algorithm) { return tV(algorithm); }
        public static HashTransform CreateHash(int algorithm) { return A(algorithm); }
        public static void UpdateHash(HashTransform hash, byte[] data, int length) { S(hash, data, length); }
        public static void UpdateHash(HashTransform hash, byte[] data, int start, int end) { W(hash, data, start, end); }
        public static void FinishHash(HashTransform hash, byte[] data, int length) { H(hash, data, length); }
        public static void GetHashValue(HashTransform hash, ByteBuffer output) { S(hash, output); }
        public static void AppendHex(byte[] data, int length, ByteBuffer2 output) { X(data, length, output); }

        // 088's OpenPgpUtil.CopyResult
        public static void u(HashTransform hash, ByteBuffer2 output) { output.E(hash.Value); }

        // 088's OpenPgpUtil.AppendFormattedDate: a time in milliseconds, local
        public static void AppendTime(long millis, string format, ByteBuffer2 output) {
            output.N(DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime.ToString(format, System.Globalization.CultureInfo.InvariantCulture));
        }

        // 088's OpenPgpUtil.AppendSubArray as text: the bytes read as UTF-8
        public static void AppendUtf8(ByteBuffer2 output, byte[] data, int offset, int length) {
            output.N(Encoding.UTF8.GetString(data, offset, length));
        }

        // 088's PgpPlaceholders t/p (AES256, AES192, AES128, CAST5, 3DES; under FIPS without CAST5) and K/i (SHA512, SHA384,
        // SHA256, SHA224, SHA1; under FIPS without SHA1), the preferences a new key states (nothing in 089 sets others)
        public static byte[] GetDefaultSymmetricAlgorithms() { return Buffers.hdr ? new byte[] { 9, 8, 7, 2 } : new byte[] { 9, 8, 7, 3, 2 }; }
        public static byte[] GetDefaultHashAlgorithms() { return Buffers.hdr ? new byte[] { 10, 9, 8, 11 } : new byte[] { 10, 9, 8, 11, 2 }; }
        public static byte[] GetPreferredSymmetricAlgorithms() { return GetDefaultSymmetricAlgorithms(); }
        public static int GetPreferredSymmetricCount() { return GetPreferredSymmetricAlgorithms().Length; }
        public static byte[] GetPreferredHashAlgorithms() { return GetDefaultHashAlgorithms(); }
        public static int GetPreferredHashCount() { return GetPreferredHashAlgorithms().Length; }
        public static byte[] GetPreferredCompressionAlgorithms() { return PacketConstants.DefaultCompressionAlgorithms; }
        public static int GetPreferredCompressionCount() { return PacketConstants.DefaultCompressionAlgorithms.Length; }

        // 088's OpenPgpUtil.GetCompressionAlgorithmName
        public static string GetCompressionAlgorithmName(int algorithm) {
            switch (algorithm) {
                case 0: return "Uncompressed";
                case 1: return "ZIP";
                case 2: return "ZLIB";
                case 3: return "BZip2";
            }
            return "UNKNOWN Compression Algorithm!!!";
        }

        // 088's OpenPgpUtil.GetSymmetricAlgorithmName
        public static string tV(int algorithm) {
            switch (algorithm) {
                case 0: return "Plaintext";
                case 1: return "IDEA";
                case 2: return "TripleDES";
                case 3: return "CAST5";
                case 4: return "Blowfish";
                case 7: return "AES128";
                case 8: return "AES192";
                case 9: return "AES256";
                case 10: return "Twofish";
            }
            return "UNKNOWN Symmetric-Key Algorithm!!!";
        }

        // 088's OpenPgpUtil.GetSymmetricKeyBits
        public static int VQ(int algorithm) {
            switch (algorithm) {
                case 1: case 3: case 4: case 7: return 128;
                case 2: case 8: return 192;
                case 9: case 10: return 256;
            }
            return 0;
        }

        // 088's OpenPgpUtil.GetSymmetricBlockSize, in bits
        public static int H(int algorithm) { return algorithm >= 7 && algorithm <= 10 ? 128 : 64; }

        // 088's OpenPgpUtil.CreateSymmetricCipher: under the FIPS switch only TripleDES and AES; the cipher runs in CFB (the
        // mode every caller asks) and both ways, f encrypting and g decrypting, whatever encrypt says
        public static HashTransform Oc(int algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding) {
            if (Buffers.hdr && algorithm != 2 && algorithm != 7 && algorithm != 8 && algorithm != 9) {
                throw new ProtocolException(0x7d, tV(algorithm) + " is not a FIPS compliant algorithm.");
            }
            if (mode != CipherMode.CFB || padding != PaddingMode.None) throw new ProtocolException(new CryptographicException("Unsupported cipher mode."));
            IBlockCipher engine;
            switch (algorithm) {
                case 1: engine = new IdeaEngine(); break;
                case 2: engine = new DesEdeEngine(); break;
                case 3: engine = new Cast5Engine(); break;
                case 4: engine = new BlowfishEngine(); break;
                case 7: case 8: case 9: engine = new AesEngine(); break;
                case 10: engine = new TwofishEngine(); break;
                default: throw new ProtocolException(new CryptographicException("Could not create symmetric algorithm: \"" + tV(algorithm) + "\" not supported."));
            }
            HashTransform cipher = new HashTransform();
            cipher.SetCipher(engine, key, iv);
            return cipher;
        }

        // 088's OpenPgpUtil.VerifySignature: false when the signature does not match; ElGamal cannot sign (0x86)
        public static bool VerifySignature(object key, byte[] r, int rLength, byte[] s, int sLength, byte[] hash, int hashLength, string hashName) {
            if (key is ElGamalParameters) throw new ProtocolException(0x86, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
            BigInteger rValue = new BigInteger(1, r, 0, rLength);
            BigInteger sValue = new BigInteger(1, s, 0, sLength);
            try {
                if (key is DSAParameters dsa) {
                    hash = DsaHash(dsa, hash, hashLength);
                    DsaSigner signer = new DsaSigner();
                    signer.Init(false, new DsaPublicKeyParameters(Unsigned(dsa.Y), DsaDomain(dsa)));
                    return signer.VerifySignature(hash, rValue, sValue);
                }
                if (key is CurveKey curve) {
                    if (curve.Tr()) {
                        byte[] signature = new byte[Ed25519.SignatureSize];
                        Fixed(rValue, 32).CopyTo(signature, 0);
                        Fixed(sValue, 32).CopyTo(signature, 32);
                        return Ed25519.Verify(signature, 0, curve.PublicKey, 0, hash, 0, hashLength);
                    }
                    X9ECParameters parameters = EcHash(curve, ref hash, hashLength);
                    ECDsaSigner signer = new ECDsaSigner();
                    ECDomainParameters domain = new ECDomainParameters(parameters);
                    signer.Init(false, new ECPublicKeyParameters(domain.Curve.CreatePoint(Unsigned(curve.PointX), Unsigned(curve.PointY)), domain));
                    return signer.VerifySignature(hash, rValue, sValue);
                }
                if (!(key is RSAParameters rsaParameters)) return false;
                byte[] expected = DigestInfo(hash, hashLength, hashName);
                byte[] found = Rsa(false, new RsaKeyParameters(false, Unsigned(rsaParameters.Modulus), Unsigned(rsaParameters.Exponent)), r.AsSpan(0, rLength).ToArray());
                return expected.AsSpan().SequenceEqual(found);
            } catch (CryptographicException) {
                return false;
            } catch (InvalidCipherTextException) {
                return false;
            } catch (ArgumentException) {
                return false;
            }
        }

        // 088's OpenPgpUtil.CreateSignature: RSA's signature, or r and s each as wide as q (DSA), a coordinate (ECDSA) or half
        // an Ed25519 signature
        public static void CreateSignature(object key, byte[] hash, int hashLength, string hashName, ByteBuffer2 output) {
            if (key is ElGamalParameters) throw new ProtocolException(0x86, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
            if (key is DSAParameters dsa) {
                hash = DsaHash(dsa, hash, hashLength);
                DsaSigner signer = new DsaSigner();
                signer.Init(true, new DsaPrivateKeyParameters(Unsigned(dsa.X), DsaDomain(dsa)));
                BigInteger[] rs = signer.GenerateSignature(hash);
                output.E(Fixed(rs[0], dsa.Q.Length));
                output.E(Fixed(rs[1], dsa.Q.Length));
            } else if (key is CurveKey curve) {
                if (curve.Tr()) {
                    byte[] signature = new byte[Ed25519.SignatureSize];
                    Ed25519.Sign(curve.x, 0, hash, 0, hashLength, signature, 0);
                    output.E(signature);
                    return;
                }
                X9ECParameters parameters = EcHash(curve, ref hash, hashLength);
                ECDsaSigner signer = new ECDsaSigner();
                signer.Init(true, new ECPrivateKeyParameters(Unsigned(curve.J), new ECDomainParameters(parameters)));
                BigInteger[] rs = signer.GenerateSignature(hash);
                int size = (parameters.Curve.FieldSize + 7) / 8;
                output.E(Fixed(rs[0], size));
                output.E(Fixed(rs[1], size));
            } else if (key is RSAParameters rsaParameters) {
                // the private exponent alone signs (a secret key packet gives no CRT values)
                output.E(Rsa(true, new RsaKeyParameters(true, Unsigned(rsaParameters.Modulus), Unsigned(rsaParameters.D)), DigestInfo(hash, hashLength, hashName)));
            } else {
                throw new ProtocolException(0x86, "Unsupported asymmetric algorithm.");
            }
        }

        // PKCS#1 v1.5 over the DER DigestInfo of the hash (RFC 4880 5.2.2)
        private static byte[] Rsa(bool sign, RsaKeyParameters key, byte[] data) {
            Pkcs1Encoding cipher = new Pkcs1Encoding(new RsaEngine());
            cipher.Init(sign, key);
            try {
                return cipher.ProcessBlock(data, 0, data.Length);
            } catch (DataLengthException ex) {
                throw new CryptographicException(ex.Message, ex);
            }
        }

        private static byte[] DigestInfo(byte[] hash, int hashLength, string hashName) {
            Org.BouncyCastle.Asn1.DerObjectIdentifier oid = Org.BouncyCastle.Security.DigestUtilities.GetObjectIdentifier(hashName);
            if (oid == null) throw new CryptographicException("Could not create hash algorithm: \"" + hashName + "\" not supported.");
            return new Org.BouncyCastle.Asn1.X509.DigestInfo(new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(oid, Org.BouncyCastle.Asn1.DerNull.Instance), hash.AsSpan(0, hashLength).ToArray()).GetDerEncoded();
        }

        // DSA needs a hash at least as long as q and signs its leftmost q-length bytes
        private static byte[] DsaHash(DSAParameters dsa, byte[] hash, int hashLength) {
            if (dsa.Q.Length > hashLength) {
                throw new ProtocolException(0x78, "Incorrect hash size for DSA.  Requires a " + (dsa.Q.Length * 8) + " bit or larger hash.");
            }
            return hash.AsSpan(0, dsa.Q.Length).ToArray();
        }

        private static DsaParameters DsaDomain(DSAParameters dsa) {
            return new DsaParameters(Unsigned(dsa.P), Unsigned(dsa.Q), Unsigned(dsa.G));
        }

        // ECDSA needs a hash at least as long as the curve (088's GetEccCurveBits: 0, 1, 2, 3 and 10 only) and signs that much
        private static X9ECParameters EcHash(CurveKey curve, ref byte[] hash, int hashLength) {
            int bits;
            switch (curve.CurveId) {
                case 0: case 3: case 10: bits = 256; break;
                case 1: bits = 384; break;
                case 2: bits = 512; break;
                default: throw new ProtocolException(0x90, "Unknown algorithm: " + curve.CurveId + ".");
            }
            if (bits / 8 > hashLength) {
                throw new ProtocolException(0x78, "Incorrect hash size for ECDSA.  Requires a " + bits + " bit or larger hash.");
            }
            hash = hash.AsSpan(0, bits / 8).ToArray();
            return ECNamedCurveTable.GetByName(CurveName(curve.CurveId));
        }

        private static BigInteger Unsigned(byte[] value) { return new BigInteger(1, value); }

        // the number as exactly size big-endian bytes
        private static byte[] Fixed(BigInteger value, int size) { return Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, value); }
    }

    internal sealed partial class HashTransform {
        private IBlockCipher engine;
        private byte[] feedback;
        private RSAParameters rsaKey;

        // 088's CryptoService(): made empty, then given a key (JU) or a cipher (Oc)
        public HashTransform() { }

        internal void SetCipher(IBlockCipher cipher, byte[] key, byte[] iv) {
            engine = cipher;
            engine.Init(true, new KeyParameter(key));
            feedback = (byte[])iv.Clone();
            if (feedback.Length != engine.GetBlockSize()) throw new ProtocolException(new CryptographicException("Invalid IV size."));
        }

        // 088's CryptoService.SymmetricEncrypt: CFB, the ciphertext fed back (the cipher a set up, src/ODataProvider/CipherProcessor.Engine.cs, once one is)
        public byte[] f(byte[] data, int offset, int count, bool final) { return symmetric != null ? Symmetric(data, offset, count, final) : Cfb(data, offset, count, true); }

        // 088's CryptoService.SymmetricDecrypt
        public byte[] g(byte[] data, int offset, int count, bool final) { return symmetric != null ? Symmetric(data, offset, count, final) : Cfb(data, offset, count, false); }

        private byte[] Cfb(byte[] data, int offset, int count, bool encrypt) {
            int size = engine.GetBlockSize();
            byte[] output = new byte[count];
            byte[] stream = new byte[size];
            for (int start = 0; start < count; start += size) {
                engine.ProcessBlock(feedback, 0, stream, 0);
                int length = Math.Min(size, count - start);
                for (int k = 0; k < length; k++) output[start + k] = (byte)(data[offset + start + k] ^ stream[k]);
                byte[] cipherText = encrypt ? output : data;
                int cipherOffset = encrypt ? start : offset + start;
                Array.Copy(feedback, length, feedback, 0, size - length);
                Array.Copy(cipherText, cipherOffset, feedback, size - length, length);
            }
            return output;
        }

        // 088's CryptoService.InitializeRsa
        public void JU(RSAParameters key) { rsaKey = key; }

        // 088's CryptoService.RsaEncrypt: PKCS#1 v1.5 with the public exponent
        public byte[] JG(byte[] data) { return Rsa(true, new RsaKeyParameters(false, new BigInteger(1, rsaKey.Modulus), new BigInteger(1, rsaKey.Exponent)), data); }

        // 088's CryptoService.RsaDecrypt: with d alone, no CRT values needed
        public byte[] Jb(byte[] data) { return Rsa(false, new RsaKeyParameters(true, new BigInteger(1, rsaKey.Modulus), new BigInteger(1, rsaKey.D)), data); }

        private static byte[] Rsa(bool encrypt, RsaKeyParameters key, byte[] data) {
            try {
                Pkcs1Encoding cipher = new Pkcs1Encoding(new RsaEngine());
                cipher.Init(encrypt, encrypt ? new ParametersWithRandom(key, new Org.BouncyCastle.Security.SecureRandom()) : key);
                return cipher.ProcessBlock(data, 0, data.Length);
            } catch (InvalidCipherTextException ex) {
                throw new CryptographicException(ex.Message, ex);
            }
        }
    }

    // 088's BigNumber as SecretKeyPacket uses it: a sign and big-endian magnitude
    internal sealed class DhNumber {
        internal readonly BigInteger Value;

        public DhNumber(int sign, byte[] magnitude) { Value = new BigInteger(sign, magnitude); }

        private DhNumber(BigInteger value) { Value = value; }

        // 088's BigNumber.CompareTo
        public int VH(DhNumber other) { return Value.CompareTo(other.Value); }

        // 088's BigNumber.ModInverse
        public DhNumber S(DhNumber modulus) { return new DhNumber(Value.ModInverse(modulus.Value)); }
    }
}
