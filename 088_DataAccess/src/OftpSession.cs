/*
 * Runs one side of an OFTP connection over a socket. ReceiveData rebuilds length-prefixed packets
 * from the byte stream and passes each one to ProcessPacket, which branches on the command byte at
 * offset 4. The handlers parse headers, write incoming file data, answer challenges and reply
 * through SendCommand and SendPacket. Outgoing work runs through DispatchState and ProcessState,
 * which hold syncRoot for one state and then restore the previous state. TracePacket sees each
 * packet that SendPacket sends and each packet that ReceiveData completes; it advances
 * protocolState and flips isSpeaker on a change-direction packet. Sent files pass through sign,
 * compress and encrypt stages, and received files through decrypt, decompress and verify.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.IO;

namespace DataAccess
{
	internal sealed class OftpSession : SecureConnection
	{
		/// <summary>
		/// Owning server; the Notify* methods raise their events through it, and it supplies
		/// settings such as the date format, log level and routing rules.
		/// </summary>
		private OftpServer server;

		/// <summary>
		/// Bytes of the current packet filled so far in read state 1. It starts at 4 because the
		/// length header is copied in first.
		/// </summary>
		private int packetOffset;

		/// <summary>
		/// Bytes of the 4-byte length header collected so far in read state 0; set back to 0 after
		/// each header or packet.
		/// </summary>
		private int headerOffset;

		/// <summary>
		/// 0 while the 4-byte length header is being collected, 1 while the packet body is being
		/// collected.
		/// </summary>
		private int readState;

		/// <summary>
		/// State passed to ProcessState for the length of that call; its finally block puts back
		/// the value from before the call.
		/// </summary>
		private int currentState;

		/// <summary>
		/// 0 selects 3DES and 1 selects AESCBC256 for CMS encryption. In BuildOutgoingHeader it
		/// also picks the cipher suite range.
		/// </summary>
		private int cipherAlgorithm;

		/// <summary>
		/// Kept in 0..2 by SetReceiptHashAlgorithm; combined with cipherAlgorithm to choose the
		/// cipher suite code in the outgoing header.
		/// </summary>
		private int receiptHashAlgorithm;

		/// <summary>
		/// 1 means encryption, 2 signing, 3 both, and 0 neither, as tested by the Is*Active
		/// helpers; HandleStartFile overwrites it from the incoming header.
		/// </summary>
		private int securityLevel;

		private bool compressionEnabled;

		private bool overwrite;

		private bool inTransfer;

		/// <summary>
		/// Set by HandleEndFile and cleared by the next incoming change-direction packet (82),
		/// which sends the receipt for the file.
		/// </summary>
		private bool endOfFileReceived;

		private bool signedReceiptRequested;

		/// <summary>
		/// True while this side holds the turn to send; ChangeDirection flips it for each traced 82
		/// packet, whether incoming or outgoing.
		/// </summary>
		private bool isSpeaker;

		/// <summary>
		/// Cleared by interrupt state 6 after it ends the receive with reason 99;
		/// HandleDataExchange then treats the remaining data as end of file.
		/// </summary>
		private bool receivingFile;

		/// <summary>
		/// Set by state 7 for the duration of a send; SendFileData checks it before each subrecord
		/// and stops early once it is cleared.
		/// </summary>
		private bool sendingFile;

		private bool readyToReceive;

		/// <summary>
		/// Data packets received since the last 'C' credit packet went out; HandleStartFile resets
		/// it for each new file.
		/// </summary>
		private int creditUsed;

		private int maxRecordSize;

		private int recordCount;

		private int restartPosition;

		/// <summary>
		/// 0..3, shown to the SFIDFormat property as U, T, F and V; formats 2 and 3 count records
		/// on receipt.
		/// </summary>
		private int fileFormat;

		private long bytesSent;

		private long bytesReceived;

		/// <summary>
		/// Sink for received data. WriteReceivedData opens it on the first subrecord, and
		/// HandleEndFile or OnClose closes it and sets it to null.
		/// </summary>
		private DataStream outputStream;

		private CertificateHandle encryptionCert;

		private CertificateHandle verifyCert;

		private CertificateHandle receiptVerifyCert;

		private CertificateHandle authenticationCert;

		private CertificateHandle recipientCert;

		private CertificateHandle signerCert;

		private string decryptStore;

		private int decryptStoreType;

		private string decryptStorePassword;

		private string decryptSubject;

		private string extraStore;

		private int extraStoreType;

		private string extraStorePassword;

		private string extraSubject;

		private string receiptStore;

		private int receiptStoreType;

		private string receiptStorePassword;

		private string receiptSubject;

		private string signStore;

		private int signStoreType;

		private string signStorePassword;

		private string signSubject;

		private string sessionStore;

		private int sessionStoreType;

		private string sessionStorePassword;

		private string sessionSubject;

		/// <summary>
		/// Slot used by the SetPacket* setters: 0 sets every main slot, 1 the session* fields, 2
		/// decrypt*, 3 sign*, 4 receipt*, 10 extra*.
		/// </summary>
		private int certificateIndex;

		private DateFormatter fileDate;

		private bool retryFlag;

		private bool restartFlag;

		/// <summary>
		/// Protocol phase that TracePacket sets from each traced command. Value 2 is the idle phase
		/// in which IsReadyToSend lets the speaker start a file.
		/// </summary>
		private int protocolState;

		private DataStream uploadStream;

		/// <summary>
		/// In-memory upload source that SendFileData uses when uploadStream is null.
		/// </summary>
		private byte[] uploadBytes;

		private DataStream downloadStream;

		private string stagingPath;

		/// <summary>
		/// Last complete received packet including its 4-byte length header, so the command byte is
		/// packet[4] and the payload starts at index 5.
		/// </summary>
		private byte[] packet = EmptyBytes.Bytes;

		private byte[] lengthHeader = new byte[4];

		/// <summary>
		/// Random bytes sent encrypted after a 74 packet; the peer's 'S' reply must give them back
		/// at packet offset 5.
		/// </summary>
		private byte[] challenge = EmptyBytes.Bytes;

		/// <summary>
		/// 3 turns on the extended header fields, security, compression and signed receipts. Values
		/// below 2 reject command 78 and route dates through the fixed text round trip.
		/// </summary>
		private int protocolVersion = 3;

		/// <summary>
		/// Host's acceptance of the last received file, from the completion event; it picks Y or N
		/// in the 52 answer and decides whether a receipt follows.
		/// </summary>
		private bool fileAccepted = true;

		private bool keepAlive = true;

		/// <summary>
		/// Full path of the '.processed' output of the EncodeFile property, set when EncodeStream
		/// runs with encodeToFile.
		/// </summary>
		private string encodedFilePath = "";

		/// <summary>
		/// Temp file that EncodeStream produced for the current upload, or empty; SendFileData
		/// reports it as the progress path and deletes it afterwards.
		/// </summary>
		private string processedFilePath = "";

		private string destination = "";

		private string originator = "";

		private string tempPath = "";

		/// <summary>
		/// Base directory for received files; HandleStartFile rejects any resolved path that falls
		/// outside it.
		/// </summary>
		private string downloadDirectory = ".";

		/// <summary>
		/// One-element array so the host handler can replace the target path during NotifyHostOpen;
		/// element 0 is the receive path, and it is blank when a download stream is used.
		/// </summary>
		private string[] localFiles = new string[1];

		/// <summary>
		/// Temp file that holds still-encoded received data when security or compression is on and
		/// the file is not routed. HandleEndFile decodes it into localFiles[0], and OnClose deletes
		/// what is left.
		/// </summary>
		private string tempFilePath = "";

		private string fileDescription = "";

		private string sendFilePath = "";

		private string virtualFileName = "";

		private string sendingFileDateTime = "";

		private VirtualFileHeader outgoingHeader = new VirtualFileHeader();

		private VirtualFileHeader incomingHeader = new VirtualFileHeader();

		private SessionRecord localSession = new SessionRecord();

		private SessionRecord remoteSession = new SessionRecord();

		/// <summary>
		/// Receipt for a received file. DecodeFile fills reason codes 31–33 on failure, and a
		/// nonzero reason code makes state 4 send 78 instead of 69.
		/// </summary>
		private EnvelopeRecord outgoingEnvelope = new EnvelopeRecord();

		private EnvelopeRecord incomingEnvelope = new EnvelopeRecord();

		/// <summary>
		/// Reused for every end-session packet; it is reset after each write so a reason does not
		/// carry over.
		/// </summary>
		private FailureRecord failure = new FailureRecord();

		private string remoteSsid = "";

		private string remotePassword = "";

		/// <summary>
		/// A non-empty value makes HandleStartFile refuse the file with a 51 packet.
		/// </summary>
		private string answerCode = "";

		private string answerReason = "";

		/// <summary>
		/// Starts at 1, so signing uses SHA256 through GetHashAlgorithmName unless the value is
		/// changed.
		/// </summary>
		private int fileHashAlgorithm = 1;

		internal OftpSession(OftpServer owner, Socket socket, object context, string connectionId)
		: base(owner, socket, context, connectionId)
		{
			server = owner;
			// The first read asks for exactly 4 bytes, so the first ReceiveData call gets the
			// whole length header.
			SetReadLength(4);
			SetDefaultPort(3305);
			ResetSessionFields();
		}

		/// <summary>
		/// When set, SendFileData reads from this stream instead of uploadBytes or sendFilePath,
		/// and closes it only under the conditions in its finally block.
		/// </summary>
		public override void SetUploadStream(DataStream stream)
		{
			uploadStream = stream;
		}

		public VirtualFileHeader GetResponseState()
		{
			return incomingHeader;
		}

		public SessionRecord GetConnectionInfo()
		{
			return localSession;
		}

		public SessionRecord GetConnectionInfoReceived()
		{
			return remoteSession;
		}

		/// <summary>
		/// Returns certificateIndex, the slot that the SetPacket* setters write to, not
		/// protocolState.
		/// </summary>
		public int GetProtocolState()
		{
			return certificateIndex;
		}

		public void SetProtocolState(int index)
		{
			certificateIndex = index;
		}

		/// <summary>
		/// Builds a certificate handle from the store fields of the slot; indexes 0 and 1 share the
		/// session fields. When the slot has no store, the server's slot supplies the handle; a
		/// locally built handle is passed to server.ValidateCertificate instead. The result is null
		/// for unknown indexes with no server slot, or when no store is set and server is null.
		/// </summary>
		public CertificateHandle GetPacket(int index)
		{
			CertificateHandle certificate = null;
			switch (index)
			{
			case 3:
				if (signStore != null)
				{
					certificate = new CertificateHandle(signStoreType, signStore, signStorePassword, signSubject);
				}
				break;
			case 2:
				if (decryptStore != null)
				{
					certificate = new CertificateHandle(decryptStoreType, decryptStore, decryptStorePassword, decryptSubject);
				}
				break;
			case 0:
			case 1:
				if (sessionStore != null)
				{
					certificate = new CertificateHandle(sessionStoreType, sessionStore, sessionStorePassword, sessionSubject);
				}
				break;
			case 4:
				if (receiptStore != null)
				{
					certificate = new CertificateHandle(receiptStoreType, receiptStore, receiptStorePassword, receiptSubject);
				}
				break;
			case 10:
				if (extraStore != null)
				{
					certificate = new CertificateHandle(extraStoreType, extraStore, extraStorePassword, extraSubject);
				}
				break;
			}
			if (server != null)
			{
				if (certificate == null)
				{
					certificate = server.GetCertificateSlot(index);
				}
				else
				{
					server.ValidateCertificate(certificate);
				}
			}
			return certificate;
		}

		public void SetPacketText(string value)
		{
			switch (certificateIndex)
			{
			case 0:
				// Index 0 sets the session, decrypt, sign and receipt stores together and clears
				// the extra store. Any index not listed is ignored.
				sessionStore = decryptStore = (signStore = (receiptStore = value));
				extraStore = null;
				break;
			case 1:
				sessionStore = value;
				break;
			case 2:
				decryptStore = value;
				break;
			case 3:
				signStore = value;
				break;
			case 4:
				receiptStore = value;
				break;
			case 10:
				extraStore = value;
				break;
			}
		}

		/// <summary>
		/// Same slot rules as SetPacketText, for the store type; index 0 sets the extra type back
		/// to 0.
		/// </summary>
		public void SetPacketNumber(int value)
		{
			switch (certificateIndex)
			{
			case 0:
				receiptStoreType = signStoreType = decryptStoreType = sessionStoreType = value;
				extraStoreType = 0;
				break;
			case 1:
				sessionStoreType = value;
				break;
			case 2:
				decryptStoreType = value;
				break;
			case 3:
				signStoreType = value;
				break;
			case 4:
				receiptStoreType = value;
				break;
			case 10:
				extraStoreType = value;
				break;
			}
		}

		/// <summary>
		/// Same slot rules as SetPacketText, for the store password; index 0 clears the extra
		/// password.
		/// </summary>
		public void SetPacketDescription(string value)
		{
			switch (certificateIndex)
			{
			case 0:
				sessionStorePassword = (decryptStorePassword = (signStorePassword = (receiptStorePassword = value)));
				extraStorePassword = null;
				break;
			case 1:
				sessionStorePassword = value;
				break;
			case 2:
				decryptStorePassword = value;
				break;
			case 3:
				signStorePassword = value;
				break;
			case 4:
				receiptStorePassword = value;
				break;
			case 10:
				extraStorePassword = value;
				break;
			}
		}

		/// <summary>
		/// Same slot rules as SetPacketText, for the subject; index 0 clears the extra subject.
		/// </summary>
		public void SetPacketNote(string value)
		{
			switch (certificateIndex)
			{
			case 0:
				sessionSubject = (decryptSubject = (signSubject = (receiptSubject = value)));
				extraSubject = null;
				break;
			case 1:
				sessionSubject = value;
				break;
			case 2:
				decryptSubject = value;
				break;
			case 3:
				signSubject = value;
				break;
			case 4:
				receiptSubject = value;
				break;
			case 10:
				extraSubject = value;
				break;
			}
		}

		public void SetReceiptHashAlgorithm(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new EdiException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			receiptHashAlgorithm = value;
		}

		public int GetFileHashAlgorithm()
		{
			return fileHashAlgorithm;
		}

		public void SetFileHashAlgorithm(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new EdiException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			fileHashAlgorithm = value;
		}

		/// <summary>
		/// Returns an empty string for values outside 0..2; SetFileHashAlgorithm keeps
		/// fileHashAlgorithm inside that range.
		/// </summary>
		private string GetHashAlgorithmName(int value)
		{
			if (value == 0)
			{
				return "SHA1";
			}
			if (value == 1)
			{
				return "SHA256";
			}
			if (value == 2)
			{
				return "SHA512";
			}
			return "";
		}

		public string GetFileDescription()
		{
			return fileDescription;
		}

		public void SetFileDescription(string value)
		{
			fileDescription = value;
		}

		/// <summary>
		/// True only while this side holds the turn and protocolState is back at 2; state 7 polls
		/// this to know the peer has finished with its file.
		/// </summary>
		public override bool IsReadyToSend()
		{
			return isSpeaker && protocolState == 2;
		}

		public bool GetKeepAlive()
		{
			return keepAlive;
		}

		public void SetKeepAlive(bool value)
		{
			keepAlive = value;
		}

		public bool GetSendAcknowledgement()
		{
			return retryFlag;
		}

		public void SetSendAcknowledgement(bool value)
		{
			retryFlag = value;
		}

		public bool GetRestartFlag()
		{
			return restartFlag;
		}

		public void SetRestartFlag(bool value)
		{
			restartFlag = value;
		}

		/// <summary>
		/// Sends the change-direction packet 'R'; tracing it flips isSpeaker on this side.
		/// </summary>
		public void SendReady()
		{
			SendCommand(82);
		}

		public bool IsSecureConnection()
		{
			return localSession.IsCreditEnabled();
		}

		public void SetConnectionFlag(bool value)
		{
			localSession.SetCreditEnabled(value);
		}

		public string GetConnectionText()
		{
			return localSession.GetRemotePassword();
		}

		public void SetConnectionText(string value)
		{
			localSession.SetRemotePassword(value);
		}

		public string GetRemoteFileName()
		{
			return originator;
		}

		public void SetRemoteFileName(string value)
		{
			originator = value;
		}

		public string GetRemoteSsid()
		{
			return localSession.GetRemoteSsid();
		}

		public void SetConnectionHost(string value)
		{
			localSession.SetRemoteSsid(value);
		}

		public string GetTempPath()
		{
			return tempPath;
		}

		public void SetTempPath(string value)
		{
			tempPath = value;
		}

		public void SetRemoteFileDescription(string value)
		{
			destination = value;
		}

		public int GetCreditCount()
		{
			return localSession.GetCredit();
		}

		public void SetCreditCount(int value)
		{
			localSession.SetCredit(value);
		}

		/// <summary>
		/// True for any secure mode other than 3; CloseSession ends the secure layer only in that
		/// case.
		/// </summary>
		public bool NeedsLegacyHandshake()
		{
			return !(GetSecureMode() == 3);
		}

		public int GetProtocolVersion()
		{
			return protocolVersion;
		}

		/// <summary>
		/// Keeps the session record's format code equal to protocolVersion, so the next
		/// start-session packet advertises the same version.
		/// </summary>
		public void SetProtocolVersion(int value)
		{
			protocolVersion = value;
			localSession.SetFormatCode(value);
		}

		/// <summary>
		/// Returns an empty string when no file date is set. Below version 2 the date is first
		/// written as MM/dd/yyyy HH:mm:ss and parsed back, then formatted with the server's
		/// virtual-file date format.
		/// </summary>
		public string FormatDate()
		{
			if (fileDate == null)
			{
				return "";
			}
			if (protocolVersion < 2)
			{
				DateFormatter formatter = new DateFormatter(DateFormatter.Parse(fileDate.Format("MM/dd/yyyy HH:mm:ss"), false));
				return formatter.Format(server.GetVirtualFileDateFormat());
			}
			return fileDate.Format(server.GetVirtualFileDateFormat());
		}

		public void SetFileFormat(int value)
		{
			// Out-of-range values fall back to 0 instead of throwing.
			if (value < 0 || value > 3)
			{
				value = 0;
			}
			fileFormat = value;
		}

		public void SetAcknowledgeAll(bool value)
		{
			outgoingEnvelope.SetCreatorIncluded(value);
			incomingEnvelope.SetCreatorIncluded(value);
		}

		public string GetFirstFilePath()
		{
			if (localFiles.Length == 0)
			{
				return "";
			}
			return localFiles[0];
		}

		public string GetStagingPath()
		{
			return stagingPath;
		}

		public void SetStagingPath(string value)
		{
			stagingPath = value;
		}

		public int GetReceiptCode()
		{
			return outgoingEnvelope.GetReasonCode();
		}

		public void SetReceiptCode(int value)
		{
			if (outgoingEnvelope != null)
			{
				outgoingEnvelope.SetReasonCode(value);
			}
		}

		public string GetReceiptText()
		{
			return outgoingEnvelope.GetReasonText();
		}

		public void SetReceiptText(string value)
		{
			if (outgoingEnvelope != null)
			{
				outgoingEnvelope.SetReasonText(value);
			}
		}

		/// <summary>
		/// Clears the per-file send details; the constructor also calls it.
		/// </summary>
		public override void ResetSessionFields()
		{
			sendFilePath = (virtualFileName = "");
			fileDate = null;
			sendingFileDateTime = "";
		}

		/// <summary>
		/// Routes to state 6, which ends a receive with reason 99 or stops a send.
		/// </summary>
		internal override void OnInterrupt()
		{
			DispatchState(6);
		}

		/// <summary>
		/// Handles the named OFTP settings: a get returns the value as text, a set applies it and
		/// returns an empty string, and unknown names go to the base class.
		/// </summary>
		protected internal override string HandleProperty(SettingRequest request)
		{
			if (request.IsNamed("SFIDFormat"))
			{
				if (request.IsGet())
				{
					switch (fileFormat)
					{
					case 0:
						return "U";
					case 1:
						return "T";
					case 3:
						return "V";
					case 2:
						return "F";
					}
				}
				string value = request.GetValue();
				// Letters other than U, T, V and F leave fileFormat unchanged.
				if (value.Equals("U"))
				{
					SetFileFormat(0);
				}
				else if (value.Equals("T"))
				{
					SetFileFormat(1);
				}
				else if (value.Equals("V"))
				{
					SetFileFormat(3);
				}
				else if (value.Equals("F"))
				{
					SetFileFormat(2);
				}
				return "";
			}
			if (request.IsNamed("RestartSupported"))
			{
				if (request.IsGet())
				{
					return localSession.GetSendFlag();
				}
				localSession.SetSendFlag(request.GetValue());
				return "";
			}
			if (request.IsNamed("RestartPosition"))
			{
				if (request.IsGet())
				{
					return "" + restartPosition;
				}
				restartPosition = request.GetIntValue();
				return "";
			}
			if (request.IsNamed("MaxRecordSize"))
			{
				if (request.IsGet())
				{
					return "" + maxRecordSize;
				}
				maxRecordSize = request.GetIntValue();
				return "";
			}
			if (request.IsNamed("RecordCount"))
			{
				if (request.IsGet())
				{
					return "" + recordCount;
				}
				recordCount = request.GetIntValue();
				return "";
			}
			if (request.IsNamed("CreditCount"))
			{
				if (request.IsGet())
				{
					return "" + GetCreditCount();
				}
				SetCreditCount(request.GetIntValue());
				return "";
			}
			if (request.IsNamed("FileDescription"))
			{
				if (request.IsGet())
				{
					return fileDescription;
				}
				fileDescription = request.GetRawValue();
				return "";
			}
			if (request.IsNamed("TempPath"))
			{
				if (request.IsGet())
				{
					return tempPath;
				}
				tempPath = request.GetRawValue();
				return "";
			}
			if (request.IsNamed("EncodeFile"))
			{
				// Setting EncodeFile runs the send-side stages on a file and returns the path of
				// the '.processed' result. The input is closed in every case, and close errors are
				// ignored.
				if (!request.IsGet())
				{
					string path = request.GetRawValue();
					DataStream input = null;
					try
					{
						input = new FileReadStream2(path);
						EncodeStream(input, path, true);
					}
					catch (Exception ex)
					{
						throw new EdiException(679, "Error encoding file: " + EdiException.Describe(ex));
					}
					finally
					{
						if (input != null)
						{
							try
							{
								input.Close();
							}
							catch (Exception)
							{
							}
							input = null;
						}
					}
					return encodedFilePath;
				}
				return "";
			}
			if (request.IsNamed("DecodeFile"))
			{
				if (!request.IsGet())
				{
					string path = request.GetRawValue();
					// Decodes the file in place: the same path is both source and target.
					return DecodeFile(path, path);
				}
				return "";
			}
			if (request.IsNamed("ConnectionType"))
			{
				if (request.IsGet())
				{
					return "" + localSession.GetCapabilityCode();
				}
				localSession.SetCapabilityCode(request.GetIntValue());
				return "";
			}
			if (request.IsNamed("SendingFileDateTime"))
			{
				if (request.IsGet())
				{
					return sendingFileDateTime;
				}
				sendingFileDateTime = request.GetValue();
				return "";
			}
			if (request.IsNamed("ReceivedFileDateTime") && request.IsGet())
			{
				// Read-only; joins the incoming header's date and time fields with no separator.
				return incomingHeader.GetFileDate() + incomingHeader.GetFileTime();
			}
			return base.HandleProperty(request);
		}

		public void DispatchState(int state)
		{
			ProcessState(state);
		}

		/// <summary>
		/// Runs one state while holding syncRoot. C# lock is reentrant, so state 0 calling
		/// OnInterrupt and then ProcessState(6) on the same thread does not deadlock. Errors in a
		/// state are stored through SetLastError and raised after the switch. The finally block
		/// restores currentState and clears the busy flag even when the error is raised.
		/// </summary>
		private void ProcessState(int state)
		{
			int previousState = currentState;
			lock (syncRoot)
			{
				if (state == 0)
				{
					OnInterrupt();
					return;
				}
				EnsureIdle();
				// On a disconnected session the call does nothing, and currentState keeps its old
				// value.
				if (!IsConnected())
				{
					return;
				}
				currentState = state;
				try
				{
					switch (state)
					{
					case 5:
						SendCommand(22);
						break;
					// Sends a start-file header, then branches on the command byte of the most
					// recently received packet: 50 starts the data, 51 goes to
					// HandleNegativeStartFile, and any other command goes to ProcessPacket.
					case 2:
						BuildOutgoingHeader();
						SendCommand(72);
						switch (packet[4])
						{
						case 50:
							HandlePositiveStartFile();
							SendFileData();
							break;
						case 51:
							HandleNegativeStartFile();
							DispatchState(2);
							break;
						default:
							ProcessPacket();
							break;
						}
						break;
					case 3:
						if (isSpeaker)
						{
							SendCommand(82);
						}
						// After the speaker hands the turn over, inTransfer is cleared only if the
						// link dropped or the last packet was 82.
						if (IsConnected() && packet[4] != 82)
						{
							break;
						}
						inTransfer = false;
						break;
					case 4:
						// Calls DoEvents until this side holds the turn. For an incoming 82,
						// TracePacket flips isSpeaker before ProcessPacket runs.
						while (!isSpeaker)
						{
							DoEvents();
						}
						// A reason code recorded while the file was decoded turns the receipt
						// negative (78); otherwise the positive receipt (69) is sent.
						if (outgoingEnvelope.GetReasonCode() != 0)
						{
							SendCommand(78);
						}
						else
						{
							SendCommand(69);
						}
						// The received-file event fires here only when server.Stop() returns true;
						// incoming receipts raise the event in their own handlers.
						if (server != null && server.Stop())
						{
							NotifyFileReceived(outgoingEnvelope.GetFileName(), outgoingEnvelope.GetFormattedDate(server.GetVirtualFileDateFormat()), outgoingEnvelope.GetDestination(), outgoingEnvelope.GetOriginator(), outgoingEnvelope.GetCreator(), outgoingEnvelope.GetReasonCode(), outgoingEnvelope.GetReasonText(), new string[1] { outgoingEnvelope.GetEnvelopeDataHex() }, outgoingEnvelope.GetSignedDataHex(), 1);
						}
						break;
					case 6:
						// Interrupt: a receive in progress is ended with reason 99; a send only
						// has its flag cleared, and SendFileData sees that before the next
						// subrecord.
						if (receivingFile)
						{
							SendEndSession(99, "Server interrupt.");
							receivingFile = false;
							break;
						}
						if (!sendingFile)
						{
							break;
						}
						sendingFile = false;
						break;
					case 7:
						// Sends a start-file header and waits until the turn comes back with
						// protocolState 2. If sendingFile was cleared in the meantime (state 6
						// does this), the wait ends in error 671. The finally block clears the
						// flag on every exit.
						sendingFile = true;
						BuildOutgoingHeader();
						SendCommand(72);
						try
						{
							while (!IsReadyToSend())
							{
								DoEvents();
							}
							if (!sendingFile)
							{
								throw new EdiException(671, "Unspecified OFTP protocol error. (Server interrupt.)");
							}
						}
						finally
						{
							sendingFile = false;
						}
						break;
					case 8:
						// The speaker ends the session and may close the socket, depending on the
						// server setting; the listener sends 82 to hand the turn over.
						if (isSpeaker)
						{
							SendCommand(70);
							if (server != null && server.GetDisconnectAfterEndSession())
							{
								CloseSession();
							}
						}
						else
						{
							SendCommand(82);
						}
						break;
					}
				}
				catch (EdiException ex)
				{
					SetLastError(ex);
				}
				try
				{
					if (LastError != null)
					{
						// Code 201, which HandleEndSession also uses for a timeout end-session,
						// drops the connection before the error is raised; disconnect errors are
						// ignored.
						if (LastError.GetCode() == 201)
						{
							try
							{
								Disconnect(false, true);
							}
							catch (EdiException)
							{
							}
						}
						RaiseLastError();
					}
				}
				finally
				{
					currentState = previousState;
					ClearBusy();
				}
			}
		}

		/// <summary>
		/// Branches on packet[4] of the last complete packet; commands not listed are ignored. It
		/// is called from ReceiveData for each packet and from ProcessState state 2.
		/// </summary>
		private void ProcessPacket()
		{
			switch (packet[4])
			{
			case 88:
				HandleStartSession();
				// Start session: the host check runs if the version is not 3, if the server's
				// secure-authentication setting is 2, or if this connection's flag (0 or 1) equals
				// that setting. Otherwise the session ends with reason 12.
				if (protocolVersion != 3 || server.GetSecureAuthentication() == 2 || (IsSecureConnection() ? 1 : 0) == server.GetSecureAuthentication())
				{
					// One-element arrays let the host handler change the version and refuse with
					// its own code and text.
					int[] version = new int[1] { GetProtocolVersion() };
					bool[] accept = new bool[1] { true };
					int[] errorCode = new int[1];
					string[] errorText = new string[1] { "" };
					NotifyHostAuth(remoteSsid, remotePassword, GetProtocolVersion(), version, accept, errorCode, errorText);
					SetProtocolVersion(version[0]);
					if (!accept[0])
					{
						SendEndSession(errorCode[0], errorText[0]);
					}
					else
					{
						SendCommand(88);
					}
				}
				else
				{
					SendEndSession(12, "Secure authentication requirements incompatible");
				}
				break;
			case 72:
				HandleStartFile();
				break;
			case 50:
				HandlePositiveStartFile();
				SendFileData();
				break;
			case 51:
				HandleNegativeStartFile();
				break;
			case 52:
				HandleEndFileAnswer();
				break;
			case 53:
				// Negative end-file: the session is closed, after sending 70 if this side holds
				// the turn, and then the reason is reported.
				inTransfer = false;
				if (IsConnected())
				{
					if (isSpeaker)
					{
						SendCommand(70);
					}
					CloseSession();
				}
				HandleNegativeEndFile();
				break;
			case 65:
				HandleAuthenticationChallenge();
				break;
			case 69:
				HandleEndToEndResponse();
				SendCommand(80);
				break;
			case 74:
				// After a 74 packet this side issues its own challenge. 20 random bytes are
				// CMS-encrypted to authenticationCert and sent as 'A' with a two-byte big-endian
				// length, and the bytes are kept in challenge. Example: a 300-byte envelope gives
				// length bytes 0x01 and 0x2C.
				if (authenticationCert == null)
				{
					throw new EdiException(671, "Authentication failed: session authentication certificate is not set.");
				}
				byte[] randomData = new byte[20];
				CryptoFactory.FillRandom(randomData);
				CmsMessage message = new CmsMessage(new SmimeLogAdapter(this), new object());
				message.SetDetachedSignature(false);
				message.Config("IncludeHeaders=false");
				message.Config("IncludeInternalHeaders=false");
				message.SetInputData(randomData);
				message.GetRecipientCertificates().Add(authenticationCert);
				switch (cipherAlgorithm)
				{
				case 0:
					message.SetEncryptionAlgorithm("3DES");
					break;
				case 1:
					message.SetEncryptionAlgorithm("AESCBC256");
					break;
				}
				message.Encrypt();
				byte[] encrypted = message.GetOutputData();
				PacketBuffer buffer = new PacketBuffer(true);
				buffer.WriteString("A");
				buffer.WriteByteAsInt((encrypted.Length >> 8) & 0xFF);
				buffer.WriteByteAsInt(encrypted.Length & 0xFF);
				buffer.WriteBytes(encrypted);
				SendPacket(buffer);
				challenge = randomData;
				break;
			case 78:
				HandleNegativeEndResponse();
				SendCommand(80);
				break;
			case 82:
				// Change direction after an end of file: the receipt goes out only if the host
				// accepted the file, and the flag is cleared either way, so each received file
				// gets at most one receipt.
				if (!endOfFileReceived)
				{
					break;
				}
				if (fileAccepted)
				{
					outgoingEnvelope.CopyFromHeader(incomingHeader);
					DispatchState(4);
				}
				endOfFileReceived = false;
				break;
			case 80:
				// A speaker with keepAlive on hands the turn straight back after the peer's
				// ready-to-receive.
				if (isSpeaker && keepAlive)
				{
					SendCommand(82);
				}
				readyToReceive = true;
				break;
			case 70:
				inTransfer = false;
				CloseSession();
				HandleEndSession();
				break;
			case 84:
				// End file: closes and decodes the received data, then answers 52 with the host's
				// accept flag.
				HandleEndFile();
				SendCommand(52);
				break;
			case 68:
				HandleDataExchange();
				break;
			case 83:
				// Compares the 20 bytes at offset 5 with the stored challenge; a mismatch fails
				// authentication, and a match answers 'J'.
				if (!ByteBuilder.AreEqual(StringUtil2.Slice(packet, 5, 20), challenge))
				{
					throw new EdiException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
				}
				SendCommand(74);
				break;
			}
		}

		/// <summary>
		/// Runs from TracePacket for each 82 packet. Flips the turn and sets protocolState back to
		/// 2 after a receipt (7), a refused start-file (9), or an end-file answer that refused the
		/// file (6 with fileAccepted false). If this side can then send, RequestHostRefresh is
		/// called.
		/// </summary>
		private void ChangeDirection()
		{
			isSpeaker = !isSpeaker;
			if (protocolState == 7)
			{
				protocolState = 2;
			}
			if (protocolState == 6 && !fileAccepted)
			{
				protocolState = 2;
			}
			else if (protocolState == 9)
			{
				protocolState = 2;
			}
			if (IsReadyToSend())
			{
				RequestHostRefresh();
			}
		}

		/// <summary>
		/// Like the checks that follow, this one needs protocol version 3, so compression, signed
		/// receipts and security stay off with older peers whatever the settings.
		/// </summary>
		private bool IsCompressionActive()
		{
			if (!compressionEnabled)
			{
				return false;
			}
			if (protocolVersion < 3)
			{
				return false;
			}
			return true;
		}

		private bool IsSignedReceiptActive()
		{
			if (!signedReceiptRequested)
			{
				return false;
			}
			if (protocolVersion < 3)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Signing applies to levels 2 and 3 and encryption to levels 1 and 3; IsSecurityActive
		/// accepts any nonzero level.
		/// </summary>
		private bool IsSigningActive()
		{
			if (securityLevel != 2 && securityLevel != 3)
			{
				return false;
			}
			if (protocolVersion < 3)
			{
				return false;
			}
			return true;
		}

		private bool IsEncryptionActive()
		{
			if (securityLevel != 1 && securityLevel != 3)
			{
				return false;
			}
			if (protocolVersion < 3)
			{
				return false;
			}
			return true;
		}

		private bool IsSecurityActive()
		{
			if (securityLevel == 0)
			{
				return false;
			}
			if (protocolVersion < 3)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Routed when the server allows routing and the session's remote SSID differs from
		/// originator. Routed files skip local encoding, decoding and receipt digests.
		/// </summary>
		private bool IsRouted()
		{
			if (server == null)
			{
				return false;
			}
			if (!server.GetAllowRouting())
			{
				return false;
			}
			return !GetRemoteSsid().Equals(GetRemoteFileName());
		}

		private bool IsSimplifiedEvents()
		{
			if (server == null)
			{
				return false;
			}
			return server.GetSimplifyTransferEvent();
		}

		/// <summary>
		/// Size in whole KB, rounded down: 2500 bytes gives 2. A failure to read the size is
		/// reported as 688 and gives 0.
		/// </summary>
		private int GetUploadSizeKb()
		{
			int result;
			if (uploadStream != null)
			{
				try
				{
					result = uploadStream.GetLength() / 1024;
				}
				catch (Exception ex)
				{
					OnStatusMessage(688, "Failed to get the size of upload stream.(" + EdiException.Describe(ex) + ")");
					result = 0;
				}
			}
			else
			{
				try
				{
					result = (int)(new TempFile(sendFilePath).GetLength() / 1024L);
				}
				catch (Exception ex2)
				{
					OnStatusMessage(688, "Failed to get the size of sending file.(" + EdiException.Describe(ex2) + ")");
					result = 0;
				}
			}
			return result;
		}

		private void BuildOutgoingHeader()
		{
			// Rebuilt from the current settings before each start-file packet, so nothing from the
			// previous file is kept.
			outgoingHeader.Reset();
			outgoingHeader.SetFileName(virtualFileName);
			outgoingHeader.ParseDatesFromStamp(fileDate, protocolVersion);
			outgoingHeader.SetOriginator(originator);
			outgoingHeader.SetDestination(destination);
			// The format code falls back to 0 when security or compression is on.
			outgoingHeader.SetFormatCode((!IsSecurityActive() && !IsCompressionActive()) ? fileFormat : 0);
			outgoingHeader.SetMaxRecordSize(OftpMessages.ResolveBufferSize(fileFormat, IsCompressionActive() || IsSecurityActive(), maxRecordSize));
			if (sendingFileDateTime.Length > 0)
			{
				outgoingHeader.SetDateFields(sendingFileDateTime, protocolVersion);
			}
			// Version 3 adds the size, security, cipher suite, compression, enveloping and
			// signed-receipt fields. Both sizes are the KB size plus one, so 2500 bytes is sent as
			// 3.
			if (protocolVersion == 3)
			{
				outgoingHeader.SetFileSizeKb(GetUploadSizeKb() + 1);
				outgoingHeader.SetOriginalFileSizeKb(GetUploadSizeKb() + 1);
				outgoingHeader.SetRestartPosition(restartPosition);
				outgoingHeader.SetSecurityLevel(securityLevel);
				if (IsSecurityActive() || IsSignedReceiptActive())
				{
					// The cipher suite is 1, 3 or 5 for 3DES and 2, 4 or 6 for AES, for hash 0, 1
					// or 2; AES with SHA256 gives 4. Other cipher values set no suite.
					switch (cipherAlgorithm)
					{
					case 0:
						switch (receiptHashAlgorithm)
						{
						case 0:
							outgoingHeader.SetCipherSuite(1);
							break;
						case 1:
							outgoingHeader.SetCipherSuite(3);
							break;
						case 2:
							outgoingHeader.SetCipherSuite(5);
							break;
						default:
							throw new EdiException(682, "Invalid receipt hash algorithm.");
						}
						break;
					case 1:
						switch (receiptHashAlgorithm)
						{
						case 0:
							outgoingHeader.SetCipherSuite(2);
							break;
						case 1:
							outgoingHeader.SetCipherSuite(4);
							break;
						case 2:
							outgoingHeader.SetCipherSuite(6);
							break;
						default:
							throw new EdiException(682, "Invalid receipt hash algorithm.");
						}
						break;
					}
				}
				else
				{
					outgoingHeader.SetCipherSuite(0);
				}
				outgoingHeader.SetCompressionAlgorithm(IsCompressionActive() ? 1 : 0);
				if (!IsSecurityActive() && !IsCompressionActive())
				{
					outgoingHeader.SetEnvelopingFormat(0);
				}
				else
				{
					outgoingHeader.SetEnvelopingFormat(1);
				}
				outgoingHeader.SetSignedRequest(IsSignedReceiptActive() ? "Y" : "N");
				outgoingHeader.SetDescription(fileDescription);
			}
			else
			{
				outgoingHeader.SetFileSizeKb(GetUploadSizeKb() + 1);
				outgoingHeader.SetRestartPosition(restartPosition);
			}
		}

		/// <summary>
		/// Writes the length header, sends the bytes, then traces them, so protocolState and the
		/// turn change only after SendBytes returns.
		/// </summary>
		private void SendPacket(PacketBuffer buffer)
		{
			buffer.WriteHeaderLength();
			SendBytes(buffer.GetBuffer(), 1);
			TracePacket(1, buffer.GetBuffer());
		}

		private DataStream PrepareUpload(DataStream stream)
		{
			// Routed files are forwarded as received, with no sign, compress or encrypt stage.
			if (IsRouted())
			{
				return stream;
			}
			return EncodeStream(stream, "", false);
		}

		/// <summary>
		/// Applies sign, then compress, then encrypt. Each stage writes tempBase plus a suffix,
		/// closes its input, deletes the previous stage's file and reopens its own output as the
		/// next input. With encodeToFile the final file is moved to fileName plus '.processed' in
		/// the same folder and null is returned. Otherwise the open stream is returned and its path
		/// is kept in processedFilePath. When no stage is active the input comes back unchanged.
		/// </summary>
		private DataStream EncodeStream(DataStream stream, string fileName, bool encodeToFile)
		{
			string tempBase = "";
			string currentFile = "";
			if (IsSecurityActive() || IsCompressionActive())
			{
				// A temp base name is reserved only when at least one stage will write a file.
				tempBase = OftpMessages.ReserveTempFile(tempPath, fileName, syncRoot);
			}
			if (IsSigningActive())
			{
				CertificateHandle signingCert = GetPacket(3);
				if (signingCert == null)
				{
					throw new EdiException(686, "No certificate was specified.");
				}
				FileByteStream signedOutput = new FileByteStream(tempBase + ".signed");
				CmsMessage signer = new CmsMessage(new SmimeLogAdapter(this), new object());
				signer.SetSignatureHashAlgorithm(GetHashAlgorithmName(fileHashAlgorithm));
				signer.SetDetachedSignature(false);
				signer.Config("IncludeHeaders=false");
				signer.Config("IncludeInternalHeaders=false");
				signer.SetIncludeChain(false);
				signer.SetCertificate(GetPacket(3));
				signer.SetInputStream(stream);
				signer.SetOutputStream(signedOutput);
				signer.Sign();
				stream.Close();
				signedOutput.Close();
				if (currentFile.Length > 0)
				{
					new TempFile(currentFile).Delete();
				}
				currentFile = tempBase + ".signed";
				stream = new FileReadStream2(currentFile);
			}
			if (IsCompressionActive())
			{
				DataStream compressedOutput = new FileByteStream(tempBase + ".compressed");
				// Compression reads the wrapped stream in 64 KB chunks into the '.compressed'
				// file.
				stream = new EncodedContentStream(stream, "", null);
				int read = 0;
				byte[] buffer = new byte[65536];
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					compressedOutput.Write(buffer, 0, read);
				}
				stream.Close();
				compressedOutput.Close();
				if (currentFile.Length > 0)
				{
					new TempFile(currentFile).Delete();
				}
				currentFile = tempBase + ".compressed";
				stream = new FileReadStream2(currentFile);
			}
			if (IsEncryptionActive())
			{
				// Either certificate, or both, becomes a CMS recipient.
				if (encryptionCert == null && recipientCert == null)
				{
					throw new EdiException(685, "No certificate was specified.");
				}
				FileByteStream encryptedOutput = new FileByteStream(tempBase + ".encrypted");
				CmsMessage encryptor = new CmsMessage(new SmimeLogAdapter(this), new object());
				encryptor.SetDetachedSignature(false);
				encryptor.Config("IncludeHeaders=false");
				encryptor.Config("IncludeInternalHeaders=false");
				encryptor.SetInputStream(stream);
				encryptor.SetOutputStream(encryptedOutput);
				if (encryptionCert != null)
				{
					encryptor.GetRecipientCertificates().Add(encryptionCert);
				}
				if (recipientCert != null)
				{
					encryptor.GetRecipientCertificates().Add(recipientCert);
				}
				switch (cipherAlgorithm)
				{
				case 0:
					encryptor.SetEncryptionAlgorithm("3DES");
					break;
				case 1:
					encryptor.SetEncryptionAlgorithm("AESCBC256");
					break;
				}
				encryptor.Encrypt();
				stream.Close();
				encryptedOutput.Close();
				if (currentFile.Length > 0)
				{
					new TempFile(currentFile).Delete();
				}
				currentFile = tempBase + ".encrypted";
				stream = new FileReadStream2(currentFile);
			}
			if (encodeToFile)
			{
				stream.Close();
				TempFile resultFile = new TempFile(currentFile);
				string processedPath = Path.Combine(resultFile.GetParent(), fileName + ".processed");
				DictionaryUtil.MoveFile(currentFile, processedPath);
				encodedFilePath = new TempFile(processedPath).GetFullPath();
				stream = null;
			}
			else
			{
				processedFilePath = currentFile;
			}
			return stream;
		}

		/// <summary>
		/// Sends the upload as 'D' packets of subrecords. The source is uploadStream, else
		/// uploadBytes, else the file at sendFilePath, passed through PrepareUpload. Each chunk
		/// read is cut into subrecords of at most 63 bytes with a one-byte header, and a packet is
		/// flushed once its payload reaches the negotiated buffer size. After the last partial
		/// packet, the completion event fires and 'T' is sent with the counts.
		/// </summary>
		private void SendFileData()
		{
			bytesSent = 0L;
			string dateText = FormatDate();
			NotifyFileStart(1, new string[1] { sendFilePath }, virtualFileName, dateText, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator());
			DataStream source = uploadStream;
			try
			{
				if (source == null && uploadBytes != null)
				{
					source = new MemoryInputStream(uploadBytes);
				}
				else if (source == null && uploadBytes == null)
				{
					source = new FileReadStream2(sendFilePath);
				}
				if (IsSignedReceiptActive() && !IsRouted())
				{
					outgoingHeader.InitDigest();
				}
				processedFilePath = "";
				source = PrepareUpload(source);
				string reportedPath = (processedFilePath.Length > 0) ? processedFilePath : sendFilePath;
				int credit = 1;
				int read = 0;
				bytesSent = recordCount = 0;
				// A size of 0 means an unstructured stream. A 4096-byte buffer is then used, and
				// only the last subrecord of the whole file is marked as ending a record.
				int recordSize = OftpMessages.ResolveBufferSize(fileFormat, IsCompressionActive() || IsSecurityActive(), maxRecordSize);
				byte[] buffer = (recordSize <= 0) ? new byte[4096] : new byte[recordSize];
				source = new BufferedInputStream(source);
				PacketBuffer dataPacket = new PacketBuffer(true);
				dataPacket.WriteString("D");
				while (true)
				{
					read = source.ReadChunk(buffer);
					// A negative count ends the file; a count of 0 sends nothing and reads again.
					if (read < 0)
					{
						break;
					}
					int offset = 0;
					int bufferSize = localSession.GetBufferSize();
					bytesSent += read;
					while (offset < read)
					{
						// When an interrupt clears sendingFile the loop stops mid-file, but it
						// still sends 'T' with the counts so far.
						if (!sendingFile)
						{
							SendCommand(84);
							return;
						}
						int length = Math.Min(63, read - offset);
						// The +1 keeps room for the subrecord header byte. Example: buffer size
						// 4096 with payload length 4090 (the 'D' byte counts) leaves 5, so at most
						// 5 data bytes go into this subrecord.
						length = Math.Min(length, bufferSize - (dataPacket.GetPayloadLength() + 1));
						// With fixed records each chunk is one record, so its last subrecord ends
						// the record and adds to recordCount.
						bool endOfRecord = recordSize != 0 && offset + length >= read;
						if (endOfRecord)
						{
							recordCount++;
						}
						if (recordSize == 0)
						{
							endOfRecord = ((offset + length >= read) && !((BufferedInputStream)source).HasMore());
						}
						dataPacket.WriteByte(BuildSubrecordHeader(endOfRecord, false, length));
						if (IsSignedReceiptActive() && !IsRouted())
						{
							outgoingHeader.UpdateDigest(StringUtil2.Slice(buffer, offset, length));
						}
						dataPacket.WriteBytesRange(buffer, offset, length);
						offset += length;
						if (dataPacket.GetPayloadLength() >= bufferSize)
						{
							lock (syncRoot)
							{
								SendPacket(dataPacket);
							}
							int remaining = read - offset;
							// The progress count leaves out the bytes of the current chunk that
							// are not yet packed.
							NotifyFileProgress(1, reportedPath, virtualFileName, dateText, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), bytesSent - remaining, EmptyBytes.Bytes);
							if (credit == GetCreditCount())
							{
								credit = 1;
							}
							else
							{
								credit++;
							}
							dataPacket = new PacketBuffer(true);
							dataPacket.WriteString("D");
						}
					}
				}
				// A payload of 1 holds only the 'D' byte, so no empty packet is sent.
				if (dataPacket.GetPayloadLength() > 1)
				{
					SendPacket(dataPacket);
					NotifyFileProgress(1, reportedPath, virtualFileName, dateText, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), bytesSent, EmptyBytes.Bytes);
					if (credit != GetCreditCount())
					{
						credit++;
					}
					else
					{
						credit = 1;
					}
				}
			}
			catch (Exception ex)
			{
				throw new EdiException(679, "Error sending files specified: " + EdiException.Describe(ex));
			}
			finally
			{
				// The source is closed when this method opened it, when an encoded temp file
				// replaced it, or when the server says to close streams after transfer. Otherwise
				// a caller's uploadStream stays open.
				if (source != null && (uploadStream == null || processedFilePath.Length > 0 || ((ChannelBase)server).GetCloseStreamAfterTransfer()))
				{
					try
					{
						source.Close();
						if (LengthOf(processedFilePath) > 0)
						{
							new TempFile(processedFilePath).Delete();
						}
					}
					catch (IOException)
					{
					}
					source = null;
				}
				// The digest is finished even when sending failed, so the header's digest state is
				// left complete.
				if (IsSignedReceiptActive() && !IsRouted())
				{
					outgoingHeader.FinishDigest();
				}
			}
			NotifyFileComplete(1, sendFilePath, virtualFileName, dateText, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), 0, "", bytesSent, outgoingHeader.GetDescriptionHex(), new bool[1] { true });
			SendCommand(84);
		}

		/// <summary>
		/// Bit 7 marks end of record, bit 6 compression, and the low 6 bits hold the length.
		/// Example: 63 bytes that end a record give 128 + 63 = 191.
		/// </summary>
		private byte BuildSubrecordHeader(bool endOfRecord, bool compressed, int length)
		{
			return (byte)(0 + (endOfRecord ? 128 : 0) + (compressed ? 64 : 0) + (length & 0x3F));
		}

		private void SendEndSession(int reasonCode, string reasonText)
		{
			PacketBuffer buffer = new PacketBuffer(true);
			failure.SetReasonCode(reasonCode);
			failure.SetReasonText(reasonText);
			failure.WriteFailure(buffer, protocolVersion);
			SendPacket(buffer);
			failure.Reset();
		}

		private void SendCommand(int command)
		{
			// This version check throws 688 before the try block, so it is not wrapped as 678 like
			// the other failures.
			if (command == 78 && protocolVersion < 2)
			{
				throw new EdiException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
			}
			PacketBuffer buffer = new PacketBuffer(true);
			try
			{
				switch (command)
				{
				case 22:
					buffer.WriteString("IODETTE FTP READY ");
					buffer.WriteBytes(EmptyBytes.LineEnd);
					buffer.WriteHeaderLength();
					break;
				case 88:
					localSession.WriteSession(buffer);
					break;
				case 72:
					outgoingHeader.WriteHeader(buffer, protocolVersion);
					break;
				case 82:
					buffer.WriteString("R");
					break;
				case 67:
					buffer.WriteString("C");
					buffer.WriteFixedString("", 2, "Reserved");
					break;
				case 50:
					// Positive start-file answer with a zero restart position: 17 digits in
					// version 3, 9 digits before it.
					if (protocolVersion == 3)
					{
						buffer.WriteString("2");
						buffer.WriteFixedNumber(0L, 17, "");
					}
					else
					{
						buffer.WriteString("2");
						buffer.WriteFixedNumber(0L, 9, "");
					}
					break;
				case 51:
					// answerCode is written exactly as HandleStartFile set it; retryFlag gives Y
					// or N, and version 3 adds a 3-digit reason length and the text.
					buffer.WriteString("3");
					buffer.WriteString(answerCode);
					buffer.WriteString(retryFlag ? "Y" : "N");
					if (protocolVersion == 3)
					{
						buffer.WriteFixedNumber(answerReason.Length, 3, "Answer Reason Length");
						buffer.WriteString(answerReason);
					}
					break;
				case 53:
					buffer.WriteString("5");
					buffer.WriteFixedNumber(99L, 2, "");
					break;
				case 52:
					buffer.WriteString("4");
					buffer.WriteString(fileAccepted ? "Y" : "N");
					// Refusing the file sets protocolState back to 2 before the answer is sent.
					if (!fileAccepted)
					{
						protocolState = 2;
					}
					break;
				case 84:
					// Record count and byte count, 17 digits each in version 3, 9 and 12 digits
					// before it.
					if (protocolVersion == 3)
					{
						buffer.WriteString("T");
						buffer.WriteFixedNumber(recordCount, 17, "");
						buffer.WriteFixedNumber(bytesSent, 17, "Total Sent");
					}
					else
					{
						buffer.WriteString("T");
						buffer.WriteFixedNumber(recordCount, 9, "");
						buffer.WriteFixedNumber(bytesSent, 12, "Total Sent");
					}
					break;
				case 80:
				{
					buffer.WriteString("P");
					break;
				}
				case 70:
					// Sends whatever reason failure holds, then clears it.
					failure.WriteFailure(buffer, protocolVersion);
					failure.Reset();
					break;
				case 69:
				{
					// A signed receipt uses the certificate from slot 4; an unsigned receipt
					// passes null.
					CertificateHandle receiptCert = IsSignedReceiptActive() ? GetPacket(4) : null;
					outgoingEnvelope.WriteEnvelope(buffer, protocolVersion, receiptCert, syncRoot, IsRouted());
					break;
				}
				case 78:
				{
					CertificateHandle receiptCert = IsSignedReceiptActive() ? GetPacket(4) : null;
					outgoingEnvelope.WriteReceipt(buffer, protocolVersion, receiptCert, syncRoot, IsRouted());
					break;
				}
				case 74:
					buffer.WriteString("J");
					break;
				}
				SendPacket(buffer);
			}
			catch (Exception ex)
			{
				throw new EdiException(678, "Error building packet to send: " + EdiException.Describe(ex));
			}
		}

		private void CloseSession()
		{
			if (NeedsLegacyHandshake())
			{
				EndSecureLayer();
			}
			CloseSocket();
		}

		/// <summary>
		/// Takes the peer's version, buffer size, restart flag and credit into this session. A
		/// credit above 999 is a protocol error, and version 3 also copies the peer's flag.
		/// </summary>
		private void HandleStartSession()
		{
			remoteSession.ReadSession(packet, 4);
			SetProtocolVersion(remoteSession.GetFormatCode());
			remoteSsid = remoteSession.GetRemoteSsid();
			remotePassword = remoteSession.GetRemotePassword();
			localSession.SetBufferSize(remoteSession.GetBufferSize());
			localSession.SetSendFlag(remoteSession.GetSendFlag());
			if (remoteSession.GetCredit() > 999)
			{
				throw new EdiException(671, "OFTP protocol error.");
			}
			SetCreditCount(remoteSession.GetCredit());
			if (protocolVersion == 3)
			{
				SetConnectionFlag(remoteSession.IsCreditEnabled());
			}
		}

		/// <summary>
		/// Reads a two-byte length at offsets 5 and 6 and the data from 7, decrypts it with slot 1
		/// and the extra slot 10, and returns the plain text in an 'S' packet. A decrypt failure
		/// ends the session with reason 12 instead of throwing.
		/// </summary>
		private void HandleAuthenticationChallenge()
		{
			int length = PacketBuffer.JoinBytes(packet[5], packet[6]);
			byte[] data = StringUtil2.Slice(packet, 7, length);
			CmsMessage message = new CmsMessage(new SmimeLogAdapter(this), new object());
			try
			{
				message.SetInputData(data);
				message.SetCertificate(GetPacket(1));
				message.SetSecondaryCertificate(GetPacket(10));
				message.Config("parseInternalHeaders=false");
				message.Decrypt();
			}
			catch (Exception ex)
			{
				string text = "Authentication failed: " + EdiException.Describe(ex);
				SendEndSession(12, text);
				OnStatusMessage(671, text);
				return;
			}
			PacketBuffer buffer = new PacketBuffer(true);
			buffer.WriteString("S");
			buffer.WriteBytes(message.GetOutputData());
			SendPacket(buffer);
		}

		/// <summary>
		/// Reads an incoming start-file header and swaps originator and destination so replies go
		/// back the other way. It takes the format, record size and version-3 options, resolves the
		/// target path and asks the host. A non-empty answerCode refuses with 51; otherwise the
		/// receive starts and 50 is sent.
		/// </summary>
		private void HandleStartFile()
		{
			receivingFile = true;
			endOfFileReceived = false;
			incomingHeader.ReadHeader(packet, 4, protocolVersion);
			destination = incomingHeader.GetOriginator();
			originator = incomingHeader.GetDestination();
			fileFormat = incomingHeader.GetFormatCode();
			if (fileFormat == 2 || fileFormat == 3)
			{
				recordCount = 0;
			}
			maxRecordSize = incomingHeader.GetMaxRecordSize();
			if (protocolVersion == 3)
			{
				restartPosition = incomingHeader.GetFileSizeKb();
				securityLevel = incomingHeader.GetOriginalFileSizeKb();
				compressionEnabled = incomingHeader.GetCompressionAlgorithm() == 1;
				signedReceiptRequested = StringUtil2.EqualsIgnoreCase(incomingHeader.GetSignedRequest(), "Y");
				fileDescription = incomingHeader.GetDescription();
			}
			else
			{
				restartPosition = incomingHeader.GetFileSizeKb();
			}
			// The target is the staging template expanded from the header and joined to
			// downloadDirectory. A template that expands to '../x' resolves outside the directory
			// and is rejected.
			localFiles[0] = ((downloadDirectory.Length > 0) ? Path.Combine(downloadDirectory, incomingHeader.ExpandTemplate(stagingPath)) : "");
			if (localFiles[0].Length > 0 && !IsWithinDirectory(downloadDirectory, localFiles[0]))
			{
				throw new EdiException(671, "Invalid virtual file name: the resulting local path is outside the download directory.");
			}
			bool[] accept = new bool[1] { true };
			bool[] overwriteFlag = new bool[1] { overwrite };
			int[] errorCode = new int[1];
			string[] errorText = new string[1] { "" };
			NotifyHostOpen(incomingHeader.GetFileName(), incomingHeader.GetFormattedDate(server.GetVirtualFileDateFormat()), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), accept, localFiles, overwriteFlag, errorCode, errorText);
			// The digest starts before acceptance is known.
			if (IsSignedReceiptActive() && !IsRouted())
			{
				incomingHeader.InitDigest();
			}
			overwrite = overwriteFlag[0];
			answerCode = "";
			if (accept[0])
			{
				if (downloadStream != null)
				{
					// A download stream takes the place of the file, so the path is blanked.
					localFiles[0] = "";
				}
				else if (!overwriteFlag[0] && new TempFile(localFiles[0]).Exists())
				{
					// Reason 13 is used when the file exists and overwrite is off.
					answerCode = 13.ToString();
					answerReason = "File exists and overwrite is set to false.";
				}
			}
			else
			{
				answerCode = OftpMessages.FormatCodeChecked(errorCode[0]);
				answerReason = errorText[0];
				if (answerReason == null || answerReason.Length == 0)
				{
					answerReason = OftpMessages.ResolveReasonText(answerCode);
				}
			}
			if (answerCode.Length > 0)
			{
				SendCommand(51);
				return;
			}
			NotifyFileStart(0, localFiles, incomingHeader.GetFileName(), incomingHeader.GetFormattedDate(server.GetVirtualFileDateFormat()), incomingHeader.GetDestination(), incomingHeader.GetOriginator());
			creditUsed = 0;
			SendCommand(50);
		}

		/// <summary>
		/// A separator is added before the ordinal prefix test, so '/data/in2' does not pass for
		/// base '/data/in'; the base directory itself does not pass either.
		/// </summary>
		private static bool IsWithinDirectory(string baseDirectory, string path)
		{
			string basePath = Path.GetFullPath(baseDirectory);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
		}

		private void HandlePositiveStartFile()
		{
			StringUtil2.GetString(packet, 5, packet.Length - 5);
		}

		/// <summary>
		/// Reads a two-digit reason at offset 5 and a retry flag at 7, where 'y' in either case
		/// sets restartFlag. Version 3 with reason text throws with code and text; otherwise it
		/// throws with the standard text for the code. Both paths end in an exception.
		/// </summary>
		private void HandleNegativeStartFile()
		{
			int reasonCode = int.Parse(StringUtil2.GetString(packet, 5, 2));
			if (StringUtil2.EqualsIgnoreCase(StringUtil2.GetString(packet, 7, 1), "y"))
			{
				restartFlag = true;
			}
			if (protocolVersion == 3)
			{
				int reasonLength = int.Parse(StringUtil2.GetString(packet, 8, 3));
				string reasonText = (reasonLength > 0) ? StringUtil2.GetString(packet, 11, reasonLength) : "";
				if (reasonLength > 0)
				{
					throw new EdiException(671, reasonCode + ": " + reasonText);
				}
			}
			string message = OftpMessages.GetFileReasonText(reasonCode);
			if (reasonCode == 13)
			{
				message = "File exists and overwrite is set to false.";
			}
			throw new EdiException(671, message);
		}

		/// <summary>
		/// An answer of 'Y', or the server's GetSendCdAfterEfpa setting, hands the turn over with
		/// 82; otherwise protocolState goes back to 2.
		/// </summary>
		private void HandleEndFileAnswer()
		{
			string answer = StringUtil2.GetString(packet, 5, 1);
			bool sendChangeDirection = server != null && server.GetSendCdAfterEfpa();
			if (answer.Equals("Y") || sendChangeDirection)
			{
				SendCommand(82);
			}
			else
			{
				protocolState = 2;
			}
		}

		/// <summary>
		/// Reads the receipt, records its destination and originator, and raises the received-file
		/// event. When a hash is present and the file is not routed, it compares the hash and
		/// verifies the signed data against receiptVerifyCert. Problems are reported as status 682
		/// or 683 and do not stop the session.
		/// </summary>
		private void HandleEndToEndResponse()
		{
			incomingEnvelope.ReadEnvelope(packet, 4, protocolVersion);
			SetRemoteFileName(incomingEnvelope.GetDestination());
			SetRemoteFileDescription(incomingEnvelope.GetOriginator());
			string[] envelopeData = new string[1] { incomingEnvelope.GetEnvelopeDataHex() };
			NotifyFileReceived(incomingEnvelope.GetFileName(), incomingEnvelope.GetFormattedDate(server.GetVirtualFileDateFormat()), incomingEnvelope.GetDestination(), incomingEnvelope.GetOriginator(), incomingEnvelope.GetCreator(), incomingEnvelope.GetReasonCode(), incomingEnvelope.GetReasonText(), envelopeData, incomingEnvelope.GetSignedDataHex(), 0);
			byte[] expectedHash = StringUtil2.HexToBytes(envelopeData[0]);
			byte[] signedData = incomingEnvelope.GetSignedData();
			if (expectedHash.Length != 0 && !IsRouted())
			{
				if (!ByteBuilder.AreEqual(expectedHash, incomingEnvelope.GetEnvelopeData()))
				{
					OnStatusMessage(682, "Invalid hash.");
				}
				try
				{
					CmsMessage verifier = new CmsMessage(new SmimeLogAdapter(this), new object());
					verifier.SetDetachedSignature(false);
					verifier.SetInputData(signedData);
					verifier.SetSignerCertificate(receiptVerifyCert);
					verifier.Config("parseInternalHeaders=false");
					verifier.VerifySignature();
				}
				catch (Exception ex)
				{
					OnStatusMessage(683, EdiException.Describe(ex));
				}
			}
		}

		/// <summary>
		/// Same steps as HandleEndToEndResponse using the V2 envelope reader; for non-routed files
		/// the delivery reason text is also reported as 671.
		/// </summary>
		private void HandleNegativeEndResponse()
		{
			incomingEnvelope.ReadEnvelopeV2(packet, 4, protocolVersion);
			SetRemoteFileName(incomingEnvelope.GetDestination());
			SetRemoteFileDescription(incomingEnvelope.GetOriginator());
			string[] envelopeData = new string[1] { incomingEnvelope.GetEnvelopeDataHex() };
			NotifyFileReceived(incomingEnvelope.GetFileName(), incomingEnvelope.GetFormattedDate(server.GetVirtualFileDateFormat()), incomingEnvelope.GetDestination(), incomingEnvelope.GetOriginator(), incomingEnvelope.GetCreator(), incomingEnvelope.GetReasonCode(), incomingEnvelope.GetReasonText(), envelopeData, incomingEnvelope.GetSignedDataHex(), 0);
			byte[] expectedHash = StringUtil2.HexToBytes(envelopeData[0]);
			byte[] signedData = incomingEnvelope.GetSignedData();
			if (expectedHash.Length != 0 && !IsRouted())
			{
				if (!ByteBuilder.AreEqual(expectedHash, incomingEnvelope.GetEnvelopeData()))
				{
					OnStatusMessage(682, "Invalid hash.");
				}
				try
				{
					CmsMessage verifier = new CmsMessage(new SmimeLogAdapter(this), new object());
					verifier.SetDetachedSignature(false);
					verifier.SetInputData(signedData);
					verifier.SetSignerCertificate(receiptVerifyCert);
					verifier.Config("parseInternalHeaders=false");
					verifier.VerifySignature();
				}
				catch (Exception ex)
				{
					OnStatusMessage(683, EdiException.Describe(ex));
				}
			}
			if (!IsRouted())
			{
				string text = OftpMessages.GetDeliveryReasonText(incomingEnvelope.GetReasonCode());
				OnStatusMessage(671, text);
			}
		}

		/// <summary>
		/// Reads a two-digit reason at offset 5. In version 3, a 3-digit text length at 7 and text
		/// at 10 are added in parentheses; reason 04 with text 'bad' gives 'Invalid client
		/// password. (bad)' at status 677. Reason 3 maps to 675, 9 to 201, the other listed reasons
		/// to 671, and unlisted reasons to no status.
		/// </summary>
		private void HandleEndSession()
		{
			int reasonCode = int.Parse(StringUtil2.GetString(packet, 5, 2));
			string message = "";
			switch (reasonCode)
			{
			case 1:
				message += "Command not recognized.";
				break;
			case 2:
				message += "Protocol violation.";
				break;
			case 3:
				message += "Invalid client SSID code.";
				break;
			case 4:
				message += "Invalid client password.";
				break;
			case 5:
				message += "Local site emergency close down.";
				break;
			case 6:
				message += "Command contained invalid data.";
				break;
			case 7:
				message += "Exchange Buffer size error.";
				break;
			case 8:
				message += "Resources not available.";
				break;
			case 9:
				message += "Timeout.";
				break;
			case 10:
				message += "Mode or capabilities incompatible.";
				break;
			case 11:
				message += "Invalid challenge response.";
				break;
			case 12:
				message += "Secure authentication requirements incompatible";
				break;
			case 99:
				message += "Unspecified OFTP protocol error.";
				break;
			}
			if (protocolVersion == 3 && packet.Length > 10)
			{
				int length = int.Parse(StringUtil2.GetString(packet, 7, 3));
				string text = StringUtil2.GetString(packet, 10, length);
				if (text.Length > 0)
				{
					message = message + " (" + text + ")";
				}
			}
			switch (reasonCode)
			{
			case 3:
				OnStatusMessage(675, message);
				break;
			case 4:
				OnStatusMessage(677, message);
				break;
			case 1:
			case 2:
			case 5:
			case 6:
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
			case 99:
				OnStatusMessage(671, message);
				break;
			case 9:
				OnStatusMessage(201, message);
				break;
			}
			inTransfer = false;
		}

		/// <summary>
		/// Example: reason 26 gives '[EFNA:26] ' followed by the extended text, plus the version-3
		/// peer text in parentheses if there is any.
		/// </summary>
		private void HandleNegativeEndFile()
		{
			int reasonCode = int.Parse(StringUtil2.GetString(packet, 5, 2));
			string message = "[EFNA:" + reasonCode + "] ";
			message += OftpMessages.GetExtendedFileReasonText(reasonCode);
			if (protocolVersion == 3 && packet.Length > 10)
			{
				int length = int.Parse(StringUtil2.GetString(packet, 7, 3));
				string text = StringUtil2.GetString(packet, 10, length);
				if (text.Length > 0)
				{
					message = message + " (" + text + ")";
				}
			}
			OnStatusMessage(671, message);
			inTransfer = false;
		}

		/// <summary>
		/// Keeps the low 6 bits of the header byte: 0xBF (191) gives a length of 63.
		/// </summary>
		private static int GetSubrecordLength(byte[] data)
		{
			return (byte)((data[0] & 0xFF) & 0x3F);
		}

		/// <summary>
		/// Walks the subrecords from offset 5: each header byte gives a length, and the bytes after
		/// it go to the digest and to WriteReceivedData. Records are counted per subrecord only for
		/// formats 2 and 3 without security or compression. Once creditUsed reaches the credit
		/// count, a 'C' packet is sent and the counter reset, so a credit of 5 sends 'C' after
		/// every fifth data packet.
		/// </summary>
		private void HandleDataExchange()
		{
			// Data that arrives after receiving stops is treated as the end of the file, and only
			// once.
			if (!receivingFile)
			{
				if (!endOfFileReceived)
				{
					HandleEndFile();
				}
				return;
			}
			// Before any sink exists, an existing target file with overwrite off stops the receive
			// with 681.
			if (outputStream == null && downloadStream == null && outputStream == null && !overwrite && localFiles[0].Length > 0)
			{
				TempFile existing = new TempFile(localFiles[0]);
				if (existing.Exists())
				{
					throw new EdiException(681, "Local file exists and overwrite is set to false.");
				}
			}
			creditUsed++;
			int position = 5;
			while (position < packet.Length)
			{
				if (!receivingFile)
				{
					if (!endOfFileReceived)
					{
						HandleEndFile();
					}
					return;
				}
				int length = GetSubrecordLength(StringUtil2.Slice(packet, position, 1));
				position++;
				if (IsSignedReceiptActive() && !IsRouted())
				{
					incomingHeader.UpdateDigest(StringUtil2.Slice(packet, position, length));
				}
				WriteReceivedData(packet, position, length);
				position += length;
				if (!IsSecurityActive() && !IsCompressionActive())
				{
					if (fileFormat == 2 || fileFormat == 3)
					{
						recordCount++;
					}
				}
			}
			if (IsSimplifiedEvents())
			{
				NotifyFileProgress(0, localFiles[0], incomingHeader.GetFileName(), incomingHeader.GetFormattedDate(server.GetVirtualFileDateFormat()), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), bytesReceived, EmptyBytes.Bytes);
			}
			if (creditUsed >= GetCreditCount())
			{
				try
				{
					PacketBuffer buffer = new PacketBuffer(true);
					buffer.WriteString("C");
					buffer.WriteFixedString("", 2, "Reserved");
					SendPacket(buffer);
					creditUsed = 0;
				}
				catch (Exception ex)
				{
					throw new EdiException(678, "Error sending packet: " + EdiException.Describe(ex));
				}
			}
		}

		/// <summary>
		/// Finishes the digest and closes the sink; a caller's download stream is closed only when
		/// CloseStreamOnFinish is set. A temp file, if one was used, is then decoded into
		/// localFiles[0]. The host can refuse through the one-element array, and endOfFileReceived
		/// lets the next 82 send the receipt. PulseAll wakes threads waiting on syncRoot.
		/// </summary>
		private void HandleEndFile()
		{
			if (IsSignedReceiptActive() && !IsRouted())
			{
				incomingHeader.FinishDigest();
			}
			try
			{
				if (outputStream != null)
				{
					outputStream.Close();
				}
				else if (downloadStream != null && base.CloseStreamOnFinish)
				{
					downloadStream.Close();
				}
				outputStream = null;
				if (tempFilePath.Length > 0)
				{
					DecodeFile(localFiles[0], tempFilePath);
				}
			}
			catch (Exception ex)
			{
				OnStatusMessage(679, "Error closing file: " + EdiException.Describe(ex));
				throw new EdiException(679, "Error closing file: " + EdiException.Describe(ex));
			}
			fileAccepted = true;
			bool[] accepted = new bool[1] { fileAccepted };
			NotifyFileComplete(0, localFiles[0], incomingHeader.GetFileName(), incomingHeader.GetFormattedDate(server.GetVirtualFileDateFormat()), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), outgoingEnvelope.GetReasonCode(), outgoingEnvelope.GetReasonText(), bytesReceived, incomingHeader.GetDescriptionHex(), accepted);
			fileAccepted = accepted[0];
			// The host status call happens only when the header carries a numeric code and its
			// destination equals the session's remote SSID.
			if (incomingHeader.HasNumericCode() && incomingHeader.GetDestination().Equals(localSession.GetRemoteSsid()))
			{
				NotifyHostStatus(localFiles[0], incomingHeader.GetNumericCode());
			}
			endOfFileReceived = true;
			inTransfer = false;
			DictionaryUtil.PulseAll(syncRoot);
		}

		/// <summary>
		/// Reverses the send stages in the order decrypt, decompress, verify. Each stage writes a
		/// reserved temp file named after targetPath and deletes its input on success. A failed
		/// stage stores reason 33, 32 or 31 in the outgoing receipt (only if no reason is set yet),
		/// reports 671 and skips the later stages, so state 4 sends a negative receipt. Each stage
		/// deletes its own output unless that output became the new source.
		/// </summary>
		private string DecodeFile(string targetPath, string sourcePath)
		{
			FileReadStream2 fileInput = null;
			FileByteStream fileOutput = null;
			bool failed = false;
			string decryptedPath = "";
			string decompressedPath = "";
			string verifiedPath = "";
			try
			{
				if (IsEncryptionActive())
				{
					try
					{
						decryptedPath = OftpMessages.ReserveTempFile(tempPath, targetPath + ".decrypted", syncRoot);
						CmsMessage decryptor = new CmsMessage(new SmimeLogAdapter(this), new object());
						decryptor.SetCertificate(GetPacket(2));
						decryptor.SetSecondaryCertificate(GetPacket(10));
						decryptor.Config("parseInternalHeaders=false");
						decryptor.SetInputFile(sourcePath);
						decryptor.SetOutputFile(decryptedPath);
						decryptor.Decrypt();
						new TempFile(sourcePath).Delete();
						sourcePath = decryptedPath;
					}
					catch (Exception ex2)
					{
						outgoingEnvelope.SetReasonCodeIfEmpty(33);
						outgoingEnvelope.SetReasonTextIfEmpty(OftpMessages.GetDeliveryReasonText(33));
						OnStatusMessage(671, 33 + ":" + OftpMessages.GetDeliveryReasonText(33) + " (" + EdiException.Describe(ex2) + ")");
						failed = true;
					}
					finally
					{
						if (!sourcePath.Equals(decryptedPath))
						{
							OftpMessages.DeleteFileQuietly(decryptedPath);
						}
					}
				}
				if (!failed && IsCompressionActive())
				{
					try
					{
						decompressedPath = OftpMessages.ReserveTempFile(tempPath, targetPath + ".decompressed", syncRoot);
						fileInput = new FileReadStream2(sourcePath);
						fileOutput = new FileByteStream(decompressedPath);
						CmsStreamFilter filter = new CmsStreamFilter(null, syncRoot, fileOutput);
						filter.SetEngineContext(GetEngineContext());
						filter.SetDecrypt(false);
						filter.SetVerify(false);
						filter.SetParseHeaders(false);
						filter.ProcessHeader("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", fileInput);
						fileInput.Close();
						fileInput = null;
						fileOutput.Close();
						fileOutput = null;
						new TempFile(sourcePath).Delete();
						sourcePath = decompressedPath;
					}
					catch (Exception ex3)
					{
						outgoingEnvelope.SetReasonCodeIfEmpty(32);
						outgoingEnvelope.SetReasonTextIfEmpty(OftpMessages.GetDeliveryReasonText(32));
						OnStatusMessage(671, 32 + ":" + OftpMessages.GetDeliveryReasonText(32) + " (" + EdiException.Describe(ex3) + ")");
						failed = true;
					}
					finally
					{
						if (fileInput != null)
						{
							try
							{
								fileInput.Close();
								fileInput = null;
							}
							catch (IOException)
							{
							}
						}
						if (fileOutput != null)
						{
							try
							{
								fileOutput.Close();
								fileOutput = null;
							}
							catch (IOException)
							{
							}
						}
						if (!sourcePath.Equals(decompressedPath))
						{
							OftpMessages.DeleteFileQuietly(decompressedPath);
						}
					}
				}
				if (!failed && IsSigningActive())
				{
					try
					{
						verifiedPath = OftpMessages.ReserveTempFile(tempPath, targetPath + ".verified", syncRoot);
						fileInput = new FileReadStream2(sourcePath);
						fileOutput = new FileByteStream(verifiedPath);
						CmsMessage verifier = new CmsMessage(new SmimeLogAdapter(this), new object());
						if (signerCert != null)
						{
							verifier.GetSignerCertificates().Add(signerCert);
						}
						if (verifyCert != null)
						{
							verifier.GetSignerCertificates().Add(verifyCert);
						}
						verifier.SetInputStream(fileInput);
						verifier.SetOutputStream(fileOutput);
						verifier.Config("parseInternalHeaders=false");
						verifier.VerifySignature();
						fileInput.Close();
						fileInput = null;
						fileOutput.Close();
						fileOutput = null;
						new TempFile(sourcePath).Delete();
						sourcePath = verifiedPath;
					}
					catch (Exception ex4)
					{
						outgoingEnvelope.SetReasonCodeIfEmpty(31);
						outgoingEnvelope.SetReasonTextIfEmpty(OftpMessages.GetDeliveryReasonText(31));
						OnStatusMessage(671, 31 + ":" + OftpMessages.GetDeliveryReasonText(31) + " (" + EdiException.Describe(ex4) + ")");
						failed = true;
					}
					finally
					{
						if (fileInput != null)
						{
							try
							{
								fileInput.Close();
								fileInput = null;
							}
							catch (IOException)
							{
							}
						}
						if (fileOutput != null)
						{
							try
							{
								fileOutput.Close();
								fileOutput = null;
							}
							catch (IOException)
							{
							}
						}
						if (!sourcePath.Equals(verifiedPath))
						{
							OftpMessages.DeleteFileQuietly(verifiedPath);
						}
					}
				}
				// On success the result replaces targetPath, which is deleted first when overwrite
				// is on. On failure the partial file is removed only under the server's
				// delete-on-error setting. With neither security nor compression nothing is moved.
				if (IsSecurityActive() || IsCompressionActive())
				{
					if (failed)
					{
						if (server.GetDeleteOnError())
						{
							new TempFile(sourcePath).Delete();
						}
					}
					else
					{
						if (overwrite)
						{
							new TempFile(targetPath).Delete();
						}
						if (!DictionaryUtil.MoveFile(sourcePath, targetPath))
						{
							OnStatusMessage(679, "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + targetPath + "'.");
							throw new EdiException(679, "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + targetPath + "'.");
						}
					}
				}
			}
			catch (Exception ex)
			{
				OnStatusMessage(679, "Error processing file: " + EdiException.Describe(ex));
				throw new EdiException(679, "Error processing file: " + EdiException.Describe(ex));
			}
			return targetPath;
		}

		/// <summary>
		/// Opens the sink on the first call for a file. With a download stream, a CMS filter
		/// decrypts, decompresses and verifies as data arrives, and does none of this when routed.
		/// Otherwise it opens a file, or a reserved '.tmp' file when encoding must be undone at end
		/// of file. bytesReceived resets only when a file sink opens. With neither sink nor path,
		/// the data is counted and reported but not written.
		/// </summary>
		private void WriteReceivedData(byte[] data, int offset, int length)
		{
			try
			{
				if (outputStream == null && downloadStream != null)
				{
					CmsStreamFilter filter = new CmsStreamFilter(new SmimeLogAdapter(this), syncRoot, downloadStream);
					filter.SetEngineContext(GetEngineContext());
					filter.SetDecrypt(!IsRouted() && IsEncryptionActive());
					filter.SetDecompress(!IsRouted() && IsCompressionActive());
					filter.SetVerify(!IsRouted() && IsSigningActive());
					filter.SetCertificate(GetPacket(2));
					filter.SetSecondaryCertificate(GetPacket(10));
					if (signerCert != null)
					{
						filter.AddSignerCertificate(signerCert);
					}
					if (verifyCert != null)
					{
						filter.AddSignerCertificate(verifyCert);
					}
					filter.SetParseHeaders(false);
					outputStream = new EngineOutputStream(filter, base.CloseStreamOnFinish);
				}
				if (outputStream == null && localFiles[0].Length > 0)
				{
					bytesReceived = 0L;
					string path = localFiles[0];
					if ((IsSecurityActive() || IsCompressionActive()) && !IsRouted())
					{
						path = OftpMessages.ReserveTempFile(tempPath, path + ".tmp", syncRoot);
						tempFilePath = path;
					}
					else
					{
						tempFilePath = "";
					}
					outputStream = new FileByteStream(path);
				}
				bytesReceived += length;
				string reportedPath = (tempFilePath.Length > 0) ? tempFilePath : localFiles[0];
				if (!IsSimplifiedEvents())
				{
					NotifyFileProgress(0, reportedPath, incomingHeader.GetFileName(), incomingHeader.GetFormattedDate(server.GetVirtualFileDateFormat()), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), bytesReceived, StringUtil2.Slice(data, offset, length));
				}
				if (outputStream != null)
				{
					outputStream.Write(data, offset, length);
				}
			}
			catch (Exception ex)
			{
				OnStatusMessage(679, "Error writing data to file: " + EdiException.Describe(ex));
				throw new EdiException(679, "Error writing data to file: " + EdiException.Describe(ex));
			}
		}

		/// <summary>
		/// Two-phase rebuild: read state 0 collects the 4-byte header, whose bytes 1–3 give the
		/// total length including the header, and state 1 collects the rest, asking each time for
		/// exactly the missing byte count. Example: a length of 12 allocates 12 bytes, copies the 4
		/// header bytes in and asks for 8 more. Any error is stored, an end session with reason 99
		/// is attempted, and waiters are pulsed before the base class sees the data.
		/// </summary>
		public override void ReceiveData(byte[] data, bool complete)
		{
			try
			{
				switch (readState)
				{
				case 0:
					ArrayUtil.Copy((Array)data, 0, (Array)lengthHeader, headerOffset, data.Length);
					headerOffset += data.Length;
					if (headerOffset < lengthHeader.Length)
					{
						SetReadLength(lengthHeader.Length - headerOffset);
						break;
					}
					int packetLength = StringUtil2.ReadNumber(lengthHeader, 1, 3);
					// A packet no longer than its header is skipped, and reading starts again on
					// the next header.
					if (packetLength - headerOffset == 0)
					{
						SetReadLength(4);
						headerOffset = 0;
						break;
					}
					packet = new byte[packetLength];
					ArrayUtil.Copy((Array)lengthHeader, 0, (Array)packet, 0, lengthHeader.Length);
					SetReadLength(packetLength - headerOffset);
					packetOffset = 4;
					readState = 1;
					break;
				case 1:
					ArrayUtil.Copy((Array)data, 0, (Array)packet, packetOffset, data.Length);
					packetOffset += data.Length;
					if (packetOffset < packet.Length)
					{
						SetReadLength(packet.Length - packetOffset);
						break;
					}
					// Tracing before processing means protocolState and isSpeaker already reflect
					// this packet when its handler runs.
					TracePacket(0, packet);
					SetReadLength(4);
					readState = 0;
					headerOffset = 0;
					ProcessPacket();
					break;
				}
			}
			catch (Exception ex)
			{
				SetLastError((!(ex is EdiException)) ? new EdiException(ex) : ((EdiException)ex));
				string text = ex.Message;
				try
				{
					SendEndSession(99, text);
				}
				catch (Exception)
				{
				}
			}
			DictionaryUtil.PulseAll(syncRoot);
			base.ReceiveData(data, complete);
		}

		/// <summary>
		/// Closes any open sink and deletes a leftover temp file. Close errors are thrown only for
		/// code 0, and base.OnClose runs in every case.
		/// </summary>
		public override void OnClose(int code, string description)
		{
			try
			{
				if (outputStream != null)
				{
					outputStream.Close();
				}
				else if (downloadStream != null && base.CloseStreamOnFinish)
				{
					downloadStream.Close();
				}
				outputStream = null;
				if (tempFilePath.Length > 0)
				{
					new TempFile(tempFilePath).Delete();
				}
			}
			catch (Exception ex)
			{
				if (code == 0)
				{
					OnStatusMessage(679, "Error closing file: " + EdiException.Describe(ex));
					throw new EdiException(679, "Error closing file: " + EdiException.Describe(ex));
				}
			}
			finally
			{
				base.OnClose(code, description);
			}
		}

		/// <summary>
		/// Sets protocolState from the command (72 gives 3, 50 gives 4, 84 gives 5), reports
		/// refusals for 51, 53 and incoming 78, masks the password in 88 when secrets are hidden,
		/// and logs by level. The turn flips only after the packet has been logged.
		/// </summary>
		private void TracePacket(int direction, byte[] data)
		{
			int command = data[4];
			bool incoming = direction == 0;
			switch (command)
			{
			case 73:
				protocolState = 1;
				break;
			case 88:
				// Only an outgoing 88 moves the session to state 2; an incoming 88 leaves the
				// state for this side's reply to set.
				if (!incoming)
				{
					protocolState = 2;
				}
				break;
			case 72:
				protocolState = 3;
				break;
			case 50:
				protocolState = 4;
				break;
			case 51:
				protocolState = 9;
				OnStatusMessage(687, "File was not accepted by the destination.");
				break;
			case 84:
				protocolState = 5;
				break;
			case 52:
				protocolState = 6;
				break;
			case 53:
				protocolState = 6;
				OnStatusMessage(687, "File was not successfully received by the destination.");
				break;
			case 70:
				protocolState = 8;
				break;
			case 69:
				protocolState = 7;
				break;
			case 78:
				protocolState = 7;
				if (incoming)
				{
					OnStatusMessage(687, "The file was not processed successfully by the destination.");
				}
				break;
			}
			if (((ChannelBase)server).GetHideSecrets() && command == 88)
			{
				data = OftpSession2.HidePassword(data);
			}
			if (server != null && server.GetFriendlyLogFormat())
			{
				data = OftpSession2.ToDisplayForm(data);
			}
			string commandName = OftpMessages.GetCommandName(command);
			NotifyHostPacket(direction, data, command, commandName);
			if (server != null && server.GetLogLevel() >= 1)
			{
				NotifyHostLog(1, ((direction == 0) ? "Incoming [" : "Outgoing [") + command + "] " + commandName, "OFTP");
			}
			if (server != null && server.GetLogLevel() >= 3)
			{
				// With the friendly format the data has already been converted above; otherwise it
				// is converted just for the hex dump.
				string dump = (server != null && server.GetFriendlyLogFormat()) ? StringUtil2.ToHexDump(data) : StringUtil2.ToHexDump(OftpSession2.ToDisplayForm(data));
				NotifyHostLog(1, dump, "OFTP");
			}
			if (command == 82)
			{
				ChangeDirection();
			}
		}

		public override void SendGreeting()
		{
			SetReadLength(4);
			SendCommand(22);
		}

		/// <summary>
		/// Calls server.OnClosed with this connection's id; ChangeDirection calls this when the
		/// turn becomes free for a new send.
		/// </summary>
		public void RequestHostRefresh()
		{
			server.OnClosed(ConnectionId);
		}

		/// <summary>
		/// Like the Notify* methods after it, this forwards to a server Raise* call under this
		/// connection's id; the array parameters are one-element slots the handler may overwrite.
		/// </summary>
		public void NotifyHostAuth(string ssid, string password, int version, int[] versionOut, bool[] accept, int[] errorCode, string[] errorText)
		{
			server.RaiseFileStartEvent(ConnectionId, ssid, password, version, versionOut, accept, errorCode, errorText);
		}

		public void NotifyHostOpen(string fileName, string fileDateText, string fileDestination, string fileOriginator, bool[] accept, string[] files, bool[] overwriteFlag, int[] errorCode, string[] errorText)
		{
			server.RaiseFileEndEvent(ConnectionId, fileName, fileDateText, fileDestination, fileOriginator, accept, files, overwriteFlag, errorCode, errorText);
		}

		public void NotifyHostPacket(int direction, byte[] data, int command, string commandName)
		{
			server.RaiseDataEvent(ConnectionId, direction, data, command, commandName);
		}

		public override void NotifyHostLog(int level, string message, string logType)
		{
			server.RaiseAnswerEvent(ConnectionId, level, message, logType);
		}

		public void NotifyFileStart(int direction, string[] files, string fileName, string fileDateText, string fileDestination, string fileOriginator)
		{
			server.RaiseStartSessionEvent(ConnectionId, direction, files, fileName, fileDateText, fileDestination, fileOriginator);
		}

		public void NotifyFileProgress(int direction, string path, string fileName, string fileDateText, string fileDestination, string fileOriginator, long bytesTransferred, byte[] data)
		{
			server.RaiseEndFileEvent(ConnectionId, direction, path, fileName, fileDateText, fileDestination, fileOriginator, bytesTransferred, data);
		}

		public void NotifyFileComplete(int direction, string path, string fileName, string fileDateText, string fileDestination, string fileOriginator, int reasonCode, string reasonText, long bytesTransferred, string descriptionHex, bool[] accepted)
		{
			server.RaiseFileHeaderEvent(ConnectionId, direction, path, fileName, fileDateText, fileDestination, fileOriginator, reasonCode, reasonText, bytesTransferred, descriptionHex, accepted);
		}

		public void NotifyFileReceived(string fileName, string fileDateText, string fileDestination, string fileOriginator, string creator, int reasonCode, string reasonText, string[] envelopeData, string signedData, int direction)
		{
			server.RaiseEndSessionEvent(ConnectionId, fileName, fileDateText, fileDestination, fileOriginator, creator, reasonCode, reasonText, envelopeData, signedData, direction);
		}

		public void NotifyHostStatus(string path, int code)
		{
			server.NotifyFileAcceptance(ConnectionId, path, code);
		}
	}
}
