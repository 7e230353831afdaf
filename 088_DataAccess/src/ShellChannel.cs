using System;

namespace DataAccess
{
    /// <summary>
    /// Class to manage shell session
    /// </summary>
    internal sealed class ShellChannel : SessionChannel
    {
        /// <summary>
        /// The filter applied to incoming data
        /// </summary>
        private EscapeSequenceFilter dataFilter = null;
        /// <summary>
        /// An empty pattern or response means that prompt check is switched off. ContainsPrompt
        /// never matches an empty prompt.
        /// </summary>
        private byte[] promptOne = ByteConstants.f;
        private byte[] responseOne = ByteConstants.f;
        private byte[] promptTwo = ByteConstants.f;
        private byte[] responseTwo = ByteConstants.f;
        private byte[] completionPattern = ByteConstants.f;
        private string completionRegex = "";
        /// <summary>
        /// Output accumulates here across packets, so a prompt split over two packets can still be
        /// matched.
        /// </summary>
        private ByteBuilder matcher = new ByteBuilder();
        /// <summary>
        /// Initialise session
        /// </summary>
        /// <param name="name">The session name</param>
        public ShellChannel(string name) : base(name)
        {
        }

        /// <summary>
        /// Set command prompt for continuation for std in text input
        /// </summary>
        /// <param name="value">the value to set</param>
        public void SetPatternOne(byte[] value)
        {
            promptOne = value;
        }
        /// <summary>
        /// Set command prompt for ready for std in text input
        /// </summary>
        /// <param name="value">The value to set</param>
        public void SetResponseOne(byte[] value)
        {
            responseOne = value;
        }

        /// <summary>
        /// Set command prompt for shell
        /// </summary>
        /// <param name="value">The value to set</param>
        public void SetPatternTwo(byte[] value)
        {
            promptTwo = value;
        }
        /// <summary>
        /// Set command prompt for terminal password input
        /// </summary>
        /// <param name="value">The value to set</param>
        public void ProcessDelimited(byte[] value)
        {
            responseTwo = value;
        }
        /// <summary>
        /// Set command prompt for availability of std in
        /// </summary>
        /// <param name="value">The value to set</param>
        public void SetCompletionPattern(byte[] value)
        {
            completionPattern = value;
        }
        /// <summary>
        /// Set the command to execute after shell channel is opened
        /// </summary>
        /// <param name="value">the value to set</param>
        public void SetCompletionRegex(string value)
        {
            completionRegex = value;
        }

        /// <summary>
        /// Get command prompt for continuation for std in text input
        /// </summary>
        /// <returns></returns>
        public byte[] GetDelimiter()
        {
            return promptOne;
        }
        /// <summary>
        /// Get command prompt as ready for std in text input
        /// </summary>
        /// <returns></returns>
        public byte[] GetResponseOne()
        {
            return responseOne;
        }
        /// <summary>
        /// Get command prompt for shell
        /// </summary>
        /// <returns></returns>
        public byte[] GetTerminalHeight()
        {
            return promptTwo;
        }
        /// <summary>
        /// Returns command prompt as password input
        /// </summary>
        /// <returns></returns>
        public byte[] GetResponseTwo()
        {
            return responseTwo;
        }
        /// <summary>
        /// Returns command prompt as availability of std in
        /// </summary>
        /// <returns></returns>
        public byte[] GetRequiredLength()
        {
            return completionPattern;
        }
        /// <summary>
        /// Returns the quit command after shell channel is opened
        /// </summary>
        /// <returns></returns>
        public string GetCompletionRegex()
        {
            return completionRegex;
        }
        public ByteBuilder GetMatcher()
        {
            return matcher;
        }
        /// <summary>
        /// Set the filter applied to incoming data
        /// </summary>
        /// <param name="value">The filter to use</param>
        public void SetDataTransformer(EscapeSequenceFilter value) {
            dataFilter = value;
        }
        /// <summary>
        /// Returns the filter applied to incoming data
        /// </summary>
        /// <returns></returns>
        public EscapeSequenceFilter GetBufferedBytes() {
            return dataFilter;
        }

        /// <summary>
        /// Clear this channel impl properties
        /// </summary>
        public override void OnStart()
        {
            // Terminal settings go back to shell defaults before base.OnStart, because the base
            // reset leaves them untouched.
            SetWantPty(true);
            SetTerminalType("vt100");
            SetTerminalWidth(80);
            DecreaseRemoteWindow(24); 
            SetPtyFlag(false);
            SetTerminalModes(ByteConstants.f);
            // for shell channel impl
            promptOne = ByteConstants.f;
            responseOne = ByteConstants.f;
            promptTwo = ByteConstants.f;
            responseTwo = ByteConstants.f;
            completionPattern = ByteConstants.f;
            completionRegex = "";

            // Clears leftover output so the previous session's prompts cannot match.
            matcher.x();
            base.OnStart();
        }

        /// <summary>
        /// Open a new shell channel to server
        /// </summary>
        /// <param name="channel">The request parameter</param>
        public override void Open(MultiplexedChannel channel)

        {
            base.Open(channel);
            // The terminal request must go out before the shell request for the shell to start
            // with a terminal.
            if (GetExitCode())
            {
                // request a buffered (vs raw) text mode terminal to a remote shell
                channel.x(this, this.GetBufferedCount(), GetReadThreshold(), base.GetTerminalHeight(), GetPtyFlag(), StringUtil2.xh(this.GetTerminalModes()));
            } 
            channel.Y(this, "shell", null);

            // check whether to wait for server command prompt or read remote stdout/stderr stream till eof 
            if (completionPattern.Length > 0 || (completionRegex != null && completionRegex.Length > 0)) {
                while (!HasBufferedData()) {
                    gyp.uA();
                }
            }
            // The initial prompt set complete, so the flag, the matcher and the state are reset.
            // Otherwise the first command would look finished before it was sent.
            SetComplete(false);
            GetMatcher().x();
            this.exitCode = 0;
        }

        /// <summary>
        /// Set up session properties
        /// </summary>
        /// <param name="other">The session to copy from</param>
        public override void OnAttached(SessionChannelBase other) {
            // The matcher and filter are shared with the other channel, so both accumulate into
            // one buffer.
            promptOne = ((ShellChannel)other).promptOne;
            responseOne = ((ShellChannel)other).responseOne;
            promptTwo = ((ShellChannel)other).promptTwo;
            responseTwo = ((ShellChannel)other).responseTwo;
            completionPattern = ((ShellChannel)other).completionPattern;
            completionRegex = ((ShellChannel)other).completionRegex;
            matcher = ((ShellChannel)other).matcher;
            dataFilter = ((ShellChannel)other).dataFilter;
            base.OnAttached(other);
        }

        /// <summary>
        /// Read remote stdout/stderr stream till eof
        /// </summary>
        public override void OnClosed()
        {
            // Only an active channel runs a pending command on close.
            if (isActive) {
                GetLineTerminator();
            }
        }
        /// <summary>
        /// Issue a shell command and wait till received command prompt
        /// </summary>
        /// <returns>Std out response after command execution</returns>
        public string GetLineTerminator() {
            // State machine with three states: 0 sends the command, 2 waits for the completion
            // prompt, and 3 reports the result and returns to 0. An active channel makes one pass
            // per call, while an inactive one loops here until state 3.
            do {

                try {

                    switch (this.exitCode)
                    {
                        case 0:
                            if (!StringUtil2.TQ(GetPendingWindow()))
                            {
                                if (isActive)
                                {
                                    // An active channel gets a fresh id for each command, so
                                    // results from different commands stay apart.
                                    this.subsystemName = gyp.NextChannelId();
                                }
                                lastError = null;
                                byte[] command = StringUtil2.xu(GetPendingWindow());
                                SendDataChunk(command, 0, command.Length);
                                this.exitCode = 2;
                            }
                            break;
                        case 2:
                            // Without a completion pattern or regex there is nothing to wait for,
                            // so the command counts as done once it has been sent.
                            if (completionPattern.Length > 0 || (completionRegex != null && completionRegex.Length > 0) ) {
                                do
                                {
                                    // wait a bit for response to be ready
                                    gyp.uA();
                                } while (!isActive && !HasBufferedData());

                                // An active channel may leave this wait without completion. It
                                // then stays in state 2 and checks again on the next call.
                                if (HasBufferedData())
                                {
                                    this.exitCode = 3;
                                }
                            } else {
                                this.exitCode = 3;
                            }
                            break;
                        case 3:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    if (ex is EdiException) {
                        lastError = (EdiException)ex;
                    } else {
                        lastError = new EdiException(ex);
                    }

                    gyp.ReportStatus(this.subsystemName, lastError.n(), lastError.q());
                    this.exitCode = 3;
                }

                if (this.exitCode == 3) {
                    if (isActive)
                    {
                        int code = lastError != null ? lastError.n() : 0;
                        string message = lastError != null ? lastError.q() : "";
                        gyp.ReportFileResult(this.subsystemName, code, message, this.GetExitStatus());
                        // The command is cleared so the next pass in state 0 does not send it
                        // again.
                        SetCommandLine("");
                    }
                    this.exitCode = 0;
                    break;
                }
            } while (!isActive);

            // Only the inactive, blocking mode rethrows. An active channel gets errors through
            // ReportStatus and ReportFileResult instead.
            if (!isActive && lastError != null)
            {
                throw lastError;
            }

            return this.subsystemName;
        }

        /// <summary>
        /// Method called when server sends std out data 
        /// </summary>
        /// <param name="data">The data received</param>
        public override void ProcessExtendedData(byte[] data) {
            if (gyp != null)
            {
                gyp.ReportStreamData(this.subsystemName, this, data);
            }
        }

        /// <summary>
        /// Method called when server sends std err data 
        /// </summary>
        /// <param name="data">The data received</param>
        public override void ProcessData(byte[] data) {
            // Data is reported first and matched afterwards, so the owner sees prompt text before
            // any automatic answer is sent.
            base.ProcessData(data);

            // work with shell channel command prompt 
            if (completionPattern.Length > 0 || (completionRegex != null && completionRegex.Length > 0)) {
                matcher.C(data);
                // Order of precedence: promptOne, then promptTwo, then completion. An answer is
                // sent whenever a prompt appears, and on that chunk completion is not evaluated.
                if (this.ContainsPrompt(matcher.g(), promptOne)) {
                    SendData(this.AppendLineTerminator(responseOne));
                } else if (this.ContainsPrompt(matcher.g(), promptTwo)) {
                    SendData(this.AppendLineTerminator(responseTwo));
                }
                else {
                    // The flag is recomputed for every chunk, so later output without the prompt
                    // can clear it again.
                    SetComplete(this.ContainsPrompt(matcher.g(), completionPattern) || this.MatchesQuitCommand(matcher.g(), completionRegex));
                }
                matcher.g(data);
            }
		}
		/// <summary>
		/// Method to handle SSH channel data packet received from server
		/// </summary>
		/// <param name="packet">The packet data buffer</param>
		public override void OnPacketReceived(PacketBuffer3 packet) {
            byte[] data = packet.ReadBlock();
            // The filter runs before matching, so prompts are compared against filtered bytes.
            if (dataFilter != null)
            {
                data = dataFilter.Filter(data);
            }
			ProcessData(data);
		}

		/// <summary>
		/// Method to handle SSH channel extended data packet received from server
		/// </summary>
		/// <param name="packet">The packet data buffer</param>
		public override void OnMessage(PacketBuffer3 packet) {
            int dataType = packet.ReadInt32();
            if (dataType == 1) {
                // process extended std out data stream
                byte[] data = packet.ReadBlock();
                if (dataFilter != null)
                {
                    data = dataFilter.Filter(data);
                }
                this.ProcessExtendedData(data);
            } else {
                // unknown server extended data stream type, execute callback to ignore it
                gyp.ReportStatus(this.subsystemName, 304, "Unexpected channel extended data type: "+ dataType + ".");
            }
		}

		/// <summary>
		/// Give a text input to remote shell
		/// </summary>
		/// <param name="input">The text input</param>
		/// <returns></returns>
		private byte[] AppendLineTerminator(byte[] input)
        {
			string text = StringUtil2.xh(input);
			
			// Adds the base line terminator only when it is missing. For example, a response "y"
			// becomes "y" plus the terminator, so the remote side receives a complete line.
			if (!text.EndsWith(base.GetLineTerminator(), StringComparison.Ordinal)) {
				text += base.GetLineTerminator();
			}									
			
			return StringUtil2.xu(text);
		}
		/// <summary>
		/// Check whether the input line contains prompt
		/// </summary>
		/// <param name="line">The input line</param>
		/// <param name="prompt">The prompt to check</param>
		/// <returns></returns>
		private bool ContainsPrompt(byte[] line, byte[] prompt)
        {
			if (prompt.Length == 0) {
				return false;
			}
			
			// If there is no match, the check is retried with trailing spaces (byte 32) removed.
			// For example, a 6-byte "pass>" plus one space is retried as 5 bytes.
			bool found = ByteBuilder.n(line, prompt); 
			if (!found) {
				int length;
				for(length=line.Length; length > 0 && line[length-1] == 32; length--) {
					;// do nothing
				}
				// The retry happens only if something was trimmed. A line made only of spaces
				// gives length 0 and is not retried.
				if (length > 0 && length < line.Length) {
					byte[] trimmed = new byte[length];
					ArrayUtil.C(line, 0, trimmed, 0, length);
					found = ByteBuilder.n(trimmed, prompt);
				}
			}
			return found;
		}
		/// <summary>
		/// Check whether the input line contains quit command
		/// </summary>
		/// <param name="line">The input line</param>
		/// <param name="command">The quit command string</param>
		/// <returns></returns>
		private bool MatchesQuitCommand(byte[] line, string command)
        {
			if ( command != null && command.Length > 0) {
				// The regex is rebuilt on every call and run against the decoded text of the whole
				// buffered output.
				PatternMatcher pattern = new PatternMatcher(command, 2);
				return pattern.HasMatch(StringUtil2.xh(line));
			}
			return false;
		}
	}
}
