/*
 * Runs one side of an OFTP session over a socket: OnDataReceived frames incoming bytes into
 * packets, TracePacket records each packet's command, and HandlePacket then dispatches it.
 * TracePacket also moves exchangeState and flips the speaker turn on every "R" packet, whether
 * sent or received. Outgoing work goes through RequestAction, which runs one numbered action at a
 * time under the lock on s and drives the start-file, data, end-file, receipt and end-session
 * exchanges through SendCommand and SendPacket. Outgoing content passes through
 * ProcessOutgoingStream's optional sign, compress and encrypt stages before SendFileData cuts it
 * into subrecords of up to 63 bytes. Incoming content goes the reverse way through
 * WriteIncomingData, HandleEndFile and DecodeFile. Certificates are set per slot with
 * SetAddressSlot followed by the SetAddress setters, and decisions such as authorising a partner
 * or accepting a file are passed to the owning OftpHost, using single-element arrays as out
 * parameters.
 */
using System;
using System.Data;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ODataProvider
{
    internal sealed partial class OftpSession : ConnectionBase
    {
        /// <summary>
        /// Owning host. The callback methods at the end forward to it, and GetPartnerAddress,
        /// TracePacket and several feature checks also read its settings.
        /// </summary>
        private OftpHost host;
        /// <summary>
        /// The last completed incoming packet, with its four header bytes included, so the command
        /// byte sits at index 4 and handlers read their fields from index 5 on. OnDataReceived
        /// replaces it with a new array, sized from the header, before each body is read.
        /// </summary>
        private byte[] packet = Buffers.Empty2;
        /// <summary>
        /// Count of bytes of the current packet already stored in packet. It starts at 4 because
        /// the header is copied in before the body.
        /// </summary>
        private int receivedLength;
        /// <summary>
        /// Collects the four header bytes as they arrive. OnDataReceived passes bytes 1 to 3 to
        /// StringHelper.MV to get the packet length.
        /// </summary>
        private byte[] header = new byte[4];
        /// <summary>
        /// The 20 bytes sent in the last "A" challenge, kept so that the peer's "S" reply (command
        /// 83) can be compared against them.
        /// </summary>
        private byte[] challenge = Buffers.Empty2;
        /// <summary>
        /// Header bytes received so far, from 0 to 4. It is reset to 0 when a packet completes or
        /// when a header-only packet is skipped.
        /// </summary>
        private int headerLength = 0;
        /// <summary>
        /// 0 while the header is being collected, 1 while the body of a packet is being collected.
        /// </summary>
        private int readState = 0;
        /// <summary>
        /// The action RunAction is currently running. It is saved and restored around each action,
        /// so a nested RequestAction call leaves the outer value in place when it returns.
        /// </summary>
        private int currentAction;
        /// <summary>
        /// 0 selects "3DES" and 1 selects "AESCBC256" wherever content or a challenge is enveloped.
        /// It also chooses between the odd and even cipher suite numbers in BuildStartFileHeader.
        /// </summary>
        private int cipherAlgorithm = 0;
        /// <summary>
        /// Receipt hash choice, 0 to 2 as enforced by SetReceiptHashAlgorithm. BuildStartFileHeader
        /// combines it with cipherAlgorithm into the cipher suite number.
        /// </summary>
        private int receiptHashAlgorithm = 0;
        /// <summary>
        /// Negotiated protocol level, 3 by default. Many branches use the full field layout only at
        /// 3, and SendCommand refuses negative receipts below 2.
        /// </summary>
        private int protocolVersion = 3;
        /// <summary>
        /// 0 means no security. IsEncrypted is true for 1 or 3 and IsSigned for 2 or 3, so 3 means
        /// both. None of them applies below protocol level 3.
        /// </summary>
        private int securityLevel = 0;
        private bool compressionEnabled = false;
        private bool overwriteFiles = false;
        private bool transferActive = false;
        /// <summary>
        /// Set once a received file has been closed by HandleEndFile. The next "R" then sends the
        /// receipt, and the flag is cleared.
        /// </summary>
        private bool awaitingReceipt = false;
        /// <summary>
        /// Whether the last received file is confirmed. The host can clear it through
        /// NotifyHostFileEnd, which turns the "4" answer into "N" and keeps a receipt from being
        /// sent when "R" arrives.
        /// </summary>
        private bool deliveryConfirmed = true;
        private bool signedReceiptRequested = false;
        /// <summary>
        /// Whose turn it is to send. TracePacket flips it on every "R" packet, in either direction.
        /// </summary>
        private bool isSpeaker = false;
        /// <summary>
        /// Set when a start-file header arrives; here only action 6 clears it. HandleData writes
        /// data only while it is true.
        /// </summary>
        private bool receivingFile = false;
        /// <summary>
        /// True while action 7 waits for its transfer to finish. Action 6 clears it, and
        /// SendFileData checks it before every subrecord.
        /// </summary>
        private bool sending = false;
        /// <summary>
        /// When true, a "P" packet received while this side is speaker is answered with "R".
        /// </summary>
        private bool canResume = true;
        private bool readyReceived = false;
        /// <summary>
        /// Data packets received since the last credit packet. Reaching the credit count sends a
        /// "C" packet and resets this count to 0.
        /// </summary>
        private int receivedRecords = 0;
        /// <summary>
        /// Record size taken from an incoming start-file header or set through the MaxRecordSize
        /// property. It is passed with sfidFormat to Uid.C for the record length.
        /// </summary>
        private int maxRecordSize;
        /// <summary>
        /// Records sent or received in the current file. SendCommand reports it in the "T"
        /// end-of-data packet.
        /// </summary>
        private int recordCount;
        /// <summary>
        /// Copied into outgoing start-file headers and taken from incoming ones at every protocol
        /// level.
        /// </summary>
        private int restartPosition;
        /// <summary>
        /// Record format 0 to 3, exposed by the SFIDFormat property as "U", "T", "F" and "V". When
        /// received content is neither secured nor compressed, formats 2 and 3 count records.
        /// </summary>
        private int sfidFormat;
        /// <summary>
        /// Result of the EncodeFile property: the full path of the ".processed" file.
        /// </summary>
        private string encodedFilePath = "";
        /// <summary>
        /// Path of the final intermediate file produced while preparing an outgoing stream, or
        /// empty when no stage ran. SendFileData disposes of it after sending.
        /// </summary>
        private string processedFilePath = "";
        private string fileRoutingId = "";
        private string remoteFileName = "";
        /// <summary>
        /// Folder passed to Uid.N when naming intermediate files for encoding and decoding.
        /// </summary>
        private string tempPath = "";
        private string downloadDirectory = ".";
        /// <summary>
        /// A single-slot array so that QueryHostFileAccept can replace the local path chosen for an
        /// incoming file. Slot 0 is the path that is written.
        /// </summary>
        private string[] localFiles = new string[1];
        /// <summary>
        /// Non-empty while an incoming secured or compressed file is being written to an
        /// intermediate file. HandleEndFile then decodes it into localFiles[0].
        /// </summary>
        private string tempFilePath = "";
        private long bytesSent;
        private long bytesReceived;
        /// <summary>
        /// Destination for incoming data. The first WriteIncomingData call of a file creates it,
        /// and it is set back to null when the file closes.
        /// </summary>
        private ByteSink outputStream = null;
        /// <summary>
        /// Certificates for enveloping and verifying content and receipts. When set, both
        /// encryption certificates are added as recipients; encrypting with both null throws 685.
        /// </summary>
        private Envelope encryptionCertificate = null;
        private Envelope verificationCertificate = null;
        private Envelope receiptVerificationCertificate = null;
        private Envelope sessionCertificate = null;
        private Envelope encryptionCertificate2 = null;
        private Envelope verificationCertificate2 = null;
        private string fileDescription = "";
        private string sendFilePath = "";
        private string virtualFileName = "";
        /// <summary>
        /// Per-slot certificate settings (store, store type, password and subject) for decryption
        /// (slot 2), extra (slot 10), receipt (slot 4), signing (slot 3) and authentication (slots
        /// 0 and 1). GetPartnerAddress builds an Envelope from them.
        /// </summary>
        private string decryptCertStore;
        private int decryptCertStoreType;
        private string decryptCertPassword;
        private string decryptCertSubject;
        private string extraCertStore;
        private int extraCertStoreType;
        private string extraCertPassword;
        private string extraCertSubject;
        private string receiptCertStore;
        private int receiptCertStoreType;
        private string receiptCertPassword;
        private string receiptCertSubject;
        private string signingCertStore;
        private int signingCertStoreType;
        private string signingCertPassword;
        private string signingCertSubject;
        private string authCertStore;
        private int authCertStoreType;
        private string authCertPassword;
        private string authCertSubject;
        /// <summary>
        /// The slot that the SetAddress setters write to, so set it before calling them. Slot 0
        /// writes the same value into the four main slots and clears slot 10.
        /// </summary>
        private int addressSlot = 0;
        /// <summary>
        /// When non-empty, this replaces the timestamps in the next start-file header.
        /// ResetTransfer clears it.
        /// </summary>
        private string sendingFileDateTime = "";
        /// <summary>
        /// outgoingHeader and incomingHeader are the start-file records built for sending and
        /// parsed from the peer. localExchange and remoteExchange are the two start-session
        /// records, and outgoingReceipt and incomingReceipt the receipt records.
        /// </summary>
        private VirtualFileHeader outgoingHeader = new VirtualFileHeader();
        private VirtualFileHeader incomingHeader = new VirtualFileHeader();
        private ExchangeHeader localExchange = new ExchangeHeader();
        private ExchangeHeader remoteExchange = new ExchangeHeader();
        private VirtualFileRecord outgoingReceipt = new VirtualFileRecord();
        private VirtualFileRecord incomingReceipt = new VirtualFileRecord();
        /// <summary>
        /// The code and reason written into end-session packets. It is reset after each send, so a
        /// plain command 70 carries only what was set since then.
        /// </summary>
        private ErrorReport errorReport = new ErrorReport();
        private ModifiedTimeFormatter fileTimestamp = null;
        /// <summary>
        /// Identity from the peer's start-session packet, passed to the host for authorisation.
        /// </summary>
        private string remoteSsid = "";
        private string remotePassword = "";
        /// <summary>
        /// Reason for refusing an incoming file. Empty means accept; a non-empty value makes
        /// HandleStartFile answer "3" instead of "2".
        /// </summary>
        private string answerReasonCode = "";
        private string answerReasonText = "";
        /// <summary>
        /// Written as Y or N into the refusal packet.
        /// </summary>
        private bool answerYes = false;
        private bool retryRequested = false;
        /// <summary>
        /// Phase of the exchange, set by TracePacket from each packet's command. IsReadyToSend
        /// needs 2, and ToggleSpeaker returns it to 2 after receipts, refusals and unconfirmed
        /// files.
        /// </summary>
        private int exchangeState;
        /// <summary>
        /// Hash used when signing outgoing content. The default 1 maps to "SHA256" in
        /// GetHashAlgorithmName.
        /// </summary>
        private int fileHashAlgorithm = 1;
        /// <summary>
        /// Sources for outgoing content. SendFileData tries uploadStream first, then uploadData,
        /// then the file at sendFilePath.
        /// </summary>
        private ByteSink uploadStream;
        private byte[] uploadData;
        /// <summary>
        /// When set, incoming data goes through a ChunkSink into this stream instead of a local
        /// file, and HandleStartFile blanks the proposed local path.
        /// </summary>
        private ByteSink downloadStream;
        private string localFolder;

        /// <summary>
        /// Calls ResetTransfer last, so that a new session starts with empty send paths and no file
        /// timestamp.
        /// </summary>
        internal OftpSession(OftpHost owner, Socket socket, object context, string name)
        : base(owner, socket, context, name)
        {
            host = owner;
            WA(4);
            Wi(3305);
            ResetTransfer();
        }

        public override void SetUploadStream(ByteSink stream)
        {
            uploadStream = stream;
        }

        public VirtualFileHeader GetIncomingRecord()
        {
            return incomingHeader;
        }

        public ExchangeHeader GetSendHeader()
        {
            return localExchange;
        }

        public ExchangeHeader GetReceiveHeader()
        {
            return remoteExchange;
        }

        public int GetAddressSlot()
        {
            return addressSlot;
        }

        public void SetAddressSlot(int slot)
        {
            addressSlot = slot;
        }

        /// <summary>
        /// Builds the certificate for a slot from the per-slot fields, but only when that slot's
        /// store is non-null. Slots 0 and 1 both use the authentication fields, and slots other
        /// than 0 to 4 and 10 build nothing. With a host, a missing certificate comes from
        /// host.j(slot) and a built one is passed to host.N. Without a host the result can be null;
        /// ProcessOutgoingStream treats null as no certificate and throws 686.
        /// </summary>
        public Envelope GetPartnerAddress(int slot)
        {
            Envelope address = null;
            switch (slot)
            {
                case 0:
                    if (authCertStore != null)
                    {
                        address = new Envelope(authCertStoreType, authCertStore, authCertPassword, authCertSubject);
                    }
                    break;
                case 1:
                    if (authCertStore != null)
                    {
                        address = new Envelope(authCertStoreType, authCertStore, authCertPassword, authCertSubject);
                    }
                    break;
                case 2:
                    if (decryptCertStore != null)
                    {
                        address = new Envelope(decryptCertStoreType, decryptCertStore, decryptCertPassword, decryptCertSubject);
                    }
                    break;
                case 3:
                    if (signingCertStore != null)
                    {
                        address = new Envelope(signingCertStoreType, signingCertStore, signingCertPassword, signingCertSubject);
                    }
                    break;
                case 4:
                    if (receiptCertStore != null)
                    {
                        address = new Envelope(receiptCertStoreType, receiptCertStore, receiptCertPassword, receiptCertSubject);
                    }
                    break;
                case 10:
                    if (extraCertStore != null)
                    {
                        address = new Envelope(extraCertStoreType, extraCertStore, extraCertPassword, extraCertSubject);
                    }
                    break;
            }
            if (host != null)
            {
                if (address == null)
                {
                    address = host.j(slot);
                }
                else
                {
                    host.N(address);
                }
            }
            return address;
        }

        /// <summary>
        /// Writes the store of the slot chosen by addressSlot. Slot 0 fills the four main stores at
        /// once and sets slot 10's store to null, so GetPartnerAddress(10) then falls back to the
        /// host. Slots not listed are ignored.
        /// </summary>
        public void SetAddressId(string value)
        {
            switch (addressSlot)
            {
                case 0:
                    signingCertStore = decryptCertStore = receiptCertStore = authCertStore = value;
                    extraCertStore = null;
                    break;
                case 1:
                    authCertStore = value;
                    break;
                case 2:
                    decryptCertStore = value;
                    break;
                case 3:
                    signingCertStore = value;
                    break;
                case 4:
                    receiptCertStore = value;
                    break;
                case 10:
                    extraCertStore = value;
                    break;
            }
        }

        /// <summary>
        /// Same slot rules as SetAddressId, applied to store types. Slot 0 resets the slot-10 type
        /// to 0.
        /// </summary>
        public void SetAddressCode(int value)
        {
            switch (addressSlot)
            {
                case 0:
                    receiptCertStoreType = signingCertStoreType = decryptCertStoreType = authCertStoreType = value;
                    extraCertStoreType = 0;
                    break;
                case 1:
                    authCertStoreType = value;
                    break;
                case 2:
                    decryptCertStoreType = value;
                    break;
                case 3:
                    signingCertStoreType = value;
                    break;
                case 4:
                    receiptCertStoreType = value;
                    break;
                case 10:
                    extraCertStoreType = value;
                    break;
            }
        }

        /// <summary>
        /// Same slot rules for passwords. Slot 0 sets the slot-10 password to null.
        /// </summary>
        public void SetAddressSecret(string value)
        {
            switch (addressSlot)
            {
                case 0:
                    receiptCertPassword = decryptCertPassword = signingCertPassword = authCertPassword = value;
                    extraCertPassword = null;
                    break;
                case 1:
                    authCertPassword = value;
                    break;
                case 2:
                    decryptCertPassword = value;
                    break;
                case 3:
                    signingCertPassword = value;
                    break;
                case 4:
                    receiptCertPassword = value;
                    break;
                case 10:
                    extraCertPassword = value;
                    break;
            }
        }

        /// <summary>
        /// Same slot rules for subjects. Slot 0 sets the slot-10 subject to null.
        /// </summary>
        public void SetAddressExtra(string value)
        {
            switch (addressSlot)
            {
                case 0:
                    receiptCertSubject = decryptCertSubject = signingCertSubject = authCertSubject = value;
                    extraCertSubject = null;
                    break;
                case 1:
                    authCertSubject = value;
                    break;
                case 2:
                    decryptCertSubject = value;
                    break;
                case 3:
                    signingCertSubject = value;
                    break;
                case 4:
                    receiptCertSubject = value;
                    break;
                case 10:
                    extraCertSubject = value;
                    break;
            }
        }

        /// <summary>
        /// Values outside 0 to 2 throw ProtocolException 682 and leave the stored choice unchanged.
        /// </summary>
        public void SetReceiptHashAlgorithm(int value)
        {
            if (value < 0 || value > 2)
            {
                throw new ProtocolException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }
            receiptHashAlgorithm = value;
        }

        public int GetFileHashAlgorithm()
        {
            return fileHashAlgorithm;
        }

        /// <summary>
        /// Same range check as the receipt hash. The value picks the signer's hash name in
        /// ProcessOutgoingStream.
        /// </summary>
        public void SetFileHashAlgorithm(int value)
        {
            if (value < 0 || value > 2)
            {
                throw new ProtocolException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }
            fileHashAlgorithm = value;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to the names given to the signer. Any other value gives an empty name.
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

        public string GetFileDescription()
        {
            return fileDescription;
        }

        public void SetFileDescription(string value)
        {
            fileDescription = value;
        }

        /// <summary>
        /// True only when this side holds the turn and exchangeState is 2. TracePacket sets 2 when
        /// our own start-session packet goes out, and ToggleSpeaker restores it after a file cycle.
        /// </summary>
        public override bool IsReadyToSend()
        {
            return (isSpeaker && exchangeState == 2);
        }

        public bool CanResume()
        {
            return canResume;
        }

        public void SetCanResume(bool value)
        {
            canResume = value;
        }

        public bool IsAnswerYes()
        {
            return answerYes;
        }

        public void SetAnswerYes(bool value)
        {
            answerYes = value;
        }

        public bool IsRetryRequested()
        {
            return retryRequested;
        }

        public void SetRetryRequested(bool value)
        {
            retryRequested = value;
        }

        /// <summary>
        /// Sends the one-byte "R" packet. TracePacket flips isSpeaker when it goes out, handing the
        /// turn to the peer.
        /// </summary>
        public void SendReady()
        {
            SendCommand(82);
        }

        public bool HasSendFlag()
        {
            return localExchange.HasExtendedFlag();
        }

        public void SetSendFlag(bool value)
        {
            localExchange.SetExtendedFlag(value);
        }

        public string GetSendSecret()
        {
            return localExchange.GetRemotePassword();
        }

        public void SetSendSecret(string value)
        {
            localExchange.SetRemotePassword(value);
        }

        public string GetRemoteFileName()
        {
            return remoteFileName;
        }

        public void SetRemoteFileName(string value)
        {
            remoteFileName = value;
        }

        public string GetSendOriginator()
        {
            return localExchange.GetRemoteSsid();
        }

        public void SetSendOriginator(string value)
        {
            localExchange.SetRemoteSsid(value);
        }

        public string GetTempPath()
        {
            return tempPath;
        }

        public void SetTempPath(string value)
        {
            tempPath = value;
        }

        public void SetFileRoutingId(string value)
        {
            fileRoutingId = value;
        }

        public int GetCreditCount()
        {
            return localExchange.GetCredit();
        }

        public void SetCreditCount(int value)
        {
            localExchange.SetCredit(value);
        }

        /// <summary>
        /// True unless TW() returns 3. CloseSession uses it to decide whether TZ() runs before the
        /// base close.
        /// </summary>
        public bool IsLegacyProtocol()
        {
            return (TW() != 3);
        }

        public int GetProtocolVersion()
        {
            return protocolVersion;
        }

        /// <summary>
        /// Keeps the session field and the level in localExchange in step, so that the
        /// start-session reply carries the negotiated level.
        /// </summary>
        public void SetProtocolVersion(int value)
        {
            protocolVersion = value;
            localExchange.SetProtocolLevel(value);
        }

        /// <summary>
        /// Returns empty when no timestamp is set. Below level 2, the timestamp is first passed
        /// through the "MM/dd/yyyy HH:mm:ss" pattern into a new ModifiedTimeFormatter. At all
        /// levels it is finally formatted with host.we().
        /// </summary>
        public string GetFormattedTimestamp()
        {
            if (fileTimestamp == null)
            {
                return "";
            }
            if (protocolVersion < 2)
            {
                return new ModifiedTimeFormatter(ModifiedTimeFormatter.R(fileTimestamp.S("MM/dd/yyyy HH:mm:ss"), false)).S(host.we());
            }
            return fileTimestamp.S(host.we());
        }

        /// <summary>
        /// Values outside 0 to 3 fall back to 0 instead of throwing; for example, 7 becomes 0, the
        /// "U" format.
        /// </summary>
        public void SetSfidFormat(int value)
        {
            if (value < 0 || value > 3)
            {
                value = 0;
            }
            sfidFormat = value;
        }

        /// <summary>
        /// Sets the creator-included flag on both receipt records, so outgoing and incoming
        /// receipts use the same layout.
        /// </summary>
        public void SetDataRecordFlags(bool value)
        {
            outgoingReceipt.SetCreatorIncluded(value);
            incomingReceipt.SetCreatorIncluded(value);
        }

        /// <summary>
        /// Returns slot 0 of localFiles, which HandleStartFile blanks when a download stream
        /// receives the file.
        /// </summary>
        public string GetLocalFilePath()
        {
            if (localFiles.Length == 0)
            {
                return "";
            }
            return localFiles[0];
        }

        public string GetLocalFolder()
        {
            return localFolder;
        }

        public void SetLocalFolder(string value)
        {
            localFolder = value;
        }

        /// <summary>
        /// Returns the outgoing receipt's reason code. Action 4 in RunAction tests this value to
        /// choose between the positive and the negative receipt.
        /// </summary>
        public int GetDataRecordCount()
        {
            return outgoingReceipt.GetReasonCode();
        }

        /// <summary>
        /// Stores the value as the outgoing receipt's reason code, when that record exists. A
        /// non-zero code makes action 4 send command 78 instead of 69.
        /// </summary>
        public void SetDataRecordSize(int value)
        {
            if (outgoingReceipt != null)
            {
                outgoingReceipt.SetReasonCode(value);
            }
        }

        public string GetDataRecordSecret()
        {
            return outgoingReceipt.GetReasonText();
        }

        /// <summary>
        /// Stores the value as the outgoing receipt's reason text, which goes out with the receipt.
        /// </summary>
        public void SetDataRecordSecret(string value)
        {
            if (outgoingReceipt != null)
            {
                outgoingReceipt.SetReasonText(value);
            }
        }

        /// <summary>
        /// Clears only the per-file send settings. Certificates, folders and counters carry over to
        /// the next file.
        /// </summary>
        public override void ResetTransfer()
        {
            sendFilePath = virtualFileName = "";
            fileTimestamp = null;
            sendingFileDateTime = "";
        }

        /// <summary>
        /// Goes through RequestAction, so the interrupt takes the same lock as other actions.
        /// Action 6 ends the session with code 99 while receiving, or clears sending while sending.
        /// </summary>
        internal override void Interrupt()
        {
            RequestAction(6);
        }

        /// <summary>
        /// Handles the session-specific properties by name. When request.pM() is true the current
        /// value is returned as text; otherwise the value taken from request is stored. Names not
        /// listed go to the base class, and a handled store returns the empty string at the end.
        /// </summary>
        protected internal override string AccessProperty(ArgumentReader request)
        {
            if (request.pa("SFIDFormat"))
            {
                if (request.pM())
                {
                    // Maps the stored format 0 to 3 to its letter, the same pairs the setter below
                    // accepts.
                    switch (sfidFormat)
                    {
                        case 0: return "U";
                        case 1: return "T";
                        case 2: return "F";
                        case 3: return "V";
                    }
                }
                // Letters other than U, T, F and V are ignored and the format stays as it was.
                // string.Equals compares ordinally, so lowercase letters are ignored too.
                string format = request.pq();
                if (format.Equals("U"))
                {
                    SetSfidFormat(0);
                }
                else if (format.Equals("T"))
                {
                    SetSfidFormat(1);
                }
                else if (format.Equals("V"))
                {
                    SetSfidFormat(3);
                }
                else if (format.Equals("F"))
                {
                    SetSfidFormat(2);
                }
            }
            else if (request.pa("RestartSupported"))
            {
                if (request.pM())
                {
                    // The reply flag lives in localExchange. It goes out in our start-session
                    // packet and is overwritten with the peer's value in HandleStartSession.
                    return (localExchange.GetReplyFlag());
                }
                else
                {
                    localExchange.SetReplyFlag(request.pq());
                }
            }
            else if (request.pa("RestartPosition"))
            {
                if (request.pM())
                {
                    return ("" + restartPosition);
                }
                else
                {
                    restartPosition = request.ph();
                }
            }
            else if (request.pa("MaxRecordSize"))
            {
                if (request.pM())
                {
                    return ("" + maxRecordSize);
                }
                else
                {
                    maxRecordSize = request.ph();
                }
            }
            else if (request.pa("RecordCount"))
            {
                if (request.pM())
                {
                    return ("" + recordCount);
                }
                else
                {
                    recordCount = request.ph();
                }
            }
            else if (request.pa("CreditCount"))
            {
                if (request.pM())
                {
                    // The credit count is also kept in localExchange, so HandleStartSession
                    // replaces it with the peer's credit.
                    return ("" + GetCreditCount());
                }
                else
                {
                    SetCreditCount(request.ph());
                }
            }
            else if (request.pa("FileDescription"))
            {
                if (request.pM())
                {
                    return (fileDescription);
                }
                else
                {
                    fileDescription = request.pc();
                }
            }
            else if (request.pa("TempPath"))
            {
                if (request.pM())
                {
                    return (tempPath);
                }
                else
                {
                    tempPath = request.pc();
                }
            }
            else if (request.pa("EncodeFile"))
            {
                // Encoding works only as a store request. The path is run through
                // ProcessOutgoingStream with keepResult true, the input is closed in finally with
                // close errors ignored, and the ".processed" path is returned. Any failure,
                // including a missing certificate, is rethrown as error 679.
                if (!request.pM())
                {
                    string path = request.pc();

                    ByteSink stream = null;
                    try
                    {
                        stream = new FileInputStream(path);
                        ProcessOutgoingStream(stream, path, true);
                    }
                    catch (Exception ex)
                    {
                        throw new ProtocolException(679, "Error encoding file: " + ProtocolException.K(ex));
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            try
                            {
                                stream.hV();
                            }
                            catch (Exception)
                            {
                            }
                            stream = null;
                        }
                    }
                    return (encodedFilePath);
                }
            }
            else if (request.pa("DecodeFile"))
            {
                // Decodes in place: the same path is both the encoded source and the target that
                // DecodeFile moves the result to.
                if (!request.pM())
                {
                    string path = request.pc();
                    return DecodeFile(path, path);
                }
            }
            else if (request.pa("ConnectionType"))
            {
                if (request.pM())
                {
                    // Returns the code from localExchange. A store request goes through
                    // SetSendReceiveMode instead.
                    return ("" + localExchange.GetSendReceiveCode());
                }
                else
                {
                    localExchange.SetSendReceiveMode(request.ph());
                }
            }
            else if (request.pa("SendingFileDateTime"))
            {
                if (request.pM())
                {
                    return (sendingFileDateTime);
                }
                else
                {
                    sendingFileDateTime = request.pq();
                }
            }
            else if (request.pa("ReceivedFileDateTime") && request.pM())
            {
                // Read-only: a store request for this name fails the combined test and reaches the
                // base class through the final else. The incoming header's date and time are
                // joined with no separator.
                return (incomingHeader.GetFileDate() + "" + incomingHeader.GetFileTime());
            }
            else
            {
                return base.AccessProperty(request);
            }
            return "";
        }

        /// <summary>
        /// Sends the "IODETTE FTP READY " greeting (command 22) as soon as the connection is ready,
        /// after the same WA(4) call the constructor makes.
        /// </summary>
        public override void OnReady()
        {
            WA(4);
            SendCommand(22);
        }

        /// <summary>
        /// Rebuilds packets from slices of bytes of any size in two phases. In phase 0, bytes
        /// collect in header until four are present; the length from header bytes 1 to 3 then sizes
        /// packet, the header is copied to its start, and phase 1 collects the rest. For example, a
        /// length of 24 allocates 24 bytes and leaves 20 to read. A finished packet is traced and
        /// the reader reset to phase 0 before it is handled, so an exception in a handler leaves
        /// framing ready for the next header.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool complete)
        {
            try
            {
                switch (readState)
                {
                    case 0:
                        Clock2.A(data, 0, header, headerLength, data.Length);
                        headerLength += data.Length;
                        // Still fewer than four header bytes: WA receives the shortfall, and the
                        // phase stays 0 for the next call.
                        if (headerLength < 4)
                        {
                            WA(4 - headerLength);
                        }
                        else
                        {
                            int packetLength;
                            // A length equal to the four header bytes leaves no command byte, so
                            // the header is dropped and reading starts over.
                            if (((packetLength = StringHelper.MV(header, 1, 3)) - headerLength) == 0)
                            {
                                WA(4);
                                headerLength = 0;
                            }
                            else
                            {
                                packet = new byte[packetLength];
                                Clock2.A(header, 0, packet, 0, 4);
                                WA(packetLength - headerLength);
                                receivedLength = 4;
                                readState = 1;
                            }
                        }
                        break;
                    case 1:
                        Clock2.A(data, 0, packet, receivedLength, data.Length);
                        receivedLength += data.Length;
                        // Still short of the declared length: WA receives the number of bytes
                        // left, and the phase stays 1.
                        if (receivedLength < packet.Length)
                        {
                            WA(packet.Length - receivedLength);
                        }
                        else
                        {
                            // TracePacket runs before HandlePacket, so exchangeState and the
                            // speaker turn already reflect this packet while it is handled.
                            TracePacket(0, packet);
                            WA(4);
                            readState = 0;
                            headerLength = 0;
                            HandlePacket();
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any failure is passed to qU, converted to ProtocolException first if needed, and
                // the peer is sent end session 99. A failure while sending that is swallowed, so
                // the two calls below still run.
                qU((ex is ProtocolException) ? (ProtocolException)ex : new ProtocolException(ex));
                try
                {
                    SendEndSession(99, ex.Message);
                }
                catch (Exception)
                {
                }
            }
            CollectionHelper.W(s);
            base.OnDataReceived(data, complete);
        }

        /// <summary>
        /// Closes whichever receiving stream is open: outputStream, or downloadStream when cfn is
        /// true. A leftover tempFilePath is then passed to SchemaPath.v(). Close errors are
        /// reported and rethrown only when code is 0 and dropped otherwise. The base close runs in
        /// finally in every case.
        /// </summary>
        public override void OnConnectionClosed(int code, string message)
        {
            try
            {
                if (outputStream != null)
                {
                    outputStream.hV();
                }
                else if (downloadStream != null && cfn)
                {
                    downloadStream.hV();
                }
                outputStream = null;
                if (tempFilePath.Length > 0)
                {
                    new SchemaPath(tempFilePath).v();
                }
            }
            catch (Exception ex)
            {
                if (code == 0)
                {
                    VL(679, "Error closing file: " + ProtocolException.K(ex));
                    throw new ProtocolException(679, "Error closing file: " + ProtocolException.K(ex));
                }
            }
            finally
            {
                base.OnConnectionClosed(code, message);
            }
        }

        /// <summary>
        /// Public entry to RunAction. Handlers also call it from inside other actions; for example,
        /// HandlePacket runs action 4 to send a receipt when "R" arrives.
        /// </summary>
        public void RequestAction(int action)
        {
            RunAction(action);
        }

        /// <summary>
        /// Runs one numbered action while holding the lock on s. A C# lock can be re-entered on the
        /// same thread, so actions that call RequestAction again from inside do not block. Action 0
        /// becomes Interrupt, which re-enters with action 6. Otherwise ek() runs, and the action
        /// proceeds only when Lr() is true. ProtocolExceptions from an action go to qU instead of
        /// the caller, and finally restores currentAction and calls es().
        /// </summary>
        private void RunAction(int action)
        {
            // Captured first so that the finally block can restore whatever action was running
            // when a nested call began.
            int previousAction = currentAction;
            lock (s)
            {
                if (action == 0)
                {
                    Interrupt();
                    return;
                }

                ek();
                if (!Lr())
                {
                    return;
                }
                currentAction = action;

                try
                {

                    switch (action)
                    {
                        // Action 5 sends the ready greeting again.
                        case 5:
                            SendCommand(22);
                            break;
                        // Action 2 offers a file. It builds and sends the start-file header, then
                        // branches on the command byte of the packet currently held: "2" starts
                        // the data transfer, "3" is handled as a refusal, and any other command
                        // goes to HandlePacket.
                        case 2:
                            BuildStartFileHeader();
                            SendCommand(72);
                            switch (packet[4])
                            {
                                case 50:
                                    HandleStartFilePositive();
                                    SendFileData();
                                    break;
                                case 51:
                                    HandleStartFileNegative();
                                    RequestAction(2);
                                    break;
                                default:
                                    HandlePacket();
                                    break;
                            }
                            break;
                        // Action 3: when this side is speaker it hands over the turn with "R".
                        // transferActive is then cleared, unless Lr() is true and the held packet
                        // is not "R".
                        case 3:
                            if (isSpeaker)
                            {
                                SendCommand(82);
                            }
                            if (Lr() && packet[4] != 82)
                            {
                                break;
                            }
                            transferActive = false;
                            break;
                        // Action 4 sends the receipt for a received file. It calls ha() until this
                        // side holds the turn, then sends 78 when the outgoing receipt carries a
                        // non-zero reason code and 69 otherwise. When host.wI() is true, the host
                        // is also told about the receipt, with direction 1.
                        case 4:
                            while (!isSpeaker)
                            {
                                ha();
                            }
                            if (isSpeaker)
                            {
                                if (outgoingReceipt.GetReasonCode() != 0)
                                {
                                    SendCommand(78);
                                }
                                else
                                {
                                    SendCommand(69);
                                }
                                if (host != null && host.wI())
                                {
                                    NotifyHostReceipt(outgoingReceipt.GetFileName(), outgoingReceipt.FormatTimestamp(host.we()), outgoingReceipt.GetDestination(), outgoingReceipt.GetOriginator(), outgoingReceipt.GetCreator(), outgoingReceipt.GetReasonCode(), outgoingReceipt.GetReasonText(), new string[] { outgoingReceipt.GetPayloadText() }, outgoingReceipt.GetSecondaryPayloadText(), 1);
                                }
                            }
                            break;
                        // Action 6 interrupts. While receiving, it sends end session 99; while
                        // sending, it only clears the sending flag, which SendFileData notices at
                        // its next subrecord and which action 7 turns into error 671.
                        case 6:
                            if (receivingFile)
                            {
                                SendEndSession(99, "Server interrupt.");
                                receivingFile = false;
                            }
                            else
                            {
                                if (sending)
                                {
                                    sending = false;
                                }
                            }
                            break;
                        // Action 7 sends a file and waits. After the start-file header, ha() is
                        // called until IsReadyToSend is true again, meaning the file cycle is over
                        // and the turn is back. The finally block clears sending whether the wait
                        // ends normally or by an exception.
                        case 7:
                            sending = true;

                            BuildStartFileHeader();
                            SendCommand(72);

                            try
                            {
                                while (!IsReadyToSend())
                                    ha();
                                if (!sending)
                                {
                                    throw new ProtocolException(671, "Unspecified OFTP protocol error. (Server interrupt.)");
                                }
                            }
                            finally
                            {
                                sending = false;
                            }
                            break;
                        // Action 8: as speaker, this side sends command 70 and also calls
                        // CloseSession when host.wY() is true. Otherwise it sends "R".
                        case 8:
                            if (isSpeaker)
                            {
                                SendCommand(70);
                                if (host != null && host.wY())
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
                catch (ProtocolException ex)
                {
                    qU(ex);
                }
                try
                {
                    if (hdw != null)
                    {
                        if (hdw.m() == 201)
                        {
                            try
                            {
                                base.d(false, true);
                            }
                            catch (ProtocolException) { }
                        }
                        y();
                    }
                }
                finally
                {
                    currentAction = previousAction;
                    es();
                }

            }

        }

        /// <summary>
        /// Dispatches a completed packet on the command byte at index 4. Each command updates
        /// session state, sends the matching answer through SendCommand, or does both. Commands not
        /// listed are ignored. Answers are sent from inside the handler, so they go out before the
        /// next packet is read.
        /// </summary>
        private void HandlePacket()
        {
            switch (packet[4])
            {
                case 88:
                    HandleStartSession();
                    // At level 3 with host.wk() other than 2, the peer's extended flag, read as 0
                    // or 1, must equal wk(). A mismatch ends the session with code 12 and sends no
                    // start-session reply.
                    if (protocolVersion == 3 && host.wk() != 2)
                    {
                        if ((HasSendFlag() ? 1 : 0) != host.wk())
                        {
                            SendEndSession(12, "Secure authentication requirements incompatible");
                            break;
                        }
                    }
                    // Single-element arrays act as out parameters: the host can change the
                    // version, refuse the partner, and supply the end-session code and text. The
                    // possibly changed version is applied before replying, so our start-session
                    // record carries it.
                    int[] versions = new int[] { GetProtocolVersion() };
                    bool[] accepted = new bool[] { true };
                    int[] errorCodes = new int[1];
                    string[] errorTexts = new string[] { "" };
                    QueryHostAuthorization(remoteSsid, remotePassword, GetProtocolVersion(), versions, accepted, errorCodes, errorTexts);
                    SetProtocolVersion(versions[0]);
                    if (!accepted[0])
                    {
                        SendEndSession(errorCodes[0], errorTexts[0]);
                    }
                    else
                    {
                        SendCommand(88);
                    }
                    break;
                case 72:
                    HandleStartFile();
                    break;
                case 50:
                    HandleStartFilePositive();
                    SendFileData();
                    break;
                case 51:
                    HandleStartFileNegative();
                    break;
                case 52:
                    HandleEndFileAnswer();
                    break;
                // A negative end-file answer stops the transfer. When Lr() is true, the speaker
                // first sends command 70 and the session is closed; the failure is then reported
                // by HandleEndFileNegative.
                case 53:
                    transferActive = false;
                    if (Lr())
                    {
                        if (isSpeaker)
                        {
                            SendCommand(70);
                        }
                        CloseSession();
                    }
                    HandleEndFileNegative();
                    break;
                case 65:
                    HandleAuthentication();
                    break;
                // A processed positive receipt is answered with "P" (command 80).
                case 69:
                    HandleEndToEndResponse();
                    SendCommand(80);
                    break;
                // First half of the challenge: a "J" packet from the peer is answered with an "A"
                // packet. It carries 20 bytes from RandomBytes.NS, enveloped for
                // sessionCertificate with the cipher picked by cipherAlgorithm. The bytes are kept
                // in challenge for checking the peer's "S" reply in case 83. Without
                // sessionCertificate, this throws 671.
                case 74:
                    if (sessionCertificate == null)
                    {
                        throw new ProtocolException(671, "Authentication failed: session authentication certificate is not set.");
                    }
                    byte[] challengeData = new byte[20];
                    RandomBytes.NS(challengeData);
                    CmsEnvelope envelope = new CmsEnvelope(new SmimeLogger(this), new object());
                    envelope.Sh(false);
                    envelope.FL("IncludeHeaders=false");
                    envelope.FL("IncludeInternalHeaders=false");
                    envelope.St(challengeData);
                    envelope.i().Add(sessionCertificate);
                    switch (cipherAlgorithm)
                    {
                        case 0:
                            envelope.C("3DES");
                            break;
                        case 1:
                            envelope.C("AESCBC256");
                            break;
                    }
                    envelope.S();
                    byte[] encrypted = envelope.SL();
                    PacketBuffer2 response = new PacketBuffer2(true);
                    response.WriteString("A");
                    // The envelope length takes two bytes, high byte first; for example, 700 bytes
                    // are written as 2 and 188.
                    response.WriteByteValue(encrypted.Length >> 8 & 0xFF);
                    response.WriteByteValue(encrypted.Length & 0xFF);
                    response.WriteBytes(encrypted);
                    SendPacket(response);

                    challenge = challengeData;
                    break;
                case 78:
                    HandleNegativeEndResponse();
                    SendCommand(80);
                    break;
                // An "R" after a received file gives us the turn to send its receipt. If the host
                // confirmed delivery, the receipt is filled from the incoming header and action 4
                // sends it; the wait for "R" ends either way.
                case 82:
                    if (awaitingReceipt)
                    {
                        if (deliveryConfirmed)
                        {
                            outgoingReceipt.LoadFromHeader(incomingHeader);
                            RequestAction(4);
                        }
                        awaitingReceipt = false;
                    }
                    break;
                // A "P" received while this side is speaker is answered with "R" when canResume is
                // true, passing the turn back.
                case 80:
                    if (isSpeaker && canResume)
                    {
                        SendCommand(82);
                    }
                    readyReceived = true;
                    break;
                case 70:
                    transferActive = false;
                    CloseSession();
                    HandleEndSession();
                    break;
                // End of data: the received file is closed and post-processed, then answered with
                // "4" (command 52), carrying Y or N from deliveryConfirmed.
                case 84:
                    HandleEndFile();
                    SendCommand(52);
                    break;
                case 68:
                    HandleData();
                    break;
                // Second half of the challenge: the 20 bytes at offset 5 of the "S" reply must
                // equal the stored challenge, and then "J" is sent. Any other reply fails
                // authentication with 671.
                case 83:
                    if (ByteBuffer.Q(StringHelper.FD(packet, 5, 20), challenge))
                    {
                        SendCommand(74);
                    }
                    else
                    {
                        throw new ProtocolException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
                    }
                    break;
            }
        }

        /// <summary>
        /// Called by TracePacket for every "R" packet. Besides flipping the turn, it returns
        /// exchangeState to 2 after a receipt (7), a refused file (9) or an unconfirmed end-of-file
        /// answer (6 with deliveryConfirmed false). It tells the host when this side is now ready
        /// to send.
        /// </summary>
        private void ToggleSpeaker()
        {
            isSpeaker = !isSpeaker;
            if (exchangeState == 7)
            {
                exchangeState = 2;
            }

            if ((exchangeState == 6 && !deliveryConfirmed) || exchangeState == 9)
            {
                exchangeState = 2;
            }

            if (IsReadyToSend())
            {
                NotifyHostStateChanged();
            }
        }

        /// <summary>
        /// The feature checks below all require protocol level 3. At lower levels nothing is
        /// signed, encrypted or compressed and no signed receipt is requested, whatever the stored
        /// flags say.
        /// </summary>
        private bool IsCompressed()
        {
            return (compressionEnabled && protocolVersion >= 3);
        }

        private bool IsSignedReceipt()
        {
            return (signedReceiptRequested && protocolVersion >= 3);
        }

        private bool IsSigned()
        {
            return ((securityLevel == 2 || securityLevel == 3) && protocolVersion >= 3);
        }

        private bool IsEncrypted()
        {
            return ((securityLevel == 1 || securityLevel == 3) && protocolVersion >= 3);
        }

        private bool IsSecured()
        {
            return (securityLevel != 0 && protocolVersion >= 3);
        }

        /// <summary>
        /// True when host.wn() is true and the send originator differs from remoteFileName. A true
        /// result sends outgoing content unprocessed, skips signed-receipt hashing, and skips the
        /// hash and signature checks on receipts.
        /// </summary>
        private bool BypassesSecurity()
        {
            return (host != null && host.wn() && !GetSendOriginator().Equals(GetRemoteFileName()));
        }

        /// <summary>
        /// When host.wT() is true, HandleData reports progress once per data packet, and
        /// WriteIncomingData stops reporting once per subrecord.
        /// </summary>
        private bool ReportsPerPacket()
        {
            return (host != null && host.wT());
        }

        /// <summary>
        /// Gives the size in whole kilobytes by integer division, from uploadStream when set and
        /// from the file at sendFilePath otherwise. Failures are reported as 688 and count as 0. A
        /// 1500-byte file gives 1, and BuildStartFileHeader adds 1, so the header says 2.
        /// </summary>
        private int GetSendFileSizeKb()
        {
            int sizeKb;
            if (uploadStream != null)
            {
                try
                {
                    sizeKb = uploadStream.hO() / 1024;
                }
                catch (Exception ex)
                {
                    VL(688, "Failed to get the size of upload stream.(" + ProtocolException.K(ex) + ")");
                    sizeKb = 0;
                }
            }
            else
            {
                try
                {
                    sizeKb = (int)(new SchemaPath(sendFilePath).m() / 1024);
                }
                catch (Exception ex)
                {
                    VL(688, "Failed to get the size of sending file.(" + ProtocolException.K(ex) + ")");
                    sizeKb = 0;
                }
            }
            return sizeKb;
        }

        /// <summary>
        /// Fills outgoingHeader for the next start-file packet from the session fields. Secured or
        /// compressed content is described with format code 0, matching the processed stream that
        /// SendFileData sends. Levels other than 3 get only size and restart position. Level 3 adds
        /// original size, security level, cipher suite, compression, enveloping format, the
        /// signed-receipt request and the description.
        /// </summary>
        private void BuildStartFileHeader()
        {
            outgoingHeader.Reset();
            outgoingHeader.SetFileName(virtualFileName);
            outgoingHeader.ParseTimestamps(fileTimestamp, protocolVersion);
            outgoingHeader.SetOriginator(remoteFileName);
            outgoingHeader.SetDestination(fileRoutingId);
            if (IsSecured() || IsCompressed())
            {
                outgoingHeader.SetFormatCode(0);
            }
            else
            {
                outgoingHeader.SetFormatCode(sfidFormat);
            }
            outgoingHeader.SetMaxRecordSize(Uid.C(sfidFormat, IsCompressed() || IsSecured(), maxRecordSize));
            if (sendingFileDateTime.Length > 0)
            {
                // A non-empty sendingFileDateTime replaces the timestamps just taken from
                // fileTimestamp.
                outgoingHeader.ParseStamps(sendingFileDateTime, protocolVersion);
            }
            if (protocolVersion != 3)
            {
                outgoingHeader.SetFileSizeKb(GetSendFileSizeKb() + 1);
                outgoingHeader.SetRestartPosition(restartPosition);
            }
            else
            {
                outgoingHeader.SetFileSizeKb(GetSendFileSizeKb() + 1);
                outgoingHeader.SetOriginalFileSizeKb(GetSendFileSizeKb() + 1);
                outgoingHeader.SetRestartPosition(restartPosition);
                outgoingHeader.SetSecurityLevel(securityLevel);
                if (IsSecured() || IsSignedReceipt())
                {
                    // The cipher suite works out to 1 + cipherAlgorithm + 2 ×
                    // receiptHashAlgorithm: 3DES with SHA256 gives 3, and AESCBC256 with SHA512
                    // gives 6. Other cipherAlgorithm values set no suite.
                    switch (cipherAlgorithm)
                    {
                        case 0:
                            if (receiptHashAlgorithm == 0)
                            {
                                outgoingHeader.SetCipherSuite(1);
                            }
                            else if (receiptHashAlgorithm == 1)
                            {
                                outgoingHeader.SetCipherSuite(3);
                            }
                            else if (receiptHashAlgorithm == 2)
                            {
                                outgoingHeader.SetCipherSuite(5);
                            }
                            else
                            {
                                throw new ProtocolException(682, "Invalid receipt hash algorithm.");
                            }
                            break;
                        case 1:
                            if (receiptHashAlgorithm == 0)
                            {
                                outgoingHeader.SetCipherSuite(2);
                            }
                            else if (receiptHashAlgorithm == 1)
                            {
                                outgoingHeader.SetCipherSuite(4);
                            }
                            else if (receiptHashAlgorithm == 2)
                            {
                                outgoingHeader.SetCipherSuite(6);
                            }
                            else
                            {
                                throw new ProtocolException(682, "Invalid receipt hash algorithm.");
                            }
                            break;
                    }
                }
                else
                {
                    // Suite 0 means nothing is enveloped and no signed receipt is requested.
                    outgoingHeader.SetCipherSuite(0);
                }
                outgoingHeader.SetCompressionAlgorithm((IsCompressed()) ? 1 : 0);
                if ((!IsSecured()) && (!IsCompressed()))
                {
                    outgoingHeader.SetEnvelopingFormat(0);
                }
                else
                {
                    outgoingHeader.SetEnvelopingFormat(1);
                }
                outgoingHeader.SetSignedRequest((IsSignedReceipt()) ? "Y" : "N");
                outgoingHeader.SetDescription(fileDescription);
            }
        }

        /// <summary>
        /// Packets sent by this class all go through here. The size header is written, Un is given
        /// the bytes, and TracePacket updates state for the outgoing command, so sending "R" flips
        /// the turn just as receiving it does.
        /// </summary>
        private void SendPacket(PacketBuffer2 buffer)
        {
            buffer.WriteSizeHeader();
            Un(buffer.GetData(), 1);
            TracePacket(1, buffer.GetData());
        }

        /// <summary>
        /// Returns the stream untouched when security is bypassed. Otherwise it runs the processing
        /// chain, which leaves the final intermediate file in processedFilePath.
        /// </summary>
        private ByteSink PrepareOutgoingStream(ByteSink stream)
        {
            if (BypassesSecurity()) return stream;
            return ProcessOutgoingStream(stream, "", false);
        }

        /// <summary>
        /// Runs the optional stages in a fixed order: signing, compressing, then encrypting. Each
        /// stage reads the current stream into a file named basePath plus ".signed", ".compressed"
        /// or ".encrypted" and reopens that file as the next input. Each stage closes its input and
        /// passes the previous intermediate file to SchemaPath.v(). The receiver's DecodeFile
        /// undoes the stages in reverse order. With no stage enabled, the stream comes back as
        /// given and currentPath stays empty.
        /// </summary>
        private ByteSink ProcessOutgoingStream(ByteSink stream, string sourcePath, bool keepResult)
        {
            string basePath = "";
            string currentPath = "";
            if (IsSecured() || IsCompressed())
            {
                // Every stage below requires IsSecured or IsCompressed, so basePath is computed
                // before any stage uses it.
                basePath = Uid.N(tempPath, sourcePath, s);
            }
            if (IsSigned())
            {
                // Signing needs the slot 3 certificate. Without one, this throws 686 before any
                // file is created.
                if (GetPartnerAddress(3) == null)
                {
                    throw new ProtocolException(686, "No certificate was specified.");
                }
                FileOutputStream signedOutput = new FileOutputStream(basePath + ".signed");
                CmsEnvelope signer = new CmsEnvelope(new SmimeLogger(this), new object());
                signer.Sp(GetHashAlgorithmName(fileHashAlgorithm));
                signer.Sh(false);
                signer.FL("IncludeHeaders=false");
                signer.FL("IncludeInternalHeaders=false");
                signer.t(false);
                signer.g(GetPartnerAddress(3));
                signer.u(stream);
                signer.K(signedOutput);
                signer.H();
                stream.hV();
                signedOutput.hV();
                if (currentPath.Length > 0)
                {
                    (new SchemaPath(currentPath)).v();
                }
                currentPath = basePath + ".signed";
                stream = new FileInputStream(currentPath);
            }
            if (IsCompressed())
            {
                ByteSink compressedOutput = new FileOutputStream(basePath + ".compressed");
                // The compression stage reads through a CompressingStream in 64 KB blocks and
                // writes each block to the ".compressed" file.
                stream = new CompressingStream(stream, "", null);
                int read = 0;
                byte[] copyBuffer = new byte[65536];
                while ((read = stream.rJ(copyBuffer, 0, copyBuffer.Length)) > 0)
                {
                    compressedOutput.rL(copyBuffer, 0, read);
                }
                stream.hV();
                compressedOutput.hV();
                if (currentPath.Length > 0)
                {
                    (new SchemaPath(currentPath)).v();
                }
                currentPath = basePath + ".compressed";
                stream = new FileInputStream(currentPath);
            }
            if (IsEncrypted())
            {
                // Each encryption certificate that is set becomes a recipient. With neither set,
                // this throws 685.
                if (encryptionCertificate == null && encryptionCertificate2 == null)
                {
                    throw new ProtocolException(685, "No certificate was specified.");
                }
                FileOutputStream encryptedOutput = new FileOutputStream(basePath + ".encrypted");
                CmsEnvelope encryptor = new CmsEnvelope(new SmimeLogger(this), new object());
                encryptor.Sh(false);
                encryptor.FL("IncludeHeaders=false");
                encryptor.FL("IncludeInternalHeaders=false");
                encryptor.u(stream);
                encryptor.K(encryptedOutput);
                if (encryptionCertificate != null)
                {
                    encryptor.i().Add(encryptionCertificate);
                }
                if (encryptionCertificate2 != null)
                {
                    encryptor.i().Add(encryptionCertificate2);
                }
                switch (cipherAlgorithm)
                {
                    case 0:
                        encryptor.C("3DES");
                        break;
                    case 1:
                        encryptor.C("AESCBC256");
                        break;
                }
                encryptor.S();
                stream.hV();
                encryptedOutput.hV();
                if (currentPath.Length > 0)
                {
                    (new SchemaPath(currentPath)).v();
                }
                currentPath = basePath + ".encrypted";
                stream = new FileInputStream(currentPath);
            }
            // keepResult comes from the EncodeFile property. The final file is moved to a
            // ".processed" name, and no stream is returned. Otherwise the final file's path is
            // recorded so SendFileData can dispose of it after sending.
            if (keepResult)
            {
                stream.hV();
                SchemaPath file = new SchemaPath(currentPath);
                // Path.Combine returns its second argument unchanged when that argument is rooted,
                // so an absolute sourcePath gives sourcePath + ".processed" itself.
                string processedPath = System.IO.Path.Combine(file.y(), sourcePath + ".processed");
                CollectionHelper.B(currentPath, processedPath);
                encodedFilePath = new SchemaPath(processedPath).uu();
                stream = null;
            }
            else
            {
                processedFilePath = currentPath;
            }
            return stream;
        }

        /// <summary>
        /// Streams the prepared content as "D" packets. The content goes through
        /// PrepareOutgoingStream and a ChunkedReadStream, is read one record buffer at a time, and
        /// is split into subrecords of at most 63 bytes, each behind a BuildSubrecordHeader byte. A
        /// packet is sent once its payload reaches the exchange buffer size, and the host gets
        /// progress after each packet. At the end, a "T" packet reports the record and byte counts.
        /// </summary>
        private void SendFileData()
        {
            bytesSent = 0;
            string timestamp = GetFormattedTimestamp();
            NotifyHostFileStart(1, new string[] { sendFilePath }, virtualFileName, timestamp, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator());
            ByteSink stream = uploadStream;
            try
            {
                if (stream == null && uploadData != null)
                {
                    stream = new ByteArrayStream(uploadData);
                }
                else if (stream == null && uploadData == null)
                {
                    stream = new FileInputStream(sendFilePath);
                }
                // Signed-receipt hashing starts before any data is read, is fed each subrecord as
                // it is sent, and is finished in the finally block.
                if (IsSignedReceipt())
                {
                    if (!BypassesSecurity())
                    {
                        outgoingHeader.StartCrypto();
                    }
                }
                processedFilePath = "";
                stream = PrepareOutgoingStream(stream);
                // Progress reports name the processed file when one was produced, because that is
                // the file being read.
                string sourcePath = processedFilePath.Length > 0 ? processedFilePath : sendFilePath;
                int creditIndex = 1;
                int readCount = 0;
                bytesSent = 0;
                recordCount = 0;
                int recordSize = Uid.C(sfidFormat, (IsCompressed() || IsSecured()), maxRecordSize);
                // A fixed record size gives a buffer of exactly one record. A record size of 0
                // means no fixed records and a 4096-byte buffer.
                byte[] buffer = (recordSize > 0) ? (new byte[recordSize]) : (new byte[4096]);
                stream = new ChunkedReadStream(stream);

                PacketBuffer2 outPacket = new PacketBuffer2(true);
                outPacket.WriteString("D");
                while ((readCount = stream.JI(buffer)) >= 0)
                {
                    int offset = 0;
                    int bufferSize = localExchange.GetBufferSize();
                    // bytesSent counts bytes of the processed stream, so with compression or
                    // encryption it differs from the source file size.
                    bytesSent += readCount;
                    while (offset < readCount)
                    {
                        // This check runs before every subrecord so that action 6 can stop the
                        // transfer. The "T" packet goes out with the counts so far and the method
                        // returns, skipping the file-end notification, while finally still closes
                        // the stream.
                        if (!sending)
                        {
                            SendCommand(84);
                            return;
                        }
                        // A subrecord holds at most 63 bytes, the most its 6-bit length field can
                        // carry, and never more than the room left in the packet after its header
                        // byte. With 100 bytes read and enough room, the chunks are 63 and 37.
                        int chunk = Math.Min(63, readCount - offset);
                        chunk = Math.Min(chunk, (bufferSize - (outPacket.GetPayloadLength() + 1)));
                        // With fixed records, the last chunk of a buffer ends a record, so 100
                        // bytes read give header bytes 63 and 128|37 = 165. Without fixed records,
                        // the end flag is set only on the buffer's last chunk, and only when the
                        // wrapper's N() is false.
                        bool endOfRecord = (recordSize != 0 && offset + chunk >= readCount);
                        if (endOfRecord)
                        {
                            recordCount++;
                        }
                        if (recordSize == 0)
                        {
                            endOfRecord = ((offset + chunk >= readCount) && !((ChunkedReadStream)stream).N());
                        }
                        outPacket.WriteByte(BuildSubrecordHeader(endOfRecord, false, chunk));
                        if (IsSignedReceipt())
                        {
                            if (!BypassesSecurity())
                            {
                                outgoingHeader.FeedCrypto(StringHelper.FD(buffer, offset, chunk));
                            }
                        }
                        outPacket.WriteRange(buffer, offset, chunk);
                        offset += chunk;
                        // Once the payload reaches the buffer size, the packet is sent under the
                        // lock on s. The progress value then counts bytes up to this point, not
                        // the whole block read.
                        if (outPacket.GetPayloadLength() >= bufferSize)
                        {
                            lock (s)
                            {
                                SendPacket(outPacket);
                            }
                            int remaining = readCount - offset;
                            NotifyHostProgress(1, sourcePath, virtualFileName, timestamp, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), (bytesSent - remaining), Buffers.Empty2);
                            // creditIndex cycles from 1 to the credit count, one step per packet
                            // sent.
                            if (creditIndex == GetCreditCount())
                            {
                                creditIndex = 1;
                            }
                            else
                            {
                                creditIndex++;
                            }
                            outPacket = new PacketBuffer2(true);
                            outPacket.WriteString("D");
                        }
                    }
                }
                // After the last read, a leftover packet holding more than its "D" byte is
                // flushed.
                if (outPacket.GetPayloadLength() > 1)
                {
                    SendPacket(outPacket);
                    NotifyHostProgress(1, sourcePath, virtualFileName, timestamp, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), bytesSent, Buffers.Empty2);
                    if (creditIndex == GetCreditCount())
                    {
                        creditIndex = 1;
                    }
                    else
                    {
                        creditIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ProtocolException(679, "Error sending files specified: " + ProtocolException.K(ex));
            }
            finally
            {
                if (stream != null)
                {
                    // The stream is closed when it was opened here, when a processed file was
                    // read, or when host.Lw() is true. A caller's uploadStream with no processing
                    // stays open otherwise. IOExceptions on close are ignored.
                    if (uploadStream == null || processedFilePath.Length > 0 || host.Lw())
                    {
                        try
                        {
                            stream.hV();
                            if (X(processedFilePath) > 0)
                            {
                                (new SchemaPath(processedFilePath)).v();
                            }
                        }
                        catch (System.IO.IOException) { }
                        stream = null;
                    }
                }
                if (IsSignedReceipt())
                {
                    if (!BypassesSecurity())
                    {
                        outgoingHeader.FinishCrypto();
                    }
                }
            }

            NotifyHostFileEnd(1, sendFilePath, virtualFileName, timestamp, outgoingHeader.GetDestination(), outgoingHeader.GetOriginator(), 0, "", (bytesSent), outgoingHeader.GetContentText(), new bool[] { true });
            SendCommand(84);
        }

        /// <summary>
        /// Packs a subrecord header byte: bit 7 marks end of record, bit 6 compression, and the low
        /// six bits hold the length. The length is masked to six bits, so callers keep it at 63 or
        /// less. End of record with 40 bytes gives 128 + 40 = 168.
        /// </summary>
        private byte BuildSubrecordHeader(bool endOfRecord, bool compressed, int length)
        {
            return (byte)(0 | (endOfRecord ? 128 : 0) | (compressed ? 64 : 0) | (length & 63));
        }

        /// <summary>
        /// Fills errorReport with the code and reason, writes it in the layout of the current
        /// protocol level, sends it, and resets the report so that a later command 70 does not
        /// repeat the reason.
        /// </summary>
        private void SendEndSession(int code, string reason)
        {
            PacketBuffer2 buffer = new PacketBuffer2(true);
            errorReport.SetErrorCode(code);
            errorReport.SetReasonText(reason);
            errorReport.WriteTo(buffer, protocolVersion);
            SendPacket(buffer);
            errorReport.Reset();
        }

        /// <summary>
        /// Builds and sends the packet for a command code. The first character written is the
        /// command's letter, such as "R" for 82 or "P" for 80. A negative receipt (78) below level
        /// 2 throws 688 before anything is built. Any other failure, including one inside
        /// SendPacket, is rethrown as 678.
        /// </summary>
        private void SendCommand(int command)
        {
            if ((command == 78) && (protocolVersion < 2))
            {
                throw new ProtocolException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
            }
            PacketBuffer2 packetOut = new PacketBuffer2(true);

            try
            {
                switch (command)
                {
                    case 22:
                        packetOut.WriteString("IODETTE FTP READY ");
                        packetOut.WriteBytes(Buffers.hdn);
                        packetOut.WriteSizeHeader();
                        break;
                    case 88:
                        localExchange.WriteTo(packetOut);
                        break;
                    case 72:
                        outgoingHeader.WriteRecord(packetOut, protocolVersion);
                        break;
                    case 82:
                        packetOut.WriteString("R");
                        break;
                    case 67:
                        packetOut.WriteString("C");
                        packetOut.WritePaddedText("", 2, "Reserved");
                        break;
                    case 50:
                        // Positive start-file answer: "2" followed by zeros, 17 digits at level 3
                        // and 9 digits below it.
                        if (protocolVersion == 3)
                        {
                            packetOut.WriteString("2");
                            packetOut.WriteZeroPaddedNumber(0, 17, "");
                        }
                        else
                        {
                            packetOut.WriteString("2");
                            packetOut.WriteZeroPaddedNumber(0, 9, "");
                        }
                        break;
                    // Refusal: "3", then the reason code and Y or N from answerYes. Level 3 adds a
                    // three-digit reason length and the reason text.
                    case 51:
                        packetOut.WriteString("3");
                        packetOut.WriteString(answerReasonCode);
                        packetOut.WriteString((answerYes) ? "Y" : "N");
                        if (protocolVersion == 3)
                        {
                            packetOut.WriteZeroPaddedNumber(answerReasonText.Length, 3, "Answer Reason Length");
                            packetOut.WriteString(answerReasonText);
                        }
                        break;
                    case 53:
                        packetOut.WriteString("5");
                        packetOut.WriteZeroPaddedNumber(99, 2, "");
                        break;
                    // End-of-file answer "4" with Y or N. An unconfirmed answer sets exchangeState
                    // to 2 here, and TracePacket then sets 6 as the packet goes out; ToggleSpeaker
                    // brings it back to 2 on the next "R".
                    case 52:
                        packetOut.WriteString("4");
                        packetOut.WriteString((deliveryConfirmed) ? "Y" : "N");
                        if (!deliveryConfirmed)
                        {
                            exchangeState = 2;
                        }
                        break;
                    // End of data "T": record count and byte count, 17 digits each at level 3, and
                    // 9 and 12 digits below it.
                    case 84:
                        if (protocolVersion == 3)
                        {
                            packetOut.WriteString("T");
                            packetOut.WriteZeroPaddedNumber(recordCount, 17, "");
                            packetOut.WriteZeroPaddedNumber(bytesSent, 17, "Total Sent");
                        }
                        else
                        {
                            packetOut.WriteString("T");
                            packetOut.WriteZeroPaddedNumber(recordCount, 9, "");
                            packetOut.WriteZeroPaddedNumber(bytesSent, 12, "Total Sent");
                        }
                        break;
                    case 80:
                        packetOut.WriteString("P");
                        break;
                    case 70:
                        errorReport.WriteTo(packetOut, protocolVersion);
                        errorReport.Reset();
                        break;
                    // A receipt is signed with the slot 4 certificate only when a signed receipt
                    // was requested.
                    case 69:
                        Envelope certificate = (IsSignedReceipt()) ? GetPartnerAddress(4) : null;
                        outgoingReceipt.WriteEnvelopeRecord(packetOut, protocolVersion, certificate, s, BypassesSecurity());
                        break;
                    case 78:
                        Envelope negativeCertificate = (IsSignedReceipt()) ? GetPartnerAddress(4) : null;
                        outgoingReceipt.WriteReasonRecord(packetOut, protocolVersion, negativeCertificate, s, BypassesSecurity());
                        break;
                    case 74:
                        packetOut.WriteString("J");
                        break;
                }
                SendPacket(packetOut);
            }
            catch (Exception ex)
            {
                throw new ProtocolException(678, "Error building packet to send: " + ProtocolException.K(ex));
            }
        }

        /// <summary>
        /// Legacy levels call TZ() first; base.Lq() runs in both cases.
        /// </summary>
        private void CloseSession()
        {
            if (IsLegacyProtocol())
            {
                TZ();
            }
            base.Lq();
        }

        /// <summary>
        /// Takes over the peer's start-session values: protocol level, identity for authorisation,
        /// buffer size, reply flag and credit, plus the extended flag at level 3. A credit above
        /// 999 throws 671 before the credit is stored.
        /// </summary>
        private void HandleStartSession()
        {
            remoteExchange.ParseFrom(packet, 4);

            SetProtocolVersion(remoteExchange.GetProtocolLevelCode());

            remoteSsid = remoteExchange.GetRemoteSsid();
            remotePassword = remoteExchange.GetRemotePassword();
            localExchange.SetBufferSize(remoteExchange.GetBufferSize());
            localExchange.SetReplyFlag(remoteExchange.GetReplyFlag());
            if (remoteExchange.GetCredit() > 999)
            {
                throw new ProtocolException(671, "OFTP protocol error.");
            }
            SetCreditCount(remoteExchange.GetCredit());
            if (protocolVersion == 3)
            {
                SetSendFlag(remoteExchange.HasExtendedFlag());
            }
        }

        /// <summary>
        /// Answers the peer's "A" challenge. The two-byte length at offsets 5 and 6 gives the size
        /// of the envelope that starts at offset 7. The envelope is decrypted with the slot 1
        /// certificate and slot 10 as the extra one, and the result is returned in an "S" packet. A
        /// failure ends the session with code 12 and is reported as 671.
        /// </summary>
        private void HandleAuthentication()
        {
            int length = PacketBuffer2.MakeWord(packet[5], packet[6]);
            byte[] encrypted = StringHelper.FD(packet, 7, length);
            CmsEnvelope decryptor = new CmsEnvelope(new SmimeLogger(this), new object());
            PacketBuffer2 response;
            try
            {
                decryptor.St(encrypted);
                decryptor.g(GetPartnerAddress(1));
                decryptor.y(GetPartnerAddress(10));
                decryptor.FL("parseInternalHeaders=false");
                decryptor.f();
            }
            catch (Exception ex)
            {
                string message = "Authentication failed: " + ProtocolException.K(ex);
                SendEndSession(12, message);
                VL(671, message);
                return;
            }
            response = new PacketBuffer2(true);
            response.WriteString("S");
            response.WriteBytes(decryptor.SL());
            SendPacket(response);
        }

        /// <summary>
        /// Handles an incoming start-file header. It copies format, record size, restart position
        /// and, at level 3, security level, compression, the signed-receipt request and the
        /// description into the session, where WriteIncomingData and DecodeFile read them. It
        /// proposes a local path under downloadDirectory, asks the host through
        /// QueryHostFileAccept, and answers "3" with a reason or "2" to accept.
        /// </summary>
        private void HandleStartFile()
        {
            receivingFile = true;
            awaitingReceipt = false;
            incomingHeader.ParseRecord(packet, 4, protocolVersion);
            // The peer's originator becomes fileRoutingId and its destination becomes
            // remoteFileName, the reverse of how BuildStartFileHeader fills them when this side
            // sends.
            fileRoutingId = incomingHeader.GetOriginator();
            remoteFileName = incomingHeader.GetDestination();
            sfidFormat = incomingHeader.GetFormatCode();
            if (sfidFormat == 2 || sfidFormat == 3)
            {
                recordCount = 0;
            }
            maxRecordSize = incomingHeader.GetMaxRecordSize();
            if (protocolVersion == 3)
            {
                restartPosition = incomingHeader.GetRestartPosition();
                securityLevel = incomingHeader.GetSecurityLevel();
                compressionEnabled = (incomingHeader.GetCompressionAlgorithm() == 1);
                signedReceiptRequested = StringHelper.SQ(incomingHeader.GetSignedRequest(), "Y");
                fileDescription = incomingHeader.GetDescription();
            }
            else
            {
                restartPosition = incomingHeader.GetRestartPosition();
            }
            string expandedName = incomingHeader.ExpandTemplate(localFolder);
            // The expanded name is joined to downloadDirectory; an empty downloadDirectory leaves
            // no default path.
            localFiles[0] = (downloadDirectory.Length > 0 ? System.IO.Path.Combine(downloadDirectory, expandedName) : "");
            string defaultLocalPath = localFiles[0];
            // Computed before the host sees the path. It is true when the expanded name climbs out
            // of the template folder; for example, template "in" and name "../../x" have 0 and 2
            // parent segments.
            bool leavesDownloadDirectory = defaultLocalPath.Length > 0 && LeavesTemplateFolder(localFolder, expandedName);
            bool[] accept = new bool[] { true };
            bool[] overwrite = new bool[] { overwriteFiles };
            int[] errorCode = new int[1];
            string[] errorText = new string[] { "" };

            QueryHostFileAccept(incomingHeader.GetFileName(), incomingHeader.GetFormattedTimestamp(host.we()), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), accept, localFiles, overwrite, errorCode, errorText);
            // Signed-receipt hashing for the incoming file starts here, before the host's decision
            // is applied.
            if (IsSignedReceipt() && !BypassesSecurity())
            {
                incomingHeader.StartCrypto();
            }

            overwriteFiles = overwrite[0];
            answerReasonCode = "";
            // The checks run in order and the first reason found wins. First comes a host refusal
            // with its code and text, the text filled from the code when empty. Next, a download
            // stream just blanks the local path and accepts. Then a default path that leaves the
            // folder gets "01", and an existing file without overwrite gets "13".
            if (!accept[0])
            {
                answerReasonCode = Uid.C(errorCode[0]);
                answerReasonText = errorText[0];
                if (answerReasonText == null || answerReasonText.Length == 0)
                {
                    answerReasonText = Uid.d(answerReasonCode);
                }
            }
            else if (downloadStream != null)
            {
                localFiles[0] = "";
            }
            else if (leavesDownloadDirectory && string.Equals(localFiles[0], defaultLocalPath, StringComparison.Ordinal))
            {
                // This applies only when the host kept the default path; a path the host
                // substituted is used as given.
                answerReasonCode = "01";
                answerReasonText = Uid.d(answerReasonCode);
            }
            else if (!overwrite[0] && (new SchemaPath(localFiles[0])).N())
            {
                answerReasonCode = "13";
                answerReasonText = "File exists and overwrite is set to false.";
            }

            if (answerReasonCode.Length > 0)
            {
                SendCommand(51);
                return;
            }

            // Accepted: the host is told the file starts, the credit counter restarts, and "2" is
            // sent.
            NotifyHostFileStart(0, localFiles, incomingHeader.GetFileName(), incomingHeader.GetFormattedTimestamp(host.we()), incomingHeader.GetDestination(), incomingHeader.GetOriginator());

            receivedRecords = 0;
            SendCommand(50);
        }

        /// <summary>
        /// True when the expanded name escapes the template. A null name never does. A rooted name
        /// does when the template is not rooted. Otherwise it does when it has more ".." segments
        /// than the template.
        /// </summary>
        private static bool LeavesTemplateFolder(string template, string expanded)
        {
            if (expanded == null)
            {
                return false;
            }
            if (System.IO.Path.IsPathRooted(expanded) && !System.IO.Path.IsPathRooted(template ?? ""))
            {
                return true;
            }
            return CountParentSegments(expanded) > CountParentSegments(template);
        }

        /// <summary>
        /// Counts ".." segments after splitting on both kinds of slash and trimming spaces. "a/ ..
        /// \b/.." gives 2, and a null or empty path gives 0.
        /// </summary>
        private static int CountParentSegments(string path)
        {
            int count = 0;
            if (string.IsNullOrEmpty(path))
            {
                return count;
            }
            foreach (string segment in path.Split('/', '\\'))
            {
                if (segment.Trim() == "..")
                {
                    count++;
                }
            }
            return count;
        }

        private void HandleStartFilePositive()
        {
            StringHelper.Mh(packet, 5, (packet.Length - 5));
        }

        /// <summary>
        /// Decodes a "3" refusal and, once its fields parse, throws ProtocolException 671. The
        /// two-digit code sits at offset 5 and the retry flag at offset 7. At level 3, a non-empty
        /// reason (three-digit length at 8, text at 11) gives the message "code: text". Otherwise
        /// Uid.f(code) is used, and code 13 gets its own wording.
        /// </summary>
        private void HandleStartFileNegative()
        {
            int code = int.Parse(StringHelper.Mh(packet, 5, 2));

            if (StringHelper.SQ(StringHelper.Mh(packet, 7, 1), "y"))
            {
                retryRequested = true;
            }
            if (protocolVersion == 3)
            {
                int reasonLength = int.Parse(StringHelper.Mh(packet, 8, 3));
                if (reasonLength > 0)
                {
                    string reason = (reasonLength > 0) ? StringHelper.Mh(packet, 11, reasonLength) : "";
                    throw new ProtocolException(671, code + ": " + reason);
                }
            }
            string message = Uid.f(code);
            if (code == 13)
            {
                message = "File exists and overwrite is set to false.";
            }
            throw new ProtocolException(671, message);
        }

        /// <summary>
        /// A "Y" answer, or host.ww() being true, hands the turn over with "R". Any other answer
        /// sets exchangeState back to 2 and leaves the turn unchanged.
        /// </summary>
        private void HandleEndFileAnswer()
        {
            string answer = StringHelper.Mh(packet, 5, 1);
            bool forced = (host != null && host.ww());
            if (answer.Equals("Y") | forced)
            {
                SendCommand(82);
            }
            else
            {
                exchangeState = 2;
            }
        }

        /// <summary>
        /// Processes a positive receipt. The record's destination and originator become
        /// remoteFileName and fileRoutingId, and the host is told with direction 0. Unless security
        /// is bypassed, a non-empty hash is compared with the receipt payload (a mismatch is
        /// reported as 682), and the signature is checked against receiptVerificationCertificate (a
        /// failure is reported as 683). Both checks only report; HandlePacket still answers "P".
        /// </summary>
        private void HandleEndToEndResponse()
        {
            incomingReceipt.ParseHeader(packet, 4, protocolVersion);

            SetRemoteFileName(incomingReceipt.GetDestination());
            SetFileRoutingId(incomingReceipt.GetOriginator());

            string[] hashes = new string[] { incomingReceipt.GetPayloadText() };
            NotifyHostReceipt(incomingReceipt.GetFileName(), incomingReceipt.FormatTimestamp(host.we()), incomingReceipt.GetDestination(), incomingReceipt.GetOriginator(), incomingReceipt.GetCreator(), incomingReceipt.GetReasonCode(), incomingReceipt.GetReasonText(), hashes, incomingReceipt.GetSecondaryPayloadText(), 0);
            byte[] expectedHash = StringHelper.l(hashes[0]);
            byte[] signature = incomingReceipt.GetSecondaryPayload();
            if (expectedHash.Length != 0 && !BypassesSecurity())
            {
                if (!ByteBuffer.Q(expectedHash, incomingReceipt.GetPayload()))
                {
                    VL(682, "Invalid hash.");
                }
                try
                {
                    CmsEnvelope verifier = new CmsEnvelope(new SmimeLogger(this), new object());
                    verifier.Sh(false);
                    verifier.St(signature);
                    verifier.f(receiptVerificationCertificate);
                    verifier.FL("parseInternalHeaders=false");
                    verifier.g();
                }
                catch (Exception ex)
                {
                    VL(683, ProtocolException.K(ex));
                }
            }
        }

        /// <summary>
        /// Same handling as the positive receipt, but the record is parsed with ParseRecord. Unless
        /// security is bypassed, the receipt's reason is finally reported as 671 through Uid.A.
        /// </summary>
        private void HandleNegativeEndResponse()
        {
            incomingReceipt.ParseRecord(packet, 4, protocolVersion);

            SetRemoteFileName(incomingReceipt.GetDestination());
            SetFileRoutingId(incomingReceipt.GetOriginator());

            string[] hashes = new string[] { incomingReceipt.GetPayloadText() };
            NotifyHostReceipt(incomingReceipt.GetFileName(), incomingReceipt.FormatTimestamp(host.we()), incomingReceipt.GetDestination(), incomingReceipt.GetOriginator(), incomingReceipt.GetCreator(), incomingReceipt.GetReasonCode(), incomingReceipt.GetReasonText(), hashes, incomingReceipt.GetSecondaryPayloadText(), 0);
            byte[] expectedHash = StringHelper.l(hashes[0]);
            byte[] signature = incomingReceipt.GetSecondaryPayload();
            if (expectedHash.Length != 0 && !BypassesSecurity())
            {
                if (!ByteBuffer.Q(expectedHash, incomingReceipt.GetPayload()))
                {
                    VL(682, "Invalid hash.");
                }
                try
                {
                    CmsEnvelope verifier = new CmsEnvelope(new SmimeLogger(this), new object());
                    verifier.Sh(false);
                    verifier.St(signature);
                    verifier.f(receiptVerificationCertificate);
                    verifier.FL("parseInternalHeaders=false");
                    verifier.g();
                }
                catch (Exception ex)
                {
                    VL(683, ProtocolException.K(ex));
                }
            }
            if (!BypassesSecurity())
            {
                string message = Uid.A(incomingReceipt.GetReasonCode());
                VL(671, message);
            }
        }

        /// <summary>
        /// Turns the peer's two-digit end-session code at offset 5 into a message and, at level 3,
        /// appends the reason text in parentheses. Code 3 is reported as 675, 4 as 677, 9 as 201,
        /// and the other known codes as 671. Unknown codes are not reported, and transferActive is
        /// cleared in every case.
        /// </summary>
        private void HandleEndSession()
        {
            int code = int.Parse(StringHelper.Mh(packet, 5, 2));

            string message = "";
            switch (code)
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
            // packet.Length above 10 ensures the three length digits at offset 7 exist before they
            // are parsed.
            if (protocolVersion == 3 && packet.Length > 10)
            {
                int reasonLength = int.Parse(StringHelper.Mh(packet, 7, 3));
                string reason = StringHelper.Mh(packet, 10, reasonLength);
                if (reason.Length > 0)
                {
                    message += " (" + reason + ")";
                }
            }
            switch (code)
            {
                case 1:
                    VL(671, message);
                    break;
                case 2:
                    VL(671, message);
                    break;
                case 3:
                    VL(675, message);
                    break;
                case 4:
                    VL(677, message);
                    break;
                case 5:
                    VL(671, message);
                    break;
                case 6:
                    VL(671, message);
                    break;
                case 7:
                    VL(671, message);
                    break;
                case 8:
                    VL(671, message);
                    break;
                case 9:
                    VL(201, message);
                    break;
                case 10:
                    VL(671, message);
                    break;
                case 11:
                    VL(671, message);
                    break;
                case 12:
                    VL(671, message);
                    break;
                case 99:
                    VL(671, message);
                    break;
            }
            transferActive = false;
        }

        /// <summary>
        /// Reports a negative end-file answer as 671 with an "[EFNA:code] " prefix; for example,
        /// code 4 gives "[EFNA:4] " followed by Uid.P(4).
        /// </summary>
        private void HandleEndFileNegative()
        {
            int code = int.Parse(StringHelper.Mh(packet, 5, 2));
            string message = "[EFNA:" + code + "] ";

            message += Uid.P(code);

            if (protocolVersion == 3 && packet.Length > 10)
            {
                int reasonLength = int.Parse(StringHelper.Mh(packet, 7, 3));
                string reason = StringHelper.Mh(packet, 10, reasonLength);
                if (reason.Length > 0)
                {
                    message += " (" + reason + ")";
                }
            }
            VL(671, message);
            transferActive = false;
        }

        /// <summary>
        /// Keeps the low six bits of a header byte, so 168 gives 40, undoing BuildSubrecordHeader.
        /// </summary>
        private static int GetSubrecordLength(byte[] subrecordHeader)
        {
            return (byte)((short)(subrecordHeader[0] & 0xFF) & 0x3F);
        }

        /// <summary>
        /// Writes the subrecords of one "D" packet. Starting at offset 5, each header byte gives a
        /// length, and that many bytes are fed to the signed-receipt hash and written through
        /// WriteIncomingData. Each packet counts once toward the credit. When the count reaches the
        /// credit count, a "C" packet grants more and the count restarts.
        /// </summary>
        private void HandleData()
        {
            // Without a file under way, the packet ends the previous file through HandleEndFile,
            // unless a receipt is already pending, and nothing is written.
            if (!receivingFile)
            {
                if (!awaitingReceipt)
                {
                    HandleEndFile();
                }
                return;
            }

            // Before the first write, an existing local file without overwrite permission is error
            // 681; a download stream skips this check.
            if (outputStream == null && downloadStream == null && outputStream == null && !overwriteFiles && (
                localFiles[0].Length > 0) && (new SchemaPath(localFiles[0])).N())
            {
                throw new ProtocolException(681, "Local file exists and overwrite is set to false.");
            }

            receivedRecords++;
            int position = 5;
            while (position < packet.Length)
            {
                if (!receivingFile)
                {
                    if (!awaitingReceipt)
                    {
                        HandleEndFile();
                    }
                    return;
                }

                int length = GetSubrecordLength(StringHelper.FD(packet, position, 1));
                position++;
                if (IsSignedReceipt())
                {
                    if (!BypassesSecurity())
                    {
                        incomingHeader.FeedCrypto(StringHelper.FD(packet, position, length));
                    }
                }
                WriteIncomingData(packet, position, length);
                position += length;
                // Formats 2 and 3 count one record per subrecord, and only for plain content;
                // enveloped content is not counted here.
                if ((!IsSecured()) && (!IsCompressed()))
                {
                    switch (sfidFormat)
                    {
                        case 3:
                            recordCount++;
                            break;
                        case 2:
                            recordCount++;
                            break;
                    }
                }
            }
            if (ReportsPerPacket())
            {
                NotifyHostProgress(0, localFiles[0], incomingHeader.GetFileName(), incomingHeader.GetFormattedTimestamp(host.we()), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), bytesReceived, Buffers.Empty2);
            }

            // With a credit of 5, for example, the fifth packet triggers the "C" packet and
            // receivedRecords goes back to 0.
            if (receivedRecords >= GetCreditCount())
            {
                try
                {
                    PacketBuffer2 credit = new PacketBuffer2(true);
                    credit.WriteString("C");
                    credit.WritePaddedText("", 2, "Reserved");
                    SendPacket(credit);
                    receivedRecords = 0;
                }
                catch (Exception ex)
                {
                    throw new ProtocolException(678, "Error sending packet: " + ProtocolException.K(ex));
                }
            }
        }

        /// <summary>
        /// Closes a received file and finishes its processing before reporting it. The
        /// signed-receipt hash is finished first, then the output is closed, and a secured or
        /// compressed file is decoded from tempFilePath into localFiles[0]. The host then sees the
        /// end with a confirm flag it can clear, which is kept in deliveryConfirmed for the "4"
        /// answer. awaitingReceipt is set so that the next "R" sends the receipt.
        /// </summary>
        private void HandleEndFile()
        {
            if (IsSignedReceipt())
            {
                if (!BypassesSecurity())
                {
                    incomingHeader.FinishCrypto();
                }
            }

            try
            {
                if (outputStream != null)
                {
                    outputStream.hV();
                }
                else if (downloadStream != null && cfn)
                {
                    downloadStream.hV();
                }
                outputStream = null;
                if (tempFilePath.Length > 0)
                {
                    DecodeFile(localFiles[0], tempFilePath);
                }
            }
            catch (Exception ex)
            {
                VL(679, "Error closing file: " + ProtocolException.K(ex));
                throw new ProtocolException(679, "Error closing file: " + ProtocolException.K(ex));
            }
            deliveryConfirmed = true;
            bool[] confirmed = new bool[] { deliveryConfirmed };
            NotifyHostFileEnd(0, localFiles[0], incomingHeader.GetFileName(), incomingHeader.GetFormattedTimestamp(host.we()), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), outgoingReceipt.GetReasonCode(), outgoingReceipt.GetReasonText(), bytesReceived, incomingHeader.GetContentText(), confirmed);
            deliveryConfirmed = confirmed[0];
            // The completion callback runs only when the file name is recognised and the header's
            // destination equals our own identity in localExchange.
            if (incomingHeader.IsKnownFileName() && incomingHeader.GetDestination().Equals(localExchange.GetRemoteSsid()))
            {
                NotifyHostCompleted(localFiles[0], incomingHeader.GetFileNameCode());
            }
            awaitingReceipt = true;
            transferActive = false;
            CollectionHelper.W(s);
        }

        /// <summary>
        /// Undoes the sender's processing in reverse order: decrypt, decompress, then verify. Each
        /// stage writes a new intermediate file named from targetPath through Uid.N, and sourcePath
        /// then points to it. The first stage that fails stores its receipt reason (33, 32 or 31)
        /// unless one is already set, reports it, and skips the rest. On success, secured or
        /// compressed content is moved onto targetPath, after clearing it when overwriteFiles is
        /// true; a failed move throws 679.
        /// </summary>
        private string DecodeFile(string targetPath, string sourcePath)
        {
            FileInputStream input = null;
            FileOutputStream output = null;
            bool failed = false;
            string decryptedPath = "";
            string verifiedPath = "";
            string decompressedPath = "";
            try
            {
                if (IsEncrypted())
                {
                    try
                    {
                        decryptedPath = Uid.N(tempPath, targetPath + ".decrypted", s);
                        CmsEnvelope decryptor = new CmsEnvelope(new SmimeLogger(this), new object());
                        decryptor.g(GetPartnerAddress(2));
                        decryptor.y(GetPartnerAddress(10));
                        decryptor.FL("parseInternalHeaders=false");
                        decryptor.Sq(sourcePath);
                        decryptor.Sn(decryptedPath);
                        decryptor.f();
                        (new SchemaPath(sourcePath)).v();
                        sourcePath = decryptedPath;
                    }
                    catch (Exception ex)
                    {
                        outgoingReceipt.SetReasonCodeIfEmpty(33);
                        outgoingReceipt.SetReasonTextIfEmpty(Uid.A(33));
                        VL(671, "33:" + Uid.A(33) + " (" + ProtocolException.K(ex) + ")");
                        failed = true;
                    }
                    finally
                    {
                        // When the stage failed, sourcePath still names its input, and the
                        // unfinished intermediate path is passed to Uid.E.
                        if (!sourcePath.Equals(decryptedPath))
                        {
                            Uid.E(decryptedPath);
                        }
                    }
                }
                if (!failed)
                {
                    if (IsCompressed())
                    {
                        try
                        {
                            decompressedPath = Uid.N(tempPath, targetPath + ".decompressed", s);
                            input = new FileInputStream(sourcePath);
                            output = new FileOutputStream(decompressedPath);
                            ChunkSink decompressor = new ChunkSink((ICmsContext)null, s, output);
                            decompressor.Je(eD());
                            decompressor.o(false);
                            decompressor.SS(false);
                            decompressor.i(false);
                            decompressor.u("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);
                            input.hV();
                            input = null;
                            output.hV();
                            output = null;
                            (new SchemaPath(sourcePath)).v();
                            sourcePath = decompressedPath;
                        }
                        catch (Exception ex)
                        {
                            outgoingReceipt.SetReasonCodeIfEmpty(32);
                            outgoingReceipt.SetReasonTextIfEmpty(Uid.A(32));
                            VL(671, "32:" + Uid.A(32) + " (" + ProtocolException.K(ex) + ")");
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
                                catch (System.IO.IOException) { }
                            }
                            if (output != null)
                            {
                                try
                                {
                                    output.hV();
                                    output = null;
                                }
                                catch (System.IO.IOException) { }
                            }
                            if (!sourcePath.Equals(decompressedPath))
                            {
                                Uid.E(decompressedPath);
                            }
                        }
                    }
                }
                if (!failed)
                {
                    if (IsSigned())
                    {
                        try
                        {
                            verifiedPath = Uid.N(tempPath, targetPath + ".verified", s);
                            input = new FileInputStream(sourcePath);
                            output = new FileOutputStream(verifiedPath);
                            CmsEnvelope verifier = new CmsEnvelope(new SmimeLogger(this), new object());
                            if (verificationCertificate2 != null)
                            {
                                verifier.B().Add(verificationCertificate2);
                            }
                            if (verificationCertificate != null)
                            {
                                verifier.B().Add(verificationCertificate);
                            }
                            verifier.u(input);
                            verifier.K(output);
                            verifier.FL("parseInternalHeaders=false");
                            verifier.g();
                            input.hV();
                            input = null;
                            output.hV();
                            output = null;
                            (new SchemaPath(sourcePath)).v();
                            sourcePath = verifiedPath;
                        }
                        catch (Exception ex)
                        {
                            outgoingReceipt.SetReasonCodeIfEmpty(31);
                            outgoingReceipt.SetReasonTextIfEmpty(Uid.A(31));
                            VL(671, "31:" + Uid.A(31) + " (" + ProtocolException.K(ex) + ")");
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
                                catch (System.IO.IOException) { }
                            }
                            if (output != null)
                            {
                                try
                                {
                                    output.hV();
                                    output = null;
                                }
                                catch (System.IO.IOException) { }
                            }
                            if (!sourcePath.Equals(verifiedPath))
                            {
                                Uid.E(verifiedPath);
                            }
                        }
                    }
                }
                // Plain content was written straight to the target, so there is nothing to move.
                // After a failure, the partial result goes to SchemaPath.v() only when host.wx()
                // is true.
                if (IsSecured() || IsCompressed())
                {
                    if (failed)
                    {
                        if (host.wx())
                        {
                            (new SchemaPath(sourcePath)).v();
                        }
                    }
                    else
                    {
                        if (overwriteFiles)
                        {
                            (new SchemaPath(targetPath)).v();
                        }
                        if (!CollectionHelper.B(sourcePath, targetPath))
                        {
                            VL(679, "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + targetPath + "'.");
                            throw new ProtocolException(679, "Error processing file: Failed to move the result file from '" + sourcePath + "' to '" + targetPath + "'.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VL(679, "Error processing file: " + ProtocolException.K(ex));
                throw new ProtocolException(679, "Error processing file: " + ProtocolException.K(ex));
            }
            return targetPath;
        }

        /// <summary>
        /// Opens the destination on the first write of a file, then appends each subrecord. With a
        /// download stream, data goes through a ChunkSink whose o, C and SS settings follow
        /// IsEncrypted, IsCompressed and IsSigned unless security is bypassed. Otherwise a local
        /// file is opened, and secured or compressed content goes to a ".tmp" intermediate under
        /// tempPath for HandleEndFile to decode. bytesReceived restarts at 0 only when a local file
        /// is opened.
        /// </summary>
        private void WriteIncomingData(byte[] data, int offset, int count)
        {
            try
            {
                if (outputStream == null && downloadStream != null)
                {
                    ChunkSink sink = new ChunkSink(new SmimeLogger(this), s, downloadStream);
                    sink.Je(eD());
                    sink.o(!BypassesSecurity() && IsEncrypted());
                    sink.C(!BypassesSecurity() && IsCompressed());
                    sink.SS(!BypassesSecurity() && IsSigned());
                    sink.g(GetPartnerAddress(2));
                    sink.W(GetPartnerAddress(10));
                    if (verificationCertificate2 != null)
                    {
                        sink.Sh(verificationCertificate2);
                    }
                    if (verificationCertificate != null)
                    {
                        sink.Sh(verificationCertificate);
                    }
                    sink.i(false);
                    outputStream = new ByteSinkStream(sink, cfn);
                }
                if (outputStream == null && localFiles[0].Length > 0)
                {
                    bytesReceived = 0;
                    string path = localFiles[0];
                    if (IsSecured() || IsCompressed())
                    {
                        if (!BypassesSecurity())
                        {
                            path = Uid.N(tempPath, path + ".tmp", s);
                            tempFilePath = path;
                        }
                        else
                        {
                            tempFilePath = "";
                        }
                    }
                    else
                    {
                        tempFilePath = "";
                    }

                    outputStream = new FileOutputStream(path);

                }
                bytesReceived += count;
                string[] paths = new string[] { (!tempFilePath.Equals("")) ? tempFilePath : localFiles[0] };

                // Progress for each subrecord carries that subrecord's bytes. It is skipped when
                // the host asked for one report per packet.
                if (!ReportsPerPacket())
                {
                    NotifyHostProgress(0, paths[0], incomingHeader.GetFileName(), incomingHeader.GetFormattedTimestamp(host.we()), incomingHeader.GetDestination(), incomingHeader.GetOriginator(), bytesReceived, StringHelper.FD(data, offset, count));
                }

                if (outputStream != null)
                {
                    outputStream.rL(data, offset, count);
                }
            }
            catch (Exception ex)
            {
                VL(679, "Error writing data to file: " + ProtocolException.K(ex));
                throw new ProtocolException(679, "Error writing data to file: " + ProtocolException.K(ex));
            }

        }

        /// <summary>
        /// Runs for every packet, incoming before it is handled and outgoing as it is sent. It
        /// moves exchangeState by command, reports refusals and negative answers as 687, passes the
        /// packet to the host and the log, and flips the speaker on "R". Only our own outgoing
        /// start-session packet sets state 2; an incoming one leaves the state alone.
        /// </summary>
        private void TracePacket(int direction, byte[] data)
        {
            int command = data[4];
            bool incoming = (direction == 0);
            switch (command)
            {
                case 73:
                    exchangeState = 1;
                    break;
                case 88:
                    if (!incoming)
                    {
                        exchangeState = 2;
                    }
                    break;
                case 72:
                    exchangeState = 3;
                    break;
                case 50:
                    exchangeState = 4;
                    break;
                case 51:
                    exchangeState = 9;
                    VL(687, "File was not accepted by the destination.");
                    break;
                case 84:
                    exchangeState = 5;
                    break;
                case 52:
                    exchangeState = 6;
                    break;
                case 53:
                    exchangeState = 6;
                    VL(687, "File was not successfully received by the destination.");
                    break;
                case 70:
                    exchangeState = 8;
                    break;
                case 69:
                    exchangeState = 7;
                    break;
                case 78:
                    exchangeState = 7;
                    if (incoming)
                    {
                        VL(687, "The file was not processed successfully by the destination.");
                    }
                    break;
            }

            // These reassignments change only the local reference used for reporting.
            // Start-session packets go through OftpSession2.MaskRecordBytes when host.LT() is
            // true, and all packets go through OftpSession2.CompressBytes when host.ws() is true.
            if (host.LT() && command == 88)
            {
                data = OftpSession2.MaskRecordBytes(data);
            }

            if (host != null && host.ws())
            {
                data = OftpSession2.CompressBytes(data);
            }

            string description = Uid.H(command);
            NotifyHostPacket(direction, data, command, description);

            if (host != null)
            {
                // A log level of 1 or more logs the direction, command and description; 3 or more
                // also logs a dump of the CompressBytes output.
                if (host.ew() >= 1)
                {
                    LogMessage(1, ((direction == 0) ? "Incoming [" : "Outgoing [") + command + "] " + description, "OFTP");
                }
            }

            if (host != null)
            {
                if (host.ew() >= 3)
                {
                    string dump = (host != null && host.ws()) ? StringHelper.Wj(data) : StringHelper.Wj(OftpSession2.CompressBytes(data));
                    LogMessage(1, dump, "OFTP");
                }
            }

            // The toggle runs last, so the state changes above are already in place when
            // ToggleSpeaker tests exchangeState.
            if (command == 82)
            {
                ToggleSpeaker();
            }
        }

        /// <summary>
        /// This and the following methods forward to host callbacks, passing bti first. Array
        /// parameters are filled in by the host and read back by the caller; direction is 0 for
        /// incoming and 1 for outgoing.
        /// </summary>
        public void NotifyHostStateChanged()
        {
            host.cq(bti);
        }

        public void QueryHostAuthorization(string ssid, string password, int version, int[] versionOut, bool[] accept, int[] errorCode, string[] errorText)
        {
            host.i(bti, ssid, password, version, versionOut, accept, errorCode, errorText);
        }

        public void QueryHostFileAccept(string fileName, string timestamp, string destination, string originator, bool[] accept, string[] localPaths, bool[] overwrite, int[] errorCode, string[] errorText)
        {
            host.I(bti, fileName, timestamp, destination, originator, accept, localPaths, overwrite, errorCode, errorText);
        }

        public void NotifyHostPacket(int direction, byte[] data, int command, string description)
        {
            host.S(bti, direction, data, command, description);
        }

        public override void LogMessage(int level, string message, string category)
        {
            host.R(bti, level, message, category);
        }

        public void NotifyHostFileStart(int direction, string[] localPaths, string fileName, string timestamp, string destination, string originator)
        {
            host.S(bti, direction, localPaths, fileName, timestamp, destination, originator);
        }

        public void NotifyHostProgress(int direction, string localPath, string fileName, string timestamp, string destination, string originator, long bytes, byte[] data)
        {
            host.s(bti, direction, localPath, fileName, timestamp, destination, originator, bytes, data);
        }

        public void NotifyHostFileEnd(int direction, string localPath, string fileName, string timestamp, string destination, string originator, int reasonCode, string reasonText, long bytes, string content, bool[] confirm)
        {
            host.r(bti, direction, localPath, fileName, timestamp, destination, originator, reasonCode, reasonText, bytes, content, confirm);
        }

        public void NotifyHostReceipt(string fileName, string timestamp, string destination, string originator, string creator, int reasonCode, string reasonText, string[] hashes, string signature, int direction)
        {
            host.I(bti, fileName, timestamp, destination, originator, creator, reasonCode, reasonText, hashes, signature, direction);
        }

        public void NotifyHostCompleted(string localPath, int fileNameCode)
        {
            host.A(bti, localPath, fileNameCode);
        }
    }
}
