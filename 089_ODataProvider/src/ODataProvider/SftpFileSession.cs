/*
 * Runs an SFTP client session over an SSH channel. RunAction dispatches numbered actions such as
 * connect, list, download, upload, rename and mkdir, and lets only one run at a time through
 * currentAction and the lock object s. SendPacket stamps each request with its length and a fresh
 * request id. ReceiveResponse checks each reply against the oldest packet that OnChannelData has
 * reassembled into incomingPackets. Transfers run either serially or pipelined; in the pipelined
 * form each FileTransfer steps through numbered states kept in its ggi object. Queued name pairs
 * feed multi-file transfers, events go to the optional listener, and useSftpChannel routes several
 * calls to an SftpChannel instead.
 */
namespace ODataProvider {
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Globalization;
    
    
    /// <summary>
    /// Also implements IFileTransferHandler; the members at the end mostly forward those callbacks
    /// to the same listener methods this session uses for its own events, and the rest are empty.
    /// </summary>
    internal sealed class SftpFileSession : SshClient, IFileTransferHandler {
        /// <summary>
        /// Set during action 1 to the smaller of protocolVersion and the version the server
        /// reports. Many packet layouts depend on it: above 3 the server's extension pairs are
        /// scanned, at 4 or more attribute flags are added to stat requests, above 2 status text is
        /// read from status packets, and at exactly 1 rename is refused.
        /// </summary>
        public int NegotiatedVersion;
        
        /// <summary>
        /// Version offered in the init packet. It is changed by the ProtocolVersion option, handed
        /// to a new SftpChannel in EnsureChannel, and only caps NegotiatedVersion; it never raises
        /// it.
        /// </summary>
        private int protocolVersion =
                3;
        
        /// <summary>
        /// Only 0 or 1 is accepted by SetTransferMode. When it is 1 and PacketFactory.y(localEol,
        /// serverEol) is true, downloaded data is converted from serverEol to localEol and uploaded
        /// data the other way.
        /// </summary>
        private int transferMode =
                0;
        
        /// <summary>
        /// Set by SendPacket while one packet is being written to the channel; other callers loop
        /// on ha() until it is cleared, so packets are never interleaved on the channel.
        /// </summary>
        private bool sending =
                false;
        
        /// <summary>
        /// When true, action 1 and action 11 canonicalize the working directory through RealPath.
        /// The DisableRealPath option stores the inverse of its value here.
        /// </summary>
        private bool resolveRealPath =
                true;
        
        /// <summary>
        /// Working directory on the server. Relative names are joined onto it with PacketFactory.f,
        /// and ListDirectory refuses to run while it is null or empty.
        /// </summary>
        private string remotePath =
                "";
        
        /// <summary>
        /// Raised while SendAndReceive or ReceiveResponse is waiting for a reply, and lowered again
        /// in their finally blocks.
        /// </summary>
        private bool waitingForResponse =
                false;
        
        /// <summary>
        /// Remote file targeted by transfers, renames and attribute actions. ListDirectory also
        /// uses it as the include mask for entry names.
        /// </summary>
        private string remoteFile =
                "";
        
        /// <summary>
        /// Path argument for the path actions (6, 7, 9, 10, 11 and 14). The finally block of
        /// RunAction clears it after every action other than 1, so it must be set again before each
        /// call.
        /// </summary>
        private string requestedPath =
                "";
        
        /// <summary>
        /// Local file read for uploads, written for downloads, and hashed by CheckFileHash.
        /// </summary>
        private string localFile =
                "";
        
        /// <summary>
        /// Set once by Interrupt and cleared when RunAction starts a new action. CheckInterrupt
        /// throws on it, and the pipelined transfer loops use it to wind open transfers down
        /// instead of throwing.
        /// </summary>
        private bool interrupted =
                false;
        
        /// <summary>
        /// Code of the most recent status packet. SendAndReceive resets it to 0 before every
        /// request, so RealPath, ReadLink and FileExists can read it right after a call to see
        /// which accepted status arrived.
        /// </summary>
        private int lastStatusCode =
                0;
        
        /// <summary>
        /// Case flag passed to TextMatcher.N when ListDirectory compares entry names with the
        /// include and exclude masks.
        /// </summary>
        private bool ignoreFileMaskCasing =
                true;
        
        /// <summary>
        /// Request id taken from the latest reply that was not a version packet; ReceiveResponse
        /// compares it with the id it was told to expect.
        /// </summary>
        private int lastResponseId =
                0;
        
        /// <summary>
        /// Number of the action RunAction is running, with 0 meaning idle. Any other value makes a
        /// new RunAction call fail with 143. OpenTransfer and PacketFactory.R also read it to
        /// choose how a file is opened (3, 4 or 5), which is why CopyRemoteData sets it
        /// temporarily.
        /// </summary>
        private int currentAction =
                0;
        
        /// <summary>
        /// Session channel opened by action 1. SendPacket writes packets through P, transfers size
        /// their reads with N(), and ReceiveResponse loops on xy() before it returns a reply.
        /// </summary>
        private SshChannel channel;
        
        /// <summary>
        /// Offset passed when the single (non-queued) transfer is opened. Each transfer method
        /// resets it to 0 once that transfer is set up, so a later call starts from 0 unless it is
        /// set again.
        /// </summary>
        private long startByte =
                0L;
        
        /// <summary>
        /// Copied into each transfer's i field. When it is above 0, downloads trim the data that
        /// would pass it and then stop.
        /// </summary>
        private long transferLimit =
                0L;
        
        /// <summary>
        /// Data size requested per read and buffer size per write, always kept in 4096..131072 by
        /// SetMaxDataSize.
        /// </summary>
        private int maxDataSize =
                0;
        
        /// <summary>
        /// Filled by the GetSpaceInfo option, either from QuerySpaceInfo or from sftpChannel, and
        /// set to 0 when the query fails.
        /// </summary>
        private long freeSpace =
                0L;
        
        private long totalSpace =
                0L;
        
        /// <summary>
        /// Complete incoming packets in arrival order. OnChannelData appends them through
        /// PacketFactory.B and ReceiveResponse always takes index 0, so replies are consumed
        /// strictly first in, first out.
        /// </summary>
        private ObjectList2 incomingPackets =
                new ODataProvider.ObjectList2();
        
        /// <summary>
        /// Collects the 4-byte length prefix of an incoming packet, which may arrive split across
        /// several OnChannelData calls; ResetFields allocates it.
        /// </summary>
        private byte[] lengthBuffer;
        
        private int lengthBytesRead =
                0;
        
        /// <summary>
        /// Body length of the packet being reassembled, taken from lengthBuffer once all four
        /// prefix bytes are in.
        /// </summary>
        private int packetLength =
                0;
        
        /// <summary>
        /// When set, the single download writes into this sink instead of opening localFile;
        /// ResetFields closes it and ignores IOException.
        /// </summary>
        private ByteSink downloadStream;
        
        /// <summary>
        /// When set, the single upload reads from this sink instead of localFile, after skipping
        /// startByte bytes with ea.
        /// </summary>
        private ByteSink uploadStream;
        
        /// <summary>
        /// Reassembly buffer for packet bodies. SetMaxDataSize reallocates it and OnChannelData
        /// grows it when a packet does not fit.
        /// </summary>
        private byte[] packetBuffer;
        
        private int packetBytesRead =
                0;
        
        /// <summary>
        /// 0 while length bytes are being read; any other value while the body is being copied.
        /// </summary>
        private int readState =
                0;
        
        /// <summary>
        /// Last request id assigned by SendPacket. It is incremented before use, so the first
        /// request after a reset gets id 1, and callers read it right after sending to learn their
        /// own id.
        /// </summary>
        private int requestId =
                0;
        
        /// <summary>
        /// Handle of the directory opened by OpenDirectory. CloseDirectory sets it back to
        /// Buffers.Empty2, which CloseHandle treats as nothing to close.
        /// </summary>
        private byte[] directoryHandle =
                Buffers.Empty2;
        
        /// <summary>
        /// Attributes applied by action 12 and refreshed by actions 12 and 13. SetRemoteFile and a
        /// change of GetSymLinkAttrs clear it, so action 12 must be preceded by a fresh value.
        /// </summary>
        private FileAttributes2 fileAttributes;
        
        private string fileTimeFormat =
                "";
        
        /// <summary>
        /// Entries kept by ListDirectory through AddDirectoryEntry; cleared at the start of each
        /// listing and by action 11.
        /// </summary>
        private ObjectList2 directoryEntries =
                new ODataProvider.ObjectList2();
        
        private bool allowResume =
                false;
        
        /// <summary>
        /// Passed to every PacketFactory path helper (H, f, R) and to SftpChannel, so joining and
        /// root detection follow the same rule throughout.
        /// </summary>
        private bool allowBackslashInName =
                false;
        
        /// <summary>
        /// Chooses the pipelined transfer methods (true) or the serial ones (false) for actions 3,
        /// 4 and 5.
        /// </summary>
        private bool asyncTransfer =
                true;
        
        private bool preserveFileTime =
                false;
        
        /// <summary>
        /// Passed to each pipelined transfer through ggi.v before its first request.
        /// </summary>
        private int maxOutstandingPackets =
                8;
        
        /// <summary>
        /// Receives every event when the parent or callback target implements ITransferListener;
        /// all notify methods do nothing while it is null.
        /// </summary>
        private ITransferListener listener;
        
        /// <summary>
        /// Server line ending as bytes. Action 1 replaces it with the value of a "newline"
        /// extension when NegotiatedVersion is above 3.
        /// </summary>
        private byte[] serverEol =
                Buffers.h;
        
        private byte[] localEol =
                Buffers.D;
        
        /// <summary>
        /// When true, an upload whose source returns no data is not closed while
        /// transfer.sj().t(DateFormatter.m()) stays positive; that value is re-armed with
        /// realTimeUploadAgeLimit after each write. Percent figures become -1 and EOL growth is not
        /// added to d().
        /// </summary>
        private bool realTimeUpload =
                false;
        
        /// <summary>
        /// When false, CheckInterrupt returns at once without touching the lock or the interrupted
        /// flag.
        /// </summary>
        private bool checkInterrupt =
                true;
        
        private int realTimeUploadAgeLimit =
                1;
        
        /// <summary>
        /// Flat list read two items at a time: index 0 is a remote name and index 1 its local name.
        /// Both are removed together as each queued transfer starts.
        /// </summary>
        private ObjectList2 queuedTransfers =
                new ODataProvider.ObjectList2();
        
        /// <summary>
        /// Maximum number of queued transfers open at once; a new pair is only taken from the queue
        /// while fewer are active.
        /// </summary>
        private int simultaneousTransferLimit =
                5;
        
        /// <summary>
        /// Values 2 and 3 are appended as an extra byte to every REALPATH request; other values
        /// send the plain request.
        /// </summary>
        private int realPathControlFlag =
                1;
        
        private int channelWaitInterval =
                2000;
        
        /// <summary>
        /// Entry names that AddDirectoryEntry drops before storing or reporting them; set from a
        /// comma-separated option value.
        /// </summary>
        private string[] ignoreEntries =
                new string[0];
        
        private SftpChannel sftpChannel;
        
        /// <summary>
        /// When true, RunAction records a ProtocolException in lastError and returns normally
        /// instead of rethrowing it.
        /// </summary>
        private bool suppressExceptions =
                false;
        
        /// <summary>
        /// Routes ChangeDirectory, OpenSession, SetRemoteFile, directory open/close, file
        /// open/close and GetSpaceInfo to sftpChannel instead of building packets here.
        /// </summary>
        private bool useSftpChannel =
                false;
        
        /// <summary>
        /// Error from the last RunAction call, or null. It is cleared before each action and
        /// rethrown from the finally block unless suppressExceptions is set.
        /// </summary>
        private ProtocolException lastError;
        
        /// <summary>
        /// Set by EnsureChannel while a channel is being created, so a concurrent caller loops on
        /// ha() instead of creating a second channel.
        /// </summary>
        private bool openingChannel =
                false;
        
        /// <summary>
        /// Chooses packet type 7 (LSTAT) instead of 17 (STAT) when attributes are read for actions
        /// 12 and 13.
        /// </summary>
        private bool getSymLinkAttrs =
                false;
        
        private bool useServerFileTime =
                false;
        
        /// <summary>
        /// When true, action 9 ignores errors creating parent directories and only the last
        /// component must succeed; when false, each missing component is created and any failure is
        /// thrown.
        /// </summary>
        private bool ignoreMkdirPathErrors =
                false;
        
        private string fileMaskDelimiter =
                "";
        
        private string excludeFileMask =
                "";
        
        /// <summary>
        /// Length and write offset for the "copy-data" request, parsed from the CopyRemoteData
        /// option value and both reset to 0 before each parse.
        /// </summary>
        private long copyLength =
                0L;
        
        private long copyWriteOffset =
                0L;
        
        /// <summary>
        /// Attributes of the entry ListDirectory is handling. It is set just before
        /// AddDirectoryEntry and cleared right after, so the Attr* options return data only while
        /// the listener callback for an entry is running.
        /// </summary>
        private FileAttributes2 currentAttributes;
        
        /// <summary>
        /// Command run through an "exec" request instead of the "sftp" subsystem when ia is false
        /// for it; also passed to SftpChannel.
        /// </summary>
        private string sftpServerExec =
                "";
        
        /// <summary>
        /// When true, RunAction first runs action 1 for any action that needs the connection while
        /// Lr() is false; when false it throws 32000.
        /// </summary>
        private bool reconnectOnDemand =
                true;
        
        /// <summary>
        /// When false, AppendSlash returns its argument unchanged.
        /// </summary>
        private bool normalizeRemotePath =
                true;
        
        /// <summary>
        /// When true, attributes are read with stat packets and pipelined transfers begin at state
        /// 0 (stat first); when false, GetFileAttributes scans a directory listing and downloads
        /// begin at state 3.
        /// </summary>
        private bool useFxpStat =
                true;
        
        private string copyDestination =
                "";
        
        /// <summary>
        /// Constructs a new Client object.
        /// </summary>
        public SftpFileSession(object parent, object dataChannel) : 
                base(parent, dataChannel) {
            // Only a parent that implements ITransferListener becomes the listener; any other
            // parent leaves it null, and every notification is then skipped.
            if ((parent is ITransferListener)) {
                this.listener = ((ITransferListener)(parent));
            }
            // Runs after the base constructor so that the buffers, the maximum data size and the
            // encoding set in ResetFields are in place before first use.
            this.ResetFields();
            this.f(false);
        }
        
        /// <summary>
        /// Returns the per-session fields to their defaults and closes any download or upload sink.
        /// It leaves listener, sftpChannel, useSftpChannel, suppressExceptions, sftpServerExec,
        /// excludeFileMask, getSymLinkAttrs, useFxpStat, normalizeRemotePath and the copy fields
        /// untouched, so those options survive ResetConnectionState.
        /// </summary>
        private void ResetFields() {
            this.NegotiatedVersion = 0;
            this.protocolVersion = 3;
            this.transferMode = 0;
            this.sending = false;
            this.waitingForResponse = false;
            this.interrupted = false;
            this.lastStatusCode = 0;
            this.lastResponseId = 0;
            this.currentAction = 0;
            this.channel = null;
            this.resolveRealPath = true;
            this.remotePath = "";
            this.remoteFile = "";
            this.requestedPath = "";
            this.localFile = "";
            this.ignoreFileMaskCasing = true;
            this.startByte = 0L;
            this.transferLimit = 0L;
            this.maxDataSize = 0;
            this.freeSpace = 0L;
            this.totalSpace = 0L;
            this.lengthBuffer = null;
            this.lengthBytesRead = 0;
            this.packetLength = 0;
            // The sink is closed with hV and an IOException is ignored, so the reset always
            // finishes and the field is cleared either way.
            if ((this.downloadStream != null)) {
                try {
                    this.downloadStream.hV();
                } catch (System.IO.IOException) {
                }
                this.downloadStream = null;
            }
            if ((this.uploadStream != null)) {
                try {
                    this.uploadStream.hV();
                } catch (System.IO.IOException) {
                }
                this.uploadStream = null;
            }
            this.packetBuffer = null;
            this.packetBytesRead = 0;
            // Fresh lists are built rather than cleared, so any packets or queued name pairs left
            // over from an earlier session are dropped.
            this.incomingPackets = new ODataProvider.ObjectList2();
            this.readState = 0;
            this.requestId = 0;
            this.directoryHandle = Buffers.Empty2;
            this.fileAttributes = null;
            this.fileTimeFormat = "";
            this.directoryEntries = new ODataProvider.ObjectList2();
            this.allowResume = false;
            this.allowBackslashInName = false;
            this.asyncTransfer = true;
            this.preserveFileTime = false;
            this.maxOutstandingPackets = 8;
            this.serverEol = Buffers.h;
            this.localEol = Buffers.D;
            this.realTimeUpload = false;
            this.checkInterrupt = true;
            this.realTimeUploadAgeLimit = 1;
            this.queuedTransfers = new ODataProvider.ObjectList2();
            this.simultaneousTransferLimit = 5;
            this.realPathControlFlag = 1;
            this.ignoreEntries = new string[0];
            this.fileMaskDelimiter = "";
            // Reallocated after being nulled above, because OnChannelData indexes into it and
            // needs four bytes ready for the next length prefix.
            this.lengthBuffer = new byte[4];
            ((ConnectionBase)(this)).C(true);
            ((ConnectionBase)(this)).N(true);
            // Also reallocates packetBuffer: 32768 gives a buffer of max(32768 + 256, 32768) =
            // 33024 bytes.
            this.SetMaxDataSize(32768);
            this.E("UTF-8");
        }
        
        /// <summary>
        /// Assigns the Client's parent.
        /// </summary>
        /// <param name="parent">the object that contains this connection</param>
        public override void SetCallbackTargets(object parent) {
            // Replaces the listener only when the new target implements ITransferListener;
            // otherwise the earlier listener is kept while the base class still receives the new
            // parent.
            if ((parent is ITransferListener)) {
                this.listener = ((ITransferListener)(parent));
            }
            base.SetCallbackTargets(parent);
        }
        
        /// <summary>
        /// Public entry to RunAction; RunAction itself calls it with 1 to reconnect before running
        /// an action that needs the connection.
        /// </summary>
        public void ExecuteAction(int action) {
            this.RunAction(action);
        }
        
        public void SetRequestedPath(string path) {
            this.requestedPath = path;
        }
        
        /// <summary>
        /// If true, the remote directory list filter is case insensitive.
        /// </summary>
        /// <remarks><para><b>IgnoreFileMaskCasing</b> is <b>true</b> by default.</para></remarks>
        public void SetIgnoreFileMaskCasing(bool value) {
            this.ignoreFileMaskCasing = value;
        }
        
        /// <summary>
        /// If true, the remote directory list filter is case insensitive.
        /// </summary>
        /// <remarks><para><b>IgnoreFileMaskCasing</b> is <b>true</b> by default.</para></remarks>
        public bool UseDefaultPort() {
            // Returns the ignoreFileMaskCasing flag; ApplyOption reads the IgnoreFileMaskCasing
            // option through it.
            return this.ignoreFileMaskCasing;
        }
        
        /// <summary>
        /// Specifies the buffer size of each protocol message data field.
        /// </summary>
        /// <remarks><para>The size is kept between 4K and 128K bytes.</para></remarks>
        public void SetMaxDataSize(int size) {
            // Clamps the request to 4096..131072. For example, 1000 becomes 4096 with a 32768-byte
            // packet buffer, and 200000 becomes 131072 with a buffer of 131072 + 256 = 131328
            // bytes, so one full data packet plus its header always fits.
            this.maxDataSize = System.Math.Max(4096, System.Math.Min(size, 131072));
            int bufferSize = System.Math.Max((this.maxDataSize + 256), 32768);
            this.packetBuffer = new byte[bufferSize];
        }
        
        /// <summary>
        /// Specifies the buffer size of each protocol message data field.
        /// </summary>
        public int GetRemoteSshVersion() {
            // Returns maxDataSize; the MaxFileData option reads it here.
            return this.maxDataSize;
        }
        
        private string GetLocalEol() {
            // Line endings are stored as bytes and converted to and from strings with
            // StringHelper.WN and WM for the LocalEOL and ServerEOL options.
            return StringHelper.WN(this.localEol);
        }
        
        private void SetLocalEol(string value) {
            this.localEol = StringHelper.WM(value);
        }
        
        private string GetServerEol() {
            return StringHelper.WN(this.serverEol);
        }
        
        private void SetServerEol(string value) {
            this.serverEol = StringHelper.WM(value);
        }
        
        /// <summary>
        /// Sets whether files will be uploaded or downloaded in binary or ascii mode.
        /// </summary>
        public void SetTransferMode(int mode) {
            // Any value other than 0 or 1 throws 202, so transferMode always holds 0 or 1.
            if (((mode != 0) 
                        && (mode != 1))) {
                throw new ProtocolException(
                        202, 
                        "TransferMode must be either tmBinary or tmASCII.");
            }
            this.transferMode = mode;
        }
        
        /// <summary>
        /// Gets whether files will be uploaded or downloaded in binary or ascii mode.
        /// </summary>
        public int ReceiveNewKeys() {
            // Returns transferMode; the TransferMode option reads it here.
            return this.transferMode;
        }
        
        public void SetAllowResume(bool value) {
            this.allowResume = value;
            // Also forwarded to an SftpChannel that already exists, because EnsureChannel copies
            // allowResume only when it creates the channel.
            if ((this.sftpChannel != null)) {
                this.sftpChannel.u(value);
            }
        }
        
        public void SetLocalFile(string path) {
            this.localFile = path;
        }
        
        public void SetRemoteFile(string path) {
            // With useSftpChannel set, the name goes only to sftpChannel and remoteFile keeps its
            // old value.
            if (this.useSftpChannel) {
                this.sftpChannel.H(path);
            }
            else {
                this.remoteFile = path;
            }
            // Cleared on either path so that action 12 cannot apply attributes read for a
            // different file.
            this.fileAttributes = null;
        }
        
        /// <summary>
        /// Indicates the byte position to start reading or writing a file from.
        /// </summary>
        public long OnReconnected() {
            // Returns startByte; the StartByte option reads it here.
            return this.startByte;
        }
        
        /// <summary>
        /// Indicates the byte position to start reading or writing a file from.
        /// </summary>
        public void SetStartOffset(long offset) {
            this.startByte = offset;
        }
        
        /// <summary>
        /// Indicates the number of bytes to read or write to a file before stopping.
        /// </summary>
        public long TryReconnect() {
            // Returns transferLimit; the TransferredDataLimit option reads it here.
            return this.transferLimit;
        }
        
        /// <summary>
        /// Indicates the number of bytes to read or write to a file before stopping.
        /// </summary>
        public void SetTransferLimit(long limit) {
            this.transferLimit = limit;
        }
        
        /// <summary>
        /// Defines the working directory for subsequent remote file operations.
        /// </summary>
        public void ChangeDirectory(string directory) {
            if (this.useSftpChannel) {
                // The channel path returns at once and does not touch remotePath, requestedPath or
                // the action machinery.
                this.sftpChannel.fW(directory);
                return;
            }
            // The lock keeps requestedPath from being replaced by another thread before action 11
            // reads it; RunAction takes the same lock again, which C# allows on the same thread.
            lock (((Buffers)(this)).s) {
                this.SetRequestedPath(directory);
                this.RunAction(11);
            }
        }
        
        public void SetResolveRealPath(bool value) {
            this.resolveRealPath = value;
        }
        
        public bool GetResolveRealPath() {
            return this.resolveRealPath;
        }
        
        public override void ResetConnectionState() {
            base.ResetConnectionState();
            // Runs after the base reset so that this class's defaults, such as the fresh buffers,
            // are applied last.
            this.ResetFields();
        }
        
        public override void Abort() {
            // Action 0 is handled by RunAction before the busy check, so it reaches Interrupt even
            // while another action is running.
            this.RunAction(0);
        }
        
        /// <summary>
        /// With useSftpChannel set, the base session is opened and a fresh SftpChannel is created
        /// and sent an empty path; otherwise action 1 opens the channel and runs the init exchange
        /// here.
        /// </summary>
        protected internal override void OpenSession() {
            if (this.useSftpChannel) {
                base.OpenSession();
                this.ek();
                // Dropping the old channel first makes EnsureChannel build a new one with the
                // current settings instead of returning the previous object.
                this.sftpChannel = null;
                this.EnsureChannel();
                this.sftpChannel.fW("");
                return;
            }
            this.RunAction(1);
        }
        
        public override void Disconnect() {
            // Action 26 skips the Lr() check in RunAction, so a disconnect never triggers a
            // reconnect first.
            this.RunAction(26);
        }
        
        /// <summary>
        /// Handles named options one by one: when option.pa matches a name and pM() is true the
        /// current value is returned as a string, otherwise the value read from the option is
        /// stored and "" is returned at the end. A few names run commands instead, and any name not
        /// matched here goes to base.ApplyOption.
        /// </summary>
        protected internal override string ApplyOption(ArgumentReader option) {
            if (option.pa("FileTimeFormat")) {
                if (option.pM()) {
                    return this.fileTimeFormat;
                }
                this.fileTimeFormat = option.pq();
            }
            else {
                if (option.pa("TransferMode")) {
                    if (option.pM()) {
                        return (this.ReceiveNewKeys() + "");
                    }
                    this.SetTransferMode(option.ph());
                }
                else {
                    if (option.pa("DisableRealPath")) {
                        if (option.pM()) {
                            // DisableRealPath is the inverse of resolveRealPath, so queries return
                            // "False" while resolution is on and setting it to true turns
                            // resolution off.
                            return (this.GetResolveRealPath() ? "False" : "True");
                        }
                        this.SetResolveRealPath(!(option.pe()));
                    }
                    else {
                        if (option.pa("MaxFileData")) {
                            if (option.pM()) {
                                return (this.GetRemoteSshVersion() + "");
                            }
                            this.SetMaxDataSize(option.ph());
                        }
                        else {
                            if (option.pa("ProtocolVersion")) {
                                if (option.pM()) {
                                    return (this.protocolVersion + "");
                                }
                                // The new value is only offered at the next action 1;
                                // NegotiatedVersion keeps its value until then.
                                this.protocolVersion = option.ph();
                            }
                            else {
                                if (option.pa("IgnoreFileMaskCasing")) {
                                    if (option.pM()) {
                                        return (this.UseDefaultPort() ? "True" : "False");
                                    }
                                    this.SetIgnoreFileMaskCasing(option.pe());
                                }
                                else {
                                    if (option.pa("StartByte")) {
                                        if (option.pM()) {
                                            return (this.OnReconnected() + "");
                                        }
                                        this.SetStartOffset(option.pL());
                                    }
                                    else {
                                        if (option.pa("TransferredDataLimit")) {
                                            if (option.pM()) {
                                                return (this.TryReconnect() + "");
                                            }
                                            this.SetTransferLimit(option.pL());
                                        }
                                        else {
                                            if (option.pa("ResetRemotePath")) {
                                                if (option.pM()) {
                                                    return this.remotePath;
                                                }
                                                this.SetRemotePath(option.pq());
                                            }
                                            else {
                                                if (option.pa("LocalEOL")) {
                                                    if (option.pM()) {
                                                        return (this.GetLocalEol() + "");
                                                    }
                                                    this.SetLocalEol(option.pq());
                                                }
                                                else {
                                                    if (option.pa("ServerEOL")) {
                                                        if (option.pM()) {
                                                            return (this.GetServerEol() + "");
                                                        }
                                                        this.SetServerEol(option.pq());
                                                    }
                                                    else {
                                                        if (option.pa("RealTimeUpload")) {
                                                            if (option.pM()) {
                                                                return (this.realTimeUpload + "");
                                                            }
                                                            this.realTimeUpload = option.pe();
                                                        }
                                                        else {
                                                            if (option.pa("CheckInterrupt")) {
                                                                if (option.pM()) {
                                                                    return (this.checkInterrupt + "");
                                                                }
                                                                this.checkInterrupt = option.pe();
                                                            }
                                                            else {
                                                                if (option.pa("RealTimeUploadAgeLimit")) {
                                                                    if (option.pM()) {
                                                                        return (this.realTimeUploadAgeLimit + "");
                                                                    }
                                                                    this.realTimeUploadAgeLimit = option.ph();
                                                                }
                                                                else {
                                                                    if (option.pa("IgnoreEntries")) {
                                                                        if (option.pM()) {
                                                                            // Reading joins the array with commas; setting
                                                                            // splits the value on commas through StringHelper.X,
                                                                            // and the result replaces the whole array.
                                                                            return StringHelper.Si(this.ignoreEntries, ",");
                                                                        }
                                                                        this.ignoreEntries = StringHelper.X(option.pq(), ",", true, false);
                                                                    }
                                                                    else {
                                                                        if (option.pa("SimultaneousTransferLimit")) {
                                                                            if (option.pM()) {
                                                                                return (this.simultaneousTransferLimit + "");
                                                                            }
                                                                            this.simultaneousTransferLimit = option.ph();
                                                                        }
                                                                        else {
                                                                            // This name is only handled when pM() is true. A set
                                                                            // attempt does not match here or later in this
                                                                            // method, so it falls through to base.ApplyOption.
                                                                            if (option.pa("NegotiatedProtocolVersion") 
                                                                                        && option.pM()) {
                                                                                return (this.NegotiatedVersion + "");
                                                                            }
                                                                            if (option.pa("RealPathControlFlag")) {
                                                                                if (option.pM()) {
                                                                                    return (this.realPathControlFlag + "");
                                                                                }
                                                                                this.realPathControlFlag = option.ph();
                                                                            }
                                                                            else {
                                                                                if (option.pa("AllowBackslashInName")) {
                                                                                    if (option.pM()) {
                                                                                        return (this.allowBackslashInName ? "True" : "False");
                                                                                    }
                                                                                    this.allowBackslashInName = option.pe();
                                                                                }
                                                                                else {
                                                                                    // ReadLink and SendSFTPPacket run at once with the
                                                                                    // value as argument and return the result; a query
                                                                                    // with pM() true is not handled here and goes on to
                                                                                    // base.ApplyOption.
                                                                                    if (option.pa("ReadLink") 
                                                                                                && !(option.pM())) {
                                                                                        return this.ReadLink(option.pq());
                                                                                    }
                                                                                    if (option.pa("SendSFTPPacket") 
                                                                                                && !(option.pM())) {
                                                                                        return this.SendRawPacket(option.pq());
                                                                                    }
                                                                                    if (option.pa("AsyncTransfer")) {
                                                                                        if (option.pM()) {
                                                                                            return (this.asyncTransfer + "");
                                                                                        }
                                                                                        this.asyncTransfer = option.pe();
                                                                                    }
                                                                                    else {
                                                                                        if (option.pa("PreserveFileTime")) {
                                                                                            if (option.pM()) {
                                                                                                return (this.preserveFileTime + "");
                                                                                            }
                                                                                            this.preserveFileTime = option.pe();
                                                                                        }
                                                                                        else {
                                                                                            if (option.pa("MaxOutstandingPackets")) {
                                                                                                if (option.pM()) {
                                                                                                    return (this.maxOutstandingPackets + "");
                                                                                                }
                                                                                                this.maxOutstandingPackets = option.ph();
                                                                                            }
                                                                                            else {
                                                                                                if (option.pa("FileMaskDelimiter")) {
                                                                                                    if (option.pM()) {
                                                                                                        return this.fileMaskDelimiter;
                                                                                                    }
                                                                                                    this.fileMaskDelimiter = option.pc();
                                                                                                }
                                                                                                else {
                                                                                                    if (option.pa("ExcludeFileMask")) {
                                                                                                        if (option.pM()) {
                                                                                                            return this.excludeFileMask;
                                                                                                        }
                                                                                                        this.excludeFileMask = option.pc();
                                                                                                    }
                                                                                                    else {
                                                                                                        // Runs action 15 and returns "True". A hash mismatch
                                                                                                        // or an error is thrown from RunAction unless
                                                                                                        // suppressExceptions is set, so "True" is only
                                                                                                        // returned after a matching check or a suppressed
                                                                                                        // error.
                                                                                                        if (option.pa("CheckFileHash") 
                                                                                                                    && option.pM()) {
                                                                                                            this.RunAction(15);
                                                                                                            return "True";
                                                                                                        }
                                                                                                        // FreeSpace and TotalSpace return the values cached
                                                                                                        // by the last GetSpaceInfo query and do not contact
                                                                                                        // the server.
                                                                                                        if (option.pa("FreeSpace") 
                                                                                                                    && option.pM()) {
                                                                                                            return (this.freeSpace + "");
                                                                                                        }
                                                                                                        if (option.pa("TotalSpace") 
                                                                                                                    && option.pM()) {
                                                                                                            return (this.totalSpace + "");
                                                                                                        }
                                                                                                        // GetSpaceInfo only refreshes freeSpace and
                                                                                                        // totalSpace and then reaches the final return of
                                                                                                        // "", so the values must be read through the
                                                                                                        // FreeSpace and TotalSpace options afterwards.
                                                                                                        if (option.pa("GetSpaceInfo") 
                                                                                                                    && option.pM()) {
                                                                                                            if (this.useSftpChannel) {
                                                                                                                this.sftpChannel.qK(false);
                                                                                                                this.freeSpace = this.sftpChannel.xY();
                                                                                                                this.totalSpace = this.sftpChannel.xI();
                                                                                                            }
                                                                                                            else {
                                                                                                                this.RunAction(16);
                                                                                                            }
                                                                                                        }
                                                                                                        else {
                                                                                                            if (option.pa(
                                                                                                                        "GetSymLinkAttrs")) {
                                                                                                                if (option.pM()) {
                                                                                                                    return (this.getSymLinkAttrs ? "True" : "False");
                                                                                                                }
                                                                                                                // fileAttributes is cleared only when the flag
                                                                                                                // really changes, so a repeated set keeps the cached
                                                                                                                // attributes.
                                                                                                                if ((this.getSymLinkAttrs != option.pe())) {
                                                                                                                    this.getSymLinkAttrs = option.pe();
                                                                                                                    this.fileAttributes = null;
                                                                                                                }
                                                                                                            }
                                                                                                            else {
                                                                                                                if (option.pa(
                                                                                                                            "NormalizeRemotePath")) {
                                                                                                                    if (option.pM()) {
                                                                                                                        return (this.normalizeRemotePath + "");
                                                                                                                    }
                                                                                                                    this.normalizeRemotePath = option.pe();
                                                                                                                }
                                                                                                                else {
                                                                                                                    // The Attr* queries read currentAttributes, which is
                                                                                                                    // not null only while ListDirectory is reporting an
                                                                                                                    // entry; outside that callback they return "" or
                                                                                                                    // "-1".
                                                                                                                    if (option.pa("AttrAccessTime") 
                                                                                                                                && option.pM()) {
                                                                                                                        if ((this.currentAttributes != null)) {
                                                                                                                            return this.FormatTime(this.currentAttributes.gjw);
                                                                                                                        }
                                                                                                                        return "";
                                                                                                                    }
                                                                                                                    if (option.pa("AttrCreationTime") 
                                                                                                                                && option.pM()) {
                                                                                                                        if ((this.currentAttributes != null)) {
                                                                                                                            return this.FormatTime(this.currentAttributes.I);
                                                                                                                        }
                                                                                                                        return "";
                                                                                                                    }
                                                                                                                    if (option.pa("AttrFileType") 
                                                                                                                                && option.pM()) {
                                                                                                                        if ((this.currentAttributes != null)) {
                                                                                                                            return (this.currentAttributes.gjr + "");
                                                                                                                        }
                                                                                                                        return "-1";
                                                                                                                    }
                                                                                                                    if (option.pa("AttrGroupId") 
                                                                                                                                && option.pM()) {
                                                                                                                        if ((this.currentAttributes != null)) {
                                                                                                                            return this.currentAttributes.gjv;
                                                                                                                        }
                                                                                                                        return "";
                                                                                                                    }
                                                                                                                    if (option.pa("AttrLinkCount") 
                                                                                                                                && option.pM()) {
                                                                                                                        if ((this.currentAttributes != null)) {
                                                                                                                            return (this.currentAttributes.e + "");
                                                                                                                        }
                                                                                                                        return "-1";
                                                                                                                    }
                                                                                                                    if (option.pa("AttrOwnerId") 
                                                                                                                                && option.pM()) {
                                                                                                                        if ((this.currentAttributes != null)) {
                                                                                                                            return this.currentAttributes.gju;
                                                                                                                        }
                                                                                                                        return "";
                                                                                                                    }
                                                                                                                    if (option.pa("AttrPermission") 
                                                                                                                                && option.pM()) {
                                                                                                                        if ((this.currentAttributes != null)) {
                                                                                                                            return (this.currentAttributes.p + "");
                                                                                                                        }
                                                                                                                        return "-1";
                                                                                                                    }
                                                                                                                    if (option.pa("SftpServerExec")) {
                                                                                                                        if (option.pM()) {
                                                                                                                            return this.sftpServerExec;
                                                                                                                        }
                                                                                                                        this.sftpServerExec = option.pq();
                                                                                                                    }
                                                                                                                    else {
                                                                                                                        if (option.pa("UseFxpStat")) {
                                                                                                                            if (option.pM()) {
                                                                                                                                return (this.useFxpStat ? "True" : "False");
                                                                                                                            }
                                                                                                                            this.useFxpStat = option.pe();
                                                                                                                        }
                                                                                                                        else {
                                                                                                                            if (option.pa("UseServerFileTime")) {
                                                                                                                                if (option.pM()) {
                                                                                                                                    return (this.useServerFileTime ? "True" : "False");
                                                                                                                                }
                                                                                                                                this.useServerFileTime = option.pe();
                                                                                                                            }
                                                                                                                            else {
                                                                                                                                if (option.pa("OpenFile") 
                                                                                                                                            && option.pM()) {
                                                                                                                                    // Opens a file named by the sftpChannel values v()
                                                                                                                                    // and m() for writing and returns the handle
                                                                                                                                    // converted by StringHelper.WF, so it needs
                                                                                                                                    // sftpChannel to exist.
                                                                                                                                    return StringHelper.WF(this.OpenRemoteHandle(this.sftpChannel.v(), this.sftpChannel.m(), true));
                                                                                                                                }
                                                                                                                                if (option.pa("CloseFile") 
                                                                                                                                            && !(option.pM())) {
                                                                                                                                    // The handle text is converted back to bytes with
                                                                                                                                    // StringHelper.Wl, the counterpart of the WF call
                                                                                                                                    // used by OpenFile.
                                                                                                                                    this.CloseFile(StringHelper.Wl(option.pc()));
                                                                                                                                }
                                                                                                                                else {
                                                                                                                                    if (option.pa("SendFileData") 
                                                                                                                                                && !(option.pM())) {
                                                                                                                                        byte[] data = StringHelper.Wl(option.pc());
                                                                                                                                        // Writes the decoded bytes through sftpChannel at
                                                                                                                                        // startByte; startByte is not advanced here, so
                                                                                                                                        // successive calls write at the same offset unless
                                                                                                                                        // StartByte is changed.
                                                                                                                                        this.sftpChannel.t(this.sftpChannel.v(), this.sftpChannel.m(), this.startByte, data.Length, data);
                                                                                                                                    }
                                                                                                                                    else {
                                                                                                                                        // Both option names read and write the same
                                                                                                                                        // useSftpChannel flag.
                                                                                                                                        if ((option.pa("UseSFTPChannel") 
                                                                                                                                                    || option.pa("EnableDirectUpload"))) {
                                                                                                                                            if (option.pM()) {
                                                                                                                                                return (this.useSftpChannel ? "True" : "False");
                                                                                                                                            }
                                                                                                                                            this.useSftpChannel = option.pe();
                                                                                                                                        }
                                                                                                                                        else {
                                                                                                                                            if (option.pa("IgnoreMkdirPathErrors")) {
                                                                                                                                                if (option.pM()) {
                                                                                                                                                    return (this.ignoreMkdirPathErrors ? "True" : "False");
                                                                                                                                                }
                                                                                                                                                this.ignoreMkdirPathErrors = option.pe();
                                                                                                                                            }
                                                                                                                                            else {
                                                                                                                                                if (option.pa("CopyRemoteFile") 
                                                                                                                                                            && !(option.pM())) {
                                                                                                                                                    // The option value is the destination; the source is
                                                                                                                                                    // remoteFile, and relative names are joined to
                                                                                                                                                    // remotePath by CopyRemoteFile.
                                                                                                                                                    this.copyDestination = option.pc();
                                                                                                                                                    this.RunAction(27);
                                                                                                                                                }
                                                                                                                                                else {
                                                                                                                                                    if (option.pa("CopyRemoteData") 
                                                                                                                                                                && !(option.pM())) {
                                                                                                                                                        this.copyLength = 0;
                                                                                                                                                        this.copyWriteOffset = 0;
                                                                                                                                                        // Parses "key=value" parts split on ";". For example
                                                                                                                                                        // "destfile=/b.txt;length=100;writeoffset=10" sets
                                                                                                                                                        // copyDestination to "/b.txt", copyLength to 100 and
                                                                                                                                                        // copyWriteOffset to 10. Parts with no "=" or with
                                                                                                                                                        // "=" first are skipped, and a number long.Parse
                                                                                                                                                        // rejects becomes 0.
                                                                                                                                                        string[] parts = StringHelper.MF(option.pc(), ";", true);
                                                                                                                                                        for (int index = 0; (index < parts.Length); index++) {
                                                                                                                                                            int separator = parts[index].IndexOf("=", System.StringComparison.Ordinal);
                                                                                                                                                            if ((separator > 0)) {
                                                                                                                                                                string key = StringHelper.Mc(parts[index], 0, separator);
                                                                                                                                                                string value = StringHelper.Sy(parts[index], (separator + 1));
                                                                                                                                                                if (StringHelper.SQ(key, "destfile")) {
                                                                                                                                                                    this.copyDestination = value;
                                                                                                                                                                }
                                                                                                                                                                else {
                                                                                                                                                                    if (StringHelper.SQ(key, "length")) {
                                                                                                                                                                        try {
                                                                                                                                                                            this.copyLength = long.Parse(value);
                                                                                                                                                                        } catch (System.Exception) {
                                                                                                                                                                            this.copyLength = 0;
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                    else {
                                                                                                                                                                        if (StringHelper.SQ(key, "writeoffset")) {
                                                                                                                                                                            try {
                                                                                                                                                                                this.copyWriteOffset = long.Parse(value);
                                                                                                                                                                            } catch (System.Exception) {
                                                                                                                                                                                this.copyWriteOffset = 0;
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                        // Runs even when no key matched, in which case
                                                                                                                                                        // copyLength and copyWriteOffset are 0 and
                                                                                                                                                        // copyDestination keeps its earlier value.
                                                                                                                                                        this.RunAction(28);
                                                                                                                                                    }
                                                                                                                                                    else {
                                                                                                                                                        return base.ApplyOption(option);
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every branch that stores a value ends here, so setters always return "".
            return "";
        }
        
        /// <summary>
        /// Returns a human readable presentation of the given SFTP packet.
        /// </summary>
        /// <param name="packet">the packet data to parse</param>
        /// <param name="outgoing">if true, then this packet was sent by the client and not the server</param>
        /// <param name="showData">if true, then return a presentation including the entire packet data</param>
        /// <param name="showTransferData">if true, return the packet data of read and write packets</param>
        /// <returns>a human readable presentation of the packet</returns>
        public static string FormatPacket(AmqpBuffer packet, bool outgoing, bool showData, bool showTransferData) {
            // Builds a one-line log description: direction, type number and name, request id and
            // size, selected fields for some packet types, and optionally a dump of the bytes.
            EdiValueSink text = new ODataProvider.EdiValueSink();
            text.pa("[SFTP] ");
            text.pa((outgoing ? "Outgoing" : "Incoming"));
            text.pa(" packet type ");
            // Outgoing packets still hold the 4-byte length written by SendPacket, so their type
            // byte is at index 4; incoming ones are built by OnChannelData from the body alone, so
            // theirs is at 0.
            int offset = (outgoing ? 4 : 0);
            string typeName = "------";
            int packetType = (packet.u(offset) & 255);
            text.pa(("(" + (packetType + ")")));
            // Pads the number so the colons line up: type 1 gives "(1)  : ", type 17 gives "(17) :
            // " and type 101 gives "(101): ".
            text.pa(((packetType >= 100) 
                            ? ": " 
                            : ((packetType >= 10) ? " : " : "  : ")));
            // Type numbers without a case here keep the "------" placeholder.
            switch (((byte)(packetType))) {
                case 1:
                    typeName = "SSH_FXP_INIT";
                    break;
                case 2:
                    typeName = "SSH_FXP_VERSION";
                    break;
                case 3:
                    typeName = "SSH_FXP_OPEN";
                    break;
                case 4:
                    typeName = "SSH_FXP_CLOSE";
                    break;
                case 5:
                    typeName = "SSH_FXP_READ";
                    break;
                case 6:
                    typeName = "SSH_FXP_WRITE";
                    break;
                case 7:
                    typeName = "SSH_FXP_LSTAT";
                    break;
                case 8:
                    typeName = "SSH_FXP_FSTAT";
                    break;
                case 9:
                    typeName = "SSH_FXP_SETSTAT";
                    break;
                case 10:
                    typeName = "SSH_FXP_FSETSTAT";
                    break;
                case 11:
                    typeName = "SSH_FXP_OPENDIR";
                    break;
                case 12:
                    typeName = "SSH_FXP_READDIR";
                    break;
                case 13:
                    typeName = "SSH_FXP_REMOVE";
                    break;
                case 14:
                    typeName = "SSH_FXP_MKDIR";
                    break;
                case 15:
                    typeName = "SSH_FXP_RMDIR";
                    break;
                case 16:
                    typeName = "SSH_FXP_REALPATH";
                    break;
                case 17:
                    typeName = "SSH_FXP_STAT";
                    break;
                case 18:
                    typeName = "SSH_FXP_RENAME";
                    break;
                case 19:
                    typeName = "SSH_FXP_READLINK";
                    break;
                case 20:
                    typeName = "SSH_FXP_SYMLINK";
                    break;
                case 101:
                    typeName = "SSH_FXP_STATUS";
                    break;
                case 102:
                    typeName = "SSH_FXP_HANDLE";
                    break;
                case 103:
                    typeName = "SSH_FXP_DATA";
                    break;
                case 104:
                    typeName = "SSH_FXP_NAME";
                    break;
                case 105:
                    typeName = "SSH_FXP_ATTRS";
                    break;
                case 200:
                    typeName = "SSH_FXP_EXTENDED";
                    break;
                case 201:
                    typeName = "SSH_FXP_EXTENDED_REPLY";
                    break;
            }
            text.pa(typeName);
            AmqpBuffer reader = new ODataProvider.AmqpBuffer(packet.W());
            reader.Se(offset);
            // Types 1 and 2 are the init and version packets, which carry no request id;
            // SendPacket likewise skips stamping an id on type 1.
            if (((packet.u(offset) != 1) 
                        && (packet.u(offset) != 2))) {
                text.pa((", RequestId: " + packet.g((offset + 1))));
            }
            // For outgoing packets the length prefix is left out, so Size counts the same bytes
            // for both directions.
            text.pa((", Size: " + (packet.S() - offset)));
            long length = 0;
            long fileOffset = 0;
            byte[] handle = Buffers.Empty2;
            switch (packet.u(offset)) {
                case 5:
                    reader.C();
                    reader.l();
                    handle = reader.SS();
                    fileOffset = reader.Z();
                    // The masked value turns the int length into an unsigned one, so a field read
                    // as -1 is shown as 4294967295.
                    length = (reader.l() & 4294967295L);
                    text.pa((((((" (Offset=" + fileOffset) 
                                    + (" Len=" + length)) 
                                    + (" Handle=" + StringHelper.WF(handle))) 
                                    + ")")));
                    break;
                case 6:
                    reader.C();
                    reader.l();
                    handle = reader.SS();
                    fileOffset = reader.Z();
                    length = (reader.l() & 4294967295L);
                    text.pa((((((" (Offset=" + fileOffset) 
                                    + (" Len=" + length)) 
                                    + (" Handle=" + StringHelper.WF(handle))) 
                                    + ")")));
                    // Write packets, and data packets below, leave out their payload unless
                    // showTransferData is set, even when showData asks for a dump.
                    if ((showTransferData == false)) {
                        showData = false;
                    }
                    break;
                case 17:
                    reader.C();
                    reader.l();
                    text.pa((" (Path=" + (reader.SW("UTF-8") + ")")));
                    break;
                case 7:
                    reader.C();
                    reader.l();
                    text.pa((" (Path=" + (reader.SW("UTF-8") + ")")));
                    break;
                case 103:
                    reader.C();
                    reader.l();
                    text.pa((" (Len=" + (reader.l() + ")")));
                    if ((showTransferData == false)) {
                        showData = false;
                    }
                    break;
                case 102:
                    reader.C();
                    reader.l();
                    handle = reader.SS();
                    text.pa((" (Handle=" + (StringHelper.WF(handle) + ")")));
                    break;
                case 3:
                    reader.C();
                    reader.l();
                    text.pa((" (Path=" + (reader.SW("UTF-8") + ")")));
                    break;
            }
            // The dump covers everything from the type byte to the end of the packet.
            if (showData) {
                ByteBuffer2 dump = new ODataProvider.ByteBuffer2();
                dump.N("\r\n");
                dump.Nb(packet.y(offset, (packet.S() - offset)));
                text.pa(dump.N());
            }
            return text.pq();
        }
        
        public void LogPacket(AmqpBuffer packet, bool outgoing) {
            // Nothing is logged unless ew() is above 1; above 2 the packet bytes are included, and
            // ((SessionRequest)this).y() decides whether read and write payloads appear.
            if ((this.ew() > 1)) {
                this.OnAuthError(this.ew(), SftpFileSession.FormatPacket(packet, outgoing, (this.ew() > 2), ((SessionRequest)(this)).y()), "Info");
            }
        }
        
        private void SetRemotePath(string path) {
            this.remotePath = path;
        }
        
        /// <summary>
        /// True for actions 3, 4 and 8; Interrupt uses this to decide whether to cut the session at
        /// once or to let the running loop wind down.
        /// </summary>
        private bool IsTransferring() {
            lock (((Buffers)(this)).s) {
                return ((this.currentAction == 3) 
                            || ((this.currentAction == 4) 
                            || (this.currentAction == 8)));
            }
        }
        
        internal override void Interrupt() {
            // Returns without doing anything while Lr() is false.
            if (!(this.Lr())) {
                return;
            }
            // The transfer check is made before interrupted is set, so the decision reflects the
            // action that was running when the request came in.
            bool notTransferring = !(this.IsTransferring());
            lock (((Buffers)(this)).s) {
                // A second request while the first is pending returns at once, so the base
                // interrupt runs at most once per action.
                if (this.interrupted) {
                    return;
                }
                this.interrupted = true;
                CollectionHelper.W(((Buffers)(this)).s);
            }
            // With no transfer running, the base interrupt and d(false, false) run immediately
            // instead of waiting.
            if (notTransferring) {
                base.Interrupt();
                ((ProtocolEngine)(this)).d(false, false);
                return;
            }
            // When CollectionHelper.j() is not the same object as f(), the caller loops on ha()
            // until currentAction changes, so Interrupt returns only after the running transfer or
            // listing has ended.
            if (((object)(CollectionHelper.j()) != (object)(((ConnectionBase)(this)).f()))) {
                int action = this.currentAction;
                while ((this.currentAction == action)) {
                    this.ha();
                }
            }
        }
        
        /// <summary>
        /// Creates the SftpChannel once per session and reuses it. Callers that arrive while
        /// another thread is creating it wait in the loop and then find the finished channel.
        /// </summary>
        private void EnsureChannel() {
            lock (((Buffers)(this)).s) {
                while (this.openingChannel) {
                    this.ha();
                }
                if ((this.sftpChannel != null)) {
                    return;
                }
                this.openingChannel = true;
                try {
                    if ((this.sftpChannel != null)) {
                        return;
                    }
                    // Searches for a free channel number from base.J, wrapping modulo Sg() and
                    // skipping numbers already keyed in gky. For example, with J = 3, Sg() = 5 and
                    // 3 and 4 taken, the result is 0; getting back to J throws 1020.
                    int channelNumber = base.J;
                    while ((CollectionHelper.i(this.gky, (channelNumber + "")) != null)) {
                        channelNumber = ((channelNumber + 1) 
                                    % this.Sg());
                        if ((channelNumber == base.J)) {
                            throw new ProtocolException(
                                    1020, 
                                    "No channels available.");
                        }
                    }
                    base.J = channelNumber;
                    this.uC(("Attempting to open \"session\" channel [" + (channelNumber + "].")));
                    this.sftpChannel = new ODataProvider.SftpChannel(((SessionRequest)(this)), "session", (channelNumber + ""));
                    // The settings are copied once at creation, which is why SetAllowResume also
                    // pushes its value to an existing channel.
                    this.sftpChannel.N(channelNumber, this.Sx(), this.SK());
                    CollectionHelper.d(this.gky, (channelNumber + ""), this.sftpChannel);
                    this.sftpChannel.u(this.allowResume);
                    this.sftpChannel.m(this.transferMode);
                    this.sftpChannel.f(this.allowBackslashInName);
                    this.sftpChannel.E(this.maxDataSize);
                    this.sftpChannel.A(this.localEol);
                    this.sftpChannel.t(this.protocolVersion);
                    this.sftpChannel.fp(this.channelWaitInterval);
                    this.sftpChannel.K(this.sftpServerExec);
                    this.sftpChannel.mt(this);
                } finally {
                    // Cleared in finally so that a failure while creating the channel does not
                    // leave later callers waiting forever.
                    this.openingChannel = false;
                }
            }
        }
        
        /// <summary>
        /// Runs one numbered action under the busy rule. A ProtocolException is reported through
        /// RaiseError, kept in lastError and rethrown from the finally block unless
        /// suppressExceptions is set. currentAction is restored to its value on entry, so a nested
        /// call such as the reconnect does not leave the session marked busy.
        /// </summary>
        private void RunAction(int action) {
            // Read before the lock; normally 0, because a running action makes the busy check
            // below throw.
            int previousAction = this.currentAction;
            lock (((Buffers)(this)).s) {
                // Action 0 bypasses the busy check, so an abort can reach Interrupt while another
                // action is running.
                if ((action == 0)) {
                    this.Interrupt();
                    return;
                }
                if ((this.currentAction != 0)) {
                    throw new ProtocolException(
                            143, 
                            "Busy performing current action.");
                }
                // Actions 1, 2, 11 and 26 may run while Lr() is false; any other action first
                // reconnects through action 1 when reconnectOnDemand is set, or fails with 32000.
                if ((((action != 1) 
                                && (action != 2)) 
                                && (action != 11) 
                                && (action != 26) 
                                && (this.Lr() == false))) {
                    if (this.reconnectOnDemand) {
                        this.ExecuteAction(1);
                    }
                    else {
                        throw new ProtocolException(32000, "Connection disconnected.");
                    }
                }
                this.currentAction = action;
                // Cleared for each new action so that an interrupt aimed at an earlier action does
                // not stop this one.
                this.interrupted = false;
            }
            this.ek();
            this.lastError = null;
            try {
                AmqpBuffer request = null;
                AmqpBuffer response = null;
                string path = null;
                switch (action) {
                    case 1:
                        base.OpenSession();
                        this.ek();
                        // Dropping any channel from an earlier session keeps EnsureChannel from
                        // reusing it.
                        this.sftpChannel = null;
                        this.channel = this.uv("session");
                        try {
                            // Uses the configured exec command when ia is false for
                            // sftpServerExec, otherwise the "sftp" subsystem; if either request
                            // throws a ProtocolException, a "shell" request is made instead.
                            if (!(StringHelper.ia(this.sftpServerExec))) {
                                this.StartChannelService(this.channel, "exec", this.sftpServerExec);
                            }
                            else {
                                this.StartChannelService(this.channel, "subsystem", "sftp");
                            }
                        } catch (ProtocolException) {
                            this.uC("Request for sftp subsystem failed; attempting fallback.");
                            this.StartChannelService(this.channel, "shell", ((string)(null)));
                        }
                        // Init packet (type 1) carrying protocolVersion; the reply must be a
                        // version packet (type 2), which ReceiveResponse exempts from the
                        // request-id check.
                        request = PacketFactory.j(1);
                        request.Sp(this.protocolVersion);
                        response = this.SendAndReceive(request, 2, 0, "FXP initialization");
                        int serverVersion = response.l();
                        // Takes the lower of the two versions: offering 3 to a server that reports
                        // 6 gives 3, and offering 4 to a server that reports 3 gives 3.
                        this.NegotiatedVersion = System.Math.Min(this.protocolVersion, serverVersion);
                        if ((this.NegotiatedVersion > 3)) {
                            // Reads name/data string pairs until the packet is exhausted and stops
                            // at the first "newline" pair, which sets serverEol.
                            while ((response.u() < response.S())) {
                                string extensionName = response.Sr();
                                string extensionData = response.Sr();
                                if (extensionName.Equals("newline")) {
                                    this.serverEol = StringHelper.WM(extensionData);
                                    break;
                                }
                            }
                        }
                        this.uC(("Negotiated SFTP protocol draft version: " + (this.NegotiatedVersion + "")));
                        if (this.resolveRealPath) {
                            try {
                                // The path gets a trailing slash from AppendSlash first; a failure
                                // is rethrown with the same code and the text prefixed with the
                                // unresolved path.
                                this.remotePath = this.RealPath(this.AppendSlash(this.remotePath));
                            } catch (ProtocolException pathError) {
                                string message = ((("Could not resolve initial remote path \"" + this.remotePath) 
                                                + "\": ") 
                                                + pathError.l());
                                throw new ProtocolException(pathError.m(), message);
                            }
                        }
                        break;
                    case 26:
                        base.Disconnect();
                        break;
                    case 3:
                        if (this.asyncTransfer) {
                            this.DownloadAsync();
                        }
                        else {
                            this.DownloadSerial();
                        }
                        break;
                    case 4:
                    case 5:
                        // Actions 4 and 5 share the upload code; inside it, 4 opens the file
                        // directly and 5 first reads the remote attributes to learn the existing
                        // size.
                        if (this.asyncTransfer) {
                            this.UploadAsync();
                        }
                        else {
                            this.UploadSerial();
                        }
                        break;
                    case 14:
                        string probePath = "";
                        // Probe for action 14: a path starting with the root from PacketFactory.H
                        // is used as is, any other is joined to remotePath. OpenTransfer opens it
                        // with currentAction 14 and the handle is closed in finally, so only the
                        // success or failure of the open is reported.
                        if (this.requestedPath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal)) {
                            probePath = this.requestedPath;
                        }
                        else {
                            probePath = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.requestedPath);
                        }
                        FileTransfer probe = null;
                        try {
                            probe = this.OpenTransfer(probePath, 0);
                        } finally {
                            if ((probe != null)) {
                                this.CloseFile(probe.j());
                            }
                        }
                        break;
                    case 6:
                        string deletePath = "";
                        if (this.requestedPath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal)) {
                            deletePath = this.requestedPath;
                        }
                        else {
                            deletePath = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.requestedPath);
                        }
                        // Remove packet (type 13); a status reply other than 0 is thrown by
                        // ReceiveResponse as 1103.
                        request = PacketFactory.j(13);
                        request.t(deletePath, this.IG());
                        this.SendAndReceive(request, 101, 0, "File delete");
                        break;
                    case 7:
                        // The new name is requestedPath, joined to remotePath unless it already
                        // starts at the root; the old name is remoteFile, always joined to
                        // remotePath.
                        string newPath = this.requestedPath;
                        if ((this.requestedPath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)) {
                            newPath = PacketFactory.f(this.allowBackslashInName, this.remotePath, newPath);
                        }
                        // Only version 1 is refused before sending; other versions send the rename
                        // packet (type 18) with the old and new paths.
                        if ((this.NegotiatedVersion == 1)) {
                            string renameMessage = ("Server does not support renaming (version " 
                                        + (this.NegotiatedVersion + ")."));
                            throw new ProtocolException(1104, renameMessage);
                        }
                        path = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.remoteFile);
                        request = PacketFactory.j(18);
                        request.t(path, this.IG());
                        request.t(newPath, this.IG());
                        this.SendAndReceive(request, 101, 0, "File rename");
                        break;
                    case 8:
                        this.ListDirectory();
                        break;
                    case 9:
                        // Starts from "/" when requestedPath begins with the KexAlgorithms.a
                        // separator, otherwise from remotePath, then appends each part of
                        // requestedPath split on that separator and sends a mkdir packet (type 14)
                        // per level.
                        string directoryPath = null;
                        if (this.requestedPath.StartsWith(KexAlgorithms.a, System.StringComparison.Ordinal)) {
                            directoryPath = "/";
                        }
                        else {
                            directoryPath = this.remotePath;
                        }
                        string[] pathParts = StringHelper.SS(this.requestedPath, KexAlgorithms.a);
                        if (this.ignoreMkdirPathErrors) {
                            // Every parent level is attempted and its errors are ignored, so
                            // existing parents do not stop the call; only the last level's mkdir
                            // may throw.
                            for (int partIndex = 0; (partIndex < (pathParts.Length - 1)); partIndex++) {
                                directoryPath = PacketFactory.f(this.allowBackslashInName, directoryPath, pathParts[partIndex]);
                                request = PacketFactory.j(14);
                                request.t(directoryPath, this.IG());
                                request.Sp(0);
                                if ((this.NegotiatedVersion >= 4)) {
                                    request.i(2);
                                }
                                try {
                                    this.SendAndReceive(request, 101, 0, "Make directory");
                                } catch (ProtocolException) {
                                }
                            }
                            directoryPath = PacketFactory.f(this.allowBackslashInName, directoryPath, pathParts[(pathParts.Length - 1)]);
                            request = PacketFactory.j(14);
                            request.t(directoryPath, this.IG());
                            request.Sp(0);
                            if ((this.NegotiatedVersion >= 4)) {
                                request.i(2);
                            }
                            this.SendAndReceive(request, 101, 0, "Make directory");
                        }
                        else {
                            // Each level is checked with FileExists first and created only when
                            // missing, so an existing path with all levels present sends no mkdir
                            // at all.
                            for (int partIndex = 0; (partIndex < pathParts.Length); partIndex++) {
                                directoryPath = PacketFactory.f(this.allowBackslashInName, directoryPath, pathParts[partIndex]);
                                if ((this.FileExists(directoryPath) == false)) {
                                    request = PacketFactory.j(14);
                                    request.t(directoryPath, this.IG());
                                    request.Sp(0);
                                    if ((this.NegotiatedVersion >= 4)) {
                                        request.i(2);
                                    }
                                    this.SendAndReceive(request, 101, 0, "Make directory");
                                }
                            }
                        }
                        break;
                    case 10:
                        string removePath = "";
                        // Remove-directory packet (type 15); a path beginning with the
                        // KexAlgorithms.a separator is used as is, any other is joined to
                        // remotePath.
                        if (this.requestedPath.StartsWith(KexAlgorithms.a, System.StringComparison.Ordinal)) {
                            removePath = this.requestedPath;
                        }
                        else {
                            removePath = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.requestedPath);
                        }
                        request = PacketFactory.j(15);
                        request.t(removePath, this.IG());
                        this.SendAndReceive(request, 101, 0, "Remove directory");
                        break;
                    case 11:
                        // Builds the new working directory. An empty or null request becomes ".";
                        // "." is not joined to remotePath, any other value is. The result is
                        // resolved with RealPath when Lr() is true and resolveRealPath is set.
                        path = this.requestedPath;
                        if (((path == null) 
                                    || (path.Length == 0))) {
                            path = ".";
                        }
                        if (((this.remotePath != null) 
                                    && ((this.remotePath.Length > 0) && (path.Equals(".") == false)))) {
                            path = PacketFactory.f(this.allowBackslashInName, this.remotePath, path);
                        }
                        if ((this.Lr() 
                                    && this.resolveRealPath)) {
                            path = this.RealPath(this.AppendSlash(path));
                        }
                        this.remotePath = path;
                        // The listing of the old directory no longer applies, so it is dropped.
                        this.directoryEntries.Clear();
                        break;
                    case 12:
                        // Action 12 requires fileAttributes to have been set; otherwise it fails
                        // with 1100 before sending anything.
                        if ((this.fileAttributes == null)) {
                            string attributesMessage = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
                            throw new ProtocolException(1100, attributesMessage);
                        }
                        FileTransfer attributeTarget = null;
                        try {
                            if ((this.sftpChannel != null)) {
                                this.sftpChannel.N(this.remotePath, this.remoteFile);
                            }
                            // At version 4 or higher the file is opened and its attributes set
                            // through the handle (type 10); otherwise they are set by path (type
                            // 9). The handle is closed in finally only while Lr() is true.
                            if ((this.NegotiatedVersion >= 4)) {
                                attributeTarget = this.OpenTransfer(this.remoteFile, this.startByte);
                            }
                            if ((attributeTarget != null)) {
                                request = PacketFactory.j(10);
                                request.SK(attributeTarget.j());
                            }
                            else {
                                path = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.remoteFile);
                                request = PacketFactory.j(9);
                                request.t(path, this.IG());
                            }
                            this.fileAttributes.cY(request, this.NegotiatedVersion);
                            this.SendAndReceive(request, 101, 0, "Set file properties");
                        } finally {
                            if (((this.NegotiatedVersion >= 4) 
                                        && (this.Lr() && (attributeTarget != null)))) {
                                this.CloseFile(attributeTarget.j());
                            }
                        }
                        // Re-reads the attributes after the change so fileAttributes shows what
                        // the server now holds.
                        this.fileAttributes = this.GetFileAttributes(this.remoteFile, this.getSymLinkAttrs);
                        break;
                    case 13:
                        this.fileAttributes = this.GetFileAttributes(this.remoteFile, this.getSymLinkAttrs);
                        break;
                    case 15:
                        this.CheckFileHash();
                        break;
                    case 16:
                        this.QuerySpaceInfo();
                        break;
                    case 27:
                        this.CopyRemoteFile();
                        break;
                    case 28:
                        this.CopyRemoteData();
                        break;
                }
            } catch (ProtocolException ex) {
                // The error goes to the listener first and is then kept in lastError; the return
                // still runs the finally block, which rethrows it unless suppressExceptions is
                // set.
                this.RaiseError(ex.m(), ex.l());
                this.lastError = ex;
                return;
            } finally {
                this.es();
                lock (((Buffers)(this)).s) {
                    // Still the running action at this point; requestedPath is kept only after
                    // action 1 and cleared after every other action.
                    if ((this.currentAction != 1)) {
                        this.requestedPath = "";
                    }
                    this.currentAction = previousAction;
                    if (((this.lastError != null) 
                                && (this.suppressExceptions == false))) {
                        // Throwing here skips the y() call and the sftpChannel.xb() call that
                        // follow.
                        throw this.lastError;
                    }
                    ((Buffers)(this)).y();
                }
                if ((this.sftpChannel != null)) {
                    this.sftpChannel.xb();
                }
            }
        }
        
        /// <summary>
        /// Returns attributes for a path joined to remotePath unless it already starts at the root.
        /// With useFxpStat a single stat packet is sent; otherwise the listing of remotePath is
        /// scanned for an entry named remoteFile, and null is returned when none matches.
        /// </summary>
        private FileAttributes2 GetFileAttributes(string path, bool linkAttributes) {
            if ((path.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)) {
                path = PacketFactory.f(this.allowBackslashInName, this.remotePath, path);
            }
            AmqpBuffer request;
            if (this.useFxpStat) {
                request = PacketFactory.j(linkAttributes ? (byte)7 : (byte)17);
                request.t(path, this.IG());
                if ((this.NegotiatedVersion >= 4)) {
                    // Versions 4 and above carry a flags field requesting attributes; 65535 is
                    // sent here.
                    request.Sp(65535);
                }
                return new ODataProvider.FileAttributes2(this.SendAndReceive(request, 105, 0, "Get file properties"), this.NegotiatedVersion);
            }
            this.OpenDirectory(this.remotePath);
            bool done = false;
            try {
                // Accepted status 1 lets the final status packet come back instead of being
                // thrown, and that status ends the loop.
                do {
                    this.CheckInterrupt();
                    request = PacketFactory.j(12);
                    request.SK(this.directoryHandle);
                    AmqpBuffer response = this.SendAndReceive(request, 104, 1, "Read remote directory");
                    if ((SessionRequest.uI(response) == 104)) {
                        int count = response.l();
                        for (int index = 0; (index < count); index++) {
                            string fileName = response.SW(this.IG());
                            // Up to version 3 each entry carries a second string after the name;
                            // it is read and discarded so the attributes parse from the right
                            // place.
                            if ((this.NegotiatedVersion <= 3)) {
                                response.SW(this.IG());
                            }
                            FileAttributes2 attributes = new ODataProvider.FileAttributes2(response, this.NegotiatedVersion);
                            if (fileName.Equals(this.remoteFile)) {
                                return attributes;
                            }
                        }
                    }
                    else {
                        if ((SessionRequest.uI(response) == 101)) {
                            done = true;
                        }
                    }
                } while ((done == false));
            } finally {
                // The directory handle is closed in finally, including when a match returns early
                // from the loop.
                this.CloseDirectory();
            }
            return null;
        }
        
        /// <summary>
        /// Sends the extended "check-file-handle" request for remoteFile opened at startByte, then
        /// hashes localFile with the algorithm the server names and compares the bytes. Any
        /// difference, or a hash of different length, throws 1109; the remote handle is closed in
        /// finally.
        /// </summary>
        private void CheckFileHash() {
            FileTransfer transfer = null;
            try {
                transfer = this.OpenTransfer(this.remoteFile, this.startByte);
                AmqpBuffer request = PacketFactory.j(200);
                request.SD("check-file-handle");
                request.SK(transfer.j());
                // md5 is left out of the offered algorithms when Buffers.hdr is true.
                request.SD((Buffers.hdr ? "sha256,sha224,sha384,sha512,sha1" : "sha256,sha224,sha384,sha512,sha1,md5"));
                request.Su(0);
                request.Su(0);
                request.Sp(0);
                AmqpBuffer response = this.SendAndReceive(request, 201, 0, "Check file hash");
                string algorithm = response.Sr();
                byte[] remoteHash = response.Se(response.g());
                ByteBuffer localHash = new ODataProvider.ByteBuffer();
                // Any failure reading or hashing the local file is ignored, leaving localHash
                // empty; with a non-empty remote hash the lengths then differ and 1109 is thrown.
                try {
                    long fileLength = new SchemaPath(this.localFile).m();
                    localHash.H(PacketFactory.P(this.localFile, 0, fileLength, algorithm));
                } catch (System.Exception) {
                }
                if ((localHash.E() == remoteHash.Length)) {
                    bool equal = true;
                    for (int index = 0; (index < remoteHash.Length); index++) {
                        if ((localHash.VK(index) != remoteHash[index])) {
                            equal = false;
                            break;
                        }
                    }
                    if (equal) {
                        return;
                    }
                }
                throw new ProtocolException(
                        1109, 
                        "Hashes do not match. The remote file is different from the localfile.");
            } finally {
                if ((transfer != null)) {
                    this.CloseFile(transfer.j());
                }
            }
        }
        
        private void QuerySpaceInfo() {
            AmqpBuffer request = PacketFactory.j(200);
            request.SD("statvfs@openssh.com");
            request.SD(this.remotePath);
            AmqpBuffer response = new ODataProvider.AmqpBuffer();
            try {
                response = this.SendAndReceive(request, 201, 0, "Statvfs");
                long blockSize = 0;
                long totalBlocks = 0;
                long freeBlocks = 0;
                // Eleven values are read in order; the first is the block size, the third the
                // total block count and the fourth the free block count. With 4096, 1000 and 250,
                // totalSpace is 4096000 and freeSpace 1024000.
                blockSize = response.Z();
                response.Z();
                totalBlocks = response.Z();
                freeBlocks = response.Z();
                response.Z();
                response.Z();
                response.Z();
                response.Z();
                response.Z();
                response.Z();
                response.Z();
                this.freeSpace = (freeBlocks * blockSize);
                this.totalSpace = (totalBlocks * blockSize);
                // Returns on success so the fallback request is only sent when the first query or
                // its parsing threw.
                return;
            } catch (System.Exception ex) {
                this.freeSpace = (this.totalSpace = 0);
                this.RaiseError(ex.GetHashCode(), ProtocolException.K(ex));
            }
            request = PacketFactory.j(200);
            request.SD("space-available");
            request.SD(this.remotePath);
            response = new ODataProvider.AmqpBuffer();
            try {
                response = this.SendAndReceive(request, 201, 0, "Query avaliable space");
            } catch (System.Exception ex) {
                this.freeSpace = (this.totalSpace = 0);
                this.RaiseError(ex.GetHashCode(), ProtocolException.K(ex));
                return;
            }
            try {
                long bytesOnDevice = 0;
                long unusedBytesOnDevice = 0;
                long bytesAvailableToUser = 0;
                long unusedBytesAvailableToUser = 0;
                bytesOnDevice = response.Z();
                unusedBytesOnDevice = response.Z();
                bytesAvailableToUser = response.Z();
                unusedBytesAvailableToUser = response.Z();
                response.l();
                // Prefers the device-wide values and falls back to the per-user ones when a device
                // value is 0: unused bytes on device 0 and unused bytes for the user 500 gives
                // freeSpace 500.
                this.freeSpace = ((unusedBytesOnDevice > 0) ? unusedBytesOnDevice : unusedBytesAvailableToUser);
                this.totalSpace = ((bytesOnDevice > 0) ? bytesOnDevice : bytesAvailableToUser);
            } catch (System.Exception) {
                this.freeSpace = (this.totalSpace = 0);
            }
        }
        
        /// <summary>
        /// Copies a file from the remote host to another file on the remote host.
        /// </summary>
        public void CopyRemoteFile() {
            // Sends the extended "copy-file" request with source remoteFile and destination
            // copyDestination, each joined to remotePath unless it starts at the root, followed by
            // allowResume.
            string sourcePath = this.remoteFile;
            if ((sourcePath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)) {
                sourcePath = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.remoteFile);
            }
            string destinationPath = this.copyDestination;
            if ((destinationPath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)) {
                destinationPath = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.copyDestination);
            }
            AmqpBuffer request = PacketFactory.j(200);
            request.SD("copy-file");
            request.SD(sourcePath);
            request.SD(destinationPath);
            request.m(this.allowResume);
            this.SendAndReceive(request, 101, 0, "Copy remote file");
        }
        
        /// <summary>
        /// Copies data from one remote file to another file on the remote host.
        /// </summary>
        public void CopyRemoteData() {
            // Opens the source and destination files, then sends the extended "copy-data" request
            // with the source handle, startByte, copyLength, the destination handle and
            // copyWriteOffset. Both handles are closed in finally whether or not the copy
            // succeeds.
            FileTransfer source = null;
            FileTransfer destination = null;
            try {
                string sourcePath = this.remoteFile;
                if ((sourcePath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)) {
                    sourcePath = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.remoteFile);
                }
                try {
                    // currentAction is set to 3 for the source and 4 for the destination so that
                    // OpenTransfer and PacketFactory.R open them in download and upload mode, and
                    // it is put back to 28 in each finally. Action 3 also makes OpenTransfer read
                    // the source's attributes first.
                    this.currentAction = 3;
                    source = this.OpenTransfer(sourcePath, 0);
                } finally {
                    this.currentAction = 28;
                }
                string destinationPath = this.copyDestination;
                if ((destinationPath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)) {
                    destinationPath = PacketFactory.f(this.allowBackslashInName, this.remotePath, this.copyDestination);
                }
                try {
                    this.currentAction = 4;
                    destination = this.OpenTransfer(destinationPath, this.copyWriteOffset);
                } finally {
                    this.currentAction = 28;
                }
                AmqpBuffer request = PacketFactory.j(200);
                request.SD("copy-data");
                request.SK(source.j());
                request.Su(this.startByte);
                request.Su(this.copyLength);
                request.SK(destination.j());
                request.Su(this.copyWriteOffset);
                this.SendAndReceive(request, 101, 0, "Copy remote data");
            } finally {
                if ((source != null)) {
                    this.CloseHandle(source.j());
                }
                if ((destination != null)) {
                    this.CloseHandle(destination.j());
                }
            }
        }
        
        /// <summary>
        /// One request/response round trip: the request is sent, then the reply is awaited under
        /// the id SendPacket just assigned. lastStatusCode is reset first so callers only see the
        /// status of this reply.
        /// </summary>
        private AmqpBuffer SendAndReceive(AmqpBuffer request, byte expectedType, int acceptedStatus, string context) {
            try {
                lock (((Buffers)(this)).s) {
                    this.waitingForResponse = true;
                    this.lastStatusCode = 0;
                }
                this.SendPacket(request);
                // requestId is read after SendPacket has incremented it, so the id awaited is the
                // one just sent.
                return this.ReceiveResponse(expectedType, acceptedStatus, this.requestId, context);
            } finally {
                lock (((Buffers)(this)).s) {
                    this.waitingForResponse = false;
                    CollectionHelper.W(((Buffers)(this)).s);
                }
            }
        }
        
        /// <summary>
        /// Sends a SFTP packet directly to the SFTP server and returns the response.
        /// </summary>
        /// <param name="packetHex">A <see cref = "string">string</see> containing the package to send in hex encoding</param>
        /// <returns>The result of the sftp packet send.</returns>
        private string SendRawPacket(string packetHex) {
            // Sends caller-supplied bytes, converted by ve, as a packet body and returns the reply
            // converted by va. Expected type 0 with accepted status -1 turns off the status and
            // type checks, but SendPacket still overwrites the request id unless the type byte is
            // 1.
            byte[] data = this.ve(packetHex);
            AmqpBuffer request = new ODataProvider.AmqpBuffer();
            // The leading field reserves the length slot that SendPacket overwrites, so the
            // caller's first byte lands where SendPacket reads the type.
            request.Sp(0);
            request.C(data);
            AmqpBuffer response = this.SendAndReceive(request, 0, -1, "");
            return this.va(response.W());
        }
        
        protected internal override bool IsReadyToSend() {
            // Adds the gnn flag to the base readiness test; SendPacket loops on ha() while this
            // returns false.
            return (base.IsReadyToSend() && (this.gnn != true));
        }
        
        /// <summary>
        /// Writes one packet at a time: callers wait while another send is in progress and until
        /// IsReadyToSend is true. The length field is set to the packet size minus 4 (a 13-byte
        /// packet gets 9), and every type except 1 gets the next request id at index 5.
        /// </summary>
        private void SendPacket(AmqpBuffer packet) {
            lock (((Buffers)(this)).s) {
                while (this.sending) {
                    this.ha();
                }
                if ((this.sending == false)) {
                    while ((this.IsReadyToSend() == false)) {
                        this.ha();
                    }
                }
                // The flag is set inside the lock but the write happens outside it, so other
                // threads can still take the lock while this packet goes out.
                this.sending = true;
            }
            try {
                packet.g(0, ((long)((packet.S() - 4))));
                if ((packet.u(4) != 1)) {
                    int id = ++this.requestId;
                    packet.g(5, ((long)(id)));
                }
                this.channel.P(packet.y(), 0, packet.S());
            } finally {
                // Logged and released in finally, so a failed write still frees the next sender.
                this.LogPacket(packet, true);
                lock (((Buffers)(this)).s) {
                    this.sending = false;
                    CollectionHelper.W(((Buffers)(this)).s);
                }
            }
        }
        
        /// <summary>
        /// This method waits until a packet with the specified ID is received.
        /// If this packet is a status packet its status code is checked and
        /// set as the exception code if it is an error status.
        /// </summary>
        protected internal AmqpBuffer ReceiveResponse(int expectedType, int acceptedStatus, int expectedId, string context) {
            // Takes the oldest queued packet and checks it against the expected id, except for
            // version packets. A status packet whose code is neither 0 nor acceptedStatus throws
            // 1103; any other type that differs from expectedType throws 1105. acceptedStatus -1
            // turns both checks off. Because status 0 is never an error, a status-0 packet is
            // returned whatever type was expected.
            lock (((Buffers)(this)).s) {
                this.waitingForResponse = true;
                try {
                    // Loops on ha() until a packet arrives and fails with 1001 if Lr() becomes
                    // false while waiting.
                    while ((this.incomingPackets.Count == 0)) {
                        this.ha();
                        if ((this.Lr() == false)) {
                            string waitMessage = "Encountered error while waiting for packet: server disconnected.";
                            throw new ProtocolException(1001, waitMessage);
                        }
                    }
                } finally {
                    this.waitingForResponse = false;
                    CollectionHelper.W(((Buffers)(this)).s);
                }
            }
            // The oldest packet is taken even if it belongs to a different request; the id check
            // below then throws 1105, so serial callers must await their own replies in send
            // order.
            AmqpBuffer packet = ((AmqpBuffer)(this.incomingPackets[0]));
            this.incomingPackets.RemoveAt(0);
            int packetType = SessionRequest.uI(packet);
            try {
                if ((packetType != 2)) {
                    this.lastResponseId = packet.l();
                    if ((this.lastResponseId != expectedId)) {
                        string idMessage = ((((context + " failed: received invalid response from server (expected response id ") 
                                    + (expectedId + "; received ")) 
                                    + (this.lastResponseId + ").")));
                        throw new ProtocolException(1105, idMessage);
                    }
                }
                if ((acceptedStatus != -1)) {
                    if ((packetType == 101)) {
                        this.lastStatusCode = packet.l();
                        if (((this.lastStatusCode != 0) 
                                    && (this.lastStatusCode != acceptedStatus))) {
                            string statusText = null;
                            // Above version 2 the message comes from the status packet; otherwise
                            // PacketFactory.W supplies text for the code. Reading 4 while "Write
                            // remote file" is expected gives "Write remote file failed [4]:
                            // <text>." with a period added when missing.
                            if ((this.NegotiatedVersion > 2)) {
                                statusText = packet.SW(this.IG());
                            }
                            else {
                                statusText = PacketFactory.W(this.lastStatusCode);
                            }
                            string statusMessage = (((context + " failed [") 
                                        + (this.lastStatusCode + "]")));
                            if (((statusText != null) 
                                        && (statusText.Length > 0))) {
                                statusMessage = (statusMessage + (": " + statusText));
                            }
                            if ((statusMessage.EndsWith(".", System.StringComparison.Ordinal) == false)) {
                                statusMessage = (statusMessage + ".");
                            }
                            throw new ProtocolException(1103, statusMessage);
                        }
                    }
                    else {
                        if ((packetType != expectedType)) {
                            string typeMessage = ((((context + " failed: received invalid response from server (expected response type ") 
                                        + (expectedType + "; received ")) 
                                        + (packetType + ").")));
                            throw new ProtocolException(1105, typeMessage);
                        }
                    }
                }
                // The reply is held back until channel.xy() is positive, looping on ha()
                // meanwhile.
                while ((this.channel.xy() <= 0L)) {
                    this.ha();
                }
                return packet;
            } finally {
                // Logged in finally so that rejected packets appear in the log as well.
                this.LogPacket(packet, false);
            }
        }
        
        private void CloseHandle(byte[] handle) {
            // Skipped while Lr() is false, and for an empty handle as compared by ByteBuffer.Q, so
            // closing twice or after a disconnect sends nothing.
            if ((this.Lr() == false)) {
                return;
            }
            if ((ByteBuffer.Q(handle, Buffers.Empty2) == false)) {
                AmqpBuffer request = PacketFactory.j(4);
                request.SK(handle);
                this.SendAndReceive(request, 101, 0, "Close file handle");
            }
        }
        
        /// <summary>
        /// Cleanup for transfer lists: each transfer not yet marked by Z() gets sg(), and any
        /// non-empty remote handle is closed while Lr() is true.
        /// </summary>
        private void CloseTransfers(ObjectList2 transfers) {
            for (int index = 0; (index < transfers.Count); index++) {
                FileTransfer transfer = ((FileTransfer)(transfers[index]));
                if ((transfer.Z() == false)) {
                    transfer.sg();
                }
                if ((((transfer.j() != null) 
                            && (transfer.j().Length > 0)) 
                            && this.Lr())) {
                    this.CloseFile(transfer.j());
                }
            }
        }
        
        /// <summary>
        /// Opens a remote directory and leaves the directory open.
        /// </summary>
        /// <remarks><para>Call <see cref = "SftpFileSession.CloseDirectory">CloseDirectory</see> to close the remote directory when finished.</para></remarks>
        public void OpenDirectory(string directory) {
            // Sends an open-directory packet (type 11) and keeps the returned handle for the
            // read-directory loop; CloseDirectory must be called afterwards.
            if (this.useSftpChannel) {
                this.sftpChannel.ql(directory);
                return;
            }
            AmqpBuffer request = PacketFactory.j(11);
            request.t(directory, this.IG());
            AmqpBuffer response = this.SendAndReceive(request, 102, 0, "Open remote directory");
            this.directoryHandle = response.SS();
        }
        
        /// <summary>
        /// Closes the directory if it is currently open.
        /// </summary>
        public void CloseDirectory() {
            if (this.useSftpChannel) {
                this.sftpChannel.xl();
                return;
            }
            this.CloseHandle(this.directoryHandle);
            // Reset to the empty handle so that a second close is skipped by CloseHandle.
            this.directoryHandle = Buffers.Empty2;
        }
        
        /// <summary>
        /// Lists remotePath: reads entries in batches until the final status packet, filters each
        /// name against the masks, and stores and reports each kept entry through
        /// AddDirectoryEntry. Start and done events bracket the listing; the done event is sent
        /// only when no exception left the loop.
        /// </summary>
        private void ListDirectory() {
            this.directoryEntries.Clear();
            if (((this.remotePath == null) 
                        || (this.remotePath.Length == 0))) {
                string message = "You must set RemotePath before attempting to list the directory.";
                throw new ProtocolException(1106, message);
            }
            this.OpenDirectory(this.remotePath);
            bool done = false;
            try {
                this.NotifyFileStart(1, "", this.remotePath);
                do {
                    this.CheckInterrupt();
                    AmqpBuffer request = PacketFactory.j(12);
                    request.SK(this.directoryHandle);
                    AmqpBuffer response = this.SendAndReceive(request, 104, 1, "Read remote directory");
                    if ((SessionRequest.uI(response) == 104)) {
                        int count = response.l();
                        // A batch with no entries is logged and ends the loop, so a server that
                        // keeps sending empty batches cannot keep the listing going.
                        if ((count == 0)) {
                            this.OnAuthError(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
                            done = true;
                        }
                        for (int index = 0; (index < count); index++) {
                            string fileName = response.SW(this.IG());
                            string longName = fileName;
                            // Up to version 3 the second string is the long form of the entry;
                            // from version 4 on the short name is used for both.
                            if ((this.NegotiatedVersion <= 3)) {
                                longName = response.SW(this.IG());
                            }
                            FileAttributes2 attributes = new ODataProvider.FileAttributes2(response, this.NegotiatedVersion);
                            this.currentAttributes = attributes;
                            DirectoryEntry entry = new ODataProvider.DirectoryEntry(longName, fileName, attributes.gjs, attributes.gjt, attributes.T, this.FormatTime(attributes.G));
                            // An entry is kept outright only when ia is true for both remoteFile
                            // and excludeFileMask; otherwise the masks below decide.
                            bool include = (StringHelper.ia(this.remoteFile) 
                                        && StringHelper.ia(this.excludeFileMask));
                            if ((include == false)) {
                                // With a delimiter, remoteFile and excludeFileMask are split into
                                // several masks: a name is kept if it matches any include mask (or
                                // there are none) and no exclude mask. For example, with delimiter
                                // "|" and remoteFile "a|b", a name matching either "a" or "b" is
                                // kept unless an exclude mask also matches it.
                                if (!(StringHelper.ia(this.fileMaskDelimiter))) {
                                    if (!(StringHelper.ia(this.remoteFile))) {
                                        string[] masks = StringHelper.MF(this.remoteFile, this.fileMaskDelimiter, true);
                                        for (int maskIndex = 0; ((maskIndex < masks.Length) 
                                                    && (include == false)); maskIndex++) {
                                            include = TextMatcher.N(fileName, masks[maskIndex], this.ignoreFileMaskCasing);
                                        }
                                    }
                                    else {
                                        include = true;
                                    }
                                    if (!(StringHelper.ia(this.excludeFileMask))) {
                                        string[] excludeMasks = StringHelper.MF(this.excludeFileMask, this.fileMaskDelimiter, true);
                                        bool excluded = false;
                                        for (int maskIndex = 0; ((maskIndex < excludeMasks.Length) 
                                                    && (excluded == false)); maskIndex++) {
                                            excluded = TextMatcher.N(fileName, excludeMasks[maskIndex], this.ignoreFileMaskCasing);
                                        }
                                        if (excluded) {
                                            include = false;
                                        }
                                    }
                                }
                                else {
                                    // Without a delimiter each mask is used whole: the name must
                                    // match remoteFile when one is set, and a match with
                                    // excludeFileMask drops it.
                                    if (!(StringHelper.ia(this.remoteFile))) {
                                        include = TextMatcher.N(fileName, this.remoteFile, this.ignoreFileMaskCasing);
                                    }
                                    else {
                                        include = true;
                                    }
                                    if ((!(StringHelper.ia(this.excludeFileMask)) 
                                                && TextMatcher.N(fileName, this.excludeFileMask, this.ignoreFileMaskCasing))) {
                                        include = false;
                                    }
                                }
                            }
                            if (include) {
                                this.AddDirectoryEntry(entry);
                            }
                            // Cleared after each entry so that the Attr* options only return data
                            // during the listener callback for that entry.
                            this.currentAttributes = null;
                        }
                    }
                    else {
                        if ((SessionRequest.uI(response) == 101)) {
                            done = true;
                        }
                    }
                } while ((done == false));
            } finally {
                this.CloseDirectory();
            }
            this.NotifyFileDone(1, "", this.remotePath);
        }
        
        /// <summary>
        /// Opens a file for reading (mode 3) or writing (mode 4), the same codes as the download
        /// and upload actions, and returns the raw handle.
        /// </summary>
        public byte[] OpenRemoteHandle(string directory, string fileName, bool write) {
            if (this.useSftpChannel) {
                return this.sftpChannel.Q(directory, fileName, write);
            }
            AmqpBuffer request = PacketFactory.R(directory, fileName, (write ? 4 : 3), 0, this.NegotiatedVersion, this.transferMode, this.allowResume, this.allowBackslashInName, Buffers.V, this.IG());
            return this.SendAndReceive(request, 102, 0, "Open remote file").SS();
        }
        
        /// <summary>
        /// Opens path for the running action and wraps the handle in a FileTransfer. An empty path
        /// throws 1107. Action 3 always, and action 5 when the file exists, read the remote
        /// attributes first.
        /// </summary>
        private FileTransfer OpenTransfer(string path, long offset) {
            if ((path.Length == 0)) {
                string message = "You must set RemoteFile before attempting a download or upload.";
                throw new ProtocolException(1107, message);
            }
            FileAttributes2 attributes = null;
            // For action 5 FileExists adds a stat round trip before the attribute read.
            if (((this.currentAction == 3) 
                        || ((this.currentAction == 5) 
                        && this.FileExists(path)))) {
                attributes = this.GetFileAttributes(path, false);
            }
            AmqpBuffer request = PacketFactory.R(this.remotePath, path, this.currentAction, offset, this.NegotiatedVersion, this.transferMode, this.allowResume, this.allowBackslashInName, Buffers.V, this.IG());
            AmqpBuffer response = this.SendAndReceive(request, 102, 0, "Open remote file");
            FileTransfer transfer = new ODataProvider.FileTransfer(path, response.SS());
            // Action 5 starts from the remote size T when attributes were read, so data goes after
            // what is already there; for example, a 1000-byte remote file gives X(1000). Other
            // actions start at offset.
            if (((this.currentAction == 5) 
                        && (attributes != null))) {
                transfer.X(attributes.T);
            }
            else {
                transfer.X(offset);
            }
            transfer.i = this.transferLimit;
            // The size and the three times come from the attributes when they were read; otherwise
            // the transfer keeps its defaults.
            if ((attributes != null)) {
                transfer.d(attributes.T);
                transfer.S(attributes.G);
                transfer.y(attributes.gjw);
                transfer.A(attributes.I);
            }
            return transfer;
        }
        
        public void CloseFile(byte[] handle) {
            if (this.useSftpChannel) {
                this.sftpChannel.qd(handle);
                return;
            }
            this.CloseHandle(handle);
        }
        
        /// <summary>
        /// Starts queued transfers while at least one name pair is waiting and fewer than
        /// simultaneousTransferLimit are active. With a limit of 5, 3 active and 3 pairs waiting,
        /// two are started. A pair that fails to open is reported and skipped, and the loop goes
        /// on.
        /// </summary>
        private void QueueNextTransfers(ObjectList2 transfers) {
            lock (((Buffers)(this)).s) {
                while (((this.queuedTransfers.Count >= 2) 
                            && (transfers.Count < this.simultaneousTransferLimit))) {
                    if ((this.Lr() == false)) {
                        string message = "Connection closed unexpectedly.";
                        throw new ProtocolException(32000, message);
                    }
                    string remoteName = ((string)(this.queuedTransfers[0]));
                    string localName = ((string)(this.queuedTransfers[1]));
                    this.queuedTransfers.RemoveAt(0);
                    this.queuedTransfers.RemoveAt(0);
                    try {
                        FileTransfer transfer = null;
                        // Downloads open the remote file at offset 0 and then the local target;
                        // uploads open the local source first, so a missing local file fails
                        // before any remote packet is sent.
                        if ((this.currentAction == 3)) {
                            transfer = this.OpenTransfer(remoteName, 0);
                            transfer.A(localName, this.allowResume);
                            this.NotifyFileStart(1, transfer.sW(), transfer.sC());
                        }
                        else {
                            long[] fileSize = new long[1];
                            ByteSink input = null;
                            try {
                                input = FileTransfer.R(localName, fileSize, 0);
                                transfer = this.OpenTransfer(remoteName, 0);
                                transfer.g(localName, input, true);
                                transfer.d(fileSize[0]);
                                this.NotifyFileStart(0, transfer.sW(), transfer.sC());
                            } catch (ProtocolException openError) {
                                // The local source is closed before rethrowing so a failed remote
                                // open does not leave it open; the catch below then reports the
                                // error for this pair.
                                if ((input != null)) {
                                    try {
                                        input.hV();
                                    } catch (System.IO.IOException) {
                                    }
                                }
                                throw openError;
                            }
                        }
                        if ((transfer != null)) {
                            transfers.Add(transfer);
                        }
                    } catch (ProtocolException ex) {
                        this.ReportTransferError(ex.m(), ex.l(), localName, remoteName);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the contents of a symbolic link specified by <b>path</b>.
        /// Requires SFTP protocol version 3 or greater.
        /// </summary>
        private string ReadLink(string path) {
            // Reads a symbolic link's target (type 19); versions below 3 fail with 1103 before
            // sending anything.
            if ((this.NegotiatedVersion < 3)) {
                throw new ProtocolException(1103, ("Not supported for SFTP version " + (this.NegotiatedVersion + "")));
            }
            AmqpBuffer request = PacketFactory.j(19);
            request.t(path, this.IG());
            // Status 5 is accepted instead of thrown, and is then turned into 1106 with a message
            // naming the path.
            AmqpBuffer response = this.SendAndReceive(request, 104, 5, "Read link.");
            if ((this.lastStatusCode == 5)) {
                string message = ("Cannot resolve symbol link \"" + (path + "\": link target does not exist."));
                throw new ProtocolException(1106, message);
            }
            // The first value is read and dropped; the name that follows it is returned.
            response.l();
            path = response.SW(this.IG());
            return path;
        }

        /// <summary>
        /// Pipelined download. Each transfer moves through ggi states: 0 sends a stat and waits in
        /// 2, 3 sends the open and waits in 4, 5 issues reads, 6 sends the close and waits in 7,
        /// and 10 means done. State 1 marks a transfer whose Z() is true. After each send step one
        /// waiting reply is handled, routed to the transfer that owns the lowest pending request
        /// id.
        /// </summary>
        private void DownloadAsync()
        {
            ObjectList2 transfers = new ObjectList2();
            bool throwErrors = false;
            lock (((Buffers)(this)).s)
            {
                // With nothing queued, one transfer is built from remoteFile and localFile
                // starting at startByte, and errors are thrown to the caller instead of reported.
                if (this.queuedTransfers.Count <= 0)
                {
                    throwErrors = true;
                    FileTransfer single = new ODataProvider.FileTransfer(this.remoteFile, null);
                    single.i = this.transferLimit;
                    single.X(this.startByte);
                    single.K(this.startByte);
                    single.j(this.localFile);
                    single.W(this.remoteFile);
                    single.ggi.v(this.maxOutstandingPackets);
                    // With useFxpStat the transfer starts at state 0 so the size is read before
                    // opening; otherwise it starts at 3 and opens straight away.
                    if (this.useFxpStat)
                    {
                        single.ggi.d(0);
                    }
                    else
                    {
                        single.ggi.d(3);
                    }
                    try
                    {
                        // downloadStream, when set, replaces the local file, with cfn passed along
                        // to the transfer.
                        if (this.downloadStream != null)
                        {
                            single.Q(this.downloadStream, this.cfn);
                        }
                        else
                        {
                            single.A(this.localFile, this.allowResume);
                        }
                    }
                    catch (ProtocolException ex)
                    {
                        try
                        {
                            single.sg();
                        }
                        catch (ProtocolException)
                        {
                        }
                        throw ex;
                    }
                    transfers.Add(single);
                    this.NotifyFileStart(1, single.sW(), single.sC());
                    // Reset once the single transfer holds its offset, so later calls start at 0
                    // unless StartByte is set again.
                    this.startByte = 0;
                }
            }
            if (this.Lr() == false)
            {
                string message = "Connection closed unexpectedly.";
                throw new ProtocolException(32000, message);
            }

            lock (((Buffers)(this)).s)
            {
                try
                {
                    // Runs until no name pairs are queued and no transfers remain; queued pairs
                    // are started as slots free up.
                    while ((this.queuedTransfers.Count > 0) || (transfers.Count > 0))
                    {
                        if (this.queuedTransfers.Count > 0)
                        {
                            // Interrupted with no active transfers, the method returns and leaves
                            // the rest of the queue untouched.
                            if (this.interrupted && (transfers.Count == 0))
                            {
                                return;
                            }
                            while ((this.interrupted == false) && (this.queuedTransfers.Count >= 2 && (transfers.Count < this.simultaneousTransferLimit)))
                            {
                                if (this.Lr() == false)
                                {
                                    string closedMessage = "Connection closed unexpectedly.";
                                    throw new ProtocolException(32000, closedMessage);
                                }
                                string remoteName = ((string)this.queuedTransfers[0]);
                                string localName = ((string)this.queuedTransfers[1]);
                                this.queuedTransfers.RemoveAt(0);
                                this.queuedTransfers.RemoveAt(0);
                                try
                                {
                                    FileTransfer queued = new ODataProvider.FileTransfer(remoteName, null);
                                    queued.j(localName);
                                    queued.W(remoteName);
                                    queued.ggi.v(this.maxOutstandingPackets);
                                    if (this.useFxpStat)
                                    {
                                        queued.ggi.d(0);
                                    }
                                    else
                                    {
                                        queued.ggi.d(3);
                                    }
                                    queued.A(localName, this.allowResume);
                                    this.NotifyFileStart(1, queued.sW(), queued.sC());
                                    transfers.Add(queued);
                                }
                                catch (ProtocolException ex)
                                {
                                    this.ReportTransferError(ex.m(), ex.l(), localName, remoteName);
                                }
                            }
                        }
                        for (int index = 0; index < transfers.Count; index++)
                        {
                            if (this.Lr() == false)
                            {
                                string closedMessage = "Connection closed unexpectedly.";
                                throw new ProtocolException(32000, closedMessage);
                            }
                            FileTransfer transfer = (FileTransfer)(transfers[index]);
                            if (transfer.Z())
                            {
                                transfer.ggi.d(1);
                            }
                            else
                            {
                                // On interrupt, a transfer in state 4 or 5 moves to 6 so its
                                // handle is closed, and one at 3 or below moves straight to 10
                                // because it has no handle yet.
                                if (this.interrupted && (transfer.ggi.d() == false))
                                {
                                    // Only states 4 and 5 satisfy 3 < B() < 6.
                                    if ((3 < transfer.ggi.B()) && (transfer.ggi.B() < 6))
                                    {
                                        transfer.ggi.d(6);
                                    }
                                    else
                                    {
                                        if (transfer.ggi.B() <= 3)
                                        {
                                            transfer.ggi.d(10);
                                        }
                                    }
                                }
                                if ((transfer.ggi.B() == 0) && (transfer.ggi.d() == false))
                                {
                                    if (transfer.sC().Length == 0)
                                    {
                                        string emptyMessage = "You must set RemoteFile before attempting a download or upload.";
                                        throw new ProtocolException(1107, emptyMessage);
                                    }
                                    string statPath = transfer.sC();
                                    if (statPath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)
                                    {
                                        statPath = PacketFactory.f(this.allowBackslashInName, this.remotePath, transfer.sC());
                                    }
                                    AmqpBuffer statRequest = PacketFactory.j(17);    // SSH_FXP_STAT
                                    statRequest.t(statPath, this.IG());
                                    if (this.NegotiatedVersion >= 4)
                                    {
                                        statRequest.Sp(65535);
                                    }
                                    this.SendPacket(statRequest);
                                    // The id just assigned by SendPacket is recorded so the reply
                                    // can be matched to this transfer later.
                                    transfer.ggi.A(this.requestId);
                                    transfer.ggi.d(2);
                                }
                                else
                                {
                                    if ((transfer.ggi.B() == 3) && (transfer.ggi.d() == false))
                                    {
                                        AmqpBuffer openRequest = PacketFactory.R(this.remotePath, transfer.sC(), this.currentAction, this.startByte, this.NegotiatedVersion, this.transferMode, this.allowResume, this.allowBackslashInName, Buffers.V, this.IG());
                                        this.SendPacket(openRequest);
                                        transfer.ggi.A(this.requestId);
                                        transfer.ggi.d(4);
                                    }
                                    else
                                    {
                                        if ((transfer.ggi.B() == 5) && (transfer.ggi.d() == false))
                                        {
                                            // The window is C() minus K(). A read is sent either
                                            // when the size is unknown or already passed and no
                                            // read is pending (one at a time), or while within the
                                            // size and the window is below channel.N(). Nothing is
                                            // sent in any other case.
                                            long outstanding = transfer.C() - transfer.K();
                                            long readOffset = transfer.C();
                                            if ((transfer.d() == 0 || readOffset > transfer.d()) && transfer.ggi.f() == 0 || readOffset <= transfer.d() && outstanding < this.channel.N())
                                            {
                                                AmqpBuffer readRequest = PacketFactory.j(5);    // SSH_FXP_READ
                                                readRequest.SK(transfer.j());
                                                readRequest.Su(readOffset);
                                                // The last read in the window is shortened to fit:
                                                // with channel.N() = 100000, a window of 80000 and
                                                // maxDataSize 32768, 100000 < 112768, so 20000 bytes
                                                // are asked for. With a window of 0, maxDataSize is
                                                // asked for.
                                                if ((this.channel.N() < outstanding + this.maxDataSize) && outstanding < this.channel.N())
                                                {
                                                    readRequest.Sh(this.channel.N() - outstanding);
                                                    transfer.K(readOffset + this.channel.N() - outstanding);
                                                }
                                                else
                                                {
                                                    readRequest.Sp(this.maxDataSize);
                                                    transfer.K(readOffset + this.maxDataSize);
                                                }
                                                this.SendPacket(readRequest);
                                                transfer.ggi.A(this.requestId);
                                            }
                                        }
                                        else
                                        {
                                            if ((transfer.ggi.B() == 6) && (transfer.ggi.d() == false))
                                            {
                                                AmqpBuffer closeRequest = PacketFactory.j(4);    // SSH_FXP_CLOSE
                                                closeRequest.SK(transfer.j());
                                                this.SendPacket(closeRequest);
                                                transfer.ggi.A(this.requestId);
                                                transfer.ggi.d(7);
                                            }
                                        }
                                    }
                                }
                                // Called after each transfer's send step, before the incoming
                                // queue is checked.
                                this.ha();
                                ProtocolException error = null;
                                try
                                {
                                    if (this.incomingPackets.Count > 0)
                                    {
                                        // Among transfers with ggi.f() above 0 the one with the
                                        // smallest ggi.y() is chosen, and the reply is applied to
                                        // it rather than to the transfer the loop is on.
                                        int lowestId = this.requestId;
                                        for (int pending = 0; (pending < transfers.Count); pending++)
                                        {
                                            FileTransfer candidate = ((FileTransfer)(transfers[pending]));
                                            if ((candidate.ggi.f() > 0) && (candidate.ggi.y() < lowestId))
                                            {
                                                transfer = candidate;
                                                lowestId = candidate.ggi.y();
                                            }
                                        }
                                        // A first queued packet with an id above the lowest
                                        // pending one is left for a later pass.
                                        if (((AmqpBuffer)this.incomingPackets[0]).g(1) > lowestId)
                                        {
                                            continue;
                                        }
                                        if (transfer.ggi.B() == 2)
                                        {
                                            // The attributes are kept in ggi.gfz and copied onto
                                            // the transfer once the open succeeds.
                                            AmqpBuffer attributesResponse = this.ReceiveResponse(105, 0, lowestId, "Get file properties");
                                            transfer.ggi.gfz = new ODataProvider.FileAttributes2(attributesResponse, this.NegotiatedVersion);
                                            transfer.ggi.Q(lowestId);
                                            transfer.ggi.d(3);
                                        }
                                        else
                                        {
                                            if (transfer.ggi.B() == 4)
                                            {
                                                AmqpBuffer handleResponse = this.ReceiveResponse(102, 0, lowestId, "Open remote file");
                                                transfer.o(handleResponse.SS());
                                                if (transfer.ggi.gfz != null)
                                                {
                                                    transfer.d(transfer.ggi.gfz.T);
                                                    transfer.S(transfer.ggi.gfz.G);
                                                    transfer.y(transfer.ggi.gfz.gjw);
                                                    transfer.A(transfer.ggi.gfz.I);
                                                }
                                                transfer.ggi.Q(lowestId);
                                                transfer.ggi.d(5);
                                            }
                                            else
                                            {
                                                if (transfer.ggi.B() == 5)
                                                {
                                                    AmqpBuffer dataResponse = null;
                                                    try
                                                    {
                                                        dataResponse = this.ReceiveResponse(103, 1, lowestId, "Read remote file");
                                                    }
                                                    catch (ProtocolException readError)
                                                    {
                                                        // Status 23 on a read that started beyond d() is
                                                        // turned into a made-up status packet instead of an
                                                        // error, so the transfer closes normally.
                                                        if (this.lastStatusCode == 23 && transfer.C() > transfer.d())
                                                        {
                                                            dataResponse = new ODataProvider.AmqpBuffer();
                                                            dataResponse.l((byte)101);
                                                        }
                                                        else
                                                        {
                                                            throw (readError);
                                                        }
                                                    }
                                                    transfer.ggi.Q(lowestId);
                                                    if (SessionRequest.uI(dataResponse) == 103)
                                                    {
                                                        bool limitReached = false;
                                                        byte[] data = dataResponse.SS();
                                                        // The limit trims the last chunk: with i = 1000,
                                                        // sd() = 900 and 300 bytes received, only 100 are
                                                        // kept and the transfer is then closed.
                                                        if (transfer.i > 0 && data.Length + transfer.sd() > transfer.i)
                                                        {
                                                            data = StringHelper.FD(data, 0, (int)(transfer.i - transfer.sd()));
                                                            limitReached = true;
                                                        }
                                                        transfer.X(transfer.K() + data.Length);
                                                        if (transfer.K() == transfer.d())
                                                        {
                                                            transfer.K(transfer.d());
                                                        }
                                                        transfer.l(data.Length);
                                                        ByteSink output = transfer.B();
                                                        if (output != null)
                                                        {
                                                            // In transfer mode 1 the data is converted from
                                                            // serverEol to localEol as it is written; otherwise
                                                            // it is written as received.
                                                            if (this.transferMode == 1 && PacketFactory.y(this.localEol, this.serverEol))
                                                            {
                                                                PacketFactory.o(output, data, this.serverEol, this.localEol);
                                                            }
                                                            else
                                                            {
                                                                output.qb(data);
                                                            }
                                                        }
                                                        // Percent is K() over d(): 512 of 2048 gives 25; an
                                                        // unknown size of 0 gives -1.
                                                        int percent = transfer.d() != 0 ? (int)((double)transfer.K() / transfer.d() * 100) : -1;
                                                        // The listener can set cancel[0] to stop the
                                                        // transfer; a reached limit presets it to true.
                                                        bool[] cancel = new bool[] { limitReached };
                                                        this.NotifyProgress(1, transfer.sW(), transfer.sC(), transfer.K(), percent, data, cancel);
                                                        if (cancel[0])
                                                        {
                                                            transfer.ggi.d(6);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (SessionRequest.uI(dataResponse) == 101)
                                                        {
                                                            // Status 1, or status 23 beyond d(), ends the reads
                                                            // and moves to the close step.
                                                            if (this.lastStatusCode == 1 || (this.lastStatusCode == 23 && transfer.C() > transfer.d()))
                                                            {
                                                                transfer.ggi.d(6);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (transfer.ggi.B() == 7)
                                                    {
                                                        AmqpBuffer closeResponse = null;
                                                        try
                                                        {
                                                            // A close failure is reported through RaiseError and
                                                            // treated as a status reply, so the transfer still
                                                            // finishes.
                                                            closeResponse = this.ReceiveResponse(103, 1, lowestId, "Close file handle");
                                                        }
                                                        catch (ProtocolException closeError)
                                                        {
                                                            this.RaiseError(closeError.m(), ProtocolException.K(closeError));
                                                            closeResponse = new ODataProvider.AmqpBuffer();
                                                            closeResponse.l((byte)101);
                                                        }
                                                        transfer.ggi.Q(lowestId);
                                                        // State 10 is only reached once no requests of this
                                                        // transfer remain outstanding.
                                                        if ((SessionRequest.uI(closeResponse) == 101) && transfer.ggi.f() == 0)
                                                        {
                                                            transfer.ggi.d(10);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (ProtocolException ex)
                                {
                                    error = ex;
                                }
                                catch (System.IO.IOException ex)
                                {
                                    // Local write failures are reported as 304 so they can be told
                                    // apart from server errors.
                                    string writeMessage = "Cannot write LocalFile: " + ProtocolException.K(ex);
                                    error = new ProtocolException(304, writeMessage);
                                }
                                bool finished = false;
                                if (transfer.ggi.B() == 10 || (error != null))
                                {
                                    transfer.sg();
                                    // For errors coded 1103 v() is called on a SchemaPath for the
                                    // local name.
                                    if (error != null && error.m() == 1103)
                                    {
                                        SchemaPath partialFile = new ODataProvider.SchemaPath(transfer.sW());
                                        partialFile.v();
                                    }
                                    finished = true;
                                }
                                if (error != null)
                                {
                                    // For the single transfer the error is thrown, which ends the
                                    // loop and reaches the cleanup in finally; queued transfers
                                    // are reported and the loop goes on.
                                    if (throwErrors)
                                    {
                                        throw (error);
                                    }
                                    this.ReportTransferError(error.m(), error.l(), transfer.sW(), transfer.sC());
                                }
                                else
                                {
                                    if (finished)
                                    {
                                        this.NotifyFileDone(1, transfer.sW(), transfer.sC());
                                        if (this.preserveFileTime)
                                        {
                                            // Local times are applied only after a successful
                                            // finish and only when preserveFileTime is set.
                                            this.SetLocalFileTimes(transfer.sW(), transfer.u(), transfer.W(), transfer.g());
                                        }
                                    }
                                }
                            }
                        }
                        int position = 0;
                        while ((position < transfers.Count))
                        {
                            FileTransfer done = (FileTransfer)(transfers[position]);
                            // Finished transfers (state 10), transfers marked by Z() and those in
                            // state 1 are removed, freeing slots for queued pairs on the next
                            // pass.
                            if ((done.Z() || (done.ggi.B() == 10)) || (done.ggi.B() == 1))
                            {
                                transfers.RemoveAt(position);
                            }
                            else
                            {
                                position++;
                            }
                        }
                    }
                }
                finally
                {
                    // The interrupt check runs before the close-all step; CloseTransfers then
                    // handles any transfer still in the list.
                    this.CheckInterrupt();
                    this.CloseTransfers(transfers);
                }
            }
        }
        
        /// <summary>
        /// Serial download: each pass sends one read per active transfer and waits for its reply
        /// before going on to the next. Finished transfers are closed and removed, then queued
        /// pairs refill the list until nothing is left.
        /// </summary>
        private void DownloadSerial() {
            ObjectList2 transfers = new ObjectList2();
            bool throwErrors = false;
            bool singleRequest = false;
            lock (((Buffers)(this)).s) {
                // With name pairs queued they are opened through QueueNextTransfers and errors are
                // reported per file; otherwise remoteFile is opened at startByte and errors are
                // thrown.
                if ((this.queuedTransfers.Count > 0)) {
                    this.QueueNextTransfers(transfers);
                }
                else {
                    singleRequest = true;
                    throwErrors = true;
                    FileTransfer single = this.OpenTransfer(this.remoteFile, this.startByte);
                    single.i = this.transferLimit;
                    try {
                        if ((this.downloadStream != null)) {
                            single.Q(this.downloadStream, this.cfn);
                        }
                        else {
                            single.A(this.localFile, this.allowResume);
                        }
                    } catch (ProtocolException ex) {
                        // If the local target cannot be prepared, the remote handle opened just
                        // before is closed and the original error rethrown; errors from that
                        // cleanup are ignored.
                        try {
                            single.sg();
                            this.CloseFile(single.j());
                        } catch (ProtocolException) {
                        }
                        throw ex;
                    }
                    transfers.Add(single);
                    this.NotifyFileStart(1, single.sW(), single.sC());
                    this.startByte = 0;
                }
            }
            if ((this.Lr() == false)) {
                string message = "Connection closed unexpectedly.";
                throw new ProtocolException(32000, message);
            }
            lock (((Buffers)(this)).s) {
                try {
                    while (true) {
                        bool removeFinished = false;
                        for (int index = 0; (index < transfers.Count); index++) {
                            if ((this.Lr() == false)) {
                                string closedMessage = "Connection closed unexpectedly.";
                                throw new ProtocolException(32000, closedMessage);
                            }
                            this.CheckInterrupt();
                            ((Buffers)(this)).y();
                            FileTransfer transfer = ((FileTransfer)(transfers[index]));
                            if (transfer.Z()) {
                                removeFinished = true;
                            }
                            else {
                                ProtocolException error = null;
                                bool finished = false;
                                try {
                                    AmqpBuffer request = PacketFactory.j(5);
                                    request.SK(transfer.j());
                                    request.Su(transfer.K());
                                    // Each read asks for the smaller of channel.N() and
                                    // maxDataSize.
                                    if ((this.channel.N() < this.maxDataSize)) {
                                        request.Sp(this.channel.N());
                                    }
                                    else {
                                        request.Sp(this.maxDataSize);
                                    }
                                    AmqpBuffer response = this.SendAndReceive(request, 103, 1, "Read remote file");
                                    if ((SessionRequest.uI(response) == 103)) {
                                        bool limitReached = false;
                                        byte[] data = response.SS();
                                        if ((transfer.i > 0) && ((data.Length + transfer.sd()) > transfer.i)) {
                                            data = StringHelper.FD(data, 0, (int)(transfer.i - transfer.sd()));
                                            limitReached = true;
                                        }
                                        transfer.X(transfer.K() + data.Length);
                                        transfer.l(data.Length);
                                        ByteSink output = transfer.B();
                                        if ((output != null)) {
                                            if ((this.transferMode == 1) && (PacketFactory.y(this.localEol, this.serverEol))) {
                                                PacketFactory.o(output, data, this.serverEol, this.localEol);
                                            }
                                            else {
                                                output.qb(data);
                                            }
                                        }
                                        int percent = ((transfer.d() != 0) ? ((int)((((double)(transfer.K()) 
                                                            / (double)(transfer.d())) 
                                                            * 100))) : -1);
                                        bool[] cancel = new bool[] {
                                            limitReached};
                                        this.NotifyProgress(1, transfer.sW(), transfer.sC(), transfer.K(), percent, data, cancel);
                                        finished = cancel[0];
                                    }
                                    else {
                                        if ((SessionRequest.uI(response) == 101)) {
                                            // Status 1 is accepted by the read call and ends this
                                            // transfer; any other accepted status leaves it
                                            // running.
                                            finished = (this.lastStatusCode == 1);
                                        }
                                    }
                                } catch (ProtocolException ex) {
                                    error = ex;
                                } catch (System.IO.IOException ex) {
                                    string writeMessage = ("Cannot write LocalFile: " + ProtocolException.K(ex));
                                    error = new ProtocolException(304, writeMessage);
                                }
                                if ((finished || (error != null))) {
                                    removeFinished = true;
                                    transfer.sg();
                                    // The remote file is closed unless the error code is 201. A
                                    // close failure becomes the error when there was none, or is
                                    // reported on its own otherwise.
                                    if (((error == null) 
                                                || (error.m() != 201))) {
                                        try {
                                            this.CloseFile(transfer.j());
                                        } catch (ProtocolException closeError) {
                                            if ((error == null)) {
                                                error = closeError;
                                            }
                                            else {
                                                this.ReportTransferError(closeError.m(), ("Failed to close remote file: " + closeError.l()), transfer.sW(), transfer.sC());
                                            }
                                        }
                                    }
                                }
                                if ((error != null)) {
                                    if ((throwErrors == true)) {
                                        throw error;
                                    }
                                    this.ReportTransferError(error.m(), error.l(), transfer.sW(), transfer.sC());
                                }
                                else {
                                    if (finished) {
                                        this.NotifyFileDone(1, transfer.sW(), transfer.sC());
                                        if ((this.preserveFileTime == true)) {
                                            this.SetLocalFileTimes(transfer.sW(), transfer.u(), transfer.W(), transfer.g());
                                        }
                                    }
                                }
                            }
                        }
                        int position = 0;
                        while ((removeFinished && (position < transfers.Count))) {
                            if (((FileTransfer)(transfers[position])).Z()) {
                                transfers.RemoveAt(position);
                            }
                            else {
                                position++;
                            }
                        }
                        // Only in queued mode: HandleWaitError(0) runs and freed slots are
                        // refilled from the queue.
                        if ((singleRequest == false)) {
                            this.HandleWaitError(0);
                            this.QueueNextTransfers(transfers);
                        }
                        if ((transfers.Count <= 0)) {
                            break;
                        }
                        // Errors are thrown only while the single original transfer is the one
                        // left; queued mode starts false and stays false.
                        throwErrors = (throwErrors && (transfers.Count <= 1));
                    }
                } finally {
                    this.CloseTransfers(transfers);
                }
            }
        }
        
        /// <summary>
        /// Pipelined upload with the same state numbers as the download plus 8 (send set-times) and
        /// 9 (await it). Data is read from each transfer's source in maxDataSize chunks, and a
        /// write is sent as soon as the transfer reaches state 5; in state 5 the loop does not wait
        /// for earlier writes to be acknowledged.
        /// </summary>
        private void UploadAsync() {
            ObjectList2 transfers = new ObjectList2();
            bool throwErrors = false;
            bool singleRequest = false;
            byte[] buffer;
            byte[] lastSent;
            ProtocolException error;
            lock (((Buffers)(this)).s) {
                this.ek();
                if ((this.queuedTransfers.Count <= 0)) {
                    throwErrors = true;
                    singleRequest = true;
                    long[] fileSize = new long[1];
                    ByteSink input = null;
                    try {
                        if ((this.uploadStream == null)) {
                            input = FileTransfer.R(this.localFile, fileSize, this.startByte);
                        }
                    } catch (ProtocolException ex) {
                        if ((input != null)) {
                            try {
                                input.hV();
                            } catch (System.IO.IOException) {
                            }
                        }
                        throw ex;
                    }
                    FileTransfer single = new ODataProvider.FileTransfer(this.remoteFile, null);
                    single.i = this.transferLimit;
                    single.X(this.startByte);
                    single.j(this.localFile);
                    single.W(this.remoteFile);
                    single.ggi.v(this.maxOutstandingPackets);
                    // Action 4 starts at state 3 and opens the file at once; action 5 starts at 0
                    // so the existing remote size is read first.
                    if ((this.currentAction == 4)) {
                        single.ggi.d(3);
                    }
                    else {
                        if ((this.currentAction == 5)) {
                            single.ggi.d(0);
                        }
                    }
                    try {
                        if ((this.uploadStream != null)) {
                            try {
                                // For a stream, startByte bytes are skipped with ea; a failure
                                // there is reported as 305 and the upload goes on.
                                if ((this.startByte > 0)) {
                                    this.uploadStream.ea(this.startByte);
                                }
                            } catch (System.IO.IOException) {
                                this.RaiseError(305, ("Failed to skip \'" 
                                                + (this.startByte + "\' bytes for upload stream.")));
                            }
                            single.g("", this.uploadStream, this.cfn);
                            try {
                                // Size for the percent figure: action 4 adds startByte to hO(),
                                // and a file upload under action 5 subtracts it. For a 1000-byte
                                // file at startByte 200, action 4 gives 1000 with v(200), and
                                // action 5 gives 800.
                                single.d((this.uploadStream.hO() + ((this.currentAction == 4) ? this.startByte : 0)));
                            } catch (System.Exception) {
                            }
                        }
                        else {
                            single.g(this.localFile, input, true);
                            single.d((fileSize[0] - ((this.currentAction == 4) ? 0 : this.startByte)));
                        }
                        if ((this.currentAction == 4)) {
                            single.v(this.startByte);
                        }
                    }
                    catch (ProtocolException ex) {
                        try {
                            single.sg();
                            this.CloseFile(single.j());
                        }
                        catch (ProtocolException) { }
                        throw ex;
                    }
                    transfers.Add(single);
                    this.NotifyFileStart(0, single.sW(), single.sC());
                }
            }
            if ((this.Lr() == false)) {
                string message = "Connection closed unexpectedly.";
                throw new ProtocolException(32000, message);
            }
            // One buffer is shared by every transfer in the loop, since each chunk is sent before
            // the next read.
            buffer = new byte[this.maxDataSize];
            lastSent = null;
            error = null;
            lock (((Buffers)(this)).s) {
                try {
                    while (((this.queuedTransfers.Count > 0) || (transfers.Count > 0))) {
                        if ((this.queuedTransfers.Count > 0)) {
                            if ((this.interrupted && (transfers.Count == 0))) {
                                return;
                            }
                            while ((this.interrupted == false) && (this.queuedTransfers.Count >= 2 && (transfers.Count < this.simultaneousTransferLimit)))
                            {
                                if ((this.Lr() == false)) {
                                    string closedMessage = "Connection closed unexpectedly.";
                                    throw new ProtocolException(32000, closedMessage);
                                }
                                string remoteName = ((string)(this.queuedTransfers[0]));
                                string localName = ((string)(this.queuedTransfers[1]));
                                this.queuedTransfers.RemoveAt(0);
                                this.queuedTransfers.RemoveAt(0);
                                try {
                                    FileTransfer queued = new ODataProvider.FileTransfer(remoteName, null);
                                    queued.j(localName);
                                    queued.W(remoteName);
                                    queued.ggi.v(this.maxOutstandingPackets);
                                    if ((this.currentAction == 4)) {
                                        queued.ggi.d(3);
                                    }
                                    else {
                                        if ((this.currentAction == 5)) {
                                            queued.ggi.d(0);
                                        }
                                    }
                                    long[] queuedSize = new long[1];
                                    ByteSink queuedInput = null;
                                    try {
                                        queuedInput = FileTransfer.R(localName, queuedSize, 0);
                                        queued.g(localName, queuedInput, true);
                                        queued.d(queuedSize[0]);
                                        this.NotifyFileStart(0, queued.sW(), queued.sC());
                                    } catch (ProtocolException openError) {
                                        if ((queuedInput != null)) {
                                            try {
                                                queuedInput.hV();
                                            } catch (System.IO.IOException) {
                                            }
                                        }
                                        throw openError;
                                    }
                                    transfers.Add(queued);
                                } catch (ProtocolException ex) {
                                    this.ReportTransferError(ex.m(), ex.l(), localName, remoteName);
                                }
                            }
                        }
                        for (int index = 0; (index < transfers.Count); index++) {
                            if ((this.Lr() == false)) {
                                string closedMessage = "Connection closed unexpectedly.";
                                throw new ProtocolException(32000, closedMessage);
                            }
                            FileTransfer transfer = ((FileTransfer)(transfers[index]));
                            if (transfer.Z()) {
                                transfer.ggi.d(1);
                            }
                            else {
                                if (this.interrupted && (transfer.ggi.d() == false))
                                {
                                    if ((3 < transfer.ggi.B()) && (transfer.ggi.B() < 6))
                                    {
                                        transfer.ggi.d(6);
                                    }
                                    else
                                    {
                                        if (transfer.ggi.B() <= 3)
                                        {
                                            transfer.ggi.d(10);
                                        }
                                    }
                                }
                                if ((0 == transfer.ggi.B()) && (transfer.ggi.d() == false))
                                {
                                    // Only action 5 stats the remote file; action 4 skips to state
                                    // 3, and the continue also skips reply handling for this
                                    // transfer on this pass.
                                    if ((this.currentAction == 5))
                                    {
                                        if (transfer.sC().Length == 0)
                                        {
                                            string emptyMessage = "You must set RemoteFile before attempting a download or upload.";
                                            throw new ProtocolException(1107, emptyMessage);
                                        }
                                        string statPath = transfer.sC();
                                        if (statPath.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)
                                        {
                                            statPath = PacketFactory.f(this.allowBackslashInName, this.remotePath, transfer.sC());
                                        }
                                        AmqpBuffer statRequest = PacketFactory.j(17);    // SSH_FXP_STAT
                                        statRequest.t(statPath, this.IG());
                                        if (this.NegotiatedVersion >= 4)
                                        {
                                            statRequest.Sp(65535);
                                        }
                                        this.SendPacket(statRequest);
                                        transfer.ggi.A(this.requestId);
                                        transfer.ggi.d(2);
                                    }
                                    else
                                    {
                                        transfer.ggi.d(3);
                                        continue;
                                    }
                                }
                                else
                                {
                                    if ((transfer.ggi.B() == 3) && (transfer.ggi.d() == false))
                                    {
                                        if (transfer.sC().Length == 0)
                                        {
                                            string emptyMessage = "You must set RemoteFile before attempting a download or upload.";
                                            throw new ProtocolException(1107, emptyMessage);
                                        }
                                        AmqpBuffer openRequest = PacketFactory.R(this.remotePath, transfer.sC(), this.currentAction, this.startByte, this.NegotiatedVersion, this.transferMode, this.allowResume, this.allowBackslashInName, Buffers.V, this.IG());
                                        this.SendPacket(openRequest);
                                        transfer.ggi.A(this.requestId);
                                        transfer.ggi.d(4);
                                    }
                                    else
                                    {
                                        if ((transfer.ggi.B() == 5) && (transfer.ggi.d() == false))
                                        {
                                            // In real-time mode a deadline is set the first time a
                                            // transfer reaches the read step.
                                            if (this.realTimeUpload && (transfer.sj() == null))
                                            {
                                                transfer.N(new ODataProvider.DateFormatter().d(this.realTimeUploadAgeLimit));
                                            }
                                            try
                                            {
                                                int read = transfer.N().rJ(buffer, 0, buffer.Length);
                                                if ((read <= 0))
                                                {
                                                    // An empty read in real-time mode waits for more
                                                    // data while the deadline value is positive;
                                                    // otherwise the close step follows, but only once no
                                                    // writes are outstanding.
                                                    if (this.realTimeUpload && (transfer.sj().t(DateFormatter.m()) > 0))
                                                    {
                                                        continue;
                                                    }
                                                    if ((transfer.ggi.f() == 0))
                                                    {
                                                        transfer.ggi.d(6);
                                                    }
                                                }
                                                else
                                                {
                                                    AmqpBuffer writeRequest = PacketFactory.j(6);
                                                    writeRequest.SK(transfer.j());
                                                    writeRequest.Su(transfer.K());
                                                    // In mode 1 the chunk is converted from localEol to
                                                    // serverEol before sending, and d() grows by the
                                                    // change in length so the percent figure stays
                                                    // right; real-time uploads leave d() alone.
                                                    if (((this.transferMode == 1) && PacketFactory.y(this.localEol, this.serverEol)))
                                                    {
                                                        int originalLength = read;
                                                        lastSent = PacketFactory.S(buffer, this.localEol, this.serverEol, read);
                                                        read = lastSent.Length;
                                                        writeRequest.K(lastSent, 0, read);
                                                        if (this.realTimeUpload == false)
                                                        {
                                                            transfer.d((transfer.d() + (read - originalLength)));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        writeRequest.K(buffer, 0, read);
                                                        lastSent = new byte[read];
                                                        Clock2.A(buffer, 0, lastSent, 0, read);
                                                    }
                                                    this.SendPacket(writeRequest);
                                                    transfer.ggi.A(this.requestId);
                                                    // The write offset and v() advance by the bytes
                                                    // actually sent, which after conversion may differ
                                                    // from the bytes read.
                                                    transfer.X((transfer.K() + read));
                                                    transfer.v(read);
                                                }
                                            }
                                            catch (ProtocolException ex)
                                            {
                                                error = ex;
                                            }
                                            catch (System.IO.IOException ex)
                                            {
                                                string readMessage = ("Cannot read LocalFile: " + ProtocolException.K(ex));
                                                error = new ProtocolException(305, readMessage);
                                            }
                                        }
                                        else
                                        {
                                            if ((transfer.ggi.B() == 6) && (transfer.ggi.d() == false))
                                            {
                                                AmqpBuffer closeRequest = PacketFactory.j(4);
                                                closeRequest.SK(transfer.j());
                                                this.SendPacket(closeRequest);
                                                transfer.ggi.A(this.requestId);
                                                transfer.ggi.d(7);
                                            }
                                            else
                                            {
                                                if ((transfer.ggi.B() == 8) && (transfer.ggi.d() == false))
                                                {
                                                    AmqpBuffer timesRequest = this.BuildSetTimesPacket(transfer);
                                                    this.SendPacket(timesRequest);
                                                    transfer.ggi.A(this.requestId);
                                                    transfer.ggi.d(9);
                                                }
                                            }
                                        }
                                    }
                                }
                                this.ha();
                                try
                                {
                                    if ((this.incomingPackets.Count > 0))
                                    {
                                        int lowestId = this.requestId;
                                        for (int pending = 0; (pending < transfers.Count); pending++) {
                                            FileTransfer candidate = ((FileTransfer)(transfers[pending]));
                                            if (((candidate.ggi.f() > 0) 
                                                        && (candidate.ggi.y() < lowestId))) {
                                                transfer = candidate;
                                                lowestId = candidate.ggi.y();
                                            }
                                        }
                                        if ((((AmqpBuffer)(this.incomingPackets[0])).g(1) > lowestId)) {
                                            continue;
                                        }
                                        if ((transfer.ggi.B() == 2)) {
                                            // A failed stat is ignored, because the remote file
                                            // may not exist yet; the transfer opens anyway, with
                                            // no attributes.
                                            try {
                                                AmqpBuffer attributesResponse = this.ReceiveResponse(105, 0, lowestId, "Get file properties");
                                                transfer.ggi.gfz = new ODataProvider.FileAttributes2(attributesResponse, this.NegotiatedVersion);
                                            } catch (ProtocolException) {
                                            }
                                            transfer.ggi.Q(lowestId);
                                            transfer.ggi.d(3);
                                        }
                                        else {
                                            if ((transfer.ggi.B() == 4)) {
                                                AmqpBuffer handleResponse = null;
                                                // A failed open ends the single upload by throwing;
                                                // for a queued upload it closes the local source,
                                                // marks the transfer done, reports the error and
                                                // moves on.
                                                if (singleRequest) {
                                                    handleResponse = this.ReceiveResponse(102, 0, lowestId, "Open remote file");
                                                }
                                                else {
                                                    try {
                                                        handleResponse = this.ReceiveResponse(102, 0, lowestId, "Open remote file");
                                                    } catch (ProtocolException openError) {
                                                        if ((transfer.N() != null)) {
                                                            try {
                                                                transfer.N().hV();
                                                            } catch (System.IO.IOException) {
                                                            }
                                                        }
                                                        transfer.ggi.Q(lowestId);
                                                        transfer.ggi.d(10);
                                                        this.ReportTransferError(openError.m(), openError.l(), transfer.sW(), transfer.sC());
                                                        continue;
                                                    }
                                                }
                                                if ((error == null)) {
                                                    transfer.o(handleResponse.SS());
                                                    // Action 5 with attributes sets the write position
                                                    // to the remote size so the data goes after the
                                                    // existing content.
                                                    if ((this.currentAction == 5) 
                                                                && (transfer.ggi.gfz != null)) {
                                                        transfer.X(transfer.ggi.gfz.T);
                                                    }
                                                    transfer.ggi.d(5);
                                                }
                                                this.startByte = 0;
                                                transfer.ggi.Q(lowestId);
                                            }
                                            else {
                                                if ((transfer.ggi.B() == 5)) {
                                                    try {
                                                        this.ReceiveResponse(101, 0, lowestId, "Write remote file");
                                                    } catch (ProtocolException writeError) {
                                                        // Error 1103 on a write with requests still
                                                        // outstanding passes ggi.f() to ggi.v and skips to
                                                        // the next transfer; any other write error is thrown
                                                        // into the handler below.
                                                        if ((writeError.m() == 1103)) {
                                                            transfer.ggi.Q(lowestId);
                                                            if ((transfer.ggi.f() > 0)) {
                                                                transfer.ggi.v(transfer.ggi.f());
                                                                continue;
                                                            }
                                                        }
                                                        throw writeError;
                                                    }
                                                    transfer.ggi.Q(lowestId);
                                                    // Percent is sK() over d(), or -1 when d() is 0 or
                                                    // in real-time mode.
                                                    int percent = (((transfer.d() != 0) 
                                                                    && !(this.realTimeUpload)) 
                                                                    ? ((int)((((double)(transfer.sK()) 
                                                                            / (double)(transfer.d())) 
                                                                            * 100))) 
                                                                    : -1);
                                                    bool[] cancel = new bool[] {
                                                            false};
                                                    this.NotifyProgress(0, transfer.sW(), transfer.sC(), transfer.sK(), percent, lastSent, cancel);
                                                    if ((cancel[0] == true)) {
                                                        transfer.ggi.d(6);
                                                    }
                                                    if ((this.realTimeUpload == true)) {
                                                        transfer.N(new ODataProvider.DateFormatter().d(this.realTimeUploadAgeLimit));
                                                    }
                                                }
                                                else {
                                                    if ((transfer.ggi.B() == 7)) {
                                                        AmqpBuffer closeResponse = this.ReceiveResponse(103, 1, lowestId, "Close file handle");
                                                        transfer.ggi.Q(lowestId);
                                                        if (((SessionRequest.uI(closeResponse) == 101) 
                                                                    && (transfer.ggi.f() == 0))) {
                                                            // With preserveFileTime set and no interrupt, the
                                                            // closed transfer goes on to state 8 to send the
                                                            // local times; otherwise it is done.
                                                            if ((this.preserveFileTime && !(this.interrupted))) {
                                                                transfer.ggi.d(8);
                                                            }
                                                            else {
                                                                transfer.ggi.d(10);
                                                            }
                                                        }
                                                    }
                                                    else {
                                                        if ((transfer.ggi.B() == 9)) {
                                                            AmqpBuffer timesResponse = this.ReceiveResponse(101, 0, lowestId, "Set file properties");
                                                            transfer.ggi.Q(lowestId);
                                                            if (((SessionRequest.uI(timesResponse) == 101) 
                                                                        && (transfer.ggi.f() == 0))) {
                                                                transfer.ggi.d(10);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (ProtocolException ex)
                                {
                                    error = ex;
                                }
                                bool finished = false;
                                if (((transfer.ggi.B() == 10) 
                                            || (error != null))) {
                                    transfer.sg();
                                    finished = true;
                                }
                                if ((error != null)) {
                                    if ((throwErrors == true)) {
                                        throw error;
                                    }
                                    this.ReportTransferError(error.m(), error.l(), transfer.sW(), transfer.sC());
                                    // Cleared after reporting so a queued transfer's error is not
                                    // carried over to the next transfer.
                                    error = null;
                                }
                                else {
                                    if ((finished == true)) {
                                        this.NotifyFileDone(0, transfer.sW(), transfer.sC());
                                    }
                                }
                            }
                        }
                        int position = 0;
                        while ((position < transfers.Count)) {
                            FileTransfer done = ((FileTransfer)(transfers[position]));
                            if ((done.Z() || ((done.ggi.B() == 10) 
                                        || (done.ggi.B() == 1)))) {
                                transfers.RemoveAt(position);
                            }
                            else {
                                position++;
                            }
                        }
                    }
                } finally {
                    this.CheckInterrupt();
                    this.CloseTransfers(transfers);
                }
            }
        }
        
        /// <summary>
        /// Serial upload: each pass reads one chunk per active transfer and sends it. For the
        /// single upload, writes are pipelined through pendingWrites and their replies are read in
        /// order; in queued mode each write waits for its own reply. The local times are set after
        /// close when preserveFileTime is set.
        /// </summary>
        private void UploadSerial() {
            ObjectList2 transfers = new ObjectList2();
            bool throwErrors = false;
            ObjectList2 pendingWrites = null;
            lock (((Buffers)(this)).s) {
                this.ek();
                if ((this.queuedTransfers.Count > 0)) {
                    this.QueueNextTransfers(transfers);
                }
                else {
                    // pendingWrites exists only for the single upload; queued uploads leave it
                    // null, which also turns on the queue refill below.
                    pendingWrites = new ODataProvider.ObjectList2();
                    throwErrors = true;
                    long[] fileSize = new long[1];
                    ByteSink input = null;
                    try {
                        if ((this.uploadStream == null)) {
                            input = FileTransfer.R(this.localFile, fileSize, this.startByte);
                        }
                    } catch (ProtocolException ex) {
                        if ((input != null)) {
                            try {
                                input.hV();
                            } catch (System.IO.IOException) {
                            }
                        }
                        throw ex;
                    }
                    FileTransfer single = null;
                    try {
                        single = this.OpenTransfer(this.remoteFile, this.startByte);
                    } catch (ProtocolException ex) {
                        if ((input != null)) {
                            try {
                                input.hV();
                            } catch (System.IO.IOException) {
                            }
                        }
                        // When the remote open fails, the local input and, when cfn is true,
                        // uploadStream are closed before rethrowing.
                        if (((this.uploadStream != null) 
                                    && (this.cfn == true))) {
                            try {
                                this.uploadStream.hV();
                            } catch (System.IO.IOException) {
                            }
                        }
                        throw ex;
                    }
                    try {
                        if ((this.uploadStream != null)) {
                            try {
                                if ((this.startByte > 0)) {
                                    this.uploadStream.ea(this.startByte);
                                }
                            } catch (System.IO.IOException) {
                                this.RaiseError(305, ("Failed to skip \'" 
                                                + (this.startByte + "\' bytes for upload stream.")));
                            }
                            single.g("", this.uploadStream, this.cfn);
                            try {
                                single.d((this.uploadStream.hO() + ((this.currentAction == 4) ? this.startByte : 0)));
                            } catch (System.IO.IOException) {
                            }
                        }
                        else {
                            single.g(this.localFile, input, true);
                            single.d((fileSize[0] - ((this.currentAction == 4) ? 0 : this.startByte)));
                        }
                        if ((this.currentAction == 4)) {
                            single.v(this.startByte);
                        }
                    }
                    catch (ProtocolException ex) {
                        try {
                            single.sg();
                            this.CloseFile(single.j());
                        }
                        catch (ProtocolException) { }
                        throw ex;
                    }
                    transfers.Add(single);
                    this.NotifyFileStart(0, single.sW(), single.sC());
                    this.startByte = 0;
                }
            }
            if ((this.Lr() == false)) {
                string message = "Connection closed unexpectedly.";
                throw new ProtocolException(32000, message);
            }
            lock (((Buffers)(this)).s) {
                try {
                    byte[] buffer = new byte[this.maxDataSize];
                    while (true) {
                        bool removeFinished = false;
                        for (int index = 0; (index < transfers.Count); index++) {
                            if ((this.Lr() == false)) {
                                string closedMessage = "Connection closed unexpectedly.";
                                throw new ProtocolException(32000, closedMessage);
                            }
                            this.CheckInterrupt();
                            ((Buffers)(this)).y();
                            FileTransfer transfer = ((FileTransfer)(transfers[index]));
                            if (transfer.Z()) {
                                removeFinished = true;
                            }
                            else {
                                if (this.realTimeUpload && (transfer.sj() == null))
                                {
                                    transfer.N(new ODataProvider.DateFormatter().d(this.realTimeUploadAgeLimit));
                                }
                                ProtocolException error = null;
                                bool finished = false;
                                byte[] sent = null;
                                try {
                                    // The real-time deadline check works as in the pipelined
                                    // upload: while it is positive an empty read is retried later
                                    // instead of finishing.
                                    int read = transfer.N().rJ(buffer, 0, buffer.Length);
                                    if ((read <= 0)) {
                                        if (this.realTimeUpload && (transfer.sj().t(DateFormatter.m()) > 0))
                                        {
                                            continue;
                                        }
                                        finished = true;
                                    }
                                    if ((finished == false)) {
                                        AmqpBuffer request = PacketFactory.j(6);
                                        request.SK(transfer.j());
                                        request.Su(transfer.K());
                                        if (((this.transferMode == 1) 
                                                    && PacketFactory.y(this.localEol, this.serverEol))) {
                                            int originalLength = read;
                                            sent = PacketFactory.S(buffer, this.localEol, this.serverEol, read);
                                            read = sent.Length;
                                            request.K(sent, 0, read);
                                            if ((this.realTimeUpload == false)) {
                                                transfer.d((transfer.d() + (read - originalLength)));
                                            }
                                        }
                                        else {
                                            request.K(buffer, 0, read);
                                            sent = new byte[read];
                                            Clock2.A(buffer, 0, sent, 0, read);
                                        }
                                        this.lastStatusCode = 0;
                                        if ((pendingWrites != null)) {
                                            this.SendPacket(request);
                                            pendingWrites.Add(this.requestId);
                                            // When more than 200 writes are pending,
                                            // HandleWaitError(0) is called before the replies that
                                            // have already arrived are read.
                                            if ((pendingWrites.i() > 200)) {
                                                this.HandleWaitError(0);
                                            }
                                            // Replies that have already arrived are read in id
                                            // order; the first write error is kept and the rest
                                            // are dropped, and each id is removed even when its
                                            // reply fails.
                                            while ((this.incomingPackets.Count > 0)) {
                                                try {
                                                    try {
                                                        this.ReceiveResponse(101, 0, ((int)(pendingWrites[0])), "Write remote file");
                                                    } catch (ProtocolException writeError) {
                                                        if ((error == null)) {
                                                            error = writeError;
                                                        }
                                                    }
                                                }
                                                finally {
                                                    pendingWrites.RemoveAt(0);
                                                }
                                            }
                                        }
                                        else {
                                            this.SendAndReceive(request, 101, 0, "Write remote file");
                                        }
                                        transfer.X((transfer.K() + read));
                                        transfer.v(read);
                                        int percent = (((transfer.d() != 0) 
                                                        && !(this.realTimeUpload)) 
                                                        ? ((int)((((double)(transfer.sK()) 
                                                                / (double)(transfer.d())) 
                                                                * 100))) 
                                                        : -1);
                                        bool[] cancel = new bool[] {
                                                false};
                                        this.NotifyProgress(0, transfer.sW(), transfer.sC(), transfer.sK(), percent, sent, cancel);
                                        finished = cancel[0];
                                        if ((this.realTimeUpload == true)) {
                                            transfer.N(new ODataProvider.DateFormatter().d(this.realTimeUploadAgeLimit));
                                        }
                                    }
                                }
                                catch (ProtocolException ex)
                                {
                                    error = ex;
                                }
                                catch (System.IO.IOException ex)
                                {
                                    string readMessage = ("Cannot read LocalFile: " + ProtocolException.K(ex));
                                    error = new ProtocolException(305, readMessage);
                                }
                                AmqpBuffer timesRequest = null;
                                if (((finished == true) 
                                            || (error != null))) {
                                    removeFinished = true;
                                    // The set-times packet is built before sg() runs, from the
                                    // local file's times, so it is ready to send after the close.
                                    if ((((error == null) 
                                                    && finished) 
                                                    && (this.preserveFileTime == true))) {
                                        timesRequest = this.BuildSetTimesPacket(transfer);
                                    }
                                    transfer.sg();
                                    try {
                                        // All outstanding write replies are read before the handle
                                        // is closed, and pendingWrites is then set to null, which
                                        // lets the queue refill run.
                                        while (((pendingWrites != null) 
                                                    && (pendingWrites.Count > 0))) {
                                            try {
                                                try {
                                                    this.ReceiveResponse(101, 0, ((int)(pendingWrites[0])), "Write remote file");
                                                } catch (ProtocolException writeError) {
                                                    if ((error == null)) {
                                                        error = writeError;
                                                    }
                                                }
                                            }
                                            finally {
                                                pendingWrites.RemoveAt(0);
                                            }
                                        }
                                        pendingWrites = null;
                                        this.CloseFile(transfer.j());
                                    }
                                    catch (ProtocolException closeError)
                                    {
                                        error = closeError;
                                    }
                                }
                                if ((error != null)) {
                                    if ((throwErrors == true)) {
                                        throw error;
                                    }
                                    this.ReportTransferError(error.m(), error.l(), transfer.sW(), transfer.sC());
                                }
                                else {
                                    if (finished) {
                                        if ((timesRequest != null)) {
                                            try {
                                                // A failure to set the times is reported as 1100,
                                                // but the file is still reported done.
                                                this.SendAndReceive(timesRequest, 101, 0, "Set file properties");
                                            } catch (System.Exception ex) {
                                                this.RaiseError(1100, ("Failed to set remote file times. (" 
                                                                + (ProtocolException.K(ex) + ")")));
                                            }
                                        }
                                        this.NotifyFileDone(0, transfer.sW(), transfer.sC());
                                    }
                                }
                            }
                        }
                        int position = 0;
                        while ((removeFinished && (position < transfers.Count))) {
                            if (((FileTransfer)(transfers[position])).Z()) {
                                transfers.RemoveAt(position);
                            }
                            else {
                                position++;
                            }
                        }
                        if ((pendingWrites == null)) {
                            this.HandleWaitError(0);
                            this.QueueNextTransfers(transfers);
                        }
                        if ((transfers.Count <= 0)) {
                            break;
                        }
                        throwErrors = (throwErrors && (transfers.Count <= 1));
                    }
                } finally {
                    this.CloseTransfers(transfers);
                }
            }
        }
        
        /// <summary>
        /// Builds a packet carrying the local file's times: at version 4 or higher it addresses the
        /// open handle (type 10), otherwise the path (type 9) joined to remotePath. Any failure is
        /// reported as 1100, and whatever request exists at that point is returned.
        /// </summary>
        private AmqpBuffer BuildSetTimesPacket(FileTransfer transfer) {
            AmqpBuffer request = null;
            try {
                if ((this.NegotiatedVersion >= 4)) {
                    request = PacketFactory.j(10);
                    request.SK(transfer.j());
                }
                else {
                    string path = PacketFactory.f(this.allowBackslashInName, this.remotePath, transfer.sC());
                    request = PacketFactory.j(9);
                    request.t(path, this.IG());
                }
                FileAttributes2 attributes = new ODataProvider.FileAttributes2();
                SchemaPath localInfo = new ODataProvider.SchemaPath(transfer.sW());
                // S(56) and the three times read from the local file go into the attribute block,
                // which cY writes in the layout for NegotiatedVersion.
                attributes.S(56);
                attributes.o(localInfo.X());
                attributes.H(localInfo.Q());
                attributes.B(localInfo.d());
                attributes.cY(request, this.NegotiatedVersion);
            }
            catch (System.Exception ex)
            {
                this.RaiseError(1100, ("Failed to set remote file times. (" 
                                + (ProtocolException.K(ex) + ")")));
            }
            return request;
        }
        
        private void CheckInterrupt() {
            if ((this.checkInterrupt == true))
            {
                lock (((Buffers)(this)).s)
                {
                    // CollectionHelper.t(s, 0) is called under the lock before the flag is tested,
                    // and interrupted then becomes error 301.
                    CollectionHelper.t(((Buffers)(this)).s, 0);
                    if ((this.interrupted == true))
                    {
                        throw new ProtocolException(301, "Interrupted.");
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds "/" when normalizeRemotePath is on and the path ends in neither "/" nor ".": "docs"
        /// becomes "docs/", while "docs/", "." and ".." stay as they are. For a path where ia is
        /// true nothing is added.
        /// </summary>
        private string AppendSlash(string path) {
            if ((((((StringHelper.ia(path) == false) 
                        && (this.normalizeRemotePath == true)) 
                        && (path.EndsWith("/", System.StringComparison.Ordinal) == false)) 
                        && (path.EndsWith(".", System.StringComparison.Ordinal) == false)) 
                        && (path.EndsWith("..", System.StringComparison.Ordinal) == false))) {
                return (path + "/");
            }
            return path;
        }
        
        /// <summary>
        /// Canonicalizes path on the server (type 16) and returns it ending with the
        /// KexAlgorithms.a separator.
        /// </summary>
        private string RealPath(string path) {
            AmqpBuffer request = PacketFactory.j(16);
            request.t(path, this.IG());
            if (((this.realPathControlFlag == 2) 
                        || (this.realPathControlFlag == 3))) {
                request.l(((byte)(this.realPathControlFlag)));
            }
            // Status 2 is accepted and then turned into 1106 with a message naming the path; other
            // error statuses throw from ReceiveResponse.
            AmqpBuffer response = this.SendAndReceive(request, 104, 2, "Canonicalize path");
            if ((this.lastStatusCode == 2)) {
                string message = ("Cannot resolve path \"" + (path + "\": path does not exist."));
                throw new ProtocolException(1106, message);
            }
            // The first value is read and dropped; the first name after it is the result.
            response.l();
            path = response.SW(this.IG());
            if ((path.EndsWith(KexAlgorithms.a, System.StringComparison.Ordinal) == false)) {
                path = (path + KexAlgorithms.a);
            }
            return path;
        }
        
        /// <summary>
        /// Returns true if the provided remote file exists.
        /// </summary>
        /// <param name="path">A <see cref = "string">string</see> containing the file to check.</param>
        /// <returns>A <see cref = "bool">Boolean</see> indicating whether or not the specified file exists.</returns>
        public bool FileExists(string path) {
            // Answers false while Lr() is false, without contacting the server. Otherwise a stat
            // reply means true and status 2 means false; status 0 gives true, and any other error
            // status is thrown.
            if ((this.Lr() == false)) {
                return false;
            }
            if ((path.StartsWith(PacketFactory.H(this.allowBackslashInName, Buffers.V), System.StringComparison.Ordinal) == false)) {
                path = PacketFactory.f(this.allowBackslashInName, this.remotePath, path);
            }
            AmqpBuffer request = PacketFactory.j(17);
            request.t(path, this.IG());
            if ((this.NegotiatedVersion >= 4)) {
                // Versions 4 and above need a flags field; 0 asks for no attributes, because only
                // existence matters here.
                request.Sp(0);
            }
            AmqpBuffer response = this.SendAndReceive(request, 105, 2, "Get file properties");
            if ((SessionRequest.uI(response) == 101)) {
                return (this.lastStatusCode != 2);
            }
            return (SessionRequest.uI(response) == 105);
        }
        
        public string FormatTime(long time) {
            // fileTimeFormat, the "MM/dd/yyyy HH:mm:ss" pattern and useServerFileTime are all
            // passed to PacketFactory.t, which builds the text.
            return PacketFactory.t(time, this.fileTimeFormat, "MM/dd/yyyy HH:mm:ss", this.useServerFileTime);
        }
        
        /// <summary>
        /// Each time is applied only when it is above 0, and each on its own: a failure is reported
        /// as 1100 and the other times are still tried.
        /// </summary>
        private void SetLocalFileTimes(string path, long modifiedTime, long accessedTime, long creationTime) {
            SchemaPath localInfo = new ODataProvider.SchemaPath(path);
            if ((modifiedTime > 0))
            {
                try
                {
                    localInfo.W(modifiedTime);
                } catch (System.Exception) {
                    this.RaiseError(1100, ("Failed to set last modified time. (file: " 
                                    + (path + ")")));
                }
            }
            if ((accessedTime > 0)) {
                try {
                    localInfo.X(accessedTime);
                } catch (System.Exception) {
                    this.RaiseError(1100, ("Failed to set last accessed time. (file: " 
                                    + (path + ")")));
                }
            }
            if ((creationTime > 0)) {
                try {
                    localInfo.i(creationTime);
                }
                catch (System.Exception) {
                    this.RaiseError(1100, ("Failed to set creation time. (file: " 
                                    + (path + ")")));
                }
            }
        }
        
        public override void OnServerStatus(int code, string message) {
            if ((this.listener != null)) {
                this.listener.ea(code, message);
            }
        }
        
        /// <summary>
        /// Reassembles packets from channel data of any size. State 0 collects the four length
        /// bytes, which may span several calls; the other state copies the body until packetLength
        /// bytes are in. Each complete packet is queued to incomingPackets, and the framing then
        /// returns to state 0.
        /// </summary>
        protected internal override void OnChannelData(SshChannel sourceChannel, AmqpBuffer data) {
            int remaining = data.l();
            int count = 0;
            while ((remaining > 0)) {
                int state = this.readState;
                switch (state) {
                    case 0:
                        count = System.Math.Min(remaining, (4 - this.lengthBytesRead));
                        data.g(this.lengthBuffer, this.lengthBytesRead, count);
                        this.lengthBytesRead = (this.lengthBytesRead + count);
                        remaining = (remaining - count);
                        if ((this.lengthBytesRead >= 4)) {
                            this.packetLength = StringHelper.SX(this.lengthBuffer, 0);
                            // A negative length throws 1105 after resetting lengthBytesRead, so
                            // the next bytes are read as a new length prefix.
                            if ((this.packetLength < 0)) {
                                this.lengthBytesRead = 0;
                                throw new ProtocolException(1105, "Received invalid packet length from server.");
                            }
                            this.packetBytesRead = 0;
                            this.readState = 1;
                        }
                        break;
                    default:
                        count = System.Math.Min(remaining, (this.packetLength - this.packetBytesRead));
                        // The buffer grows to max(bytes needed, min(packetLength, twice its
                        // size)). With a 33024-byte buffer, packetLength 100000, 30000 bytes read
                        // and 5000 arriving, that is max(35000, min(100000, 66048)) = 66048.
                        if (((this.packetBytesRead + count) > this.packetBuffer.Length)) {
                            int grownSize = (int)(System.Math.Max((long)(this.packetBytesRead + count), System.Math.Min((long)this.packetLength, ((long)this.packetBuffer.Length * 2L))));
                            byte[] grown = new byte[grownSize];
                            System.Array.Copy(this.packetBuffer, 0, grown, 0, this.packetBytesRead);
                            this.packetBuffer = grown;
                        }
                        data.g(this.packetBuffer, this.packetBytesRead, count);
                        this.packetBytesRead = (this.packetBytesRead + count);
                        remaining = (remaining - count);
                        // A zero-length packet completes here only when further bytes arrive,
                        // because the loop runs only while bytes remain.
                        if ((this.packetBytesRead == this.packetLength))
                        {
                            AmqpBuffer packet = new ODataProvider.AmqpBuffer(this.packetBuffer, 0, this.packetLength);
                            packet.C();
                            PacketFactory.B(packet, this.incomingPackets);
                            this.lengthBytesRead = 0;
                            this.readState = 0;
                            // Called after each packet is queued, while ReceiveResponse loops on
                            // ha() waiting for incomingPackets to fill.
                            CollectionHelper.W(((Buffers)(this)).s);
                        }
                        break;
                }
            }
        }
        
        public override void OnHostKeyInfo(string name, int code, string message, string detail) {
            if ((this.listener != null)) {
                this.listener.FG(name, code, message);
            }
        }
        
        protected internal override void OnChannelClosed(SshChannel closedChannel) {
            base.OnChannelClosed(closedChannel);
            // d(false, false) runs after a channel closes unless loggingOff is set.
            if ((this.loggingOff == false)) {
                ((ProtocolEngine)(this)).d(false, false);
            }
        }
        
        /// <summary>
        /// Drops an entry whose i() equals an ignoreEntries item in lower case; the comparison
        /// itself is exact, so ignoring "Temp" drops an entry named "temp" but keeps one named
        /// "Temp". Kept entries are stored and then passed to the listener.
        /// </summary>
        public void AddDirectoryEntry(DirectoryEntry entry) {
            for (int index = 0; (index < this.ignoreEntries.Length); index++) {
                if (entry.i().Equals(this.ignoreEntries[index].ToLower(CultureInfo.InvariantCulture))) {
                    return;
                }
            }
            this.directoryEntries.Add(entry);
            if ((this.listener != null)) {
                this.listener.On(entry.W(), entry.i(), entry.y(), entry.B(), entry.X(), entry.g());
            }
        }
        
        public override void OnDisconnected(int code, string message) {
            if ((this.listener != null)) {
                this.listener.eO(code, message);
            }
        }
        
        public void NotifyFileDone(int direction, string localName, string remoteName) {
            if ((this.listener != null)) {
                this.listener.Fb(direction, localName, remoteName);
            }
        }
        
        public override void RaiseError(int code, string message) {
            // Errors with no file context are reported through the same listener call as transfer
            // errors, with empty local and remote names.
            this.ReportTransferError(code, message, "", "");
        }
        
        public void ReportTransferError(int code, string message, string localName, string remoteName) {
            if ((this.listener != null)) {
                this.listener.GV(code, message, localName, remoteName);
            }
        }
        
        public void NotifyFileStart(int direction, string localName, string remoteName) {
            if ((this.listener != null)) {
                this.listener.FF(direction, localName, remoteName);
            }
        }
        
        public void NotifyProgress(int direction, string localName, string remoteName, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) {
            if ((this.listener != null)) {
                this.listener.s(direction, localName, remoteName, bytesTransferred, percentDone, data, cancel);
            }
        }
        
        public string GetEmptyText() {
            return "";
        }
        
        public void ReportInfo(string source, int code, string message, string localName, string remoteName) {
            // The source argument is dropped and the message goes out as an error through
            // ReportTransferError.
            this.ReportTransferError(code, message, localName, remoteName);
        }
        
        public void ReportProgress(string source, int direction, string localName, string remoteName, string extra, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) {
            // The source and extra arguments are dropped; the rest are passed on unchanged,
            // including the cancel array the listener may set.
            this.NotifyProgress(direction, localName, remoteName, bytesTransferred, percentDone, data, cancel);
        }
        
        public void ReportFileStart(string source, int direction, string localName, string remoteName, string extra, string[] details) {
            // The source, extra and details arguments are dropped before the start event is passed
            // on.
            this.NotifyFileStart(direction, localName, remoteName);
        }
        
        public void ReportFileDone(string source, int direction, string localName, string remoteName, string extra) {
            this.NotifyFileDone(direction, localName, remoteName);
        }
        
        public void AddEntry(string source, DirectoryEntry entry) {
            // Entries from this callback go through the same ignoreEntries filter as entries from
            // ListDirectory.
            this.AddDirectoryEntry(entry);
        }
        
        /// <summary>
        /// Handler callbacks from here to the end have empty bodies, so those events are not passed
        /// to the listener.
        /// </summary>
        public void OnSessionOpened(string source, int code, string first, string second, string third, string fourth) {
        }
        
        public void OnSessionClosed(string source, int code, string first, string second, string third, string fourth) {
        }
        
        public void OnStatusChanged(string source, int code, string first, string second, string third, string fourth) {
        }
        
        public void OnPermissionsChanged(string source, int code, string first, string second, string third) {
        }
        
        public void OnDirectoryChanged(string source, int code, string first, string second, string third) {
        }
        
        public void OnFileRemoved(string source, int code, string first, string second) {
        }
        
        public void OnFileMoved(string source, int code, string first, string second) {
        }
        
        public void OnAttributesChanged(string source, int code, string first, string second, string third) {
        }
        
        public void OnPathResolved(string source, int code, string first, string second, string third, string fourth) {
        }
        
        public void OnChannelData(string source, int code, string first, string second, string third) {
        }
    }
}
