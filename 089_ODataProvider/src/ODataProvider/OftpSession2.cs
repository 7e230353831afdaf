/*
 * Runs one side of an OFTP file-transfer session on top of MailConnectionBase. It builds outgoing
 * command packets, rebuilds incoming packets from a 4-byte header plus a body, and dispatches each
 * packet by its first byte. ExecuteState drives the exchanges: starting the session, sending a
 * file, receiving files and sending a receipt. It blocks in WaitForResponse until ReceiveData
 * completes a packet and clears waitingForResponse. Outgoing files are optionally signed,
 * compressed and encrypted into temporary files, then cut into credit-limited data packets;
 * incoming data is stored and then decrypted, decompressed and verified in reverse order. Settings
 * arrive through HandleProperty, and progress goes to the IOftpEventListener owner.
 */
using System;
using System.IO;


namespace ODataProvider
{
	internal sealed partial class OftpSession2 : MailConnectionBase
	{
		/// <summary>
		/// Count of body bytes already copied into packet while ReceiveData is in read state 1.
		/// </summary>
		private int packetOffset;

		/// <summary>
		/// Count of header bytes received so far. Once the header is complete it is also subtracted
		/// from the header's length field to size the body.
		/// </summary>
		private int headerOffset;

		/// <summary>
		/// ReceiveData state: 0 while the 4-byte header is being collected, 1 while the packet body
		/// is being collected.
		/// </summary>
		private int readState;

		/// <summary>
		/// State number that ExecuteState is running. Its finally block puts the previous value
		/// back, so nested calls do not leave their own state behind.
		/// </summary>
		private int currentState;

		private int certificateType;

		/// <summary>
		/// Selects the CMS cipher wherever this class builds an envelope: 0 gives 3DES and 1 gives
		/// AESCBC256. Any other value sets no cipher, and PrepareOutgoingHeader then leaves the
		/// cipher suite unset.
		/// </summary>
		private int cipherAlgorithm;

		/// <summary>
		/// Kept in 0..2 by SetReceiptHashAlgorithm. PrepareOutgoingHeader combines it with
		/// cipherAlgorithm to choose the cipher suite written in the file header.
		/// </summary>
		private int receiptHashAlgorithm;

		private int recipientCertificateType;

		/// <summary>
		/// 1 means encrypt only, 2 means sign only and 3 means both; any nonzero value turns on
		/// UseSecurity. Every effect needs protocolVersion 3 or higher. When receiving,
		/// HandleStartFile copies it from the incoming header at version 3.
		/// </summary>
		private int securityLevel;

		private int followRedirects;

		private bool compressionEnabled;

		private bool overwriteFiles;

		/// <summary>
		/// True while a file is being received. ReceiveFiles and other loops keep calling ha until
		/// HandleEndFile, HandleEndFileNegative, HandleEndSession or state 20 clears it.
		/// </summary>
		private bool receivingFile;

		/// <summary>
		/// Set only by HandleEndFile. ReceiveFiles reads it to tell a completed file from a receive
		/// loop that ended without one.
		/// </summary>
		private bool fileReceived;

		private bool signedReceiptRequested;

		/// <summary>
		/// WaitForResponse loops while this is true. ReceiveData clears it each time a full packet
		/// has been read, and WaitForResponse clears it again in its finally block.
		/// </summary>
		private bool waitingForResponse;

		/// <summary>
		/// Set by states 19 and 20 and cleared when ExecuteState catches a ProtocolException. While
		/// it is set, a 70 packet arriving in ReceiveData closes the connection and is handled at
		/// once.
		/// </summary>
		private bool listening;

		private bool sendCdAfterEfpa;

		private bool enforceProtocolVersion;

		private bool acceptAnySfid;

		/// <summary>
		/// Data packets received since the last credit packet was sent. HandleData sends a credit
		/// packet and resets it once it reaches the credit count; HandleStartFile sets it to zero
		/// before accepting a file.
		/// </summary>
		private int creditCounter;

		private int maxRecordSize;

		private int recordCount;

		private int restartPosition;

		/// <summary>
		/// Record format 0..3. HandleProperty shows it as U, T, F and V, and the outgoing header
		/// sends 0 instead whenever security or compression is used.
		/// </summary>
		private int sfidFormat;

		private long totalSent;

		private long totalReceived;

		/// <summary>
		/// Where received data is written. WriteReceivedData creates it on the first data packet of
		/// a file; HandleEndFile or OnConnectionClosed calls hV on it and sets it to null.
		/// </summary>
		private ByteSink outputStream;

		/// <summary>
		/// The certificate fields below are all reset to null by ResetSessionState. Each is read
		/// only by the CMS envelope step named in its use: decryption, signing, verification,
		/// receipt signing and session authentication.
		/// </summary>
		private Envelope decryptionCert;

		private Envelope decryptionKeyCert;

		private Envelope receiptSigningCert;

		private Envelope signingCert;

		private Envelope authDecryptionCert;

		private Envelope encryptionCert;

		private Envelope verificationCert;

		private Envelope receiptVerificationCert;

		private Envelope authEncryptionCert;

		private Envelope secondaryEncryptionCert;

		private Envelope secondaryVerificationCert;

		/// <summary>
		/// Null when no date is set; SetFileDateTime stores null for an empty string, and
		/// GetFileDateTimeText then returns an empty string.
		/// </summary>
		private ModifiedTimeFormatter fileDateTime;

		/// <summary>
		/// Progress code that LogPacket sets from each logged packet type and that ToggleDirection
		/// and SendPacket adjust.
		/// </summary>
		private int sessionStatus;

		private bool retry;

		private bool allowRetry;

		/// <summary>
		/// Receives every Notify call. The constructor and Jp set it only when the owner implements
		/// IOftpEventListener, so it can stay null and events are then dropped.
		/// </summary>
		private IOftpEventListener listener;

		// packet bytes.
		private byte[] packet = Buffers.Empty2;

		/// <summary>
		/// Header of the packet being received. In ReceiveData its bytes 1..3 give the total frame
		/// length, header included, and LogPacket puts it in front of incoming bodies before
		/// logging.
		/// </summary>
		private byte[] header = new byte[4];

		/// <summary>
		/// Negotiated protocol level, 3 by default. HandleSsid replaces it with the peer's level,
		/// and many branches test for 3, at least 3, or below 2.
		/// </summary>
		private int protocolVersion = 3;

		/// <summary>
		/// True when this side may send commands. LogPacket flips it through ToggleDirection
		/// whenever a type 82 packet is logged in either direction.
		/// </summary>
		private bool isSpeaker = true;

		private bool friendlyLogFormat = true;

		private bool deleteOnError = true;

		private bool failOnUntrustedCert = true;

		/// <summary>
		/// Answer given in the 52 packet after a file arrives. HandleEndFile sets it to true and
		/// then lets the listener change it through a one-element array.
		/// </summary>
		private bool fileAccepted = true;

		private bool fireEndResponseOnSend = true;

		private bool disconnectAfterEndSession = true;

		/// <summary>
		/// With allowRouting set and a local SFID different from the destination SFID, IsRouted is
		/// true: files are passed on unchanged, with no local signing, encryption, hashing or
		/// receipt checks.
		/// </summary>
		private bool allowRouting = true;

		private string dateFormat = "MM/dd/yyyy HH:mm:ss";

		private string destinationSfid = "";

		private string encodedFileName = "";

		private string processedFilePath = "";

		private string originatorSfid = "";

		private string tempPath = "";

		private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";

		private string localDirectory = ".";

		/// <summary>
		/// Single-element array so that NotifyFileNegotiation can hand a different target path back
		/// to HandleStartFile; index 0 is the only slot used.
		/// </summary>
		private string[] receivedFileNames = new string[1];

		/// <summary>
		/// Set by WriteReceivedData when data goes to a temporary file. HandleEndFile passes that
		/// file to ProcessReceivedFile when it is not empty.
		/// </summary>
		private string tempFilePath = "";

		private string fileDescription = "";

		private string sendingFilePath = "";

		private string virtualFileName = "";

		private string sendingFileDateTime = "";

		/// <summary>
		/// Header of the file being sent; PrepareOutgoingHeader refills it before each 72 packet,
		/// and it also carries the running hash used for signed receipts.
		/// </summary>
		private VirtualFileHeader outgoingHeader = new VirtualFileHeader();

		/// <summary>
		/// Header parsed from the peer's 72 packet; it supplies names, record settings and the hash
		/// that is fed while data arrives.
		/// </summary>
		private VirtualFileHeader incomingHeader = new VirtualFileHeader();

		private ExchangeHeader localExchange = new ExchangeHeader();

		private ExchangeHeader remoteExchange = new ExchangeHeader();
		
		/// <summary>
		/// Receipt sent back after a file is received; ProcessReceivedFile records the first
		/// failure reason in it, and state 21 sends 78 instead of 69 when that reason is nonzero.
		/// </summary>
		private VirtualFileRecord outgoingReceipt = new VirtualFileRecord();

		private VirtualFileRecord incomingReceipt = new VirtualFileRecord();

		private ErrorReport errorReport = new ErrorReport();

		private ObjectList2 pendingItems = new ObjectList2();

		/// <summary>
		/// Compared by HandleSsid with the SSID and password in the peer's exchange header; a
		/// mismatch ends the start of the session with an exception.
		/// </summary>
		private string expectedSsid = "";

		private string expectedPassword = "";

		private int exchangeCertStoreType = 8;

		private string exchangeCertSubject = "*";

		// format of received file name.
		private string receivedFileNameFormat = "%VirtualFileName%";

		/// <summary>
		/// Reason sent in a 51 packet. HandleStartFile treats any nonempty code as a refusal of the
		/// offered file.
		/// </summary>
		private string answerReasonCode = "";

		private string answerReasonText = "";

		/// <summary>
		/// Default 1, which GetHashAlgorithmName turns into "SHA256" for file signing in
		/// ProcessOutgoing.
		/// </summary>
		private int fileHashAlgorithm = 1;
		
		/// <summary>Initializes a new instance of the OftpSession2 class.
		/// 
		/// </summary>
		/// <exclude />
		public OftpSession2(object owner, object context)
			: base(owner, context)
		{
			// Registers the owner as the event listener only when it implements the interface;
			// otherwise listener stays null and the Notify methods do nothing.
			if (owner is IOftpEventListener)
			{
				this.listener = (IOftpEventListener) owner;
			}
            // Puts every session field to its default, so a new object starts in the same state as
            // one that was reset.
            this.ResetSessionState();
		}
		
		/// <summary>Sets the session event handler for this object.
		/// 
		/// </summary>
		/// <exclude />
		public override void Jp(object owner)
		{
			// Updates the listener before the base class records the new owner, so later events go
			// to the new owner.
			if (owner is IOftpEventListener)
			{
				this.listener = (IOftpEventListener) owner;
			}
			base.Jp(owner);
		}
		
		/// <summary>Gets the certificate type to use for this session.
		/// 
		/// </summary>
		/// <exclude />

        public int GetCertificateType()
        {
			return this.certificateType;
        }
		
		/// <summary>Sets the certificate type to use for this session.
		/// 
		/// </summary>
		/// <exclude />

        public void SetCertificateType(int value)
        {
            this.certificateType = value;
        }

		public void SetLocalSsid(string value)
		{
			this.localExchange.SetRemotePassword(value);
		}
		
		public string GetDestinationSfid()
		{
			return this.destinationSfid;
		}
		
		public void SetDestinationSfid(string value)
		{
			this.destinationSfid = value;
		}
		
		public string GetLocalSfid()
		{
			return this.localExchange.GetRemoteSsid();
		}
		
		public void SetLocalSfid(string value)
		{
			this.localExchange.SetRemoteSsid(value);
		}
		
		public void SetLocalDirectory(string value)
		{
			// Null becomes an empty string. HandleStartFile then builds no default target path,
			// and received data is stored only if the listener supplies a name.
			if (value == null)
			{
				value = "";
			}
			this.localDirectory = value;
		}
		
		/// <summary>Getter for receipt hash algorithm.
		/// 
		/// </summary>
		/// <exclude />
		public int GetReceiptHashAlgorithm()
		{
			return this.receiptHashAlgorithm;
		}
		
		/// <summary>Setter for receipt hash algorithm.
		/// 
		/// </summary>
		/// <exclude />
		public void SetReceiptHashAlgorithm(int value)
		{
			// Only 0, 1 and 2 are accepted; any other value throws 682 and leaves the current
			// setting unchanged.
			if (value < 0 || value > 2)
			{
				throw new ProtocolException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			this.receiptHashAlgorithm = value;
		}
		
		/// <summary>Getter for file hash algorithm.
		/// 
		/// </summary>
		/// <exclude />
		public int GetFileHashAlgorithm()
		{
			return this.fileHashAlgorithm;
		}
		
		/// <summary>Setter for file hash algorithm.
		/// 
		/// </summary>
		/// <exclude />
		public void SetFileHashAlgorithm(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new ProtocolException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			this.fileHashAlgorithm = value;
		}

		/// <summary>
		/// Maps the 0..2 hash setting to a name; any other value gives an empty string, which the
		/// setters keep from happening.
		/// </summary>
		private string GetHashAlgorithmName(int algorithm)
		{
			if (algorithm == 0)
			{
				return "SHA1";
			}
			if (algorithm == 1)
			{
				return "SHA256";
			}
			if (algorithm == 2)
			{
				return "SHA512";
			}
			return "";
		}
		
		public void SetMaxRecordSize(int value)
		{
			this.maxRecordSize = value;
		}
		
		/// <summary>Setter for overwrite flag.
		/// 
		/// </summary>
		/// <exclude />
		public void SetOverwriteFiles(bool value)
		{
			this.overwriteFiles = value;
		}
		
		/// <summary>Gets the value indicating what type of certificate to use for encrypting files.
		/// 
		/// </summary>
		/// <exclude />
		public int GetRecipientCertificateType()
		{
			return this.recipientCertificateType;
		}
		
		/// <summary>Sets the value indicating what type of certificate to use for encrypting files.
		/// 
		/// </summary>
		/// <exclude />
		public void SetRecipientCertificateType(int value)
		{
			this.recipientCertificateType = value;
		}
		
		/// <summary>Gets a value indicating whether secure authentication is supported or not.
		/// 
		/// </summary>
		/// <exclude />
		public bool IsSecureAuthRequired()
		{
			return this.localExchange.HasExtendedFlag();
		}
		
		public void SetExpectedPassword(string value)
		{
			this.expectedPassword = value;
		}
		
		public void SetOriginatorSfid(string value)
		{
			this.originatorSfid = value;
		}
		
		public void SetExpectedSsid(string value)
		{
			this.expectedSsid = value;
		}

		public int GetCreditCount()
		{
			return this.localExchange.GetCredit();
		}
		
		public void SetCreditCount(int value)
		{
			this.localExchange.SetCredit(value);
		}
		
		/// <summary>
		/// True whenever TW returns anything other than 3; CloseConnection uses it to decide
		/// whether to call TZ before Lq.
		/// </summary>
		public bool SupportsEnhancedProtocol()
		{
			return (this.TW() != 3);
		}
		
		/// <summary>
		/// Passes one of two fixed value pairs to Wi and HT: 6619 and 1 when enabled, 3305 and 3
		/// when not. ResetSessionState uses the disabled pair.
		/// </summary>
		public void ConfigureSessionMode(bool enabled)
		{
			this.Wi((enabled ? 6619 : 3305));
			this.HT(enabled ? 1 : 3);
		}

		/// <summary>Current protocol version.
		/// 
		/// </summary>
		/// <exclude />
		public int GetProtocolVersion()
		{
			return this.protocolVersion;
		}
		
		/// <summary>Setter for protocol version.
		/// 
		/// </summary>
		/// <exclude />
		public void SetProtocolVersion(int value)
		{
			// Keeps the field and the local exchange header at the same level, so the next 88
			// packet announces the version this object works with.
			this.protocolVersion = value;
			this.localExchange.SetProtocolLevel(value);		
		}

		public string GetFileDateTimeText()
		{
			if (this.fileDateTime == null)
			{
				return "";
			}
			// Below version 2 the stored date is written out in the fixed MM/dd/yyyy HH:mm:ss
			// form, parsed again and only then formatted with dateFormat; from version 2 it is
			// formatted directly.
			if (this.protocolVersion < 2)
			{
				return new ModifiedTimeFormatter(ModifiedTimeFormatter.R(this.fileDateTime.S("MM/dd/yyyy HH:mm:ss"), false)).S(this.dateFormat);
			}
			return this.fileDateTime.S(this.dateFormat);
		}
		
		public void SetFileDateTime(string value)
		{
			this.fileDateTime = (value.Length == 0 ? null : new ModifiedTimeFormatter(ModifiedTimeFormatter.R(value, false)));
		}
		
		public void SetSfidFormat(int value)
		{
			// Out-of-range values fall back to 0 instead of throwing; for example 7 is stored as
			// 0.
			if (value < 0 || value > 3)
			{
				value = 0;
			}
			this.sfidFormat = value;
		}

		public bool IsNerpSigned()
		{
			return this.outgoingReceipt.IsCreatorIncluded();
		}

		public void SetSignNerp(bool value)
		{
			// Sets the same flag on the outgoing and the incoming receipt, so both directions
			// agree on including the creator in negative receipts.
			this.outgoingReceipt.SetCreatorIncluded(value);
			this.incomingReceipt.SetCreatorIncluded(value);
		}

		/// <summary>Changes the direction in which files are sent and received.
		/// 
		/// </summary>
		/// <exclude />
		public void ChangeDirection()
		{
			// Sends the 82 packet, which SendPacket writes as "R", without waiting; the speaker
			// flag changes when LogPacket logs that packet.
			this.SendPacket(82, false);
		}
		
		/// <summary>Disconnects any active sessions.
		/// 
		/// </summary>
		/// <exclude />
		public void RunSessionClose()
		{
			// Runs only when Lr returns true. The speaker sends 70 and then either closes at once
			// or keeps calling ha until Lr turns false; the listener side closes only when
			// disconnectAfterEndSession is set.
			if (this.Lr())
			{
				if (this.isSpeaker)
				{
					this.SendPacket(70, false);
					if (this.disconnectAfterEndSession)
					{
						this.CloseConnection();
						return;
					}
					while (this.Lr())
					{
						this.ha();
					}
					return;
				}
				else
				{
					if (this.disconnectAfterEndSession)
					{
						this.CloseConnection();
					}
				}
			}
		}
		
		/// <summary>
		/// Restores session defaults and replaces the header, receipt and exchange objects.
		/// Settings such as acceptAnySfid, allowRouting, enforceProtocolVersion, retry, allowRetry,
		/// fileHashAlgorithm, receivedFileNameFormat, errorReport and tempFilePath are not touched
		/// here and keep their values.
		/// </summary>
		public override void ResetSessionState()
		{
			// Passes 4, the header size, to WA, as ReceiveData does whenever it goes back to
			// reading a header.
			this.WA(4);
			this.Wi(3305);
			this.ConfigureSessionMode(false);
			this.packet = Buffers.Empty2;
			this.header = new byte[4];
			this.packetOffset = 0;
			this.headerOffset = 0;
			this.readState = 0;
			this.currentState = 0;
			this.certificateType = 0;
			this.cipherAlgorithm = 0;
			this.receiptHashAlgorithm = 0;
			this.recipientCertificateType = 0;
			this.securityLevel = 0;
			this.protocolVersion = 3;
			this.compressionEnabled = false;
			this.overwriteFiles = false;
			this.receivingFile = false;
			this.fileReceived = false;
			this.signedReceiptRequested = false;
			this.waitingForResponse = false;
			this.listening = false;
			this.isSpeaker = true;
			this.friendlyLogFormat = true;
			this.deleteOnError = true;
			this.failOnUntrustedCert = true;
			this.fileAccepted = true;
			this.dateFormat = "MM/dd/yyyy HH:mm:ss";
			this.destinationSfid = "";
			this.encodedFileName = "";
			this.processedFilePath = "";
			this.originatorSfid = "";
			this.tempPath = "";
			this.trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
			this.localDirectory = ".";
			this.receivedFileNames = new string[1];
			// Clears the base-class sink cek, so received data goes to files again until a new
			// sink is set.
			this.cek = null;
			this.fileDescription = "";
			this.sendingFilePath = "";
			this.virtualFileName = "";
			this.creditCounter = 0;
			this.maxRecordSize = 0;
			this.recordCount = 0;
			this.restartPosition = 0;
			this.sfidFormat = 0;
			this.totalSent = 0;
			this.totalReceived = 0;
			this.outputStream = null;
			this.decryptionCert = null;
			this.decryptionKeyCert = null;
			this.receiptSigningCert = null;
			this.signingCert = null;
			this.authDecryptionCert = null;
			this.encryptionCert = null;
			this.verificationCert = null;
			this.receiptVerificationCert = null;
			this.authEncryptionCert = null;
			this.secondaryVerificationCert = null;
			this.secondaryEncryptionCert = null;
			this.fileDateTime = null;
			this.sendingFileDateTime = "";
			this.outgoingHeader = new VirtualFileHeader();
			this.incomingHeader = new VirtualFileHeader();
			// A new exchange header starts with its own defaults; SetProtocolVersion is not called
			// here, so its level is whatever ExchangeHeader sets.
			this.localExchange = new ExchangeHeader();
			this.remoteExchange = new ExchangeHeader();
			this.outgoingReceipt = new VirtualFileRecord();
			this.incomingReceipt = new VirtualFileRecord();
			this.pendingItems = new ObjectList2();
			this.expectedSsid = "";
			this.expectedPassword = "";
			this.sessionStatus = 0;
		}
		
		public override void Shutdown()
		{
            // State 0 makes ExecuteState call ep and return before any exchange is attempted.
            this.SetSessionState(0);
		}

        /// <summary>
        /// Each block matches one property name with pa. When pM is true it returns the current
        /// value as text; otherwise it stores the argument read with pq, ph, pc or pe and returns
        /// an empty string. Unknown names go to the base class.
        /// </summary>
        protected internal override string HandleProperty(ArgumentReader request)
        {
			string value;
            if (request.pa("SFIDFormat"))
            {
                if (request.pM())
                {
                    // Maps the stored format number to its letter: 0 is U, 1 is T, 2 is F and 3 is
                    // V.
                    switch (this.sfidFormat)
                    {
                        case 0:
                            return "U";
                        case 1:
                            return "T";
                        case 2:
                            return "F";
                        case 3:
                            return "V";
                    }
                }
                // Letters are compared with Equals, so only the four exact uppercase letters
                // change the format; any other text leaves it as it was.
                value = request.pq();
                if (value.Equals("U"))
                {
                    this.SetSfidFormat(0);
                }
                else
                {
                    if (value.Equals("T"))
                    {
                        this.SetSfidFormat(1);
                    }
                    else
                    {
                        if (value.Equals("V"))
                        {
                            this.SetSfidFormat(3);
                        }
                        else
                        {
                            if (value.Equals("F"))
                            {
                                this.SetSfidFormat(2);
                            }
                        }
                    }
                }
                return "";
            }
        
            if (request.pa("RestartSupported"))
            {
                if (request.pM())
                {
                    return this.localExchange.GetReplyFlag();
                }
                // The restart setting is kept in the local exchange header, so it is announced in
                // the next 88 packet rather than stored in a field here.
                this.localExchange.SetReplyFlag(request.pq());
                return "";
            }
        
            if (request.pa("RestartPosition"))
            {
                if (request.pM())
                {
                    return this.restartPosition.ToString();
                }
                this.restartPosition = request.ph();
                return "";
            }
        
            if (request.pa("MaxRecordSize"))
            {
                if (request.pM())
                {
                    return this.maxRecordSize.ToString();
                }
                this.maxRecordSize = request.ph();
                return "";
            }
        
            if (request.pa("RecordCount"))
            {
                if (request.pM())
                {
                    return this.recordCount.ToString();
                }
                this.recordCount = request.ph();
                return "";
            }
        
            if (request.pa("CreditCount"))
            {
                if (request.pM())
                {
                    return this.GetCreditCount().ToString();
                }
                this.SetCreditCount(request.ph());
                return "";
            }
        
            if (request.pa("FileDescription"))
            {
                if (request.pM())
                {
                    return this.fileDescription;
                }
                this.fileDescription = request.pc();
                return "";
            }
        
            if (request.pa("TempPath"))
            {
                if (request.pM())
                {
                    return this.tempPath;
                }
                this.tempPath = request.pc();
                return "";
            }
        
            if (request.pa("TrustedCertsData"))
            {
                if (request.pM())
                {
                    return this.trustedCertsData;
                }
                this.trustedCertsData = request.pc();
                return "";
            }
        
            // Runs the full outgoing pipeline on a local file without sending it. ProcessOutgoing
            // moves the result to fileName plus ".processed" and this branch returns the encoded
            // name. Any failure is rethrown as 679, and the input stream gets hV in the finally
            // block with its errors ignored.
            if (request.pa("EncodeFile"))
            {
                if (!request.pM())
                {
                    string path = request.pc();
                    ByteSink input = null;
                    try
                    {
                        input = new FileInputStream(path);
                        this.ProcessOutgoing(input, path, true);
                    }
                    catch(System.Exception ex)
                    {
                        throw new ProtocolException(679, "Error encoding file: " + ProtocolException.K(ex));
                    }
                    finally
                    {
                        if (input != null)
                        {
                            try
                            {
                                input.hV();
                            }
                            catch (System.Exception)
                            {
                            }
                            input = null;
                        }
                    }
                    return this.encodedFileName;
                }
                return "";
            }
        
            if (request.pa("DecodeFile"))
            {
                if (!request.pM())
                {
                    string path = request.pc();
                    // Uses the same path as target name and source, so ProcessReceivedFile decodes
                    // the file in place and returns that path.
                    return this.ProcessReceivedFile(path, path);
                }
                return "";
            }
        
            if (request.pa("ConnectionType"))
            {
                if (request.pM())
                {
                    return Convert.ToString(this.localExchange.GetSendReceiveCode());
                }
                // Sets the send/receive mode in the local exchange header; HandleStartFile later
                // checks HasBasicMode on the same header before accepting any file.
                this.localExchange.SetSendReceiveMode(request.ph());
                return "";
            }
        
            if (request.pa("ReceivedConnectionType"))
            {
                if (request.pM())
                {
                    return Convert.ToString(this.remoteExchange.GetSendReceiveCode());
                }
                this.remoteExchange.SetSendReceiveMode(request.ph());
                return "";
            }
        
            if (request.pa("FriendlyLogFormat"))
            {
                if (request.pM())
                {
                    if (!this.friendlyLogFormat)
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.friendlyLogFormat = request.pe();
                }
                return "";
            }
        
            if (request.pa("DeleteOnError"))
            {
                if (request.pM())
                {
                    if (!this.deleteOnError)
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.deleteOnError = request.pe();
                }
                return "";
            }
        
            if (request.pa("FollowRedirects"))
            {
                if (request.pM())
                {
                    return this.followRedirects.ToString();
                }
                this.followRedirects = request.ph();
                return "";
            }
        
            if (request.pa("CertificateType"))
            {
                if (request.pM())
                {
                    return this.GetCertificateType().ToString();
                }
                this.SetCertificateType(request.ph());
                return "";
            }
        
            if (request.pa("RecipientCertificateType"))
            {
                if (request.pM())
                {
                    return this.GetRecipientCertificateType().ToString();
                }
                this.SetRecipientCertificateType(request.ph());
                return "";
            }
        
            if (request.pa("FailOnUntrustedCert"))
            {
                if (request.pM())
                {
                    if (!this.failOnUntrustedCert)
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.failOnUntrustedCert = request.pe();
                }
                return "";
            }
        
            if (request.pa("AllowRouting"))
            {
                if (request.pM())
                {
                    if (!this.allowRouting)
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.allowRouting = request.pe();
                }
                return "";
            }
        
            if (request.pa("AcceptAnySFIDCode"))
            {
                if (request.pM())
                {
                    if (!this.acceptAnySfid)
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.acceptAnySfid = request.pe();
                }
                return "";
            }
        
            if (request.pa("VirtualFileDateFormat"))
            {
                if (request.pM())
                {
                    return this.dateFormat;
                }
                this.dateFormat = request.pq();
                return "";
            }
        
            if (request.pa("ChangeDirection") && request.pM())
            {
                this.ChangeDirection();
                return "";
            }

            if (request.pa("SignNERPCreator"))
            {
                if (request.pM())
                {
                    if (!this.IsNerpSigned())
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.SetSignNerp(request.pe());
                }
                return "";
            }
        
            if (request.pa("FireEndResponseOnSend"))
            {
                if (request.pM())
                {
                    if (!this.fireEndResponseOnSend)
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.fireEndResponseOnSend = request.pe();
                }
                return "";
            }
        
            if (request.pa("DisconnectAfterEndSession"))
            {
                if (request.pM())
                {
                    if (!this.disconnectAfterEndSession)
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.disconnectAfterEndSession = request.pe();
                }
                return "";
            }
        
            if (request.pa("EnforceProtocolVersion"))
            {
                if (request.pM())
                {
                    if (!this.enforceProtocolVersion)
                    {
                        return "False";
                    }
                    return "True";
                }
                else
                {
                    this.enforceProtocolVersion = request.pe();
                }
                return "";
            }
        
            if (request.pa("ExchangeBufferSize"))
            {
                if (request.pM())
                {
                    return Convert.ToString(this.localExchange.GetBufferSize());
                }
                this.localExchange.SetBufferSize(request.ph());
                return "";
            }
        
            if (request.pa("ExchangeCertStoreType"))
            {
                if (request.pM())
                {
                    return Convert.ToString(this.exchangeCertStoreType);
                }
                this.exchangeCertStoreType = request.ph();
                return "";
            }
        
            if (request.pa("ExchangeCertSubject"))
            {
                if (request.pM())
                {
                    return this.exchangeCertSubject;
                }
                this.exchangeCertSubject = request.pq();
                return "";
            }
        
            if (request.pa("ReceivedFileDescription") && request.pM())
            {
                return this.incomingHeader.GetDescription();
            }
        
            if (request.pa("ReceivedFileEncryptionAlg") && request.pM())
            {
                return Convert.ToString(this.incomingHeader.GetCipherSuite());
            }
        
            if (request.pa("ReceivedFileNameFormat"))
            {
                if (request.pM())
                {
                    return this.receivedFileNameFormat;
                }
                this.receivedFileNameFormat = request.pq();
                return "";
            }
        
            if (request.pa("ReceivedFileName") && request.pM())
            {
                // Returns the first entry of receivedFileNames, which HandleStartFile and the
                // listener set for the most recent offered file.
                if (this.receivedFileNames.Length == 0)
                {
                    return "";
                }
                return this.receivedFileNames[0];
            }
        
            if (request.pa("SendingFileDateTime"))
            {
                if (request.pM())
                {
                    return this.sendingFileDateTime;
                }
                this.sendingFileDateTime = request.pq();
                return "";
            }
        
            if (request.pa("ReceivedFileDateTime") && request.pM())
            {
                // Joins the received header's date text and time text with no separator between
                // them.
                return this.incomingHeader.GetFileDate() + this.incomingHeader.GetFileTime();
            }
        
            if (request.pa("SendCDAfterEFPA"))
            {
                if (request.pM())
                {
                    // Convert.ToString on a bool gives "True" or "False", matching the other flag
                    // properties.
                    return Convert.ToString(this.sendCdAfterEfpa);
                }
                this.sendCdAfterEfpa = request.pe();
                return "";
            }
        
            if (request.pa("Retry"))
            {
                if (request.pM())
                {
                    return Convert.ToString(this.retry);
                }
                this.retry = request.pe();
                return "";
            }
        
            if (request.pa("AllowRetry"))
            {
                if (request.pM())
                {
                    return Convert.ToString(this.allowRetry);
                }
                this.allowRetry = request.pe();
                return "";
            }
        
            if (request.pa("OutgoingERPReasonCode"))
            {
                if (request.pM())
                {
                    // Reads the reason code from outgoingReceipt; a nonzero code makes state 21
                    // send a negative receipt.
                    return Convert.ToString(this.outgoingReceipt.GetReasonCode());
                }
                if (this.outgoingReceipt != null)
                {
                    this.outgoingReceipt.SetReasonCode(request.ph());
                }
                return "";
            }
        
            if (request.pa("OutgoingERPReasonText"))
            {
                if (request.pM())
                {
                    return this.outgoingReceipt.GetReasonText();
                }
                if (this.outgoingReceipt != null)
                {
                    this.outgoingReceipt.SetReasonText(request.pq());
                }
                return "";
            }
        
            if (request.pa("ReceiptHashAlgorithm"))
            {
                if (request.pM())
                {
                    return this.GetReceiptHashAlgorithm().ToString();
                }
                this.SetReceiptHashAlgorithm(request.ph());
                return "";
            }
        
            if (request.pa("FileHashAlgorithm"))
            {
                if (request.pM())
                {
                    return this.GetFileHashAlgorithm().ToString();
                }
                this.SetFileHashAlgorithm(request.ph());
                return "";
            }
            // Names not matched above are handled by MailConnectionBase.
            return base.HandleProperty(request);
        }
		
		public void SetSessionState(int state)
		{
			this.ExecuteState(state);
		}
		
		/// <summary>
		/// Runs one session step under the lock on s. State 0 only calls ep. Other states call ek,
		/// run the step, pass any ProtocolException to qU, run the hdw follow-up, and in finally
		/// restore currentState and call es. C# locks are re-entrant, so nested calls from the same
		/// thread, such as ReceiveFiles running state 20, do not block.
		/// </summary>
		private void ExecuteState(int state)
		{
			int previousState = this.currentState;
			lock (this.s)
			{
				if (state == 0)
				{
					this.ep();
					return;
				}
				this.ek();
				// If Lr returns false and another state is asked for, state 2 runs first to start
				// the session, and the requested step runs after it. For example,
				// SetSessionState(19) on an unconnected object first sends 88 and then the file.
				// currentState takes the new value only when this nested start does not run.
				if (state != 2 && !this.Lr())
				{
					this.SetSessionState(2);
				}
				else
				{
					this.currentState = state;
				}
				try
				{
					switch (state)
					{									
						// Start of session: if Lr is false, it calls LL and becomes the speaker.
						// It waits for one incoming packet before sending the local 88 exchange
						// header and processing the peer's reply. When secure authentication
						// applies, it then sends 74 and processes the reply.
						case 2:
							if (!this.Lr())
							{
								this.LL();									
								this.isSpeaker = true;
							}
							this.WaitForResponse();
							this.SendPacketAndProcess(88);
							if (this.UseSecureAuth())
							{
								this.SendPacketAndProcess(74);
							}
							break;									
				
						// Send one file: build the 72 header, send it, and wait. A 50 reply starts
						// the data transfer, a 51 reply goes to HandleStartFileNegative, and any
						// other packet goes to ProcessPacket.
						case 19:
							this.listening = true;
							this.PrepareOutgoingHeader();
							this.SendPacket(72, false);
							this.WaitForResponse();
							switch (this.packet[0])
							{									
								case 50:
									this.HandleStartFilePositive();
									this.SendFile();
									break;									
						
								// HandleStartFileNegative throws with the peer's reason, and the
								// catch below passes that exception to qU.
								case 51:
									this.HandleStartFileNegative();
									this.SetSessionState(19);
									break;								
						
								default:
									this.ProcessPacket();
									break;
							}								
							break;
			
						// Receive: the speaker first gives the turn away with 82 and processes the
						// reply. If Lr then returns false, or the reply is itself 82, nothing is
						// being received and the flag is cleared.
						case 20:
							this.listening = true;
							if (this.isSpeaker)
							{
								this.SendPacketAndProcess(82);
							}
							if (!this.Lr() || this.packet[0] == 82)
							{
								this.receivingFile = false; 
							}
							break;
						
						// Send the receipt for a received file: it calls ha until this side holds
						// the turn. A nonzero reason in outgoingReceipt gives 78, otherwise 69.
						// When fireEndResponseOnSend is set, the listener gets the receipt with
						// direction 1.
						case 21:
							while (!this.isSpeaker)
							{
								this.ha();
							}
							if (this.outgoingReceipt.GetReasonCode() != 0)
							{
								this.SendPacket(78, false);
							}
							else
							{
								this.SendPacket(69, false);
							}
							if (this.fireEndResponseOnSend)
							{
								this.NotifyFileReceiving(this.outgoingReceipt.GetFileName(), this.outgoingReceipt.FormatTimestamp(this.dateFormat), this.outgoingReceipt.GetDestination(), this.outgoingReceipt.GetOriginator(), this.outgoingReceipt.GetCreator(), this.outgoingReceipt.GetReasonCode(), this.outgoingReceipt.GetReasonText(), new string[] {this.outgoingReceipt.GetPayloadText()}, this.outgoingReceipt.GetSecondaryPayloadText(), 1);
							}									
							break;
					}
								
				}
				catch (ProtocolException ex)
				{
					// A failed step stops the listener mode before qU handles the error.
					this.listening = false;
					this.qU(ex);
				}
				try
				{
					// When hdw is set and its m() returns 201, d(false, true) is called and its
					// ProtocolException is ignored; y() then runs whenever hdw is set.
					if (this.hdw != null)
					{
						if (this.hdw.m() == 201)
						{						
							try
							{
								this.d(false, true);							
							}
							catch (ProtocolException)
							{
							}				
						}
						this.y();
					}
				}
				finally
				{
					// Restored even after errors, so the caller of a nested ExecuteState sees its
					// own state again.
					this.currentState = previousState;
					this.es();
				}
			}
		}
		
		/// <summary>
		/// Blocks the current step until the next full packet arrives. It sets the flag, calls
		/// cT(true) and JL(0), then calls ha under the lock while the flag stays set. If Lr returns
		/// false it throws 1120. The flag is always cleared on exit.
		/// </summary>
		protected internal void WaitForResponse()
		{
			this.waitingForResponse = true;
			this.cT(true);
			this.JL(0);
            lock (this.s) {
                try
                {
                    while (this.waitingForResponse)
                    {
                        if (!this.Lr())
                        {
                            throw new ProtocolException(1120, "Connection dropped by remote host.");
                        }
                        this.ha();
                    }
                }
                finally
                {
                    this.waitingForResponse = false;
                    CollectionHelper.W(this.s);
                }
            }
		}

		private void SendRaw(byte[] data)
		{
			// Sends the frame through A and logs it as outgoing. The data must already carry its
			// 4-byte header, because LogPacket reads the type of an outgoing frame at index 4.
			this.A(data);
			this.LogPacket(0, data);
		}

		/// <summary>
		/// Dispatches on the first byte of the last packet ReceiveData completed. Several handlers
		/// send a reply and then call this method again on the next packet, so one call can carry a
		/// whole chain of exchanges.
		/// </summary>
		private void ProcessPacket()
		{
			switch (this.packet[0])
			{
				// A new offer arriving at the listener side starts ReceiveFiles. ReceiveFiles sets
				// receivingFile and calls back here, so the second pass goes to HandleStartFile.
				case 72:
					if (!this.isSpeaker && !this.receivingFile)
					{
						this.ReceiveFiles();
					}
					else
					{
						this.HandleStartFile();
					}
					break;
			
				case 50:
					this.HandleStartFilePositive();
					break;
			
				case 51:
					this.HandleStartFileNegative();
					break;
			
				case 52:
					this.HandleEndFilePositive();
					break;
			
				// The peer refused the sent file. If Lr is true, the speaker sends 70 and the
				// connection is closed; HandleEndFileNegative then always throws with the reason.
				case 53:
					if (this.Lr())
					{
						if (this.isSpeaker)
						{
							this.SendPacket(70, false);
						}
						this.CloseConnection();					
					}
					this.HandleEndFileNegative();									
					break;
			
				case 65:
					this.HandleAuthChallenge();
					break;
			
				// After a positive receipt is checked, an 80 packet ("P") is sent and the peer's
				// next packet is processed.
				case 69:
					this.HandlePositiveReceipt();
					this.SendCdAndProcess();
					break;
			
				// The peer asked this side to prove its identity. It sends 20 random bytes
				// encrypted for authEncryptionCert in a frame starting with "A", followed by a
				// 2-byte big-endian length and the CMS data, and waits for the answer. The answer
				// must be type 83 and carry the same 20 bytes from offset 1; a 70 answer is
				// handled as an end of session.
				case 74:
					byte[] challenge;
					CmsEnvelope envelope;
					byte[] encrypted;
					PacketBuffer2 buffer;								
					challenge = new byte[20];
					RandomBytes.NS(challenge);
					envelope = new CmsEnvelope(new SmimeLogger(this), new object());
					envelope.Sh(false);
					envelope.FL("IncludeHeaders=false");
					envelope.FL("IncludeInternalHeaders=false");
					envelope.St(challenge);
					envelope.i().Add(this.authEncryptionCert);
					switch (this.cipherAlgorithm)
					{
						case 0:
							envelope.C("3DES");
							break;
				
						case 1:
							envelope.C("AESCBC256");
							break;
					}
					envelope.S();
					encrypted = envelope.SL();
					buffer = new PacketBuffer2(true);
					buffer.WriteString("A");
					// High byte then low byte: for 1234 bytes of CMS data this writes 4 and 210,
					// since 4 × 256 + 210 = 1234. HandleAuthChallenge reads the same pair with
					// MakeWord.
					buffer.WriteByteValue(encrypted.Length >> 8 & 255);
					buffer.WriteByteValue(encrypted.Length & 255);
					buffer.WriteBytes(encrypted);
					buffer.WriteSizeHeader();
					this.SendRaw(buffer.GetData());
					this.WaitForResponse();
					if (this.packet[0] == 70)
					{
						this.HandleEndSession();
					}
					else
					{
						if (this.packet[0] != 83)
						{
							throw new ProtocolException(671, "Authentication failed: Incorrect response packet type (" + Uid.H(this.packet[0]) + ").");
						}
						// If ByteBuffer.Q returns false for the reply bytes from offset 1 and the
						// challenge, the answer is rejected with 671.
						if (!ByteBuffer.Q(StringHelper.FD(this.packet, 1, 20), challenge))
						{
							throw new ProtocolException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
						}
					}									
					break;
			
				case 78:
					this.HandleNegativeReceipt();
					this.SendCdAndProcess();												
					break;
			
				// The peer ended the session: close first, then HandleEndSession turns the reason
				// into an exception for every reason it knows.
				case 70:
					this.CloseConnection();					
					this.HandleEndSession();					
					break;
			
				// These types need no action here; credit and direction packets are handled by the
				// loops and by LogPacket.
				case 66:
				case 67:
				case 68:
				case 71:
				case 73:
				case 75:
				case 76:
				case 77:
				case 79:
				case 80:
				case 81:
				case 82:
					break;
			
				case 88:
					this.HandleSsid();
					break;
			}
		}
		

		/// <summary>
		/// Sends 80 ("P") and waits. A 72 reply means the peer is offering a file, so ReceiveFiles
		/// starts directly; any other reply is dispatched normally.
		/// </summary>
		private void SendCdAndProcess()
		{
			this.SendPacket(80, false);
			this.WaitForResponse();
			if (this.packet[0] == 72)
			{
				this.ReceiveFiles();
			}
			else
			{
				this.ProcessPacket();				
			}
		}
		
		/// <summary>
		/// Receives files one after another. The first pass dispatches the 72 already read; later
		/// passes run state 20 to get the next offer. After each completed file it answers with 52.
		/// If the file is accepted, the receipt is built from the incoming header and sent in state
		/// 21, and an 82 reply ends the loop. If it is refused, an 82 or 70 reply ends it.
		/// </summary>
		private void ReceiveFiles()
		{
			bool first = true;
			while (true)
            {
                this.receivingFile = true;
                this.fileReceived = false;
                if (first) {
                    this.ProcessPacket();
                    first = false;
                } else {
                    this.SetSessionState(20);
                }
                // Calls ha until HandleEndFile, HandleEndFileNegative or HandleEndSession clears
                // receivingFile.
                while (this.receivingFile) {
                    this.ha();
                }

                // An offer that was refused, or a transfer that stopped without a 84 packet,
                // leaves fileReceived false and ends receiving.
                if (!this.fileReceived) {
                    break;
                }
                this.SendPacketAndProcess(52);
                if (this.fileAccepted)
                {
                    // Copies the received file's header into the receipt that state 21 sends,
                    // together with any failure reason recorded earlier.
                    this.outgoingReceipt.LoadFromHeader(this.incomingHeader);
                    this.SetSessionState(21);
                    this.WaitForResponse();
                    if (this.packet[0] != 82)
                    {
                        continue;
                    }
                    return;
                }
                else
                {
                    if (this.packet[0] == 82 || this.packet[0] == 70)
                    {
                        break;
                    }
                }
            }
        }

		/// <summary>
		/// Flips who may speak. A status of 7, set when a receipt is logged, goes back to 2 so the
		/// session shows as active again after the turn changes.
		/// </summary>
		private void ToggleDirection()
		{
			this.isSpeaker = !this.isSpeaker;
			if (this.sessionStatus == 7)
			{
				this.sessionStatus = 2;
			}
		}

		private bool UseCompression()
		{
			// Compression and all security options below apply only at protocol version 3 or
			// above; after a peer negotiates a lower level, files are sent and received as they
			// are.
			return this.compressionEnabled && this.protocolVersion >= 3;
		}

		private bool UseSecureAuth()
		{
			return this.IsSecureAuthRequired() && this.protocolVersion >= 3;
		}

		private bool UseSignedReceipt()
		{
            return this.signedReceiptRequested && this.protocolVersion >= 3;
		}

		private bool UseSigning()
		{
			// Signing applies for security level 2 or 3 and encryption for 1 or 3, so level 3 does
			// both, in the order set by ProcessOutgoing.
			return (this.securityLevel == 2 || this.securityLevel == 3) && this.protocolVersion >= 3;
		}

		private bool UseEncryption()
		{
			return (this.securityLevel == 1 || this.securityLevel == 3) && this.protocolVersion >= 3;
		}

		private bool IsRouted()
		{
			// A file counts as routed when routing is allowed and the local SFID differs from the
			// destination SFID. Routed files skip local cryptographic processing and receipt hash
			// checks.
			return this.allowRouting && !this.GetLocalSfid().Equals(this.GetDestinationSfid());
		}

		private bool UseSecurity()
		{
			return this.securityLevel != 0 && this.protocolVersion >= 3;
		}
		
		/// <summary>
		/// Size in whole kilobytes, using integer division: a 5000-byte file gives 4. A size read
		/// from ceh via hO takes priority over the file on disk. If reading the size fails, 688 is
		/// reported to the listener and 0 is returned.
		/// </summary>
		private int GetSendSizeKb()
		{
			int sizeKb;
			if (this.ceh != null)
			{
				try
				{
					sizeKb = this.ceh.hO() / 1024;
				}
				catch (System.Exception ex)
				{
					this.NotifyError(688,"Failed to get the size of upload stream.(" + ProtocolException.K(ex) + ")");
					sizeKb = 0;
				}
			}
			else
			{
				try
				{
					sizeKb = (int) (new SchemaPath(this.sendingFilePath).m() / 1024L);
				}
				catch (System.Exception ex)
				{
					this.NotifyError(688, "Failed to get the size of sending file.(" + ProtocolException.K(ex) + ")");
					sizeKb = 0;
				}
			}
			return sizeKb;
		}
		
		private void PrepareOutgoingHeader()
		{
			this.outgoingHeader.Reset();
			this.outgoingHeader.SetFileName(this.virtualFileName);
			this.outgoingHeader.ParseTimestamps(this.fileDateTime, this.protocolVersion);
			this.outgoingHeader.SetOriginator(this.destinationSfid);
			this.outgoingHeader.SetDestination(this.originatorSfid);
			// The format code and record size sent are forced to plain values when the data will
			// be enveloped, since the enveloped bytes no longer match the caller's record layout.
			this.outgoingHeader.SetFormatCode((this.UseSecurity() || this.UseCompression()) ? 0 : this.sfidFormat);
			this.outgoingHeader.SetMaxRecordSize(Uid.C(this.sfidFormat, this.UseCompression() || this.UseSecurity(), this.maxRecordSize));
			if (this.sendingFileDateTime.Length > 0)
			{
				this.outgoingHeader.ParseStamps(this.sendingFileDateTime, this.protocolVersion);
			}
			// Below version 3 only the size and restart position are added. The size is the
			// kilobyte count plus one, so the 5000-byte example is announced as 5.
			if (this.protocolVersion != 3)
			{
				this.outgoingHeader.SetFileSizeKb(this.GetSendSizeKb() + 1);
				this.outgoingHeader.SetRestartPosition(this.restartPosition);
			}
			else
			{
				this.outgoingHeader.SetFileSizeKb(this.GetSendSizeKb() + 1);
				this.outgoingHeader.SetOriginalFileSizeKb(this.GetSendSizeKb() + 1);
				this.outgoingHeader.SetRestartPosition(this.restartPosition);
				this.outgoingHeader.SetSecurityLevel(this.securityLevel);
                // The cipher suite combines cipher and hash: with 3DES, hashes 0, 1 and 2 give
                // suites 1, 3 and 5; with AESCBC256 they give 2, 4 and 6. Without security or
                // signed receipts the suite is 0.
                if (this.UseSecurity() || this.UseSignedReceipt())
                {
                    switch (this.cipherAlgorithm)
                    {
                        case 0:
                            if (this.receiptHashAlgorithm == 0)
                            {
                                this.outgoingHeader.SetCipherSuite(1);
                            }
                            else
                            {
                                if (this.receiptHashAlgorithm == 1)
                                {
                                    this.outgoingHeader.SetCipherSuite(3); 
                                }
                                else
                                {
                                    if (this.receiptHashAlgorithm == 2)
                                    {
                                        this.outgoingHeader.SetCipherSuite(5); 
                                    }
                                    else
                                    {
                                        throw new ProtocolException(682, "Invalid receipt hash algorithm.");
                                    }
                                }
                            }
                            break;

                        case 1:
                            if (this.receiptHashAlgorithm == 0)
                            {
                                this.outgoingHeader.SetCipherSuite(2);
                            }
                            else
                            {
                                if (this.receiptHashAlgorithm == 1)
                                {
                                    this.outgoingHeader.SetCipherSuite(4);
                                }
                                else
                                {
                                    if (this.receiptHashAlgorithm == 2)
                                    {
                                        this.outgoingHeader.SetCipherSuite(6);
                                    }
                                    else
                                    {
                                        throw new ProtocolException(682, "Invalid receipt hash algorithm.");
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    this.outgoingHeader.SetCipherSuite(0);
                }
				this.outgoingHeader.SetCompressionAlgorithm(this.UseCompression() ? 1 : 0);
				// Enveloping format 1 marks any signed, encrypted or compressed payload; plain
				// files use 0.
				if (!this.UseSecurity() && !this.UseCompression())
				{
					this.outgoingHeader.SetEnvelopingFormat(0);
				}
				else
				{
					this.outgoingHeader.SetEnvelopingFormat(1);
				}
				this.outgoingHeader.SetSignedRequest(this.UseSignedReceipt() ? "Y" : "N");
				this.outgoingHeader.SetDescription(this.fileDescription);
			}
		}

		/// <summary>
		/// Routed files are sent unchanged. Other files go through ProcessOutgoing with encodeOnly
		/// false, which records processedFilePath so SendFile can delete the temporary result
		/// later.
		/// </summary>
		private ByteSink PrepareOutgoingStream(ByteSink input)
		{
			if (this.IsRouted())
			{
				return input;
			}
			return this.ProcessOutgoing(input, "", false);
		}

		// Processes the input according to current file processing options and returns a
		// handle to the resulting encoded object.
		private ByteSink ProcessOutgoing(ByteSink input, string fileName, bool encodeOnly)
		{
			string tempBase = "";
			string currentFile = "";
			// Temporary names share one base made by Uid.N from tempPath and the file name; each
			// stage adds its own suffix.
			if (this.UseSecurity() || this.UseCompression())
			{
				tempBase = Uid.N(this.tempPath, fileName, this.s);
			}
			// Signing comes first, then compression, then encryption. ProcessReceivedFile undoes
			// them in the reverse order: decrypt, decompress, verify.
			if (this.UseSigning())
			{
				if (this.signingCert == null)
				{
					throw new ProtocolException(686, "No certificate was specified.");
				}
				FileOutputStream signedOutput = new FileOutputStream(tempBase + ".signed");
				CmsEnvelope signer = new CmsEnvelope(new SmimeLogger(this), new object());
				signer.Sp(this.GetHashAlgorithmName(this.fileHashAlgorithm));
				signer.Sh(false);
				signer.FL("IncludeHeaders=false");
				signer.FL("IncludeInternalHeaders=false");
				signer.t(false);
				signer.g(this.signingCert);
				signer.u(input);
				signer.K(signedOutput);
				signer.H();
				// Each stage calls hV on its input, deletes the previous intermediate file if
				// there is one, and reopens its own output as the next input. The caller's
				// original file is never deleted, because currentFile is still empty during the
				// first stage.
				input.hV();
				signedOutput.hV();
				if (currentFile.Length > 0)
				{
					new SchemaPath(currentFile).v();
				}
				currentFile = tempBase + ".signed";
				input = new FileInputStream(currentFile);
			}
			if (this.UseCompression())
			{
				ByteSink compressedOutput = new FileOutputStream(tempBase + ".compressed");
				input = new CompressingStream(input, "", null);
				int bytesRead = 0;
				byte[] chunk = new byte[65536];
				while ((bytesRead = input.rJ(chunk, 0, chunk.Length)) > 0)
				{
					compressedOutput.rL(chunk, 0, bytesRead);
				}
				input.hV();
				compressedOutput.hV();
				if (currentFile.Length > 0)
				{
					new SchemaPath(currentFile).v();
				}
				currentFile = tempBase + ".compressed";
				input = new FileInputStream(currentFile);
			}
			if (this.UseEncryption())
			{
				// At least one recipient certificate is required; when both are set, both are
				// added to the envelope.
				if (this.encryptionCert == null && this.secondaryEncryptionCert == null)
				{
					throw new ProtocolException(685, "No certificate was specified.");
				}
				FileOutputStream encryptedOutput = new FileOutputStream(tempBase + ".encrypted");
				CmsEnvelope encryptor = new CmsEnvelope(new SmimeLogger(this), new object());
				encryptor.Sh(false);
				encryptor.FL("IncludeHeaders=false");
				encryptor.FL("IncludeInternalHeaders=false");
				encryptor.u(input);
				encryptor.K(encryptedOutput);
                if (this.encryptionCert != null)
                {
                    encryptor.i().Add(this.encryptionCert);
                }
                if (this.secondaryEncryptionCert != null)
                {
                    encryptor.i().Add(this.secondaryEncryptionCert);
                }
				switch (this.cipherAlgorithm)
				{
                    case 0:        
						encryptor.C("3DES");
                        break;
					case 1:        
						encryptor.C("AESCBC256");
                        break;					
				}				
				encryptor.S();
				input.hV();
				encryptedOutput.hV();
				if (currentFile.Length > 0)
				{
					new SchemaPath(currentFile).v();
				}
				currentFile = tempBase + ".encrypted";
				input = new FileInputStream(currentFile);
			}
			// Encode-only mode moves the final intermediate to fileName plus ".processed" in the
			// directory reported by y(). It returns null, so the caller has no stream left to
			// close.
			if (encodeOnly)
			{
				input.hV();
				SchemaPath result = new SchemaPath(currentFile);
				string processedPath = System.IO.Path.Combine(result.y(), fileName + ".processed");
				CollectionHelper.B(currentFile, processedPath);
				this.encodedFileName = new SchemaPath(processedPath).uu();
				input = null;
			}
			else
			{
				this.processedFilePath = currentFile;
			}
			return input;
		}
		
		/// <summary>
		/// Sends the prepared file as data packets. Each packet starts with "D" and holds
		/// sub-records of at most 63 bytes, each with a header byte from BuildDataHeader. A packet
		/// is sent when its payload reaches the exchange buffer size, and the sender waits after
		/// every credit-count packets. It ends with a progress event, a completion event and the 84
		/// packet.
		/// </summary>
		private void SendFile()
		{
			this.totalSent = 0;
			string fileDateTimeText = this.GetFileDateTimeText();			
			this.NotifyFileOffer(0, new string[] { this.sendingFilePath }, this.virtualFileName, fileDateTimeText, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator());
            ByteSink input = this.ceh;
            try {
                if (input == null) {
                    input = new FileInputStream(this.sendingFilePath);
                }
                // The running hash for a signed receipt covers the processed bytes exactly as
                // sent, since FeedCrypto is called on each sub-record below.
                if (this.UseSignedReceipt() && !this.IsRouted()) {
                    this.outgoingHeader.StartCrypto();
                }
                this.processedFilePath = "";
                input = this.PrepareOutgoingStream(input);
                string reportedPath = (this.processedFilePath.Length > 0) ? this.processedFilePath : this.sendingFilePath;
                int creditsUsed = 1;
                int bytesRead = 0;
                this.totalSent = this.recordCount = 0;
                // A nonzero record size sets both the read size and the records counted; 0 means
                // unstructured data read in 4096-byte pieces.
                int recordSize = Uid.C(this.sfidFormat, this.UseCompression() || this.UseSecurity(), this.maxRecordSize);
                byte[] buffer = (recordSize > 0) ? new byte[recordSize] : new byte[4096];
                input = new ChunkedReadStream(input);
                PacketBuffer2 dataPacket = new PacketBuffer2(true);
                dataPacket.WriteString("D");
                while ((bytesRead = ((ChunkedReadStream) input).JI(buffer)) >= 0)
                {
                    int offset = 0;
                    int bufferLimit = this.localExchange.GetBufferSize();
                    this.totalSent += bytesRead;
                    while (offset < bytesRead)
                    {
                        // Sub-record length is limited to 63 bytes and to the room left in the
                        // packet. For example, with a buffer size of 100 the first piece takes 63
                        // bytes (payload 1 + 1 + 63 = 65), and the next is cut to 100 − (65 + 1) =
                        // 34, which fills the packet to 100 and sends it.
                        int length = System.Math.Min((int) 63, bytesRead - offset);
                        length = System.Math.Min(length, bufferLimit - (dataPacket.GetPayloadLength() + 1));
                        // With fixed records, the last piece of each read ends a record and is
                        // counted. With unstructured data, only the last piece of a read for which
                        // N() returns false gets the end flag.
                        bool endOfRecord = recordSize != 0 && offset + length >= bytesRead ? true : false;
                        if (endOfRecord)
                        {
                            this.recordCount++;
                        }
                        if (recordSize == 0)
                        {
                            endOfRecord = (offset + length >= bytesRead && !((ChunkedReadStream) input).N()) ? true : false;
                        }

                        dataPacket.WriteByte(this.BuildDataHeader(endOfRecord, false, length));
                        if (this.UseSignedReceipt() && !this.IsRouted())
                        {
                            this.outgoingHeader.FeedCrypto(StringHelper.FD(buffer, offset, length));
                        }
                        dataPacket.WriteRange(buffer, offset, length);
                        offset += length;
                        if (dataPacket.GetPayloadLength() >= bufferLimit)
                        {
                            dataPacket.WriteSizeHeader();
                            lock (this.s)
                            {
                                this.SendRaw(dataPacket.GetData());
                            }
                            int remaining = bytesRead - offset;
                            // Progress counts only bytes already packed: totalSent minus the part
                            // of the current read not yet written.
                            this.NotifyDataChunk(0, reportedPath, this.virtualFileName, fileDateTimeText, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), this.totalSent - remaining, Buffers.Empty2);
                            // creditsUsed starts at 1. With a credit of 3, packets one and two go
                            // out without waiting, and after the third the sender waits for one
                            // incoming packet before counting again from 1.
                            if (creditsUsed == this.GetCreditCount())
                            {
                                this.WaitForResponse();
                                creditsUsed = 1;
                            }
                            else
                            {
                                creditsUsed++;
                            }
                            dataPacket = new PacketBuffer2(true);				
                            dataPacket.WriteString("D");
                        }
                    }
                }
                // A payload longer than 1 holds more than the "D" byte, so the partly filled last
                // packet is sent with the same credit rule.
                if (dataPacket.GetPayloadLength() > 1)
                {
                    dataPacket.WriteSizeHeader();
                    this.SendRaw(dataPacket.GetData());
                    this.NotifyDataChunk(0, reportedPath, this.virtualFileName, fileDateTimeText, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), this.totalSent, Buffers.Empty2);
                    if (creditsUsed == this.GetCreditCount())
                    {
                        this.WaitForResponse();
                        creditsUsed = 1;
                    }
                    else
                    {
                        creditsUsed++;
                    }
                }
                this.ha();

            }
            catch (System.Exception ex) {
                throw new ProtocolException(679, "Error sending files specified: " + ProtocolException.K(ex));
            }
            finally
            {
                // hV is called on the stream only when this method opened it, a processed
                // temporary file exists, or cfn is set. A caller's ceh stream stays open
                // otherwise. The temporary result is deleted when X reports a positive value.
                if (input != null && (this.ceh == null || this.processedFilePath.Length > 0 || this.cfn))
                {
                    try
                    {
                        input.hV();
                        if (this.X(this.processedFilePath) > 0)
                        {
                            new SchemaPath(this.processedFilePath).v();
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    input = null;
                }
                // Always runs after StartCrypto, so the outgoing header's hash is finished even
                // when sending failed.
                if (this.UseSignedReceipt() && !this.IsRouted())
                {
                    this.outgoingHeader.FinishCrypto();
                }
            }
			// The completion event reports the original path and total, and the following 84
			// packet carries recordCount and totalSent. Its reply is then processed.
			this.NotifyFileCompleted(0, this.sendingFilePath, this.virtualFileName, fileDateTimeText, this.outgoingHeader.GetDestination(), this.outgoingHeader.GetOriginator(), 0, "", this.totalSent, this.outgoingHeader.GetContentText(), new bool[] {true});
			this.SendPacketAndProcess(84);
		}
				
		private byte BuildDataHeader(bool endOfRecord, bool compressed, int length)
		{
			// The top bit marks end of record, the next bit marks compression, and the low six
			// bits hold the length. For example, end of record with 34 bytes gives 128 + 34 = 162.
			// Lengths above 63 would spill into the flag bits, so callers keep them at 63 or less.
			return (byte)(0 + (endOfRecord ? 128 : 0) + (compressed ? 64 : 0) + (length & 63));
		}		
		
		private void SendPacketAndProcess(int packetType)
		{
			this.SendPacket(packetType, true);
		}

		/// <summary>
		/// Builds one command packet by type, adds the size header, sends it with Wo and logs it.
		/// Any failure while building or sending becomes 678. With waitForReply the next packet is
		/// awaited and dispatched; errors from that part are not wrapped.
		/// </summary>
		private void SendPacket(int packetType, bool waitForReply)
		{
			// Negative receipts need protocol version 2 or higher.
			if (packetType == 78 && this.protocolVersion < 2)
			{
				throw new ProtocolException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
			}
			PacketBuffer2 buffer = new PacketBuffer2(true);
			try
			{				
				switch (packetType)
				{					
					case 88:
						this.localExchange.WriteTo(buffer);
						break;
			
					case 72:
						this.outgoingHeader.WriteRecord(buffer, this.protocolVersion);		
						break;
			
					case 82:						
						buffer.WriteString("R");
						break;
			
					case 67:
						buffer.WriteString("C");
						buffer.WritePaddedText("", 2, "Reserved");				
						break;
			
					// Writes "2" followed by a zero, padded to 17 digits at version 3 and 9 digits
					// otherwise.
					case 50:
						if (this.protocolVersion == 3)
						{
							buffer.WriteString("2");
							buffer.WriteZeroPaddedNumber(0, 17, "");
						}
						else
						{
							buffer.WriteString("2");
							buffer.WriteZeroPaddedNumber(0, 9, "");
						}
						break;
			
					// Writes "3", the reason code text, the retry flag Y or N, and at version 3 a
					// 3-digit text length followed by the text.
					case 51:
						buffer.WriteString("3");						
						buffer.WriteString(this.answerReasonCode);						
						buffer.WriteString(this.allowRetry ? "Y" : "N");
						if (this.protocolVersion == 3)
						{
							buffer.WriteZeroPaddedNumber(this.answerReasonText.Length, 3, "Answer Reason Length");
							buffer.WriteString(this.answerReasonText);
						}
						break;
			
					// Writes "5" with the fixed reason 99 as two digits.
					case 53:
						buffer.WriteString("5");
						buffer.WriteZeroPaddedNumber(99, 2, "");
						break;
			
					// Writes "4" with Y or N; a refusal also sets sessionStatus back to 2.
					case 52:
						buffer.WriteString("4");
						buffer.WriteString(this.fileAccepted ? "Y" : "N");
						if (!this.fileAccepted)
						{
							this.sessionStatus = 2;
						}
						break;
			
					// Writes "T" with the record count and byte total: 17 and 17 digits at version
					// 3, 9 and 12 digits otherwise.
					case 84:
						if (this.protocolVersion == 3)
						{
							buffer.WriteString("T");
							buffer.WriteZeroPaddedNumber(this.recordCount, 17, "");
							buffer.WriteZeroPaddedNumber(this.totalSent, 17, "Total Sent");	
						}
						else
						{
							buffer.WriteString("T");
							buffer.WriteZeroPaddedNumber(this.recordCount, 9, "");
							buffer.WriteZeroPaddedNumber(this.totalSent, 12, "Total Sent");
						}
						break;
			
					case 80:
						buffer.WriteString("P");					
						break;
			
					case 70:
                        // The error report is reset right after being written, so a later 70
                        // packet does not repeat an old reason.
                        this.errorReport.WriteTo(buffer, this.protocolVersion);
                        this.errorReport.Reset();
						break;
			
					case 69:
						// Receipts are signed with receiptSigningCert only when a signed receipt
						// was requested; otherwise null is passed.
						this.outgoingReceipt.WriteEnvelopeRecord(buffer, this.protocolVersion, this.UseSignedReceipt() ? this.receiptSigningCert : null, this.s, this.IsRouted());
						break;
			
					case 78:
						this.outgoingReceipt.WriteReasonRecord(buffer, this.protocolVersion, this.UseSignedReceipt() ? this.receiptSigningCert : null, this.s, this.IsRouted());
						break;
			
					case 74:
						buffer.WriteString("J");
						break;
				}
				buffer.WriteSizeHeader();
				this.Wo(buffer.GetData());
				this.LogPacket(0, buffer.GetData());
			}
			catch (System.Exception ex)
			{
				throw new ProtocolException(678, "Error building packet to send: " + ProtocolException.K(ex));
			}
			if (waitForReply)
			{
				this.WaitForResponse();
				this.ProcessPacket();
			}
						
		}
		
		private void CloseConnection()
		{
			// TZ is called only when SupportsEnhancedProtocol returns true; Lq always follows.
			if (this.SupportsEnhancedProtocol())
			{
				this.TZ();
			}
			this.Lq();
		}
		
		/// <summary>
		/// Checks the peer's exchange header in a fixed order: protocol level, SSID, password,
		/// credit, buffer size, and then secure authentication at version 3. Each mismatch throws;
		/// only the version check sends 70 first.
		/// </summary>
		private void HandleSsid()
		{
			this.remoteExchange.ParseFrom(this.packet,0);
            if (this.remoteExchange.GetProtocolLevelCode() != this.GetProtocolVersion() && this.enforceProtocolVersion)
            {
                this.errorReport.SetErrorCode(10);
                this.SendPacket(70, false);
                throw new ProtocolException(671, "Server does not support current OFTP version.");
            }
            // When the version is not enforced, the peer's level is adopted. For example, a peer
            // at level 2 turns off compression, security and signed receipts for the rest of the
            // session.
            this.SetProtocolVersion(this.remoteExchange.GetProtocolLevelCode());
			if (!this.remoteExchange.GetRemoteSsid().Equals(this.expectedSsid))
			{
				throw new ProtocolException(672, "Server supplied an invalid SSID code.");
			}
			if (!this.remoteExchange.GetRemotePassword().Equals(this.expectedPassword))
			{
				throw new ProtocolException(674, "Server supplied an invalid password.");
			}
			// The peer may not offer more credit than configured locally; a smaller offer lowers
			// the local credit to match.
			if (this.GetCreditCount() < this.remoteExchange.GetCredit())
			{
				throw new ProtocolException(671, "OFTP protocol error.");
			}
			else
			{
				this.SetCreditCount(this.remoteExchange.GetCredit());
			}
			// The smaller buffer size wins. For example, a local 4096 and a peer 2048 leave 2048,
			// which then limits every data packet SendFile builds.
			if (this.remoteExchange.GetBufferSize() < this.localExchange.GetBufferSize())
			{
				this.localExchange.SetBufferSize(this.remoteExchange.GetBufferSize());
			}
			if (this.protocolVersion == 3 && this.IsSecureAuthRequired() != this.remoteExchange.HasExtendedFlag())
			{
				// When this side wants secure authentication and the peer does not, the first
				// message is used; in the opposite case, the second.
				if (this.UseSecureAuth())
				{
					throw new ProtocolException(671, "Server does not support secure authorization.");
				}
				throw new ProtocolException(671, "Server requires secure authorization.");
			}
		}
		
		/// <summary>
		/// Answers the peer's authentication challenge. The length comes from bytes 1 and 2 and the
		/// CMS data starts at offset 3. The data is decrypted with authDecryptionCert and
		/// decryptionKeyCert and returned in a frame starting with "S". If decryption fails, error
		/// 12 is sent in a 70 packet before throwing 671.
		/// </summary>
		private void HandleAuthChallenge()
		{
			int length = PacketBuffer2.MakeWord(this.packet[1], this.packet[2]);
			byte[] challenge = StringHelper.FD(this.packet, 3, length);
			CmsEnvelope envelope = new CmsEnvelope(new SmimeLogger(this), new object());
			try
			{
				envelope.St(challenge);
				envelope.g(this.authDecryptionCert);
				envelope.y(this.decryptionKeyCert);
				envelope.f();
			}
			catch (System.Exception ex)
			{
				string message = "Authentication failed: " + ProtocolException.K(ex);
                this.errorReport.SetErrorCode(12);
                this.errorReport.SetReasonText(message);
                this.SendPacket(70, false);
				throw new ProtocolException(671, message);
			}
			PacketBuffer2 response = new PacketBuffer2(true);
			response.WriteString("S");
			response.WriteBytes(envelope.SL());
			response.WriteSizeHeader();
			this.SendRaw(response.GetData());
			this.WaitForResponse();
			this.ProcessPacket();
		}
					
		/// <summary>
		/// Decides whether to accept an offered file. It parses the header, checks receive mode and
		/// SFIDs, adopts record and security settings, asks the listener, then checks the target
		/// path. It answers 51 with a reason, or 50 after announcing the file.
		/// </summary>
		private void HandleStartFile()
		{
			this.incomingHeader.ParseRecord(this.packet, 0, this.protocolVersion);
			this.answerReasonCode = "";
			this.answerReasonText = "";
			
			// If HasBasicMode returns false on the local exchange header, the offer is refused
			// with reason 14 and receiving stops.
			if (!this.localExchange.HasBasicMode())
			{
				this.answerReasonCode = Convert.ToString(14);
				this.answerReasonText = "The client cannot receive files (SSIDSR=S).";
				this.SendPacket(51, true);
				this.receivingFile = false;
				return;
			}						
			// With acceptAnySfid set, the header's destination and originator are adopted without
			// checking.
			if (this.acceptAnySfid)
			{						
				this.destinationSfid = this.incomingHeader.GetDestination();
				this.originatorSfid = this.incomingHeader.GetOriginator();
			}				
			else
			{
				//server will allow exact station ID or SSID part of station ID.
				if (!this.destinationSfid.Equals(this.incomingHeader.GetDestination()) && !this.localExchange.GetRemoteSsid().Equals(this.incomingHeader.GetDestination()))
				{					
					// "0" + 2 gives the two-digit code "02". The refusal is sent, the session is
					// closed and 676 is thrown.
					this.answerReasonCode = "0" + 2;
					this.answerReasonText = "Unexpected destination.";
					this.SendPacket(51, true);					
					this.RunSessionClose();
					throw new ProtocolException(676, "Server returned an invalid client SFID code.");
				}				
				// A wrong originator throws 673 without sending a refusal packet first.
				if (!this.originatorSfid.Equals(this.incomingHeader.GetOriginator()))
				{					
					throw new ProtocolException(673, "Server supplied an invalid SFID code.");
				}
			}
			this.sfidFormat = this.incomingHeader.GetFormatCode();
			// Formats 2 and 3 restart the record count, which HandleData raises while storing
			// unenveloped data.
			if (this.sfidFormat == 2 || this.sfidFormat == 3)
			{
				this.recordCount = 0;
			}

			this.maxRecordSize = this.incomingHeader.GetMaxRecordSize();
			// At version 3 the header also sets restart position, security level, compression,
			// signed-receipt request and description; these values control how the received file
			// is processed.
			if (this.protocolVersion == 3)
			{
				this.restartPosition = this.incomingHeader.GetRestartPosition();
				this.securityLevel = this.incomingHeader.GetSecurityLevel();
				this.compressionEnabled = (this.incomingHeader.GetCompressionAlgorithm() == 1);
				this.signedReceiptRequested = StringHelper.SQ(this.incomingHeader.GetSignedRequest(), "Y");
				this.fileDescription = this.incomingHeader.GetDescription();
			}
			else
			{
				this.restartPosition = this.incomingHeader.GetRestartPosition();
			}
			// The default target is localDirectory joined with the expanded name template; an
			// empty localDirectory gives no default name.
			string defaultFileName = (this.localDirectory.Length > 0) ? System.IO.Path.Combine(this.localDirectory, this.incomingHeader.ExpandTemplate(this.receivedFileNameFormat)) : "";
			this.receivedFileNames[0] = defaultFileName;
			// Worked out before the listener sees the name, so only the unchanged default is
			// compared against the directory.
			bool defaultNameOutside = defaultFileName.Length > 0 && !OftpSession2.IsWithinDirectory(this.localDirectory, defaultFileName);
            // One-element arrays let NotifyFileNegotiation return its decision, target name,
            // overwrite choice and reason to this method.
            bool[] accept = new bool[]{true};
            bool[] overwrite = new bool[]{this.overwriteFiles};
            int[] reasonCode = new int[1];
            string[] reasonText = new string[]{""};
            this.NotifyFileNegotiation(this.incomingHeader.GetFileName(), this.incomingHeader.GetFormattedTimestamp(this.dateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), accept, this.receivedFileNames, overwrite, reasonCode, reasonText);
			if (this.UseSignedReceipt() && !this.IsRouted())
			{
				this.incomingHeader.StartCrypto();
			}
			this.answerReasonCode = "";
            // Checks run in order and the first match wins. A listener refusal takes its code
            // through Uid.C, and its text falls back to Uid.d when empty. A set cek clears the
            // target name. An unchanged default outside the directory gets "03". An existing file
            // without overwrite gets 13. With overwrite, the existing file is deleted now.
            if (!accept[0])
            {
                this.answerReasonCode = Uid.C(reasonCode[0]);
                this.answerReasonText = reasonText[0];
                if (this.answerReasonText == null || this.answerReasonText.Length == 0)
                {
                    this.answerReasonText = Uid.d(this.answerReasonCode);
                }
            }
            else if (this.cek != null)
            {
                this.receivedFileNames[0] = "";
            }
            else if (defaultNameOutside && string.Equals(this.receivedFileNames[0], defaultFileName, StringComparison.Ordinal))
            {
                this.answerReasonCode = "0" + 3;
                this.answerReasonText = "Invalid filename.";
            }
            else if (!overwrite[0] && new SchemaPath(this.receivedFileNames[0]).N())
            {
                this.answerReasonCode = Convert.ToString(13);
                this.answerReasonText = "File exists and overwrite is set to false.";
            }
            else if (overwrite[0] && new SchemaPath(this.receivedFileNames[0]).N())
            {
                new SchemaPath(this.receivedFileNames[0]).v();
            }
            // Any reason set above turns the offer down with 51, and the peer's reply is
            // processed.
            if (this.answerReasonCode.Length > 0)
			{
				this.SendPacketAndProcess(51);
				return;
			}
			
			this.NotifyFileOffer(1, this.receivedFileNames, this.incomingHeader.GetFileName(), this.incomingHeader.GetFormattedTimestamp(this.dateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator());
			// Credit counting restarts for the new file before 50 tells the peer to begin sending.
			this.creditCounter = 0;
			this.SendPacket(50, false);			
		}		

		private void HandleStartFilePositive()
		{
			StringHelper.Mh(this.packet, 1, this.packet.Length - 2);
		}
		
		/// <summary>
		/// Always throws. The reason comes from Mh(packet, 1, 2) and the retry flag is compared at
		/// offset 3. At version 3, a 3-digit text length at offset 4 and text from offset 7 give a
		/// "code: text" message. Otherwise the text comes from Uid.f, with 13 given a fixed
		/// message.
		/// </summary>
		private void HandleStartFileNegative()
		{
			int reasonCode = int.Parse(StringHelper.Mh(this.packet, 1, 2));
			if (StringHelper.SQ(StringHelper.Mh(this.packet, 3, 1), "y"))
			{
				this.retry = true;
			}
			if (this.protocolVersion == 3)
			{
				int textLength = int.Parse(StringHelper.Mh(this.packet, 4, 3));
				if (textLength > 0)
				{
					string text = (textLength > 0) ? StringHelper.Mh(this.packet, 7, textLength) : "";
					throw new ProtocolException(671, reasonCode + ": " + text);
				}
			}			
			string message = Uid.f(reasonCode);
			if (reasonCode == 13)
			{
				message = "File exists and overwrite is set to false.";
			}
			throw new ProtocolException(671, message);
		}
		
		private void HandleEndFilePositive()
		{
			// A Y in byte 1, or the sendCdAfterEfpa option, makes this side give up the turn with
			// 82 and process the reply.
			if (StringHelper.Mh(this.packet, 1, 1).Equals("Y") || this.sendCdAfterEfpa)
			{
				this.SendPacketAndProcess(82);
			}
		}
		
		/// <summary>
		/// Handles a positive receipt: it parses it, adopts its SFIDs and reports it to the
		/// listener with direction 0. For non-routed files with a nonempty expected hash, the hash
		/// must match and the signature is checked against receiptVerificationCert.
		/// </summary>
		private void HandlePositiveReceipt()
		{
			this.incomingReceipt.ParseHeader(this.packet, 0, this.protocolVersion);
			this.SetDestinationSfid(this.incomingReceipt.GetDestination());
            this.SetOriginatorSfid(this.incomingReceipt.GetOriginator());
            string[] payload = new string[]{this.incomingReceipt.GetPayloadText()};
            // payload is a one-element array, and index 0 is read again after the call, so the
            // expected hash is whatever the listener leaves there.
            this.NotifyFileReceiving(this.incomingReceipt.GetFileName(), this.incomingReceipt.FormatTimestamp(this.dateFormat), this.incomingReceipt.GetDestination(), this.incomingReceipt.GetOriginator(), this.incomingReceipt.GetCreator(), this.incomingReceipt.GetReasonCode(), this.incomingReceipt.GetReasonText(), payload, this.incomingReceipt.GetSecondaryPayloadText(), 0);
			byte[] expectedHash = StringHelper.l(payload[0]);
			byte[] signature = this.incomingReceipt.GetSecondaryPayload();
			if (expectedHash.Length != 0 && !this.IsRouted())
			{
				if (!ByteBuffer.Q(expectedHash, this.incomingReceipt.GetPayload()))
				{
					throw new ProtocolException(682, "Received hash did not match original hash.");
				}
                CmsEnvelope verifier = new CmsEnvelope(new SmimeLogger(this), new object());
                verifier.Sh(false);
                verifier.St(signature);
                verifier.f(this.receiptVerificationCert);
                verifier.g();
			}
		}
		
		/// <summary>
		/// Checked the same way as HandlePositiveReceipt; for non-routed files the refusal reason
		/// is also reported as error 671 with the text from Uid.A.
		/// </summary>
		private void HandleNegativeReceipt()
		{
			this.incomingReceipt.ParseRecord(this.packet, 0, this.protocolVersion);
			this.SetDestinationSfid(this.incomingReceipt.GetDestination());
            this.SetOriginatorSfid(this.incomingReceipt.GetOriginator());
            string[] payload = new string[] {this.incomingReceipt.GetPayloadText()};
			this.NotifyFileReceiving(this.incomingReceipt.GetFileName(), this.incomingReceipt.FormatTimestamp(this.dateFormat), this.incomingReceipt.GetDestination(), this.incomingReceipt.GetOriginator(), this.incomingReceipt.GetCreator(), this.incomingReceipt.GetReasonCode(), this.incomingReceipt.GetReasonText(), payload, this.incomingReceipt.GetSecondaryPayloadText(), 0);
			byte[] expectedHash = StringHelper.l(payload[0]);
			byte[] signature = this.incomingReceipt.GetSecondaryPayload();
			if (expectedHash.Length != 0 && !this.IsRouted())
			{
				if (!ByteBuffer.Q(expectedHash, this.incomingReceipt.GetPayload()))
				{
					throw new ProtocolException(682, "Received hash did not match original hash.");
				}
                CmsEnvelope verifier = new CmsEnvelope(new SmimeLogger(this), new object());
                verifier.Sh(false);
                verifier.St(signature);
                verifier.f(this.receiptVerificationCert);
                verifier.g();
			}
			if (!this.IsRouted())
			{
				string message = Uid.A(this.incomingReceipt.GetReasonCode());
				this.NotifyError(671, message);
			}
		}
		
		/// <summary>
		/// Turns the two-digit reason of a 70 packet into a message, adding at version 3 the text
		/// whose length is at offsets 3..5. Codes 3, 4 and 9 throw 675, 677 and 201; the other
		/// listed codes throw 671. For example, reason 4 with text "bad" throws 677 with "Invalid
		/// client password. (bad)".
		/// </summary>
		private void HandleEndSession()
		{
			int reasonCode = int.Parse(StringHelper.Mh(this.packet, 1, 2));
			string message = "";
			switch (reasonCode)
			{
				case 1:
					message = message + "Command not recognized.";
					break;
			
				case 2:
					message = message + "Protocol violation.";
					break;
			
				case 3:
					message = message + "Invalid client SSID code.";
					break;
			
				case 4:
					message = message + "Invalid client password.";
					break;
			
				case 5:
					message = message + "Local site emergency close down.";
					break;
			
				case 6:
					message = message + "Command contained invalid data.";
					break;
			
				case 7:
					message = message + "Exchange Buffer size error.";
					break;
			
				case 8:
					message = message + "Resources not available.";
					break;
			
				case 9:
					message = message + "Timeout.";
					break;
			
				case 10:
					message = message + "Mode or capabilities incompatible.";
					break;
			
				case 11:
					message = message + "Invalid challenge response.";
					break;
			
				case 12:
					message = message + "Secure authentication requirements incompatible";
					break;
			
				case 99:
					message = message + "Unspecified OFTP protocol error.";
					break;			
			}
			if (this.protocolVersion == 3 && this.packet.Length > 6)
			{
				int textLength = int.Parse(StringHelper.Mh(this.packet, 3, 3));
				string text = StringHelper.Mh(this.packet, 6, textLength);
				if (text.Length > 0)
				{
					message = message + " (" + text + ")";
				}
			}
			switch (reasonCode)
			{
				case 1:  // Command not recognized.
					throw new ProtocolException(671, message);
			
				case 2:  // Protocol violation.
					throw new ProtocolException(671, message);
			
				case 3:  // Invalid client SSID code.
					throw new ProtocolException(675, message);
			
				case 4:  // Invalid client password.
					throw new ProtocolException(677, message);
			
				case 5:  // Local site emergency close down.
					throw new ProtocolException(671, message);
			
				case 6:  // Command contained invalid data.
					throw new ProtocolException(671, message);
			
				case 7:  // Exchange Buffer size error.
					throw new ProtocolException(671, message);
			
				case 8:  // Resources not available.
					throw new ProtocolException(671, message);
			
				case 9:  // Timeout.
					throw new ProtocolException(201, message);
			
				case 10:  // Mode or capabilities incompatible.
					throw new ProtocolException(671, message);
			
				case 11:  // Invalid challenge response.
					throw new ProtocolException(671, message);
			
				case 12:  // Secure authentication requirements incompatible.
					throw new ProtocolException(671, message);
			
				case 99:  // Unspecified OFTP protocol error.
					throw new ProtocolException(671, message);
			
				// Reasons not listed, such as 0 or 13, do not throw; they only stop a running
				// receive loop.
				default:
					this.receivingFile = false;
					break;
			}
		}
		
		private void HandleEndFileNegative()
		{
			int reasonCode = int.Parse(StringHelper.Mh(this.packet, 1, 2));
			// The number is printed without padding, so reason 5 gives the prefix "[EFNA:5] "
			// followed by the text from Uid.P.
			string message = "[EFNA:" + reasonCode + "] ";
			message = message + Uid.P(reasonCode);
			if (this.protocolVersion == 3 && this.packet.Length > 6)
			{
				int textLength = int.Parse(StringHelper.Mh(this.packet, 3, 3));
				string text = StringHelper.Mh(this.packet, 6, textLength);
				if (text.Length > 0)
				{
					message = message + " (" + text + ")";
				}
			}
			this.receivingFile = false;
			throw new ProtocolException(671, message);
		}
		
		/// <summary>
		/// Compares full paths after adding a trailing separator to the base, so "/data/in" does
		/// not match "/data/inbox/x", while "/data/in/x" does. The comparison ignores case, and any
		/// path error counts as outside.
		/// </summary>
		private static bool IsWithinDirectory(string baseDirectory, string path)
		{
			try
			{
				string basePath = Path.GetFullPath(baseDirectory);
				if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				{
					basePath += Path.DirectorySeparatorChar;
				}
				string fullPath = Path.GetFullPath(path);
				return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		private static int GetRecordLength(byte[] header)
		{
			// Keeps the low six bits of the sub-record header; for example 162 gives 34 and drops
			// the end-of-record flag.
			return (byte)((short) (header[0] & 255) & 63);
		}
		
		/// <summary>
		/// Stores one data packet. Starting after the type byte, it reads a header byte, feeds and
		/// writes that many bytes, and repeats to the end of the packet. It then sends a credit
		/// packet, "C" with two reserved bytes, each time the credit count of data packets has
		/// arrived.
		/// </summary>
		private void HandleData()
		{
			if (this.outputStream == null && this.cek == null && this.outputStream == null && !this.overwriteFiles && this.receivedFileNames[0].Length > 0 && new SchemaPath(this.receivedFileNames[0]).N())
			{
				throw new ProtocolException(681, "Local file exists and overwrite is set to false.");
			}
			this.creditCounter++;
			int position = 1;
			while (position < this.packet.Length)
			{
				int length = OftpSession2.GetRecordLength(StringHelper.FD(this.packet, position, 1));
				position++;
				if (this.UseSignedReceipt() && !this.IsRouted())
				{
					this.incomingHeader.FeedCrypto(StringHelper.FD(this.packet, position, length));
				}
				this.WriteReceivedData(this.packet, position, length);
				position += length;
				if (!this.UseSecurity() && !this.UseCompression())
				{
					if (this.sfidFormat == 2 || this.sfidFormat == 3)
					{
						this.recordCount++;
					}
				}
			}
			// With a credit of 5, every fifth data packet is followed by a credit packet and the
			// counter returns to 0.
			if (this.creditCounter >= this.GetCreditCount())
			{
				try
				{					
					PacketBuffer2 credit = new PacketBuffer2(true);
					credit.WriteString("C");
					credit.WritePaddedText("", 2, "Reserved");					
					credit.WriteSizeHeader();
					this.SendRaw(credit.GetData());
					this.creditCounter = 0;
				}
				catch (System.Exception ex)
				{
					throw new ProtocolException(678, "Error sending packet: " + ProtocolException.K(ex));
				}
			}
		}
		
		/// <summary>
		/// Completes a received file. It finishes the receipt hash, calls hV on the output or on
		/// cek when cfn is set, post-processes any temporary file into the target, and lets the
		/// listener accept or refuse the result. It then marks the file as received, which ends the
		/// wait loop in ReceiveFiles.
		/// </summary>
		private void HandleEndFile()
		{
			if (this.UseSignedReceipt() && !this.IsRouted())
			{
				this.incomingHeader.FinishCrypto();
			}
			try
			{
				if (this.outputStream != null)
				{
					this.outputStream.hV();
				}
				else if (this.cek != null && this.cfn)
				{
					this.cek.hV();
				}
				this.outputStream = null;
				if (this.tempFilePath.Length > 0)
				{
					this.ProcessReceivedFile(this.receivedFileNames[0], this.tempFilePath);
				}
			}
			catch (System.Exception ex)
			{
				this.NotifyError(679, "Error closing file: " + ProtocolException.K(ex));
				throw new ProtocolException(679, "Error closing file: " + ProtocolException.K(ex));
			}
			// Acceptance is reset to true before the listener can change it; the final value picks
			// Y or N in the 52 packet that ReceiveFiles sends next.
			this.fileAccepted = true;
			bool[] accept = new bool[] { this.fileAccepted };
			this.NotifyFileCompleted(1, this.receivedFileNames[0], this.incomingHeader.GetFileName(), this.incomingHeader.GetFormattedTimestamp(this.dateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), this.outgoingReceipt.GetReasonCode(), this.outgoingReceipt.GetReasonText(), this.totalReceived, this.incomingHeader.GetContentText(), accept);
			this.fileAccepted = accept[0];
			// The attribute event fires only for a known file name addressed to this side's own
			// SSID.
			if (this.incomingHeader.IsKnownFileName() && this.incomingHeader.GetDestination().Equals(this.localExchange.GetRemoteSsid()))
			{
				this.NotifyFileAttributes(this.receivedFileNames[0], this.incomingHeader.GetFileNameCode());
			}
			this.fileReceived = true;
			this.receivingFile = false;			
			CollectionHelper.W(this.s);
		}
		
		// Dispose of received file based on current file processing options, and
		// return the final path/name of the object.
		private string ProcessReceivedFile(string fileName, string sourcePath)
		{
			// Each stage writes to a temporary file made by Uid.N from tempPath and fileName with
			// its own suffix. On success it deletes the previous source and moves on; on failure
			// it records reason 33, 32 or 31 on the receipt only if no reason is set yet, reports
			// it, and skips the later stages. A failed stage does not throw, so a file that fails
			// to decrypt, for example, still returns its name and leads to a negative receipt.
			FileInputStream input = null;
			FileOutputStream output = null;
			bool failed = false;
			string decryptedPath = "";
			string decompressedPath = "";
			string verifiedPath = "";
			try
			{
				if (this.UseEncryption())
				{
					try
					{
						decryptedPath = Uid.N(this.tempPath, fileName + ".decrypted", this.s);
						CmsEnvelope decryptor = new CmsEnvelope(new SmimeLogger(this), new object());
						decryptor.g(this.decryptionCert);
						decryptor.y(this.decryptionKeyCert);
						decryptor.Sq(sourcePath);
						decryptor.Sn(decryptedPath);
						decryptor.f();
						new SchemaPath(sourcePath).v();
						sourcePath = decryptedPath;
					}
					catch (System.Exception ex)
					{
						this.outgoingReceipt.SetReasonCodeIfEmpty(33);
						this.outgoingReceipt.SetReasonTextIfEmpty(Uid.A(33));
						this.NotifyError(671, "33:" + Uid.A(33) + " (" + ProtocolException.K(ex) + ")");
						failed = true;
					}
					finally
					{
						// The temporary output is removed through Uid.E unless it became the new
						// source.
						if (!sourcePath.Equals(decryptedPath))
						{
							Uid.E(decryptedPath);
						}
					}
				}
				if (!failed && this.UseCompression())
				{
					try
					{
						decompressedPath = Uid.N(this.tempPath, fileName + ".decompressed", this.s);
						input = new FileInputStream(sourcePath);
						output = new FileOutputStream(decompressedPath);
						// The compressed data is parsed as a CMS compressed-data body by giving
						// the sink a matching Content-Type header line.
						ChunkSink sink = new ChunkSink((ICmsContext)null, this.s, (ByteSink)output, true);
						sink.Je(this.eD());
						sink.o(false);
						sink.SS(false);
						sink.u("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);
						input.hV();
						input = null;
						output.hV();
						output = null;
						new SchemaPath(sourcePath).v();
						sourcePath = decompressedPath;
					}
					catch (System.Exception ex)
					{
						this.outgoingReceipt.SetReasonCodeIfEmpty(32);
						this.outgoingReceipt.SetReasonTextIfEmpty(Uid.A(32));
						this.NotifyError(671, "32:" + Uid.A(32) + " (" + ProtocolException.K(ex) + ")");
						failed = true;
					}
					finally
					{
						if (input != null)
						{
							try
							{
								input.hV();
								input = null;
							}
							catch (System.IO.IOException)
							{
							}
						}
						if (output != null)
						{
							try
							{
								output.hV();
								output = null;
							}
							catch (System.IO.IOException)
							{
							}
						}
						if (!sourcePath.Equals(decompressedPath))
						{
							Uid.E(decompressedPath);
						}
					}
				}
				if (!failed && this.UseSigning())
				{
					try
					{
						verifiedPath = Uid.N(this.tempPath, fileName + ".verified", this.s);
						input = new FileInputStream(sourcePath);
						output = new FileOutputStream(verifiedPath);
						CmsEnvelope verifier = new CmsEnvelope(new SmimeLogger(this), new object());
                        // Both verification certificates are added when set, secondary first.
                        if (this.secondaryVerificationCert != null)
                        {
                            verifier.B().Add(this.secondaryVerificationCert);
                        }
                        if (this.verificationCert != null)
                        {
                            verifier.B().Add(this.verificationCert);
                        }
						verifier.u(input);
						verifier.K(output);
						verifier.g();
						input.hV();
						input = null;
						output.hV();
						output = null;
						new SchemaPath(sourcePath).v();
						sourcePath = verifiedPath;
					}
					catch (System.Exception ex)
					{
						this.outgoingReceipt.SetReasonCodeIfEmpty(31);
						this.outgoingReceipt.SetReasonTextIfEmpty(Uid.A(31));
						this.NotifyError(671, "31:" + Uid.A(31) + " (" + ProtocolException.K(ex) + ")");
						failed = true;
					}
					finally
					{
						if (input != null)
						{
							try
							{
								input.hV();
								input = null;
							}
							catch (System.IO.IOException)
							{
							}
						}
						if (output != null)
						{
							try
							{
								output.hV();
								output = null;
							}
							catch (System.IO.IOException)
							{
							}
						}
						if (!sourcePath.Equals(verifiedPath))
						{
							Uid.E(verifiedPath);
						}
					}
				}
				// After any enveloped stage, a failure deletes the current intermediate when
				// deleteOnError is set; success replaces the target, deleting it first when
				// overwrite is on, and a failed move throws 679.
				if (this.UseSecurity() || this.UseCompression())
				{
					if (failed)
					{
						if (this.deleteOnError)
						{
							new SchemaPath(sourcePath).v();
						}
					}
					else
					{
						if (this.overwriteFiles)
						{
							new SchemaPath(fileName).v();
						}
						if (!CollectionHelper.B(sourcePath, fileName))
						{
							this.NotifyError(679, "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + fileName + "'.");
							throw new ProtocolException(679, "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + fileName + "'.");
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				this.NotifyError(679, "Error processing file: " + ProtocolException.K(ex));
				throw new ProtocolException(679, "Error processing file: " + ProtocolException.K(ex));
			}
			return fileName;
		}

		/// <summary>
		/// Opens the output on the first data packet of a file. When cek is set, the data goes into
		/// a ChunkSink that decrypts, decompresses and verifies on the fly unless the file is
		/// routed. Otherwise a file is opened, either a temporary ".tmp" for enveloped non-routed
		/// data or the target itself. Each chunk is reported to the listener before it is written.
		/// </summary>
		private void WriteReceivedData(byte[] data, int offset, int length)
		{
			try
			{
				if (this.outputStream == null && this.cek != null)
				{
                    ChunkSink sink = new ChunkSink((ICmsContext)new SmimeLogger(this), this.s, this.cek);
					sink.Je(this.eD());
					sink.o(!this.IsRouted() && this.UseEncryption());
					sink.C(!this.IsRouted() && this.UseCompression());
					sink.SS(!this.IsRouted() && this.UseSigning());
					sink.g(this.decryptionCert);
					sink.W(this.decryptionKeyCert);
					if (this.secondaryVerificationCert != null)
					{
						sink.Sh(this.secondaryVerificationCert);
					}
                    if (this.verificationCert != null)
                    {
                        sink.Sh(this.verificationCert);
                    }
					sink.i(false);
					this.outputStream = new ByteSinkStream(sink, this.cfn);
				}
				// With neither a sink nor a target name, nothing is opened: chunks are only
				// reported, not stored.
				if (this.outputStream == null && this.receivedFileNames[0].Length > 0)
				{
					// The byte total restarts only when a new output file is opened, so it counts
					// per file.
					this.totalReceived = 0;
					string targetPath = this.receivedFileNames[0];
					if ((this.UseSecurity() || this.UseCompression()) && !this.IsRouted())
					{
						targetPath = Uid.N(this.tempPath, targetPath + ".tmp", this.s);
						this.tempFilePath = targetPath;
					}
					else
					{
						this.tempFilePath = "";
					}
					this.outputStream = new FileOutputStream(targetPath);
				}
				this.totalReceived += length;
				string reportedPath = (this.tempFilePath.Length > 0) ? this.tempFilePath : this.receivedFileNames[0];
				this.NotifyDataChunk(1, reportedPath, this.incomingHeader.GetFileName(), this.incomingHeader.GetFormattedTimestamp(this.dateFormat), this.incomingHeader.GetDestination(), this.incomingHeader.GetOriginator(), this.totalReceived, StringHelper.FD(data, offset, length));
				if (this.outputStream != null)
				{
					this.outputStream.rL(data, offset, length);
				}
			}
			catch (System.Exception ex)
			{
				this.NotifyError(679, "Error writing data to file: " + ProtocolException.K(ex));
				throw new ProtocolException(679, "Error writing data to file: " + ProtocolException.K(ex));
			}		
		}
		
		/// <summary>Overridden to perform packet interpretation.
		/// 
		/// </summary>
		public override void ReceiveData(byte[] data, bool complete)
		{
			try
			{
				switch (this.readState)
				{
					case 0:
						Clock2.A(data, 0, this.header, this.headerOffset, data.Length);
						this.headerOffset += data.Length;
						if (this.headerOffset < this.header.Length)
						{
							this.WA(this.header.Length - this.headerOffset);
						}
						else
						{
							int packetLength = StringHelper.MV(this.header, 1, 3);
							// A frame with no body is skipped and header reading starts again.
							if (packetLength - this.headerOffset == 0)
							{
								this.WA(4);
								this.headerOffset = 0;
							}
							else
							{
								this.packet = new byte[packetLength - this.headerOffset];
								this.WA(packetLength - this.headerOffset);
								this.packetOffset = 0;
								this.readState = 1;
							}
						}
						break;
					case 1:
						Clock2.A(data, 0, this.packet, this.packetOffset, data.Length);
						this.packetOffset += data.Length;
						if (this.packetOffset < this.packet.Length)
						{
							this.WA(this.packet.Length - this.packetOffset);
						}
						else
						{
							// Data packets are stored before the packet is logged; the 84
							// end-of-file packet is handled after logging.
							if (this.packet[0] == 68)
							{
								this.HandleData();
							}
							this.WA(4);
							this.readState = 0;
							this.LogPacket(1, this.packet);
							if (this.packet[0] == 84)
							{
								this.HandleEndFile();
							}
							this.headerOffset = 0;
							// Clearing the flag here is what lets WaitForResponse return and the
							// waiting step read packet.
							this.waitingForResponse = false;
							// While listening, an end-of-session packet is acted on at once
							// instead of waiting for a dispatcher.
							if (this.listening && this.packet[0] == 70)
							{
								this.CloseConnection();
								this.HandleEndSession();
							}
						}
						break;
				}
			}
			catch (System.Exception ex)
			{
                this.qU((ex is ProtocolException) ? ((ProtocolException)ex) : new ProtocolException(ex));
			}
			CollectionHelper.W(this.s);
		}
		
		/// <summary>Overridden to perform cleanup on encoded files if needed.
		/// 
		/// </summary>
		public override void OnConnectionClosed(int code, string description)
		{
			// Calls hV on an open output first; a cek set with cfn gets hV only when there was no
			// output. Errors are ignored so the base close always runs.
			if (this.outputStream != null)
			{
				try
				{
					this.outputStream.hV();
				}
				catch (System.Exception)
				{
				}
				this.outputStream = null;
			}
			else
			{
				if (this.cek != null && this.cfn)
				{
					try
					{
						this.cek.hV();
					}
					catch (System.Exception)
					{
					}
				}
			}
			base.OnConnectionClosed(code, description);
		}
		
		/// <summary>
		/// Logs a packet and updates sessionStatus by type. Outgoing frames carry the type at index
		/// 4 after the header, and incoming bodies at index 0. Incoming bodies get the current
		/// header put in front so both directions log whole frames. Types not listed return before
		/// anything is logged.
		/// </summary>
		private void LogPacket(int direction, byte[] data)
		{
			int packetType = (direction == 0) ? ((int)data[4]) : ((int)data[0]);
			bool incoming = direction == 1;
			switch (packetType)
			{
				case 73:
					this.sessionStatus = 1;
					break;
				case 88:
					if (incoming)
					{
						this.sessionStatus = 2;
					}
					break;
				case 72:
					this.sessionStatus = 3;
					break;
				case 50:
					this.sessionStatus = 4;
					break;
				case 51:
					this.sessionStatus = 9;
					this.NotifyError(687, "File was not accepted by the destination.");
					break;
				case 84:
					this.sessionStatus = 5;
					break;
				case 52:
					this.sessionStatus = 6;
					break;
				case 53:
					this.sessionStatus = 6;
					this.NotifyError(687, "File was not successfully received by the destination.");
					break;
				case 70:
					this.sessionStatus = 8;
					break;
				case 69:
					this.sessionStatus = 7;
					break;
				case 78:
					this.sessionStatus = 7;
					if (incoming)
					{
						this.NotifyError(687, "The file was not processed successfully by the destination.");
					}
					break;
				case 65:
				case 67:
				case 68:
				case 74:
				case 80:
				case 82:
				case 83:
					break;
				default:
					return;
			}
			byte[] logged = data;
			if (direction == 1)
			{
				logged = new byte[data.Length + this.header.Length];
				Clock2.A(this.header, 0, logged, 0, this.header.Length);
				Clock2.A(data, 0, logged, this.header.Length, data.Length);
			}
			// When LT returns true, 88 packets are logged through MaskRecordBytes.
			if (this.LT() && packetType == 88)
			{
				logged = OftpSession2.MaskRecordBytes(logged);
			}
			if (this.friendlyLogFormat)
			{
				logged = OftpSession2.CompressBytes(logged);
			}
			string packetName = Uid.H(packetType);
			this.NotifyRawPacket(direction, logged, packetType, packetName);
			if (this.ew() >= 1)
			{
				this.NotifyLog(1, ((direction == 1) ? "Incoming [" : "Outgoing [") + packetType + "] " + packetName, "OFTP");
			}
			if (this.ew() >= 3)
			{
				// Both branches dump the CompressBytes form: in friendly mode the bytes were
				// already converted above.
				string dump = this.friendlyLogFormat ? StringHelper.Wj(logged) : StringHelper.Wj(OftpSession2.CompressBytes(logged));
				this.NotifyLog(1, dump, "OFTP");
			}
			// Every logged 82 packet, sent or received, passes the turn to the other side.
			if (packetType == 82)
			{
				this.ToggleDirection();
			}
		}
		

		public void NotifyFileReceiving(string fileName, string timestamp, string destination, string originator, string creator, int reasonCode, string reasonText, string[] payload, string secondaryPayload, int direction)
		{
			// This event and the next three are dropped while hdw is set; the attribute,
			// negotiation, raw-packet and log events check only the listener.
			if (this.hdw == null && this.listener != null)
			{
				this.listener.q(fileName, timestamp, destination, originator, creator, reasonCode, reasonText, payload, secondaryPayload, direction);
			}
		}
		
		public override void NotifyError(int code, string message)
		{
			if (this.hdw == null && this.listener != null)
			{
				this.listener.Jp(code, message);
			}
		}

		

		public void NotifyFileCompleted(int direction, string fileName, string virtualFile, string timestamp, string destination, string originator, int reasonCode, string reasonText, long byteCount, string content, bool[] accept)
		{
			if (this.hdw == null && this.listener != null)
			{

				this.listener.U(direction, fileName, virtualFile, timestamp, destination, originator, reasonCode, reasonText, byteCount, content, accept);
			}
			
		}

		

		public void NotifyFileOffer(int direction, string[] fileNames, string virtualFile, string timestamp, string destination, string originator)
		{
			if (this.hdw == null && this.listener != null)
			{
				this.listener.OU(direction, fileNames, virtualFile, timestamp, destination, originator);
			}
		}

		

		public void NotifyDataChunk(int direction, string fileName, string virtualFile, string timestamp, string destination, string originator, long byteCount, byte[] chunk)
		{
			if (this.hdw == null && this.listener != null)
			{
				this.listener.U(direction, fileName, virtualFile, timestamp, destination, originator, byteCount, chunk);
			}
		}

		

		public void NotifyFileAttributes(string fileName, int code)
		{
			if (this.listener != null)
			{
				this.listener.JD(fileName, code);
			}
		}

		

		public void NotifyFileNegotiation(string virtualFile, string timestamp, string destination, string originator, bool[] accept, string[] fileNames, bool[] overwrite, int[] reasonCode, string[] reasonText)
		{
			if (this.listener != null)
			{
				this.listener.U(virtualFile, timestamp, destination, originator, accept, fileNames, overwrite, reasonCode, reasonText);
			}
		}

		

		public void NotifyRawPacket(int direction, byte[] data, int packetType, string packetName)
		{
			if (this.listener != null)
			{
				this.listener.UV(direction, data, packetType, packetName);
			}
		}

		

		public override void NotifyLog(int level, string message, string source)
		{
			if (this.listener != null)
			{
				this.listener.br(level, message, source);
			}
		}

        /// <summary>
        /// Returns a copy in which bytes 31 through 38 are set to 42; the input array is left
        /// unchanged. Data shorter than 39 bytes would throw.
        /// </summary>
        public static byte[] MaskRecordBytes(byte[] data)
        {
            byte[] masked = new byte[data.Length];
            Clock2.A(data, 0, masked, 0, masked.Length);
            for (int index = 0; index < 8; ++index)
            {
                masked[31 + index] = 42;
            }
            return masked;
        }

        /// <summary>
        /// Passes the data through ByteBuffer2.Nb and returns the result of C(); LogPacket uses it
        /// for both the raw-packet event and the log dump.
        /// </summary>
        public static byte[] CompressBytes(byte[] data)
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.Nb(data);
            return buffer.C();
        }

        private static bool isSlashSeparator = '/' == SchemaPath.uw();
	}
}
