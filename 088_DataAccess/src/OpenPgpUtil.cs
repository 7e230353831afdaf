/*
 * Static helpers for an OpenPGP implementation. They turn OpenPGP algorithm, packet, signature and
 * subpacket codes into names and back, create hashes and ciphers through CryptoService under a
 * FIPS switch, build and check DSA, EC and RSA signatures, and handle paths, key files and line
 * endings. State shared by every caller sits in static fields: the version text, three byte
 * buffers that are seeded from PgpPlaceholders when found empty on read, and the fipsMode and
 * legacyAesMode switches, which CreateHash and CreateSymmetricCipher read on each call. Hashing
 * runs in this order: CreateHash or CloneHash, then FeedData or FeedRange, then FinishHash, then
 * CopyResult or CopyResultToArray.
 */
namespace DataAccess
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal sealed partial class OpenPgpUtil
    {
        /// <summary>
        /// Character that NormalizeDirectory appends when a directory string ends in neither a
        /// backslash nor a slash; it is set once, when the class is initialised.
        /// </summary>
        private static char pathSeparator = TempFile.PE();
        /// <summary>
        /// Matches a user ID with three parts: a leading part with no parentheses or angle
        /// brackets, then an optional whitespace-led parenthesised part, then an optional
        /// whitespace-led part in angle brackets that holds exactly one '@' with text on both
        /// sides.
        /// </summary>
        private static PatternMatcher userIdPattern = new PatternMatcher(@"^([^\(\)<>]{1,})(\s+\([^\(\)]+\))?(\s+<[^<>@]+@[^<>@]+>)?$");
        /// <summary>
        /// Read by CreateSymmetricCipher: when true, AES codes 7, 8 and 9 pass legacy flag 1 to
        /// InitializeSymmetric. It changes only through SetLegacyAesMode and affects every caller
        /// in the process.
        /// </summary>
        private static bool legacyAesMode = false;
        private static ByteBuffer2 versionText = new ByteBuffer2();
        /// <summary>
        /// Static buffer shared across the process. GetPublicKeyData seeds it from
        /// GetPublicKeyTemplate when its k() is zero or less, and AppendPublicKeyData adds caller
        /// bytes to it.
        /// </summary>
        private static ByteBuffer2 publicKeyData = new ByteBuffer2();
        /// <summary>
        /// Counterpart of publicKeyData for the private-key template, filled by GetPrivateKeyData
        /// and AppendPrivateKeyData under the same rules.
        /// </summary>
        private static ByteBuffer2 privateKeyData = new ByteBuffer2();
        /// <summary>
        /// Seeded by GetSecretData with the first 4 bytes of PgpPlaceholders.y when its k() is zero
        /// or less; AppendSecretData adds to it.
        /// </summary>
        private static ByteBuffer2 secretData = new ByteBuffer2();
        /// <summary>
        /// When true, or when EmptyBytes.hmp is true, CreateHash accepts only hash codes 2, 8, 9,
        /// 10 and 11, and CreateSymmetricCipher accepts only cipher codes 2, 7, 8 and 9.
        /// </summary>
        private static bool fipsMode = false;
        /// <summary>
        /// TrimBuffer keeps at most twice this value; with the default of 4 the limit is 8.
        /// </summary>
        public static int TrimFactor = 4;
        public static int[] Crc24Table = new int[] {
            0, 8801531, 9098509, 825846, 9692897, 1419802, 1651692, 10452759, 10584377, 2608578, 2839604, 11344079,
            3303384, 11807523, 12104405, 4128302, 12930697, 4391538, 5217156, 13227903, 5679208, 13690003, 14450021, 5910942,
            6606768, 14844747, 15604413, 6837830, 16197969, 7431594, 8256604, 16494759, 840169, 9084178, 8783076, 18463,
            10434312, 1670131, 1434117, 9678590, 11358416, 2825259, 2590173, 10602790, 4109873, 12122826, 11821884, 3289031,
            13213536, 5231515, 4409965, 12912278, 5929345, 14431610, 13675660, 5693559, 6823513, 15618722, 14863188, 6588335,
            16513208, 8238147, 7417269, 16212302, 1680338, 10481449, 9664223, 1391140, 9061683, 788936, 36926, 8838341,
            12067563, 4091408, 3340262, 11844381, 2868234, 11372785, 10555655, 2579964, 14478683, 5939616, 5650518, 13661357,
            5180346, 13190977, 12967607, 4428364, 8219746, 16457881, 16234863, 7468436, 15633027, 6866552, 6578062, 14816117,
            1405499, 9649856, 10463030, 1698765, 8819930, 55329, 803287, 9047340, 11858690, 3325945, 4072975, 12086004,
            2561507, 10574104, 11387118, 2853909, 13647026, 5664841, 5958079, 14460228, 4446803, 12949160, 13176670, 5194661,
            7454091, 16249200, 16476294, 8201341, 14834538, 6559633, 6852199, 15647388, 3360676, 11864927, 12161705, 4185682,
            10527045, 2551230, 2782280, 11286707, 9619101, 1346150, 1577872, 10379115, 73852, 8875143, 9172337, 899466,
            16124205, 7357910, 8182816, 16421083, 6680524, 14918455, 15678145, 6911546, 5736468, 13747439, 14507289, 5968354,
            12873461, 4334094, 5159928, 13170435, 4167245, 12180150, 11879232, 3346363, 11301036, 2767959, 2532769, 10545498,
            10360692, 1596303, 1360505, 9604738, 913813, 9157998, 8856728, 92259, 16439492, 8164415, 7343561, 16138546,
            6897189, 15692510, 14936872, 6662099, 5986813, 14488838, 13733104, 5750795, 13156124, 5174247, 4352529, 12855018,
            2810998, 11315341, 10498427, 2522496, 12124823, 4148844, 3397530, 11901793, 9135439, 862644, 110658, 8912057,
            1606574, 10407765, 9590435, 1317464, 15706879, 6940164, 6651890, 14889737, 8145950, 16384229, 16161043, 7394792,
            5123014, 13133629, 12910283, 4370992, 14535975, 5997020, 5707818, 13718737, 2504095, 10516836, 11329682, 2796649,
            11916158, 3383173, 4130419, 12143240, 8893606, 129117, 876971, 9121104, 1331783, 9576124, 10389322, 1625009,
            14908182, 6633453, 6925851, 15721184, 7380471, 16175372, 16402682, 8127489, 4389423, 12891860, 13119266, 5137369,
            13704398, 5722165, 6015427, 14517560
        };

        /// <summary>
        /// Sets the default version label before any member runs; SetVersionText later passes a new
        /// value through the same M call.
        /// </summary>
        static OpenPgpUtil()
        {
            versionText.M("IPWorks OpenPGP 2022");
        }

        public static string GetVersion() =>
            versionText.f();

        public static void SetVersionText(string version)
        {
            versionText.M(version);
        }

        /// <summary>
        /// The default is applied lazily. The template goes in only when k() is zero or less, so
        /// bytes that AppendPublicKeyData added first are kept. The hmp check then runs on every
        /// call, not only the first, and can add 4 bytes of PgpPlaceholders.p when uR matches
        /// PgpPlaceholders.t.
        /// </summary>
        public static byte[] GetPublicKeyData()
        {
            if (publicKeyData.k() <= 0)
            {
                publicKeyData.b(GetPublicKeyTemplate());
            }
            // GetPublicKeyTemplate chooses PgpPlaceholders.p when hmp is set. This step covers a
            // buffer seeded from t, whether before hmp was set or through appended data, so that
            // it also gets p bytes.
            if (EmptyBytes.hmp && publicKeyData.uR(PgpPlaceholders.t))
            {
                publicKeyData.a(PgpPlaceholders.p, 4);
            }
            return publicKeyData.M();
        }

        /// <summary>
        /// Calls GetPublicKeyData first so that the empty-buffer and hmp branches run before k() is
        /// read. Reading k() directly could report zero for a buffer that was never seeded.
        /// </summary>
        public static int GetPublicKeyLength()
        {
            GetPublicKeyData();
            return publicKeyData.k();
        }

        public static void AppendPublicKeyData(byte[] data, int length)
        {
            publicKeyData.a(data, length);
        }

        /// <summary>
        /// The EmptyBytes.hmp switch decides which of the two placeholder arrays is used.
        /// ParseSymmetricAlgorithm takes its default code from byte 0 of this result.
        /// </summary>
        public static byte[] GetPublicKeyTemplate() =>
            (EmptyBytes.hmp ? PgpPlaceholders.p : PgpPlaceholders.t);

        /// <summary>
        /// Mirrors GetPublicKeyData for the private buffer, with PgpPlaceholders.K and i taking the
        /// places of t and p.
        /// </summary>
        public static byte[] GetPrivateKeyData()
        {
            if (privateKeyData.k() <= 0)
            {
                privateKeyData.b(GetPrivateKeyTemplate());
            }
            if (EmptyBytes.hmp && privateKeyData.uR(PgpPlaceholders.K))
            {
                privateKeyData.a(PgpPlaceholders.i, 4);
            }
            return privateKeyData.M();
        }

        /// <summary>
        /// Calls GetPrivateKeyData first for the same reason as GetPublicKeyLength: the
        /// empty-buffer seeding must run before k() is read.
        /// </summary>
        public static int GetPrivateKeyLength()
        {
            GetPrivateKeyData();
            return privateKeyData.k();
        }

        public static void AppendPrivateKeyData(byte[] data, int length)
        {
            privateKeyData.a(data, length);
        }

        /// <summary>
        /// ParseHashAlgorithm takes its default hash code from byte 0 of this result, so the hmp
        /// switch also changes that default.
        /// </summary>
        public static byte[] GetPrivateKeyTemplate() =>
            (EmptyBytes.hmp ? PgpPlaceholders.i : PgpPlaceholders.K);

        /// <summary>
        /// Unlike the two key buffers, this one has no hmp variant. It is seeded only while its k()
        /// is zero or less, and only with 4 bytes of PgpPlaceholders.y.
        /// </summary>
        public static byte[] GetSecretData()
        {
            if (secretData.k() <= 0)
            {
                secretData.a(PgpPlaceholders.y, 4);
            }
            return secretData.M();
        }

        public static int GetSecretLength()
        {
            GetSecretData();
            return secretData.k();
        }

        public static void AppendSecretData(byte[] data, int length)
        {
            secretData.a(data, length);
        }

        public static bool IsFipsMode() =>
            fipsMode;

        public static void SetFipsMode(bool enabled)
        {
            fipsMode = enabled;
        }

        public static bool IsLegacyAesMode() =>
            legacyAesMode;

        public static void SetLegacyAesMode(bool enabled)
        {
            legacyAesMode = enabled;
        }

        /// <summary>
        /// Limits the buffer to TrimFactor * 2. With the default factor 4 and a buffer whose k() is
        /// 12, qR is called with 12 - 8 = 4. A buffer at or under 8 is left alone.
        /// </summary>
        public static void TrimBuffer(ByteBuffer2 buffer)
        {
            int maxLength = TrimFactor * 2;
            if (buffer.k() > maxLength)
            {
                buffer.qR(buffer.k() - maxLength);
            }
        }

        /// <summary>
        /// 0x15180 is 86400, the seconds in one day, so 2 days gives 172800. The product is formed
        /// in int before the cast, so any days value above 24855 overflows int. Negative days also
        /// wrap on the cast to uint.
        /// </summary>
        public static uint DaysToSeconds(int days) =>
            ((uint)(days * 0x15180));

        /// <summary>
        /// Feeds bytes 0 to length-1 by calling FeedRange with end = length; a length of zero or
        /// less adds nothing.
        /// </summary>
        public static void FeedData(CryptoService hash, byte[] data, int length)
        {
            FeedRange(hash, data, 0, length);
        }

        /// <summary>
        /// start is inclusive and end exclusive, so AppendHashDataRange receives count end - start.
        /// A null hash, null data, or end &lt;= start makes the call a silent no-op. The false
        /// final argument keeps the hash open for more input.
        /// </summary>
        public static void FeedRange(CryptoService hash, byte[] data, int start, int end)
        {
            if (((hash != null) && (data != null)) && (end > start))
            {
                hash.AppendHashDataRange(data, start, end - start, false);
            }
        }

        /// <summary>
        /// The only helper that passes true as the last argument of AppendHashDataRange, which
        /// closes the input. Null data becomes EmptyBytes.hmj with length 0, so a hash can be
        /// finished with no trailing bytes. A null hash does nothing.
        /// </summary>
        public static void FinishHash(CryptoService hash, byte[] data, int length)
        {
            if (hash != null)
            {
                if (data == null)
                {
                    data = EmptyBytes.hmj;
                    length = 0;
                }
                hash.AppendHashDataRange(data, 0, length, true);
            }
        }

        /// <summary>
        /// Reads GetHashValue with no null check, so a null hash throws here. Call it after
        /// FinishHash.
        /// </summary>
        public static void CopyResult(CryptoService hash, ByteBuffer2 output)
        {
            output.q(hash.GetHashValue());
        }

        public static void CopyResultToArray(CryptoService hash, DigestState output)
        {
            output.Pt(hash.GetHashValue());
        }

        /// <summary>
        /// Under fipsMode or hmp, codes other than 2, 8, 9, 10 and 11 throw EdiException 0x7e
        /// before any provider is built; for example, MD5 (1) fails with "MD5 is not a FIPS
        /// compliant algorithm.". The provider is then chosen by name through GetHashAlgorithmName,
        /// with 1 passed when hmp is set and 0 otherwise. A CryptographicException from setup is
        /// rethrown wrapped in EdiException.
        /// </summary>
        public static CryptoService CreateHash(int algorithm)
        {
            if ((fipsMode || EmptyBytes.hmp) && (((algorithm != 2) && (algorithm != 8)) && ((algorithm != 9) && (algorithm != 10)) && (algorithm != 11)))
            {
                ByteBuffer2 message = new ByteBuffer2();
                message.M(GetHashAlgorithmName(algorithm));
                message.x(" is not a FIPS compliant algorithm.");
                throw new EdiException(0x7e, message.f());
            }
            try
            {
                CryptoService hash = new CryptoService();
                hash.InitializeHashProvider(GetHashAlgorithmName(algorithm), EmptyBytes.hmp ? 1 : 0);
                return hash;
            }
            catch (CryptographicException exception)
            {
                throw new EdiException(exception);
            }
        }

        /// <summary>
        /// Catches any exception, including the NullReferenceException raised for a null hash, and
        /// rethrows it as EdiException.
        /// </summary>
        public static CryptoService CloneHash(CryptoService hash)
        {
            try
            {
                return hash.Clone();
            }
            catch (Exception exception)
            {
                throw new EdiException(exception);
            }
        }

        /// <summary>
        /// Returns false for unknown key types and for any CryptographicException raised during
        /// verification. It throws EdiException 0x86 for ElGamal keys and 0x78 when the hash is
        /// shorter than the DSA Q or the EC size needs. Each key type goes to its own CryptoService
        /// initialiser: DSAParameters, SshKeyBlob or RSAParameters.
        /// </summary>
        public static bool VerifySignature(object key, byte[] r, int rLength, byte[] s, int sLength, byte[] hash, int hashLength, string hashName)
        {
            bool result;
            // The r then s added here are what the RSA branch passes on unchanged; the DSA and EC
            // branches call l() and build their own padded form.
            ByteBuffer2 signature = new ByteBuffer2();
            signature.n(r, rLength);
            signature.n(s, sLength);
            if (key is ElGamalKey)
            {
                throw new EdiException(0x86, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
            }
            if (key is DSAParameters)
            {
                DSAParameters parameters = (DSAParameters)key;
                // Q.Length is in bytes. A 20-byte Q needs a hash of at least 20 bytes, and the
                // message reports 160 bits.
                if (parameters.Q.Length > hashLength)
                {
                    throw new EdiException(0x78, "Incorrect hash size for DSA.  Requires a " + (parameters.Q.Length * 8) + " bit or larger hash.");
                }
                // A longer hash is cut to Q's length: with a 32-byte hash and a 20-byte Q,
                // hashLength becomes 20 and StringUtil2.a is applied to bytes 0 to 19.
                // CreateSignature applies the same cut, so both sides work on the same digest.
                if (parameters.Q.Length < hashLength)
                {
                    hashLength = parameters.Q.Length;
                    hash = StringUtil2.a(hash, 0, hashLength);
                }
                signature.l();
                // Each loop calls V('\0') while rLength + k() is below hashLength. With hashLength
                // 20 and a 19-byte r, it calls V once and then appends r. s is then handled the
                // same way against 40, so r and s end up in fixed positions.
                while ((rLength + signature.k()) < hashLength)
                {
                    signature.V('\0');
                }
                signature.n(r, rLength);
                while ((sLength + signature.k()) < (hashLength * 2))
                {
                    signature.V('\0');
                }
                signature.n(s, sLength);
                try
                {
                    CryptoService verifier = new CryptoService();
                    verifier.InitializeDsa(parameters);
                    result = verifier.DsaVerify(signature.M(), hash, hashName);
                }
                catch (CryptographicException)
                {
                    result = false;
                }
                return result;
            }
            if (key is SshKeyBlob)
            {
                SshKeyBlob eccKey = (SshKeyBlob)key;
                // GetEccCurveBits accepts only curves 0, 1, 2, 3 and 10 and throws EdiException
                // 0x90 for the rest. A 384-bit curve (code 1) needs a hash of at least 48 bytes.
                if ((GetEccCurveBits(eccKey.bmw) / 8) > hashLength)
                {
                    throw new EdiException(0x78, "Incorrect hash size for ECDSA.  Requires a " + ((GetEccCurveBits(eccKey.bmw) / 8) * 8) + " bit or larger hash.");
                }
                signature.l();
                // eccKey.x() sets the width used to pad r and s here, in place of hashLength as in
                // the DSA branch; the padding loops work the same way.
                int componentLength = eccKey.x();
                while ((rLength + signature.k()) < componentLength)
                {
                    signature.V('\0');
                }
                signature.n(r, rLength);
                while ((sLength + signature.k()) < (componentLength * 2))
                {
                    signature.V('\0');
                }
                signature.n(s, sLength);
                try
                {
                    CryptoService verifier = new CryptoService();
                    verifier.InitializeEdDsa(eccKey);
                    bool verified = false;
                    // CC() picks the message form of verification, EdDsaVerifyMessage, over
                    // EdDsaVerify; CreateSignature makes the same choice, so both sides must see
                    // the same CC() value.
                    if (eccKey.CC())
                    {
                        verified = verifier.EdDsaVerifyMessage(hash, signature.M());
                    }
                    else
                    {
                        verified = verifier.EdDsaVerify(hash, signature.M());
                    }
                    return verified;
                }
                catch (CryptographicException)
                {
                    return false;
                }
            }
            // Any key object that is not one of the handled types is reported as a failed
            // verification, not as an error; CreateSignature throws for the same case.
            if (!(key is RSAParameters))
            {
                return false;
            }
            RSAParameters rSAParameters = (RSAParameters)key;
            try
            {
                CryptoService verifier = new CryptoService();
                verifier.InitializeRsa(rSAParameters);
                result = verifier.RsaVerifyHash(signature.M(), hash, hashName);
            }
            catch (CryptographicException)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Mirrors VerifySignature's type dispatch and hash-size rules and writes the signature
        /// bytes from CryptoService to output through q. It throws EdiException 0x86 for ElGamal
        /// and for unknown key types, and 0x78 for a short hash. CryptographicExceptions from
        /// signing are not caught here.
        /// </summary>
        public static void CreateSignature(object key, byte[] hash, int hashLength, string hashName, ByteBuffer2 output)
        {
            if (key is ElGamalKey)
            {
                throw new EdiException(0x86, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
            }
            if (key is DSAParameters)
            {
                DSAParameters parameters = (DSAParameters)key;
                if (parameters.Q.Length > hashLength)
                {
                    ByteBuffer2 message = new ByteBuffer2();
                    message.M("Incorrect hash size for DSA.  Requires a ");
                    message.R(parameters.Q.Length * 8);
                    message.x(" bit or larger hash.");
                    throw new EdiException(0x78, message.f());
                }
                if (parameters.Q.Length < hashLength)
                {
                    // Cuts the hash to the first Q.Length bytes, as VerifySignature does, so
                    // signing and checking see the same digest.
                    hash = StringUtil2.a(hash, 0, parameters.Q.Length);
                    hashLength = parameters.Q.Length;
                }
                CryptoService signer = new CryptoService();
                signer.InitializeDsa(parameters);
                output.q(signer.DsaSignHash(hash, hashName));
            }
            else if (key is SshKeyBlob)
            {
                SshKeyBlob eccKey = (SshKeyBlob)key;
                int requiredLength = GetEccCurveBits(eccKey.bmw) / 8;
                if (requiredLength > hashLength)
                {
                    ByteBuffer2 message = new ByteBuffer2();
                    // The size error is built through l with a %d placeholder and the bit count
                    // requiredLength * 8; for curve code 2 that is 512.
                    message.l("Incorrect hash size for ECDSA.  Requires a %d bit or larger hash.", new object[] { requiredLength * 8 });
                    throw new EdiException(0x78, message.f());
                }
                // The hash is shortened to the curve's byte size only when CC() is false. When
                // CC() is true it is passed whole to EdDsaSignMessage.
                if (!eccKey.CC() && (requiredLength < hashLength))
                {
                    hash = StringUtil2.a(hash, 0, requiredLength);
                    hashLength = requiredLength;
                }
                CryptoService signer = new CryptoService();
                signer.InitializeEdDsa(eccKey);
                if (eccKey.CC())
                {
                    output.q(signer.EdDsaSignMessage(hash));
                }
                else
                {
                    output.q(signer.EdDsaSign(hash));
                }
            }
            else
            {
                if (!(key is RSAParameters))
                {
                    throw new EdiException(0x86, "Unsupported asymmetric algorithm.");
                }
                RSAParameters rSAParameters = (RSAParameters)key;
                CryptoService signer = new CryptoService();
                signer.InitializeRsa(rSAParameters);
                output.q(signer.RsaSignHash(hash, hashName));
            }
        }

        /// <summary>
        /// Only DSA (0x11), ECDSA (0x13) and EdDSA (0x16) keys are checked against minBits; other
        /// key types, and names that fail to parse, get the requested hash back unchanged.
        /// </summary>
        public static byte SelectHashAlgorithm(string publicKeyAlgorithm, int minBits, byte hashAlgorithm)
        {
            // If ParsePublicKeyAlgorithm throws, the code stays 1 (RSA), so an unknown name falls
            // through to returning hashAlgorithm.
            byte algorithm = 1;
            try
            {
                algorithm = ParsePublicKeyAlgorithm(publicKeyAlgorithm);
            }
            catch (EdiException)
            {
            }
            switch (algorithm)
            {
                case 0x11:
                case 0x13:
                case 0x16:
                    // The requested hash wins if it is large enough. If not, candidates are tried
                    // in the order SHA1 (160), SHA224 (224), SHA256 (256), SHA384 (384), SHA512
                    // (512). With minBits 256 and SHA1 requested, 2 and 11 fall short and 8 is
                    // returned. A requested code unknown to GetHashDigestBits throws EdiException
                    // 0x7e here.
                    if (GetHashDigestBits(hashAlgorithm) >= minBits)
                    {
                        return hashAlgorithm;
                    }
                    if (GetHashDigestBits(2) >= minBits)
                    {
                        return 2;
                    }
                    if (GetHashDigestBits(11) >= minBits)
                    {
                        return 11;
                    }
                    if (GetHashDigestBits(8) >= minBits)
                    {
                        return 8;
                    }
                    if (GetHashDigestBits(9) >= minBits)
                    {
                        return 9;
                    }
                    if (GetHashDigestBits(10) >= minBits)
                    {
                        return 10;
                    }
                    break;
            }
            // Reached when even SHA512's 512 bits are below minBits; the caller's choice is
            // returned as is.
            return hashAlgorithm;
        }

        /// <summary>
        /// Under fipsMode or hmp, only TripleDES (2) and AES codes 7, 8 and 9 pass; others throw
        /// EdiException 0x7d naming the algorithm. The cipher name comes from GetCipherName, which
        /// maps all three AES codes to "AES". A CryptographicException during setup is rethrown as
        /// EdiException.
        /// </summary>
        public static CryptoService CreateSymmetricCipher(int algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding)
        {
            if ((fipsMode || EmptyBytes.hmp) && (((algorithm != 7) && (algorithm != 9)) && ((algorithm != 8) && (algorithm != 2))))
            {
                ByteBuffer2 message = new ByteBuffer2();
                message.M(GetSymmetricAlgorithmName(algorithm));
                message.x(" is not a FIPS compliant algorithm.");
                throw new EdiException(0x7d, message.f());
            }
            try
            {
                CryptoService cipher = new CryptoService();
                int legacyFlag = 0;
                // The legacy flag is 1 only when legacyAesMode is on and the code is one of the
                // AES variants. Every other cipher gets 0 even when the mode is on.
                if (legacyAesMode && (((algorithm == 7) || (algorithm == 8)) || (algorithm == 9)))
                {
                    legacyFlag = 1;
                }
                cipher.InitializeSymmetric(GetCipherName(algorithm), key, iv, encrypt, mode, padding, legacyFlag, "");
                return cipher;
            }
            catch (CryptographicException exception)
            {
                throw new EdiException(exception);
            }
        }

        /// <summary>
        /// All AES variants resolve to the same name and so to the same block size. An unknown code
        /// passes GetCipherName's fallback text to CryptoService.
        /// </summary>
        public static int GetSymmetricBlockSize(int algorithm) =>
            CryptoService.GetSymmetricBlockSize(GetCipherName(algorithm));

        public static byte[] ExportEcPoint(BigNumber value) =>
            CryptoFactory.LX(value);

        public static void AppendRandomBytesArray(DigestState output, int count)
        {
            output.Pt(CryptoService.GenerateRandomBytes(count));
        }

        public static void AppendRandomBytes(ByteBuffer2 output, int count)
        {
            output.q(CryptoService.GenerateRandomBytes(count));
        }

        /// <summary>
        /// Needs 0x40 as the first byte; any other first byte throws EdiException 0x6d. An empty
        /// array throws IndexOutOfRangeException. A 33-byte prefixed point yields the 32 bytes
        /// after the prefix through StringUtil2.a.
        /// </summary>
        public static byte[] StripEdPointPrefix(byte[] point)
        {
            if (point[0] != 0x40)
            {
                throw new EdiException(0x6d, "Unsupported EdDSA point format.");
            }
            return StringUtil2.a(point, 1, point.Length - 1);
        }

        /// <summary>
        /// Builds a new array one byte longer, with 0x40 at index 0 and the input copied to index 1
        /// and on; a 32-byte point becomes 33 bytes, the form StripEdPointPrefix accepts.
        /// </summary>
        public static byte[] AddEdPointPrefix(byte[] point)
        {
            byte[] prefixed = new byte[point.Length + 1];
            prefixed[0] = 0x40;
            ArrayUtil.C(point, 0, prefixed, 1, point.Length);
            return prefixed;
        }

        public static long GetUnixTimestamp() =>
            ToTimestamp(DateFormatter.U());

        /// <summary>
        /// Adds the bytes as unsigned values modulo 65536 and writes the sum high byte first. Bytes
        /// 0xFF and 0x02 give 0x0101, so 0x01 then 0x01 are passed to g. Null data or length zero
        /// writes two zero bytes.
        /// </summary>
        public static void AppendChecksum16(byte[] data, int length, ByteBuffer2 output)
        {
            int sum = 0;
            int index = 0;
            while ((data != null) && (index < length))
            {
                sum += data[index] & 0xff;
                sum %= 0x10000;
                index++;
            }
            output.g((byte)((sum & 0xff00) >> 8));
            output.g((byte)(sum & 0xff));
        }

        /// <summary>
        /// Timestamps pass through DateUtil and DateTime ticks in both directions: FromTimestamp
        /// hands DateUtil.Y(timestamp) to the DateTime(long) ticks constructor, and ToTimestamp
        /// applies DateUtil.V to the Ticks of date.q().
        /// </summary>
        private static DateFormatter FromTimestamp(long timestamp) =>
            new DateFormatter(new DateTime(DateUtil.Y(timestamp)));

        private static long ToTimestamp(DateFormatter date) =>
            DateUtil.V(date.q().Ticks);

        public static int SafeLength(byte[] data) =>
            ((data == null) ? 0 : data.Length);

        /// <summary>
        /// A tag byte with its top bit (0x80) clear is treated as invalid; OpenPGP packet headers
        /// always have that bit set.
        /// </summary>
        public static bool IsPacketTagInvalid(byte tag) =>
            ((tag & 0x80) == 0);

        /// <summary>
        /// Bit 6 selects the header layout. In the new format the tag is the low six bits, so 0xC2
        /// gives 2. In the old format it sits in bits 2 to 5, so 0x88 gives (0x88 &amp; 0x3C)
        /// &gt;&gt; 2 = 2.
        /// </summary>
        public static int GetPacketTagNumber(byte tag) =>
            (IsBitSet(tag, 6) ? (tag & 0x3f) : ((tag & 60) >> 2));

        /// <summary>
        /// Returns true for a null or empty directory. Otherwise the result is
        /// IsDirectoryPath(directory) alone; the other two parameters do not affect it.
        /// </summary>
        public static bool IsEmptyOrRootedPath(string directory, string fileName, string extra)
        {
            if (!IsNullOrEmpty(directory))
            {
                return IsDirectoryPath(directory);
            }
            return true;
        }

        /// <summary>
        /// Picks one of three outcomes. With an empty path it writes fileName. When the path passes
        /// IsDirectoryPath it writes fileName if that is rooted, and otherwise the directory joined
        /// to fileName. In all other cases it writes path unchanged and ignores fileName.
        /// </summary>
        public static void ResolvePath(string path, string fileName, ByteBuffer2 output)
        {
            if (IsNullOrEmpty(path))
            {
                output.M(fileName);
            }
            else if (IsDirectoryPath(path))
            {
                if (IsRootedPath(fileName))
                {
                    output.M(fileName);
                }
                else
                {
                    CombinePathParts(path, fileName, output);
                }
            }
            else
            {
                output.M(path);
            }
        }

        /// <summary>
        /// Empty input gives false. Otherwise the result is true when uq matches "\\" or "/", or
        /// when uo(':') returns 1, which covers drive-letter forms with the colon at index 1.
        /// </summary>
        public static bool IsRootedPath(string path)
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.M(path);
            if (buffer.k() == 0)
            {
                return false;
            }
            return ((buffer.uq("\\") || buffer.uq("/")) || (buffer.uo(':') == 1));
        }

        public static bool IsDirectoryPath(string path) =>
            new TempFile(path).Pt();

        public static bool IsFilePath(string path) =>
            new TempFile(path).w();

        /// <summary>
        /// File.Exists returns false, without throwing, for paths that are null, invalid or not
        /// found. An IOException from File.Delete, for example on a locked file, is not caught and
        /// reaches the caller.
        /// </summary>
        public static void DeleteFileIfExists(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Writes the directory and appends pathSeparator only when the result is not empty and ux
        /// matches neither "\\" nor "/". This way an existing trailing separator is not doubled and
        /// an empty directory gets none.
        /// </summary>
        public static void NormalizeDirectory(string directory, ByteBuffer2 output)
        {
            output.M(directory);
            if ((output.k() != 0) && (!output.ux("\\") && !output.ux("/")))
            {
                output.V(pathSeparator);
            }
        }

        /// <summary>
        /// Calls l() on output first and then NormalizeDirectory, so whatever output held before is
        /// not part of the joined path.
        /// </summary>
        public static void CombinePathParts(string directory, string fileName, ByteBuffer2 output)
        {
            output.l();
            NormalizeDirectory(directory, output);
            output.x(fileName);
        }

        /// <summary>
        /// Reads in 4096-byte blocks until rG returns zero or less. Any IOException while opening
        /// or reading becomes EdiException 0x73 with the text "Read key file error: " and the
        /// original message. IOExceptions while closing in the finally block are swallowed so that
        /// they do not replace that error.
        /// </summary>
        public static void ReadFileInto(string path, ByteBuffer2 output)
        {
            byte[] buffer = new byte[0x1000];
            FileReadStream2 stream = null;
            try
            {
                int count;
                stream = new FileReadStream2(path);
                while ((count = stream.rG(buffer)) > 0)
                {
                    output.n(buffer, count);
                }
            }
            catch (IOException exception)
            {
                throw new EdiException(0x73, "Read key file error: " + EdiException.J(exception));
            }
            finally
            {
                if (stream != null)
                {
                    try
                    {
                        stream.uZ();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        public static int GetStringLength(string text)
        {
            if (!IsNullOrEmpty(text))
            {
                return text.Length;
            }
            return 0;
        }

        /// <summary>
        /// Both loops repeat, so runs such as "\r\n\r\n" are stripped from the front through qR(1)
        /// and from the back through h(0, k() - 1), one character per pass. Spaces and tabs are
        /// left in place.
        /// </summary>
        public static void TrimLineEnds(ByteBuffer2 buffer)
        {
            while (buffer.uq("\r") || buffer.uq("\n"))
            {
                buffer.qR(1);
            }
            while (buffer.ux("\r") || buffer.ux("\n"))
            {
                buffer.h(0, buffer.k() - 1);
            }
        }

        /// <summary>
        /// Each byte is cast straight to a char. A line feed gets a carriage return before it
        /// unless the byte before it is already 13; one at index 0 always gets one. For example,
        /// "a\nb\r\nc" becomes "a\r\nb\r\nc".
        /// </summary>
        public static void ConvertToCrLf(byte[] data, int length, ByteBuffer2 output)
        {
            for (int i = 0; i < length; i++)
            {
                char ch = (char)data[i];
                if ((ch == '\n') && ((i == 0) || (data[i - 1] != 13)))
                {
                    output.V('\r');
                }
                output.V(ch);
            }
        }

        /// <summary>
        /// Passes the whole input with finalChunk true and no remainder, so trailing spaces on the
        /// last line are trimmed as well.
        /// </summary>
        public static void SplitLines(ByteBuffer2 input, ByteBuffer2 output)
        {
            SplitTextLines(input.M(), input.k(), true, output, null);
        }

        /// <summary>
        /// Strips trailing spaces and tabs from each line while keeping every CR and LF as it was;
        /// it can work across chunks through remainder. contentEnd marks one past the last
        /// non-blank byte seen, so for "ab \r\ncd" the first line writes "ab" and then '\r', and
        /// the '\n' is written alone. If finalChunk is false, "cd" is passed to remainder.b for the
        /// next call; with a null remainder that tail is not written anywhere.
        /// </summary>
        public static void SplitTextLines(byte[] data, int length, bool finalChunk, ByteBuffer2 output, ByteBuffer2 remainder)
        {
            int start = 0;
            int contentEnd = 0;
            byte[] chunk = null;
            // Bytes carried from the previous call go before the new chunk, so a line split
            // between calls is handled as one line. The new array is sized remainder.k() + length.
            if ((remainder != null) && (remainder.k() > 0))
            {
                chunk = new byte[length];
                ArrayUtil.C(data, 0, chunk, 0, length);
                length += remainder.k();
                data = new byte[length];
                ArrayUtil.C(remainder.M(), 0, data, 0, remainder.k());
                ArrayUtil.C(chunk, 0, data, remainder.k(), chunk.Length);
            }
            for (int i = 0; i < length; i++)
            {
                char ch = (char)data[i];
                if (ch == '\r' || ch == '\n')
                {
                    // contentEnd is not reset at each break, so a blank or whitespace-only line
                    // leaves contentEnd at or before start and adds nothing before its break
                    // character.
                    if (contentEnd > start)
                    {
                        chunk = new byte[contentEnd - start];
                        ArrayUtil.C(data, start, chunk, 0, chunk.Length);
                        output.q(chunk);
                    }
                    output.V(ch);
                    start = i + 1;
                }
                else if (((ch != ' ') && (ch != '\t')))
                {
                    contentEnd = i + 1;
                }
            }
            // All input ended on a break character, so nothing is carried over and l() is called
            // on remainder.
            if (start >= length)
            {
                if (remainder != null)
                {
                    remainder.l();
                }
            }
            else
            {
                chunk = new byte[length - start];
                ArrayUtil.C(data, start, chunk, 0, chunk.Length);
                // On the last chunk the tail has no break after it. Trailing 0x20 and 0x09 bytes
                // are dropped by scanning back from the end, and the rest is written through n; an
                // all-blank tail writes zero bytes.
                if (finalChunk)
                {
                    int end;
                    for (end = chunk.Length - 1; (end >= 0) && ((chunk[end] == 0x20) || (chunk[end] == 9)); end--)
                    {
                    }
                    output.n(chunk, end + 1);
                }
                else if (remainder != null)
                {
                    remainder.b(chunk);
                }
            }
        }

        public static bool IsNullOrEmpty(string text) =>
            (((text == null) || (text.Length <= 0)) ? true : false);

        /// <summary>
        /// Unknown codes give an empty message, so the result then starts with the single space
        /// before detail.
        /// </summary>
        public static string FormatErrorMessage(int code, string detail) =>
            (GetErrorMessage(code) + " " + detail);

        /// <summary>
        /// Codes not listed here, such as 0x78 or 0x86, which other methods throw with their own
        /// text, give an empty string.
        /// </summary>
        public static string GetErrorMessage(int code)
        {
            switch (code)
            {
                case 0x65:
                    return "Cannot decode ASCII Armor data.";

                case 0x66:
                    return "Unknown ASCII Armor data type.";

                case 0x67:
                    return "Checksum failed.";

                case 0x68:
                    return "Unknown ASCII Armor header.";

                case 0x69:
                    return "Cannot decode PGP Packet.";

                case 0x6a:
                    return "Cannot encode PGP Packet.";

                case 0x6b:
                    return "Unknown PGP Packet tag.";

                case 0x70:
                    return "Feature not supported.";

                case 0x71:
                    return "Secret data was not encrypted.";

                case 0x72:
                    return "Cannot find the key.";

                case 0x7a:
                    return "Invalid passphrase.";

                case 120:
                    return "Cannot create signature.";

                case 0x79:
                    return "Invalid UserId.";

                case 0x7b:
                    return "Data encryption failed.";

                case 130:
                    return "Cannot decrypt data.";

                case 0x6f:
                    return "Internal error.";

                case 0x80:
                    return "Invalid key usage.";

                case 0x81:
                    return "Component is busy.";

                case 0x83:
                    return "Data is not compressed.";

                case 0x8d:
                    return "No input data.";

                case 0x93:
                    return "Cannot decode kbx keyring.";
            }
            return "";
        }

        /// <summary>
        /// Allocates exactly size bytes and lets StringUtil2.J lay the value out in them before q
        /// adds them to output; the value is not range-checked against size.
        /// </summary>
        public static void AppendLongValue(ByteBuffer2 output, long value, int size)
        {
            byte[] bytes = new byte[size];
            StringUtil2.J(value, bytes, 0, size);
            output.q(bytes);
        }

        public static int ReadBigEndianInt(byte[] data, int offset, int length) =>
            StringUtil2.C(data, offset, length);

        public static void AppendSubArray(ByteBuffer2 output, byte[] data, int offset, int length)
        {
            output.x(StringUtil2.z(data, offset, length));
        }

        public static void AppendDecodedString(ByteBuffer2 output, string text)
        {
            output.q(StringUtil2.xW(text));
        }

        /// <summary>
        /// Path.GetFileName keeps the part after the last directory separator, so "dir/key.asc"
        /// gives "key.asc"; null gives null.
        /// </summary>
        public static void GetFileNameOf(string path, ByteBuffer2 output)
        {
            output.M(Path.GetFileName(path));
        }

        /// <summary>
        /// bit counts from the least significant bit, so IsBitSet(0x40, 6) is true.
        /// </summary>
        public static bool IsBitSet(byte value, int bit) =>
            ((value & (((int)1) << bit)) != 0);


        /// <summary>
        /// When the two are equal, second is returned, which holds the same value.
        /// </summary>
        public static int Min(int first, int second) =>
            ((first >= second) ? second : first);

        /// <summary>
        /// Key sizes in bits for the symmetric codes used by GetSymmetricAlgorithmName: IDEA,
        /// CAST5, Blowfish and AES128 give 128, TripleDES and AES192 give 192, AES256 and Twofish
        /// give 256. Plaintext (0) and unknown codes give 0.
        /// </summary>
        public static int GetSymmetricKeyBits(int algorithm)
        {
            switch (algorithm)
            {
                case 0:
                    return 0;

                case 1:
                    return 0x80;

                case 2:
                    return 0xc0;

                case 3:
                    return 0x80;

                case 4:
                    return 0x80;

                case 7:
                    return 0x80;

                case 8:
                    return 0xc0;

                case 9:
                    return 0x100;

                case 10:
                    return 0x100;
            }
            return 0;
        }

        /// <summary>
        /// A null array gives false, not an error; the scan stops at the first match.
        /// </summary>
        public static bool ContainsByte(byte[] data, byte value)
        {
            if (data == null)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only ASCII letters and digits count; accented letters and other Unicode digits give
        /// false.
        /// </summary>
        public static bool IsAlphanumeric(char ch)
        {
            if ((ch >= 'a') && (ch <= 'z'))
            {
                return true;
            }
            if ((ch >= 'A') && (ch <= 'Z'))
            {
                return true;
            }
            if ((ch >= '0') && (ch <= '9'))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the OID against each PgpPlaceholders entry in turn through StringUtil2.z and
        /// returns the first code that matches. Unmatched input gives -1, not an exception.
        /// </summary>
        public static int GetEccAlgorithmId(byte[] oid)
        {
            if (StringUtil2.z(PgpPlaceholders.D, oid))
            {
                return 0;
            }
            if (StringUtil2.z(PgpPlaceholders.S, oid))
            {
                return 1;
            }
            if (StringUtil2.z(PgpPlaceholders.V, oid))
            {
                return 2;
            }
            if (StringUtil2.z(PgpPlaceholders.R, oid))
            {
                return 3;
            }
            if (StringUtil2.z(PgpPlaceholders.a, oid))
            {
                return 5;
            }
            if (StringUtil2.z(PgpPlaceholders.G, oid))
            {
                return 10;
            }
            if (StringUtil2.z(PgpPlaceholders.N, oid))
            {
                return 14;
            }
            if (StringUtil2.z(PgpPlaceholders.e, oid))
            {
                return 0x10;
            }
            if (StringUtil2.z(PgpPlaceholders.J, oid))
            {
                return 0x11;
            }
            return -1;
        }

        /// <summary>
        /// Unlisted codes, including 4, throw EdiException 0x90 with the code in the message.
        /// </summary>
        public static byte[] GetEccOidBytes(int curve)
        {
            if (curve == 0)
            {
                return PgpPlaceholders.D;
            }
            if (curve == 1)
            {
                return PgpPlaceholders.S;
            }
            if (curve == 2)
            {
                return PgpPlaceholders.V;
            }
            if (curve == 3)
            {
                return PgpPlaceholders.R;
            }
            if (curve == 5)
            {
                return PgpPlaceholders.a;
            }
            if (curve == 10)
            {
                return PgpPlaceholders.G;
            }
            if (curve == 14)
            {
                return PgpPlaceholders.e;
            }
            if (curve == 0x10)
            {
                return PgpPlaceholders.J;
            }
            if (curve == 0x11)
            {
                return PgpPlaceholders.N;
            }
            throw new EdiException(0x90, "Unknown ecc algorithm: " + curve + ".");
        }

        /// <summary>
        /// Bit sizes exist only for curve codes 0, 1, 2, 3 and 10; codes 5, 14, 16 and 17, which
        /// GetCurveName knows, throw EdiException 0x90 here. That includes the ECDSA paths in
        /// VerifySignature and CreateSignature.
        /// </summary>
        public static int GetEccCurveBits(int curve)
        {
            switch (curve)
            {
                case 0:
                    return 0x100;

                case 1:
                    return 0x180;

                case 2:
                    return 0x200;

                case 3:
                    return 0x100;

                case 10:
                    return 0x100;
            }
            throw new EdiException(0x90, "Unknown algorithm: " + curve + ".");
        }

        /// <summary>
        /// Display text for OpenPGP signature type codes; unlisted codes get a fixed marker string,
        /// not an exception.
        /// </summary>
        public static string DescribeSignatureType(int type)
        {
            switch (type)
            {
                case 0:
                    return "Signature of a binary document";

                case 1:
                    return "Signature of a canonical text document";

                case 2:
                    return "Standalone signature";

                case 0x10:
                    return "Generic certification of a User ID and Public-Key packet";

                case 0x11:
                    return "Persona certification of a User ID and Public-Key packet";

                case 0x12:
                    return "Casual certification of a User ID and Public-Key packet";

                case 0x13:
                    return "Positive certification of a User ID and Public-Key packet";

                case 0x18:
                    return "Subkey Binding Signature";

                case 0x19:
                    return "Primary Key Binding Signature";

                case 0x1f:
                    return "Signature directly on a key";

                case 0x20:
                    return "Key revocation signature";

                case 40:
                    return "Subkey revocation signature";

                case 0x30:
                    return "Certification revocation signature";

                case 0x40:
                    return "Timestamp signature";

                case 80:
                    return "Third-Party Confirmation signature";
            }
            return "Unsupported Signature Type!!!";
        }

        /// <summary>
        /// Takes the tag number GetPacketTagNumber produces, not the raw header byte. Codes 15, 16
        /// and anything above 0x13 fall to the unknown marker.
        /// </summary>
        public static string DescribePacketType(int tag)
        {
            switch (tag)
            {
                case 1:
                    return "Public-Key Encrypted Session Key Packet";

                case 2:
                    return "Signature Packet";

                case 3:
                    return "Symmetric-Key Encrypted Session Key Packet";

                case 4:
                    return "One-Pass Signature Packet";

                case 5:
                    return "Secret-Key Packet";

                case 6:
                    return "Public-Key Packet";

                case 7:
                    return "Secret-Subkey Packet";

                case 8:
                    return "Compressed Data Packet";

                case 9:
                    return "Symmetrically Encrypted Data Packet";

                case 10:
                    return "Marker Packet (Obsolete Literal Packet)";

                case 11:
                    return "Literal Data Packet";

                case 12:
                    return "Trust Packet";

                case 13:
                    return "User ID Packet";

                case 14:
                    return "Public-Subkey Packet";

                case 0x11:
                    return "User Attribute Packet";

                case 0x12:
                    return "Symmetrically Encrypted Integrity Protected Data Packet";

                case 0x13:
                    return "Modification Detection Code Packet";
            }
            return "UNKNOWN Packet!!!";
        }

        /// <summary>
        /// Display text for signature subpacket codes. Codes 11, 0x15 and 0x16 are also the types
        /// DescribeAlgorithmList expands.
        /// </summary>
        public static string DescribeSubpacketType(int type)
        {
            switch (type)
            {
                case 2:
                    return "Signature Creation Time";

                case 3:
                    return "Signature Expiration Time";

                case 4:
                    return "Exportable Certification";

                case 5:
                    return "Trust Signature";

                case 6:
                    return "Regular Expression";

                case 7:
                    return "Revocable";

                case 9:
                    return "Key Expiration Time";

                case 10:
                    return "Placeholder for backward compatibility";

                case 11:
                    return "Preferred Symmetric Algorithms";

                case 12:
                    return "Revocation Key";

                case 0x10:
                    return "Issuer";

                case 20:
                    return "Notation Data";

                case 0x15:
                    return "Preferred Hash Algorithms";

                case 0x16:
                    return "Preferred Compression Algorithms";

                case 0x17:
                    return "Key Server Preferences";

                case 0x18:
                    return "Preferred Key Server";

                case 0x19:
                    return "Primary User ID";

                case 0x1a:
                    return "Policy URI";

                case 0x1b:
                    return "Key Flags";

                case 0x1c:
                    return "Signer's User ID";

                case 0x1d:
                    return "Reason for Revocation";

                case 30:
                    return "Features";

                case 0x1f:
                    return "Signature Target";

                case 0x20:
                    return "Embedded Signature";

                case 0x21:
                    return "Issuer Fingerprint";
            }
            return "UNKNOWN Subpacket!!!";
        }

        /// <summary>
        /// A null or empty name yields byte 0 of GetPrivateKeyTemplate, so the default follows the
        /// hmp switch. Otherwise the text goes through E() and is tested in turn against fixed
        /// uppercase names, and an unmatched name throws EdiException 0x7e. The codes returned
        /// match GetHashAlgorithmName.
        /// </summary>
        public static byte ParseHashAlgorithm(string name)
        {
            if (IsNullOrEmpty(name))
            {
                return GetPrivateKeyTemplate()[0];
            }
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.M(name);
            buffer.E();
            if (buffer.k("MD5"))
            {
                return 1;
            }
            if (buffer.k("SHA1"))
            {
                return 2;
            }
            if (buffer.k("RIPEMD160"))
            {
                return 3;
            }
            if (buffer.k("SHA256"))
            {
                return 8;
            }
            if (buffer.k("SHA384"))
            {
                return 9;
            }
            if (buffer.k("SHA512"))
            {
                return 10;
            }
            if (buffer.k("SHA224"))
            {
                return 11;
            }
            throw new EdiException(0x7e, "Unknown hash: " + name + ".");
        }

        /// <summary>
        /// Codes 1, 2 and 3 count as RSA; 0xff, which ParsePublicKeyAlgorithm returns for
        /// "RSA-LEGACY", does not.
        /// </summary>
        public static bool IsRsaAlgorithm(int algorithm) =>
            ((((algorithm == 1) || (algorithm == 2)) || (algorithm == 3)) ? true : false);

        /// <summary>
        /// A null or empty name defaults to 1 (RSA); SelectHashAlgorithm relies on this and on the
        /// 0x6d exception raised for unmatched names. The values returned are the codes that
        /// GetPublicKeyAlgorithmName turns back into text.
        /// </summary>
        public static byte ParsePublicKeyAlgorithm(string name)
        {
            if (IsNullOrEmpty(name))
            {
                return 1;
            }
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.M(name);
            buffer.E();
            if (buffer.k("RSA"))
            {
                return 1;
            }
            if (buffer.k("RSA-LEGACY"))
            {
                return 0xff;
            }
            if (buffer.k("RSA ENCRYPT-ONLY"))
            {
                return 2;
            }
            if (buffer.k("RSA SIGN-ONLY"))
            {
                return 3;
            }
            if (buffer.k("ELGAMAL"))
            {
                return 0x10;
            }
            if (buffer.k("DSA"))
            {
                return 0x11;
            }
            if (buffer.k("ECDH"))
            {
                return 0x12;
            }
            if (buffer.k("ECDSA"))
            {
                return 0x13;
            }
            if (buffer.k("EDDSA"))
            {
                return 0x16;
            }
            throw new EdiException(0x6d, "Unknown public-key algorithm: " + name + ".");
        }

        /// <summary>
        /// Key flags, when present, take precedence over the algorithm's built-in role. For
        /// example, flags 0x0C allow encryption but refuse signing. With flags zero or negative,
        /// the algorithm decides: DSA, RSA Sign-Only, ECDSA and EdDSA cannot encrypt, and ElGamal,
        /// RSA Encrypt-Only and ECDH cannot sign.
        /// </summary>
        public static bool IsKeyUsageAllowed(int algorithm, int keyFlags, bool forEncryption, bool forSigning)
        {
            if (keyFlags > 0)
            {
                // Either flag bit 4 or bit 8 is enough for encryption; only bit 2 allows signing.
                // When both forEncryption and forSigning are set, both checks must pass.
                if (forEncryption && (((keyFlags & 4) == 0) && ((keyFlags & 8) == 0)))
                {
                    return false;
                }
                if (forSigning && ((keyFlags & 2) == 0))
                {
                    return false;
                }
            }
            else
            {
                if (forEncryption && (((((algorithm == 0x11) || (algorithm == 3)) || (algorithm == 0x13)) || (algorithm == 0x16))))
                {
                    return false;
                }
                if (forSigning && (((algorithm == 0x10) || (algorithm == 2)) || (algorithm == 0x12)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlisted codes give an empty string rather than an exception, unlike GetEccOidBytes and
        /// GetEccCurveBits.
        /// </summary>
        public static string GetCurveName(int curve)
        {
            if (curve == 0)
            {
                return "secp256r1";
            }
            if (curve == 1)
            {
                return "secp384r1";
            }
            if (curve == 2)
            {
                return "secp521r1";
            }
            if (curve == 3)
            {
                return "Ed25519";
            }
            if (curve == 5)
            {
                return "Curve25519";
            }
            if (curve == 10)
            {
                return "secp256k1";
            }
            if (curve == 14)
            {
                return "BrainpoolP256r1";
            }
            if (curve == 0x10)
            {
                return "BrainpoolP384r1";
            }
            if (curve == 0x11)
            {
                return "BrainpoolP512r1";
            }
            return "";
        }

        /// <summary>
        /// A null or empty name yields byte 0 of GetPublicKeyTemplate. "3DES" and "CAST" are
        /// accepted as aliases of TripleDES and CAST5. Unmatched names throw EdiException 0x6d.
        /// </summary>
        public static byte ParseSymmetricAlgorithm(string name)
        {
            if (IsNullOrEmpty(name))
            {
                return GetPublicKeyTemplate()[0];
            }
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.M(name);
            buffer.E();
            if (buffer.k("PLAINTEXT"))
            {
                return 0;
            }
            if (buffer.k("IDEA"))
            {
                return 1;
            }
            if (buffer.k("TRIPLEDES") || buffer.k("3DES"))
            {
                return 2;
            }
            if (buffer.k("CAST5") || buffer.k("CAST"))
            {
                return 3;
            }
            if (buffer.k("BLOWFISH"))
            {
                return 4;
            }
            if (buffer.k("AES128"))
            {
                return 7;
            }
            if (buffer.k("AES192"))
            {
                return 8;
            }
            if (buffer.k("AES256"))
            {
                return 9;
            }
            if (buffer.k("TWOFISH"))
            {
                return 10;
            }
            throw new EdiException(0x6d, "Unknown symmetric algorithm: " + name + ".");
        }

        /// <summary>
        /// Converts the stored timestamp through FromTimestamp and passes the result of q() and the
        /// format to DateFormatter.E.
        /// </summary>
        public static void AppendFormattedDate(long timestamp, string format, ByteBuffer2 output)
        {
            output.x(DateFormatter.E(FromTimestamp(timestamp).q(), format));
        }

        public static void AppendChecksumBytes(byte[] data, int length, ByteBuffer2 output)
        {
            output.x(StringUtil2.xh(StringUtil2.q(8, data, true)));
        }

        public static void AppendStringBytes(string text, ByteBuffer2 output)
        {
            output.q(StringUtil2.U(8, StringUtil2.xu(text)));
        }

        /// <summary>
        /// Literal data format bytes are the ASCII letters 'b', 't', 'u' and 'l'; any other byte
        /// gets the unsupported marker.
        /// </summary>
        public static string DescribeLiteralFormat(int format)
        {
            switch (format)
            {
                case 0x62:
                    return "Binary";

                case 0x74:
                    return "Text";

                case 0x75:
                    return "UTF8";

                case 0x6c:
                    return "Local";
            }
            return "Unsupported Literal Format!!!";
        }

        /// <summary>
        /// Digest sizes in bits. Unknown codes throw EdiException 0x7e, and the message then
        /// carries GetHashAlgorithmName's unsupported marker, because that method has no name for
        /// them either.
        /// </summary>
        public static int GetHashDigestBits(int algorithm)
        {
            switch (algorithm)
            {
                case 1:
                    return 0x80;

                case 2:
                    return 160;

                case 3:
                    return 160;

                case 8:
                    return 0x100;

                case 9:
                    return 0x180;

                case 10:
                    return 0x200;

                case 11:
                    return 0xe0;
            }
            throw new EdiException(0x7e, "Unknown hash: " + GetHashAlgorithmName(algorithm) + ".");
        }

        /// <summary>
        /// CreateHash passes this name to InitializeHashProvider, so an unknown code reaches the
        /// provider as the marker text unless the FIPS check rejects it first.
        /// </summary>
        public static string GetHashAlgorithmName(int algorithm)
        {
            switch (algorithm)
            {
                case 1:
                    return "MD5";

                case 2:
                    return "SHA1";

                case 3:
                    return "RIPEMD160";

                case 8:
                    return "SHA256";

                case 9:
                    return "SHA384";

                case 10:
                    return "SHA512";

                case 11:
                    return "SHA224";
            }
            return "Unsupported Hash Algorithm!!!";
        }

        /// <summary>
        /// Inverse of ParsePublicKeyAlgorithm for display, including 0xff as "RSA-Legacy"; unknown
        /// codes get a marker string.
        /// </summary>
        public static string GetPublicKeyAlgorithmName(int algorithm)
        {
            switch (algorithm)
            {
                case 1:
                    return "RSA";

                case 2:
                    return "RSA Encrypt-Only";

                case 3:
                    return "RSA Sign-Only";

                case 0x10:
                    return "ElGamal";

                case 0x11:
                    return "DSA";

                case 0x12:
                    return "ECDH";

                case 0x13:
                    return "ECDSA";

                case 0x16:
                    return "EdDSA";

                case 0xff:
                    return "RSA-Legacy";
            }
            return "Unsupported public-key Algorithm!!!";
        }

        /// <summary>
        /// A null or empty name yields byte 0 of PgpPlaceholders.y, the same array that seeds
        /// secretData. "NONE" and "UNCOMPRESSED" both map to 0; unmatched names throw EdiException
        /// 0x6d.
        /// </summary>
        public static byte ParseCompressionAlgorithm(string name)
        {
            if (IsNullOrEmpty(name))
            {
                return PgpPlaceholders.y[0];
            }
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.M(name);
            buffer.E();
            if (buffer.k("NONE") || buffer.k("UNCOMPRESSED"))
            {
                return 0;
            }
            if (buffer.k("ZIP"))
            {
                return 1;
            }
            if (buffer.k("ZLIB"))
            {
                return 2;
            }
            if (buffer.k("BZIP2"))
            {
                return 3;
            }
            throw new EdiException(0x6d, "Unknown compression algorithm: " + name + ".");
        }

        public static string GetCompressionAlgorithmName(int algorithm)
        {
            switch (algorithm)
            {
                case 0:
                    return "Uncompressed";

                case 1:
                    return "ZIP";

                case 2:
                    return "ZLIB";

                case 3:
                    return "BZip2";
            }
            return "UNKNOWN Compression Algorithm!!!";
        }

        public static string GetSymmetricAlgorithmName(int algorithm)
        {
            switch (algorithm)
            {
                case 0:
                    return "Plaintext";

                case 1:
                    return "IDEA";

                case 2:
                    return "TripleDES";

                case 3:
                    return "CAST5";

                case 4:
                    return "Blowfish";

                case 7:
                    return "AES128";

                case 8:
                    return "AES192";

                case 9:
                    return "AES256";

                case 10:
                    return "Twofish";
            }
            return "UNKNOWN Symmetric-Key Algorithm!!!";
        }

        /// <summary>
        /// Provider names for CreateSymmetricCipher and GetSymmetricBlockSize. Plaintext (0) has no
        /// entry and gets the unknown marker, as every unlisted code does.
        /// </summary>
        public static string GetCipherName(int algorithm)
        {
            switch (algorithm)
            {
                case 1:
                    return "IDEA";

                case 2:
                    return "TripleDES";

                case 3:
                    return "CAST5";

                case 4:
                    return "Blowfish";

                case 7:
                case 8:
                case 9:
                    return "AES";

                case 10:
                    return "Twofish";
            }
            return "UNKNOWN Symmetric-Key Algorithm!!!";
        }

        /// <summary>
        /// Expands a preference subpacket body into a comma-separated list. Type 11 uses symmetric
        /// names, 0x15 hash names and 0x16 compression names, so [9, 7] with type 11 gives "AES256,
        /// AES128". Any other type returns an empty string at once, and a null array throws.
        /// </summary>
        public static string DescribeAlgorithmList(int subpacketType, byte[] algorithms)
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            int length = algorithms.Length;
            switch (subpacketType)
            {
                case 11:
                    for (int i = 0; i < length; i++)
                    {
                        buffer.x(GetSymmetricAlgorithmName(algorithms[i]));
                        buffer.x((i == (length - 1)) ? "" : ", ");
                    }
                    break;

                case 0x15:
                    for (int j = 0; j < length; j++)
                    {
                        buffer.x(GetHashAlgorithmName(algorithms[j]));
                        buffer.x((j == (length - 1)) ? "" : ", ");
                    }
                    break;

                case 0x16:
                    for (int k = 0; k < length; k++)
                    {
                        buffer.x(GetCompressionAlgorithmName(algorithms[k]));
                        buffer.x((k == (length - 1)) ? "" : ", ");
                    }
                    break;

                default:
                    return "";
            }
            return buffer.f();
        }
    }
}
