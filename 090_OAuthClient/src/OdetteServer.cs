/*
 * Runs the server side of an OFTP exchange. OftpMessages holds static helpers that turn numeric
 * abort, file-error and reason codes into two-character codes or text, name protocol commands,
 * build temporary file paths and choose a buffer size. OdetteServer extends OftpSessionBase and
 * keeps server-wide defaults. CreateSession copies those defaults into each new OftpSession, and
 * ReadOrWriteSetting reads or writes both the defaults and per-session values by name, passing
 * unknown names to the base class. Session events reach a ServerEventSink only when the
 * constructor's owner is one; Listening can be switched on only after a non-blank ServerSSID is
 * set.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;

namespace OAuthClient
{
	/// <summary>
	/// Every member is static and touches no instance data, so callers need no setup; only
	/// CreateTempFile takes a lock, on an object the caller supplies.
	/// </summary>
	internal sealed class OftpMessages
	{
		/// <summary>
		/// Abort codes 1–9 get a leading zero (5 → "05") and 10–12 pass through ("11"). Anything
		/// else, including 0, negatives and 99 itself, collapses to "99".
		/// </summary>
		public static string FormatCode(int code)
		{
			if (code >=  1 && code <=  9)
			{
				return "0" + code;
			}
			if (code >= 10 && code <= 12)
			{
				return "" + code;
			}
			return "99";
		}

		/// <summary>
		/// A non-empty caller message always wins over the table. For null or empty it falls back
		/// to the code's text, so AbortMessage(4, "") gives "Invalid password.", and any code
		/// outside 1–12 gets the same text as 99.
		/// </summary>
		public static string AbortMessage(int code, string message)
		{
			if (message != null && message.Length > 0)
			{
				return message;
			}
			switch (code)
			{
				case   1: return "Command not recognised.";
				case   2: return "Protocol violation.";
				case   3: return "User code not known.";
				case   4: return "Invalid password.";
				case   5: return "Local site emergency close down.";
				case   6: return "Command contained invalid data.";
				case   7: return "Exchange Buffer size error.";
				case   8: return "Resources not available.";
				case   9: return "Time out.";
				case  10: return "Mode or capabilities incompatible.";
				case  11: return "Invalid challenge response.";
				case  12: return "Secure authentication requirements incompatible.";
				case  99: return "Unspecified Abort code.";
				default : return "Unspecified Abort code.";
			}
		}

		/// <summary>
		/// The ranges differ from FormatCode: 1–6 and 10–20 are valid, so 6 → "06" and 15 → "15",
		/// while 7, 8 and 9 fall through to "99".
		/// </summary>
		public static string FormatReasonCode(int code)
		{
			try
			{
				if (code >= 1 && code <= 6)
				{
					return "0" + code.ToString();
				}
				if (code >= 10 && code <= 20)
				{
					return "" + code;
				}
				return "99";
			}
			catch (Exception)
			{
				return "99";
			}
		}

		/// <summary>
		/// Null or empty becomes "99", which maps to "Unspecified reason.". A number goes to
		/// GetFileErrorText, and text that int.Parse rejects, such as "A1", comes back unchanged. A
		/// parsed number missing from the table, such as "07", yields "" rather than the input.
		/// </summary>
		public static string ResolveFileReason(string reason)
		{
			if (reason == null || reason.Length == 0)
			{
				reason = "99";
			}
			try
			{
				return GetFileErrorText(int.Parse(reason));
			}
			catch (Exception)
			{
				return reason;
			}
		}

		/// <summary>
		/// Covers 1–6, 10–20 and 99; any other code returns "", so an empty result means the code
		/// is not in this table.
		/// </summary>
		public static string GetFileErrorText(int code)
		{
			switch (code)
			{
				case   1: return "Invalid filename.";
				case   2: return "Invalid destination.";
				case   3: return "Invalid origin.";
				case   4: return "Storage record format not supported.";
				case   5: return "Maximum record length not supported.";
				case   6: return "File size is too big.";
				case  10: return "Invalid record count.";
				case  11: return "Invalid byte count.";
				case  12: return "Access method failure.";
				case  13: return "Duplicate file.";
				case  14: return "File direction refused.";
				case  15: return "Cipher suite not supported.";
				case  16: return "Encrypted file not allowed.";
				case  17: return "Unencrypted file not allowed.";
				case  18: return "Compression not allowed.";
				case  19: return "Signed file not allowed.";
				case  20: return "Unsigned file not allowed.";
				case  99: return "Unspecified reason.";
				default : return "";
			}
		}

		/// <summary>
		/// Repeats every GetFileErrorText entry and adds 21–23. The entries are duplicated, not
		/// shared, so a change to one table does not reach the other.
		/// </summary>
		public static string GetFileErrorTextExtended(int code)
		{
			switch (code)
			{
				case   1: return "Invalid filename.";
				case   2: return "Invalid destination.";
				case   3: return "Invalid origin.";
				case   4: return "Storage record format not supported.";
				case   5: return "Maximum record length not supported.";
				case   6: return "File size is too big.";
				case  10: return "Invalid record count.";
				case  11: return "Invalid byte count.";
				case  12: return "Access method failure.";
				case  13: return "Duplicate file.";
				case  14: return "File direction refused.";
				case  15: return "Cipher suite not supported.";
				case  16: return "Encrypted file not allowed.";
				case  17: return "Unencrypted file not allowed.";
				case  18: return "Compression not allowed.";
				case  19: return "Signed file not allowed.";
				case  20: return "Unsigned file not allowed.";
				case  21: return "Invalid file signature.";
				case  22: return "File decryption failure.";
				case  23: return "File decompression failure.";
				case  99: return "Unspecified reason.";
				default : return "";
			}
		}

		/// <summary>
		/// Uses its own numbering, separate from the file-error tables: 11 here is "Invalid file
		/// name", while GetFileErrorText(11) is "Invalid byte count.". Unknown codes are embedded
		/// in the text, so 42 gives "Unknown reason(42)" rather than "".
		/// </summary>
		public static string GetReasonText(int code)
		{
			switch (code)
			{
				case    3: return "User code not known";
				case    4: return "Invalid password";
				case    9: return "Unspecified reason";
				case   11: return "Invalid file name";
				case   12: return "Invalid destination";
				case   13: return "Invalid origin";
				case   14: return "Invalid storage record format.";
				case   15: return "Maximum record length not supported.";
				case   16: return "File size too big.";
				case   20: return "Invalid record count.";
				case   21: return "Invalid byte count.";
				case   22: return "Access method failure.";
				case   23: return "Duplicate file.";
				case   24: return "File direction refused.";
				case   25: return "Cipher suite not supported.";
				case   26: return "Encrypted file not allowed.";
				case   27: return "Unencrypted file not allowed.";
				case   28: return "Compression not allowed.";
				case   29: return "Signed file not allowed.";
				case   30: return "Unsigned file not allowed";
				case   31: return "File signature not valid.";
				case   32: return "File decompression failed.";
				case   33: return "File decryption failed.";
				case   34: return "File processing failed.";
				case   35: return "Not delivered to recipient.";
				case   36: return "Not acknowledged by recipient.";
				case   50: return "Transmission stopped by the operator.";
				case   90: return "File size incompatible with recipient's protocol version.";
				case   99: return "Unspecified reason.";
				default:   return "Unknown reason(" + code + ")";
			}
		}

		/// <summary>
		/// Returns 0, 1 or 2 for the three exact, case-sensitive names and -1 for anything else. A
		/// null operation throws NullReferenceException at the first Equals.
		/// </summary>
		public static int ParseCertificateOperation(string operation)
		{
			if (operation.Equals("ODETTE_CERTIFICATE_REQUEST"))
			{
				return 0;
			}
			if (operation.Equals("ODETTE_CERTIFICATE_REPLACE"))
			{
				return 1;
			}
			if (operation.Equals("ODETTE_CERTIFICATE_DELIVER"))
			{
				return 2;
			}
			return -1;
		}

		public static string GetCommandName(int command)
		{
			// Starts from the decimal string, so a code without a name, including the listed cases
			// that only break, comes back as digits, e.g. 66 → "66".
			string name = command + "";
			switch (command)
			{
				case  73: name = "SSRM (Start Session Ready Message)"; break;
				case  88: name = "SSID (Start Session)"; break;
				case  72: name = "SFID (Start File)"; break;
				case  50: name = "SFPA (Start File Positive Answer)"; break;
				case  51: name = "SFNA (Start File Negative Answer)"; break;
				case  68: name = "DATA (Data Exchange Buffer)"; break;
				case  67: name = "CDT (Set Credit)"; break;
				case  84: name = "EFID (End File)"; break;
				case  52: name = "EFPA (End File Positive Answer)"; break;
				case  53: name = "EFNA (End File Negative Answer)"; break;
				case  70: name = "ESID (End Session)"; break;
				case  82: name = "CD (Change Direction)"; break;
				case  69: name = "EERP (End to End Response)"; break;
				case  78: name = "NERP (Negative End Response)"; break;
				case  80: name = "RTR (Ready To Receive)"; break;
				case  74: name = "SECD (Security Change Direction)"; break;
				case  65: name = "AUCH (Authentication Challenge)"; break;
				case  83: name = "AURP (Authentication Response)"; break;
				case  66: break;
				case  71: break;
				case  75: break;
				case  76: break;
				case  77: break;
				case  79: break;
				case  81: break;
				case  85: break;
				case  86: break;
				case  87: break;
			}
			return name;
		}

		/// <summary>
		/// The whole sequence runs under the caller's syncRoot, so concurrent callers sharing that
		/// object go through it one at a time.
		/// </summary>
		public static string CreateTempFile(string directory, string fileName, object syncRoot)
		{
			lock (syncRoot)
			{
				// Every later step derives from this FileUtility. Each failure path calls N on the
				// current one before throwing.
				FileUtility     tempFile = FileUtility.g("ipw", "tmp");
				string  result;
				// An empty directory skips this step. Otherwise a FileUtility is built from
				// directory combined with tempFile.t(), and if CollectionHelper.D returns false
				// the method calls N on the original and throws.
				if (directory.Length > 0)
				{
					FileUtility moved = new FileUtility(Path.Combine(directory, tempFile.t()));
					if (!CollectionHelper.D(tempFile, moved))
					{
						tempFile.N();
						throw new ProtocolException(0x130, "Failed to create the temporary file \"" + moved.t() + "\" in the directory \"" + directory + "\".");
					}
					tempFile = moved;
				}
				if (fileName.Length > 0)
				{
					// Only what t() returns for the supplied name is kept, and it is combined with
					// tempFile.E(), so any directory part of fileName is not used.
					fileName = new FileUtility(fileName).t();
					FileUtility named = new FileUtility(Path.Combine(tempFile.E(), fileName));
					// N is called on named first only when no directory was given and named.q()
					// holds. Any exception there is swallowed, and the following D call alone
					// decides success.
					if (directory.Length == 0 && named.q())
					{
						try
						{
							named.N();
						}
						catch (Exception)
						{
						}
					}
					if (!CollectionHelper.D(tempFile, named))
					{
						tempFile.N();
						throw new ProtocolException(0x130, "Failed to create the temporary file \"" + named.t() + "\" in the directory \"" + directory + "\".");
					}
					tempFile = named;
				}
				// ED() is read before N() is called on tempFile, so the returned string is
				// captured first.
				result = tempFile.ED();
				tempFile.N();
				// Without a file name, ArrayUtil.Y() is appended to the result; with one, the
				// result is returned as is.
				if (fileName.Length <= 0)
				{
					return result + ArrayUtil.Y();
				}
				return result;
			}
		}

		/// <summary>
		/// Modes 0 and 1, or disabled, give 0 whatever the size; modes 2 and 3 turn a size of 0
		/// into 4096; every other case returns size unchanged. For example (2, false, 0) → 4096,
		/// (2, false, 512) → 512 and (5, false, 0) → 0.
		/// </summary>
		public static int GetBufferSize(int mode, bool disabled, int size)
		{
			if (mode == 0 || mode == 1)
			{
				return 0;
			}
			if (disabled)
			{
				return 0;
			}
			if ((mode == 2 || mode == 3) && size == 0)
			{
				return 4096;
			}
			return size;
		}

		public static void DeleteFile(string path)
		{
			// Any exception from N is swallowed, so the caller gets no sign of whether the call
			// succeeded.
			try
			{
				new FileUtility(path).N();
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// Holds server-wide defaults and copies them into each OftpSession in CreateSession. Only
	/// tempPath and signNerpCreator are also pushed to sessions that already exist.
	/// </summary>
	internal sealed class OdetteServer : OftpSessionBase
	{
		/// <summary>
		/// Null unless the constructor's owner is a ServerEventSink; each Notify method checks it
		/// and does nothing when it is null.
		/// </summary>
		private ServerEventSink eventSink;

		private bool simplifyTransferEvent;

		private bool sendCdAfterEfpa;

		/// <summary>
		/// Limited to 0–2 by the DefaultReceiptHashAlgorithm setting, which throws rather than
		/// storing an out-of-range value.
		/// </summary>
		private int defaultReceiptHashAlgorithm;

		private int certificateType;

		private int recipientCertificateType;

		private int followRedirects;

		private Certificate certificateForCode2;

		private Certificate certificateForCode10;

		private Certificate certificateForCode4;

		private Certificate certificateForCode3;

		private Certificate certificateForCode1;

		/// <summary>
		/// serverSfidCode, serverSsidCode and serverPassword are copied into sessions only at
		/// creation; their setters leave existing sessions unchanged.
		/// </summary>
		private string serverSfidCode = "";

		private string serverSsidCode = "";

		private string serverPassword = "";

		/// <summary>
		/// A server-wide write through the TempPath setting stores the value here and also applies
		/// it to every existing session.
		/// </summary>
		private string tempPath = "";

		private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";

		private bool friendlyLogFormat = true;

		private bool deleteOnError = true;

		private bool failOnUntrustedCert = true;

		private bool signNerpCreator = true;

		private bool fireEndResponseOnSend = true;

		private bool disconnectAfterEndSession = true;

		private bool allowRouting = true;

		/// <summary>
		/// A .NET custom date/time pattern. It is only stored and returned here, through the
		/// VirtualFileDateFormat setting and GetVirtualFileDateFormat.
		/// </summary>
		private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";

		private int exchangeCertStoreType = 8;

		private string exchangeCertSubject = "*";

		/// <summary>
		/// Server-wide default given to each new session through SetRemoteFileName; per-session
		/// values are written separately under the same setting name.
		/// </summary>
		private string receivedFileNameFormat = "%VirtualFileName%";

		/// <summary>
		/// Stored and returned through the SecureAuthentication setting with no range check, unlike
		/// the hash algorithm settings.
		/// </summary>
		private int secureAuthentication = 2;

		private ObjectList trustedCertificates = new ObjectList();

		public OdetteServer(object owner, object context) : base(owner, context)
		{
			// Any other owner type leaves eventSink null, which silently disables every
			// notification from this server.
			if (owner is ServerEventSink)
			{
				eventSink = (ServerEventSink)owner;
			}
			KR();
		}

		public override void KR()
		{
			KK(60);
			Rh(3305);
		}

		/// <summary>
		/// Codes 0 and 1 both return certificateForCode1. Any code without a field, such as 5,
		/// returns null.
		/// </summary>
		public Certificate GetMessageByCode(int code)
		{
			switch (code)
			{
			case 0:
			case 1:
				return certificateForCode1;
			case 2:
				return certificateForCode2;
			case 3:
				return certificateForCode3;
			case 4:
				return certificateForCode4;
			case 10:
				return certificateForCode10;
			default:
				return null;
			}
		}

		public void SetServerSfidCode(string value)
		{
			serverSfidCode = value;
		}

		public string GetServerSsidCode()
		{
			return serverSsidCode;
		}

		public void SetServerSsidCode(string value)
		{
			serverSsidCode = value;
		}

		public void SetServerPassword(string value)
		{
			serverPassword = value;
		}

		public int GetCertificateType()
		{
			return certificateType;
		}

		public string GetVirtualFileDateFormat()
		{
			return virtualFileDateFormat;
		}

		public void SetCertificateType(int value)
		{
			certificateType = value;
		}

		public int GetRecipientCertificateType()
		{
			return recipientCertificateType;
		}

		public void SetRecipientCertificateType(int value)
		{
			recipientCertificateType = value;
		}

		public bool IsSignNerpCreator()
		{
			return signNerpCreator;
		}

		public bool IsFireEndResponseOnSend()
		{
			return fireEndResponseOnSend;
		}

		public bool IsDisconnectAfterEndSession()
		{
			return disconnectAfterEndSession;
		}

		public bool IsAllowRouting()
		{
			return allowRouting;
		}

		public bool IsSimplifyTransferEvent()
		{
			return simplifyTransferEvent;
		}

		public bool IsSendCdAfterEfpa()
		{
			return sendCdAfterEfpa;
		}

		/// <summary>
		/// The new value becomes the default that CreateSession gives new sessions. It is also
		/// pushed to the object hy returns for each key of base.y, cast to OftpSession.
		/// </summary>
		public void SetSignNerpCreator(bool value)
		{
			signNerpCreator = value;
			IEnumerator keys = CollectionHelper.P(base.y);
			while (keys.MoveNext())
			{
				object key = keys.Current;
				((OftpSession)hy(key)).SetReceiptRequested(value);
			}
		}

		public bool IsFriendlyLogFormat()
		{
			return friendlyLogFormat;
		}

		public bool IsDeleteOnError()
		{
			return deleteOnError;
		}

		/// <summary>
		/// Unknown ids are ignored without error; only an existing session gets SendReadyAck.
		/// </summary>
		public void RequestChangeDirection(string connectionId)
		{
			OftpSession session = (OftpSession)hy(connectionId);
			if (session != null)
			{
				session.SendReadyAck();
			}
		}

		/// <summary>
		/// If the check throws and failOnUntrustedCert is true, the failure text is rethrown as a
		/// ProtocolException with code 0x2B2. If it is false, the same code and text go to bs and
		/// the method returns normally.
		/// </summary>
		public void SendCheckCertificate(Certificate certificate)
		{
			try
			{
				MessageTransfer.t(certificate, trustedCertificates);
			}
			catch (Exception ex)
			{
				string message = ProtocolException.H(ex);
				if (failOnUntrustedCert)
				{
					throw new ProtocolException(0x2B2, message);
				}
				bs(0x2B2, message);
			}
		}

		/// <summary>
		/// A blank or whitespace-only ServerSSID blocks enabling; switching listening off is never
		/// checked.
		/// </summary>
		public override void SetListening(bool value)
		{
			if (value && GetServerSsidCode().Trim().Length == 0)
			{
				throw new ProtocolException(0x2A0, "ServerSSID must be set before Listening is set to true.");
			}
			base.SetListening(value);
		}

		/// <summary>
		/// Dispatches by setting name. For a matched name, a true setting.P() returns the current
		/// value as a string; otherwise the value is stored and "" is returned. Per-session names
		/// cast hy(setting.j()) to OftpSession and do nothing when that is null. Names that match
		/// no branch go to the base class.
		/// </summary>
		protected internal override string ReadOrWriteSetting(SettingAccessor setting)
		{
			if (setting.a("TempPath"))
			{
				// When StringUtil.al holds for the key, the server-wide path is used and pushed to
				// all sessions. Otherwise only the one session's path is read or changed.
				if (StringUtil.al(setting.j()))
				{
					if (setting.P())
					{
						return tempPath;
					}
					tempPath = setting.H();
					ApplyTempPathToSessions();
				}
				else
				{
					OftpSession session = (OftpSession)hy(setting.j());
					if (session != null)
					{
						if (setting.P())
						{
							return session.GetTempPath();
						}
						session.SetTempPath(setting.H());
					}
				}
			}
			else if (setting.a("TrustedCertsData"))
			{
				if (setting.P())
				{
					return trustedCertsData;
				}
				trustedCertsData = setting.H();
			}
			else if (setting.a("FriendlyLogFormat"))
			{
				if (setting.P())
				{
				  // Boolean settings are returned as the strings "True" or "False" and written
				  // through setting.l().
				  return friendlyLogFormat ? "True" : "False";
				}
				friendlyLogFormat = setting.l();
			}
			else if (setting.a("DeleteOnError"))
			{
				if (setting.P())
				{
					return deleteOnError ? "True" : "False";
				}
				deleteOnError = setting.l();
			}
			else if (setting.a("FollowRedirects"))
			{
				if (setting.P())
				{
					return followRedirects + "";
				}
				followRedirects = setting.E();
			}
			else if (setting.a("CertificateType"))
			{
				// A non-empty key targets one session's active slot; an empty key reads or writes
				// the server-wide certificateType.
				if (setting.j().Length > 0)
				{
					OftpSession session = (OftpSession)hy(setting.j());
					if (session != null)
					{
						if (setting.P())
						{
							return session.GetActiveSlot() + "";
						}
						session.SetActiveSlot(setting.E());
					}
				}
				else
				{
					if (setting.P())
					{
						return GetCertificateType() + "";
					}
					SetCertificateType(setting.E());
				}
			}
			else if (setting.a("CertificateStore") && !setting.P())
			{
				// These certificate-store branches handle writes only. A read of the same name
				// fails the match, continues down the chain and reaches the base class.
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					session.SetSlotName(setting.x());
				}
			}
			else if (setting.a("CertificateStoreType") && !setting.P())
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					session.SetSlotIdType(setting.E());
				}
			}
			else if (setting.a("CertificatePassword") && !setting.P())
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					session.SetSlotSecret(setting.x());
				}
			}
			else if (setting.a("CertificateSubject") && !setting.P())
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					session.SetSlotCertificate(setting.x());
				}
			}
			else if (setting.a("RecipientCertificateType"))
			{
				if (setting.P())
				{
					return GetRecipientCertificateType() + "";
				}
				SetRecipientCertificateType(setting.E());
			}
			else if (setting.a("FailOnUntrustedCert"))
			{
				if (setting.P())
				{
					return failOnUntrustedCert ? "True" : "False";
				}
				failOnUntrustedCert = setting.l();
			}
			else if (setting.a("AllowRouting"))
			{
				if (setting.P())
				{
					return allowRouting ? "True" : "False";
				}
				allowRouting = setting.l();
			}
			else if (setting.a("SimplifyTransferEvent"))
			{
				if (setting.P())
				{
					return simplifyTransferEvent ? "True" : "False";
				}
				simplifyTransferEvent = setting.l();
			}
			else if (setting.a("VirtualFileDateFormat"))
			{
				if (setting.P())
				{
					return virtualFileDateFormat;
				}
				virtualFileDateFormat = setting.x();
			}
			else if (setting.a("ReceivedFileDescription") && setting.P())
			{
				// Read-only. It returns "" when no session matches, so callers cannot tell an
				// unknown id from an empty description.
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					return session.GetReceiveHeader().F();
				}
				return "";
			}
			else if (setting.a("ReceivedFileEncryptionAlg") && setting.P())
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					// Returns "0" rather than "" when no session matches.
					return session.GetReceiveHeader().EX() + "";
				}
				return "0";
			}
			else if (setting.a("SignNERPCreator"))
			{
				if (setting.P())
				{
				  return IsSignNerpCreator() ? "True" : "False";
				}
				// Goes through SetSignNerpCreator so that existing sessions follow the change as
				// well.
				SetSignNerpCreator(setting.l());
			}
			else if (setting.a("FireEndResponseOnSend"))
			{
				if (setting.P())
				{
					return fireEndResponseOnSend ? "True" : "False";
				}
				fireEndResponseOnSend = setting.l();
			}
			else if (setting.a("DisconnectAfterEndSession"))
			{
				if (setting.P())
				{
					return disconnectAfterEndSession ? "True" : "False";
				}
				disconnectAfterEndSession = setting.l();
			}
			else if (setting.a("ExchangeBufferSize"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				// The exchange buffer size and connection type are per-session only; there is no
				// server-wide default for them here.
				if (session != null)
				{
					if (setting.P())
					{
						return session.GetConnectionInfo().o() + "";
					}
					session.GetConnectionInfo().q(setting.E());
				}
			}
			else if (setting.a("CreditCount"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.GetCreditCount() + "";
					}
					session.SetCreditCount(setting.E());
				}
			}
			else if (setting.a("ConnectionType"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.GetConnectionInfo().S() + "";
					}
					session.GetConnectionInfo().t(setting.E());
				}
			}
			else if (setting.a("ReceivedConnectionType"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.GetReceivedAttributes().S() + "";
					}
					session.GetReceivedAttributes().t(setting.E());
				}
			}
			else if (setting.a("FileDescription"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.GetFileDescription();
					}
					session.SetFileDescription(setting.x());
				}
			}
			else if (setting.a("ServerSFIDCode"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.GetPeerId();
					}
					session.SetPeerId(setting.x());
				}
			}
			else if (setting.a("ServerSSIDCode"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.GetLocalId();
					}
					session.SetLocalId(setting.x());
				}
			}
			else if (setting.a("ServerPassword"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.GetRestartSupported();
					}
					session.SetRestartSupported(setting.x());
				}
			}
			else if (setting.a("SendingFileDateTime"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.Ls("SendingFileDateTime");
					}
					session.Ls("SendingFileDateTime=" + setting.x());
				}
			}
			else if (setting.a("ReceivedFileDateTime") && setting.P())
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					return session.Ls("ReceivedFileDateTime");
				}
			}
			else if (setting.a("CheckCertTrusted") && !setting.P())
			{
				try
				{
					// Builds a Certificate from the supplied value with the fixed arguments 8, ""
					// and "*", then checks it. The result is "" when the certificate is accepted
					// or when failOnUntrustedCert is false, since the failure then goes to bs.
					// Otherwise it is the error text.
					Certificate certificate = new Certificate(8, setting.x(), "", "*");
					SendCheckCertificate(certificate);
				}
				catch (Exception ex)
				{
					return ProtocolException.H(ex);
				}
				return "";
			}
			else if (setting.a("CDAfterSendEndResponse"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.IsRestartAllowed().ToString();
					}
					session.SetRestartAllowed(setting.l());
				}
			}
			else if (setting.a("ChangeDirection") && setting.P())
			{
				// This branch runs RequestChangeDirection on the read path and then returns ""
				// from the end of the method.
				RequestChangeDirection(setting.j());
			}
			else if (setting.a("AllowRetry"))
			{
				if (setting.P())
				{
					OftpSession session = (OftpSession)hy(setting.j());
					if (session != null)
					{
						return session.IsFileAccepted().ToString();
					}
				}
				else
				{
					OftpSession session = (OftpSession)hy(setting.j());
					if (session != null)
					{
						session.SetFileAccepted(setting.l());
					}
				}
			}
			else if (setting.a("Retry"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					if (setting.P())
					{
						return session.IsFileRefused().ToString();
					}
					session.SetFileRefused(setting.l());
				}
			}
			else if (setting.a("ExchangeCertStoreType"))
			{
				if (setting.P())
				{
					return exchangeCertStoreType + "";
				}
				exchangeCertStoreType = setting.E();
			}
			else if (setting.a("ExchangeCertSubject"))
			{
				if (setting.P())
				{
					return exchangeCertSubject;
				}
				exchangeCertSubject = setting.x();
			}
			else if (setting.a("ReceivedFileNameFormat"))
			{
				if (StringUtil.al(setting.j()))
				{
					if (setting.P())
					{
						return receivedFileNameFormat;
					}
					receivedFileNameFormat = setting.x();
				}
				else
				{
					OftpSession session = (OftpSession)hy(setting.j());
					if (session != null)
					{
						if (setting.P())
						{
							// A null remote file name is returned as "" so the setting never
							// yields null.
							return session.GetRemoteFileName() ?? "";
						}
						session.SetRemoteFileName(setting.x());
					}
				}
			}
			else if (setting.a("ReceivedFileName") && setting.P())
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (session != null)
				{
					return session.GetReceivePath();
				}
				return "";
			}
			else if (setting.a("SendCDAfterEFPA"))
			{
				if (setting.P())
				{
					return sendCdAfterEfpa.ToString();
				}
				sendCdAfterEfpa = setting.l();
			}
			else if (setting.a("OutgoingERPReasonCode"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				// The session is fetched before the read/write test. A read for an unknown session
				// drops to the final "" return.
				if (setting.P())
				{
					if (session != null)
					{
						return session.GetAckCode() + "";
					}
				}
				else if (session != null)
				{
					session.SetAckCode(setting.E());
				}
			}
			else if (setting.a("OutgoingERPReasonText"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (setting.P())
				{
					if (session != null)
					{
						return session.GetAckText();
					}
				}
				else if (session != null)
				{
					session.SetAckText(setting.x());
				}
			}
			else if (setting.a("SecureAuthentication"))
			{
				if (setting.P())
				{
					return secureAuthentication + "";
				}
				secureAuthentication = setting.E();
			}
			else if (setting.a("DefaultReceiptHashAlgorithm"))
			{
				if (setting.P())
				{
					return defaultReceiptHashAlgorithm + "";
				}
				// Checked before assignment, so 3 or -1 throws with code 0x2AA and keeps the
				// previous default. A new default reaches only sessions that CreateSession builds
				// afterwards.
				int algorithm = setting.E();
				if (algorithm < 0 || algorithm > 2)
				{
					throw new ProtocolException(0x2AA, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				}
				defaultReceiptHashAlgorithm = algorithm;
			}
			else if (setting.a("FileHashAlgorithm"))
			{
				OftpSession session = (OftpSession)hy(setting.j());
				if (setting.P())
				{
					if (session != null)
					{
						return session.GetFileHashAlgorithm() + "";
					}
				}
				else
				{
					// The range check runs even when no session matches, so an invalid value
					// throws whatever the key.
					int algorithm = setting.E();
					if (algorithm < 0 || algorithm > 2)
					{
						throw new ProtocolException(0x2AA, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
					}
					if (session != null)
					{
						session.SetFileHashAlgorithm(algorithm);
					}
				}
			}
			else
			{
				return base.ReadOrWriteSetting(setting);
			}
			// Reached by every matched write, and by matched reads whose session was not found.
			return "";
		}

		public int GetSecureAuthentication()
		{
			return secureAuthentication;
		}

		protected internal override ConnectionBase CreateSession(Socket socket, string connectionId)
		{
			// Each session gets the shared gwt object and copies of the current server-wide
			// values. Later changes to the SFID, SSID, password, received-file-name format or
			// receipt hash default do not reach sessions already created.
			OftpSession session = new OftpSession(this, socket, gwt, connectionId);
			session.SetPeerId(serverSfidCode);
			session.SetLocalId(serverSsidCode);
			session.SetRestartSupported(serverPassword);
			session.SetTempPath(tempPath);
			session.SetReceiptRequested(signNerpCreator);
			session.SetRemoteFileName(receivedFileNameFormat);
			session.SetReceiptHashAlgorithm(defaultReceiptHashAlgorithm);
			return session;
		}

		private void ApplyTempPathToSessions()
		{
			// Locks the same gwt object that CreateSession hands to each session while walking the
			// entries of base.j().
			lock (gwt)
			{
				IEnumerator keys = CollectionHelper.P(base.j());
				// Any exception ends the loop and is swallowed. Sessions after the failing entry
				// keep their old path, and no error is reported.
				try
				{
					while (keys.MoveNext())
					{
						string key = (string)keys.Current;
						((OftpSession)CollectionHelper.i(base.j(), key)).SetTempPath(tempPath);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public void NotifyStartFile(string connectionId, string virtualFileName, string dateTime, int recordFormat, int[] sizes, bool[] flags, int[] codes, string[] values)
		{
			// Pure forwarding: the arguments pass through unchanged, and the call is dropped when
			// there is no event sink.
			if (eventSink != null)
			{
				eventSink.w(connectionId, virtualFileName, dateTime, recordFormat, sizes, flags, codes, values);
			}
		}

		public void NotifyFileNegotiation(string connectionId, string virtualFileName, string destination, string originator, string dateTime, bool[] flags, string[] texts, bool[] options, int[] codes, string[] values)
		{
			if (eventSink != null)
			{
				eventSink.R(connectionId, virtualFileName, destination, originator, dateTime, flags, texts, options, codes, values);
			}
		}

		protected internal override void NotifyTransferState(string connectionId, int direction, bool[] flags)
		{
			if (eventSink != null)
			{
				eventSink.Jy(connectionId, direction, flags);
			}
		}

		protected internal override void NotifyTransferMessage(string connectionId, int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.Jb(connectionId, code, message);
			}
		}

		protected internal override void NotifyTransferStatus(string connectionId, int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.Jw(connectionId, code, message);
			}
		}

		protected internal override void NotifyTransferError(string connectionId, int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.JJ(connectionId, code, message);
			}
		}

		public void NotifySessionStart(string connectionId, int direction, string virtualFileName, string destination, string originator, string dateTime, string fileName, int code, string text, long size, string description, bool[] flags)
		{
			if (eventSink != null)
			{
				eventSink.m(connectionId, direction, virtualFileName, destination, originator, dateTime, fileName, code, text, size, description, flags);
			}
		}

		public void NotifyDataExchange(string connectionId, int direction, byte[] data, int length, string text)
		{
			if (eventSink != null)
			{
				eventSink.np(connectionId, direction, data, length, text);
			}
		}

		public void NotifyEndFile(string connectionId, int direction, string virtualFileName, string text)
		{
			if (eventSink != null)
			{
				eventSink.yy(connectionId, direction, virtualFileName, text);
			}
		}

		public override void NotifyAbort(string connectionId)
		{
			if (eventSink != null)
			{
				eventSink.Cm(connectionId);
			}
		}

		public void NotifyStartSessionReady(string connectionId, int code, string[] values, string localId, string peerId, string password, string text)
		{
			if (eventSink != null)
			{
				eventSink.f(connectionId, code, values, localId, peerId, password, text);
			}
		}

		public void NotifyDataReceived(string connectionId, int direction, string virtualFileName, string destination, string originator, string dateTime, string fileName, long size, byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.w(connectionId, direction, virtualFileName, destination, originator, dateTime, fileName, size, data);
			}
		}

		public void NotifyEndSession(string connectionId, string text, int code)
		{
			if (eventSink != null)
			{
				eventSink.JL(connectionId, text, code);
			}
		}

		public void NotifyEndToEndResponse(string connectionId, string virtualFileName, string destination, string originator, string dateTime, string creator, int code, string text, string[] values, string hash, int hashAlgorithm)
		{
			// Unlike the other notifications, this one is forwarded only while gwp is null, even
			// when an event sink exists.
			if (gwp == null && eventSink != null)
			{
				eventSink.w(connectionId, virtualFileName, destination, originator, dateTime, creator, code, text, values, hash, hashAlgorithm);
			}
		}
	}
}
