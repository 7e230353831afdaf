/*
 * Runs SCP file transfers over one exec channel: downloading in receive mode and uploading in send
 * mode. BuildCommandLine must run before Open, which sends the resulting "scp -f" or "scp -t"
 * command. ReceiveFiles and SendFiles each drive a state machine kept in exitCode, and retryCount
 * marks which one is running (1 receive, 2 send, 0 none) so OnClosed can resume it when isActive
 * is set. OnPacketReceived either writes incoming bytes to the current download stream or appends
 * them to receiveBuffer, which ReadResponse and CheckResponse parse under lockObject. Errors are
 * kept in lastError, reported through gyp, and thrown at the end only when isActive is false.
 */
#pragma warning disable 1591

namespace DataAccess
{
    using System;

    internal sealed class ScpTransferSession : SessionChannelBase
    {
        //attributes
        private bool overwrite = false;
        /// <summary>
        /// Adds "r" to the command options. During download it marks the transfer as multi-file,
        /// and during upload it lets CollectDirectory descend into subdirectories.
        /// </summary>
        private bool recursive = false;
        /// <summary>
        /// Lets a download continue after an SCP warning (code 1104), but only while the transfer
        /// counts as multi-file; otherwise the warning is thrown.
        /// </summary>
        private bool continueOnError = true;
        /// <summary>
        /// Adds "p" to the options. Uploads then send a T line before each file, and downloads pass
        /// the received modification time to the local file.
        /// </summary>
        private bool preserveTimes = false;

        /// <summary>
        /// True only when ReceiveFiles opened currentStream itself, so closing a file also passes
        /// that stream to uZ; a caller's downloadStream is left to the handling after the loop.
        /// </summary>
        private bool ownsLocalStream = false;
        /// <summary>
        /// Set while raw file bytes are expected. OnPacketReceived clears it when fileSize bytes
        /// have arrived or a write fails, and that lets state 4 of ReceiveFiles finish the file.
        /// </summary>
        private bool receivingData = false;

        /// <summary>
        /// Divided by 20 before each uploaded file to get how many times gyp.uA is called: the
        /// default 20 gives one call, 60 gives three, and anything below 20 gives none.
        /// </summary>
        private int packetWindow = 20;
        /// <summary>
        /// Times are whole seconds, as SCP T lines carry them. While a T line is parsed, 0 stands
        /// for "not yet filled".
        /// </summary>
        private int modifiedTime = 0;
        private int accessTime = 0;

        /// <summary>
        /// Size of the file in transfer, -1 when there is none; compared with bytesTransferred to
        /// decide when the data phase ends.
        /// </summary>
        private long fileSize = -1;
        private long bytesTransferred = 0;

        /// <summary>
        /// Built by BuildCommandLine and sent by Open; empty until then.
        /// </summary>
        private string commandLine = "";
        private string remoteDirectory = "";
        private string remoteFileName = "";
        private string localPath = "";
        /// <summary>
        /// Octal permission strings placed in the C and D lines of an upload; downloads overwrite
        /// them with the modes the server sends.
        /// </summary>
        private string fileMode = "0600";
        private string directoryMode = "0700";
        private string currentLocalFile = "";
        private string currentFileName = "";
        private string currentRemoteDirectory = "";
        private string responseLine = "";

        /// <summary>
        /// When set, every downloaded file goes to this one stream instead of a local file.
        /// </summary>
        private DataStream downloadStream = null;
        /// <summary>
        /// When set, this stream is the only upload source and local files are not read.
        /// </summary>
        private DataStream uploadStream = null;
        /// <summary>
        /// The stream the download is writing now; replaced, closed and cleared only under
        /// lockObject.
        /// </summary>
        private DataStream currentStream = null;

        /// <summary>
        /// Holds bytes received outside the file data phase until ReadResponse or CheckResponse
        /// consumes a whole reply.
        /// </summary>
        private ByteBuilder receiveBuffer = new ByteBuilder();
        /// <summary>
        /// Names of the remote directories entered by D lines and not yet left by E lines,
        /// outermost first; BuildPath joins them under the base paths.
        /// </summary>
        private ObjectList3 directoryStack = new ObjectList3();
        /// <summary>
        /// Upload queue of ChannelOptions, null when no upload is under way; SendFiles builds it on
        /// its first call and always works from its head.
        /// </summary>
        private ObjectList3 pendingEntries = null;

        /// <summary>
        /// A single zero byte, the SCP acknowledgement sent after each accepted control line and
        /// after file data.
        /// </summary>
        private static byte[] zeroByte = new byte[1];
        /// <summary>
        /// Local paths are joined with this character, and EnsureTrailingSeparator and IsPlainName
        /// treat it as a separator.
        /// </summary>
        private static char localSeparator = TempFile.PE();

        //constructor
        public ScpTransferSession(string name) : base(name)
        {
        }

        //public methods
        public void SetRecursive(bool value)
        {
            this.recursive = value;
        }
        public void SetContinueOnError(bool value)
        {
            this.continueOnError = value;
        }
        public void SetPreserveTimes(bool value)
        {
            this.preserveTimes = value;
        }
        public void SetPacketWindow(int value)
        {
            this.packetWindow = value;
        }
        public void SetDirectoryMode(string value)
        {
            this.directoryMode = value;
        }
        /// <summary>
        /// Returns the recursive flag.
        /// </summary>
        public bool GetReadThreshold()
        {
            return this.recursive;
        }
        /// <summary>
        /// Returns the continueOnError flag.
        /// </summary>
        public bool GetDelimiter()
        {
            return this.continueOnError;
        }
        public bool IsPreserveTimes()
        {
            return this.preserveTimes;
        }
        /// <summary>
        /// Returns packetWindow.
        /// </summary>
        public int GetBufferedCount()
        {
            return this.packetWindow;
        }
        /// <summary>
        /// Returns the command line built by BuildCommandLine, which Open logs and passes with
        /// "exec".
        /// </summary>
        public string GetLocalId()
        {
            return this.commandLine;
        }
        /// <summary>
        /// Returns modifiedTime as text through FormatTime.
        /// </summary>
        public string GetBufferedBytes()
        {
            return this.FormatTime(this.modifiedTime);
        }
        /// <summary>
        /// Returns accessTime as text through FormatTime.
        /// </summary>
        public string GetPendingWindow()
        {
            return this.FormatTime(this.accessTime);
        }
        /// <summary>
        /// Returns remoteDirectory.
        /// </summary>
        public string WasDelimiterMatched()
        {
            return this.remoteDirectory;
        }
        public string GetFileName()
        {
            return this.remoteFileName;
        }
        /// <summary>
        /// Returns localPath.
        /// </summary>
        public string GetRemoteDirectory()
        {
            return this.localPath;
        }
        /// <summary>
        /// Returns directoryMode.
        /// </summary>
        public string IsActive2()
        {
            return this.directoryMode;
        }
        /// <summary>
        /// Returns downloadStream.
        /// </summary>
        public DataStream HasBufferedData()
        {
            return this.downloadStream;
        }
        /// <summary>
        /// Returns uploadStream.
        /// </summary>
        public DataStream GetRequiredLength()
        {
            return this.uploadStream;
        }
        /// <summary>
        /// Builds "scp", an option block and the quoted target. fromRemote selects -f, where the
        /// server sends (a download), or -t, where it receives (an upload); p and r are appended
        /// when set. Example: remoteDirectory /home/u, remoteFileName a.txt, a download with
        /// preserveTimes gives scp -fp /home/u/a.txt.
        /// </summary>
        public void BuildCommandLine(bool fromRemote)
        {
            string target = EnsureTrailingSeparator(this.remoteDirectory, '/') + this.remoteFileName;
            string options = (fromRemote ? "-f" : "-t") + (this.preserveTimes ? "p" : "") + (this.recursive ? "r " : " ");
            // An upload of several local files (a wildcard localPath, or a localPath for which Pt
            // reports true, with no uploadStream) cuts the target to its directory with a trailing
            // slash, giving scp -t /home/u/. Each file then names itself in its own C line.
            if (!fromRemote && this.uploadStream == null && (HasWildcards(this.localPath) || new TempFile(this.localPath).Pt()))
            {
                target = EnsureTrailingSeparator(GetDirectoryPart(target), '/');
            }
            this.commandLine = "scp " + options + QuoteIfNeeded(target);
        }

        /// <summary>
        /// Restores the options and per-transfer fields to the same defaults as the field
        /// initializers and gives receiveBuffer and directoryStack fresh instances. This keeps an
        /// earlier transfer's flags, paths, streams and buffered bytes from carrying over.
        /// </summary>
        public override void OnStart()
        {
            this.overwrite = false;
            this.recursive = false;
            this.continueOnError = true;
            this.preserveTimes = false;

            this.ownsLocalStream = false;
            this.receivingData = false;

            this.packetWindow = 20;
            this.modifiedTime = 0;
            this.accessTime = 0;

            this.fileSize = -1;
            this.bytesTransferred = 0;

            this.commandLine = "";
            this.remoteDirectory = "";
            this.remoteFileName = "";
            this.localPath = "";
            this.currentLocalFile = "";
            this.currentFileName = "";
            this.currentRemoteDirectory = "";
            this.responseLine = "";
            this.fileMode = "0600";
            this.directoryMode = "0700";

            this.downloadStream = null;
            this.uploadStream = null;
            this.currentStream = null;

            this.receiveBuffer = new ByteBuilder();
            this.directoryStack = new ObjectList3();
        }

        /// <summary>
        /// Copies options, paths, modes and streams from another session. source must be an
        /// ScpTransferSession, or the first cast throws InvalidCastException. Per-file progress,
        /// the time fields and the buffers are not copied.
        /// </summary>
        public override void OnAttached(SessionChannelBase source)
        {
            this.overwrite = ((ScpTransferSession)source).overwrite;
            this.recursive = ((ScpTransferSession)source).recursive;
            this.continueOnError = ((ScpTransferSession)source).continueOnError;
            this.preserveTimes = ((ScpTransferSession)source).preserveTimes;
            this.packetWindow = ((ScpTransferSession)source).packetWindow;
            this.commandLine = ((ScpTransferSession)source).commandLine;
            this.remoteDirectory = ((ScpTransferSession)source).remoteDirectory;
            this.remoteFileName = ((ScpTransferSession)source).remoteFileName;
            this.localPath = ((ScpTransferSession)source).localPath;
            this.directoryMode = ((ScpTransferSession)source).directoryMode;
            this.fileMode = ((ScpTransferSession)source).fileMode;
            this.downloadStream = ((ScpTransferSession)source).downloadStream;
            this.uploadStream = ((ScpTransferSession)source).uploadStream;
            this.currentStream = ((ScpTransferSession)source).currentStream;
        }

        /// <summary>
        /// Sends the channel close and waits until its end of file is out.
        /// </summary>
        private void CloseAndWaitForEof()
        {
            this.SendClose();
            while (!this.IsEofSent())
            {
                this.gyp.uA();
            }
        }

        /// <summary>
        /// When isActive is set, re-enters whichever transfer retryCount marks as running, so each
        /// call advances that transfer by one pass of its loop; with retryCount 0 nothing happens.
        /// </summary>
        public override void OnClosed()
        {
            if (this.isActive)
            {
                if (this.retryCount == 1)
                {
                    this.ReceiveFiles();
                }
                else if (this.retryCount == 2)
                {
                    this.SendFiles();
                }
            }
        }

        /// <summary>
        /// Calls the base Open first, then logs the command line and passes it with "exec". If
        /// BuildCommandLine has not run, the command is empty.
        /// </summary>
        public override void Open(MultiplexedChannel channel)
        {
            base.Open(channel);
            this.gyp.FO("SCP command: " + this.GetLocalId());
            channel.Y(this, "exec", this.GetLocalId());
        }

        /// <summary>
        /// Downloads by reading SCP control lines and answering each with zeroByte. The exitCode
        /// states are: 0 resets to 1; 1 reads a line; 2 parses T, E, D or C lines; 3 opens the
        /// target stream; 4 waits while OnPacketReceived writes the data; 5 closes the stream, sets
        /// the times and returns to 0. With isActive false the loop runs until it breaks; with
        /// isActive true it makes one pass per call and leaves the state in place for the next
        /// call.
        /// </summary>
        public string ReceiveFiles()
        {
            string remotePath = EnsureTrailingSeparator(this.remoteDirectory, '/') + this.remoteFileName;
            // A recursive request or a wildcard in the remote path means several files may arrive.
            // That turns an existing or unopenable local file into a reported status instead of a
            // thrown error (and, with continueOnError, a warning too), and it builds every local
            // path from localPath and directoryStack.
            bool multipleFiles = this.recursive | HasWildcards(remotePath);
            // Runs only on the first call of a download. retryCount 1 marks receive mode for
            // OnClosed and OnPacketReceived, and the opening zeroByte tells the SCP source that
            // the sink is ready for its first control line.
            if (this.retryCount == 0)
            {
                this.directoryStack.Clear();
                this.retryCount = 1;
                this.lastError = null;
                if (this.isActive)
                {
                    this.subsystemName = this.gyp.NextChannelId();
                }
                this.SendData(zeroByte);
            }
            do
            {
                // Stops when gyp.Wd reports false, when the channel's end of file is already sent,
                // or when gyp is closed.
                if (this.gyp != null && !this.gyp.Wd() || (this.IsEofSent() || this.gyp.IsClosed()))
                {
                    break;
                }
                // An error stored by an earlier pass or by OnPacketReceived ends the download: the
                // channel is closed and the loop left.
                if (this.lastError != null)
                {
                    this.CloseAndWaitForEof();
                    break;
                }
                try
                {
                    // State 0 clears the per-file fields; ResetReceiveState moves on to state 1.
                    if (this.exitCode == 0)
                    {
                        this.ResetReceiveState();
                    }
                    else
                    {
                        if (this.exitCode == 1)
                        {
                            try
                            {
                                // State 1 reads the next control line. A warning reply (code 1104)
                                // is only reported, leaving responseLine at its reset value, when
                                // continueOnError holds for a multi-file transfer. Any other error
                                // is rethrown as a new EdiException for the outer catch.
                                this.responseLine = this.ReadResponse(false);
                            }
                            catch (EdiException error)
                            {
                                if (this.continueOnError & multipleFiles && error.n() == 1104)
                                {
                                    if (this.gyp != null)
                                    {
                                        this.gyp.ReportStatus(this.subsystemName, error.n(), error.q());
                                    }
                                }
                                else
                                {
                                    throw new EdiException(error.n(), error.q());
                                }
                            }
                            // A line that fails TQ moves to state 2. If the channel's end of file
                            // is already sent, one ReadResponse(true) attempt takes any remaining
                            // reply instead, under the same warning rule. A line that passes TQ
                            // leaves the state at 1, so the line is read again.
                            if (!StringUtil2.TQ(this.responseLine))
                            {
                                if (this.IsEofSent())
                                {
                                    try
                                    {
                                        this.ReadResponse(true);
                                    }
                                    catch (EdiException eofError)
                                    {
                                        if (this.continueOnError & multipleFiles && eofError.n() == 1104)
                                        {
                                            this.gyp.ReportStatus(this.subsystemName, eofError.n(), eofError.q());
                                        }
                                        else
                                        {
                                            throw new EdiException(eofError.n(), eofError.q());
                                        }
                                    }
                                }
                                else
                                {
                                    this.exitCode = 2;
                                }
                            }
                        }
                        if (this.exitCode == 2)
                        {
                            // A T line carries the modification and access times. The tokens after
                            // the T fill modifiedTime first and then accessTime; a zero token does
                            // not block the next one, and the loop stops once accessTime is
                            // non-zero. For T100 0 200 0: 100 goes to modifiedTime, the first 0
                            // leaves accessTime at 0, 200 goes to accessTime, and the last 0 ends
                            // the loop. Tokens that fail to parse are skipped.
                            if (this.responseLine.StartsWith("T", StringComparison.Ordinal))
                            {
                                TokenReader tokens = new TokenReader(StringUtil2.GO(this.responseLine, 1), " ", false);
                                this.modifiedTime = 0;
                                this.accessTime = 0;
                                while (tokens.f())
                                {
                                    string token = tokens.w();
                                    if (token.Trim().Length != 0)
                                    {
                                        try
                                        {
                                            if (this.modifiedTime == 0)
                                            {
                                                this.modifiedTime = int.Parse(token);
                                            }
                                            else
                                            {
                                                if (this.accessTime != 0)
                                                {
                                                    break;
                                                }
                                                this.accessTime = int.Parse(token);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                // Acknowledges the T line and waits for the C or D line it belongs
                                // to. The times stay set until ApplyFileTimes uses them when that
                                // file ends.
                                this.SendData(zeroByte);
                                this.ResetReceiveState();
                            }
                            else if (this.responseLine.StartsWith("E", StringComparison.Ordinal))
                            {
                                // An E line leaves the innermost directory. The paths are reported
                                // before the pop, so the report names the directory being left;
                                // after the pop, later entries resolve one level up.
                                this.currentRemoteDirectory = BuildPath(GetDirectoryPart(remotePath), this.directoryStack, '/');
                                this.currentLocalFile = BuildPath(this.localPath, this.directoryStack, localSeparator);
                                this.gyp.ReportListEntry(this.subsystemName, 1, this.currentLocalFile, "", this.currentRemoteDirectory);
                                this.directoryStack.RemoveAt(this.directoryStack.Count - 1);
                                this.SendData(zeroByte);
                                this.ResetReceiveState();
                            }
                            else
                            {
                                // A D or C line holds mode, size and name separated by spaces. For
                                // C0644 1234 report.txt the mode is 0644, the size 1234 and the
                                // name report.txt; a name may itself contain spaces, because only
                                // the first two spaces split the line.
                                string line = this.responseLine.Trim();
                                int space = line.IndexOf(' ');
                                string mode = StringUtil2.o(line, 1, space);
                                string rest = StringUtil2.GO(line, space + 1);
                                space = rest.IndexOf(' ');
                                long size = StringUtil2.Gr(StringUtil2.o(rest, 0, space), 10);
                                string name = StringUtil2.GO(rest, space + 1);
                                // A name containing '/', a backslash or localSeparator, a name
                                // that passes TQ, and the names . and .. are all rejected as
                                // protocol error 1103. This way directoryStack and currentFileName
                                // only ever add single path parts below localPath.
                                if ((this.responseLine.StartsWith("D", StringComparison.Ordinal) || this.responseLine.StartsWith("C", StringComparison.Ordinal)) && !IsPlainName(name))
                                {
                                    throw new EdiException(1103, "SCP protocol error. Invalid file name: " + name);
                                }
                                if (this.responseLine.StartsWith("D", StringComparison.Ordinal))
                                {
                                    // Pushes the directory, then computes both paths from the
                                    // updated stack. The server's mode is kept in directoryMode,
                                    // and the local path goes to Pj before the acknowledgement.
                                    this.directoryStack.Add(name);
                                    this.currentRemoteDirectory = BuildPath(GetDirectoryPart(remotePath), this.directoryStack, '/');
                                    this.currentLocalFile = BuildPath(this.localPath, this.directoryStack, localSeparator);
                                    this.directoryMode = mode;
                                    this.gyp.ReportFileList(this.subsystemName, 1, this.currentLocalFile, "", this.currentRemoteDirectory, new string[]
                                    {
                                        mode
                                    });
                                    new TempFile(this.currentLocalFile).Pj();
                                    this.SendData(zeroByte);
                                    this.ResetReceiveState();
                                }
                                else if (this.responseLine.StartsWith("C", StringComparison.Ordinal))
                                {
                                    // For a C line, a single-file download writes to localPath
                                    // itself unless Pt reports true for it (isDirectory). In that
                                    // case, and for every file of a multi-file transfer, the
                                    // target is localPath plus directoryStack plus the server's
                                    // name. Example: localPath dl, stack [sub], name f.txt gives
                                    // dl/sub/f.txt when localSeparator is '/'.
                                    this.currentRemoteDirectory = BuildPath(GetDirectoryPart(remotePath), this.directoryStack, '/');
                                    this.currentFileName = name;
                                    bool isDirectory = false;
                                    if (!multipleFiles)
                                    {
                                        this.currentLocalFile = this.localPath;
                                        isDirectory = new TempFile(this.currentLocalFile).Pt();
                                    }
                                    if (multipleFiles | isDirectory)
                                    {
                                        this.currentLocalFile = BuildPath(this.localPath, this.directoryStack, localSeparator) + this.currentFileName;
                                    }
                                    this.gyp.ReportFileList(this.subsystemName, 1, this.currentLocalFile, this.currentFileName, this.currentRemoteDirectory, new string[]
                                    {
                                        mode
                                    });
                                    this.fileSize = size;
                                    this.fileMode = mode;
                                    // State 3 is entered only while gyp is not closed; otherwise
                                    // the closed check at the top of the next pass ends the
                                    // download.
                                    if (!this.gyp.IsClosed())
                                    {
                                        this.exitCode = 3;
                                    }
                                }
                                else
                                {
                                    throw new EdiException(1103, "SCP protocol error. " + StringUtil2.GO(this.responseLine, 1));
                                }
                            }
                        }
                        if (this.exitCode == 3)
                        {
                            // State 3 uses a caller's downloadStream for every file and opens a
                            // local file only when there is none. In a multi-file transfer, an
                            // existing file with overwrite false, or a file that cannot be
                            // created, is reported and refused with SendError, and the state
                            // returns to 1 for the next line. For a single file these cases are
                            // thrown as 1102 or 306.
                            this.currentStream = this.downloadStream;
                            if (this.currentStream == null)
                            {
                                TempFile localFile = new TempFile(this.currentLocalFile);
                                if (!this.overwrite && localFile.w())
                                {
                                    string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                                    if (multipleFiles)
                                    {
                                        this.gyp.ReportStatus(this.subsystemName, 1102, message);
                                    }
                                    else
                                    {
                                        throw new EdiException(1102, message);
                                    }
                                    this.SendError(message);
                                    this.ResetReceiveState();
                                }
                                else
                                {
                                    try
                                    {
                                        this.currentStream = new FileByteStream(this.currentLocalFile, !this.overwrite);
                                        this.ownsLocalStream = true;
                                    }
                                    catch (System.IO.IOException ioError)
                                    {
                                        string message = "Cannot create file: " + EdiException.J(ioError);
                                        if (multipleFiles)
                                        {
                                            this.gyp.ReportStatus(this.subsystemName, 306, message);
                                        }
                                        else
                                        {
                                            throw new EdiException(306, message);
                                        }
                                        this.SendError(message);
                                        this.ResetReceiveState();
                                    }
                                }
                            }
                            // exitCode is still 3 only when a stream is ready. The zeroByte then
                            // asks the source for the file bytes, and receivingData routes those
                            // bytes through OnPacketReceived.
                            if (this.exitCode == 3)
                            {
                                this.receivingData = true;
                                this.SendData(zeroByte);
                                this.exitCode = 4;
                            }
                        }
                        if (this.exitCode == 4)
                        {
                            // In state 4 a lost connection (Wd false after gyp.uA) aborts with
                            // 1001. The file is finished once OnPacketReceived clears
                            // receivingData or stores an error: a final zeroByte acknowledges the
                            // data, the end is reported, and state 5 closes up.
                            this.gyp.uA();
                            if (!this.gyp.Wd())
                            {
                                throw new EdiException(1001, "Encountered error while waiting for packet: server disconnected.");
                            }
                            if (!this.receivingData || this.lastError != null)
                            {
                                this.SendData(zeroByte);
                                this.gyp.ReportListEntry(this.subsystemName, 1, this.currentLocalFile, this.currentFileName, this.currentRemoteDirectory);
                                this.exitCode = 5;
                            }
                        }
                    }
                }
                catch (Exception failure)
                {
                    // Any failure in this pass becomes lastError, with non-EdiException failures
                    // wrapped. It is reported and moves the state to 5 so the stream gets closed;
                    // the next pass then sees lastError and closes the channel.
                    if (failure is EdiException)
                    {
                        this.lastError = (EdiException)failure;
                    }
                    else
                    {
                        this.lastError = new EdiException(failure);
                    }
                    this.gyp.ReportStatus(this.subsystemName, this.lastError.n(), this.lastError.q());
                    this.exitCode = 5;
                }
                if (this.exitCode == 5)
                {
                    // State 5 takes the same lock as OnPacketReceived, so no write is in progress
                    // while the stream goes to LB and, if this method opened it, to uZ.
                    // IOExceptions here are ignored. ApplyFileTimes then receives the local path
                    // with readTimes false.
                    lock (this.lockObject)
                    {
                        if (this.currentStream != null)
                        {
                            try
                            {
                                this.currentStream.LB();
                            }
                            catch (System.IO.IOException)
                            {
                            }
                            if (this.ownsLocalStream)
                            {
                                try
                                {
                                    this.currentStream.uZ();
                                }
                                catch (System.IO.IOException)
                                {
                                }
                            }
                            this.currentStream = null;
                        }
                    }
                    this.ApplyFileTimes(this.currentLocalFile, false);
                    this.exitCode = 0;
                }
            }
            while (!this.isActive);
            bool active = this.isActive;
            EdiException error2 = this.lastError;
            // Once the channel's end of file is out, the download is over. downloadStream goes to
            // uZ when gyp.cL holds, retryCount returns to 0 for OnClosed, and an active session
            // reports the outcome once through ReportFileOpened, with code 0 and "" on success.
            if (this.IsEofSent())
            {
                if (this.downloadStream != null && this.gyp != null && this.gyp.cL())
                {
                    try
                    {
                        this.downloadStream.uZ();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                this.retryCount = 0;
                if (active)
                {
                    int code = (error2 != null) ? error2.n() : 0;
                    string description = (error2 != null) ? error2.q() : "";
                    this.gyp.ReportFileOpened(this.subsystemName, code, description, this.localPath, this.remoteFileName, this.remoteDirectory);
                }
                base.GetBufferedBytes();
            }
            // Without isActive the stored error is thrown here instead of being returned through
            // the report.
            if (!active && error2 != null)
            {
                throw error2;
            }
            return this.subsystemName;
        }

        /// <summary>
        /// Clears the per-file fields and sets state 1, so the next pass reads a fresh control
        /// line. directoryStack and the time fields are kept.
        /// </summary>
        private void ResetReceiveState()
        {
            this.ownsLocalStream = false;
            this.receivingData = false;
            this.fileSize = -1L;
            this.bytesTransferred = 0L;
            this.currentLocalFile = "";
            this.currentFileName = "";
            this.currentRemoteDirectory = "";
            this.responseLine = "";
            this.exitCode = 1;
        }

        /// <summary>
        /// Uploads the queued entries as SCP control lines followed by data. The first call
        /// (pendingEntries null) builds the queue. After that the exitCode states are: 0 loads the
        /// head entry's size; 1 sends its D, E, or T and C lines; 4 sends data chunks; 5 drops the
        /// entry and, once the queue is empty, closes the channel. As in ReceiveFiles, isActive
        /// makes it one pass per call.
        /// </summary>
        public string SendFiles()
        {
            if (this.pendingEntries == null)
            {
                string remotePath = EnsureTrailingSeparator(this.remoteDirectory, '/') + this.remoteFileName;
                bool useDirectory = false;
                this.retryCount = 2;
                this.lastError = null;
                if (this.isActive)
                {
                    this.subsystemName = this.gyp.NextChannelId();
                }
                this.pendingEntries = new ObjectList3();
                // A caller's uploadStream becomes one entry named after the remote path. Its size
                // comes from uP and stays unset if that throws, and its times come from
                // ApplyFileTimes with an empty path. IsInteractive follows gyp.cL and decides
                // whether the stream goes to uZ when done.
                if (this.uploadStream != null)
                {
                    ChannelOptions entry = new ChannelOptions();
                    entry.InputSource = this.uploadStream;
                    try
                    {
                        entry.RemoteWindow = this.uploadStream.uP();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    this.ApplyFileTimes("", true);
                    entry.Label = "";
                    entry.Name = GetFileNamePart(remotePath);
                    entry.Tag = GetDirectoryPart(remotePath);
                    entry.IsInteractive = this.gyp.cL();
                    this.pendingEntries.Add(entry);
                }
                else
                {
                    string localDirectory = "";
                    string pattern = "*";
                    // A wildcard localPath uploads the matching files of its directory; a
                    // localPath for which Pt reports true uploads that directory with pattern *.
                    // In both cases the remote target is the directory part of remotePath, because
                    // each file sends its own name.
                    if (HasWildcards(this.localPath))
                    {
                        useDirectory = true;
                        localDirectory = GetDirectoryPart(this.localPath);
                        pattern = GetFileNamePart(this.localPath);
                    }
                    else
                    {
                        TempFile localFile = new TempFile(this.localPath);
                        if (localFile.Pt())
                        {
                            useDirectory = true;
                            localDirectory = this.localPath;
                        }
                    }
                    if (useDirectory)
                    {
                        remotePath = GetDirectoryPart(remotePath);
                        this.CollectDirectory(pattern, localDirectory, remotePath);
                    }
                    else
                    {
                        this.AddLocalFile(this.localPath, remotePath);
                    }
                }
            }
            do
            {
                // When no entries are left, or gyp is closed, the channel is closed (if its end of
                // file is not yet sent) and the loop stops. This also covers a queue that came out
                // empty because every local file failed.
                if (this.pendingEntries.Count == 0 || this.gyp.IsClosed())
                {
                    if (this.pendingEntries.Count == 0 && !this.IsEofSent())
                    {
                        this.CloseAndWaitForEof();
                    }
                    break;
                }
                ChannelOptions current = (ChannelOptions)this.pendingEntries[0];
                try
                {
                    // Once an error is stored, it is rethrown for each remaining entry, so each
                    // one is reported and dropped in turn until the queue empties.
                    if (this.lastError != null)
                    {
                        throw this.lastError;
                    }
                    if (this.exitCode == 0)
                    {
                        this.fileSize = current.RemoteWindow;
                        this.bytesTransferred = 0L;
                        this.exitCode = 1;
                    }
                    else
                    {
                        if (this.exitCode == 1)
                        {
                            // A non-empty Description marks a directory entry from
                            // CollectDirectory. IsEnabled sends the D line that enters the
                            // directory (mode directoryMode, size 0); otherwise the E line that
                            // leaves it is sent. Neither waits for a reply, and the entry is
                            // finished at once.
                            if (current.Description.Length > 0)
                            {
                                if (current.IsEnabled)
                                {
                                    string[] modes = new string[]
                                    {
                                        this.directoryMode
                                    };
                                    this.gyp.ReportFileList(this.subsystemName, 0, current.Label, "", current.Name, modes);
                                    string command = "D" + modes[0] + " 0 " + current.Description + ByteConstants.X;
                                    this.SendData(StringUtil2.xI(command));
                                }
                                else
                                {
                                    string command = "E" + ByteConstants.X;
                                    this.SendData(StringUtil2.xI(command));
                                    this.gyp.ReportListEntry(this.subsystemName, 0, current.Label, "", current.Name);
                                }
                                this.exitCode = 5;
                            }
                            else
                            {
                                // A file entry first reads its local times for the T line, then
                                // announces itself with a C line such as C0600 2048 a.txt. Each
                                // line needs a 0 status, which ReadResponse returns as ""; any
                                // text it returns instead is treated as protocol error 1103.
                                this.ApplyFileTimes(current.Label, true);
                                string[] fileModes = new string[]
                                {
                                    this.fileMode
                                };
                                this.gyp.ReportFileList(this.subsystemName, 0, current.Label, current.Name, current.Tag, fileModes);
                                if (this.preserveTimes)
                                {
                                    string timeCommand = "T" + this.modifiedTime + " 0 " + this.accessTime + " 0\n";
                                    this.SendData(StringUtil2.xI(timeCommand));
                                    string timeResponse = this.ReadResponse(false);
                                    if (!StringUtil2.TQ(timeResponse))
                                    {
                                        throw new EdiException(1103, "SCP protocol error. " + timeResponse + ".");
                                    }
                                }
                                string fileCommand = "C" + fileModes[0] + " " + current.RemoteWindow + " " + current.Name + ByteConstants.X;
                                this.SendData(StringUtil2.xI(fileCommand));
                                string fileResponse = this.ReadResponse(false);
                                if (!StringUtil2.TQ(fileResponse))
                                {
                                    throw new EdiException(1103, "SCP protocol error. " + fileResponse + ".");
                                }
                                // Calls gyp.uA packetWindow / 20 times before the data starts: 20
                                // gives one call, 60 gives three, and below 20 gives none.
                                for (int i = 0; i < this.packetWindow / 20; i++)
                                {
                                    this.gyp.uA();
                                }
                                this.gyp.rs(0);
                                this.bytesTransferred = 0L;
                                this.exitCode = 4;
                            }
                        }
                        // State 4 sends one chunk of up to 1024 bytes per pass. CheckResponse
                        // first takes any reply already buffered, so a server error stops the
                        // upload; read failures become an EdiException.
                        if (this.exitCode == 4)
                        {
                            if (!this.gyp.Wd())
                            {
                                string message = "Encountered error while waiting for packet: server disconnected.";
                                throw new EdiException(1001, message);
                            }
                            try
                            {
                                this.CheckResponse();
                            }
                            catch (EdiException error)
                            {
                                throw new EdiException(error.n(), error.q());
                            }
                            if (!this.gyp.IsClosed())
                            {
                                byte[] chunk = new byte[1024];
                                int count = 0;
                                try
                                {
                                    count = current.InputSource.NQ(chunk, 0, chunk.Length);
                                }
                                catch (Exception readError)
                                {
                                    throw new EdiException(readError);
                                }
                                // A read failure stops this file with an error.
                                if (count >= 0)
                                {
                                    // Progress is bytesTransferred over fileSize as a percent, or
                                    // -1 for an empty file: 512 of 2048 gives 25. A 2500-byte file
                                    // goes out as 1024, 1024 and 452 bytes. After the third chunk
                                    // the total reaches fileSize, the closing zeroByte ends the
                                    // data, and the server's reply is read before state 5.
                                    this.SendDataChunk(chunk, 0, count);
                                    this.gyp.rs(0);
                                    this.bytesTransferred += count;
                                    byte[] sent = StringUtil2.a(chunk, 0, count);
                                    int percent = (this.fileSize != 0L) ? ((int)((double)this.bytesTransferred / (double)this.fileSize * 100.0)) : -1;
                                    this.gyp.ReportFileData(this.subsystemName, 0, current.Label, current.Name, current.Tag, this.bytesTransferred, percent, sent);
                                    if (this.bytesTransferred >= this.fileSize)
                                    {
                                        this.gyp.ReportListEntry(this.subsystemName, 0, current.Label, current.Name, current.Tag);
                                        this.SendData(zeroByte);
                                        this.ReadResponse(false);
                                        this.exitCode = 5;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception failure)
                {
                    if (failure is EdiException)
                    {
                        this.lastError = (EdiException)failure;
                    }
                    else
                    {
                        this.lastError = new EdiException(failure);
                    }
                    this.gyp.ReportStatus(this.subsystemName, this.lastError.n(), this.lastError.q());
                    this.exitCode = 5;
                }
                if (this.exitCode == 5)
                {
                    // Only entries with IsInteractive have their InputSource passed to uZ;
                    // AddLocalFile sets it for every local file.
                    if (current.IsInteractive)
                    {
                        try
                        {
                            current.InputSource.uZ();
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                    // The head entry is removed only here, so a failure in any state still
                    // advances the queue. The channel is closed as soon as the queue empties.
                    this.pendingEntries.RemoveAt(0);
                    if (this.pendingEntries.Count == 0)
                    {
                        this.CloseAndWaitForEof();
                    }
                    this.exitCode = 0;
                }
            }
            while (!this.isActive);
            bool active = this.isActive;
            EdiException error2 = this.lastError;
            // Once the end of file is out, retryCount and pendingEntries are cleared so that a
            // later SendFiles builds a new queue. An active session reports the outcome once
            // through ReportFileWritten.
            if (this.IsEofSent())
            {
                this.retryCount = 0;
                this.pendingEntries = null;
                if (active)
                {
                    int code = (error2 != null) ? error2.n() : 0;
                    string description = (error2 != null) ? error2.q() : "";
                    this.gyp.ReportFileWritten(this.subsystemName, code, description, this.localPath, this.remoteFileName, this.remoteDirectory);
                }
                base.GetBufferedBytes();
            }
            // Without isActive the stored error is thrown here instead of being returned through
            // the report.
            if (!active && error2 != null)
            {
                throw error2;
            }
            return this.subsystemName;
        }

        /// <summary>
        /// Queues the entries of one local directory, depth first. An empty localDirectory means
        /// "."; a failure from PY is reported as 303 and the directory is skipped. Subdirectories
        /// are queued only when recursive: an entering entry, then their own contents, then a
        /// leaving entry, so the D and E lines sent later nest like the tree. Files are queued
        /// through AddLocalFile when their name passes WildcardMatcher2.a with pattern, and the
        /// same pattern applies inside subdirectories. An error other than 1001 is reported and the
        /// next name is tried; 1001 is rethrown.
        /// </summary>
        private void CollectDirectory(string pattern, string localDirectory, string remoteDirectoryPath)
        {
            if (localDirectory.Equals(""))
            {
                localDirectory = ".";
            }
            TempFile directory = null;
            try
            {
                directory = new TempFile(localDirectory).PY();
            }
            catch (System.IO.IOException ioError)
            {
                string message = "Cannot open LocalFile: " + EdiException.J(ioError);
                this.gyp.ReportStatus(this.subsystemName, 303, message);
                return;
            }
            string[] names = directory.Pa();
            if (names == null)
            {
                return;
            }
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                string localFile = EnsureTrailingSeparator(localDirectory, localSeparator) + name;
                string remoteFile = EnsureTrailingSeparator(remoteDirectoryPath, '/') + name;
                try
                {
                    TempFile entryFile = new TempFile(localFile);
                    if (entryFile.Pt())
                    {
                        if (this.recursive)
                        {
                            ChannelOptions entry = new ChannelOptions();
                            entry.Label = localFile;
                            entry.Name = remoteFile;
                            entry.Description = name;
                            entry.IsEnabled = true;
                            this.pendingEntries.Add(entry);
                            this.CollectDirectory(pattern, localFile, remoteFile);
                            entry = new ChannelOptions();
                            entry.Label = localFile;
                            entry.Name = remoteFile;
                            entry.Description = name;
                            entry.IsEnabled = false;
                            this.pendingEntries.Add(entry);
                        }
                    }
                    else if (WildcardMatcher2.a(name, pattern, !('/' == localSeparator)))
                    {
                        this.AddLocalFile(localFile, remoteFile);
                    }
                }
                catch (EdiException error)
                {
                    if (error.n() == 1001)
                    {
                        throw error;
                    }
                    this.gyp.ReportStatus(this.subsystemName, error.n(), error.q());
                }
            }
        }

        /// <summary>
        /// Queues one local file, or reports and skips it: 305 when w reports false, 303 when the
        /// stream cannot be opened. The entry keeps the local path for reports, the remote name and
        /// directory from GetFileNamePart and GetDirectoryPart, and the size from a() as
        /// RemoteWindow, which SendFiles later uses as fileSize.
        /// </summary>
        private void AddLocalFile(string localFilePath, string remoteFilePath)
        {
            TempFile localFile = new TempFile(localFilePath);
            if (!localFile.w())
            {
                this.gyp.ReportStatus(this.subsystemName, 305, "Could not open file \"" + localFilePath + "\".");
                return;
            }
            DataStream stream = null;
            try
            {
                stream = new FileReadStream2(localFilePath);
            }
            catch (System.IO.IOException ioError)
            {
                string message = "Cannot open LocalFile: " + EdiException.J(ioError);
                this.gyp.ReportStatus(this.subsystemName, 303, message);
                return;
            }
            ChannelOptions entry = new ChannelOptions();
            entry.InputSource = stream;
            entry.Label = localFilePath;
            entry.Name = GetFileNamePart(remoteFilePath);
            entry.Tag = GetDirectoryPart(remoteFilePath);
            entry.RemoteWindow = localFile.a();
            entry.IsInteractive = true;
            this.pendingEntries.Add(entry);
        }

        /// <summary>
        /// Sends an SCP warning reply built from status value 1, the message and ByteConstants.K.
        /// ReceiveFiles uses it to refuse one file of a multi-file download while the source goes
        /// on to the next.
        /// </summary>
        private void SendError(string message)
        {
            ByteBuilder builder = new ByteBuilder();
            builder.f(1);
            builder.l(message);
            builder.C(ByteConstants.K);
            this.SendData(builder.g());
        }

        /// <summary>
        /// Waits for one reply in receiveBuffer and consumes it. Following SCP, a reply starting
        /// with 0 is a plain acknowledgement and yields "". A reply starting with 1 (warning) or 2
        /// (error) carries a message ended by ByteConstants.K and is thrown as 1104 or 1103 with
        /// that message. Anything else is a text line and is returned. returnAfterRead makes a
        /// single attempt even after the end of file is sent and returns "" if nothing complete is
        /// buffered.
        /// </summary>
        private string ReadResponse(bool returnAfterRead)
        {
            string result = "";
            while (!this.IsEofSent() | returnAfterRead)
            {
                lock (this.lockObject)
                {
                    this.gyp.uA();
                    if (this.receiveBuffer.U() > 0)
                    {
                        int end = -1;
                        if (this.receiveBuffer.z(0) == 0)
                        {
                            this.receiveBuffer.a(0, 1);
                            break;
                        }
                        if (this.receiveBuffer.z(0) == 1 || this.receiveBuffer.z(0) == 2)
                        {
                            end = this.receiveBuffer.o(ByteConstants.K);
                            if (end > 0)
                            {
                                string message = StringUtil2.xR(this.receiveBuffer.g(1, end));
                                int code = (this.receiveBuffer.z(0) == 1) ? 1104 : 1103;
                                this.receiveBuffer.a(0, end + 1);
                                throw new EdiException(code, message);
                            }
                        }
                        else
                        {
                            end = this.receiveBuffer.o(ByteConstants.K);
                            if (end > 0)
                            {
                                result = StringUtil2.xR(this.receiveBuffer.g(0, end));
                                this.receiveBuffer.a(0, end + 1);
                                break;
                            }
                        }
                    }
                }
                if (returnAfterRead)
                {
                    return result;
                }
                // A lost connection is raised as 1001 rather than leaving the loop waiting.
                if (this.gyp != null && !this.gyp.Wd())
                {
                    throw new EdiException(1001, "Encountered error while waiting for packet: server disconnected.");
                }
            }
            return result;
        }

        /// <summary>
        /// Non-waiting form of ReadResponse, used between upload chunks. It consumes at most one
        /// buffered reply, throws for statuses 1 and 2 as ReadResponse does, and discards a text
        /// line; an incomplete reply stays buffered for a later call.
        /// </summary>
        private void CheckResponse()
        {
            if (this.receiveBuffer.U() > 0)
            {
                int end = -1;
                if (this.receiveBuffer.z(0) == 0)
                {
                    this.receiveBuffer.a(0, 1);
                    return;
                }
                if (this.receiveBuffer.z(0) == 1 || this.receiveBuffer.z(0) == 2)
                {
                    end = this.receiveBuffer.o(ByteConstants.K);
                    if (end > 0)
                    {
                        string message = StringUtil2.xR(this.receiveBuffer.g(1, end));
                        int code = (this.receiveBuffer.z(0) == 1) ? 1104 : 1103;
                        this.receiveBuffer.a(0, end + 1);
                        throw new EdiException(code, message);
                    }
                }
                else
                {
                    end = this.receiveBuffer.o(ByteConstants.K);
                    if (end > 0)
                    {
                        this.receiveBuffer.a(0, end + 1);
                    }
                }
            }
        }

        /// <summary>
        /// With readTimes, it fills both time fields for an upload's T line, but only under
        /// preserveTimes (otherwise both stay 0). The value is the E value of an existing path
        /// divided by 1000, or DateFormatter().V() divided by 1000 when w reports false, and
        /// accessTime is set equal to modifiedTime. Without readTimes, it passes modifiedTime back
        /// as milliseconds to M; a failure there is reported as 1105 and not thrown, so the
        /// download continues.
        /// </summary>
        private void ApplyFileTimes(string path, bool readTimes)
        {
            if (readTimes)
            {
                this.modifiedTime = (this.accessTime = 0);
                if (this.preserveTimes)
                {
                    if (new TempFile(path).w())
                    {
                        TempFile file = new TempFile(path);
                        this.modifiedTime = (int)(file.E() / 1000L);
                        this.accessTime = this.modifiedTime;
                        return;
                    }
                    this.modifiedTime = (int)(new DateFormatter().V() / 1000L);
                    this.accessTime = this.modifiedTime;
                    return;
                }
            }
            else
            {
                try
                {
                    if (this.preserveTimes)
                    {
                        // The cast to long comes before the multiplication, because 2000000000 *
                        // 1000 would overflow int.
                        long time = (long)this.modifiedTime * 1000L;
                        new TempFile(path).M(time);
                    }
                }
                catch (Exception)
                {
                    this.gyp.ReportStatus(this.subsystemName, 1105, "Failed to set the file time.(file:" + path + ")");
                }
            }
        }

        /// <summary>
        /// During the data phase of a download (retryCount 1 and receivingData), a packet is file
        /// content, and only the bytes still owed to fileSize are written, counted and reported.
        /// Example: fileSize 2500 with 2048 already received, and a 1024-byte packet, gives count
        /// 452; the total reaches 2500 and receivingData is cleared. A write IOException is
        /// reported, stored as lastError 304, and ends the data phase. Outside that phase,
        /// non-empty data is appended to receiveBuffer for ReadResponse and CheckResponse.
        /// </summary>
        public override void OnPacketReceived(PacketBuffer3 packet)
        {
            byte[] data = packet.ReadBlock();
            if (this.retryCount == 1 && this.receivingData)
            {
                try
                {
                    int count = (int)System.Math.Min(this.fileSize - this.bytesTransferred, (long)data.Length);
                    this.bytesTransferred += (long)count;
                    // The lock keeps this write from overlapping state 5 of ReceiveFiles, which
                    // closes and clears currentStream under the same lock.
                    lock (this.lockObject)
                    {
                        if (this.currentStream != null)
                        {
                            this.currentStream.Nu(data, 0, count);
                        }
                    }
                    data = StringUtil2.a(data, 0, count);
                    int percent = (this.fileSize != 0L) ? ((int)((double)this.bytesTransferred / (double)this.fileSize * 100.0)) : -1;
                    this.gyp.ReportFileData(this.subsystemName, 1, this.currentLocalFile, this.currentFileName, this.currentRemoteDirectory, this.bytesTransferred, percent, data);
                    if (this.bytesTransferred >= this.fileSize)
                    {
                        this.receivingData = false;
                    }
                }
                catch (System.IO.IOException ioError)
                {
                    string message = "Cannot write LocalFile: " + EdiException.J(ioError);
                    this.gyp.ReportStatus(this.subsystemName, 304, message);
                    this.lastError = new EdiException(304, message);
                    this.receivingData = false;
                }
                return;
            }
            if (data.Length != 0)
            {
                this.receiveBuffer.C(data);
                return;
            }
        }

        /// <summary>
        /// Converts seconds to milliseconds as a long before building the DateFormatter, then
        /// formats the result as MM/dd/yyyy HH:mm:ss.
        /// </summary>
        private string FormatTime(int seconds)
        {
            long milliseconds = (long)seconds * 1000L;
            return new DateFormatter(milliseconds).a("MM/dd/yyyy HH:mm:ss");
        }

        /// <summary>
        /// Appends each stacked name and a separator to basePath: /r with [a, b] and '/' gives
        /// /r/a/b/. The trailing separator lets callers append a file name directly.
        /// </summary>
        private static string BuildPath(string basePath, ObjectList3 parts, char separator)
        {
            basePath = EnsureTrailingSeparator(basePath, separator);
            for (int i = 0; i < parts.Count; i++)
            {
                basePath = basePath + (string)parts[i] + separator;
            }
            return basePath;
        }

        /// <summary>
        /// Returns "" when TQ holds for path, returns the path unchanged when it already ends in
        /// '/' or localSeparator, and otherwise appends separator, so /home/u becomes /home/u/.
        /// Either ending counts, so a path never receives a second separator.
        /// </summary>
        private static string EnsureTrailingSeparator(string path, char separator)
        {
            if (StringUtil2.TQ(path))
            {
                return "";
            }
            char last = path[path.Length - 1];
            if (last == localSeparator || last == '/')
            {
                return path;
            }
            return path + separator;
        }

        /// <summary>
        /// Wraps the path in double quotes only when it contains a space or a backslash and is not
        /// already quoted: my dir/f becomes "my dir/f", while /tmp/f is left unchanged.
        /// </summary>
        private static string QuoteIfNeeded(string path)
        {
            if (StringUtil2.TQ(path))
            {
                return path;
            }
            if (path[0] == '"' && path[path.Length - 1] == '"')
            {
                return path;
            }
            if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0)
            {
                return path;
            }
            return "\"" + path + "\"";
        }

        /// <summary>
        /// Accepts a name only if it is not ".", not "..", does not pass TQ, and contains no '/',
        /// backslash or localSeparator.
        /// </summary>
        private static bool IsPlainName(string name)
        {
            if (StringUtil2.TQ(name) || name == "." || name == "..")
            {
                return false;
            }
            return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(localSeparator) < 0;
        }

        /// <summary>
        /// True when the path contains '?', '*' or '&lt;', which switches callers to multi-file
        /// handling: *.txt gives true, a.txt gives false.
        /// </summary>
        private static bool HasWildcards(string path)
        {
            for (int i = 0; i < path.Length; i++)
            {
                char c = path[i];
                if (c == '?' || c == '*')
                {
                    return true;
                }
                if (c == '<')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the larger of the last backslash index and the last '/' index, or -1 when there
        /// is neither, so both styles count on every platform: dir/sub\f gives 7.
        /// </summary>
        private static int LastSeparatorIndex(string path)
        {
            int backslash = path.LastIndexOf('\\');
            int result = path.LastIndexOf('/');
            if (backslash > result)
            {
                result = backslash;
            }
            return result;
        }

        /// <summary>
        /// Cuts the path at its last separator. A separator at index 0 keeps only that first
        /// character, so /a gives /, and a path with no separator gives "". A separator directly
        /// after a colon, beyond index 1, is kept: C:\x has its separator at 2, so the end bound is
        /// 3 and C:\ remains. Otherwise the separator is dropped, so /home/u/a.txt gives /home/u.
        /// </summary>
        private static string GetDirectoryPart(string path)
        {
            int index = LastSeparatorIndex(path);
            if (index == 0)
            {
                return StringUtil2.o(path, 0, 1);
            }
            if (index == -1)
            {
                return "";
            }
            if (index > 1 && path[index - 1] == ':')
            {
                return StringUtil2.o(path, 0, index + 1);
            }
            return StringUtil2.o(path, 0, index);
        }

        /// <summary>
        /// Returns everything after the last separator, or the whole path when there is none:
        /// /home/u/a.txt gives a.txt.
        /// </summary>
        private static string GetFileNamePart(string path)
        {
            int index = LastSeparatorIndex(path);
            if (index == -1)
            {
                return path;
            }
            return StringUtil2.GO(path, index + 1);
        }
    }
}
