/*
 * Runs one FTP control-channel session. OnDataReceived hands each received buffer to
 * ProcessCommand, which parses the line and enforces login and transfer state. It then dispatches
 * to helpers that open a data connection, stream a file, build a listing or change paths, and
 * writes numbered replies through SendReplyFormatted. Most file operations are two-phase: a server
 * event is raised before the local action with one-element code and message arrays, the local file
 * system under GetRootPath is used only when that root is non-empty, and a second event follows
 * with the same arrays. A download or upload that hands a stream to the data connection returns at
 * once and sets transferFile. Until CompleteTransfer sends the final reply and clears that field,
 * every command except ABOR is refused.
 */
using System;
namespace DataAccess
{
    internal sealed partial class ResponseSink2 : SecureConnection
    {
        /// <summary>
        /// Appended to every reply by SendReplyFormatted and placed between the lines of the FEAT,
        /// HELP and listing texts, so changing it changes the line ending of everything sent on
        /// both channels.
        /// </summary>
        public string NewLine = "\r\n";
        private string userName = "";
        /// <summary>
        /// Passed to every new data connection by OpenDataConnection. OPTS MODE Z LEVEL n replaces
        /// it, but that affects only data connections opened after that command.
        /// </summary>
        private int compressionLevel = 7;
        private string sessionKey = "";
        private string currentDirectory = "/";
        /// <summary>
        /// Holds the path from the most recent RNFR, RETR, STOR, APPE, STOU, MFMT or DELE, not only
        /// RNFR. RNTO renames whatever it holds, and the data-progress reports name it as the file.
        /// </summary>
        private string pendingFile = "";
        private string homeDirectory = "";
        /// <summary>
        /// Replaced by every PASV, EPSV, PORT or EPRT. REST, transfers and listings all act on the
        /// current instance, and it stays null until the first of those commands.
        /// </summary>
        private DataConnection dataConnection = null;
        /// <summary>
        /// Set by AttachUser. While it is null, GetRootPath gives "" and GetUserRoot gives "/", so
        /// no local file system is used.
        /// </summary>
        private FileEntry userAccount = null;
        private bool optionEnabled = true;
        /// <summary>
        /// Name of the latest command. UploadFile and CompleteTransfer compare it with APPE and
        /// STOU to tell the upload events which kind of upload is running.
        /// </summary>
        private string lastCommand = "";
        /// <summary>
        /// Set to 1 by TYPE A and to 2 by TYPE I; it starts at 2.
        /// </summary>
        private int transferType = 2;
        private int dataTimeout = 20;
        /// <summary>
        /// Set by MODE Z only when server.IsListening() is true. It is copied into each new data
        /// connection, so MODE Z must come before PASV or PORT to affect a transfer.
        /// </summary>
        private bool compressionMode = false;
        /// <summary>
        /// Set once AUTH is accepted. It lets USER and PASS through when LP() is 4, and it selects
        /// the value passed to nP on later data connections.
        /// </summary>
        private bool tlsActive = false;
        /// <summary>
        /// Becomes true after a successful PASS and is never cleared in this class. Until then,
        /// only the commands on the list in ProcessCommand are served.
        /// </summary>
        private bool loggedIn = false;
        private FtpServer server;
        private int portNumber = 0;
        /// <summary>
        /// Copied into each new data connection by OpenDataConnection; HandleDisconnect sets it to
        /// 5.
        /// </summary>
        private int replyState = 0;
        /// <summary>
        /// Non-null from the moment DownloadFile or UploadFile hands a stream to the data
        /// connection until CompleteTransfer clears it. While it is set, ProcessCommand answers
        /// every command except ABOR with 503.
        /// </summary>
        private string transferFile = null;
        /// <summary>
        /// Local file behind the running transfer, passed to the completion events. It stays null
        /// when the data comes from or goes to a stream or a data block instead of a local path.
        /// </summary>
        private string localTransferPath = null;
        private bool passiveAllowed = true;
        /// <summary>
        /// When true, OpenDataConnection also copies an extra group of settings to the data
        /// connection, including an SSLRequireReuseSSLSession entry taken from sslReuseRequired.
        /// </summary>
        private bool uploadAllowed = true;
        private bool sslReuseRequired = false;
        /// <summary>
        /// Passed to vy on each new data connection. Like chunkSize, changing it through its setter
        /// affects only connections opened afterwards.
        /// </summary>
        private int bufferSize = 1048576;
        private int chunkSize = 262144;
        /// <summary>
        /// Refreshed on every reply sent and every command received; GetLastActivityTicks may also
        /// refresh it.
        /// </summary>
        private long lastActivityTicks = 0;
        /// <summary>
        /// Scratch slot for the stream DownloadFile picks. It is reset to null before the server
        /// event is raised and again right after the stream is handed to the data connection.
        /// </summary>
        private DataStream downloadStream = null;
        /// <summary>
        /// Scratch slot for UploadFile, used the same way as downloadStream.
        /// </summary>
        private DataStream uploadStream = null;
        /// <summary>
        /// A fresh list is created before each listing event. If it holds entries after the event,
        /// ListFormatter.BuildListing turns them into the listing text in place of a file-system
        /// listing.
        /// </summary>
        private ObjectList3 listingEntries = null;
        /// <summary>
        /// When non-null and non-empty, DownloadFile sends these bytes for every RETR instead of
        /// any local file.
        /// </summary>
        private byte[] dataBlock = EmptyBytes.hmj;
        /// <summary>
        /// Client address taken from the control socket, with IPv4-mapped forms reduced to plain
        /// IPv4. A null value disables the PORT/EPRT address match in IsPeerAddress.
        /// </summary>
        private System.Net.IPAddress peerAddress = null;
        /// <summary>
        /// Used by Clone. The instance has no server, so GetLogLevel returns 0 for it.
        /// </summary>
        public ResponseSink2() : base(null, null, null, null)
        {
        }

        /// <summary>
        /// Keeps the owner for raising events and records the peer address once, at connect time.
        /// </summary>
        public ResponseSink2(FtpServer owner, System.Net.Sockets.Socket socket, object state, string connectionId) : base(owner, socket, state, connectionId)
        {
            server = owner;
            peerAddress = GetPeerAddress(socket);
        }

        private static System.Net.IPAddress GetPeerAddress(System.Net.Sockets.Socket socket)
        {
            try
            {
                System.Net.IPEndPoint endPoint = socket == null ? null : socket.RemoteEndPoint as System.Net.IPEndPoint;
                if (endPoint == null)
                {
                    return null;
                }

                System.Net.IPAddress address = endPoint.Address;
                return address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Expects the "host port" text built by ParseActiveAddress. It takes element 0 of the
        /// StringUtil2.E result as the host and compares it with the control-connection peer, so a
        /// data connection can only target the client's own address.
        /// </summary>
        private bool IsPeerAddress(string address)
        {
            if (peerAddress == null)
            {
                // With no known peer address the check passes, so PORT and EPRT accept any
                // address.
                return true;
            }

            string host = StringUtil2.E(address, " ", true, false)[0];
            System.Net.IPAddress requested;
            // A host that is not a literal IP address, such as a name, fails the match, and the
            // caller replies 504.
            if (!System.Net.IPAddress.TryParse(host, out requested))
            {
                return false;
            }

            // Normalises the requested address the same way GetPeerAddress does, so mapped and
            // plain forms of one IPv4 address match.
            if (requested.IsIPv4MappedToIPv6)
            {
                requested = requested.MapToIPv4();
            }

            return requested.Equals(peerAddress);
        }

        public string GetSessionKey()
        {
            return sessionKey;
        }

        /// <summary>
        /// The account owner value is used as the local root directory. An empty result means no
        /// local file access: every file operation then relies only on the server event handlers.
        /// </summary>
        public string GetRootPath()
        {
            if (userAccount != null)
            {
                return userAccount.GetOwner();
            }

            return "";
        }

        /// <summary>
        /// Virtual root of the account: the account's link target, or "/" when there is no account
        /// or the StringUtil2.TQ check on that target is true. CDUP and AttachUser keep the current
        /// directory at or below it.
        /// </summary>
        public string GetUserRoot()
        {
            if (userAccount != null && !StringUtil2.TQ(userAccount.GetLinkTarget()))
            {
                return userAccount.GetLinkTarget();
            }

            return "/";
        }

        public string GetCurrentDirectory()
        {
            return currentDirectory;
        }

        public string GetPendingFile()
        {
            return pendingFile;
        }

        public string GetHomeDirectory()
        {
            return homeDirectory;
        }

        public int GetPortNumber()
        {
            return portNumber;
        }

        public override int GetReplyState()
        {
            return replyState;
        }

        public bool IsTlsActive()
        {
            return tlsActive;
        }

        public bool IsPassiveAllowed()
        {
            return passiveAllowed;
        }

        public bool IsUploadAllowed()
        {
            return uploadAllowed;
        }

        public bool IsSslReuseRequired()
        {
            return sslReuseRequired;
        }

        public byte[] GetDataBlock()
        {
            return dataBlock;
        }

        /// <summary>
        /// GetLogLevel controls tracing: level 2 or more logs the Send/Recv trail and level 1 or
        /// more logs Info messages. Without a server it returns 0.
        /// </summary>
        public override int GetLogLevel()
        {
            if (server != null)
            {
                return server.uL();
            }

            return 0;
        }

        public void SetSessionKey(string value)
        {
            sessionKey = value;
        }

        public void SetCurrentDirectory(string value)
        {
            currentDirectory = value;
        }

        public void SetHomeDirectory(string value)
        {
            homeDirectory = value;
        }

        public void SetPortNumber(int value)
        {
            portNumber = value;
        }

        public override void SetReplyState(int value)
        {
            replyState = value;
        }

        public void SetSslReuseRequired(bool value)
        {
            sslReuseRequired = value;
        }

        /// <summary>
        /// Takes effect on the next OpenDataConnection; a data connection that already exists keeps
        /// its earlier value.
        /// </summary>
        public void SetBufferSize(int value)
        {
            bufferSize = value;
        }

        public void SetChunkSize(int value)
        {
            chunkSize = value;
        }

        /// <summary>
        /// A non-empty block makes every later RETR send these bytes. Set it to null or empty to go
        /// back to local files.
        /// </summary>
        public void SetDataBlock(byte[] value)
        {
            dataBlock = value;
        }

        /// <summary>
        /// Copies path, reply and mode fields into an instance built with the parameterless
        /// constructor. The account, the login and TLS flags, the compression settings, the data
        /// connection and any running transfer are not carried over.
        /// </summary>
        public override object Clone()
        {
            return new ResponseSink2()
            {
                sessionKey = sessionKey, currentDirectory = currentDirectory, pendingFile = pendingFile, homeDirectory = homeDirectory, portNumber = portNumber, replyState = replyState, optionEnabled = optionEnabled, lastCommand = lastCommand, transferType = transferType, passiveAllowed = passiveAllowed, uploadAllowed = uploadAllowed
            };
        }

        /// <summary>
        /// Resets the session to the user's virtual root and clears pendingFile, so a later RNTO
        /// does not see a path from before the account change.
        /// </summary>
        public void AttachUser(FileEntry user)
        {
            userAccount = user;
            // Must run after userAccount is assigned, because GetUserRoot reads it.
            currentDirectory = this.GetUserRoot();
            pendingFile = "";
            if (user != null)
            {
                string startDirectory = user.GetParentDirectory();
                // The start directory is accepted only if it is strictly longer than the root and
                // begins with it. For example, root "/ftp" with start "/ftp/pub" gives "/ftp/pub",
                // while "/other" or "/ftp" itself leaves "/ftp".
                if (!StringUtil2.TQ(startDirectory) && startDirectory.Length > currentDirectory.Length && startDirectory.StartsWith(currentDirectory, System.StringComparison.Ordinal))
                {
                    currentDirectory = startDirectory;
                }
            }
        }

        public FileEntry GetUserAccount()
        {
            return userAccount;
        }

        /// <summary>
        /// While a data connection exists and its GetBoundPort() is false, each call resets the
        /// value from ArrayUtil.o(), the same source the reply and command paths use.
        /// </summary>
        public long GetLastActivityTicks()
        {
            if (dataConnection != null && !dataConnection.GetBoundPort())
            {
                lastActivityTicks = ArrayUtil.o();
            }

            return lastActivityTicks;
        }

        /// <summary>
        /// When a transfer is running, the data connection is closed with code 210.
        /// CompleteTransfer then sends 421 if its event handlers leave a non-zero code. Otherwise
        /// 421 is sent directly. In both cases the reply state becomes 5 afterwards.
        /// </summary>
        public void HandleDisconnect()
        {
            if (transferFile != null && dataConnection != null)
            {
                this.CloseDataConnection(210, "Disconnected by the server.");
            }
            else
            {
                this.SendReply(421, "Disconnected by the server.");
            }

            SetReplyState(5);
            vB(false);
        }

        /// <summary>
        /// Each received buffer is decoded and handled as exactly one command line; the last flag
        /// is not used.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool last)
        {
            ProcessCommand(StringUtil2.xE(data));
        }

        public void SendReply(int code, string text)
        {
            this.SendReplyFormatted(code, text, true);
        }

        /// <summary>
        /// With addSpace false the code is joined directly to the text, which multi-line replies
        /// need. For example, FEAT sends 211 with "-Extensions supported:..." and the wire shows
        /// "211-Extensions supported:", then the feature lines, then "211 END". The reply is also
        /// reported to the server as direction 1.
        /// </summary>
        public void SendReplyFormatted(int code, string text, bool addSpace)
        {
            lastActivityTicks = ArrayUtil.o();
            // A code of zero or less sends the text unchanged; MLST and the unrecognised-command
            // reply use this to supply their own code.
            if (code > 0)
            {
                text = (code + (addSpace ? " " : "")) + text;
            }

            this.WH(StringUtil2.xW(text + NewLine));
            server.RaiseReply(this.GetSessionKey(), 1, text);
            if (GetLogLevel() >= 2)
            {
                server.RaiseLogEntry(this.GetSessionKey(), 2, "Send " + text, "PITrail");
            }
        }

        /// <summary>
        /// Parses one command line and dispatches on the command name. Names are compared
        /// case-sensitively, so "retr" is not treated as RETR. Every branch sends at least one
        /// reply, except transfers that return 2 from DownloadFile or UploadFile, whose final reply
        /// comes later from CompleteTransfer.
        /// </summary>
        public void ProcessCommand(string line)
        {
            lastActivityTicks = ArrayUtil.o();
            // Only one trailing CRLF is stripped; a line ending in a bare LF keeps it in the
            // argument.
            if (line.EndsWith("\r\n", System.StringComparison.Ordinal))
            {
                line = StringUtil2.o(line, 0, line.Length - 2);
            }

            // The line is split at the first space only. For example, "CWD /pub/my docs" gives
            // command "CWD" and argument "/pub/my docs", so argCount is never more than 1 here.
            int spaceIndex = line.IndexOf(" ", System.StringComparison.Ordinal);
            // A space at index 0 leaves the whole line as the command, which then fails every
            // match.
            string[] parts = spaceIndex > 0 ? new string[]
            {
                StringUtil2.o(line, 0, spaceIndex), StringUtil2.GO(line, spaceIndex + 1)
            } : new string[]
            {
                line
            };
            int argCount = parts.Length - 1;
            string command = parts[0];
            string argument = argCount > 0 ? parts[1] : "";
            string logLine = line;
            lastCommand = command;
            // The password is masked in the reply event and the trail log only when cc() is true;
            // otherwise the PASS line is reported as received.
            if (this.cc() && command.Equals("PASS"))
            {
                logLine = command + " *****";
            }

            server.RaiseReply(this.GetSessionKey(), 0, logLine);
            if (GetLogLevel() >= 2)
            {
                server.RaiseLogEntry(this.GetSessionKey(), 2, "Recv " + logLine, "PITrail");
            }

            // A running transfer blocks every command except ABOR, so the control channel cannot
            // start a second transfer or change state mid-stream.
            if (transferFile != null && !command.Equals("ABOR"))
            {
                this.SendReply(503, "Bad sequence of commands.");
                return;
            }

            // Before login, only this fixed set of commands is served; anything else, including
            // lowercase spellings, gets 530.
            if (!loggedIn && !command.Equals("AUTH") && !command.Equals("CLNT") && !command.Equals("FEAT") && !command.Equals("HELP") && !command.Equals("NOOP") && !command.Equals("OPTS") && !command.Equals("PASS") && !command.Equals("PBSZ") && !command.Equals("PROT") && !command.Equals("QUIT") && !command.Equals("SYST") && !command.Equals("USER"))
            {
                this.SendReply(530, "Please log in with USER and PASS first.");
                return;
            }

            if (command.Equals("ABOR"))
            {
                // The 226 is sent only when CloseDataConnection reports success. If a transfer was
                // running, CompleteTransfer has already sent its own reply, coded 204 or 206,
                // before this one.
                if (this.CloseDataConnection(-1, "Connection closed; transfer aborted."))
                {
                    this.SendReply(226, "ABOR command successful");
                }
            }
            else if (command.Equals("AUTH"))
            {
                // A value of 1 or 3 from LP() refuses AUTH with 421; any other value goes on to
                // start TLS.
                if (LP() == 1)
                {
                    this.SendReply(421, "The TLS mode is implicit. Please change it to automatic or explicit.");
                    return;
                }

                if (LP() == 3)
                {
                    this.SendReply(421, "TLS is disabled.");
                    return;
                }

                // The 234 is written before tlsActive is set and nX is called, so the client
                // receives it on the connection as it was before the switch.
                this.SendReply(234, "Starting TLS...");
                tlsActive = true;
                // The timeout is u when the base field a is positive, and 20 otherwise; a positive
                // cW() then overrides either value. For example, a = 0 and cW() = 0 give 20.
                int tlsTimeout = ((ConnectionBase)this).a > 0L ? u : 20;
                if (this.cW() > 0)
                {
                    tlsTimeout = this.cW();
                }

                nX(tlsTimeout);
            }
            else if (command.Equals("CLNT"))
            {
                if (argCount == 0)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                this.SendReply(200, "Don't care");
            }
            else if (command.Equals("OPTS"))
            {
                if (argCount == 0)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                // The argument is split again and argCount becomes the number of fields, not the 0
                // or 1 from the first split.
                parts = StringUtil2.E(parts[1], " ", true, false);
                argCount = parts.Length;
                if (argCount == 2)
                {
                    // "OPTS UTF8 ON" and "OPTS UTF-8 ON" get 202 and stop here. Any other UTF8
                    // form falls through to the MODE check and ends in 502.
                    if (parts[0].Equals("UTF8") || parts[0].Equals("UTF-8"))
                    {
                        if (parts[1].Equals("ON"))
                        {
                            this.SendReply(202, "UTF8 mode is always enabled. No need to send this command.");
                            return;
                        }
                    }
                }

                // Only the exact four-field form "MODE Z LEVEL n" is accepted; the level is stored
                // for later data connections.
                if (argCount == 4 && parts[0].Equals("MODE") && parts[1].Equals("Z") && parts[2].Equals("LEVEL"))
                {
                    try
                    {
                        // If StringUtil2.xK throws on the level text, the reply is 501 and
                        // compressionLevel keeps its previous value.
                        compressionLevel = (int)StringUtil2.xK(parts[3]);
                        this.SendReply(200, "Set MODE 'Z' LEVEL '" + compressionLevel + "' successfully.");
                    }
                    catch (System.Exception)
                    {
                        this.SendReply(501, "Syntax error in parameters or arguments \"" + parts[3] + "\"");
                    }
                }
                else
                {
                    this.SendReply(502, "Command not implemented");
                    return;
                }
            }
            else if (command.Equals("USER"))
            {
                // When LP() is 4, USER and PASS are refused until AUTH has succeeded.
                if (!tlsActive && LP() == 4)
                {
                    this.SendReply(503, "Use AUTH first");
                    return;
                }

                // A bare USER logs in as "anonymous". A new USER does not clear loggedIn.
                userName = argCount > 0 ? parts[1] : "anonymous";
                this.SendReply(331, "Password required for " + userName);
            }
            else if (command.Equals("PASS"))
            {
                if (!tlsActive && LP() == 4)
                {
                    this.SendReply(503, "Login with USER first");
                    return;
                }

                string password = argCount > 0 ? parts[1] : "";
                // The check is delegated to server.Authenticate. loggedIn is set only after the
                // 230 reply, and a failed PASS leaves it as it was.
                if (this.ValidateLogin(userName, password))
                {
                    this.SendReply(230, "Logged on");
                    loggedIn = true;
                    return;
                }

                this.SendReply(530, "Login or password incorrect!");
            }
            else if (command.Equals("PASV"))
            {
                // The data connection must exist before FormatPassiveAddress runs, because that
                // method reads its host and port.
                OpenDataConnection(true, null);
                this.SendReply(227, "Entering Passive Mode " + this.FormatPassiveAddress(false));
            }
            else if (command.Equals("EPSV"))
            {
                OpenDataConnection(true, null);
                this.SendReply(229, "Entering extended Passive Mode " + this.FormatPassiveAddress(true));
            }
            else if (command.Equals("PORT"))
            {
                // PORT is refused when the server does not allow active mode.
                if (server != null && !server.GetAllowActiveMode())
                {
                    this.SendReply(421, "ActiveMode is disabled. Please enable it.");
                    return;
                }

                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                // PORT goes through three steps, each with its own reply code: syntax (501), parse
                // (451) and address match (504). Only then is the active data connection created.
                string address = ParseActiveAddress(parts[1], false);
                if (address == null)
                {
                    this.SendReply(451, "Failed to parse address \"" + parts[1] + "\".");
                    return;
                }

                if (!IsPeerAddress(address))
                {
                    this.SendReply(504, "Data connection address \"" + parts[1] + "\" does not match the client address.");
                    return;
                }

                OpenDataConnection(false, address);
                this.SendReply(200, "Entering Active Mode, PORT command successful.");
            }
            else if (command.Equals("EPRT"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                // EPRT uses the same parse-then-match steps as PORT, with the pipe-separated form.
                string address = ParseActiveAddress(parts[1], true);
                if (address == null)
                {
                    this.SendReply(451, "Failed to parse address \"" + parts[1] + "\".");
                    return;
                }

                if (!IsPeerAddress(address))
                {
                    this.SendReply(504, "Data connection address \"" + parts[1] + "\" does not match the client address.");
                    return;
                }

                OpenDataConnection(false, address);
                this.SendReply(200, "Entering Active Mode, EPRT command successful.");
            }
            else if (command.Equals("SYST"))
            {
                // The SYST reply text comes from server.GetAnonymousPassword(); an empty value
                // gives "Windows".
                string systemName = server.GetAnonymousPassword();
                if (systemName.Length == 0)
                {
                    systemName = "Windows";
                }

                this.SendReply(215, systemName);
            }
            else if (command.Equals("FEAT"))
            {
                // MODE Z is listed only while server.IsListening() is true, the same test the MODE
                // command applies.
                bool compressionSupported = server != null && server.IsListening();
                string features = "-Extensions supported:" + NewLine + " MDTM" + NewLine + " REST STREAM" + NewLine + " SIZE" + NewLine + (compressionSupported ? " MODE Z" + NewLine : "") + " MLST type*;size*;modify*;" + NewLine + " MLSD" + NewLine + " AUTH TLS" + NewLine + " PROT" + NewLine + " PBSZ" + NewLine + " UTF8" + NewLine + " CLNT" + NewLine + " MFMT" + NewLine + " EPSV" + NewLine + " EPRT" + NewLine + "211 END";
                this.SendReplyFormatted(211, features, false);
            }
            else if (command.Equals("PWD"))
            {
                this.SendReply(257, "\"" + currentDirectory + "\" is the current directory.");
            }
            else if (command.Equals("CWD"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                // The argument is resolved against the current directory. ChangeDirectory stores
                // the new directory on success, so the 250 reply shows the updated value.
                string path = ListFormatter.NormalizePath(GetCurrentDirectory(), parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                if (ChangeDirectory(GetCurrentDirectory(), path, error))
                {
                    this.SendReply(250, "\"" + GetCurrentDirectory() + "\" is the current directory.");
                }
                else
                {
                    this.SendReply(450, "Failed to change directory - " + error[0]);
                }
            }
            else if (command.Equals("CDUP"))
            {
                if (argCount != 0)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                bool handled = false;
                // CDUP acts only below the user root. For example, with root "/home" and current
                // "/home/docs/a", the parent is "/home/docs". With current "/home", the lengths
                // are equal and the reply is 450.
                if (GetCurrentDirectory().Length > this.GetUserRoot().Length)
                {
                    int slashIndex = GetCurrentDirectory().LastIndexOf("/", System.StringComparison.Ordinal);
                    if (slashIndex >= 0)
                    {
                        string parentPath = StringUtil2.o(GetCurrentDirectory(), 0, slashIndex);
                        // A slash at index 0 means the parent is the top level, so the empty
                        // prefix is replaced with "/".
                        if (slashIndex == 0)
                        {
                            parentPath = "/";
                        }

                        // The parent must still start with the user root, so CDUP cannot climb
                        // above it.
                        if (parentPath.StartsWith(this.GetUserRoot(), System.StringComparison.Ordinal))
                        {
                            string[] error = new string[]
                            {
                                ""
                            };
                            if (ChangeDirectory(GetCurrentDirectory(), parentPath, error))
                            {
                                this.SendReply(200, "CDUP successful." + "\"" + GetCurrentDirectory() + "\" is the current directory.");
                            }
                            else
                            {
                                this.SendReply(450, "Field to CDUP - " + error[0]);
                            }

                            handled = true;
                        }
                    }
                }

                if (!handled)
                {
                    this.SendReply(450, "Failed to CDUP. No parent directory.");
                }
            }
            else if (command.Equals("REST"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                // REST needs an existing data connection, so it must follow PASV, EPSV, PORT or
                // EPRT. The offset is stored on that connection, and a later PASV or PORT creates
                // a new connection without it.
                if (dataConnection == null || dataConnection.GetBoundPort())
                {
                    this.SendReply(503, "Bad sequence of commands.");
                    return;
                }

                try
                {
                    // Text that StringUtil2.xK cannot convert gets 503 rather than 501.
                    long offset = StringUtil2.xK(parts[1]);
                    dataConnection.SetRestartOffset(offset);
                    this.SendReply(350, "Restarting at " + offset + ". Send STOR or RETR");
                }
                catch (System.Exception)
                {
                    this.SendReply(503, "Bad sequence of commands.");
                }
            }
            else if (command.Equals("RETR"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                // Sends 150, waits for the data connection, then lets DownloadFile either finish
                // at once (0 gives 226), fail (1 gives 450) or start a background transfer (2: no
                // reply here).
                string path = this.ToAbsolutePath(parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                pendingFile = path;
                this.SendReply(150, "Opening data channel for download from server of file \"" + path + "\"");
                // The wait comes before DownloadFile so the send stream is attached only after the
                // data connection is ready; WaitForDataConnection can throw out of this method.
                this.WaitForDataConnection();
                int result = DownloadFile(path, error);
                if (result == 0)
                {
                    this.SendReply(226, "Successfully transferred \"" + path + "\"");
                }
                else if (result == 1)
                {
                    this.SendReply(450, "Failed to download file \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("STOR"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = this.ToAbsolutePath(parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                pendingFile = path;
                this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
                this.WaitForDataConnection();
                // UploadFile returns 1 on failure or 2 when the transfer has been handed off; with
                // 2, the 226 comes from CompleteTransfer.
                int result = this.UploadFile(path, false, false, error, null);
                if (result == 0)
                {
                    this.SendReply(226, "Successfully transferred \"" + path + "\"");
                }
                else if (result == 1)
                {
                    this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("APPE"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = this.ToAbsolutePath(parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                pendingFile = path;
                this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
                this.WaitForDataConnection();
                // The same as STOR except that append is true, so a new transfer without a restart
                // offset adds to the end of an existing local file.
                int result = this.UploadFile(path, true, false, error, null);
                if (result == 0)
                {
                    this.SendReply(226, "Successfully transferred \"" + path + "\"");
                }
                else if (result == 1)
                {
                    this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("STOU"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = this.ToAbsolutePath(parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                // The one-element array receives the renamed path when UploadFile has to pick a
                // unique name.
                string[] uniqueName = new string[]
                {
                    path
                };
                pendingFile = path;
                this.SendReply(150, "Opening data channel for upload to server of file \"" + path + "\"");
                this.WaitForDataConnection();
                int result = this.UploadFile(path, true, true, error, uniqueName);
                if (result == 0)
                {
                    this.SendReply(226, "Successfully transferred \"" + path + "\" to \"" + uniqueName[0] + "\"");
                }
                else if (result == 1)
                {
                    this.SendReply(450, "Failed to upload file \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("MFMT"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                // MFMT expects exactly two fields after splitting, the time followed by the path;
                // any other count gets 501.
                string[] timeArgs = StringUtil2.E(parts[1], " ", true, false);
                if (timeArgs.Length != 2)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = this.ToAbsolutePath(timeArgs[1]);
                string[] error = new string[]
                {
                    ""
                };
                pendingFile = path;
                // The 213 reply repeats the time as given. CheckPathAccess applies it to a local
                // file only when there is a root path.
                if (CheckPathAccess(path, timeArgs[0], error))
                {
                    this.SendReply(213, "modify=" + timeArgs[0] + ";" + path);
                }
                else
                {
                    this.SendReply(450, "Failed to set modified time for \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("MDTM"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = this.ToAbsolutePath(parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                string[] result = new string[]
                {
                    ""
                };
                // GetFileInfo fills result[0] with the reply text, taken from an event handler or
                // from the local file.
                if (GetFileInfo(path, command, result, error))
                {
                    this.SendReply(213, result[0]);
                }
                else
                {
                    this.SendReply(550, "Failed to get file modified time for \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("DELE"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = this.ToAbsolutePath(parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                pendingFile = path;
                // DeleteFile runs the before-event, the local delete and the after-event; any code
                // left non-zero becomes a 450.
                if (DeleteFile(path, error))
                {
                    this.SendReply(250, "File \"" + path + "\" was deleted successfully.");
                }
                else
                {
                    this.SendReply(450, "Failed to delete file \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("RMD"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                // RMD and MKD resolve the path the same way ToAbsolutePath does.
                string path = ListFormatter.NormalizePath(GetCurrentDirectory(), parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                if (RemoveDirectory(path, error))
                {
                    this.SendReply(250, "Directory \"" + path + "\" was deleted successfully.");
                }
                else
                {
                    this.SendReply(450, "Failed to remove directory \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("MKD"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = ListFormatter.NormalizePath(GetCurrentDirectory(), parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                if (CreateDirectory(path, error))
                {
                    this.SendReply(257, "Directory \"" + path + "\" was created successfully.");
                }
                else
                {
                    this.SendReply(450, "Failed to create directory \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("RNFR"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = this.ToAbsolutePath(parts[1]);
                pendingFile = path;
                // The source is checked for existence only when a local root exists; without one,
                // RNFR always answers 350.
                if (GetRootPath().Length > 0)
                {
                    if (!GetLocalFile(path).w())
                    {
                        this.SendReply(550, "\"" + path + "\" not found.");
                        return;
                    }

                    this.SendReply(350, "\"" + path + "\" exists, ready for destination name.");
                }
                else
                {
                    this.SendReply(350, "\"" + path + "\" exists, ready for destination name.");
                }
            }
            else if (command.Equals("STRU"))
            {
                // STRU accepts only F, in any letter case.
                if (argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("F"))
                {
                    this.SendReply(200, "Set STRU 'F' successfully.");
                }
                else
                {
                    this.SendReply(504, "STRU don't support parameters other than 'F'.");
                }
            }
            else if (command.Equals("MODE"))
            {
                if (argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("S"))
                {
                    this.SendReply(200, "Set MODE 'S' successfully.");
                    return;
                }

                // MODE Z is accepted only while server.IsListening() is true. A refusal also
                // resets compressionMode, so a later PASV or PORT gets an uncompressed connection.
                if (argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("Z"))
                {
                    if (server != null && server.IsListening())
                    {
                        compressionMode = true;
                        this.SendReply(200, "Set MODE 'Z' successfully.");
                    }
                    else
                    {
                        compressionMode = false;
                        this.SendReply(504, "MODE Z not enabled");
                    }
                }
                else
                {
                    this.SendReply(504, "MODE don't support parameters other than 'S' and 'Z'.");
                }
            }
            else if (command.Equals("RNTO"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string newPath = this.ToAbsolutePath(parts[1]);
                string[] error = new string[]
                {
                    ""
                };
                // The source is pendingFile, which was set by the last path command and not
                // necessarily by RNFR.
                if (this.RenameFile(pendingFile, newPath, error))
                {
                    this.SendReply(250, "Renamed \"" + pendingFile + "\" to \"" + newPath + "\" successfully.");
                }
                else
                {
                    this.SendReply(450, "Failed to rename \"" + pendingFile + "\" to \"" + newPath + "\" - " + error[0]);
                }
            }
            else if (command.Equals("SIZE"))
            {
                if (argCount != 1)
                {
                    this.SendReply(501, "Syntax error in parameters or arguments");
                    return;
                }

                string path = this.ToAbsolutePath(parts[1]);
                string[] result = new string[]
                {
                    ""
                };
                string[] error = new string[]
                {
                    ""
                };
                if (GetFileInfo(path, command, result, error))
                {
                    this.SendReply(213, result[0]);
                }
                else
                {
                    this.SendReply(450, "Failed to get size of \"" + path + "\" - " + error[0]);
                }
            }
            else if (command.Equals("TYPE"))
            {
                if (argCount == 1)
                {
                    if (parts[1].Equals("A") || parts[1].Equals("I"))
                    {
                        // Unlike STRU, MODE and PROT, TYPE is case-sensitive: "a" and "i" get 501.
                        transferType = parts[1].Equals("A") ? 1 : 2;
                        this.SendReply(200, "Type set to " + parts[1]);
                        return;
                    }
                }

                this.SendReply(501, "Unsupported type. Supported types are 'I' and 'A'");
            }
            else if (command.Equals("NLST") || command.Equals("LIST") || command.Equals("MLSD"))
            {
                string[] listing = new string[]
                {
                    ""
                };
                // Without an argument, the path resolves from "" against the current directory.
                string target = argCount == 1 ? parts[1] : "";
                string path = this.ToAbsolutePath(target);
                string[] error = new string[]
                {
                    ""
                };
                this.SendReply(150, "Opening data channel for directory listing of \"" + path + "\"");
                this.WaitForDataConnection();
                if (this.ListDirectory(command, path, listing, error))
                {
                    // The listing text is queued on the data connection, and the loop keeps
                    // calling uA() until the connection stops sending; only then is 226 written on
                    // the control channel.
                    dataConnection.QueueData(StringUtil2.xW(listing[0]));
                    while (dataConnection.IsSendingData())
                    {
                        uA();
                    }

                    this.SendReply(226, "Successfully transferred \"" + path + "\"");
                }
                else
                {
                    this.SendReply(503, "Failed to list directory - " + error[0]);
                }
            }
            else if (command.Equals("MLST"))
            {
                string[] listing = new string[]
                {
                    ""
                };
                string target = argCount == 1 ? parts[1] : "";
                string path = this.ToAbsolutePath(target);
                string[] error = new string[]
                {
                    ""
                };
                if (this.ListDirectory(command, path, listing, error))
                {
                    // MLST returns its entry on the control channel; code -1 sends listing[0] as
                    // built, with no prefix.
                    this.SendReply(-1, listing[0]);
                }
                else
                {
                    this.SendReply(503, "Failed to list directory - " + error[0]);
                }
            }
            else if (command.Equals("HELP"))
            {
                string help = "-The following commands are recognized:" + NewLine + " ABOR   ADAT   ALLO   APPE   AUTH   CDUP   CLNT   CWD" + NewLine + " DELE   EPRT   EPSV   FEAT   HASH   HELP   LIST   MDTM" + NewLine + " MFMT   MKD    MLSD   MLST   MODE   NLST   NOOP   OPTS" + NewLine + " PASS   PASV   PBSZ   PORT   PROT   PWD    QUIT   REST" + NewLine + " RETR   RMD    RNFR   RNTO   SITE   SIZE   STOR   STOU" + NewLine + " SYST   TYPE   USER" + NewLine + "214 Have a nice day.";
                this.SendReplyFormatted(214, help, false);
            }
            else if (command.Equals("ALLO"))
            {
                this.SendReplyFormatted(202, "OK", false);
            }
            else if (command.Equals("ACCT"))
            {
                this.SendReplyFormatted(202, "OK", false);
            }
            else if (command.Equals("NOOP"))
            {
                this.SendReplyFormatted(200, "OK", false);
            }
            else if (command.Equals("PBSZ"))
            {
                this.SendReply(200, "OK");
            }
            else if (command.Equals("PROT"))
            {
                // PROT C gets 534 and PROT S or E gets 536; any other argument, or none, gets 200.
                if (argCount == 1 && parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("C"))
                {
                    this.SendReply(534, "Protection level C not allowed");
                    return;
                }

                if (argCount == 1)
                {
                    if (parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("S") || parts[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("E"))
                    {
                        this.SendReply(536, "Protection level " + parts[1] + " not supported");
                        return;
                    }
                }

                this.SendReply(200, "OK");
            }
            else if (command.Equals("QUIT"))
            {
                // QUIT closes the data connection first, so a running transfer is completed with
                // code 210 before 221 is sent.
                this.CloseDataConnection(210, "Disconnected by the client");
                this.SendReply(221, "Goodbye");
            }
            else
            {
                // The default 500 text is passed to server.RaiseListing in a one-element array.
                // Whatever is in element 0 afterwards is sent unchanged, with no code prefix
                // added.
                string[] reply = new string[]
                {
                    "500 Command \"" + command + "\" Unrecognized"
                };
                server.RaiseListing(this.GetSessionKey(), command, argument, reply);
                this.SendReply(-1, reply[0]);
            }
        }

        /// <summary>
        /// Each call builds a new DataConnection that shares syncRoot with this session and
        /// replaces the previous one in the field. Session settings are copied onto it, the passive
        /// or active endpoint is set, and StartWorker is called last.
        /// </summary>
        private void OpenDataConnection(bool passive, string address)
        {
            dataConnection = new DataConnection(this, syncRoot);
            dataConnection.nK(server.LY());
            if (!StringUtil2.TQ(cjz))
            {
                dataConnection.eI(cG());
            }

            dataConnection.em(this.dataTimeout);
            dataConnection.SetCompression(compressionMode);
            dataConnection.SetCompressionLevel(compressionLevel);
            // An EdiException during the settings copy is reported through OnError. Setup then
            // continues, so the connection still gets its endpoint and is started.
            try
            {
                dataConnection.Wl(this.VV());
                ((ChannelBase)dataConnection).l(false);
                dataConnection.SetReplyState(this.GetReplyState());
                dataConnection.eL(this.cW());
                dataConnection.WK(this.VO());
                dataConnection.nA(this.Lj());
                dataConnection.WA(this.VP());
                dataConnection.WE(this.VQ());
                dataConnection.WC(this.VS());
                dataConnection.vF(this.WA());
                dataConnection.vt(chunkSize);
                dataConnection.vy(bufferSize);
                dataConnection.nB(this.cL());
                dataConnection.WS(this.Vi());
                dataConnection.ee(((EmptyBytes)this).h());
                dataConnection.a(this.LX());
                dataConnection.k(q());
                ((ConnectionBase)dataConnection).U(base.k());
                dataConnection.ed(this.cP());
                dataConnection.o(base.w());
                dataConnection.i(base.m);
                dataConnection.yl(Kw());
                dataConnection.yo(base.Ka());
                dataConnection.yf(base.Ki());
                dataConnection.yE(this.Vf());
                dataConnection.S(((ChannelBase)this).a());
                ((ChannelBase)dataConnection).q(LL());
                dataConnection.i(Lf());
                dataConnection.D(i());
                dataConnection.yC(this.VL());
                dataConnection.nS(this.IsPassiveAllowed());
                // nP receives 0 when TLS is active on the control channel or LP() is 1, and 3
                // otherwise.
                dataConnection.nP(tlsActive || LP() == 1 ? 0 : 3);
                dataConnection.nj(false);
                dataConnection.nZ(this.KY());
                dataConnection.rI(this.WX());
                dataConnection.nC(this);
                dataConnection.ni(LS());
                dataConnection.t = base.t;
                ((ConnectionBase)dataConnection).g(base.x());
                ((ChannelBase)dataConnection).V(base.Y());
                dataConnection.nH(Lg());
                dataConnection.nu(this.Kg());
                // The extra settings block runs only when IsUploadAllowed() is true; the
                // SSLRequireReuseSSLSession value follows IsSslReuseRequired().
                if (this.IsUploadAllowed())
                {
                    dataConnection.yS(this.VK());
                    dataConnection.E(this.M());
                    dataConnection.Qj("SSLRequireReuseSSLSession=" + (IsSslReuseRequired() ? "True" : "False"));
                }

                if (!StringUtil2.TQ(cjz))
                {
                    dataConnection.eI(cG());
                }
            }
            catch (EdiException ex)
            {
                OnError(ex.n(), ex.q());
            }

            // In active mode, address holds the "host port" text from ParseActiveAddress. em(20)
            // replaces the dataTimeout value set above.
            if (!passive)
            {
                string[] addressParts = StringUtil2.E(address, " ", true, false);
                dataConnection.em(20);
                dataConnection.vX(addressParts[0]);
                dataConnection.WW((int)StringUtil2.xK(addressParts[1]));
            }
            else if (server != null)
            {
                // In passive mode, the port range and next port come from the server; without a
                // server, neither is set.
                dataConnection.Y(server.GetDIPortRange());
                dataConnection.g(server.GetNextPort());
            }

            // StartWorker must come after all settings and the endpoint, since the worker starts
            // with whatever has been configured by then.
            dataConnection.StartWorker(passive);
        }

        /// <summary>
        /// Keeps calling uA() while Wd() is true and the data connection's GetBacklog() is false.
        /// An EdiException is passed on to the caller, after a 425 reply when its code is 293.
        /// </summary>
        private void WaitForDataConnection()
        {
            while (this.Wd() && !dataConnection.GetBacklog())
            {
                try
                {
                    uA();
                }
                catch (EdiException ex)
                {
                    if (ex.n() == 293)
                    {
                        this.SendReply(425, "Unable to build data connection: TLS session of data connection not resumed.");
                    }

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns false only when an exception is thrown while closing. A negative code becomes
        /// 204 if data was still being sent, and 206 otherwise. For example, ABOR during a download
        /// passes -1, which becomes 204, and CompleteTransfer receives direction 1.
        /// </summary>
        private bool CloseDataConnection(int code, string message)
        {
            try
            {
                if (dataConnection != null)
                {
                    bool wasSending = dataConnection.IsSendingData();
                    dataConnection.Destroy();
                    if (transferFile != null)
                    {
                        if (code < 0)
                        {
                            code = wasSending ? 204 : 206;
                        }

                        CompleteTransfer(wasSending ? 1 : 0, code, message);
                    }
                }

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private string FormatPassiveAddress(bool extended)
        {
            string host = dataConnection.cG();
            int port = dataConnection.cI();
            // A server value that passes the StringUtil2.TQ check replaces the data connection's
            // own host in the reply.
            if (server != null && !StringUtil2.TQ(server.GetBindExclusively()))
            {
                host = server.GetBindExclusively();
            }

            if (extended)
            {
                return "(|||" + port + "|)";
            }

            TextBuffer2 builder = new TextBuffer2();
            if (host.Equals("0.0.0.0"))
            {
                host = DictionaryUtil.M();
            }

            builder.Py("(");
            string[] octets = StringUtil2.Gx(host, ".");
            for (int index = 0; index < octets.Length; index++)
            {
                builder.Py(octets[index]);
                builder.Py(",");
            }

            builder.Py((port >> 8) + ",");
            builder.Py((port & 255) + ")");
            return builder.S();
        }

        /// <summary>
        /// Returns "host port" text, or null when the input cannot be used. The extended form needs
        /// exactly three fields and uses fields 1 and 2 as host and port.
        /// </summary>
        private string ParseActiveAddress(string value, bool extended)
        {
            string[] fields;
            if (extended)
            {
                fields = StringUtil2.E(value, "|", true, false);
                if (fields.Length != 3)
                {
                    return null;
                }

                return fields[1] + " " + fields[2];
            }

            string[] numbers = StringUtil2.E(value, ",", true, false);
            try
            {
                if (numbers.Length != 6)
                {
                    return null;
                }

                int octet1 = (int)StringUtil2.xK(numbers[0]);
                int octet2 = (int)StringUtil2.xK(numbers[1]);
                int octet3 = (int)StringUtil2.xK(numbers[2]);
                int octet4 = (int)StringUtil2.xK(numbers[3]);
                int portHigh = (int)StringUtil2.xK(numbers[4]);
                int portLow = (int)StringUtil2.xK(numbers[5]);
                return octet1 + "." + octet2 + "." + octet3 + "." + octet4 + " " + (portHigh * 256 + portLow);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Client paths are always resolved against the current directory before any use.
        /// </summary>
        private string ToAbsolutePath(string path)
        {
            return ListFormatter.NormalizePath(GetCurrentDirectory(), path);
        }

        private TempFile GetLocalFile(string path)
        {
            return this.GetLocalFile(path, false);
        }

        /// <summary>
        /// Maps a client path to a local file under GetRootPath and the user root. Without a root
        /// path it returns null, so callers check the root length before using the result.
        /// </summary>
        private TempFile GetLocalFile(string path, bool isDirectory)
        {
            string fullPath = this.ToAbsolutePath(path);
            if (GetRootPath().Length > 0)
            {
                string[] localPath = new string[]
                {
                    ListFormatter.ResolvePath(GetRootPath(), this.GetUserRoot(), fullPath)
                };
                if (!isDirectory && server != null)
                {
                    // The path is read back from the array after the call, so whatever
                    // ClearSessions leaves in element 0 is used. The call is skipped when
                    // isDirectory is true.
                    server.ClearSessions(localPath);
                }

                return new TempFile(localPath[0]);
            }

            return null;
        }

        /// <summary>
        /// The data connection calls back through these methods. Each tags its message with "[DI]"
        /// and the session key before passing it to the server.
        /// </summary>
        public void LogDataInfo(DataConnection connection, int code, string message)
        {
            if (server != null)
            {
                server.OnLog(this.GetSessionKey(), code, "[DI] " + message);
            }
        }

        public void OnDataProgress(DataConnection connection, int state)
        {
            rs(state);
        }

        public void LogDataText(DataConnection connection, string message)
        {
            if (server != null)
            {
                server.tu(this.GetSessionKey(), "[DI] " + message);
            }
        }

        public void LogDataMessage(DataConnection connection, int level, string message, string category)
        {
            if (GetLogLevel() >= level)
            {
                server.RaiseLogEntry(this.GetSessionKey(), level, "[DI] " + message, category);
            }
        }

        /// <summary>
        /// Reports progress against pendingFile, the path of the command that started the transfer.
        /// </summary>
        public void ReportDataStatus(int status)
        {
            if (server != null)
            {
                server.RaiseCommandReceived(this.GetSessionKey(), GetPendingFile(), status);
            }
        }

        public void ReportDataBytes(int direction, long count, byte[] data)
        {
            if (server != null)
            {
                server.RaiseDataReceived(this.GetSessionKey(), GetPendingFile(), direction, count, data);
            }
        }

        /// <summary>
        /// Sends the final reply of a background transfer: 1 means download and 0 means upload. The
        /// completion event gets one-element code and message arrays that handlers may change. The
        /// reply is then chosen, and transferFile and localTransferPath are cleared so new commands
        /// are accepted again.
        /// </summary>
        public void CompleteTransfer(int direction, int code, string message)
        {
            if (server != null)
            {
                server.RaiseResponse(this.GetSessionKey(), GetPendingFile(), direction, code, message);
            }

            int[] codes = new int[]
            {
                code
            };
            string[] messages = new string[]
            {
                message
            };
            if (direction == 1)
            {
                if (server != null)
                {
                    server.RaiseFileSize(this.GetSessionKey(), transferFile, dataConnection == null ? 0L : dataConnection.GetRestartOffset(), false, new string[]
                    {
                        localTransferPath
                    }, codes, messages);
                }

                // The code after the event, not the one passed in, decides whether OnError runs
                // and whether the reply reports failure.
                if (codes[0] != 0)
                {
                    OnError(codes[0], messages[0]);
                }

                // A reply is written only while Wd() is true.
                if (this.Wd())
                {
                    if (codes[0] != 0)
                    {
                        // The reply code is chosen from the code passed in: 301 gives 426, 210
                        // gives 421, and anything else gives 450. The text comes from the
                        // handler-adjusted message.
                        if (code == 301)
                        {
                            this.SendReply(426, messages[0]);
                        }
                        else if (code == 210)
                        {
                            this.SendReply(421, messages[0]);
                        }
                        else
                        {
                            this.SendReply(450, "Failed to download file \"" + transferFile + "\" - " + messages[0]);
                        }
                    }
                    else
                    {
                        this.SendReply(226, "Successfully transferred \"" + transferFile + "\"");
                    }
                }
            }

            if (direction == 0)
            {
                if (server != null)
                {
                    // Upload completion mirrors the download case, and additionally reports APPE
                    // and STOU by comparing them with lastCommand.
                    server.RaiseFileUpload(this.GetSessionKey(), transferFile, dataConnection == null ? 0L : dataConnection.GetRestartOffset(), StringUtil2.Gd(lastCommand, "APPE"), StringUtil2.Gd(lastCommand, "STOU"), false, new string[]
                    {
                        localTransferPath
                    }, codes, messages);
                }

                if (codes[0] != 0)
                {
                    OnError(codes[0], messages[0]);
                }

                if (this.Wd())
                {
                    if (codes[0] != 0)
                    {
                        if (code == 301)
                        {
                            this.SendReply(426, messages[0]);
                        }
                        else if (code == 210)
                        {
                            this.SendReply(421, messages[0]);
                        }
                        else
                        {
                            this.SendReply(450, "Failed to upload file \"" + transferFile + "\" - " + messages[0]);
                        }
                    }
                    else
                    {
                        this.SendReply(226, "Successfully transferred \"" + transferFile + "\"");
                    }
                }
            }

            // Cleared in all cases, even when no reply was sent, so the 503 gate in ProcessCommand
            // opens again.
            transferFile = null;
            localTransferPath = null;
        }

        public bool ValidateLogin(string user, string password)
        {
            return server.Authenticate(this, user, password);
        }

        /// <summary>
        /// Returns 1 on failure with error[0] set, 2 when a stream was handed to the data
        /// connection, or 0 when no stream was found and the after-event succeeded. The data
        /// connection is destroyed on every failure path.
        /// </summary>
        public int DownloadFile(string path, string[] error)
        {
            int[] codes = new int[1];
            string[] localPath = new string[]
            {
                ""
            };
            // A local path is looked up only when a root exists. Any exception from the lookup is
            // ignored and leaves the path empty.
            if (downloadStream == null && GetRootPath().Length > 0)
            {
                try
                {
                    TempFile localFile = GetLocalFile(path);
                    if (localFile != null)
                    {
                        localPath[0] = localFile.Pb();
                    }
                }
                catch (System.Exception)
                {
                }
            }

            downloadStream = null;
            // The before-event receives the path array and the restart offset; a non-zero code
            // there ends the download before any stream is opened.
            server.RaiseFileSize(this.GetSessionKey(), path, dataConnection.GetRestartOffset(), true, localPath, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                dataConnection.Destroy();
                return 1;
            }

            // A non-empty data block takes priority over a local file: the file branch runs only
            // when the block is null or empty.
            bool noDataBlock = dataBlock == null || dataBlock.Length == 0;
            if (downloadStream == null & noDataBlock && !StringUtil2.TQ(localPath[0]))
            {
                localTransferPath = localPath[0];
                TempFile file = new TempFile(localPath[0]);
                if (file.PM())
                {
                    try
                    {
                        downloadStream = new FileReadStream2(file.Pb());
                        // A positive REST offset moves the read stream to that position before
                        // sending.
                        if (dataConnection.GetRestartOffset() > 0L)
                        {
                            ((FileReadStream2)downloadStream).uy(dataConnection.GetRestartOffset());
                            LogInfo("Restart transferring file from " + dataConnection.GetRestartOffset() + ".");
                        }

                        LogInfo("Downloaded server file at \"" + path + "\"(" + file.Pb() + ")");
                    }
                    catch (System.IO.IOException ex)
                    {
                        // Failure to open the file gives code 203. It is returned through error
                        // without calling OnError.
                        codes[0] = 203;
                        error[0] = "Failed to create input file stream: " + EdiException.J(ex);
                        dataConnection.Destroy();
                        return 1;
                    }
                }
                else
                {
                    codes[0] = 203;
                    error[0] = "File \"" + path + "\" does not exist.";
                    dataConnection.Destroy();
                    return 1;
                }
            }
            else if (downloadStream != null & noDataBlock)
            {
                LogInfo("Downloaded server file at \"" + path + "\"(InputStream)");
            }

            if (!noDataBlock)
            {
                LogInfo("Downloaded server file at \"" + path + "\"(FileData)");
                // The block is wrapped as a read stream but not cleared, so later RETRs send the
                // same bytes until SetDataBlock changes it.
                downloadStream = new MemoryInputStream(dataBlock);
            }

            if (downloadStream != null)
            {
                // Setting transferFile here is what makes ProcessCommand refuse further commands
                // until CompleteTransfer runs.
                dataConnection.SetSendStream(downloadStream);
                downloadStream = null;
                transferFile = path;
                dataConnection.QueueData(null);
                DictionaryUtil.Y(syncRoot);
                return 2;
            }

            // With no stream at all, the after-event decides the result: a non-zero code gives 1,
            // otherwise 0 and the caller sends 226.
            server.RaiseFileSize(this.GetSessionKey(), path, dataConnection == null ? 0L : dataConnection.GetRestartOffset(), false, localPath, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                dataConnection.Destroy();
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Returns 1 on failure with error[0] set, or 2 once a receive stream is attached to the
        /// data connection. The data connection is destroyed on every failure path.
        /// </summary>
        public int UploadFile(string path, bool append, bool unique, string[] error, string[] uniqueName)
        {
            string targetName = path;
            int[] codes = new int[1];
            // When IsHidden() is false, code 209 is preset. It is passed into the before-event,
            // whose handlers see it, and the upload stops if it is still non-zero afterwards.
            if (!userAccount.IsHidden())
            {
                codes[0] = 209;
                error[0] = "No permission to upload file \"" + path + "\" for user \"" + userAccount.GetName() + "\"";
            }

            string[] localPath = new string[]
            {
                ""
            };
            if (uploadStream == null && GetRootPath().Length > 0)
            {
                try
                {
                    TempFile localFile = GetLocalFile(path);
                    if (localFile != null)
                    {
                        localPath[0] = localFile.Pb();
                    }
                }
                catch (System.Exception)
                {
                }
            }

            uploadStream = null;
            // The before-event receives the APPE and STOU flags derived from lastCommand, the
            // restart offset and the local path array.
            server.RaiseFileUpload(this.GetSessionKey(), path, dataConnection == null ? 0L : dataConnection.GetRestartOffset(), StringUtil2.Gd(lastCommand, "APPE"), StringUtil2.Gd(lastCommand, "STOU"), true, localPath, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                dataConnection.Destroy();
                return 1;
            }

            if (uploadStream == null && !StringUtil2.TQ(localPath[0]))
            {
                localTransferPath = localPath[0];
                TempFile file = new TempFile(localPath[0]);
                // These checks run only when the target already exists: STOU picks a new name, and
                // other commands need server.AcceptLoop() to be true.
                if (file.PM())
                {
                    if (unique)
                    {
                        try
                        {
                            string sourcePath = file.Pb();
                            string[] extension = new string[1];
                            string[] suffix = new string[1];
                            // The reported path is changed only when it ends with the returned
                            // extension. For example, "/in/report.txt" with extension ".txt" and
                            // suffix "_1" becomes "/in/report_1.txt", and that name is used in
                            // later logs and by transferFile.
                            file = ListFormatter.CreateUniqueFile(sourcePath, extension, suffix);
                            if (path.EndsWith(extension[0], System.StringComparison.Ordinal))
                            {
                                path = StringUtil2.o(path, 0, path.Length - extension[0].Length) + suffix[0] + extension[0];
                            }

                            if (uniqueName != null)
                            {
                                uniqueName[0] = path;
                            }

                            targetName = path;
                        }
                        catch (System.IO.IOException ex)
                        {
                            codes[0] = 206;
                            error[0] = "Failed to get unique file name: " + EdiException.J(ex);
                            dataConnection.Destroy();
                            return 1;
                        }
                    }
                    else if (!server.AcceptLoop())
                    {
                        codes[0] = 205;
                        error[0] = "The file \"" + path + "\" already exists and Overwrite is false.";
                        dataConnection.Destroy();
                        return 1;
                    }
                }

                try
                {
                    string localFilePath = file.Pb();
                    // With a positive REST offset, the local file stream is positioned at that
                    // offset. The append flag is used only when there is no offset.
                    if (dataConnection.GetRestartOffset() > 0L)
                    {
                        uploadStream = new LocalFileStream(localFilePath, true);
                        ((LocalFileStream)uploadStream).SetPosition(dataConnection.GetRestartOffset());
                        LogInfo("Restart transferring file from " + dataConnection.GetRestartOffset() + ".");
                    }
                    else
                    {
                        uploadStream = new BufferedStream(new FileByteStream(localFilePath, append));
                    }

                    LogInfo("Uploaded client file to server at \"" + targetName + "\"(" + localFilePath + ")");
                }
                catch (System.IO.IOException ex)
                {
                    codes[0] = 203;
                    error[0] = "Failed to create output file stream: " + EdiException.J(ex);
                    dataConnection.Destroy();
                    return 1;
                }
            }
            else if (uploadStream != null)
            {
                LogInfo("Uploaded client file to server at \"" + targetName + "\"(OutputStream)");
            }

            if (uploadStream == null)
            {
                LogInfo("Uploaded client file to server at \"" + targetName + "\"(FileData)");
                // With no local path, uploaded data goes to an in-memory buffer owned by this
                // session.
                uploadStream = new MemoryBufferStream(this, append);
            }

            // As in DownloadFile, setting transferFile blocks other commands. ResumeSending is
            // called before the wait on syncRoot.
            if (uploadStream != null)
            {
                dataConnection.SetReceiveStream(uploadStream);
                uploadStream = null;
                transferFile = targetName;
                dataConnection.ResumeSending();
                DictionaryUtil.Y(syncRoot);
                return 2;
            }

            codes[0] = 206;
            error[0] = "The home directory is empty and an output stream is not specified.";
            dataConnection.Destroy();
            return 1;
        }

        /// <summary>
        /// Returns true only if the before-event, the local delete (when there is a root) and the
        /// after-event all leave the code at zero.
        /// </summary>
        public bool DeleteFile(string path, string[] error)
        {
            int[] codes = new int[1];
            // When IsSystem() is false, 209 is preset and handed to the before-event, which may
            // clear it.
            if (!userAccount.IsSystem())
            {
                codes[0] = 209;
                error[0] = "No permission to delete file \"" + path + "\" for user \"" + userAccount.GetName() + "\"";
            }

            server.RaiseFolderAccess(this.GetSessionKey(), path, true, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            if (GetRootPath().Length > 0)
            {
                TempFile file = GetLocalFile(path);
                if (file.PM())
                {
                    if (!file.M())
                    {
                        codes[0] = 207;
                        error[0] = "The file \"" + path + "\" cannot be deleted.";
                    }
                    else
                    {
                        LogInfo("Deleted file \"" + path + "\" successfully");
                    }
                }
                else
                {
                    codes[0] = 207;
                    error[0] = "The file \"" + path + "\" does not exist.";
                }
            }

            // A local failure code such as 207 is passed into the after-event, so a handler there
            // can still clear it.
            server.RaiseFolderAccess(this.GetSessionKey(), path, false, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same two-phase pattern as DeleteFile, with RaiseFileDelete as the event. The
        /// preset 209 depends on IsArchived().
        /// </summary>
        public bool RenameFile(string oldPath, string newPath, string[] error)
        {
            int[] codes = new int[1];
            if (!userAccount.IsArchived())
            {
                codes[0] = 209;
                error[0] = "No permission to rename \"" + oldPath + "\" to \"" + newPath + "\" for user \"" + userAccount.GetName() + "\"";
            }

            server.RaiseFileDelete(this.GetSessionKey(), oldPath, newPath, true, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            if (GetRootPath().Length > 0)
            {
                TempFile source = GetLocalFile(oldPath);
                // source.Pt() is passed as GetLocalFile's isDirectory flag, so when it is true the
                // target lookup skips ClearSessions.
                TempFile target = this.GetLocalFile(newPath, source.Pt());
                if (!source.C(target))
                {
                    codes[0] = 208;
                    error[0] = "Failed to rename file \"" + oldPath + "\" to \"" + newPath + "\"";
                }
                else
                {
                    try
                    {
                        LogInfo("Renamed file \"" + oldPath + "\" to \"" + newPath + "\" successfully");
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }

            server.RaiseFileDelete(this.GetSessionKey(), oldPath, newPath, false, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles SIZE and MDTM: a before-event, a local lookup only when needed, then an
        /// after-event. For any other command, no event runs and result[0] stays as given.
        /// </summary>
        public bool GetFileInfo(string path, string command, string[] result, string[] error)
        {
            int[] codes = new int[1];
            if (command.Equals("SIZE"))
            {
                server.RaiseFileCopy(this.GetSessionKey(), path, true, result, codes, error);
            }
            else if (command.Equals("MDTM"))
            {
                server.RaiseFileMove(this.GetSessionKey(), path, true, result, codes, error);
            }

            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            // A result supplied by the before-event is used as is, and neither the local lookup
            // nor the after-event runs.
            if (result[0].Length > 0)
            {
                return true;
            }

            if (GetRootPath().Length > 0)
            {
                TempFile file = GetLocalFile(path);
                // A missing local file sets 303. The after-event still runs and can clear that
                // code.
                if (!file.w())
                {
                    codes[0] = 303;
                    error[0] = "The file \"" + path + "\" does not exist.";
                }
                else if (command.Equals("SIZE"))
                {
                    result[0] = file.a() + "";
                }
                else if (command.Equals("MDTM"))
                {
                    DateFormatter formatter = new DateFormatter(file.E());
                    result[0] = formatter.a("");
                }
            }

            if (command.Equals("SIZE"))
            {
                server.RaiseFileCopy(this.GetSessionKey(), path, false, result, codes, error);
            }
            else if (command.Equals("MDTM"))
            {
                server.RaiseFileMove(this.GetSessionKey(), path, false, result, codes, error);
            }

            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The listing text comes, in order of priority, from entries added to listingEntries, from
        /// text the before-event puts in listing[0], or from the local directory. The after-event
        /// can then replace it with its own entries. serverPort is passed to the listing builders.
        /// </summary>
        public bool ListDirectory(string command, string path, string[] listing, string[] error)
        {
            LogInfo("List directory \"" + path + "\"");
            int serverPort = server == null ? -1 : server.GetBoundPort();
            int[] codes = new int[1];
            string[] localPath = new string[]
            {
                ""
            };
            if (GetRootPath().Length > 0)
            {
                localPath[0] = ListFormatter.ResolvePath(GetRootPath(), this.GetUserRoot(), path);
            }

            listingEntries = new ObjectList3();
            server.RaiseTransfer(this.GetSessionKey(), path, command, true, localPath, listing, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                listingEntries = null;
                return false;
            }

            if (listingEntries.Count > 0)
            {
                listing[0] = ListFormatter.BuildListing(command, path, NewLine, userAccount, listingEntries, serverPort, this);
                listingEntries = null;
            }

            // If the before-event produced any text, the local listing and the after-event are
            // skipped.
            if (listing[0].Length > 0)
            {
                return true;
            }

            if (!StringUtil2.TQ(localPath[0]))
            {
                ListFormatter.WriteListing(localPath[0], path, command, NewLine, listing, userAccount, serverPort, codes, error);
            }

            listingEntries = new ObjectList3();
            server.RaiseTransfer(this.GetSessionKey(), path, command, false, localPath, listing, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                listingEntries = null;
                return false;
            }

            if (listingEntries.Count > 0)
            {
                listing[0] = ListFormatter.BuildListing(command, path, NewLine, userAccount, listingEntries, serverPort, this);
                listingEntries = null;
            }

            return true;
        }

        /// <summary>
        /// Changes currentDirectory after the before-event and the root check. The after-event runs
        /// once the directory has already been changed, so a failure there gives 450 while the new
        /// directory stays in place.
        /// </summary>
        public bool ChangeDirectory(string currentPath, string newPath, string[] error)
        {
            int[] codes = new int[1];
            server.RaiseDirectoryEntry(this.GetSessionKey(), currentPath, newPath, true, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            // With a local root, the target must pass ListFormatter.IsPathUnder. That failure sets
            // 203 and returns without calling OnError.
            if (GetRootPath().Length > 0 && !ListFormatter.IsPathUnder(GetRootPath(), this.GetUserRoot(), newPath))
            {
                codes[0] = 203;
                error[0] = "Directory \"" + newPath + "\" does not exist.";
                return false;
            }

            SetCurrentDirectory(newPath);
            server.RaiseDirectoryEntry(this.GetSessionKey(), currentPath, newPath, false, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same two-phase pattern with RaiseFileAccess. The preset 209 depends on
        /// IsWritable(), and local errors report the resolved local path rather than the client
        /// path.
        /// </summary>
        public bool RemoveDirectory(string path, string[] error)
        {
            LogInfo("Remove directory \"" + path + "\"");
            int[] codes = new int[1];
            if (!userAccount.IsWritable())
            {
                codes[0] = 209;
                error[0] = "No permission to remove directory \"" + path + "\" for user \"" + userAccount.GetName() + "\"";
            }

            server.RaiseFileAccess(this.GetSessionKey(), path, true, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            if (GetRootPath().Length > 0)
            {
                string localPath = ListFormatter.ResolvePath(GetRootPath(), this.GetUserRoot(), path);
                TempFile directory = new TempFile(localPath);
                if (directory.Pt())
                {
                    if (!directory.M())
                    {
                        codes[0] = 207;
                        error[0] = "The directory \"" + localPath + "\" cannot be deleted.";
                    }
                }
                else
                {
                    codes[0] = 207;
                    error[0] = "The directory \"" + localPath + "\" does not exist.";
                }
            }

            server.RaiseFileAccess(this.GetSessionKey(), path, false, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same two-phase pattern with RaiseFileInfo and a preset 209 that depends on
        /// IsReadable(). If directory.Pt() is true, Pj() is not called and no failure is recorded.
        /// </summary>
        public bool CreateDirectory(string path, string[] error)
        {
            LogInfo("Create directory \"" + path + "\"");
            int[] codes = new int[1];
            if (!userAccount.IsReadable())
            {
                codes[0] = 209;
                error[0] = "No permission to create directory \"" + path + "\" for user \"" + userAccount.GetName() + "\"";
            }

            server.RaiseFileInfo(this.GetSessionKey(), path, true, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            if (GetRootPath().Length > 0)
            {
                string localPath = ListFormatter.ResolvePath(GetRootPath(), this.GetUserRoot(), path);
                TempFile directory = new TempFile(localPath);
                if (!directory.Pt() && !directory.Pj())
                {
                    codes[0] = 208;
                    error[0] = "Failed to create directory \"" + localPath + "\".";
                }
            }

            server.RaiseFileInfo(this.GetSessionKey(), path, false, codes, error);
            if (codes[0] != 0)
            {
                OnError(codes[0], error[0]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Without a local root it always returns true, and the time is applied nowhere. With a
        /// root, ListFormatter.SetLastWriteTime decides the result and fills error.
        /// </summary>
        public bool CheckPathAccess(string path, string modifiedTime, string[] error)
        {
            if (GetRootPath().Length > 0 && !ListFormatter.SetLastWriteTime(ListFormatter.ResolvePath(GetRootPath(), this.GetUserRoot(), path), modifiedTime, error))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Info messages are raised only at log level 1 or higher.
        /// </summary>
        public void LogInfo(string message)
        {
            if (GetLogLevel() >= 1)
            {
                server.RaiseLogEntry(this.GetSessionKey(), 1, message, "Info");
            }
        }

        /// <summary>
        /// Every failure code reported in this class reaches the server log through this method,
        /// keyed by session.
        /// </summary>
        public override void OnError(int code, string message)
        {
            server.OnLog(this.GetSessionKey(), code, message);
        }

        /// <summary>
        /// clz becomes 1 when LP() is 1, or when LP() is 0 and the server's cI() is not 21; in
        /// every other case it becomes 3.
        /// </summary>
        internal override void ResolveTlsMode()
        {
            if (LP() == 1 || LP() == 0 && ((ChannelBase)server).cI() != 21)
            {
                clz = 1;
                return;
            }

            clz = 3;
        }
    }
}
