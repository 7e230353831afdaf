/*
 * Base class for SSH session channels. It stores the command, pty and terminal settings, the stdin
 * sources and exit information, and turns incoming channel traffic into owner events. OnData
 * passes stdout on, OnExtendedData passes type-1 data on as stderr, and OnRequest records exit
 * details and answers keepalive requests. OnClose sets the finished flag that subclasses poll.
 * Reset clears per-run state but keeps pty and terminal settings, while CopyFrom copies
 * configuration from another SessionChannel.
 */
using System;

namespace ODataProvider
{
    internal class SessionChannel : ChannelBase
    {
        private bool agentForwarding;

        private bool finished;

        private int exitStatus;

        /// <summary>
        /// Running count of stdin-file bytes sent during the current run; Reset and the start of a
        /// file transfer set it back to 0.
        /// </summary>
        protected internal long BytesSent;

        /// <summary>
        /// Defaults are a vt100 pty of 80 columns by 24 rows with no terminal modes.
        /// </summary>
        private bool usePty = true;

        private string terminalType = "vt100";

        private int terminalWidth = 80;

        private int terminalHeight = 24;

        private byte[] terminalModes = EmptyBytes.Value;

        private string command = "";

        /// <summary>
        /// Appended to commands by SetCommand and to prompt responses in ShellChannel.
        /// </summary>
        private string lineTerminator = EmptyBytes.LineEnd;

        private string exitSignal = "";

        protected internal string StdInFile = "";

        protected internal ByteSink StandardInput;

        public SessionChannel(string n) : base(n)
        {
        }

        /// <summary>
        /// usePty, the terminal settings, agent forwarding and exitSignal are left unchanged;
        /// subclasses that need defaults restore them themselves.
        /// </summary>
        public override void Reset()
        {
            finished = false;
            exitStatus = 0;
            BytesSent = 0L;
            Phase = 0;
            command = "";
            lineTerminator = EmptyBytes.LineEnd;
            StdInFile = "";
            StandardInput = null;
        }

        /// <summary>
        /// n must be a SessionChannel or the casts throw. StandardInput and the terminalModes array
        /// are shared by reference, not copied. finished, exitStatus, BytesSent and Phase are not
        /// copied.
        /// </summary>
        public override void CopyFrom(ChannelBase n)
        {
            command = ((SessionChannel)n).command;
            lineTerminator = ((SessionChannel)n).lineTerminator;
            StdInFile = ((SessionChannel)n).StdInFile;
            StandardInput = ((SessionChannel)n).StandardInput;
            usePty = ((SessionChannel)n).usePty;
            terminalType = ((SessionChannel)n).terminalType;
            terminalWidth = ((SessionChannel)n).terminalWidth;
            terminalHeight = ((SessionChannel)n).terminalHeight;
            agentForwarding = ((SessionChannel)n).agentForwarding;
            terminalModes = ((SessionChannel)n).terminalModes;
        }

        public void SetFinished(bool n)
        {
            finished = n;
        }

        public void SetLineTerminator(string n)
        {
            lineTerminator = n;
        }

        public void SetStdInFile(string n)
        {
            StdInFile = n;
        }

        public void SetUsePty(bool n)
        {
            usePty = n;
        }

        public void SetTerminalType(string n)
        {
            terminalType = n;
        }

        public void SetTerminalWidth(int n)
        {
            terminalWidth = n;
        }

        /// <summary>
        /// Stores the terminal height, which GetState returns.
        /// </summary>
        public void SetState(int n)
        {
            terminalHeight = n;
        }

        public void SetAgentForwarding(bool n)
        {
            agentForwarding = n;
        }

        public void SetTerminalModes(byte[] n)
        {
            terminalModes = n;
        }

        public bool IsFinished()
        {
            return finished;
        }

        public int GetExitStatus()
        {
            return exitStatus;
        }

        public string GetCommand()
        {
            return command;
        }

        public string GetLineTerminator()
        {
            return lineTerminator;
        }

        public string GetStdInFile()
        {
            return StdInFile;
        }

        public bool UsesPty()
        {
            return usePty;
        }

        public string GetTerminalType()
        {
            return terminalType;
        }

        public int GetTerminalWidth()
        {
            return terminalWidth;
        }

        public int GetState()
        {
            return terminalHeight;
        }

        public bool IsAgentForwarding()
        {
            return agentForwarding;
        }

        public byte[] GetTerminalModes()
        {
            return terminalModes;
        }

        public void SetCommand(string n)
        {
            // Appends the current terminator unless it is already there. For example, with
            // terminator "\n", "ls" becomes "ls\n" and "ls\n" is unchanged. A null or empty
            // command is stored as given. SetLineTerminator must run first to affect this.
            if (!StringHelper.IsNullOrEmpty(n) && !n.EndsWith(lineTerminator, StringComparison.Ordinal))
            {
                n += lineTerminator;
            }
            command = n;
        }

        public virtual void ReceiveStderr(byte[] n)
        {
            // With no Owner attached, received data is dropped.
            if (Owner != null)
            {
                Owner.FireStderr(ChannelId, this, n);
            }
        }

        public virtual void ReceiveData(byte[] n)
        {
            if (Owner != null)
            {
                Owner.FireStdout(ChannelId, this, n);
            }
        }

        public override void OnClose()
        {
            // Callers polling IsFinished see the close once this flag is set; pending requests are
            // then cleared and the channel is released.
            finished = true;
            CollectionHelper.Clear(Requests);
            ReleaseChannel();
        }

        public override void OnData(AmqpBuffer n)
        {
            ReceiveData(n.ReadBytes());
        }

        public override void OnExtendedData(AmqpBuffer n)
        {
            // The SSH extended-data type comes first, and type 1 is stderr. Any other type is
            // reported as error 304 and its payload is left unread.
            int num = n.ReadInt();
            if (num == 1)
            {
                ReceiveStderr(n.ReadBytes());
                return;
            }
            Owner.FireError(ChannelId, 304, "Unexpected channel extended data type: " + num + ".");
        }

        public override void OnRequest(string n, AmqpBuffer p, bool[] q)
        {
            if (n.Equals("exit-status"))
            {
                exitStatus = p.ReadInt();
            }
            else if (n.Equals("exit-signal"))
            {
                // The exit-signal payload is read in order: the signal name is skipped, the
                // core-dump flag is read and discarded, the error message is kept as exitSignal,
                // and the language tag is skipped.
                p.SkipString();
                p.ReadBoolean();
                exitSignal = p.ReadString("UTF-8");
                p.SkipString();
            }
            else if (Owner.HandlesKeepAlive() && n.Equals("keepalive@openssh.com"))
            {
                q[0] = false;
                return;
            }
            q[0] = true;
        }
    }
}
