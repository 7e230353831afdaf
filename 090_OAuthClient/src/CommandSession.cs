/*
 * Runs one command through a session and forwards its output, error text and failures to an
 * OutputSink when one was given. The sink comes from the constructor's source or a later Attach,
 * and Detach clears it. Execute holds the gwt lock while it calls vO until sQ() is true, gets gdm
 * from JN("session") and sends an "exec" request carrying the command. When Q is positive it then
 * blocks in WaitForExit until gdo is set. HandleRequest answers "CommandHasExited" and
 * "CloseStdIn" itself, using the same wait and state.
 */
namespace OAuthClient
{
    internal sealed class CommandSession : SessionBase3
    {
        /// <summary>
        /// Null when no OutputSink was supplied; every callback below checks it and does nothing in
        /// that case.
        /// </summary>
        private OutputSink sink;

        public CommandSession(object source, object eventSource) : base(source, eventSource)
        {
            // Any other source type leaves sink null but is still passed to the base constructor.
            if (source is OutputSink)
            {
                sink = (OutputSink)source;
            }
            ((SessionBase)this).g(true);
            ((SessionBase)this).H(true);

            n = false;
            gdk = false;
        }

        /// <summary>
        /// Sets n back to false after the base reset, the same value the constructor gives it.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            n = false;
        }

        public override void Attach(object eventSource)
        {
            // A non-OutputSink source keeps the previous sink rather than clearing it.
            if (eventSource is OutputSink)
            {
                sink = (OutputSink)eventSource;
            }
            base.Attach(eventSource);
        }

        public override void Detach()
        {
            // Cleared before base.Detach, so callbacks arriving afterwards reach no sink.
            sink = null;
            base.Detach();
        }

        protected internal override string HandleRequest(SettingReader request)
        {
            // Returns gdo as text, and empty text for "CloseStdIn"; any other request name goes to
            // the base.
            if (request.a("CommandHasExited"))
            {
                return gdo.ToString() ?? "";
            }
            else if (request.a("CloseStdIn"))
            {
                try
                {
                    WaitForExit();
                }
                finally
                {
                    // Runs in finally, so vX is still called when WaitForExit throws, and the
                    // exception still propagates.
                    vX();
                }
            }
            else
            {
                return base.HandleRequest(request);
            }
            return "";
        }

        public override void Execute(string command)
        {
            lock (gwt)
            {
                // Only when this is true does the finally block call Km(false).
                bool openedHere = (!this.sQ() && ((SessionBase)this).Q > 0);

                // A null or empty command does nothing beyond taking the lock.
                if ((command != null) && (command.Length > 0))
                {
                    try
                    {
                        this.i();

                        // Ordinal check, so j() is appended at most once: a command already ending
                        // with it is kept unchanged.
                        if (!(command.EndsWith(j(), System.StringComparison.Ordinal)))
                        {
                            command += j();
                        }

                        this.K = command;

                        if (!this.sQ())
                        {
                            Km(true);
                        }

                        // This loop has no timeout; it only ends once sQ() returns true.
                        while (!this.sQ())
                        {
                            this.vO();
                        }
                        if (((SessionBase)this).Q == 0)
                        {
                            this.vX();
                        }

                        gdm = this.JN("session");

                        // The constructor sets gdk to false, so E is skipped unless gdk is changed
                        // later.
                        if (gdk)
                        {
                            this.E(gdm, r, gdp, x, gdq, StringUtil.bY(base.d));
                        }
                        this.H(gdm, "exec", this.K);
                        base.H();

                        if (!StringUtil.al(B))
                        {
                            q(B);
                        }

                        gdm.lv();
                        // With Q at zero, Execute returns right after lv() without waiting for
                        // gdo.
                        if (((SessionBase)this).Q > 0)
                        {
                            this.WaitForExit();
                        }

                        return;
                    }
                    catch (System.Exception ex)
                    {
                        string message = "Error executing command: " + CryptoException.H(ex);
                        // Code 301 keeps the original message without the prefix; either way the
                        // error is passed to Ky wrapped with code 1033.
                        if ((ex is CryptoException) && ((CryptoException)ex).H() == 301)
                        {
                            message = CryptoException.H(ex);
                        }

                        Ky(new CryptoException(ex, 1033, message));
                    }
                    finally
                    {
                        // Finally also runs after the successful return.
                        if (openedHere)
                        {
                            Km(false);
                        }
                        if (((SessionBase)this).Q > 0)
                        {
                            this.vX();
                        }
                        ((ConfigBase)this).P();
                    }
                }
            }
        }

        /// <summary>
        /// Calls vO until gdo is set, and throws code 1001 if sQ() turns false first. It then calls
        /// lI on gdm, reporting any CryptoException through OnFailure instead of throwing, and
        /// always clears gdm.
        /// </summary>
        private void WaitForExit()
        {
            lock (gwt)
            {
                while (!gdo)
                {
                    this.vO();
                    // Checked before sQ(), so an exit and a disconnect seen in the same vO step
                    // count as an exit.
                    if (gdo)
                    {
                        break;
                    }
                    if (!this.sQ())
                    {
                        gdm = null;
                        string message = "Command execution failed: server disconnected before the process exited.";
                        throw new CryptoException(1001, message);
                    }
                }

                try
                {
                    if (gdm != null)
                    {
                        gdm.lI();
                    }
                }
                catch (CryptoException ex)
                {
                    this.OnFailure(ex.H(), ex.g());
                }
                finally
                {
                    gdm = null;
                }
            }
        }

        /// <summary>
        /// Each data and text callback forwards to its own sink method.
        /// </summary>
        public override void OnStdOut(int code, string text) { if (sink != null) { sink.Rd(code, text); } }
        public override void OnStdErr(int code, string text) { if (sink != null) { sink.RO(code, text); } }

        public override void OnFailure(int code, string text)
        {
            if (sink != null)
            {
                sink.Rz(code, text);
            }
        }

        public override void OnStdOutData(byte[] data)
        {
            if (sink != null)
            {
                sink.Iw(data);
            }
        }

        public override void OnStdErrData(byte[] data)
        {
            if (sink != null)
            {
                sink.IJ(data);
            }
        }
    }
}
