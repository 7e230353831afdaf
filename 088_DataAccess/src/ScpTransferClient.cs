/*
 * Runs SCP uploads and downloads over an SSH session channel by executing a remote "scp -t" or
 * "scp -f" command and exchanging its one-line T, C, D and E records and zero-byte
 * acknowledgements. PerformAction allows one action at a time under syncRoot, runs Download or
 * Upload, and restores the previous action code afterwards. Incoming channel data arrives in eK.
 * While receivingData is set it is counted as file content and written to outputStream; otherwise
 * it is appended to responseBuffer, where ReadResponseLine and CheckReply look for
 * acknowledgements, warnings and errors. Start, progress, completion and error events go to the
 * optional TransferListener. In multi-file transfers, failures of single files are reported there
 * and skipped instead of thrown.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
namespace DataAccess
{
    internal sealed class ScpTransferClient : ChannelSession
    {
        /// <summary>
        /// Current action code: 0 when idle, 3 while Download runs and 4 while Upload runs.
        /// PerformAction stores whatever code it was given, and IsTransferring treats only 3 and 4
        /// as a transfer.
        /// </summary>
        private int action;
        /// <summary>
        /// Channel obtained by OpenScpChannel for the current scp command; CloseChannel and
        /// ResetState set it back to null.
        /// </summary>
        private SshChannel channel;
        /// <summary>
        /// When non-null, Download writes every file into this stream instead of creating files
        /// from LocalFile. uZ is called on it only at the end of the download and only when N is
        /// true.
        /// </summary>
        private DataStream downloadStream;
        /// <summary>
        /// Destination for the file currently being received. eK writes to it, and it is set back
        /// to null after each file.
        /// </summary>
        private DataStream outputStream;
        /// <summary>
        /// When non-null, Upload sends this stream as a single file and ignores LocalFile.
        /// </summary>
        private DataStream uploadStream;
        private string remotePath = "";
        private string remoteFile = "";
        private string localFile = "";
        /// <summary>
        /// Set by uI and turned into EdiException 301 by the next CheckInterrupted call.
        /// PerformAction clears it when a new action starts.
        /// </summary>
        private bool interrupted;
        /// <summary>
        /// Size announced by the last C record, or -1 before one arrives. eK stops counting file
        /// bytes once bytesReceived reaches it.
        /// </summary>
        private long fileSize = -1L;
        private string currentLocalFile = "";
        private string currentFileName = "";
        private string currentRemotePath = "";
        private long bytesReceived = 0L;
        /// <summary>
        /// Mode written into each uploaded C record. On download it is overwritten with the mode
        /// the server announced for the current file.
        /// </summary>
        private string fileMode = "0600";
        /// <summary>
        /// Mode written into D records when uploading recursively. On download it takes the mode
        /// from each D record.
        /// </summary>
        private string directoryPermissions = "0700";
        private bool overwrite;
        /// <summary>
        /// True only from the acknowledgement of a C record until that file's announced size has
        /// arrived or an error is stored. While it is true, eK treats channel data as file content.
        /// </summary>
        private bool receivingData;
        /// <summary>
        /// Server control bytes, meaning everything eK does not count as file data.
        /// ReadResponseLine and CheckReply inspect it from its first byte.
        /// </summary>
        private ByteBuilder responseBuffer = new ByteBuilder();
        private bool recursive;
        /// <summary>
        /// Set by OpenScpChannel and cleared by mr and mv. The Download loop and the blocking
        /// ReadResponseLine stop once it is false.
        /// </summary>
        private bool channelOpen;
        /// <summary>
        /// When true, server warnings (1104) during a recursive or wildcard download are reported
        /// and the download keeps reading instead of throwing.
        /// </summary>
        private bool ignoreWarning = true;
        /// <summary>
        /// Divided by 20 in WaitForServer to give the number of uA calls made before upload data
        /// starts.
        /// </summary>
        private int serverResponseWindow = 20;
        /// <summary>
        /// A single zero byte, the value SCP uses as an acknowledgement and as the end-of-data
        /// marker after each uploaded file.
        /// </summary>
        private static byte[] zeroByte = new byte[1];
        private TransferListener listener;
        /// <summary>
        /// Times in seconds. On download they come from the last T record; on upload UpdateFileTime
        /// sets them, and SendStream writes them into T records when preserveFileTime is true.
        /// </summary>
        private int lastModifiedTime;
        private int lastAccessedTime;
        /// <summary>
        /// Adds "p" to the scp flags, makes uploads send T records, and makes downloads apply the
        /// received modified time to local files.
        /// </summary>
        private bool preserveFileTime = true;
        /// <summary>
        /// AppendSeparator accepts this value or '/' as an existing trailing separator, and
        /// IsPlainName rejects names containing it.
        /// </summary>
        private static char pathSeparator = TempFile.PE();
        /// <summary>
        /// aa doubles as the listener when it implements TransferListener. ResetState then brings
        /// every other field to its default.
        /// </summary>
        public ScpTransferClient(object aa, object ab) : base(aa, ab)
        {
            if (aa is TransferListener)
            {
                this.listener = (TransferListener)aa;
            }
            this.ResetState();
        }
        /// <summary>
        /// Restores every field default. It calls uZ on any download, output or upload stream,
        /// caller-supplied ones included; an IOException from one is ignored, so the others are
        /// still handled and nulled. The three base calls at the end run on every reset, including
        /// the one from the constructor.
        /// </summary>
        private void ResetState()
        {
            this.action = 0;
            this.channel = null;
            this.remotePath = "";
            this.remoteFile = "";
            this.localFile = "";
            this.interrupted = false;
            this.fileSize = -1L;
            this.currentLocalFile = "";
            this.currentFileName = "";
            this.currentRemotePath = "";
            this.bytesReceived = 0L;
            this.fileMode = "0600";
            this.directoryPermissions = "0700";
            this.overwrite = false;
            this.receivingData = false;
            this.responseBuffer = new ByteBuilder();
            this.recursive = false;
            this.channelOpen = false;
            this.ignoreWarning = true;
            this.serverResponseWindow = 20;
            this.lastModifiedTime = 0;
            this.lastAccessedTime = 0;
            this.preserveFileTime = true;
            if (this.downloadStream != null)
            {
                try
                {
                    this.downloadStream.uZ();
                }
                catch (IOException)
                {
                }
                this.downloadStream = null;
            }
            if (this.outputStream != null)
            {
                try
                {
                    this.outputStream.uZ();
                }
                catch (IOException)
                {
                }
                this.outputStream = null;
            }
            if (this.uploadStream != null)
            {
                try
                {
                    this.uploadStream.uZ();
                }
                catch (IOException)
                {
                }
                this.uploadStream = null;
            }
            this.M(true);
            base.f(true);
            base.a("UTF-8");
        }
        /// <summary>
        /// Keeps listener in step with the object given to base.vO. An object that is not a
        /// TransferListener leaves the previous listener in place.
        /// </summary>
        public override void vO(object aa)
        {
            if (aa is TransferListener)
            {
                this.listener = (TransferListener)aa;
            }
            base.vO(aa);
        }
        /// <summary>
        /// Public entry to PerformAction: 3 downloads, 4 uploads, and 0 interrupts the running
        /// action.
        /// </summary>
        public void StartAction(int aa)
        {
            this.PerformAction(aa);
        }
        public void SetLocalFile(string aa)
        {
            this.localFile = aa;
        }
        public void SetRemotePath(string aa)
        {
            this.remotePath = aa;
        }
        public void SetRemoteFile(string aa)
        {
            this.remoteFile = aa;
        }
        public void SetOverwrite(bool aa)
        {
            this.overwrite = aa;
        }
        /// <summary>
        /// A null mode is stored as an empty string, which SendStream then writes as an empty mode
        /// field in the C record.
        /// </summary>
        public void SetFileMode(string aa)
        {
            this.fileMode = ((aa != null) ? aa : "");
        }
        /// <summary>
        /// The base resets first, then ResetState resets this class's fields and streams.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.ResetState();
        }
        /// <summary>
        /// PerformAction(0) goes straight to uI before the busy check, so an abort is not refused
        /// with error 143.
        /// </summary>
        public override void Abort()
        {
            this.PerformAction(0);
        }
        /// <summary>
        /// Routed through PerformAction(1), whose case 1 calls CloseChannel before base.md. The
        /// base call is therefore subject to the busy check and the action bookkeeping.
        /// </summary>
        protected internal override void md()
        {
            this.PerformAction(1);
        }
        /// <summary>
        /// Handles the SCP-specific names. When aa.S() is true the current value comes back as text
        /// (booleans as "True" or "False" from bool.ToString); otherwise the value from aa is
        /// stored and an empty string is returned. Unknown names go to the base.
        /// </summary>
        protected internal override string GetSetting(SettingRequest aa)
        {
            if (aa.a("RecursiveMode"))
            {
                if (aa.S())
                {
                    return this.recursive.ToString() ?? "";
                }
                this.recursive = aa.b();
            }
            else if (aa.a("DirectoryPermissions"))
            {
                if (aa.S())
                {
                    return this.directoryPermissions;
                }
                this.directoryPermissions = aa.T();
            }
            else if (aa.a("IgnoreWarning"))
            {
                if (aa.S())
                {
                    return this.ignoreWarning.ToString() ?? "";
                }
                this.ignoreWarning = aa.b();
            }
            else if (aa.a("ServerResponseWindow"))
            {
                if (aa.S())
                {
                    return string.Concat(this.serverResponseWindow);
                }
                this.serverResponseWindow = aa.J();
            }
            else if (aa.a("LastModifiedTime") && aa.S())
            {
                return this.FormatTime(this.lastModifiedTime);
            }
            else if (aa.a("LastAccessedTime") && aa.S())
            {
                return this.FormatTime(this.lastAccessedTime);
            }
            else if (aa.a("PreserveFileTime"))
            {
                if (aa.S())
                {
                    return this.preserveFileTime.ToString() ?? "";
                }
                this.preserveFileTime = aa.b();
            }
            else
            {
                return base.GetSetting(aa);
            }
            return "";
        }
        /// <summary>
        /// The flag is set only once: a second call finds it set and returns. Unless g() equals
        /// DictionaryUtil.n(), DictionaryUtil.Y is called on syncRoot, and after the lock is
        /// released uA is called repeatedly while a download or upload is still recorded in action.
        /// </summary>
        internal override void uI()
        {
            object obj = this.syncRoot;
            lock (obj)
            {
                if (this.interrupted)
                {
                    return;
                }
                this.interrupted = true;
                if (this.g() == DictionaryUtil.n())
                {
                    return;
                }
                DictionaryUtil.Y(this.syncRoot);
            }
            while (this.IsTransferring())
            {
                this.uA();
            }
        }
        private bool IsTransferring()
        {
            object obj = this.syncRoot;
            bool result;
            lock (obj)
            {
                result = (this.action == 3 || this.action == 4);
            }
            return result;
        }
        /// <summary>
        /// Checkpoint inside transfer loops. A pending interrupt becomes EdiException 301, which
        /// unwinds to PerformAction's catch block.
        /// </summary>
        private void CheckInterrupted()
        {
            object obj = this.syncRoot;
            lock (obj)
            {
                if (this.interrupted)
                {
                    throw new EdiException(301, "Interrupted.");
                }
            }
        }
        /// <summary>
        /// Integer division: the default 20 gives one uA call, 59 gives two, and anything below 20
        /// gives none.
        /// </summary>
        private void WaitForServer()
        {
            for (int i = 0; i < this.serverResponseWindow / 20; i++)
            {
                this.uA();
            }
        }
        /// <summary>
        /// Runs one action at a time. The busy check and the change of action happen under
        /// syncRoot, and the finally block restores num, which is 0 whenever the busy check passed.
        /// For codes other than 1 and 2, when Wd() is false, StartAction(1) runs first on the same
        /// thread. The lock is re-entrant and action is still 0, so that nested call proceeds and
        /// resets action to 0 before this call stores its own code. Error 143 reaches the caller,
        /// because it is thrown before the try; EdiExceptions from the action itself go to vQ.
        /// </summary>
        private void PerformAction(int aa)
        {
            int num = this.action;
            object obj = this.syncRoot;
            lock (obj)
            {
                if (aa == 0)
                {
                    this.uI();
                    return;
                }
                if (this.action != 0)
                {
                    throw new EdiException(143, "Busy performing current action.");
                }
                if (aa != 1 && aa != 2 && !this.Wd())
                {
                    this.StartAction(1);
                }
                this.action = aa;
                this.interrupted = false;
            }
            this.EnsureIdle();
            try
            {
                switch (aa)
                {
                case 1:
                    this.CloseChannel();
                    base.md();
                    this.EnsureIdle();
                    break;
                case 3:
                    this.Download();
                    break;
                case 4:
                    this.Upload();
                    break;
                }
            }
            catch (EdiException e)
            {
                this.vQ(e);
            }
            finally
            {
                this.us();
                object obj2 = this.syncRoot;
                lock (obj2)
                {
                    this.action = num;
                    this.J();
                }
            }
        }
        /// <summary>
        /// Any previous channel is passed to CloseChannel first, so at most one is held. The
        /// argument is appended to "scp ": for example "-tp " plus a quoted path gives scp -tp "my
        /// dir/a.txt". channelOpen is set after the Y call with "exec".
        /// </summary>
        private void OpenScpChannel(string aa)
        {
            this.CloseChannel();
            this.channel = this.Uc("session");
            string text = "scp " + aa;
            this.Ut("SCP command: " + text);
            this.Y(this.channel, "exec", text);
            this.channelOpen = true;
        }
        private void CloseTransfer()
        {
            this.CloseChannel();
        }
        /// <summary>
        /// Sends the entries of local directory ab to remote directory ac, using pattern aa. In
        /// recursive mode, entries for which Pt() is true become a D record, a recursive call and
        /// an E record; outside recursive mode they are skipped. Other entries are uploaded when
        /// their name matches aa. An empty ab means ".". Errors on one entry are reported and the
        /// loop goes on, except 1001, which is rethrown so that a lost connection ends the whole
        /// upload.
        /// </summary>
        private void UploadDirectory(string aa, string ab, string ac)
        {
            if (ab.Equals(""))
            {
                ab = ".";
            }
            TempFile directory = null;
            try
            {
                directory = new TempFile(ab).PY();
            }
            catch (IOException ex)
            {
                string text = "Cannot open LocalFile: " + EdiException.J(ex);
                this.NotifyError(303, text, ab, "", ac);
                return;
            }
            string[] array = directory.Pa();
            if (array == null)
            {
                return;
            }
            for (int i = 0; i < array.Length; i++)
            {
                string str = array[i];
                this.CheckInterrupted();
                this.rj(1);
                // Local paths use the local separator and remote paths use '/'. For example, entry
                // "b.txt" under remote directory "up" becomes "up/b.txt".
                string text2 = ScpTransferClient.AppendSeparator(ab, ScpTransferClient.pathSeparator) + str;
                string aa2 = ScpTransferClient.AppendSeparator(ac, '/') + str;
                try
                {
                    TempFile entry = new TempFile(text2);
                    if (entry.Pt())
                    {
                        if (this.recursive)
                        {
                            // The permissions are put in a one-element array so that the listener
                            // can replace the value in NotifyFileStart before it is written into
                            // the D record, for example "D0700 0 sub\n".
                            string[] array2 = new string[]
                            {
                                this.directoryPermissions
                            };
                            this.NotifyFileStart(0, text2, "", aa2, array2);
                            string str2 = "D" + array2[0] + " 0 " + str + "\n";
                            this.n(this.channel, StringUtil2.xI(str2));
                            this.UploadDirectory(aa, text2, aa2);
                            str2 = "E\n";
                            this.n(this.channel, StringUtil2.xI(str2));
                            this.NotifyFileComplete(0, text2, "", aa2);
                        }
                    }
                    else if (WildcardMatcher2.a(str, aa, ScpTransferClient.pathSeparator != '/'))
                    {
                        this.UploadFile(text2, aa2);
                    }
                }
                catch (EdiException ex2)
                {
                    if (ex2.n() == 1001)
                    {
                        throw ex2;
                    }
                    this.NotifyError(ex2.n(), ex2.q(), text2, str, ac);
                }
            }
        }
        /// <summary>
        /// Requires w() to be true for the file (error 305 otherwise) and opens it for reading
        /// (error 303 on IOException). UpdateFileTime runs first so the T record carries this
        /// file's time. The remote name and parent are split from ab, and the size comes from
        /// file.a(). uZ is called on the stream in finally whatever SendStream does.
        /// </summary>
        private void UploadFile(string aa, string ab)
        {
            TempFile file = new TempFile(aa);
            if (!file.w())
            {
                throw new EdiException(305, "Could not open file \"" + aa + "\".");
            }
            DataStream stream = null;
            try
            {
                stream = new FileReadStream2(aa);
            }
            catch (IOException ex)
            {
                string text = "Cannot open LocalFile: " + EdiException.J(ex);
                throw new EdiException(303, text);
            }
            try
            {
                this.UpdateFileTime(aa, true);
                this.SendStream(stream, aa, ScpTransferClient.GetFileName(ab), ScpTransferClient.GetParentPath(ab), file.a());
            }
            finally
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
        /// <summary>
        /// Sends one file in SCP source form: an optional T record, a C record, the data and a
        /// final zero byte. The server must answer each record with an empty reply; any non-empty
        /// reply line becomes protocol error 1103, and warning or error replies are thrown by
        /// ReadResponseLine itself.
        /// </summary>
        private void SendStream(DataStream aa, string ab, string ac, string ad, long ae)
        {
            // One-element array so the listener can change the mode in NotifyFileStart before
            // array[0] is written into the C record.
            string[] array = new string[]
            {
                this.fileMode
            };
            this.NotifyFileStart(0, ab, ac, ad, array);
            if (this.preserveFileTime)
            {
                // The T record carries the modified and then the accessed seconds, each followed
                // by a zero field, for example "T100 0 100 0\n".
                string str = string.Concat(new object[]
                {
                    "T",
                    this.lastModifiedTime,
                    " 0 ",
                    this.lastAccessedTime,
                    " 0\n"
                });
                this.n(this.channel, StringUtil2.xI(str));
                string text = this.ReadResponse();
                if (!ScpTransferClient.IsEmpty(text))
                {
                    throw new EdiException(1103, "SCP protocol error. " + text + ".");
                }
            }
            // For example, mode "0600", size 1500 and name "a.txt" give "C0600 1500 a.txt\n".
            string str2 = string.Concat(new object[]
            {
                "C",
                array[0],
                " ",
                ae,
                " ",
                ac,
                "\n"
            });
            this.n(this.channel, StringUtil2.xI(str2));
            string text2 = this.ReadResponse();
            if (!ScpTransferClient.IsEmpty(text2))
            {
                throw new EdiException(1103, "SCP protocol error. " + text2 + ".");
            }
            try
            {
                long num = 0L;
                this.WaitForServer();
                this.rs(0);
                // Each pass asks NQ for up to 1024 bytes, and a negative count ends the loop
                // early. CheckReply runs before each read, so a warning or error the server has
                // sent in the meantime stops the upload without sending the rest.
                while (num < ae)
                {
                    if (!this.Wd())
                    {
                        string text3 = "Encountered error while waiting for packet: server disconnected.";
                        throw new EdiException(1001, text3);
                    }
                    this.CheckReply();
                    this.CheckInterrupted();
                    this.J();
                    byte[] array2 = new byte[1024];
                    int num2 = aa.NQ(array2, 0, array2.Length);
                    if (num2 < 0)
                    {
                        break;
                    }
                    this.BX(this.channel, array2, 0, num2);
                    this.rs(0);
                    num += (long)num2;
                    // uA is called when the running total is a multiple of 262144 bytes; with full
                    // 1024-byte reads that happens every 256 reads.
                    if (num % 262144L == 0L)
                    {
                        this.uA();
                    }
                    byte[] array3 = StringUtil2.a(array2, 0, num2);
                    // Truncated percentage of ae: 1024 of 1500 bytes gives 68.
                    int a = (ae == 0L) ? -1 : ((int)((double)num / (double)ae * 100.0));
                    this.NotifyProgress(0, ab, ac, ad, num, a, array3);
                }
                this.NotifyFileComplete(0, ab, ac, ad);
                // The trailing zero byte marks the end of the data, and ReadResponse then waits
                // for the server's acknowledgement.
                this.n(this.channel, ScpTransferClient.zeroByte);
                this.ReadResponse();
            }
            catch (IOException ex)
            {
                string text4 = "Cannot read file: " + EdiException.J(ex);
                throw new EdiException(305, text4);
            }
            catch (EdiException ex2)
            {
                // One non-blocking pass of ReadResponseLine(true) looks at a reply already
                // buffered before the original error is rethrown. If that pass finds a warning or
                // error line, its exception propagates instead.
                this.ReadResponseLine(true);
                throw ex2;
            }
        }
        /// <summary>
        /// Builds the target from RemotePath and RemoteFile and runs "scp -t" with the p and r
        /// flags as set; for example, preserve on and recursive off give "-tp ". It then sends
        /// uploadStream, a directory or wildcard set, or one file. The whole upload runs while
        /// holding syncRoot, and CloseTransfer runs in finally whatever happens.
        /// </summary>
        private void Upload()
        {
            object obj = this.syncRoot;
            lock (obj)
            {
                if (ScpTransferClient.IsEmpty(this.remoteFile) && ScpTransferClient.IsEmpty(this.remotePath))
                {
                    throw new EdiException(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                }
                if (this.uploadStream == null && ScpTransferClient.IsEmpty(this.localFile))
                {
                    throw new EdiException(1101, "You must set LocalFile or UploadStream before attempting to upload.");
                }
                string text = ScpTransferClient.AppendSeparator(this.remotePath, '/') + this.remoteFile;
                bool flag = false;
                string str = "-t" + (this.preserveFileTime ? "p" : "") + (this.recursive ? "r " : " ");
                try
                {
                    if (this.uploadStream != null)
                    {
                        this.OpenScpChannel(str + ScpTransferClient.QuotePath(text));
                        try
                        {
                            long aa = 0L;
                            try
                            {
                                aa = this.uploadStream.uP();
                            }
                            catch (IOException ex)
                            {
                                throw new EdiException(305, "Cannot read file: " + EdiException.J(ex));
                            }
                            this.UpdateFileTime("", true);
                            this.SendStream(this.uploadStream, "", ScpTransferClient.GetFileName(text), ScpTransferClient.GetParentPath(text), aa);
                        }
                        finally
                        {
                            // uZ is called on uploadStream here only when N is true; otherwise the
                            // stream is left for the caller.
                            if (this.N)
                            {
                                try
                                {
                                    this.uploadStream.uZ();
                                }
                                catch (IOException)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        string str2 = "";
                        string aa2 = "*";
                        // A wildcard in LocalFile is split by GetParentPath and GetFileName into
                        // the directory to scan and the name pattern. Without one, a LocalFile for
                        // which Pt() is true is scanned whole with pattern "*".
                        if (ScpTransferClient.HasWildcards(this.localFile))
                        {
                            flag = true;
                            str2 = ScpTransferClient.GetParentPath(this.localFile);
                            aa2 = ScpTransferClient.GetFileName(this.localFile);
                        }
                        else
                        {
                            TempFile file = new TempFile(this.localFile);
                            if (file.Pt())
                            {
                                flag = true;
                                str2 = this.localFile;
                            }
                        }
                        if (flag)
                        {
                            // In the multi-file case the remote argument becomes the parent of the
                            // combined path, passed with a trailing '/'.
                            text = ScpTransferClient.GetParentPath(text);
                            this.OpenScpChannel(str + ScpTransferClient.QuotePath(ScpTransferClient.AppendSeparator(text, '/')));
                            this.UploadDirectory(aa2, str2, text);
                        }
                        else
                        {
                            this.OpenScpChannel(str + ScpTransferClient.QuotePath(text));
                            this.UploadFile(this.localFile, text);
                        }
                    }
                }
                finally
                {
                    this.CloseTransfer();
                }
            }
        }
        /// <summary>
        /// Runs "scp -f" on RemotePath + RemoteFile and reads server records until the channel
        /// closes. T sets the times for the next file, D pushes a directory name onto pathParts, E
        /// pops one, and C starts a file whose bytes eK counts up to the announced size. Each
        /// record is answered with a zero byte. flag marks a multi-file download (recursive mode or
        /// wildcards in the remote path): it decides where files land and whether per-file errors
        /// are reported or thrown.
        /// </summary>
        private void Download()
        {
            object obj = this.syncRoot;
            lock (obj)
            {
                if (this.downloadStream == null && ScpTransferClient.IsEmpty(this.localFile))
                {
                    throw new EdiException(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                }
                if (ScpTransferClient.IsEmpty(this.remoteFile) && ScpTransferClient.IsEmpty(this.remotePath))
                {
                    throw new EdiException(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                }
                string text = ScpTransferClient.AppendSeparator(this.remotePath, '/') + this.remoteFile;
                string str = "-f" + (this.preserveFileTime ? "p" : "") + (this.recursive ? "r " : " ");
                bool flag = this.recursive || ScpTransferClient.HasWildcards(text);
                this.OpenScpChannel(str + ScpTransferClient.QuotePath(text));
                // HandleError with false throws O if it is set. Only then does the zero byte tell
                // the server to start sending.
                this.HandleError(this.O, "", "", "", false);
                this.n(this.channel, ScpTransferClient.zeroByte);
                try
                {
                    ObjectList3 pathParts = new ObjectList3();
                    while (this.Wd() && this.channelOpen)
                    {
                        // Per-record state is cleared at the top of every pass, O included, so an
                        // error from the previous file does not carry over.
                        this.currentLocalFile = "";
                        this.currentFileName = "";
                        this.currentRemotePath = "";
                        this.fileSize = -1L;
                        this.receivingData = false;
                        this.bytesReceived = 0L;
                        this.O = null;
                        string text2 = "";
                        // Empty results are the server's zero-byte acknowledgements, so reading
                        // continues until a record line arrives. A 1104 warning is reported and
                        // skipped only when ignoreWarning is true and the download is multi-file;
                        // any other error is thrown by HandleError.
                        while (ScpTransferClient.IsEmpty(text2) && this.channelOpen)
                        {
                            try
                            {
                                text2 = this.ReadResponse();
                            }
                            catch (EdiException ex)
                            {
                                this.HandleError(ex, "", "", "", this.ignoreWarning & flag && ex.n() == 1104);
                            }
                        }
                        // Once the channel has closed, one non-blocking pass checks for a reply
                        // still buffered and the loop ends. A warning found there follows the same
                        // ignore rule.
                        if (!this.channelOpen)
                        {
                            try
                            {
                                this.ReadResponseLine(true);
                                break;
                            }
                            catch (EdiException ex2)
                            {
                                this.HandleError(ex2, "", "", "", this.ignoreWarning & flag && ex2.n() == 1104);
                                break;
                            }
                        }
                        this.HandleError(this.O, "", "", "", false);
                        // T record: the first two nonzero tokens become the times, and parse
                        // failures are ignored. For "T100 0 200 0", 100 sets the modified time,
                        // the first 0 leaves the accessed time at 0, 200 sets it, and the last 0
                        // stops the scan.
                        if (text2.StartsWith("T", StringComparison.Ordinal))
                        {
                            TokenReader tokens = new TokenReader(StringUtil2.GO(text2, 1), " ", false);
                            this.lastModifiedTime = 0;
                            this.lastAccessedTime = 0;
                            while (tokens.f())
                            {
                                string text3 = tokens.w();
                                if (text3.Trim().Length != 0)
                                {
                                    try
                                    {
                                        if (this.lastModifiedTime == 0)
                                        {
                                            this.lastModifiedTime = int.Parse(text3);
                                        }
                                        else
                                        {
                                            if (this.lastAccessedTime != 0)
                                            {
                                                break;
                                            }
                                            this.lastAccessedTime = int.Parse(text3);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            this.n(this.channel, ScpTransferClient.zeroByte);
                        }
                        else if (text2.StartsWith("E", StringComparison.Ordinal))
                        {
                            this.currentRemotePath = ScpTransferClient.BuildPath(ScpTransferClient.GetParentPath(text), pathParts, '/');
                            this.currentLocalFile = ScpTransferClient.BuildPath(this.localFile, pathParts, ScpTransferClient.pathSeparator);
                            this.NotifyFileComplete(1, this.currentLocalFile, "", this.currentRemotePath);
                            pathParts.RemoveAt(pathParts.Count - 1);
                            this.n(this.channel, ScpTransferClient.zeroByte);
                        }
                        else
                        {
                            // C and D records are a letter, mode, size and name. The trimmed line
                            // is cut at its first space and then at the next one, giving aa
                            // (mode), aa2 (size, from Gr with 10) and text6 (name).
                            string text4 = text2.Trim();
                            int num = text4.IndexOf(' ');
                            string aa = StringUtil2.o(text4, 1, num);
                            string text5 = StringUtil2.GO(text4, num + 1);
                            num = text5.IndexOf(' ');
                            long aa2 = StringUtil2.Gr(StringUtil2.o(text5, 0, num), 10L);
                            string text6 = StringUtil2.GO(text5, num + 1);
                            // Server-supplied names are appended to local paths, so D and C names
                            // failing IsPlainName raise 1103 through HandleError with false, which
                            // throws.
                            if ((text2.StartsWith("D", StringComparison.Ordinal) || text2.StartsWith("C", StringComparison.Ordinal)) && !ScpTransferClient.IsPlainName(text6))
                            {
                                string text11 = "SCP protocol error. Invalid file name: " + text6;
                                this.HandleError(new EdiException(1103, text11), "", "", "", false);
                                continue;
                            }
                            // D record: the name joins pathParts, the local path is LocalFile plus
                            // every pushed name, and the announced mode replaces
                            // directoryPermissions. Pj is called on the local path before the
                            // acknowledgement.
                            if (text2.StartsWith("D", StringComparison.Ordinal))
                            {
                                pathParts.Add(text6);
                                this.currentRemotePath = ScpTransferClient.BuildPath(ScpTransferClient.GetParentPath(text), pathParts, '/');
                                this.currentLocalFile = ScpTransferClient.BuildPath(this.localFile, pathParts, ScpTransferClient.pathSeparator);
                                this.directoryPermissions = aa;
                                this.NotifyFileStart(1, this.currentLocalFile, "", this.currentRemotePath, new string[]
                                {
                                    aa
                                });
                                new TempFile(this.currentLocalFile).Pj();
                                this.n(this.channel, ScpTransferClient.zeroByte);
                            }
                            else
                            {
                                if (text2.StartsWith("C", StringComparison.Ordinal))
                                {
                                    this.currentRemotePath = ScpTransferClient.BuildPath(ScpTransferClient.GetParentPath(text), pathParts, '/');
                                    this.currentFileName = text6;
                                    bool flag2 = false;
                                    // For a single file the target is LocalFile itself unless Pt()
                                    // is true for it. In that case, and in every multi-file
                                    // download, the file goes under LocalFile plus pathParts: with
                                    // '/' as separator, BuildPath("dl", [a, b], '/') + "x.txt"
                                    // gives "dl/a/b/x.txt".
                                    if (!flag)
                                    {
                                        this.currentLocalFile = this.localFile;
                                        flag2 = new TempFile(this.currentLocalFile).Pt();
                                    }
                                    if (flag | flag2)
                                    {
                                        this.currentLocalFile = ScpTransferClient.BuildPath(this.localFile, pathParts, ScpTransferClient.pathSeparator) + this.currentFileName;
                                    }
                                    this.NotifyFileStart(1, this.currentLocalFile, this.currentFileName, this.currentRemotePath, new string[]
                                    {
                                        aa
                                    });
                                    this.fileSize = aa2;
                                    this.fileMode = aa;
                                }
                                else
                                {
                                    string text7 = "SCP protocol error. " + StringUtil2.GO(text2, 1);
                                    this.HandleError(new EdiException(1103, text7), "", "", "", false);
                                    continue;
                                }
                                this.CheckInterrupted();
                                bool flag3 = false;
                                // A caller-supplied downloadStream takes precedence over
                                // LocalFile. flag3 marks a stream opened here, the only kind on
                                // which the finally block calls uZ.
                                this.outputStream = this.downloadStream;
                                if (this.outputStream == null)
                                {
                                    TempFile file = new TempFile(this.currentLocalFile);
                                    // With Overwrite false and w() true for the target, error 1102
                                    // is thrown for a single-file download. In a multi-file
                                    // download it is reported, an error message goes to the
                                    // server, and the loop moves on to the next record.
                                    if (!this.overwrite && file.w())
                                    {
                                        string text8 = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                                        this.HandleError(new EdiException(1102, text8), this.currentLocalFile, this.currentFileName, this.currentRemotePath, flag);
                                        this.SendErrorMessage(text8);
                                        continue;
                                    }
                                    try
                                    {
                                        this.outputStream = new FileByteStream(this.currentLocalFile, !this.overwrite);
                                    }
                                    catch (IOException ex3)
                                    {
                                        string text9 = "Cannot create file: " + EdiException.J(ex3);
                                        this.HandleError(new EdiException(306, text9), "", "", "", flag);
                                        this.SendErrorMessage(text9);
                                        continue;
                                    }
                                    flag3 = true;
                                }
                                try
                                {
                                    // receivingData is set before the zero byte that lets the
                                    // server start sending, so eK already counts the first data
                                    // packet as file content.
                                    this.receivingData = true;
                                    this.n(this.channel, ScpTransferClient.zeroByte);
                                    // Calls uA until eK clears receivingData at the announced size
                                    // or stores an error in O. A multi-file download reports that
                                    // error and stops waiting; other errors are thrown and caught
                                    // below into O.
                                    while (this.receivingData && this.O == null)
                                    {
                                        this.uA();
                                        if (!this.Wd())
                                        {
                                            string text10 = "Encountered error while waiting for packet: server disconnected.";
                                            throw new EdiException(1001, text10);
                                        }
                                        this.CheckInterrupted();
                                        if (this.HandleError(this.O, this.currentLocalFile, this.currentFileName, this.currentRemotePath, flag))
                                        {
                                            break;
                                        }
                                    }
                                    // The closing zero byte and the completion notice are still
                                    // sent after an error reported in multi-file mode.
                                    this.n(this.channel, ScpTransferClient.zeroByte);
                                    this.NotifyFileComplete(1, this.currentLocalFile, this.currentFileName, this.currentRemotePath);
                                }
                                catch (EdiException ex4)
                                {
                                    this.O = ex4;
                                }
                                finally
                                {
                                    // receivingData is cleared whatever happened, so later packets
                                    // go to responseBuffer again. LB is called on any output
                                    // stream, but uZ only on one opened here.
                                    this.receivingData = false;
                                    if (this.outputStream != null)
                                    {
                                        try
                                        {
                                            this.outputStream.LB();
                                        }
                                        catch (IOException)
                                        {
                                        }
                                        if (flag3)
                                        {
                                            try
                                            {
                                                this.outputStream.uZ();
                                            }
                                            catch (IOException)
                                            {
                                            }
                                        }
                                        this.outputStream = null;
                                    }
                                }
                                // Runs even when the file failed, and applies only the modified
                                // time from the T record.
                                this.UpdateFileTime(this.currentLocalFile, false);
                                // Error 201, or any stored error in a single-file download, is
                                // rethrown from here to end the whole download.
                                if (this.O != null && (this.O.n() == 201 || !flag))
                                {
                                    throw this.O;
                                }
                            }
                        }
                    }
                    // uZ is called on a caller-supplied downloadStream only after the whole
                    // download, and only when N is true.
                    if (this.downloadStream != null && this.N)
                    {
                        try
                        {
                            this.downloadStream.uZ();
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
                finally
                {
                    this.CloseTransfer();
                }
            }
        }
        /// <summary>
        /// Exceptions from UP are swallowed, and channel is set to null in every case, so a
        /// repeated call, or a call with no channel, does nothing further.
        /// </summary>
        private void CloseChannel()
        {
            try
            {
                if (this.channel != null)
                {
                    this.UP(this.channel);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.channel = null;
            }
        }
        /// <summary>
        /// Passes 1, the text and EmptyBytes.K to the builder in that order. This matches the
        /// 1-prefixed, EmptyBytes.K-terminated replies that ReadResponseLine reports as warning
        /// 1104.
        /// </summary>
        private void SendErrorMessage(string aa)
        {
            ByteBuilder buffer = new ByteBuilder();
            buffer.f(1);
            buffer.l(aa);
            buffer.C(EmptyBytes.K);
            this.n(this.channel, buffer.g());
        }
        /// <summary>
        /// Blocking form: keeps waiting while the channel is open.
        /// </summary>
        private string ReadResponse()
        {
            return this.ReadResponseLine(false);
        }
        /// <summary>
        /// Calls uA, then looks at the first byte of responseBuffer. A 0 ends the call with an
        /// empty string. A 1 or 2 with a complete message, whose end is the position
        /// o(EmptyBytes.K) returns, throws 1104 or 1103 with the text after that byte. Any other
        /// first byte with a complete line returns that line. Incomplete data leads to another
        /// pass. With aa true only one pass is made; otherwise the loop runs until a result, a
        /// closed channel (returning "") or Wd() false (error 1001).
        /// </summary>
        private string ReadResponseLine(bool aa)
        {
            string result = "";
            while (this.channelOpen || aa)
            {
                object obj = this.syncRoot;
                lock (obj)
                {
                    this.uA();
                    if (this.responseBuffer.U() > 0)
                    {
                        int num = -1;
                        if (this.responseBuffer.z(0) == 0)
                        {
                            this.responseBuffer.a(0, 1);
                            break;
                        }
                        if (this.responseBuffer.z(0) == 1 || this.responseBuffer.z(0) == 2)
                        {
                            num = this.responseBuffer.o(EmptyBytes.K);
                            if (num > 0)
                            {
                                string text = StringUtil2.xR(this.responseBuffer.g(1, num));
                                int aa2 = (this.responseBuffer.z(0) == 1) ? 1104 : 1103;
                                this.responseBuffer.a(0, num + 1);
                                throw new EdiException(aa2, text);
                            }
                        }
                        else
                        {
                            num = this.responseBuffer.o(EmptyBytes.K);
                            if (num > 0)
                            {
                                result = StringUtil2.xR(this.responseBuffer.g(0, num));
                                this.responseBuffer.a(0, num + 1);
                                break;
                            }
                        }
                    }
                }
                if (aa)
                {
                    break;
                }
                if (!this.Wd())
                {
                    throw new EdiException(1001, "Encountered error while waiting for packet: server disconnected.");
                }
            }
            return result;
        }
        /// <summary>
        /// Non-blocking variant used between upload writes: it does not call uA. A leading 0 and
        /// any complete plain line are dropped without a result, while a complete 1 or 2 message is
        /// thrown as 1104 or 1103.
        /// </summary>
        private void CheckReply()
        {
            if (this.responseBuffer.U() > 0)
            {
                int num = -1;
                if (this.responseBuffer.z(0) == 0)
                {
                    this.responseBuffer.a(0, 1);
                    return;
                }
                if (this.responseBuffer.z(0) == 1 || this.responseBuffer.z(0) == 2)
                {
                    num = this.responseBuffer.o(EmptyBytes.K);
                    if (num > 0)
                    {
                        string text = StringUtil2.xR(this.responseBuffer.g(1, num));
                        int value = (this.responseBuffer.z(0) == 1) ? 1104 : 1103;
                        this.responseBuffer.a(0, num + 1);
                        throw new EdiException(value, text);
                    }
                }
                else
                {
                    num = this.responseBuffer.o(EmptyBytes.K);
                    if (num > 0)
                    {
                        this.responseBuffer.a(0, num + 1);
                    }
                }
            }
        }
        /// <summary>
        /// Null means no error, and false is returned. With ae true the error goes to the listener
        /// and true tells the caller to skip the current file; with ae false it is thrown.
        /// HandleError(O, ..., false) therefore throws O if it is set.
        /// </summary>
        private bool HandleError(EdiException aa, string ab, string ac, string ad, bool ae)
        {
            if (aa != null)
            {
                if (ae)
                {
                    this.NotifyError(aa.n(), aa.q(), ab, ac, ad);
                }
                else
                {
                    throw aa;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// The seconds are widened to long before multiplying: 3,000,000 seconds times 1000 is
        /// 3,000,000,000, which exceeds int.MaxValue.
        /// </summary>
        private string FormatTime(int aa)
        {
            return new DateFormatter((long)aa * 1000L).a("MM/dd/yyyy HH:mm:ss");
        }
        /// <summary>
        /// With ab true, times are prepared for an upload. Both are zeroed and, with
        /// preserveFileTime, set to one value: E()/1000 when w() is true for the path, otherwise
        /// DateFormatter().V()/1000. With ab false, lastModifiedTime times 1000 is passed to M on
        /// the local file; any exception becomes status 1105 and the transfer goes on.
        /// </summary>
        private void UpdateFileTime(string aa, bool ab)
        {
            if (ab)
            {
                this.lastModifiedTime = (this.lastAccessedTime = 0);
                if (this.preserveFileTime)
                {
                    if (new TempFile(aa).w())
                    {
                        TempFile file = new TempFile(aa);
                        this.lastModifiedTime = (int)(file.E() / 1000L);
                        this.lastAccessedTime = this.lastModifiedTime;
                        return;
                    }
                    this.lastModifiedTime = (int)(new DateFormatter().V() / 1000L);
                    this.lastAccessedTime = this.lastModifiedTime;
                    return;
                }
            }
            else
            {
                try
                {
                    if (this.preserveFileTime)
                    {
                        long ae = (long)this.lastModifiedTime * 1000L;
                        new TempFile(aa).M(ae);
                    }
                }
                catch (Exception)
                {
                    this.OnStatusMessage(1105, "Failed to set the file time.(file:" + aa + ")");
                }
            }
        }
        /// <summary>
        /// During a download with receivingData set, a packet counts as file data up to the
        /// announced size. With fileSize 1500, 1024 already received and a 1024-byte packet, num is
        /// 476, bytesReceived reaches 1500 and receivingData is cleared; the packet does not go to
        /// responseBuffer. With fileSize 0 the first packet counts as zero bytes, progress is -1,
        /// and receiving ends. An IOException is stored in O as 304 and ends receiving. Every other
        /// non-empty packet is appended to responseBuffer.
        /// </summary>
        protected internal override void eK(SshChannel aa, PacketBuffer3 ab)
        {
            byte[] array = ab.ReadBlock();
            if (this.action == 3 && this.receivingData)
            {
                try
                {
                    int num = (int)Math.Min(this.fileSize - this.bytesReceived, (long)array.Length);
                    this.bytesReceived += (long)num;
                    if (this.outputStream != null)
                    {
                        this.outputStream.Nu(array, 0, num);
                    }
                    array = StringUtil2.a(array, 0, num);
                    int a = (this.fileSize == 0L) ? -1 : ((int)((double)this.bytesReceived / (double)this.fileSize * 100.0));
                    this.NotifyProgress(1, this.currentLocalFile, this.currentFileName, this.currentRemotePath, this.bytesReceived, a, array);
                    if (this.bytesReceived >= this.fileSize)
                    {
                        this.receivingData = false;
                        return;
                    }
                    return;
                }
                catch (IOException ex)
                {
                    string text = "Cannot write LocalFile: " + EdiException.J(ex);
                    this.O = new EdiException(304, text);
                    this.receivingData = false;
                    return;
                }
            }
            if (array.Length != 0)
            {
                this.responseBuffer.C(array);
            }
        }
        private static bool IsEmpty(string aa)
        {
            return aa == null || aa.Length <= 0;
        }
        /// <summary>
        /// Rejects empty names, "." and "..", and any name containing '/', '\\' or the local
        /// separator. For example, "../x" and "a/b" fail and "a.txt" passes.
        /// </summary>
        private static bool IsPlainName(string aa)
        {
            return !ScpTransferClient.IsEmpty(aa) && aa != "." && aa != ".." && aa.IndexOf('/') < 0 && aa.IndexOf('\\') < 0 && aa.IndexOf(ScpTransferClient.pathSeparator) < 0;
        }
        /// <summary>
        /// For example, BuildPath("dl", [a, b], '/') gives "dl/a/b/", and an empty base with no
        /// parts gives "".
        /// </summary>
        private static string BuildPath(string aa, ObjectList3 ab, char ac)
        {
            aa = ScpTransferClient.AppendSeparator(aa, ac);
            for (int i = 0; i < ab.Count; i++)
            {
                aa = aa + (string)ab[i] + ac;
            }
            return aa;
        }
        /// <summary>
        /// An empty string stays empty instead of becoming a lone separator, so an empty RemotePath
        /// plus RemoteFile "x" gives "x". "dir" with '/' gives "dir/", and "dir/" is returned
        /// unchanged.
        /// </summary>
        private static string AppendSeparator(string aa, char ab)
        {
            if (ScpTransferClient.IsEmpty(aa))
            {
                return "";
            }
            char c = aa[aa.Length - 1];
            if (c == ScpTransferClient.pathSeparator || c == '/')
            {
                return aa;
            }
            return aa + ab;
        }
        /// <summary>
        /// Paths already wrapped in double quotes, and paths with no space and no backslash, are
        /// returned as they are. Otherwise the path is wrapped in quotes, so "my file.txt" becomes
        /// "\"my file.txt\"".
        /// </summary>
        private static string QuotePath(string aa)
        {
            if (ScpTransferClient.IsEmpty(aa))
            {
                return aa;
            }
            if (aa[0] == '"' && aa[aa.Length - 1] == '"')
            {
                return aa;
            }
            if (aa.IndexOf(' ') < 0 && aa.IndexOf('\\') < 0)
            {
                return aa;
            }
            return "\"" + aa + "\"";
        }
        /// <summary>
        /// '&lt;' counts as a wildcard along with '?' and '*'.
        /// </summary>
        public static bool HasWildcards(string aa)
        {
            for (int i = 0; i < aa.Length; i++)
            {
                char c = aa[i];
                if (c == '?' || c == '*' || c == '<')
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Whichever of '\\' and '/' comes later wins, and -1 means neither is present; "a/b\\c"
        /// gives 3.
        /// </summary>
        private static int LastSeparatorIndex(string aa)
        {
            int num = aa.LastIndexOf('\\');
            int num2 = aa.LastIndexOf('/');
            if (num > num2)
            {
                num2 = num;
            }
            return num2;
        }
        /// <summary>
        /// A separator at index 0 passes length 1 to o, and no separator gives "". A separator
        /// right after ':' beyond index 1, as in "C:\\x", passes num + 1; every other case passes
        /// num.
        /// </summary>
        private static string GetParentPath(string aa)
        {
            int num = ScpTransferClient.LastSeparatorIndex(aa);
            if (num == 0)
            {
                return StringUtil2.o(aa, 0, 1);
            }
            if (num == -1)
            {
                return "";
            }
            if (num > 1 && aa[num - 1] == ':')
            {
                return StringUtil2.o(aa, 0, num + 1);
            }
            return StringUtil2.o(aa, 0, num);
        }
        /// <summary>
        /// With no separator the whole string is the name; otherwise GO is given the index just
        /// past the last separator.
        /// </summary>
        private static string GetFileName(string aa)
        {
            int num = ScpTransferClient.LastSeparatorIndex(aa);
            if (num == -1)
            {
                return aa;
            }
            return StringUtil2.GO(aa, num + 1);
        }
        /// <summary>
        /// Both mr and mv clear channelOpen, which ends the Download loop and stops the blocking
        /// ReadResponseLine.
        /// </summary>
        protected internal override void mr(SshChannel aa)
        {
            this.channelOpen = false;
        }
        protected internal override void mv(SshChannel aa)
        {
            this.channelOpen = false;
        }
        /// <summary>
        /// This override and the ones below, together with the Notify methods, call the listener
        /// only when one is set; otherwise the event is dropped.
        /// </summary>
        public override void OnConnected(int aa, string ab)
        {
            if (this.listener != null)
            {
                this.listener.ej(aa, ab);
            }
        }
        public override void OnHeaderReceived(string aa, int ab, string ac, string ad)
        {
            if (this.listener != null)
            {
                this.listener.QX(aa, ab, ac);
            }
        }
        public override void OnDisconnected(int aa, string ab)
        {
            if (this.listener != null)
            {
                this.listener.eG(aa, ab);
            }
        }
        /// <summary>
        /// Code in this class passes 0 for aa while uploading and 1 while downloading, the same as
        /// in NotifyFileStart and NotifyProgress.
        /// </summary>
        public void NotifyFileComplete(int aa, string ab, string ac, string ad)
        {
            if (this.listener != null)
            {
                this.listener.By(aa, ab, ac, ad);
            }
        }
        /// <summary>
        /// Status messages, including 1105 from UpdateFileTime, reach the listener as errors with
        /// empty file fields.
        /// </summary>
        public override void OnStatusMessage(int aa, string ab)
        {
            this.NotifyError(aa, ab, "", "", "");
        }
        public void NotifyError(int aa, string ab, string ac, string ad, string ae)
        {
            if (this.listener != null)
            {
                this.listener.Nr(aa, ab, ac, ad, ae);
            }
        }
        public void NotifyFileStart(int aa, string ab, string ac, string ad, string[] ae)
        {
            if (this.listener != null)
            {
                this.listener.Nv(aa, ab, ac, ad, ae);
            }
        }
        public void NotifyProgress(int aa, string ab, string ac, string ad, long ae, int af, byte[] ag)
        {
            if (this.listener != null)
            {
                this.listener.I(aa, ab, ac, ad, ae, af, ag);
            }
        }
    }
}
