// SecretKeyReader, the GnuPG private-key file that SecretKeyPacket.LoadKeyDecoder binds to a secret-key packet: 088's
// ProtectedKeyImporter, under the names SecretKeyPacket calls: P(file) reads and parses the key's S-expression
// (an optional "Key:" header first), A(passphrase) decrypts its protected part (openpgp-s2k3-sha1-aes-cbc,
// openpgp-s2k3-sha1-aes256-cbc, openpgp-s2k3-ocb-aes, openpgp-native), N() the key type (1 RSA, 2 DSA, 3 curve,
// 4 ElGamal), N/C/d/f(ref key) copy the key out, y(other) copies a reader; the static S is 088's DecryptProtectedSecret,
// a secret-key packet's secret block decrypted (CFB, IV first) and checked (SHA-1 for usage 254, else the 16-bit sum).
// RandomBytes.Nq/Nr are 088's CryptoFactory.Lg/LN, which fit the imported key's values for .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace ODataProvider {
    internal sealed class SecretKeyReader {
        private RSAParameters rsaKey;
        private DSAParameters dsaKey;
        private ElGamalParameters elGamalKey;
        private CurveKey curveKey;
        private int keyType;
        private readonly List<byte[]> protection = new List<byte[]>();
        private readonly List<string> extraNames = new List<string>();
        private readonly List<string> extraValues = new List<string>();
        private string curveName = "";
        private string curveFlags = "";
        private string keyFile = "";
        private string protectedAt = "";

        // 088's ProtectedKeyImporter.GetKeyType
        public int N() { return keyType; }

        // 088's ProtectedKeyImporter.CopyRsaParameters / CopyDsaParameters / CopyEccKey / CopyElGamalKey
        public void N(ref RSAParameters key) { CopyRsa(rsaKey, ref key); }
        public void C(ref DSAParameters key) { CopyDsa(dsaKey, ref key); }
        public void d(ref CurveKey key) { CopyCurve(curveKey, ref key); }
        public void f(ref ElGamalParameters key) { CopyElGamal(elGamalKey, ref key); }

        private void Reset() {
            protection.Clear();
            extraNames.Clear();
            extraValues.Clear();
            protectedAt = "";
            curveName = "";
            curveFlags = "";
            keyType = 0;
        }

        // 088's ProtectedKeyImporter.ImportKeyText: the key file read and parsed
        public void P(string fileName) {
            keyFile = fileName;
            byte[] data = File.ReadAllBytes(fileName);
            Import(data, data.Length);
        }

        // 088's ProtectedKeyImporter.ImportKeyBytes: a "name: value" header is read up to its "key" field
        private void Import(byte[] data, int length) {
            Reset();
            int pos = 0;
            while (pos < length && data[pos] == ' ') pos++;
            if (pos < length && data[pos] != '(') {
                StringBuilder header = new StringBuilder();
                for (; pos < length; pos++) {
                    byte b = data[pos];
                    if (b == ':' && pos > 0 && data[pos - 1] != '\\') {
                        if (!string.Equals(header.ToString(), "key", StringComparison.OrdinalIgnoreCase)) continue;
                        pos++;
                        break;
                    }
                    if (b == '\n') header.Clear();
                    else header.Append((char)b);
                }
            }
            Parse(data, pos, length - pos);
        }

        // 088's ProtectedKeyImporter.DecryptProtectedKey
        public void A(string passphrase) {
            int count = protection.Count;
            if (count == 0) {
                if (PgpNames.Vo(passphrase)) return;
                throw new ProtocolException(148, "The key is not protected with passphrase.");
            }
            if (count < 6) {
                throw new ProtocolException(148, "Unsupported key protection parameters. Parameter count: " + count + ". Encryption mode: " + Text(protection[0]) + ". Private key file: " + keyFile);
            }
            string mode = Text(protection[0]);
            string hash = Text(protection[1]);
            if (mode == "openpgp-native") {
                DecryptNative(passphrase);
                return;
            }
            if (hash != "sha1") {
                throw new ProtocolException(148, "Unsupported key protection hash algorithm: " + hash + ". Encryption mode: " + mode + ". Private key file: " + keyFile);
            }
            byte[] salt = Decode(protection[2]);
            int iterations = int.Parse(Text(protection[3]), System.Globalization.CultureInfo.InvariantCulture);
            byte[] iv = Decode(protection[4]);
            byte[] encrypted = Decode(protection[5]);
            S2kSpecifier s2k = new S2kSpecifier();
            s2k.Set(3, 2, iterations, salt, salt.Length);
            ByteBuffer key = new ByteBuffer();
            byte[] plain;
            try {
                if (mode == "openpgp-s2k3-ocb-aes") {
                    s2k.DeriveKey(key, passphrase, 128);
                    plain = DecryptOcb(key.N(), iv, encrypted);
                } else if (mode == "openpgp-s2k3-sha1-aes-cbc" || mode == "openpgp-s2k3-sha1-aes256-cbc") {
                    s2k.DeriveKey(key, passphrase, mode == "openpgp-s2k3-sha1-aes-cbc" ? 128 : 256);
                    using (Aes aes = Aes.Create()) {
                        aes.Key = key.N();
                        plain = aes.DecryptCbc(encrypted, iv, PaddingMode.None);
                    }
                } else {
                    throw new ProtocolException(148, "Unsupported key protection mode.");
                }
            } catch (Exception ex) {
                throw new ProtocolException(148, "Cannot decrypt private key" + (keyFile.Length > 0 ? " file " + keyFile : "") + ": " + ProtocolException.K(ex));
            }
            // a wrong passphrase gives no "(((" at the start of the decrypted key
            if (plain.Length < 12 || plain[0] != '(' || plain[1] != '(' || plain[2] != '(') {
                throw new ProtocolException(122, PgpNames.Vg(122));
            }
            Parse(plain, 0, plain.Length);
        }

        // 088's ProtectedKeyImporter.ParseKey: level 1 names the format, level 2 the algorithm, level 3 a key value; the
        // entries of the "protected" list are kept as protection parameters
        private void Parse(byte[] data, int offset, int length) {
            int pos = offset;
            int end = offset + length;
            while (pos < end && data[pos] == ' ') pos++;
            if (pos >= end || data[pos] != '(') throw new ProtocolException(148, "Cannot decode private key.");
            const int None = 0, Name = 1, Value = 2, Protected = 3;
            List<byte> token = new List<byte>();
            string element = "";
            int depth = 0, level = 0, state = None;
            byte current = 0;
            while (pos < end) {
                byte previous = current;
                current = data[pos++];
                if (current == '"') {
                    bool escaped = false;
                    while (pos < end) {
                        current = data[pos++];
                        if (current == '"' && !escaped) break;
                        if (escaped) {
                            Unescape(current, token);
                            escaped = false;
                        } else if (current == '\\') {
                            escaped = true;
                        } else {
                            token.Add(current);
                        }
                    }
                } else if (current == ':') {
                    int size;
                    if (!int.TryParse(Encoding.ASCII.GetString(token.ToArray()), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out size) || size > end - pos) {
                        throw new ProtocolException(148, "Cannot decode private key.");
                    }
                    token.Clear();
                    token.AddRange(new ArraySegment<byte>(data, pos, size));
                    pos += size;
                    if (state == None) state = Name;
                } else if (current == '(') {
                    depth++;
                    level = depth;
                    if (state != Protected) state = None;
                    continue;
                } else if (current == ')') {
                    level = depth;
                    depth--;
                } else if (current == ' ') {
                    if (previous == '\n') continue;
                    if (state == None) state = Name;
                } else {
                    if (current != '\r' && current != '\n') token.Add(current);
                    continue;
                }
                if (token.Count > 0) {
                    if (state == Name) {
                        string name = Encoding.UTF8.GetString(token.ToArray());
                        string lower = name.ToLowerInvariant();
                        if (level == 1) {
                            if (lower != "private-key" && lower != "protected-private-key") {
                                throw new ProtocolException(148, "Private key format " + name + "is not supported.");
                            }
                        } else if (level == 2) {
                            if (lower == "rsa") { keyType = 1; rsaKey = default(RSAParameters); }
                            else if (lower == "dsa") { keyType = 2; dsaKey = default(DSAParameters); }
                            else if (lower == "ecc") { keyType = 3; curveKey = new CurveKey(); }
                            else if (lower == "elg") {
                                if (Buffers.hdr) throw new ProtocolException(109, "ElGamal is not a FIPS compliant algorithm.");
                                keyType = 4;
                                elGamalKey = new ElGamalParameters();
                            }
                        } else if (level == 3 && lower == "protected") {
                            state = Protected;
                        }
                        element = name;
                        if (state == Name) state = Value;
                    } else if (state == Value) {
                        if (level == 3) SetElement(element, token.ToArray());
                    } else if (state == Protected) {
                        if (current == ')' && level == 3) state = None;
                        protection.Add(token.ToArray());
                    }
                    token.Clear();
                }
                if (depth == 0) break;
            }
        }

        // 088's ProtectedKeyImporter.SetKeyElement
        private void SetElement(string name, byte[] value) {
            switch (keyType) {
                case 1:
                    if (name == "n") rsaKey.Modulus = Decode(value);
                    else if (name == "e") rsaKey.Exponent = Decode(value);
                    else if (name == "d") rsaKey.D = Decode(value);
                    else if (name == "p") rsaKey.P = Decode(value);
                    else if (name == "q") rsaKey.Q = Decode(value);
                    else if (name == "u") rsaKey.InverseQ = Decode(value);
                    else AddExtra(name, value);
                    break;
                case 2:
                    if (name == "p") dsaKey.P = Decode(value);
                    else if (name == "q") dsaKey.Q = Decode(value);
                    else if (name == "g") dsaKey.G = Decode(value);
                    else if (name == "y") dsaKey.Y = Decode(value);
                    else if (name == "x") dsaKey.X = Decode(value);
                    else AddExtra(name, value);
                    break;
                case 3:
                    if (name == "curve") {
                        curveName = Text(value);
                        int code = Array.IndexOf(CurveNames, curveName.ToLowerInvariant());
                        if (code < 0) throw new ProtocolException(148, "Unsupported ECC curve " + curveName);
                        curveKey.CurveId = CurveCodes[code];
                    } else if (name == "q") {
                        LoadPoint(curveKey, Decode(value));
                    } else if (name == "d") {
                        // Edwards and Montgomery secrets are raw bytes ("djb-tweak": stored reversed), the others a scalar
                        if (IsRaw(curveKey)) {
                            curveKey.x = Decode(value);
                            if (curveFlags.Contains("djb-tweak")) Array.Reverse(curveKey.x);
                        } else {
                            curveKey.J = Decode(value);
                        }
                    } else if (name == "flags") {
                        curveFlags = Text(value);
                    } else {
                        AddExtra(name, value);
                    }
                    break;
                case 4:
                    if (name == "p") elGamalKey.P = Decode(value);
                    else if (name == "g") elGamalKey.G = Decode(value);
                    else if (name == "x") elGamalKey.W = Decode(value);
                    else if (name == "y") elGamalKey.Y = Decode(value);
                    else AddExtra(name, value);
                    break;
            }
        }

        private static readonly string[] CurveNames = { "nist p-256", "nist p-384", "nist p-521", "ed448", "ed25519", "curve25519", "curve448", "secp256k1", "secp224k1", "secp192k1", "secp160k1", "brainpoolp256r1", "brainpoolp384r1", "brainpoolp512r1" };
        private static readonly int[] CurveCodes = { 0, 1, 2, 4, 3, 5, 6, 10, 9, 8, 7, 14, 16, 17 };

        private static bool IsRaw(CurveKey key) { return key.CurveId >= 3 && key.CurveId <= 6; }

        // 088's ProtectedKeyImporter.LoadEccPoint: a raw key loses the 0x40 prefix when it has one
        private static void LoadPoint(CurveKey key, byte[] point) {
            if (IsRaw(key)) {
                int size = key.CurveId == 4 ? 57 : key.CurveId == 6 ? 56 : 32;
                key.PublicKey = point.Length == size + 1 && point[0] == 0x40 ? point.AsSpan(1).ToArray() : (byte[])point.Clone();
            } else {
                key.Decode(point);
            }
        }

        // 088's ProtectedKeyImporter.AddExtraElement
        private void AddExtra(string name, byte[] value) {
            if (name == "protected-at") {
                protectedAt = Text(value);
                return;
            }
            extraNames.Add(name);
            extraValues.Add(Text(value));
        }

        // 088's ProtectedKeyImporter.DecryptOcb: the public key's canonical S-expression is the associated data
        private byte[] DecryptOcb(byte[] key, byte[] nonce, byte[] encrypted) {
            if (Buffers.hdr) throw new ProtocolException(125, "AES OCB mode is not a FIPS compliant algorithm.");
            OcbBlockCipher cipher = new OcbBlockCipher(new AesEngine(), new AesEngine());
            cipher.Init(false, new AeadParameters(new KeyParameter(key), 128, nonce, Encode(true)));
            byte[] output = new byte[cipher.GetOutputSize(encrypted.Length)];
            int length = cipher.ProcessBytes(encrypted, 0, encrypted.Length, output, 0);
            length += cipher.DoFinal(output, length);
            return output.AsSpan(0, length).ToArray();
        }

        // 088's ProtectedKeyImporter.DecryptNativeKey: GnuPG's openpgp-native form, the secret values in OpenPGP's own layout
        private void DecryptNative(string passphrase) {
            byte[] version = protection[3];
            if (version.Length != 1 || version[0] != '4') {
                throw new ProtocolException(148, "Unsupported openpgp-native version " + (version.Length > 0 ? version[0] : 0) + ". Private key file: " + keyFile);
            }
            string algorithm = Text(protection[5]);
            if (Text(protection[6]) != "skey") throw new ProtocolException(148, "Invalid openpgp-native skey format.");
            if (algorithm != "RSA" && algorithm != "DSA" && algorithm != "ELG") {
                throw new ProtocolException(148, "Unsupported openpgp-native asymmetric algorithm " + algorithm + ". Private key file: " + keyFile);
            }
            int cipher = 0;
            int index = 7;
            int value = 0;
            bool unprotected = false;
            S2kSpecifier s2k = new S2kSpecifier();
            ByteBuffer2 ivAndData = new ByteBuffer2();
            ByteBuffer2 encrypted = new ByteBuffer2();
            for (; index < protection.Count; index++) {
                byte[] param = protection[index];
                string text = Text(param);
                if (text == "_") {
                    // the position of a clear value tells which secret it is: RSA's 2-5 d, p, q, u; DSA's 4 x; ElGamal's 3 x
                    byte[] number = Decode(protection[++index]);
                    if (keyType == 1 && value == 2) rsaKey.D = number;
                    else if (keyType == 1 && value == 3) rsaKey.P = number;
                    else if (keyType == 1 && value == 4) rsaKey.Q = number;
                    else if (keyType == 1 && value == 5) rsaKey.InverseQ = number;
                    else if (keyType == 2 && value == 4) dsaKey.X = number;
                    else if (keyType == 4 && value == 3) elGamalKey.W = number;
                    value++;
                } else if (text == "e") {
                    encrypted.E(Decode(protection[++index]));
                } else if (text == "protection") {
                    // then the kind, the cipher, the IV, the S2K mode digit, the hash, the salt and the count
                    string kind = Text(protection[index + 1]);
                    if (kind == "sum") throw new ProtocolException(148, "Unsupported openpgp-native checksum algorithm sum. Private key file: " + keyFile);
                    if (kind == "none") {
                        unprotected = true;
                    } else {
                        cipher = SymmetricCode(Text(protection[index + 2]));
                        ivAndData.E(Decode(protection[index + 3]));
                        int mode = protection[index + 4][0] - '0';
                        int hash = HashCode(Text(protection[index + 5]));
                        byte[] salt = Decode(protection[index + 6]);
                        int count = int.Parse(Text(protection[index + 7]), System.Globalization.CultureInfo.InvariantCulture);
                        s2k.Set(mode, hash, count, salt, salt.Length);
                        index += 7;
                    }
                }
            }
            if (unprotected) return;
            ivAndData.NT(encrypted);
            try {
                ByteBuffer2 decrypted = new ByteBuffer2();
                S(cipher, 254, passphrase, s2k, ivAndData.C(), ivAndData.f(), decrypted);
                Packet2 packet = new Packet2();
                packet.y(decrypted.C(), decrypted.f());
                packet.H();
                if (keyType == 1) {
                    rsaKey.D = Mpi(packet);
                    rsaKey.P = Mpi(packet);
                    rsaKey.Q = Mpi(packet);
                    rsaKey.InverseQ = Mpi(packet);
                } else if (keyType == 2) {
                    dsaKey.X = Mpi(packet);
                } else if (keyType == 4) {
                    elGamalKey.W = Mpi(packet);
                }
            } catch (Exception ex) {
                throw new ProtocolException(ex, 123, PgpNames.K(123, ProtocolException.K(ex)));
            }
        }

        private static byte[] Mpi(Packet2 packet) {
            ByteBuffer2 value = new ByteBuffer2();
            packet.i(value);
            return value.C();
        }

        // 088's OpenPgpUtil.ParseSymmetricAlgorithm (the names of openpgp-native)
        private static int SymmetricCode(string name) {
            switch (name.ToUpperInvariant()) {
                case "PLAINTEXT": return 0;
                case "IDEA": return 1;
                case "TRIPLEDES": case "3DES": return 2;
                case "CAST5": case "CAST": return 3;
                case "BLOWFISH": return 4;
                case "AES128": return 7;
                case "AES192": return 8;
                case "AES256": return 9;
                case "TWOFISH": return 10;
            }
            throw new ProtocolException(0x6d, "Unknown symmetric algorithm: " + name + ".");
        }

        // 088's OpenPgpUtil.ParseHashAlgorithm
        private static int HashCode(string name) {
            switch (name.ToUpperInvariant()) {
                case "MD5": return 1;
                case "SHA1": return 2;
                case "RIPEMD160": return 3;
                case "SHA256": return 8;
                case "SHA384": return 9;
                case "SHA512": return 10;
                case "SHA224": return 11;
            }
            throw new ProtocolException(0x7e, "Unknown hash: " + name + ".");
        }

        // 088's ProtectedKeyImporter.EncodeKey: the key as a canonical S-expression, its public values only when asked
        private byte[] Encode(bool publicOnly) {
            MemoryStream output = new MemoryStream();
            Action<string> text = s => { byte[] b = Encoding.UTF8.GetBytes(s); output.Write(b, 0, b.Length); };
            Action<string, byte[]> item = (name, data) => {
                text("(" + name.Length + ":" + name + data.Length + ":");
                output.Write(data, 0, data.Length);
                text(")");
            };
            text("(");
            if (keyType == 1) {
                text("3:rsa");
                item("n", rsaKey.Modulus);
                item("e", rsaKey.Exponent);
                if (!publicOnly) { item("d", rsaKey.D); item("p", rsaKey.P); item("q", rsaKey.Q); item("u", rsaKey.InverseQ); }
            } else if (keyType == 2) {
                text("3:dsa");
                item("p", dsaKey.P);
                item("q", dsaKey.Q);
                item("g", dsaKey.G);
                item("y", dsaKey.Y);
                if (!publicOnly) item("x", dsaKey.X);
            } else if (keyType == 3) {
                text("3:ecc");
                item("curve", Encoding.UTF8.GetBytes(curveName));
                bool raw = IsRaw(curveKey);
                if (raw && curveFlags.Length > 0) item("flags", Encoding.UTF8.GetBytes(curveFlags));
                item("q", raw ? PgpNames.AddPointPrefix(curveKey.PublicKey) : curveKey.Encode());
                if (!publicOnly) item("d", raw ? curveKey.x : curveKey.J);
            } else if (keyType == 4) {
                text("3:elg");
                item("p", elGamalKey.P);
                item("g", elGamalKey.G);
                item("y", elGamalKey.Y);
                if (!publicOnly) item("x", elGamalKey.W);
            }
            if (protectedAt.Length > 0) item("protected-at", Encoding.UTF8.GetBytes(protectedAt));
            for (int k = 0; k < extraNames.Count; k++) item(extraNames[k], Encoding.UTF8.GetBytes(extraValues[k]));
            text(")");
            return output.ToArray();
        }

        // 088's ProtectedKeyImporter.DecodeValue: #hex# is hexadecimal, anything else the bytes themselves
        private static byte[] Decode(byte[] value) {
            if (value.Length >= 2 && value[0] == '#' && value[value.Length - 1] == '#') {
                return Convert.FromHexString(Encoding.ASCII.GetString(value, 1, value.Length - 2));
            }
            return (byte[])value.Clone();
        }

        private static string Text(byte[] value) { return Encoding.UTF8.GetString(value); }

        // 088's ProtectedKeyImporter.AppendEscapedChar: an unknown escape keeps the backslash
        private static void Unescape(byte c, List<byte> output) {
            switch ((char)c) {
                case '"': case '/': case '\\': output.Add(c); break;
                case 'b': output.Add((byte)'\b'); break;
                case 'f': output.Add((byte)'\f'); break;
                case 'n': output.Add((byte)'\n'); break;
                case 'r': output.Add((byte)'\r'); break;
                case 't': output.Add((byte)'\t'); break;
                default: output.Add((byte)'\\'); output.Add(c); break;
            }
        }

        private static byte[] Copy(byte[] value) { return value == null ? null : (byte[])value.Clone(); }

        private static void CopyRsa(RSAParameters source, ref RSAParameters target) {
            target.Modulus = Copy(source.Modulus);
            target.Exponent = Copy(source.Exponent);
            target.D = Copy(source.D);
            target.P = Copy(source.P);
            target.Q = Copy(source.Q);
            target.InverseQ = Copy(source.InverseQ);
        }

        private static void CopyDsa(DSAParameters source, ref DSAParameters target) {
            target.P = Copy(source.P);
            target.Q = Copy(source.Q);
            target.G = Copy(source.G);
            target.Y = Copy(source.Y);
            target.X = Copy(source.X);
        }

        private static void CopyElGamal(ElGamalParameters source, ref ElGamalParameters target) {
            target.P = Copy(source.P);
            target.G = Copy(source.G);
            target.W = Copy(source.W);
            target.Y = Copy(source.Y);
        }

        // 088's ProtectedKeyImporter.CopyEcc
        private static void CopyCurve(CurveKey source, ref CurveKey target) {
            target.CurveId = source.CurveId;
            target.PublicKey = Copy(source.PublicKey);
            target.x = Copy(source.x);
            target.PointX = Copy(source.PointX);
            target.PointY = Copy(source.PointY);
            target.J = Copy(source.J);
        }

        // 088's ProtectedKeyImporter.DecryptProtectedSecret: usage 0 is clear data with its sum; 254/255 derive the key with
        // the S2K specifier, any other usage is the cipher with the passphrase's MD5 as key
        public static void S(int cipherAlgorithm, int usage, string passphrase, S2kSpecifier s2k, byte[] data, int length, ByteBuffer2 output) {
            try {
                byte[] checksum;
                if (usage == 0) {
                    output.y(data, length - 2);
                    checksum = data.AsSpan(length - 2, 2).ToArray();
                } else {
                    ByteBuffer key = new ByteBuffer();
                    if (usage == 254 || usage == 255) {
                        s2k.DeriveKey(key, passphrase, PgpNames.VQ(cipherAlgorithm));
                    } else {
                        ByteBuffer2 text = new ByteBuffer2();
                        PgpNames.C(text, passphrase);
                        HashTransform md5 = PgpNames.A(1);
                        PgpNames.H(md5, text.C(), text.f());
                        PgpNames.S(md5, key);
                    }
                    int block = PgpNames.H(cipherAlgorithm) / 8;
                    HashTransform cipher = PgpNames.Oc(cipherAlgorithm, key.N(), data.AsSpan(0, block).ToArray(), true, CipherMode.CFB, PaddingMode.None);
                    byte[] plain = cipher.g(data, block, length - block, true);
                    int trailer = usage == 254 ? 20 : 2;
                    output.y(plain, plain.Length - trailer);
                    checksum = plain.AsSpan(plain.Length - trailer).ToArray();
                }
                ByteBuffer2 computed = new ByteBuffer2();
                if (checksum.Length == 2) {
                    PgpNames.g(output.C(), output.f(), computed);
                } else {
                    HashTransform sha1 = PgpNames.A(2);
                    PgpNames.H(sha1, output.C(), output.f());
                    PgpNames.u(sha1, computed);
                }
                if (!computed.Tm(checksum)) throw new ProtocolException(122, PgpNames.Vg(122));
            } catch (Exception ex) {
                throw new ProtocolException(ex, 122, PgpNames.Vg(122));
            }
        }

        // 088's ProtectedKeyImporter.CopyFrom
        public void y(SecretKeyReader other) {
            keyType = other.keyType;
            if (keyType == 1) {
                rsaKey = default(RSAParameters);
                CopyRsa(other.rsaKey, ref rsaKey);
            } else if (keyType == 2) {
                dsaKey = default(DSAParameters);
                CopyDsa(other.dsaKey, ref dsaKey);
            } else if (keyType == 4) {
                if (Buffers.hdr) throw new ProtocolException(109, "ElGamal is not a FIPS compliant algorithm.");
                elGamalKey = new ElGamalParameters();
                CopyElGamal(other.elGamalKey, ref elGamalKey);
            } else if (keyType == 3) {
                curveKey = new CurveKey();
                CopyCurve(other.curveKey, ref curveKey);
            }
            curveName = other.curveName;
            curveFlags = other.curveFlags;
            keyFile = other.keyFile;
            protectedAt = other.protectedAt;
            extraNames.Clear();
            extraNames.AddRange(other.extraNames);
            extraValues.Clear();
            extraValues.AddRange(other.extraValues);
            protection.Clear();
            foreach (byte[] param in other.protection) protection.Add((byte[])param.Clone());
        }
    }

    internal static partial class RandomBytes {
        // 088's CryptoFactory.Lg: an imported RSA key given its CRT values (d mod p-1, d mod q-1, 1/q mod p), each value at
        // the size .NET expects (d as the modulus, the others half of it)
        public static void Nq(ref RSAParameters key) {
            if (key.Modulus == null || key.D == null || key.D.Length == 0 || key.P == null || key.Q == null) return;
            System.Numerics.BigInteger d = new System.Numerics.BigInteger(key.D, true, true);
            System.Numerics.BigInteger p = new System.Numerics.BigInteger(key.P, true, true);
            System.Numerics.BigInteger q = new System.Numerics.BigInteger(key.Q, true, true);
            int length = key.Modulus.Length;
            int half = (length + 1) / 2;
            key.D = Fit(length, key.D);
            key.DP = Fit(half, (d % (p - 1)).ToByteArray(true, true));
            key.DQ = Fit(half, (d % (q - 1)).ToByteArray(true, true));
            key.InverseQ = Fit(half, PgpNames.o(new DhNumber(1, key.Q).S(new DhNumber(1, key.P))));
            key.P = Fit(half, key.P);
            key.Q = Fit(half, key.Q);
        }

        // 088's CryptoFactory.LN: g and y as long as p, x as long as q
        public static void Nr(ref DSAParameters key) {
            if (key.P == null) return;
            int length = key.P.Length;
            if (key.G != null && key.G.Length < length) key.G = Fit(length, key.G);
            if (key.Y != null && key.Y.Length < length) key.Y = Fit(length, key.Y);
            if (key.X != null && key.X.Length != 0 && key.Q != null && key.X.Length < key.Q.Length) key.X = Fit(key.Q.Length, key.X);
        }

        // 088's CryptoFactory.LY: a big-endian number as exactly size bytes
        private static byte[] Fit(int size, byte[] value) {
            int start = 0;
            while (start < value.Length - size && value[start] == 0) start++;
            byte[] result = new byte[size];
            int length = Math.Min(size, value.Length - start);
            Array.Copy(value, value.Length - length, result, size - length, length);
            return result;
        }
    }
}
