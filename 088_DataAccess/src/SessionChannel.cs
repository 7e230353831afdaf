using System;

namespace DataAccess
{
    /// <summary>
    /// Class to contain session channel impl properties
    /// </summary>
    internal class SessionChannel : SessionChannelBase
    {
        /// <summary>
        /// Terminal request settings. These defaults only take effect when wantPty is true: type
        /// vt100, 80 columns by 24 rows, and ptyEnabled off.
        /// </summary>
        private bool ptyEnabled = false;
        private bool complete = false;
        private int exitStatus;
        protected internal long BytesSent;
        protected internal DataStream StdInStream;
        private bool wantPty = true;
        private string terminalType = "vt100";
        private int terminalWidth = 80;
        private int terminalHeight = 24;
        private byte[] terminalModes = ByteConstants.f;
        private string commandLine = "";
        private string lineTerminator = ByteConstants.X;
        private string exitSignalMessage = "";
        protected internal string StdInFilePath = "";

        /// <summary>
        /// Initialise channel impl 
        /// </summary>
        /// <param name="name">The session name</param>
        public SessionChannel(string name) : base(name)
        {
        }

        /// <summary>
        /// Clear this channel impl properties
        /// </summary>
        public override void OnStart()
        {
            // Resets only per-run state. Terminal settings survive a restart here, so subclasses
            // that want them back at defaults must reset them before calling this.
            complete = false;
            exitStatus = 0;
            BytesSent = 0;
            this.exitCode = 0;
            commandLine = "";
            lineTerminator = ByteConstants.X;
            StdInFilePath = "";
            StdInStream = null;
        }

        /// <summary>
        /// Set up channel impl properties
        /// </summary>
        /// <param name="other">The channel impl to copy from</param>
        public override void OnAttached(SessionChannelBase other)
        {
            // Settings are shared by reference, not copied: the same StdInStream and terminalModes
            // array serve both channels. The cast throws if other is not a SessionChannel.
            commandLine = ((SessionChannel)other).commandLine;
            lineTerminator = ((SessionChannel)other).lineTerminator;
            StdInFilePath = ((SessionChannel)other).StdInFilePath;
            StdInStream = ((SessionChannel)other).StdInStream;
            wantPty = ((SessionChannel)other).wantPty;
            terminalType = ((SessionChannel)other).terminalType;
            terminalWidth = ((SessionChannel)other).terminalWidth;
            terminalHeight = ((SessionChannel)other).terminalHeight;
            ptyEnabled = ((SessionChannel)other).ptyEnabled;
            terminalModes = ((SessionChannel)other).terminalModes;
        }

        /// <summary>
        /// Set whether the channel is complete
        /// </summary>
        /// <param name="value">the property to set</param>
        public void SetComplete(bool value)
        {
            complete = value;
        }

        /// <summary>
        /// Set end of line for text output
        /// </summary>
        /// <param name="value">the value to set</param>
        public void SetLineTerminator(string value)
        {
            lineTerminator = value;
        }

        /// <summary>
        /// Set std in file path
        /// </summary>
        /// <param name="value">the path to the file to sent as std in</param>
        public void SetStdInFilePath(string value)
        {
            StdInFilePath = value;
        }

        /// <summary>
        /// Set whether to request a terminal
        /// </summary>
        /// <param name="value">The value to set</param>
        public void SetWantPty(bool value)
        {
            wantPty = value;
        }

        /// <summary>
        /// Set std out terminal emulation
        /// </summary>
        /// <param name="value">The terminal emulation to set</param>
        public void SetTerminalType(string value)
        {
            terminalType = value;
        }

        /// <summary>
        /// Set std out terminal width
        /// </summary>
        /// <param name="value">The value to set</param>
        public void SetTerminalWidth(int value)
        {
            terminalWidth = value;
        }

        /// <summary>
        /// Set std out terminal height 
        /// </summary>
        /// <param name="value">The value to set</param>
        public void DecreaseRemoteWindow(int value)
        {
            // Despite its name, this only stores the terminal height in rows.
            terminalHeight = value;
        }

        /// <summary>
        /// Set pty support
        /// </summary>
        /// <param name="value">To enable pty or not</param>
        public void SetPtyFlag(bool value)
        {
            ptyEnabled = value;
        }

        /// <summary>
        /// Set pty terminal mode 
        /// </summary>
        /// <param name="value">The terminal nodes to set</param>
        public void SetTerminalModes(byte[] value)
        {
            terminalModes = value;
        }

        /// <summary>
        /// Returns whether the channel is complete
        /// </summary>
        /// <returns></returns>
        public bool HasBufferedData()
        {
            // Reports the complete flag, which is set by OnIdle or by prompt matching in
            // subclasses.
            return complete;
        }

        /// <summary>
        /// Returns exit status of a remote command
        /// </summary>
        /// <returns></returns>
        public int GetExitStatus()
        {
            return exitStatus;
        }

        /// <summary>
        /// Returns start of line for text input 
        /// </summary>
        /// <returns></returns>
        public string GetPendingWindow()
        {
            return commandLine;
        }

        /// <summary>
        /// Returns end of line for text output
        /// </summary>
        /// <returns></returns>
        public string GetLineTerminator()
        {
            return lineTerminator;
        }

        /// <summary>
        /// Returns std in file path
        /// </summary>
        /// <returns></returns>
        public string GetStdInFilePath()
        {
            return StdInFilePath;
        }

        /// <summary>
        /// Returns whether to request a terminal
        /// </summary>
        /// <returns></returns>
        public bool GetExitCode()
        {
            // Reports wantPty, which decides whether Open requests a terminal.
            return wantPty;
        }

        /// <summary>
        /// Returns std out server terminal emulation
        /// </summary>
        /// <returns></returns>
        public string GetBufferedCount()
        {
            // Reports the terminal type string sent in the terminal request.
            return terminalType;
        }

        /// <summary>
        /// Returns std out server terminal width
        /// </summary>
        /// <returns></returns>
        public int GetReadThreshold()
        {
            // Reports the terminal width in columns.
            return terminalWidth;
        }

        /// <summary>
        /// Returns std out server terminal height 
        /// </summary>
        /// <returns></returns>
        public int GetTerminalHeight()
        {
            return terminalHeight;
        }

        /// <summary>
        /// Returns whether pty is enabled
        /// </summary>
        /// <returns></returns>
        public bool GetPtyFlag()
        {
            return ptyEnabled;
        }

        /// <summary>
        /// Returns pty support terminal mode 
        /// </summary>
        /// <returns></returns>
        public byte[] GetTerminalModes() {
            return terminalModes;
        }

        /// <summary>
        /// Set start of line for text input 
        /// </summary>
        /// <param name="value">The value to set</param>
        public void SetCommandLine(string value)
        {
            // The terminator is appended when the command is stored, so set the line terminator
            // first. For example, "ls" becomes "ls" plus the terminator, while an
            // already-terminated value is kept as is. An empty value is stored unchanged, and Open
            // and the run loops treat that as no command.
            if (!StringUtil2.TQ(value) && !value.EndsWith(lineTerminator, StringComparison.Ordinal)) {
                value += lineTerminator;
            }
            commandLine = value;
        }

        /// <summary>
        /// The std out handler
        /// </summary>
        /// <param name="data">The std out bytes received</param>
        public virtual void ProcessExtendedData(byte[] data) {
            // Data passed here goes to the owner through ReportStreamData.
            if (gyp != null) {
                gyp.ReportStreamData(this.subsystemName, this, data);
            }
        }

        /// <summary>
        /// The std err handler
        /// </summary>
        /// <param name="data">The std err bytes received</param>
        public virtual void ProcessData(byte[] data) {
            // Data passed here goes to the owner through ReportExtendedData. A null owner drops it
            // silently.
            if (gyp != null)
            {
                gyp.ReportExtendedData(this.subsystemName, this, data);
            }
        }

        /// <summary>
        /// Marks the channel as complete
        /// </summary>
        public override void OnIdle()
        {
            // The flag is set before lockObject is signalled, so a woken waiter already sees the
            // channel as complete.
            complete = true;
            DictionaryUtil.Y(((SessionChannelBase)this).lockObject);
            GetBufferedBytes();
        }

        /// <summary>
        /// Method to handle SSH channel data packet received from server
        /// </summary>
        /// <param name="packet">The packet data buffer</param>
        public override void OnPacketReceived(PacketBuffer3 packet)
        {
            byte[] data = packet.ReadBlock();
            ProcessData(data);
        }

        /// <summary>
        /// Method to handle SSH channel extended data packet received from server
        /// </summary>
        /// <param name="packet">The packet data buffer</param>
        public override void OnMessage(PacketBuffer3 packet) {
            // Only extended type 1 is forwarded. Every other type is reported with status 304 and
            // discarded. Unlike the data handlers, this path does not check gyp for null.
            int dataType = packet.ReadInt32();
            if (dataType == 1)
            {
                // process extended std out data stream
                byte[] data = packet.ReadBlock();
                this.ProcessExtendedData(data);
            }
            else
            {
                // unknown server extended data stream type, execute callback to ignore it
                gyp.ReportStatus(this.subsystemName, 304, "Unexpected channel extended data type: "+ dataType + ".");
            }
        }

        /// <summary>
        /// Method to handle SSH channel request from server
        /// </summary>
        /// <param name="requestType">The request type</param>
        /// <param name="packet">The packet data buffer</param>
        /// <param name="result">Sets to false to fail this request, sets to true to continue this request </param>
        public override void OnRequest(string requestType, PacketBuffer3 packet, bool[] result) {
            if (requestType.Equals("exit-status")) {
                // Keeps the remote process exit code so that GetExitStatus and the final result
                // report can return it.
                exitStatus = packet.ReadInt32();
            }
            else if (requestType.Equals("exit-signal")) {
                // An exit-signal carries a signal name, a core-dumped flag, a message and a
                // language tag, read in that order. Only the message is kept, but all four must be
                // consumed.
                packet.ReadString();
                packet.ReadBool();
                exitSignalMessage = packet.ReadEncodedString("UTF-8");
                packet.ReadString();
            }
            else if (gyp.Xb() && requestType.Equals("keepalive@openssh.com"))
            {
                result[0] = false;
                return;
            }
            result[0] = true;
        }

    }
}
