/*
 * Holds the constants and lookup tables for a TLS implementation, and the per-connection handshake
 * state that turns those constants into hashes, derived secrets, signatures and key routing.
 * TlsHelper is stateless: it holds label byte arrays, converts between names and numeric codes for
 * alerts, signature schemes and groups, and parses comma-separated name lists for certificate name
 * matching. HandshakeContext holds one handshake's negotiated version, randoms, secrets and
 * certificates. Its methods read ProtocolVersion, HashAlgorithmIndex, IsClient and the two scheme
 * codes to choose hash functions, PRF variants, context strings and which of its two CipherContext
 * objects gets a key. Because of that, those fields must be set before hashing, deriving or
 * signing.
 */
namespace DataAccess
{
    using System.Security.Cryptography;

    /// <summary>
    /// Constants and some utils functions for TLS
    /// </summary>
    internal sealed class TlsHelper
    {
        /// <summary>
        /// Label strings as used by TLS key derivation, each built once at type load through
        /// StringUtil2.xI, except AnyLabel, which goes through StringUtil2.xu. The arrays are
        /// public and shared by every caller, so writing into one changes it for all users.
        /// </summary>
        public static byte[] AnyLabel = StringUtil2.xu("*");
        public static byte[] MasterSecretLabel = StringUtil2.xI("master secret");
        public static byte[] ExtendedMasterSecretLabel = StringUtil2.xI("extended master secret");
        public static byte[] ClientFinishedLabel = StringUtil2.xI("client finished");
        public static byte[] ServerFinishedLabel = StringUtil2.xI("server finished");
        public static byte[] KeyExpansionLabel = StringUtil2.xI("key expansion");
        public static byte[] ClientWriteKeyLabel = StringUtil2.xI("client write key");
        public static byte[] ServerWriteKeyLabel = StringUtil2.xI("server write key");
        public static byte[] IvBlockLabel = StringUtil2.xI("IV block");

        // Roles constants
        public static byte[] ClientLabel = StringUtil2.xI("CLNT");
        /// <summary>
        /// ClientLabel and ServerLabel are what GetFinishedLabel returns instead of the finished
        /// labels when the protocol version is SSL 3.0.
        /// </summary>
        public static byte[] ServerLabel = StringUtil2.xI("SRVR");

        public static uint ZeroCounter = 0;

        public static uint ErrorCodeFirst = 2148204801u;
        public static uint ErrorCodeSecond = 2148204809u;

        public static byte[] ExternalPskBinderKeyLabel = StringUtil2.xI("external psk binder key");
        public static byte[] ResumptionPskBinderKeyLabel = StringUtil2.xI("resumption psk binder key");
        public static byte[] ClientEarlyTrafficLabel = StringUtil2.xI("client early traffic secret");
        public static byte[] EarlyExporterLabel = StringUtil2.xI("early exporter master secret");
        public static byte[] ExporterMasterLabel = StringUtil2.xI("exporter master secret");
        public static byte[] ResumptionMasterLabel = StringUtil2.xI("resumption master secret");
        public static byte[] FinishedLabel = StringUtil2.xI("finished");
        /// <summary>
        /// Context strings that ComputeCertificateVerify places between the padding and the
        /// transcript hash; which one is used depends on IsClient and on whether this side is
        /// signing or verifying.
        /// </summary>
        public static byte[] ServerCertificateVerifyContext = StringUtil2.xI("TLS 1.3, server CertificateVerify");
        public static byte[] ClientCertificateVerifyContext = StringUtil2.xI("TLS 1.3, client CertificateVerify");

        /// <summary>
        /// Short traffic labels in the TLS 1.3 style; none of the code here references them.
        /// </summary>
        public static byte[] ClientHandshakeTrafficLabel = StringUtil2.xI("c hs traffic");
        public static byte[] ServerHandshakeTrafficLabel = StringUtil2.xI("s hs traffic");
        public static byte[] ClientAppTrafficLabel = StringUtil2.xI("c ap traffic");
        public static byte[] ServerAppTrafficLabel = StringUtil2.xI("s ap traffic");

        public static byte[] DerivedLabel = StringUtil2.xI("derived");

        public static byte[] ResumptionLabel = StringUtil2.xI("resumption");
        public static byte[] ResBinderLabel = StringUtil2.xI("res binder");
        public static byte[] ResMasterLabel = StringUtil2.xI("res master");

        public static byte[] EmptyBytes = StringUtil2.xI("");
        /// <summary>
        /// Two 8-byte arrays that share their first seven bytes and differ only in the last one: 1
        /// for the TLS 1.3 constant and 0 for the TLS 1.2 constant.
        /// </summary>
        public static byte[] DowngradeMarkerTls13 = new byte[] { 68, 79, 87, 78, 71, 82, 68, 1 };
        public static byte[] DowngradeMarkerTls12 = new byte[] { 68, 79, 87, 78, 71, 82, 68, 0 };
        /// <summary>
        /// NoBytes is a literal empty array, separate from EmptyBytes, which is built through
        /// StringUtil2.xI and is also the receiver of the x() checks in SignHash.
        /// </summary>
        public static byte[] NoBytes = new byte[] { };

        // helpers methods

        internal static byte[] ConcatBytes(byte[] d, byte[] i)
        {
            // When one side is empty, the other input array itself is returned rather than a copy,
            // so the result can alias an argument and callers must not write into it. Otherwise a
            // new array of d.Length + i.Length bytes is filled with d at offset 0 and i at offset
            // d.Length.
            if (i.Length == 0)
            {
                return d;
            }
            if (d.Length == 0)
            {
                return i;
            }
            byte[] j = new byte[d.Length + i.Length];
            ArrayUtil.C(d, 0, j, 0, d.Length);
            ArrayUtil.C(i, 0, j, d.Length, i.Length);
            return j;
        }

        /// <summary>
        /// Unlike ConcatBytes, this always allocates, even for empty inputs. With lengths 2, 3 and
        /// 4 the result has 9 bytes: d at offset 0, i at offset 2 and j at offset 5.
        /// </summary>
        internal static byte[] ConcatThreeBytes(byte[] d, byte[] i, byte[] j)
        {
            byte[] k = new byte[d.Length + i.Length + j.Length];
            ArrayUtil.C(d, 0, k, 0, d.Length);
            ArrayUtil.C(i, 0, k, d.Length, i.Length);
            ArrayUtil.C(j, 0, k, d.Length + i.Length, j.Length);
            return k;
        }

        /// <summary>
        /// Maps an alert code to its upper-case name. Code 1 gets a special name only when the flag
        /// is true; any unlisted code gets the default string instead of an exception.
        /// </summary>
        internal static string AlertName(int d, bool i)
        {
            // Because == binds tighter than &, this reads as (1 == d) & i, a non-short-circuit AND
            // of two bools. For example, (1, false) falls through to the switch and ends at the
            // default.
            if (1 == d & i)
            {
                return "ENDOFEARLYDATA";
            }
            switch (d)
            {
                case 0:
                    return "CLOSE_NOTIFY";
                case 10:
                    return "UNEXPECTED_MESSAGE";
                case 20:
                    return "BAD_RECORD_MAC";
                case 21:
                    return "DECRYPTION_FAILED";
                case 22:
                    return "RECORD_OVERFLOW";
                case 30:
                    return "DECOMPRESSION_FAILURE";
                case 40:
                    return "HANDSHAKE_FAILURE";
                case 41:
                    return "NO_CERTIFICATE_RESERVED";
                case 42:
                    return "BAD_CERTIFICATE";
                case 43:
                    return "UNSUPPORTED_CERTIFICATE";
                case 44:
                    return "CERTIFICATE_REVOKED";
                case 45:
                    return "CERTIFICATE_EXPIRED";
                case 46:
                    return "CERTIFICATE_UNKNOWN";
                case 47:
                    return "ILLEGAL_PARAMETER";
                case 48:
                    return "UNKNOWN_CA";
                case 49:
                    return "ACCESS_DENIED";
                case 50:
                    return "DECODE_ERROR";
                case 51:
                    return "DECRYPT_ERROR";
                case 60:
                    return "EXPORT_RESTRICTION_RESERVED";
                case 70:
                    return "PROTOCOL_VERSION";
                case 71:
                    return "INSUFFICIENT_SECURITY";
                case 80:
                    return "INTERNAL_ERROR";
                case 90:
                    return "USER_CANCELED";
                case 100:
                    return "NO_RENEGOTIATION";
                case 109:
                    return "MISSING_EXTENSION";
                case 110:
                    return "UNSUPPORTED_EXTENSION";
                case 111:
                    return "CERTIFICATE_UNOBTAINABLE_RESERVED";
                case 112:
                    return "UNRECOGNIZED NAME";
                case 113:
                    return "BAD_CERTIFICATE_STATUS_RESPONSE";
                case 114:
                    return "BAD_CERTIFICATE_HASH_VALUE_RESERVED";
                case 115:
                    return "UNKNOWN_PSK_IDENTITY";
                case 116:
                    return "CERTIFICATE_REQUIRED";
                case 120:
                    return "NO_APPLICATION_PROTOCOL";
                default:
                    return "UNKOWN_ALERT";
            }
        }

        /// <summary>
        /// Accepts only the four values 20, 21, 22 and 23; 19 and 24 return false.
        /// </summary>
        internal static bool IsRecordContentType(byte d)
        {
            return (d >= (byte)20 && d <= (byte)23);
        }

        /// <summary>
        /// Parses a base-16 string, so "41" gives 65 and "ff" gives 255. Non-hex text throws
        /// FormatException, which ParseNameList does not catch.
        /// </summary>
        internal static int ParseHexInt(string d)
        {
            return System.Convert.ToInt32(d, 16);
        }

        /// <summary>
        /// True for exactly ten characters. ParseNameList uses it to decide whether a backslash
        /// escapes one character literally or starts a two-digit hex escape.
        /// </summary>
        internal static bool IsSpecialNameChar(char d)
        {
            switch (d)
            {
                case ',':
                    return true;
                case '=':
                    return true;
                case '+':
                    return true;
                case '<':
                    return true;
                case '>':
                    return true;
                case '#':
                    return true;
                case ':':
                    return true;
                case ';':
                    return true;
                case '\\':
                    return true;
                case '"':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Splits a distinguished-name style string on unquoted commas and trims each item. It
        /// resolves backslash escapes and double quotes along the way. For example, CN=a\,b,
        /// O="x,y" yields the two items CN=a,b and O=x,y.
        /// </summary>
        internal static ObjectList3 ParseNameList(string d)
        {
            // i is the item being built, k is set after a backslash, n is set while inside double
            // quotes, and t collects the hex digits of an escape.
            string i = "";
            ObjectList3 j = new ObjectList3();
            bool k = false;
            bool n = false;
            string t = "";
            for (int w = 0; w < d.Length; w++)
            {
                char x = d[w];
                // Inside quotes, a backslash makes the next character literal whatever it is,
                // commas are kept, and hex escapes are not decoded.
                if (n)
                {
                    if (k)
                    {
                        i += x.ToString();
                        k = false;
                    }
                    else if (x == '\\')
                    {
                        k = true;
                    }
                    else if (x == '"')
                    {
                        n = false;
                    }
                    else
                    {
                        i += x.ToString();
                    }
                }
                else if (k)
                {
                    // Outside quotes, an escaped special character is taken as is. Any other
                    // character is the first of two hex digits, and the pair is decoded as one
                    // character: \41 adds 'A'.
                    if (TlsHelper.IsSpecialNameChar(x))
                    {
                        i += x.ToString();
                        k = false;
                    }
                    else if (t.Length == 0)
                    {
                        t += x.ToString();
                    }
                    else
                    {
                        t += x.ToString();
                        i += ((char)TlsHelper.ParseHexInt(t)).ToString();
                        k = false;
                    }
                }
                else if (x == ',')
                {
                    // Every unquoted comma ends an item, so ",," produces an empty string item
                    // between the commas.
                    j.Add(i.Trim());
                    i = "";
                }
                else if (x == '\\')
                {
                    k = true;
                    // t is cleared only here, when an escape starts outside quotes.
                    t = "";
                }
                else if (x == '"')
                {
                    n = true;
                }
                else
                {
                    i += x.ToString();
                }
            }
            // The last item is added only if it is non-empty before trimming, so a trailing comma
            // adds nothing. An escape still pending at the end of input is dropped.
            if (i.Length > 0)
            {
                j.Add(i.Trim());
            }
            return j;
        }

        /// <summary>
        /// Searches the parsed list for the first item that begins with "cn=" after invariant
        /// lower-casing. That item alone decides the result through WildcardMatcher2.a; later cn=
        /// items are ignored. If no item has the prefix, the result is false.
        /// </summary>
        internal static bool MatchesCommonName(string d, string i)
        {
            ObjectList3 j = TlsHelper.ParseNameList(d);
            for (int k = 0; k < j.Count; k++)
            {
                string n = ((string)j[k]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (n.StartsWith("cn=", System.StringComparison.Ordinal))
                {
                    // The value is taken with StringUtil2.GO at offset 3, the length of "cn=".
                    return WildcardMatcher2.a(i, StringUtil2.GO(n, 3), true);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as any "dns:" or "ip:" item of the list matches the name through
        /// WildcardMatcher2.a. It returns false when StringUtil2.TQ holds for either argument, or
        /// when nothing matches.
        /// </summary>
        internal static bool MatchesSubjectAltName(string d, string i)
        {
            if (StringUtil2.TQ(d) || StringUtil2.TQ(i))
            {
                return false;
            }
            ObjectList3 j = TlsHelper.ParseNameList(d);
            for (int k = 0; k < j.Count; k++)
            {
                string n = ((string)j[k]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
                // The offsets 4 and 3 passed to StringUtil2.GO are the lengths of the "dns:" and
                // "ip:" prefixes. Items with any other prefix are skipped.
                if ((n.StartsWith("dns:", System.StringComparison.Ordinal) && WildcardMatcher2.a(i, StringUtil2.GO(n, 4), true))
                    || (n.StartsWith("ip:", System.StringComparison.Ordinal) && WildcardMatcher2.a(i, StringUtil2.GO(n, 3), true)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The hex codes returned here equal the decimal ones SignatureSchemeName checks, for
        /// example 0x0401 = 1025 and 0x0807 = 2055, so a name sent through both methods comes back
        /// unchanged.
        /// </summary>
        internal static int SignatureSchemeId(string d)
        {
            if (StringUtil2.Gd(d, "rsa_pkcs1_sha256"))
            {
                return 0x0401;
            }
            if (StringUtil2.Gd(d, "rsa_pkcs1_sha384"))
            {
                return 0x0501;
            }
            if (StringUtil2.Gd(d, "rsa_pkcs1_sha512"))
            {
                return 0x0601;
            }
            if (StringUtil2.Gd(d, "ecdsa_secp256r1_sha256"))
            {
                return 0x0403;
            }
            if (StringUtil2.Gd(d, "ecdsa_secp384r1_sha384"))
            {
                return 0x0503;
            }
            if (StringUtil2.Gd(d, "ecdsa_secp521r1_sha512"))
            {
                return 0x0603;
            }
            if (StringUtil2.Gd(d, "rsa_pss_sha256"))
            {
                return 0x0804;
            }
            if (StringUtil2.Gd(d, "rsa_pss_sha384"))
            {
                return 0x0805;
            }
            if (StringUtil2.Gd(d, "rsa_pss_sha512"))
            {
                return 0x0806;
            }
            if (StringUtil2.Gd(d, "ed25519"))
            {
                return 0x0807;
            }
            if (StringUtil2.Gd(d, "ed448"))
            {
                return 0x0808;
            }
            // An unmatched name throws instead of returning a default, unlike SignatureSchemeName.
            throw new EdiException("Not supported signature scheme:" + d);
        }

        /// <summary>
        /// An unlisted code comes back as its decimal text, so 2057 gives "2057". Codes 0x0809 to
        /// 0x080B, which SignatureHashName accepts, take this path.
        /// </summary>
        internal static string SignatureSchemeName(int d)
        {
            if (d == 1025)
            {
                return "rsa_pkcs1_sha256";
            }
            if (d == 1281)
            {
                return "rsa_pkcs1_sha384";
            }
            if (d == 1537)
            {
                return "rsa_pkcs1_sha512";
            }
            if (d == 1027)
            {
                return "ecdsa_secp256r1_sha256";
            }
            if (d == 1283)
            {
                return "ecdsa_secp384r1_sha384";
            }
            if (d == 1539)
            {
                return "ecdsa_secp521r1_sha512";
            }
            if (d == 2052)
            {
                return "rsa_pss_sha256";
            }
            if (d == 2053)
            {
                return "rsa_pss_sha384";
            }
            if (d == 2054)
            {
                return "rsa_pss_sha512";
            }
            if (d == 2055)
            {
                return "ed25519";
            }
            if (d == 2056)
            {
                return "ed448";
            }
            return "" + d;
        }

        /// <summary>
        /// Gives the hash name used to pre-hash data for a scheme code; unknown codes throw
        /// EdiException. For example, 0x0503 gives "SHA384" and 0x0805 gives "SHA384".
        /// </summary>
        internal static string SignatureHashName(int d)
        {
            string i = "";
            switch (d)
            {
                case 0x0401:
                    i = "SHA256";
                    break;
                case 0x0501:
                    i = "SHA384";
                    break;
                case 0x0601:
                    i = "SHA512";
                    break;
                case 0x0403:
                    i = "SHA256";
                    break;
                case 0x0503:
                    i = "SHA384";
                    break;
                case 0x0603:
                    i = "SHA512";
                    break;
                case 0x0804:
                case 0x0809:
                    i = "SHA256";
                    break;
                case 0x0805:
                case 0x080A:
                    i = "SHA384";
                    break;
                case 0x0806:
                case 0x080B:
                    i = "SHA512";
                    break;
                // The two schemes mapped to an empty name are the same codes, 2055 and 2056, for
                // which ComputeCertificateVerify skips hashing and returns its content unhashed.
                case 0x0807:
                case 0x0808:
                    i = "";
                    break;
                // 0x0201 and 0x0203 have hash names here but no entry in SignatureSchemeId or
                // SignatureSchemeName.
                case 0x0201:
                    i = "SHA1";
                    break;
                case 0x0203:
                    i = "SHA1";
                    break;
                default:
                    throw new EdiException("Unknown signature scheme:" + d);
            }
            return i;
        }

        /// <summary>
        /// Maps a group name to its numeric id: the ffdhe groups take 0x100 to 0x104, and the ecdhe
        /// groups take 23, 24, 25, 29 and 30. Unknown names throw.
        /// </summary>
        internal static int GroupIdFromName(string d)
        {
            if (StringUtil2.Gd(d, "ffdhe_2048"))
            {
                return 0x100;
            }
            if (StringUtil2.Gd(d, "ffdhe_3072"))
            {
                return 0x101;
            }
            if (StringUtil2.Gd(d, "ffdhe_4096"))
            {
                return 0x102;
            }
            if (StringUtil2.Gd(d, "ffdhe_6144"))
            {
                return 0x103;
            }
            if (StringUtil2.Gd(d, "ffdhe_8192"))
            {
                return 0x104;
            }
            if (StringUtil2.Gd(d, "ecdhe_secp256r1"))
            {
                return 23;
            }
            if (StringUtil2.Gd(d, "ecdhe_secp384r1"))
            {
                return 24;
            }
            if (StringUtil2.Gd(d, "ecdhe_secp521r1"))
            {
                return 25;
            }
            if (StringUtil2.Gd(d, "ecdhe_x25519"))
            {
                return 29;
            }
            if (StringUtil2.Gd(d, "ecdhe_x448"))
            {
                return 30;
            }
            throw new EdiException("Not supported group:" + d);
        }

        /// <summary>
        /// The inverse of GroupIdFromName. An unknown id returns a message string instead of
        /// throwing, so callers cannot tell a failure from a name by the return type.
        /// </summary>
        internal static string GroupNameFromId(int d)
        {
            if (d == 0x100)
            {
                return "ffdhe_2048";
            }
            if (d == 0x101)
            {
                return "ffdhe_3072";
            }
            if (d == 0x102)
            {
                return "ffdhe_4096";
            }
            if (d == 0x103)
            {
                return "ffdhe_6144";
            }
            if (d == 0x104)
            {
                return "ffdhe_8192";
            }
            if (d == 23)
            {
                return "ecdhe_secp256r1";
            }
            if (d == 24)
            {
                return "ecdhe_secp384r1";
            }
            if (d == 25)
            {
                return "ecdhe_secp521r1";
            }
            if (d == 29)
            {
                return "ecdhe_x25519";
            }
            if (d == 30)
            {
                return "ecdhe_x448";
            }
            return "Unknown group name for id: " + d;
        }

        /// <summary>
        /// Gives a size for the five ffdhe ids and the three secp ids; for example, 0x101 gives
        /// 3072 and 25 gives 521. Ids 29 and 30, which GroupIdFromName returns, are not handled and
        /// throw.
        /// </summary>
        internal static int GroupKeyBits(int d)
        {
            if (d == 0x100)
            {
                return 2048;
            }
            if (d == 0x101)
            {
                return 3072;
            }
            if (d == 0x102)
            {
                return 4096;
            }
            if (d == 0x103)
            {
                return 6144;
            }
            if (d == 0x104)
            {
                return 8192;
            }
            if (d == 23)
            {
                return 256;
            }
            if (d == 24)
            {
                return 384;
            }
            if (d == 25)
            {
                return 521;
            }
            throw new EdiException("Not supported gid:" + d);
        }
    }

    /// <summary>
    /// Mutable state of one handshake. IsClient, ProtocolVersion and HashAlgorithmIndex steer
    /// almost every method, so they must be set first.
    /// </summary>
    internal sealed class HandshakeContext
    {
        public bool UseExtendedMasterSecret;

        /// <summary>
        /// Wire version number: 768 is 0x0300, and 769 to 772 are 0x0301 to 0x0304. The Is* methods
        /// compare against these values.
        /// </summary>
        public short ProtocolVersion;

        public short CipherSuiteId;

        public byte[] SessionId;

        public byte[] ServerRandom;

        public byte[] ClientRandom;

        public byte[] MasterSecret;

        /// <summary>
        /// X509Certificate
        /// </summary>
        public CertificateHandle PeerCertificate;

        /// <summary>
        /// Selects the transcript hash and PRF: 0 is MD5SHA1, 1 is SHA256 and 2 is SHA384. Other
        /// values make ComputeHandshakeHash throw, and PrfByVersion then falls back to
        /// PrfAlgorithms.U. SetHashFromVersion sets it.
        /// </summary>
        public int HashAlgorithmIndex;

        /// <summary>
        /// X509Certificate
        /// </summary>
        public CertificateHandle LocalCertificate;

        /// <summary>
        /// When hasRsaParameters is set, GetRsaPublicParameters returns these parameters for any
        /// RSA certificate it is given.
        /// </summary>
        private System.Security.Cryptography.RSAParameters rsaParameters;
        private bool hasRsaParameters;

        /// <summary>
        /// When non-null, this overrides every other source of the value GetKeyBits reports.
        /// </summary>
        public KeyExchange KeyBitsProvider;

        public byte[] ExportKeyMaterial;

        public byte[] ServerVerifyData;

        public byte[] ClientFinishedVerify;

        public byte[] ServerFinishedVerify;

        public byte[] PremasterSecret;

        public byte[] EarlyDataSecret;

        public byte[] HandshakeHash;

        /// <summary>
        /// Scheme code used when checking the peer's signature (VerifySignature, and
        /// ComputeCertificateVerify with k false).
        /// </summary>
        public int SignatureSchemeCode;

        public byte[] RecordIv;

        /// <summary>
        /// Scheme code of this side's own signatures (SignHash, and ComputeCertificateVerify with k
        /// true).
        /// </summary>
        public int CertificateSchemeId;

        public bool IsResumed;

        public int ExpectedKeySize;

        public byte[] TrafficSecret;

        /// <summary>
        /// Shared by every HandshakeContext in the process; it is filled once by
        /// GetDefaultRsaParameters.
        /// </summary>
        private static System.Security.Cryptography.RSAParameters defaultRsaParameters;

        /// <summary>
        /// Exact match on 768 (0x0300).
        /// </summary>
        public bool IsSsl30()
        {
            return this.ProtocolVersion == 768;
        }

        /// <summary>
        /// Any version of 769 or above passes, so TLS 1.1, 1.2 and 1.3 also count here.
        /// </summary>
        public bool IsTls10OrLater()
        {
            return this.ProtocolVersion >= 769;
        }

        public bool IsTls11OrLater()
        {
            return this.ProtocolVersion >= 770;
        }

        /// <summary>
        /// Exact match on 771, so TLS 1.3 returns false here.
        /// </summary>
        public bool IsTls12()
        {
            return this.ProtocolVersion == 771;
        }

        public bool IsTls13()
        {
            return HandshakeContext.IsTls13Version(this.ProtocolVersion);
        }

        /// <summary>
        /// false selects the dnq state of PrimaryCipher, and true selects that of SecondaryCipher.
        /// </summary>
        public CipherState GetCipherState(bool e)
        {
            if (!e)
            {
                return this.PrimaryCipher.dnq;
            }
            return this.SecondaryCipher.dnq;
        }

        public bool HasSecondaryCipher()
        {
            return this.SecondaryCipher.l();
        }

        public bool HasPrimaryCipher()
        {
            return this.PrimaryCipher.l();
        }

        /// <summary>
        /// After this call, GetRsaPublicParameters returns e for every RSA certificate, which also
        /// affects GetKeyBits on the client side and signature checks.
        /// </summary>
        public void SetRsaParameters(System.Security.Cryptography.RSAParameters e)
        {
            this.rsaParameters = e;
            this.hasRsaParameters = true;
        }

        /// <returns>current public key length</returns>
        public int GetKeyBits()
        {
            // Sources are tried in order: KeyBitsProvider, then the fixed default-key size, then
            // the modulus of the relevant certificate's RSA key.
            if (this.KeyBitsProvider != null)
            {
                return this.KeyBitsProvider.V();
            }
            // 512 is the size GetDefaultRsaParameters requests for the shared key that
            // EncryptWithPublicKey uses in this case.
            if (this.NeedsLargeRsaKey())
            {
                return 512;
            }
            try
            {
                // A client measures the peer certificate's public key, and a server measures its
                // own private key. The modulus is wrapped as a BigNumber with sign 1, and its h()
                // value is returned.
                System.Security.Cryptography.RSAParameters e = IsClient ?
                    this.GetRsaPublicParameters(this.PeerCertificate) : this.GetRsaPrivateParameters(this.LocalCertificate);
                BigNumber k = new BigNumber(1, e.Modulus);
                return k.h();
            }
            catch (System.Exception)
            {
                // Any failure, such as a non-RSA certificate or a missing key, is reported as 0
                // rather than thrown.
                return 0;
            }
        }

        /// <summary>
        /// Both values go to the same CipherContext: SecondaryCipher on a client and PrimaryCipher
        /// on a server. With SetWriteKeys doing the opposite, PrimaryCipher always carries data the
        /// client writes.
        /// </summary>
        public void SetReadKeys(byte[] e, byte[] k)
        {
            if (this.IsClient)
            {
                this.SecondaryCipher.w(e, k);
            }
            else
            {
                this.PrimaryCipher.w(e, k);
            }
        }

        public void SetWriteKeys(byte[] e, byte[] k)
        {
            if (this.IsClient)
            {
                this.PrimaryCipher.w(e, k);
            }
            else
            {
                this.SecondaryCipher.w(e, k);
            }
        }

        /// <summary>
        /// The first argument is the peer's value and the second is this side's. A client sends k
        /// to PrimaryCipher and e to SecondaryCipher; a server does the reverse.
        /// </summary>
        public void SetFixedIvs(byte[] e, byte[] k)
        {
            if (this.IsClient)
            {
                this.PrimaryCipher.b(k);
                this.SecondaryCipher.b(e);
            }
            else
            {
                this.PrimaryCipher.b(e);
                this.SecondaryCipher.b(k);
            }
        }

        /// <summary>
        /// Routed in the same way as SetFixedIvs: e is the peer's value, and k goes to the cipher
        /// this side writes with.
        /// </summary>
        public void SetKeySecrets(byte[] e, byte[] k)
        {
            if (this.IsClient)
            {
                this.PrimaryCipher.o(k);
                this.SecondaryCipher.o(e);
            }
            else
            {
                this.PrimaryCipher.o(e);
                this.SecondaryCipher.o(k);
            }
        }

        /// <summary>
        /// Is TLS 1.3 version
        /// </summary>
        public static bool IsTls13Version(int e)
        {
            // Only the exact value 772 (0x0304) counts.
            return e == 772;
        }

        /// <summary>
        /// Must run once ProtocolVersion is known and before ComputeHandshakeHash, PrfByVersion or
        /// SignHash. Otherwise HashAlgorithmIndex keeps its default of 0, which selects MD5SHA1.
        /// </summary>
        public void SetHashFromVersion()
        {
            this.HashAlgorithmIndex = this.PrimaryCipher.dnq.T(this.ProtocolVersion);
        }

        /// <summary>
        /// Hashes the given transcript bytes with the algorithm chosen by HashAlgorithmIndex.
        /// Unknown values throw EdiException 276.
        /// </summary>
        public byte[] ComputeHandshakeHash(byte[] e)
        {
            switch (this.HashAlgorithmIndex)
            {
                case 2:
                    return CryptoFactory.i("SHA384").ComputeHash(e);
                case 1:
                    return CryptoFactory.i("SHA256").ComputeHash(e);
                case 0:
                    return CryptoFactory.Lf("MD5SHA1").ComputeHash(e);
                default:
                    throw new EdiException(276, "Unsupported TLS version.");
            }
        }

        /// <summary>
        /// Builds the content signed in a TLS 1.3 CertificateVerify: 64 bytes of value 32, a
        /// context string, a zero byte and the transcript hash. k is true when this side signs and
        /// false when it checks the peer.
        /// </summary>
        public byte[] ComputeCertificateVerify(byte[] e, bool k)
        {
            byte[] l = this.ComputeHandshakeHash(e);
            ByteBuilder p = new ByteBuilder();
            for (int t = 0; t < 64; t++)
            {
                p.f(32);
            }
            // When signing, each side uses its own role's context; when verifying, it uses the
            // peer's. So a client verifying uses the server context.
            if (this.IsClient)
            {
                if (k)
                {
                    p.C(TlsHelper.ClientCertificateVerifyContext);
                }
                else
                {
                    p.C(TlsHelper.ServerCertificateVerifyContext);
                }
            }
            else
            {
                if (k)
                {
                    p.C(TlsHelper.ServerCertificateVerifyContext);
                }
                else
                {
                    p.C(TlsHelper.ClientCertificateVerifyContext);
                }
            }
            p.f(0);
            p.C(l);
            // With k true, this side's CertificateSchemeId is used; otherwise the peer's
            // SignatureSchemeCode is used. For example, k false with SignatureSchemeCode 0x0804
            // hashes the content with SHA256.
            int s = k ? CertificateSchemeId : this.SignatureSchemeCode;
            // For 2055 and 2056, the content is returned without pre-hashing. This matches
            // SignatureHashName giving an empty name for them.
            if ((s == 2055) || (s == 2056))
            {
                return p.g();
            }
            return CryptoFactory.i(TlsHelper.SignatureHashName(s)).ComputeHash(p.g());
        }

        /// <summary>
        /// With e true, returns this side's label (a client gets the client label); with e false,
        /// the peer's. SSL 3.0 uses the short role labels, and every other version uses the
        /// finished labels.
        /// </summary>
        public byte[] GetFinishedLabel(bool e)
        {
            if (e)
            {
                if (IsSsl30())
                {
                    if (!this.IsClient)
                    {
                        return TlsHelper.ServerLabel;
                    }
                    return TlsHelper.ClientLabel;
                }
                if (!this.IsClient)
                {
                    return TlsHelper.ServerFinishedLabel;
                }
                return TlsHelper.ClientFinishedLabel;
            }
            if (IsSsl30())
            {
                if (!this.IsClient)
                {
                    return TlsHelper.ClientLabel;
                }
                return TlsHelper.ServerLabel;
            }
            if (!this.IsClient)
            {
                return TlsHelper.ClientFinishedLabel;
            }
            return TlsHelper.ServerFinishedLabel;
        }

        /// <summary>
        /// Copies the session-level fields only. The cipher contexts, IsClient, scheme codes,
        /// PremasterSecret and traffic secrets are left untouched. Array and certificate references
        /// are assigned, so both contexts share the same objects.
        /// </summary>
        public void CopyFrom(HandshakeContext e)
        {
            this.ClientRandom = e.ClientRandom;
            this.CipherSuiteId = e.CipherSuiteId;
            this.UseExtendedMasterSecret = e.UseExtendedMasterSecret;
            this.ServerRandom = e.ServerRandom;
            this.rsaParameters = e.rsaParameters;
            this.hasRsaParameters = e.hasRsaParameters;
            this.LocalCertificate = e.LocalCertificate;
            this.PeerCertificate = e.PeerCertificate;
            this.ProtocolVersion = e.ProtocolVersion;
            this.MasterSecret = e.MasterSecret;
            this.SessionId = e.SessionId;
            this.HashAlgorithmIndex = e.HashAlgorithmIndex;
        }

        /// <summary>
        /// Returns false unless PrimaryCipher.dnq.Ys() is true. After that, it returns true when
        /// there is no local certificate, when the local RSA modulus measures over 512, or when
        /// reading the key throws CryptographicException.
        /// </summary>
        public bool NeedsLargeRsaKey()
        {
            if (PrimaryCipher.dnq.Ys())
            {
                try
                {
                    if (this.LocalCertificate != null)
                    {
                        System.Security.Cryptography.RSAParameters e = GetRsaPrivateParameters(LocalCertificate);
                        BigNumber k = new BigNumber(1, e.Modulus);
                        return k.h() > 512;
                    }
                    else
                    {
                        return true;
                    }
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    return true;
                }
            }
            return false;
        }

        #region Key material generators for TLS1.0/TLS1.2

        /// <summary>
        /// Double-checked locking: the shared key is generated at most once per process, and
        /// defaultRsaReady is set only after defaultRsaParameters has been assigned.
        /// </summary>
        public static System.Security.Cryptography.RSAParameters GetDefaultRsaParameters()
        {
            if (!defaultRsaReady)
            {
                lock (defaultRsaLock)
                {
                    if (!defaultRsaReady)
                    {
                        System.Security.Cryptography.AsymmetricAlgorithm l = CryptoFactory.LK("RSA");
                        // Called with 512, the same figure GetKeyBits reports when this key is in
                        // use.
                        CryptoFactory.S(ref l, 512);
                        defaultRsaParameters = (System.Security.Cryptography.RSAParameters)CryptoFactory.a(l, true);
                        defaultRsaReady = true;
                    }
                }
            }
            return defaultRsaParameters;
        }

        /// <summary>
        /// Calls the version's PRF with secret e, the seed k followed by l, and the output length
        /// p. With a label k of 13 bytes and a seed l of 64 bytes, the PRF receives a 77-byte seed.
        /// An empty k passes l through unchanged.
        /// </summary>
        public byte[] DeriveSecret(byte[] e, byte[] k, byte[] l, int p)
        {
            byte[] s = l;
            if (k.Length != 0)
            {
                s = TlsHelper.ConcatBytes(k, l);
            }
            return this.PrfByVersion(e, s, p);
        }

        /// <summary>
        /// SSL 3.0 takes priority over HashAlgorithmIndex. After that, 1 selects Y, 2 selects i,
        /// and every other value, including 0, selects U.
        /// </summary>
        public byte[] PrfByVersion(byte[] e, byte[] k, int l)
        {
            if (this.IsSsl30())
            {
                return PrfAlgorithms.q(e, k, l);
            }
            if (this.HashAlgorithmIndex == 1)
            {
                return PrfAlgorithms.Y(e, k, l);
            }
            if (this.HashAlgorithmIndex == 2)
            {
                return PrfAlgorithms.i(e, k, l);
            }
            return PrfAlgorithms.U(e, k, l);
        }

        /// <summary>
        /// RSA encryption of the premaster secret
        /// </summary>
        public void WritePublicKeyEncrypted(byte[] e, PacketBuffer3 k)
        {
            // Accepts only a peer certificate of key type 1 (the case this method's own error
            // message names RSA). The result is written to k, and other types throw EdiException
            // 278.
            CertificateHandle l = this.PeerCertificate;
            byte[] p = null;
            if (l.AZ() == 1)
            {
                p = CryptoFactory.V(this.GetRsaPublicParameters(l), e, false);
                int s = p.Length;
                // From TLS 1.0 on, the encrypted block gets a 16-bit length prefix; SSL 3.0 writes
                // it without one.
                if (this.IsTls10OrLater())
                {
                    k.WriteUInt16(s);
                }
                // Since s equals p.Length, the offset is 0 and the whole block is written.
                k.WriteRange(p, p.Length - s, s);
            }
            else
            {
                throw new EdiException(278, "Public Key Encryption only supported with RSA certificates");
            }
        }

        #endregion Key material generators for TLS1.0/TLS1.2

        /// <summary>
        /// Uses the local certificate, which must have key type 1. It passes CryptoFactory.E either
        /// the shared default parameters, when NeedsLargeRsaKey is true, or the certificate's
        /// private parameters.
        /// </summary>
        public byte[] EncryptWithPublicKey(byte[] e)
        {
            CertificateHandle k = this.LocalCertificate;
            if (k.AZ() != 1)
            {
                throw new EdiException(278, "Public Key Encryption only supported with RSA certificates");
            }
            // One leading zero byte is removed from the result, if present.
            return HandshakeContext.StripLeadingZero(CryptoFactory.E(this.NeedsLargeRsaKey() ? GetDefaultRsaParameters() : this.GetRsaPrivateParameters(k), e, false));
        }

        /// <summary>
        /// PSS padding is requested only under TLS 1.3 with a peer scheme of 2052 to 2054.
        /// </summary>
        public bool VerifySignature(byte[] e, byte[] k, string l)
        {
            return this.VerifyWithCertificate(this.PeerCertificate, e, k, l, this.IsRsaPss(this.SignatureSchemeCode));
        }

        /// <summary>
        /// Same as VerifySignature, except that the caller chooses the PSS flag directly.
        /// </summary>
        public bool VerifySignatureHashed(byte[] e, byte[] k, string l, bool p)
        {
            return this.VerifyWithCertificate(this.PeerCertificate, e, k, l, p);
        }

        /// <summary>
        /// Dispatches on the certificate's key type: 1 uses RSA via CryptoService, 3 and 4 use the
        /// key from GetEccKey, and anything else uses DSA public parameters.
        /// </summary>
        private bool VerifyWithCertificate(CertificateHandle e, byte[] k, byte[] l, string p, bool s)
        {
            if (e.AZ() == 1)
            {
                CryptoService t = new CryptoService();
                t.InitializeRsa(this.GetRsaPublicParameters(e));
                return t.RsaVerifyWithPadding(l, k, p, s, p, -1, true);
            }
            if (e.AZ() == 3)
            {
                return CryptoFactory.E(this.GetEccKey(e), l, k, p);
            }
            if (e.AZ() == 4)
            {
                // Type 4 is given an empty hash name, so the data is not pre-hashed.
                return CryptoFactory.V(this.GetEccKey(e), l, k, "");
            }
            // GetDsaPublicParameters throws unless the type is 2, so any unknown key type ends in
            // EdiException 278.
            return CryptoFactory.E(this.GetDsaPublicParameters(e), l, k, p);
        }

        /// <summary>
        /// Signs e with the local certificate's key. RSA and type 3 keys can fall back to a key
        /// handle from the certificate store. Type 4 is used only under TLS 1.3, and any other case
        /// is signed as DSA with SHA1.
        /// </summary>
        public byte[] SignHash(byte[] e)
        {
            CertificateHandle k = this.LocalCertificate;
            if (k.AZ() == 1)
            {
                // The hash follows HashAlgorithmIndex (0 or unknown gives MD5SHA1, 1 gives SHA256,
                // 2 gives SHA384).
                string l = "MD5SHA1";
                if (this.HashAlgorithmIndex == 1)
                {
                    l = "SHA256";
                }
                if (this.HashAlgorithmIndex == 2)
                {
                    l = "SHA384";
                }
                // Under TLS 1.3, the hash comes from CertificateSchemeId instead, and unknown
                // scheme codes throw there.
                if (this.IsTls13())
                {
                    l = TlsHelper.SignatureHashName(this.CertificateSchemeId);
                }
                CryptoService p = new CryptoService();
                System.Security.Cryptography.RSAParameters s;
                // If reading private parameters fails, public parameters are used, which then fall
                // into the missing-D path below.
                try
                {
                    s = this.GetRsaPrivateParameters(k);
                }
                catch (System.Exception)
                {
                    s = this.GetRsaPublicParameters(k);
                }
                // Parameters with D and Modulus, or with P, Q and InverseQ, are used directly.
                // Without them, signing works only through a store handle of type 0 or 1 when
                // EmptyBytes.x() is true.
                if (s.D == null || s.Modulus == null)
                {
                    if (s.P == null || s.Q == null || s.InverseQ == null)
                    {
                        try
                        {
                            if (EmptyBytes.x() && k.GetStoreHandle() != System.IntPtr.Zero)
                            {
                                if (k.GetStoreType() == 0 || k.GetStoreType() == 1)
                                {
                                    System.IntPtr t = k.GetStoreHandle();
                                    p.InitializeRsaFromHandle(t);
                                }
                                else
                                {
                                    throw new CryptographicException("Unable to sign data (No private keys)");
                                }
                            }
                            else
                            {
                                throw new CryptographicException("Unable to sign data (No private keys)");
                            }
                        }
                        catch
                        {
                            // Every failure in the handle path is rethrown as this same
                            // CryptographicException, including exceptions from
                            // InitializeRsaFromHandle.
                            throw new CryptographicException("Unable to sign data (No private keys)");
                        }
                    }
                    else
                    {
                        p.InitializeRsa(s);
                    }
                }
                else
                {
                    p.InitializeRsa(s);
                }
                // The hash name is passed twice, and PSS is chosen by this side's
                // CertificateSchemeId under TLS 1.3.
                return p.RsaSignWithPadding(e, l, this.IsRsaPss(this.CertificateSchemeId), l, -1);
            }
            // Key type 3 picks its hash name by the same rules as the RSA branch.
            if (k.AZ() == 3)
            {
                string u = "MD5SHA1";
                if (this.HashAlgorithmIndex == 1)
                {
                    u = "SHA256";
                }
                if (this.HashAlgorithmIndex == 2)
                {
                    u = "SHA384";
                }
                if (this.IsTls13())
                {
                    u = TlsHelper.SignatureHashName(this.CertificateSchemeId);
                }
                SshKeyBlob x;
                // The key is first requested from CertificateHelper.bG with false, and only after
                // an exception with true.
                try
                {
                    x = (SshKeyBlob)CertificateHelper.bG(k, false);
                }
                catch (System.Exception)
                {
                    x = (SshKeyBlob)CertificateHelper.bG(k, true);
                }
                // When x.R() is false, signing falls back to the certificate store handle, with
                // the same type 0 or 1 rule and the same single error message as the RSA branch.
                if (!x.R())
                {
                    try
                    {
                        if (EmptyBytes.x() && k.GetStoreHandle() != System.IntPtr.Zero)
                        {
                            if (k.GetStoreType() == 0 || k.GetStoreType() == 1)
                            {
                                System.IntPtr z = k.GetStoreHandle();
                                CryptoService ag = new CryptoService();
                                ag.InitializeEdDsaFromHandle(z);
                                byte[] aa = ag.EdDsaSignWithContext(e, 1);
                                return aa;
                            }
                            else
                            {
                                throw new CryptographicException("Unable to sign data (No private keys)");
                            }
                        }
                        else
                        {
                            throw new CryptographicException("Unable to sign data (No private keys)");
                        }
                    }
                    catch
                    {
                        throw new CryptographicException("Unable to sign data (No private keys)");
                    }
                }
                return CryptoFactory.Y(x, e, u, false, (string)null, 0, true);
            }
            // Type 4 is signed here only under TLS 1.3, with an empty hash name; in other versions
            // it reaches the DSA path below.
            if (this.IsTls13() && k.AZ() == 4)
            {
                SshKeyBlob ae = this.GetEccKey(k);
                return CryptoFactory.U(ae, e, "");
            }
            // The DSA result is split into its first 20 bytes and the rest, and the two parts go
            // to CryptoFactory.Lw. A 40-byte result gives 20 + 20; one shorter than 20 bytes makes
            // the second array size negative and throws.
            byte[] ai = CryptoFactory.q(this.GetDsaPrivateParameters(k), e, "SHA1");
            byte[] ab = new byte[20];
            byte[] ac = new byte[ai.Length - ab.Length];
            ArrayUtil.C(ai, 0, ab, 0, ab.Length);
            ArrayUtil.C(ai, ab.Length, ac, 0, ac.Length);
            return CryptoFactory.Lw(ab, ac);
        }

        /// <summary>
        /// Removes at most one leading zero byte: {0, 0, 5} becomes {0, 5}, and {0x80, 1} is
        /// returned as the same array. An empty array throws on e[0].
        /// </summary>
        public static byte[] StripLeadingZero(byte[] e)
        {
            if (e[0] == 0)
            {
                byte[] k = new byte[e.Length - 1];
                ArrayUtil.C(e, 1, k, 0, k.Length);
                return k;
            }
            return e;
        }

        /// <summary>
        /// A null certificate throws EdiException 278. A key that is not an RsaPrivateKey throws
        /// InvalidCastException.
        /// </summary>
        private System.Security.Cryptography.RSAParameters GetRsaPrivateParameters(CertificateHandle e)
        {
            if (e == null)
            {
                throw new EdiException(278, "Have no Certificate to get private keys from");
            }
            System.Security.Cryptography.RSAParameters k;
            k = new System.Security.Cryptography.RSAParameters();
            RsaPrivateKey l = (RsaPrivateKey)e.GetPublicKeyInfo();
            k.Modulus = this.ToUnsignedBytes(l.eG());
            k.D = this.ToUnsignedBytes(l.em());
            // Only keys of type RsaCrtKey fill Exponent and the CRT parts. Others leave P, Q and
            // InverseQ null, which SignHash checks before choosing a signing path.
            if (l is RsaCrtKey)
            {
                RsaCrtKey p = (RsaCrtKey)l;
                k.Exponent = this.ToUnsignedBytes(p.eF());
                k.P = this.ToUnsignedBytes(p.eA());
                k.Q = this.ToUnsignedBytes(p.eP());
                k.DP = this.ToUnsignedBytes(p.ed());
                k.DQ = this.ToUnsignedBytes(p.eZ());
                k.InverseQ = this.ToUnsignedBytes(p.uO());
            }
            return k;
        }

        /// <summary>
        /// Requires a non-null certificate of key type 1, else throws 278. Parameters stored by
        /// SetRsaParameters take precedence over the certificate's own key.
        /// </summary>
        private System.Security.Cryptography.RSAParameters GetRsaPublicParameters(CertificateHandle e)
        {
            if (e != null && e.AZ() == 1)
            {
                if (this.hasRsaParameters)
                {
                    return this.rsaParameters;
                }
                RsaKey k = (RsaKey)e.GetKeyObject();
                System.Security.Cryptography.RSAParameters l;
                l = new System.Security.Cryptography.RSAParameters();
                // A null key object yields parameters whose Modulus and Exponent are null rather
                // than an exception.
                if (k != null)
                {
                    l.Modulus = this.ToUnsignedBytes(k.eG());
                    l.Exponent = this.ToUnsignedBytes(k.eI());
                }
                return l;
            }
            throw new EdiException(278, "No RSA Public Key Available");
        }

        /// <summary>
        /// Fills X from the private key and P, G, Q from its parameter set. Any part that is
        /// missing stays null instead of throwing.
        /// </summary>
        private System.Security.Cryptography.DSAParameters GetDsaPrivateParameters(CertificateHandle e)
        {
            if (e == null)
            {
                throw new EdiException(278, "Have no Certificate to get private keys from");
            }
            DsaPrivateKey k = (DsaPrivateKey)e.GetPublicKeyInfo();
            System.Security.Cryptography.DSAParameters l;
            l = new System.Security.Cryptography.DSAParameters();
            DsaParameterSet p = null;
            if (k != null)
            {
                l.X = this.ToUnsignedBytes(k.uB());
                p = k.ut();
            }
            if (p != null)
            {
                l.P = this.ToUnsignedBytes(p.uX());
                l.G = this.ToUnsignedBytes(p.uy());
                l.Q = this.ToUnsignedBytes(p.uN());
            }
            return l;
        }

        /// <summary>
        /// Requires key type 2 and a key object, else throws 278. Y comes from the key and P, G, Q
        /// from its parameter set when present.
        /// </summary>
        private System.Security.Cryptography.DSAParameters GetDsaPublicParameters(CertificateHandle e)
        {
            if (e != null && e.AZ() == 2)
            {
                DsaKey k = (DsaKey)e.GetKeyObject();
                if (k != null)
                {
                    System.Security.Cryptography.DSAParameters l;
                    l = new System.Security.Cryptography.DSAParameters();
                    DsaParameterSet p = null;
                    if (k != null)
                    {
                        l.Y = this.ToUnsignedBytes(k.uK());
                        p = k.ut();
                    }
                    if (p != null)
                    {
                        l.P = this.ToUnsignedBytes(p.uX());
                        l.G = this.ToUnsignedBytes(p.uy());
                        l.Q = this.ToUnsignedBytes(p.uN());
                    }
                    return l;
                }
            }
            throw new EdiException(278, "No DSA Public Key Available");
        }

        /// <summary>
        /// Type 4 certificates are read through CertificateHelper.x, and all others through
        /// CertificateHelper.p.
        /// </summary>
        private SshKeyBlob GetEccKey(CertificateHandle e)
        {
            if (e.AZ() == 4)
            {
                return (SshKeyBlob)CertificateHelper.x(e);
            }
            return (SshKeyBlob)CertificateHelper.p(e);
        }

        /// <summary>
        /// Rebuilds the number with sign 1 from e.k() and drops one leading zero byte, giving the
        /// unsigned big-endian form RSAParameters and DSAParameters take. null maps to null.
        /// </summary>
        private byte[] ToUnsignedBytes(BigNumber e)
        {
            if (e == null)
            {
                return null;
            }
            BigNumber k = new BigNumber(1, e.k());
            return HandshakeContext.StripLeadingZero(k.k());
        }

        /// <summary>
        /// True only under TLS 1.3 for codes 2052 to 2054; 0x0809 to 0x080B are not treated as PSS
        /// here.
        /// </summary>
        private bool IsRsaPss(int e)
        {
            return this.IsTls13() && (e == 2052 || e == 2053 || e == 2054);
        }

        /// <summary>
        /// Defaults to client, and it decides key routing, certificate choice and finished labels,
        /// so a server must set it to false before any of these calls.
        /// </summary>
        public bool IsClient = true;

        /// <summary>
        /// Whatever the role, PrimaryCipher holds the direction the client writes and
        /// SecondaryCipher the direction the server writes.
        /// </summary>
        public CipherContext PrimaryCipher = new CipherContext();

        public CipherContext SecondaryCipher = new CipherContext();

        /// <summary>
        /// Guards the one-time creation of defaultRsaParameters in GetDefaultRsaParameters.
        /// </summary>
        private static object defaultRsaLock = new object();

        private static bool defaultRsaReady = false;
    }
}
