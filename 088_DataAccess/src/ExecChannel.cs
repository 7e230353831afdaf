/*
 * Runs one remote command over an exec channel. Open may first request a pseudo-terminal, then
 * starts the command. GetLineTerminator drives a state machine kept in exitCode: it streams
 * standard input and an optional input file to the remote process, then closes the channel. When
 * isActive is set, each call advances one step and returns; otherwise it loops to the end and
 * throws any stored error. OnIdle marks the channel complete, which releases the wait in
 * GetReadThreshold, and when isActive it reports the result.
 */
using System;
using System.IO;

namespace DataAccess
{
    /// <summary>
    /// Class to manage exec session
    /// </summary>
    internal sealed class ExecChannel : SessionChannel
    {
        // For exec channel
        private FileReadStream2 stdInFile = null;

        /// <summary>
        /// Initialise session
        /// </summary>
        /// <param name="name">The session name</param>
        public ExecChannel(string name) : base(name)
        {
            // Exec channels default to no pseudo-terminal, unlike the base default of true.
            SetWantPty(false);
        }

        /// <summary>
        /// Clear this channel impl properties
        /// </summary>
        public override void OnStart()
        {
            // The base OnStart does not reset wantPty, so it is cleared here before the base
            // resets the command, input and counters.
            SetWantPty(false);
            base.OnStart();
        }

        /// <summary>
        /// Open a new exec channel to server
        /// </summary>
        /// <param name="channel">The request parameter</param>
        public override void Open(MultiplexedChannel channel)

        {
            base.Open(channel);
            // GetExitCode returns the wantPty flag. The terminal width is read through
            // base.GetReadThreshold because this class's own GetReadThreshold is a blocking wait
            // that hides the base getter.
            if (GetExitCode())
            {
                // request a buffered (vs raw) text mode terminal to a remote shell
                channel.x(this, this.GetBufferedCount(), base.GetReadThreshold(), this.GetTerminalHeight(), GetPtyFlag(), StringUtil2.xh(this.GetTerminalModes()));
            }
            // GetPendingWindow returns the command line, which SetCommandLine has already ended
            // with the line terminator.
            channel.Y(this, "exec", GetPendingWindow());
            // Clearing the completion flag and returning to state 0 lets a reused channel run a
            // new command.
            SetComplete(false);
            this.exitCode = 0;

        }

        /// <summary>
        /// Set up session properties
        /// </summary>
        /// <param name="other">The session to copy from</param>
        public override void OnAttached(SessionChannelBase other) {
            base.OnAttached(other);
        }

        /// <summary>
        /// Read remote stdout/stderr stream till eof
        /// </summary>
        public override void OnClosed()
        {
            if (isActive && this.exitCode != 0)
            {
                GetLineTerminator();
            }
        }

        /// <summary>
        /// Execute a command and read remote stdout/stderr stream till eof 
        /// </summary>
        /// <returns>Std out/err response after command execution</returns>
        public string GetLineTerminator() {
            // With isActive set, the loop runs once, so each call performs one state step; without
            // it, the loop repeats until state 3 closes the channel.
            do
            {

                try
                {
                    // An error stored by an earlier step is rethrown once the state machine has
                    // left state 0, so the handler below reports it and jumps to state 3.
                    if (this.exitCode != 0 && lastError != null)
                    {
                        throw lastError;
                    }

                    switch (this.exitCode)
                    {
                        // State 0 clears the previous error and, when isActive, takes a new id
                        // that is later returned and used in every report.
                        case 0:
                            lastError = null;

                            if (isActive)
                            {
                                this.subsystemName = gyp.NextChannelId();
                            }

                            this.exitCode = 1;
                            break;
                        case 1:
                        case 2:
                            // Stream input and opening the input file happen only once, in state
                            // 1. State 2 only continues sending file chunks.
                            if (this.exitCode == 1)
                            {
                                // execute command
                                // send std input (if any) 
                                if (StdInStream != null)
                                {
                                    try
                                    {
                                        int count = 0;
                                        byte[] buffer = new byte[16384];
                                        // Each pass sends at most one 16384-byte chunk and breaks,
                                        // staying in state 1. The stream is polled again until a
                                        // read returns no bytes.
                                        if ((count = StdInStream.NQ(buffer, 0, buffer.Length)) > 0)
                                        {
                                            SendDataChunk(buffer, 0, count);
                                            break;
                                        }
                                    }
                                    catch (System.IO.IOException ioEx)
                                    {
                                        throw new EdiException(305, "Could not send std in to executing command: "+ EdiException.J(ioEx) );
                                    }
                                }

                                // get std input from file if this exec(x, y, z) is used
                                if (!StringUtil2.TQ(GetStdInFilePath()))
                                {
                                    try
                                    {
                                        // The file is opened here and read in later passes.
                                        // BytesSent restarts at zero for the progress messages.
                                        stdInFile = new FileReadStream2(GetStdInFilePath());
                                        gyp.Ut("[StdInFile] Start sending \"" + StdInFilePath + "\".");
                                        BytesSent = 0;
                                    }
                                    catch (Exception openEx)
                                    {
                                        throw new EdiException(305, "An I/O exception has occurred: "+ EdiException.J(openEx) );
                                    }
                                }

                                // Moving to state 2 keeps the stream and file setup from repeating
                                // while the file chunks go out.
                                this.exitCode = 2;
                            }

                            if (stdInFile != null)
                            {
                                try
                                {
                                    int readCount = 0;
                                    byte[] fileBuffer = new byte[16384];
									// For a 40000-byte file, successive passes send 16384, 16384
									// and 7232 bytes, logging totals of 16384, 32768 and 40000.
									// The next read returns nothing, so the finish message is
									// logged.
									if ((readCount = stdInFile.NQ(fileBuffer, 0, fileBuffer.Length)) > 0)
                                    {
                                        SendDataChunk(fileBuffer, 0, readCount);
										BytesSent = BytesSent + readCount;
                                        gyp.Ut("[StdInFile] "+ BytesSent+ " bytes sent for \""+ StdInFilePath+ "\".");
                                        break;
                                    }
                                    gyp.Ut("[StdInFile] Finish sending \""+ StdInFilePath +"\".");
                                }
                                catch (IOException readEx)
                                {
                                    throw new EdiException(305, "An I/O exception has occurred: "+ EdiException.J(readEx) );
                                }

                                try
                                {
                                    // The file is closed only after a read has returned no data.
                                    stdInFile.uZ(); // close file
                                }
                                catch (Exception)
                                {
                                    // ignore any cleanup errors
                                }
                                stdInFile = null;
                            }

                            //  input may only be set once
                            StdInFilePath = "";
							
                            // The input path was cleared just above, so a later run does not send
                            // the same file again.
                            this.exitCode = 3;
                            break;
                        case 3:
                            break;
                    }

                }
                catch (Exception ex)
                {
                    try
                    {
                        // Closes any open input file before the error is recorded. Failures while
                        // closing are ignored.
                        stdInFile.uZ(); // close file
                    }
                    catch (Exception)
                    {
                        // ignore any cleanup errors
                    }
                    stdInFile = null;
                    // Other exceptions are wrapped, so lastError is always an EdiException with a
                    // code and a message.
                    if (ex is EdiException)
                    {
                        lastError = (EdiException)ex;
                    }
                    else {
                        lastError = new EdiException(ex);
                    }

                    gyp.ReportStatus(this.subsystemName, lastError.n(), lastError.q());
                    // Any failure skips the remaining input and goes straight to closing.
                    this.exitCode = 3;
                }

                // State 3 sends the channel close. When the session's uj() is positive, it waits
                // for completion and sends EOF. The state then returns to 0 and the loop ends in
                // either mode.
                if (this.exitCode == 3) {
                    SendClose();

                    // close and drain the incoming data from remote
                    if (this.GetSession() != null && GetSession().uj() > 0)
                    {
                        GetReadThreshold();
                    }
                    this.exitCode = 0;
                    break;
                }
            } while (!isActive);

            // Without isActive, the error is thrown to the caller after the channel has closed.
            // With isActive, the caller has only the ReportStatus callback.
            if (!isActive && lastError != null)
            {
                throw lastError;
            }

            return this.subsystemName;

        }

        public void GetReadThreshold() {
			// HasBufferedData returns the completion flag that OnIdle sets. gyp.uA() is called
			// repeatedly until that flag is set.
			while (!HasBufferedData()) {
				gyp.uA();
                if (HasBufferedData()) {
                    break;
                }
				// If gyp.Wd() is false before completion, the wait stops with error 1001 instead
				// of looping forever.
				if (!gyp.Wd()){
					throw new EdiException(1001, "Command execution failed: server disconnected before the process exited.");
                }
            }
            try
            {
                // EOF failures are reported through ReportStatus rather than thrown, so closing
                // still finishes.
                SendEof();
            } catch (EdiException eofEx) {
                gyp.ReportStatus(this.subsystemName, eofEx.n(), eofEx.q());
            }
        }

        /// <summary>
        /// Method to handle SSH channel close message received from server
        /// </summary>
        public override void OnIdle()
        {
            // Setting complete ends the wait loop in GetReadThreshold.
            SetComplete(true);
            if (isActive)
            {
                // The result carries lastError's code and message, or 0 and an empty string, plus
                // the exit status taken from the server's exit-status request.
                int code = lastError != null ? lastError.n() : 0;
                string message = lastError != null ? lastError.q() : "";
                gyp.ReportFileResult(this.subsystemName, code, message, this.GetExitStatus());
            }
            DictionaryUtil.Y(((SessionChannelBase)this).lockObject);
            GetBufferedBytes();
        }
    }
}
