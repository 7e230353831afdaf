/*
 * Static helpers for the TLS code: joining byte arrays, the label and context byte strings used
 * for key derivation, Finished and CertificateVerify, names for alert codes, and a parser for
 * comma-separated distinguished names and alternative names that is used to match a host name. It
 * also has two-way tables between signature-scheme and group names and their numeric ids. Apart
 * from an empty constructor, every member is static. The lookups are plain if-chains or switches
 * that either throw or return a fallback string for unknown input.
 */
using System;

namespace SqlFunctions
{
	internal sealed class TlsUtilities
	{
		public TlsUtilities()
		{
		}

		/// <summary>
		/// When one input is empty it returns the other input itself rather than a copy, so a
		/// caller that changes the result may also change that argument. Neither argument may be
		/// null.
		/// </summary>
		internal static byte[] ConcatTwo(byte[] first, byte[] second)
		{
			if (second.Length == 0)
			{
				return first;
			}
			if (first.Length == 0)
			{
				return second;
			}
			byte[] array = new byte[first.Length + second.Length];
			ArrayHelper.b((Array)first, 0, (Array)array, 0, first.Length);
			ArrayHelper.b((Array)second, 0, (Array)array, first.Length, second.Length);
			return array;
		}

		/// <summary>
		/// Always allocates a new array, even when some of the parts are empty.
		/// </summary>
		internal static byte[] ConcatThree(byte[] first, byte[] second, byte[] third)
		{
			byte[] array = new byte[first.Length + second.Length + third.Length];
			ArrayHelper.b((Array)first, 0, (Array)array, 0, first.Length);
			ArrayHelper.b((Array)second, 0, (Array)array, first.Length, second.Length);
			ArrayHelper.b((Array)third, 0, (Array)array, first.Length + second.Length, third.Length);
			return array;
		}

		public static byte[] WildcardBytes = ByteUtility.vf("*");

		/// <summary>
		/// These are the TLS PRF labels for the master secret, Finished and key expansion; the
		/// uppercase CLNT and SRVR tags below are the SSL 3.0 sender values that GetFinishedLabel
		/// picks.
		/// </summary>
		public static byte[] MasterSecretLabel = ByteUtility.vL("master secret");

		public static byte[] ClientFinishedLabel = ByteUtility.vL("client finished");

		public static byte[] ServerFinishedLabel = ByteUtility.vL("server finished");

		public static byte[] KeyExpansionLabel = ByteUtility.vL("key expansion");

		public static byte[] ClientWriteKeyLabel = ByteUtility.vL("client write key");

		public static byte[] ServerWriteKeyLabel = ByteUtility.vL("server write key");

		public static byte[] IvBlockLabel = ByteUtility.vL("IV block");

		public static byte[] ClientSenderTag = ByteUtility.vL("CLNT");

		public static byte[] ServerSenderTag = ByteUtility.vL("SRVR");

		public static uint NoErrorCode = 0u;

		public static uint ErrorCodeBase = 2148204801u;

		public static uint ErrorCodeBaseAlt = 2148204809u;

		/// <summary>
		/// These are the TLS 1.3 key-schedule labels, together with the CertificateVerify context
		/// strings used by TlsHandshakeState.ComputeCertificateVerify.
		/// </summary>
		public static byte[] ExternalPskBinderLabel = ByteUtility.vL("external psk binder key");

		public static byte[] ResumptionPskBinderLabel = ByteUtility.vL("resumption psk binder key");

		public static byte[] ClientEarlyTrafficLabel = ByteUtility.vL("client early traffic secret");

		public static byte[] EarlyExporterMasterLabel = ByteUtility.vL("early exporter master secret");

		public static byte[] ExporterMasterLabel = ByteUtility.vL("exporter master secret");

		public static byte[] ResumptionMasterLabel = ByteUtility.vL("resumption master secret");

		public static byte[] FinishedLabel = ByteUtility.vL("finished");

		public static byte[] ServerCertificateVerifyContext = ByteUtility.vL("TLS 1.3, server CertificateVerify");

		public static byte[] ClientCertificateVerifyContext = ByteUtility.vL("TLS 1.3, client CertificateVerify");

		public static byte[] ClientHandshakeTrafficLabel = ByteUtility.vL("c hs traffic");

		public static byte[] ServerHandshakeTrafficLabel = ByteUtility.vL("s hs traffic");

		public static byte[] ClientApplicationTrafficLabel = ByteUtility.vL("c ap traffic");

		public static byte[] ServerApplicationTrafficLabel = ByteUtility.vL("s ap traffic");

		public static byte[] DerivedLabel = ByteUtility.vL("derived");

		public static byte[] EmptyBytes = ByteUtility.vL("");

		public static byte[] DowngradeMarkerTls13 = new byte[]
		{
			68,
			79,
			87,
			78,
			71,
			82,
			68,
			1
		};

		public static byte[] DowngradeMarkerTls12 = new byte[]
		{
			68,
			79,
			87,
			78,
			71,
			82,
			68,
			0
		};

		public static byte[] EmptyByteArray = new byte[0];

		/// <summary>
		/// Code 1 with earlyData true is reported as end of early data before the switch is
		/// reached; without earlyData, code 1 falls to the default name.
		/// </summary>
		internal static string AlertName(int alert, bool earlyData)
		{
			if (1 == alert && earlyData)
			{
				return "ENDOFEARLYDATA";
			}
			switch (alert)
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
		/// Accepts only 20 to 23 inclusive and rejects every other byte.
		/// </summary>
		internal static bool IsRecordContentType(byte contentType)
		{
			return contentType >= 20 && contentType <= 23;
		}

		/// <summary>
		/// Throws FormatException for characters that are not hex digits and OverflowException for
		/// values beyond 32 bits.
		/// </summary>
		internal static int ParseHex(string hex)
		{
			return Convert.ToInt32(hex, 16);
		}

		/// <summary>
		/// These are the characters that ParseList takes literally after a backslash, instead of
		/// starting a two-digit hex escape.
		/// </summary>
		internal static bool NeedsQuoting(char value)
		{
			return value == ',' || value == '=' || value == '+' || value == '<' || value == '>' || value == '#' || value == ':' || value == ';' || value == '\\' || value == '"';
		}

		/// <summary>
		/// Splits the string on commas that are neither quoted nor escaped, and trims each item.
		/// Outside quotes, a backslash is followed either by one special character taken literally
		/// or by two hex digits that become one character. Inside quotes, a backslash makes the
		/// next character literal, and the quote marks themselves are dropped. For example,
		/// CN=a\,b, O=x gives CN=a,b and O=x, and \2C also yields a comma.
		/// </summary>
		internal static PathSegmentList ParseList(string value)
		{
			string text = "";
			PathSegmentList list = new PathSegmentList();
			bool escaped = false;
			bool quoted = false;
			string hexDigits = "";
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (quoted)
				{
					if (escaped)
					{
						text += c.ToString();
						escaped = false;
					}
					else if (c == '\\')
					{
						escaped = true;
					}
					else if (c == '"')
					{
						quoted = false;
					}
					else
					{
						text += c.ToString();
					}
				}
				else if (escaped)
				{
					// A special character ends the escape at once. Otherwise the first character
					// is held and the second completes a two-digit hex code, so 4 followed by 1
					// gives 'A'.
					if (TlsUtilities.NeedsQuoting(c))
					{
						text += c.ToString();
						escaped = false;
					}
					else if (hexDigits.Length == 0)
					{
						hexDigits += c.ToString();
					}
					else
					{
						hexDigits += c.ToString();
						text += ((char)TlsUtilities.ParseHex(hexDigits)).ToString();
						escaped = false;
					}
				}
				else if (c == ',')
				{
					// An empty item between two commas is still added, as an empty string.
					list.Add(text.Trim());
					text = "";
				}
				else if (c == '\\')
				{
					escaped = true;
					hexDigits = "";
				}
				else if (c == '"')
				{
					quoted = true;
				}
				else
				{
					text += c.ToString();
				}
			}
			// A trailing part is kept only if it is non-empty before trimming, so a final comma
			// adds nothing while trailing spaces add an empty item. A half-finished hex escape at
			// the end is lost.
			if (text.Length > 0)
			{
				list.Add(text.Trim());
			}
			return list;
		}

		/// <summary>
		/// Items are lowercased with the invariant culture, and only the first item starting with
		/// cn= is matched; any later CN entries are ignored even when the first fails. The 3 passed
		/// to ByteUtility.Qs is the length of that prefix.
		/// </summary>
		internal static bool MatchesCommonName(string subject, string hostName)
		{
			PathSegmentList list = TlsUtilities.ParseList(subject);
			for (int i = 0; i < list.Y(); i++)
			{
				string text = ((string)list.s(i)).ToLower(global::System.Globalization.CultureInfo.InvariantCulture);
				if (text.StartsWith("cn=", global::System.StringComparison.Ordinal))
				{
					return HostNameMatcher.Matches(hostName, ByteUtility.Qs(text, 3), true);
				}
			}
			return false;
		}

		/// <summary>
		/// The early exit depends on ByteUtility.vp holding for either input. It returns true at
		/// the first dns: or ip: entry that matches and skips other kinds of entry; the 4 and 3
		/// passed to ByteUtility.Qs are the prefix lengths.
		/// </summary>
		internal static bool MatchesDnsOrIp(string alternativeNames, string hostName)
		{
			if (ByteUtility.vp(alternativeNames) || ByteUtility.vp(hostName))
			{
				return false;
			}
			PathSegmentList list = TlsUtilities.ParseList(alternativeNames);
			for (int i = 0; i < list.Y(); i++)
			{
				string text = ((string)list.s(i)).ToLower(global::System.Globalization.CultureInfo.InvariantCulture);
				if ((text.StartsWith("dns:", global::System.StringComparison.Ordinal) && HostNameMatcher.Matches(hostName, ByteUtility.Qs(text, 4), true)) || (text.StartsWith("ip:", global::System.StringComparison.Ordinal) && HostNameMatcher.Matches(hostName, ByteUtility.Qs(text, 3), true)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Eleven names map one-to-one onto the ids that SignatureSchemeName maps back. An unknown
		/// name throws here, while SignatureSchemeName returns an unknown id as decimal text.
		/// </summary>
		internal static int SignatureSchemeFromName(string name)
		{
			if (ByteUtility.QK(name, "rsa_pkcs1_sha256"))
			{
				return 1025;
			}
			if (ByteUtility.QK(name, "rsa_pkcs1_sha384"))
			{
				return 1281;
			}
			if (ByteUtility.QK(name, "rsa_pkcs1_sha512"))
			{
				return 1537;
			}
			if (ByteUtility.QK(name, "ecdsa_secp256r1_sha256"))
			{
				return 1027;
			}
			if (ByteUtility.QK(name, "ecdsa_secp384r1_sha384"))
			{
				return 1283;
			}
			if (ByteUtility.QK(name, "ecdsa_secp521r1_sha512"))
			{
				return 1539;
			}
			if (ByteUtility.QK(name, "rsa_pss_sha256"))
			{
				return 2052;
			}
			if (ByteUtility.QK(name, "rsa_pss_sha384"))
			{
				return 2053;
			}
			if (ByteUtility.QK(name, "rsa_pss_sha512"))
			{
				return 2054;
			}
			if (ByteUtility.QK(name, "ed25519"))
			{
				return 2055;
			}
			if (ByteUtility.QK(name, "ed448"))
			{
				return 2056;
			}
			throw new CngException("Not supported signature scheme:" + name);
		}

		internal static string SignatureSchemeName(int scheme)
		{
			if (scheme == 1025)
			{
				return "rsa_pkcs1_sha256";
			}
			if (scheme == 1281)
			{
				return "rsa_pkcs1_sha384";
			}
			if (scheme == 1537)
			{
				return "rsa_pkcs1_sha512";
			}
			if (scheme == 1027)
			{
				return "ecdsa_secp256r1_sha256";
			}
			if (scheme == 1283)
			{
				return "ecdsa_secp384r1_sha384";
			}
			if (scheme == 1539)
			{
				return "ecdsa_secp521r1_sha512";
			}
			if (scheme == 2052)
			{
				return "rsa_pss_sha256";
			}
			if (scheme == 2053)
			{
				return "rsa_pss_sha384";
			}
			if (scheme == 2054)
			{
				return "rsa_pss_sha512";
			}
			if (scheme == 2055)
			{
				return "ed25519";
			}
			if (scheme == 2056)
			{
				return "ed448";
			}
			return "" + scheme;
		}

		/// <summary>
		/// Covers more ids than SignatureSchemeName does: 2057 to 2059, and in the nested switch
		/// 513 and 515, which map to SHA1. 2055 and 2056 map to an empty name, matching
		/// ComputeCertificateVerify, which skips hashing for them. Any other id throws.
		/// </summary>
		internal static string SignatureHashName(int scheme)
		{
			string result = "";
			switch (scheme)
			{
			case 1025:
				result = "SHA256";
				break;
			case 1027:
				result = "SHA256";
				break;
			case 1281:
				result = "SHA384";
				break;
			case 1283:
				result = "SHA384";
				break;
			case 1537:
				result = "SHA512";
				break;
			case 1539:
				result = "SHA512";
				break;
			case 2052:
				result = "SHA256";
				break;
			case 2053:
				result = "SHA384";
				break;
			case 2054:
				result = "SHA512";
				break;
			case 2055:
				result = "";
				break;
			case 2056:
				result = "";
				break;
			case 2057:
				result = "SHA256";
				break;
			case 2058:
				result = "SHA384";
				break;
			case 2059:
				result = "SHA512";
				break;
			default:
				switch (scheme)
				{
				case 513:
					result = "SHA1";
					break;
				case 515:
					result = "SHA1";
					break;
				default:
					throw new CngException("Unknown signature scheme:" + scheme);
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Ten group names map to ids, which GroupName maps back. Unknown names throw here, while
		/// GroupName returns a message string for unknown ids instead of throwing.
		/// </summary>
		internal static int GroupFromName(string name)
		{
			if (ByteUtility.QK(name, "ffdhe_2048"))
			{
				return 256;
			}
			if (ByteUtility.QK(name, "ffdhe_3072"))
			{
				return 257;
			}
			if (ByteUtility.QK(name, "ffdhe_4096"))
			{
				return 258;
			}
			if (ByteUtility.QK(name, "ffdhe_6144"))
			{
				return 259;
			}
			if (ByteUtility.QK(name, "ffdhe_8192"))
			{
				return 260;
			}
			if (ByteUtility.QK(name, "ecdhe_secp256r1"))
			{
				return 23;
			}
			if (ByteUtility.QK(name, "ecdhe_secp384r1"))
			{
				return 24;
			}
			if (ByteUtility.QK(name, "ecdhe_secp521r1"))
			{
				return 25;
			}
			if (ByteUtility.QK(name, "ecdhe_x25519"))
			{
				return 29;
			}
			if (ByteUtility.QK(name, "ecdhe_x448"))
			{
				return 30;
			}
			throw new CngException("Not supported group:" + name);
		}

		internal static string GroupName(int group)
		{
			if (group == 256)
			{
				return "ffdhe_2048";
			}
			if (group == 257)
			{
				return "ffdhe_3072";
			}
			if (group == 258)
			{
				return "ffdhe_4096";
			}
			if (group == 259)
			{
				return "ffdhe_6144";
			}
			if (group == 260)
			{
				return "ffdhe_8192";
			}
			if (group == 23)
			{
				return "ecdhe_secp256r1";
			}
			if (group == 24)
			{
				return "ecdhe_secp384r1";
			}
			if (group == 25)
			{
				return "ecdhe_secp521r1";
			}
			if (group == 29)
			{
				return "ecdhe_x25519";
			}
			if (group == 30)
			{
				return "ecdhe_x448";
			}
			return "Unknown group name for id: " + group;
		}

		/// <summary>
		/// Only the five ffdhe groups and the three secp curves have a size; for example, 25 gives
		/// 521. Ids 29 and 30, although GroupName knows them, throw here like any unknown id.
		/// </summary>
		internal static int GroupBitLength(int group)
		{
			if (group == 256)
			{
				return 2048;
			}
			if (group == 257)
			{
				return 3072;
			}
			if (group == 258)
			{
				return 4096;
			}
			if (group == 259)
			{
				return 6144;
			}
			if (group == 260)
			{
				return 8192;
			}
			if (group == 23)
			{
				return 256;
			}
			if (group == 24)
			{
				return 384;
			}
			if (group == 25)
			{
				return 521;
			}
			throw new CngException("Not supported gid:" + group);
		}
	}
}
