/*
 * Runs one remote command over an SSH session channel, with no pseudo-terminal unless one is
 * turned on. Start can request a pty, then sends an "exec" request carrying the command.
 * ProcessOutput then moves through phases: 0 sets up, 1 forwards StandardInput, 2 streams the
 * stdin file, and 3 sends EOF and may wait for the channel to close. In blocking mode it loops
 * until phase 3 ends and then rethrows any stored error. In non-blocking mode each call, including
 * those made through Flush, runs one pass and reports errors through the owner's events. OnClose
 * marks the run finished and, in non-blocking mode, fires the command-complete event.
 */
using System;

namespace ODataProvider
{
    internal sealed class ExecChannel : SessionChannel
    {
        /// <summary>
        /// Reader over StdInFile while phase 2 streams it; null at other times, and closed and
        /// cleared when the file runs out or an error occurs.
        /// </summary>
        private FileReadStream stdInStream;

        public ExecChannel(string n) : base(n)
        {
            // Exec channels start without a pty, while the base class defaults usePty to true.
            SetUsePty(false);
        }

        public override void Reset()
        {
            // SessionChannel.Reset does not touch usePty, so without this line a pty setting from
            // an earlier run would carry over.
            SetUsePty(false);
            base.Reset();
        }

        public override void Start(SshConnection n)
        {
            base.Start(n);
            // The pty request must go out before "exec" so the terminal exists when the command
            // starts; GetState supplies the terminal height.
            if (UsesPty())
            {
                n.RequestPty(this, GetTerminalType(), GetTerminalWidth(), GetState(), IsAgentForwarding(), StringHelper.FromBytes(GetTerminalModes()));
            }
            // SetCommand has already appended the line terminator to this command.
            n.SendChannelRequest(this, "exec", GetCommand());
            // Clearing finished makes WaitForExit wait for this run's close, and Phase 0 makes the
            // next ProcessOutput call begin with setup.
            SetFinished(false);
            Phase = 0;
        }

        public override void CopyFrom(ChannelBase n)
        {
            base.CopyFrom(n);
        }

        public override void Flush()
        {
            // Only non-blocking channels are pumped here, and only once ProcessOutput has left
            // phase 0; when a run finishes the phase drops back to 0 and Flush stops doing work.
            if (IsNonBlocking && Phase != 0)
            {
                ProcessOutput();
            }
        }

        public string ProcessOutput()
        {
            do
            {
                try
                {
                    // An error stored by an earlier non-blocking pass is thrown into the catch
                    // below, which closes the file, reports the error and jumps to phase 3.
                    if (Phase != 0 && LastError != null)
                    {
                        throw LastError;
                    }
                    switch (Phase)
                    {
                        case 0:
                            LastError = null;
                            if (IsNonBlocking)
                            {
                                // A non-blocking run gets a fresh id from the owner; it is
                                // returned to the caller and tags the later events for this run.
                                ChannelId = Owner.NextChannelId();
                            }
                            Phase = 1;
                            break;
                        case 1:
                        case 2:
                        {
                            var sent = false;
                            // Phase 1 reads at most 16384 bytes from StandardInput on each pass,
                            // and the phase stays 1 while reads keep returning data.
                            if (Phase == 1)
                            {
                                if (StandardInput != null)
                                {
                                    try
                                    {
                                        var num2 = 0;
                                        var array2 = new byte[16384];
                                        if ((num2 = StandardInput.Read(array2, 0, array2.Length)) > 0)
                                        {
                                            Send(array2, 0, num2);
                                            sent = true;
                                        }
                                    }
                                    catch (System.IO.IOException ex2)
                                    {
                                        throw new ProtocolException(305, "Could not send std in to executing command: " + ProtocolException.Describe(ex2));
                                    }
                                }
                                // When StandardInput is absent or returns nothing, the stdin file
                                // is opened if one is set, BytesSent is reset, and the phase moves
                                // to 2. Because "sent" is still false, the file-reading code below
                                // runs in the same pass.
                                if (!sent)
                                {
                                    if (!StringHelper.IsNullOrEmpty(GetStdInFile()))
                                    {
                                        try
                                        {
                                            stdInStream = new FileReadStream(GetStdInFile());
                                            Owner.Log("[StdInFile] Start sending \"" + StdInFile + "\".");
                                            BytesSent = 0L;
                                        }
                                        catch (Exception ex3)
                                        {
                                            throw new ProtocolException(305, "An I/O exception has occurred: " + ProtocolException.Describe(ex3));
                                        }
                                    }
                                    Phase = 2;
                                }
                            }
                            // Phase 2 sends one chunk of up to 16384 bytes per pass and logs the
                            // running total. For example, if each read fills the buffer, a
                            // 40000-byte file goes out as 16384, 16384 and 7232 bytes, and a
                            // fourth read returning 0 ends it.
                            if (!sent)
                            {
                                if (stdInStream != null)
                                {
                                    try
                                    {
                                        var array = new byte[16384];
                                        var num = stdInStream.Read(array, 0, array.Length);
                                        if (num > 0)
                                        {
                                            Send(array, 0, num);
                                            BytesSent += num;
                                            Owner.Log("[StdInFile] " + BytesSent + " bytes sent for \"" + StdInFile + "\".");
                                            sent = true;
                                        }
                                        else
                                        {
                                            Owner.Log("[StdInFile] Finish sending \"" + StdInFile + "\".");
                                        }
                                    }
                                    catch (System.IO.IOException ex)
                                    {
                                        throw new ProtocolException(305, "An I/O exception has occurred: " + ProtocolException.Describe(ex));
                                    }
                                    // At end of file the stream is closed, any error from Close is
                                    // ignored, and the reference is dropped.
                                    if (!sent)
                                    {
                                        try
                                        {
                                            stdInStream.Close();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        stdInStream = null;
                                    }
                                }
                                // With no input left, StdInFile is cleared so a later run does not
                                // send it again, and the phase moves to 3.
                                if (!sent)
                                {
                                    StdInFile = "";
                                    Phase = 3;
                                }
                            }
                            break;
                        }
                    }
                }
                catch (Exception ex4)
                {
                    try
                    {
                        // stdInStream may be null here; any exception from this call is swallowed
                        // so error handling continues.
                        stdInStream.Close();
                    }
                    catch (Exception)
                    {
                    }
                    stdInStream = null;
                    // Other exceptions are wrapped so LastError is always a ProtocolException.
                    // Moving to phase 3 means EOF is still sent after a failure.
                    if (ex4 is ProtocolException)
                    {
                        LastError = (ProtocolException)ex4;
                    }
                    else
                    {
                        LastError = new ProtocolException(ex4);
                    }
                    Owner.FireError(ChannelId, LastError.GetCode(), LastError.GetDescription());
                    Phase = 3;
                }
                // Phase 3 signals end of input with EOF. If the session has a positive timeout,
                // WaitForExit blocks until the channel closes. The phase is reset to 0 and the
                // loop is left in either mode.
                if (Phase == 3)
                {
                    SendEof();
                    if (GetSession() != null && GetSession().GetTimeout() > 0)
                    {
                        WaitForExit();
                    }
                    Phase = 0;
                    break;
                }
            }
            while (!IsNonBlocking);
            // A blocking caller gets the error as an exception; non-blocking callers have already
            // received it through FireError.
            if (!IsNonBlocking && LastError != null)
            {
                throw LastError;
            }
            return ChannelId;
        }

        /// <summary>
        /// Pumps the owner's events until OnClose sets finished, throwing error 1001 if the
        /// connection drops first. It then closes the channel and reports a close failure as an
        /// error event instead of throwing it.
        /// </summary>
        public void WaitForExit()
        {
            while (!IsFinished())
            {
                Owner.DoEvents();
                // Checking again after DoEvents lets a close handled during that pump end the wait
                // before the connection check runs. Without it, a server that closes the channel
                // and then disconnects would raise error 1001.
                if (IsFinished())
                {
                    break;
                }
                if (!Owner.IsConnected())
                {
                    throw new ProtocolException(1001, "Command execution failed: server disconnected before the process exited.");
                }
            }
            try
            {
                CloseChannel();
            }
            catch (ProtocolException ex)
            {
                Owner.FireError(ChannelId, ex.GetCode(), ex.GetDescription());
            }
        }

        public override void OnClose()
        {
            // Setting finished first ends the WaitForExit loop. The completion event carries code
            // 0 and an empty description when no error is stored, plus the exit status taken from
            // the server's exit-status request.
            SetFinished(true);
            if (IsNonBlocking)
            {
                var num = (LastError != null) ? LastError.GetCode() : 0;
                var str = (LastError != null) ? LastError.GetDescription() : "";
                Owner.FireCommandComplete(ChannelId, num, str, GetExitStatus());
            }
            CollectionHelper.Clear(Requests);
            ReleaseChannel();
        }
    }
}
