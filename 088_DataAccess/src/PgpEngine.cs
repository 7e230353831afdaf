using System;
using System.Collections;
using System.IO;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;

namespace DataAccess {
    // PgpMimeProcessor's key reference (PgpMimeProcessor.cs ConfigureEngine): a secret key and a public key (binary or
    // armored OpenPGP key data, RFC 4880 11.1/11.2), or one keyring file holding both, and the user id that picks the key.
    internal sealed class PgpKeyReference {
        private readonly byte[] secretData;
        private readonly byte[] publicData;
        private string userId;
        private string keyId = "";

        // ConfigureEngine's new PgpKeyReference(signerKey, signerCertificate, "*"): secret key, public key, user id ("*" any)
        public PgpKeyReference(byte[] secretKey, byte[] publicKey, string userId) {
            secretData = secretKey;
            publicData = publicKey;
            this.userId = userId ?? "";
        }

        // ConfigureEngine's new PgpKeyReference(keyFile): a keyring file, any user id
        public PgpKeyReference(string keyringFile) : this(null, null, "*") {
            secretData = publicData = File.ReadAllBytes(keyringFile);
        }

        // ConfigureEngine's j.g(recipientKeyOption), set on the recipient only: the key id (hex) that picks the key, "" none
        public void g(string value) { keyId = value ?? ""; }

        // ConfigureEngine's i(userId) and the identity callbacks' fill-in: the user id ("" or "*" any key)
        public void i(string value) { userId = value ?? ""; }

        private bool Picks(PgpPublicKey key, PgpPublicKey master) {
            if (keyId.Length > 0 && !key.KeyId.ToString("X16").EndsWith(keyId.ToUpperInvariant(), StringComparison.Ordinal)) return false;
            if (userId.Length == 0 || userId == "*") return true;
            foreach (object id in master.GetUserIds()) {
                if (id is string text && text.IndexOf(userId, StringComparison.OrdinalIgnoreCase) >= 0) return true;
            }
            return false;
        }

        private static IEnumerable Objects(byte[] data) {
            ArrayList list = new ArrayList();
            if (data == null || data.Length == 0) return list;
            Stream input = PgpUtilities.GetDecoderStream(new MemoryStream(data));
            PgpObjectFactory factory = new PgpObjectFactory(input);
            for (PgpObject item = factory.NextPgpObject(); item != null; item = factory.NextPgpObject()) list.Add(item);
            return list;
        }

        // the public keys this reference picks: of the public data, else (none there) of the secret data
        public IEnumerable PublicKeys() {
            ArrayList keys = new ArrayList();
            foreach (object item in Objects(publicData)) {
                if (item is PgpPublicKeyRing ring) {
                    PgpPublicKey master = ring.GetPublicKey();
                    foreach (PgpPublicKey key in ring.GetPublicKeys()) if (Picks(key, master)) keys.Add(key);
                }
            }
            foreach (object item in keys.Count > 0 ? new ArrayList() : Objects(secretData)) {
                if (item is PgpSecretKeyRing ring) {
                    PgpPublicKey master = ring.GetPublicKey();
                    foreach (PgpSecretKey key in ring.GetSecretKeys()) if (Picks(key.PublicKey, master)) keys.Add(key.PublicKey);
                }
            }
            return keys;
        }

        // the signing-capable secret key this reference picks (an unprotected key, or one with an empty passphrase)
        public PgpSecretKey SigningKey() {
            foreach (object item in Objects(secretData)) {
                if (item is PgpSecretKeyRing ring) {
                    PgpPublicKey master = ring.GetPublicKey();
                    foreach (PgpSecretKey key in ring.GetSecretKeys()) {
                        if (key.IsSigningKey && !key.IsPrivateKeyEmpty && Picks(key.PublicKey, master)) return key;
                    }
                }
            }
            return null;
        }
    }

    // PgpMimeProcessor's OpenPGP engine (PgpMimeProcessor.cs): the input encrypted for the recipient keys (Ln), signed with
    // the keys (Li), signed and encrypted, or a detached signature checked with the signer keys (LC), over BouncyCastle's
    // OpenPGP (RFC 4880 5.2, 5.4, 5.9, 5.13); the signer and recipient identities go to the owner (an IEdiLogSink).
    internal sealed class PgpEngine {
        private readonly IEdiLogSink sink;
        private readonly ArrayList recipientKeys = new ArrayList(), keys = new ArrayList(), signerKeys = new ArrayList();
        private byte[] input = EmptyBytes.hmj, output = EmptyBytes.hmj, detachedSignature = EmptyBytes.hmj;
        private string hashAlgorithm = "sha256", primarySetting = "", secondarySetting = "";
        private bool autoSelectDsaHash = true, armor, detached, allowSignatureOnly, flagY;
        private int logLevel = 1;

        // new PgpEngine(owner, syncRoot): the owner the identities are told to
        public PgpEngine(object owner, object syncRoot) {
            sink = owner as IEdiLogSink;
        }

        // SetSecurityLevel's im(level): the log level (GisbSender's Get/SetLogLevel)
        public void im(int level) { logLevel = level; }

        // ConfigureEngine's LJ(): back to the defaults, no keys, no data
        public void LJ() {
            recipientKeys.Clear(); keys.Clear(); signerKeys.Clear();
            input = output = detachedSignature = EmptyBytes.hmj;
            hashAlgorithm = "sha256"; primarySetting = secondarySetting = "";
            autoSelectDsaHash = true; armor = detached = allowSignatureOnly = flagY = false;
        }

        // Qj("AutoSelectDSASignatureHashAlgorithm=..."), Qj("DetachedSignatureData=<hex>"): a setting written, or read when no value
        public string Qj(string setting) {
            SettingRequest option = new SettingRequest(setting);
            if (option.a("AutoSelectDSASignatureHashAlgorithm")) {
                if (option.S()) return autoSelectDsaHash.ToString();
                autoSelectDsaHash = option.b();
                return "";
            }
            if (option.a("DetachedSignatureData")) {
                if (option.S()) return StringUtil2.xd(detachedSignature);
                detachedSignature = Convert.FromHexString(option.p().Trim());
                return "";
            }
            throw new EdiException(202, "Unknown config property name \"" + setting + "\".");
        }

        // the recipient keys (encryption)
        public ArrayList Ln() { return recipientKeys; }
        // the keys (signing)
        public ArrayList Li() { return keys; }
        // the signer keys (verification)
        public ArrayList LC() { return signerKeys; }

        // ConfigureEngine's Y(true), always true: what it sets no caller or twin tells; kept, read by nothing here
        public void Y(bool value) { flagY = value; }
        // SetAllowSignatureOnly's a(value): a signed, unencrypted message accepted on decryption; kept (no decryption is called)
        public void a(bool value) { allowSignatureOnly = value; }
        // SetUseAsciiArmor's o(value): the output ASCII-armored (RFC 4880 6.2)
        public void o(bool value) { armor = value; }
        // ComputeSignature's and VerifyDetachedSignature's q(true): the signature detached from the data
        public void q(bool value) { detached = value; }
        // ConfigureEngine's U(primarySetting) and E(secondarySetting), skipped when empty and never set: what they set no
        // caller or twin tells; kept, read by nothing here
        public void U(string value) { primarySetting = value ?? ""; }
        public void E(string value) { secondarySetting = value ?? ""; }
        // ConfigureEngine's iH(hash): the signature's hash algorithm
        public void iH(string value) { hashAlgorithm = value ?? ""; }
        // iU(data): the input
        public void iU(byte[] data) { input = data ?? EmptyBytes.hmj; }
        // La(): the output of the last operation
        public byte[] La() { return output; }

        // EncryptMessage's LM(): signed and encrypted
        public void LM() { output = Write(true, true); }
        // EncryptMessage's Lw(): encrypted
        public void Lw() { output = Write(false, true); }
        // ComputeSignature's Lh(): signed (detached: the signature packet alone)
        public void Lh() { output = Write(true, false); }

        private static HashAlgorithmTag Hash(string name) {
            switch (name.ToLowerInvariant().Replace("-", "")) {
                case "sha1": return HashAlgorithmTag.Sha1;
                case "md5": return HashAlgorithmTag.MD5;
                case "sha224": return HashAlgorithmTag.Sha224;
                case "sha256": case "": return HashAlgorithmTag.Sha256;
                case "sha384": return HashAlgorithmTag.Sha384;
                case "sha512": return HashAlgorithmTag.Sha512;
                case "ripemd160": return HashAlgorithmTag.RipeMD160;
            }
            throw new EdiException(202, "Unknown hash algorithm \"" + name + "\".");
        }

        private PgpSignatureGenerator Signer(out PgpSecretKey secret) {
            secret = null;
            foreach (PgpKeyReference reference in keys) if (secret == null) secret = reference.SigningKey();
            if (secret == null) throw new EdiException(301, "No signing key found.");
            HashAlgorithmTag hash = Hash(hashAlgorithm);
            // AutoSelectDSASignatureHashAlgorithm: a DSA key whose q is longer than the hash takes SHA-224 or SHA-256 (FIPS 186-3)
            if (autoSelectDsaHash && secret.PublicKey.PublicKeyPacket.Key is DsaPublicBcpgKey dsa) {
                int bits = dsa.Q.BitLength;
                if (bits > 160 && (hash == HashAlgorithmTag.Sha1 || hash == HashAlgorithmTag.MD5 || hash == HashAlgorithmTag.RipeMD160 || bits > 224 && hash == HashAlgorithmTag.Sha224)) {
                    hash = bits > 224 ? HashAlgorithmTag.Sha256 : HashAlgorithmTag.Sha224;
                }
            }
            PgpSignatureGenerator generator = new PgpSignatureGenerator(secret.PublicKey.Algorithm, hash);
            generator.InitSign(PgpSignature.BinaryDocument, secret.ExtractPrivateKey(new char[0]));
            return generator;
        }

        // the input as an OpenPGP message: encrypted for the recipient keys and/or signed (RFC 4880 11.3), or a detached signature
        private byte[] Write(bool sign, bool encrypt) {
            MemoryStream result = new MemoryStream();
            Stream target = armor ? new ArmoredOutputStream(result) : (Stream)result;
            PgpSecretKey secret = null;
            PgpSignatureGenerator signer = sign ? Signer(out secret) : null;
            if (sign && detached && !encrypt) {
                signer.Update(input);
                signer.Generate().Encode(target);
            } else {
                Stream body = target;
                PgpEncryptedDataGenerator encryption = null;
                if (encrypt) {
                    // AES-256, OpenPgpUtil's default cipher (PgpPlaceholders.t[0]), with the MDC packet (RFC 4880 5.13)
                    encryption = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes256, true, new Org.BouncyCastle.Security.SecureRandom());
                    int count = 0;
                    foreach (PgpKeyReference reference in recipientKeys) {
                        foreach (PgpPublicKey key in reference.PublicKeys()) {
                            if (key.IsEncryptionKey) { encryption.AddMethod(key); count++; }
                        }
                    }
                    if (count == 0) throw new EdiException(301, "No recipient key found.");
                    body = encryption.Open(target, new byte[1 << 16]);
                }
                if (signer != null) signer.GenerateOnePassVersion(false).Encode(body);
                PgpLiteralDataGenerator literal = new PgpLiteralDataGenerator();
                using (Stream data = literal.Open(body, PgpLiteralData.Binary, "", input.Length, DateTime.UtcNow)) {
                    data.Write(input, 0, input.Length);
                }
                if (signer != null) {
                    signer.Update(input);
                    signer.Generate().Encode(body);
                }
                encryption?.Close();
            }
            if (armor) target.Dispose();
            return result.ToArray();
        }

        // VerifyDetachedSignature's Xf(): the detached signature (DetachedSignatureData) checked over the input with the
        // signer keys; the signer's identity goes to the owner first (which may fill in the signer key's user id)
        public void Xf() {
            if (detachedSignature.Length == 0) throw new EdiException(301, "No detached signature data.");
            PgpObjectFactory factory = new PgpObjectFactory(PgpUtilities.GetDecoderStream(new MemoryStream(detachedSignature)));
            PgpObject item = factory.NextPgpObject();
            if (item is PgpCompressedData compressed) item = new PgpObjectFactory(compressed.GetDataStream()).NextPgpObject();
            if (!(item is PgpSignatureList signatures) || signatures.Count == 0) throw new EdiException(301, "The data holds no signature.");
            for (int k = 0; k < signatures.Count; k++) {
                PgpSignature signature = signatures[k];
                sink?.OnVerifierIdentity("", signature.KeyId.ToString("X16"), signature.HashAlgorithm.ToString());
                PgpPublicKey found = null;
                foreach (PgpKeyReference reference in signerKeys) {
                    foreach (PgpPublicKey key in reference.PublicKeys()) if (key.KeyId == signature.KeyId) found = key;
                }
                if (found == null) throw new EdiException(301, "No signer key for key id " + signature.KeyId.ToString("X16") + ".");
                signature.InitVerify(found);
                signature.Update(input);
                if (!signature.Verify()) throw new EdiException(301, "The signature does not match the data.");
            }
            output = input;
        }
    }

    // RnifMessageFacade's host: its error events (RnifMessageFacade.yv) arrive at rF
    internal class EventHost {
        // RnifMessageFacade.yv(code, message)'s target
        public virtual void rF(int code, string message) { }
    }
}
