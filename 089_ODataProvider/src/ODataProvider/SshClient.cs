/*
 * Runs the client side of an SSH-2 session on top of SessionRequest: connecting, key exchange,
 * checking the server host key, user authentication, channel requests, and passing session and
 * channel events to the owner. ConnectAndRun and SetConnectionState(true) call OpenSession, which
 * clears the stored host key, calls base.OpenSession and then AuthenticateUser for
 * "ssh-connection". Key-exchange packets arrive through HandleUserAuthMessage whenever base.q is
 * not 4, and HandleKeyExchangeMessage moves base.q toward 3 as each step is verified. ApplyOption
 * reads and writes settings by name, and ResetOptions restores most of them on construction and on
 * every ResetConnectionState. HandleWaitError, ReconnectIfDue and TryReconnect share the fields
 * retryCount, nextRetryTime, reconnecting and reconnectEnabled, while callbacks reach the owner
 * only through the SshConnectionEvents and SshAuthEvents interfaces it implements.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
namespace ODataProvider
{
    /// <summary>
    /// The connect, disconnect and reconnect paths all lock ((Buffers)this).s, so they run one at a
    /// time against the same session state; the plain getters and setters below take no lock.
    /// </summary>
    internal class SshClient : SessionRequest
    {
        /// <summary>
        /// Comma-separated fingerprints used by VerifyDhKeyExchangeReply to accept a host key,
        /// first in the configured hash and then in SHA256, SHA1 and MD5; an empty string turns
        /// this check off.
        /// </summary>
        string acceptedFingerprints = "";
        /// <summary>
        /// Text form of a CA key, split by ParseSignedSshCert into three space-separated parts;
        /// while non-empty it also places the RSA certificate algorithm first in the host key list
        /// (see SetServerCaKey).
        /// </summary>
        string serverCaKey = "";
        /// <summary>
        /// Client certificate in the same three-part text form; when set and no agent signer is in
        /// use, its first part becomes the signature algorithm and its middle part the public key
        /// for publickey authentication.
        /// </summary>
        string signedSshCert = "";
        string userName = "";
        string password = "";
        /// <summary>
        /// Pattern that TextMatcher.N checks against each lower-cased, trimmed keyboard-interactive
        /// prompt; on a match the stored password is placed in the answer before OnPromptUser is
        /// called.
        /// </summary>
        string passwordPrompt = "";
        /// <summary>
        /// Authentication mode read by AuthenticateUser: 6 selects the custom prompt loop and 5
        /// permits gssapi-with-mic; the default is 2.
        /// </summary>
        int authMode = 2;
        /// <summary>
        /// When true the first userauth request names the "none" method so the reply lists the
        /// server's methods; when false an empty string and a false flag are written in its place.
        /// </summary>
        bool useNone = true;
        /// <summary>
        /// When true every method is marked in AuthenticateUser's tried array after one attempt, so
        /// that method is not picked again within the same authentication.
        /// </summary>
        bool doNotRepeatAuthMethods = true;
        /// <summary>
        /// When set, its xv() identity is compared with the first host key of a session, and the
        /// result of that comparison replaces acceptAnyServerCert as the starting accept decision.
        /// </summary>
        Envelope trustedHostKey = null;
        bool acceptAnyServerCert = false;
        /// <summary>
        /// Host key from the first key exchange after OpenSession clears it; later exchanges in the
        /// same session must present a key whose identity equals this one.
        /// </summary>
        Envelope serverHostKey = null;
        /// <summary>
        /// Non-null only while OnVerifyHostKey runs, so the SSHFingerPrint* options can report the
        /// key under review from inside that callback.
        /// </summary>
        Envelope currentHostKey = null;
        string kerberosRealm = null;
        bool kerberosDelegation = true;
        bool allowRejectedSignature = false;
        int gssapiMechanisms = 0;
        /// <summary>
        /// Zero turns off automatic reconnection in HandleWaitError; any positive value turns it
        /// on, and 2 also lets ConnectAndRun arm reconnection after a failed first connect.
        /// </summary>
        int autoReconnect = 0;
        /// <summary>
        /// Zero or less means unlimited attempts; otherwise ReconnectIfDue stops retrying once
        /// retryCount reaches this value.
        /// </summary>
        int maxRetryCount = 0;
        /// <summary>
        /// Seconds between attempts; ReconnectIfDue multiplies it by 1000 when it schedules
        /// nextRetryTime, so the default 5 adds 5000 to Clock2.Now2().
        /// </summary>
        int retryInterval = 5;
        long nextRetryTime = 0;
        int retryCount = 0;
        /// <summary>
        /// Set after a successful OpenSession; cleared by an explicit disconnect, a cancel from
        /// OnReconnecting, error 301 during a retry, and an exhausted retry limit.
        /// </summary>
        bool reconnectEnabled = false;
        /// <summary>
        /// Re-entry guard: true only while ReconnectIfDue is inside an attempt, so a wait error
        /// raised during that attempt does not start another one.
        /// </summary>
        bool reconnecting = false;
        /// <summary>
        /// Hash name passed to Envelope.Z when the server key is fingerprinted for OnVerifyHostKey
        /// and for matching acceptedFingerprints; ResetOptions leaves it unchanged.
        /// </summary>
        string fingerprintHashAlgorithm = "SHA256";
        /// <summary>
        /// Zero turns Pageant off. Any nonzero value makes AuthenticateUser look up the Pageant
        /// window, 2 forces the Pageant path and makes its failure fatal, and 1 uses Pageant only
        /// when px() is 0 and then skips publickey if it fails.
        /// </summary>
        int pageantAuth = 0;
        bool fallbackKeyboardAuth = false;
        bool waitForServerDisconnect = false;
        bool waitForChannelClose = true;
        /// <summary>
        /// True for the whole disconnect sequence in SetConnectionState(false) and reset in a
        /// finally block, so it is false again even if closing throws.
        /// </summary>
        protected internal bool loggingOff = false;
        bool tryAllAuthMethods = false;
        bool fallbackPasswordAuth = false;

        /// <summary>
        /// gssToken is written into the GSS key-exchange packets; gssServerToken holds the last
        /// token read from the server's GSS replies.
        /// </summary>
        byte[] gssToken = null;
        byte[] gssServerToken = null;

        /// <summary>
        /// Event sinks taken from the owner; either may be null, and every On* forwarder below
        /// checks for null before calling it.
        /// </summary>
        SshAuthEvents authEvents = null;
        SshConnectionEvents connectionEvents = null;

        /// <summary>
        /// Win32 entry points for the Pageant exchange: a named memory mapping carries the request
        /// and reply, and a message to the Pageant window tells it the mapping's name.
        /// </summary>
        [DllImport("Kernel32", SetLastError = false, CharSet= CharSet.Ansi)]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, uint lpAttributes, uint flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);
        
        [DllImport("Kernel32", SetLastError = false)]
        private static extern  IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        [DllImport("Kernel32", SetLastError = false)]
        private static extern int UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("Kernel32", SetLastError = false)]
        private static extern int CloseHandle(IntPtr hObject);

        [DllImport("user32")]
        private static extern IntPtr FindWindow(String ClassName, String WindowName);

        [DllImport("user32")]
        private static extern IntPtr SendMessage(IntPtr hWin, Int32 Msg, IntPtr wPar, ref CopyDataStruct lPar);

        /// <summary>
        /// The owner is tested against both interfaces separately, so one object can receive
        /// connection and authentication callbacks; null is passed to the base as its second
        /// argument, and defaults are applied last.
        /// </summary>
        public SshClient(object owner, object context) : base(owner, null, context)
        {
            if (owner is SshConnectionEvents)
            {
                connectionEvents = (SshConnectionEvents)owner;
            }
            if (owner is SshAuthEvents)
            {
                authEvents = (SshAuthEvents)owner;
            }
            ResetOptions();
        }


        /// <summary>
        /// Restores connection and authentication defaults, passes the client version text to vH
        /// and sets glk to 2048. The fingerprint hash, Pageant, fallback, wait and try-all
        /// settings, glm and the GSS tokens are not touched, so they survive ResetConnectionState.
        /// </summary>
        void ResetOptions()
        {
            trustedHostKey = null;
            acceptAnyServerCert = false;
            acceptedFingerprints = "";
            serverCaKey = "";
            signedSshCert = "";
            userName = "";
            password = "";
            serverHostKey = null;
            passwordPrompt = "";
            authMode = 2;
            useNone = true;
            doNotRepeatAuthMethods = true;
            kerberosRealm = null;
            kerberosDelegation = true;
            allowRejectedSignature = false;
            gssapiMechanisms = 0;
            autoReconnect = 0;
            this.maxRetryCount = 0;
            retryInterval = 5;
            nextRetryTime = 0;
            retryCount = 0;
            reconnectEnabled = false;
            reconnecting = false;
            vH("SSH-2.0-IPWorks SSH Client 2022");
            this.glk = 2048;
        }

        /// <summary>
        /// A sink is replaced only when the new owner implements that interface; a sink of the
        /// other kind keeps its earlier target until ClearCallbackTargets runs.
        /// </summary>
        public override void SetCallbackTargets(object owner)
        {
            if (owner is SshConnectionEvents)
            {
                connectionEvents = (SshConnectionEvents)owner;
            }
            if (owner is SshAuthEvents)
            {
                authEvents = (SshAuthEvents)owner;
            }
            base.SetCallbackTargets(owner);
        }

        public override void ClearCallbackTargets()
        {
            connectionEvents = null;
            authEvents = null;
            base.ClearCallbackTargets();
        }

        /// <summary>
        /// Returns gnp, which AuthenticateUser sets to true only after the whole method loop
        /// succeeds and OnDisconnected sets back to false.
        /// </summary>
        public bool IsUserAuthenticated()
        {
            return gnp;
        }
        public int GetAutoReconnect()
        {
            return autoReconnect;
        }
        public int GetMaxRetryCount()
        {
            return this.maxRetryCount;
        }
        public int GetRetryInterval()
        {
            return retryInterval;
        }
        public bool GetAcceptAnyServerCert()
        {
            return acceptAnyServerCert;
        }
        public int GetAuthMode()
        {
            return authMode;
        }
        public int GetGssapiMechanisms()
        {
            return gssapiMechanisms;
        }
        public string GetServerCaKey()
        {
            return serverCaKey;
        }
        public void SetAutoReconnect(int value)
        {
            autoReconnect = value;
        }
        public void SetAcceptAnyServerCert(bool value)
        {
            acceptAnyServerCert = value;
        }
        public void SetUserName(string value)
        {
            userName = value;
        }

        public void SetPassword(string value)
        {
            password = value;
        }

        /// <summary>
        /// Only mode 5 is checked: it is refused with error 702 when Buffers.N() is false, and
        /// every other value is stored as given.
        /// </summary>
        public void SetAuthMode(int value)
        {
            if (!Buffers.N() && value == 5)
            {
                throw new ProtocolException(702, "GSSAPIWithMic mode is not supported on this operating system.");
            }
            authMode = value;
        }

        public void SetGssapiMechanisms(int value)
        {
            gssapiMechanisms = value;
        }

        public void SetServerCaKey(string value)
        {
            serverCaKey = value;
            string[] algorithms = base.SS();
            ObjectList2 list = new ObjectList2();
            if (!StringHelper.ia(value))
            {
                list.Add("ssh-rsa-cert-v01@openssh.com");
            }
            for (int i = 0; i < algorithms.Length; i++)
            {
                if (!StringHelper.SQ(algorithms[i], "ssh-rsa-cert-v01@openssh.com"))
                {
                    list.Add(algorithms[i]);
                }
            }
            algorithms = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                algorithms[i] = (string)list[i];
            }
            vR(algorithms);
        }

        public void SetFingerprintHashAlgorithm(string value)
        {
            fingerprintHashAlgorithm = value;
        }

        public string GetFingerprintHashAlgorithm()
        {
            return fingerprintHashAlgorithm;
        }

        /// <summary>
        /// Calls the base reset first and then ResetOptions, so user name, password, host-key trust
        /// settings and retry counters are cleared on every connection-state reset.
        /// </summary>
        public override void ResetConnectionState()
        {
            base.ResetConnectionState();
            ResetOptions();
        }

        /// <summary>
        /// Empty hooks for subclasses: OnReconnected follows a successful TryReconnect, and
        /// OnReconnectFailed receives the error code, its text, the 1-based attempt number and the
        /// remaining count computed in TryReconnect.
        /// </summary>
        protected internal virtual void OnReconnected()
        {
        }

        protected internal virtual void OnReconnectFailed(int errorCode, string description, int attempt, int remaining)
        {
        }

        /// <summary>
        /// Makes one reconnect attempt and returns at once if Lr() is already true. remaining is -1
        /// when the limit is unlimited, otherwise the attempts left after this one: with
        /// MaxRetryCount 3 and retryCount 0 it is 3 - 0 - 1 = 2.
        /// </summary>
        protected internal virtual void TryReconnect()
        {
            if (Lr())
            {
                return;
            }
            bool[] cancel = new bool[1];
            int remaining = (GetMaxRetryCount() <= 0) ? (-1) : (GetMaxRetryCount() - retryCount - 1);
            OnReconnecting(base.g(), base.W(), retryCount + 1, remaining, GetMaxRetryCount(), this.GetRetryInterval(), 0, 0, cancel);
            // A cancel from OnReconnecting turns off further reconnection and returns normally, so
            // ReconnectIfDue treats it as a success and resets retryCount.
            if (cancel[0])
            {
                reconnectEnabled = false;
                return;
            }
            lock (((Buffers)this).s)
            {
                try
                {
                    // Success is judged by Lr() after the connect, not by the absence of an
                    // exception; only then is the counter reset and OnReconnected raised.
                    SetConnectionState(true);
                    if (Lr())
                    {
                        retryCount = 0;
                        OnReconnected();
                    }
                    return;
                }
                catch (System.Exception ex)
                {
                    // The error event and OnReconnectFailed fire only while Lr() is false; the
                    // exception is rethrown in all cases so ReconnectIfDue can count the failure.
                    if (!Lr())
                    {
                        RaiseError(ProtocolException.X(ex), ProtocolException.K(ex));
                        this.OnReconnectFailed(ProtocolException.X(ex), ProtocolException.K(ex), retryCount + 1, remaining);
                    }
                    throw new ProtocolException(ex);
                }
            }
        }

        /// <summary>
        /// Runs at most one attempt per call, and only while retries remain (limit zero or less, or
        /// retryCount below it) and the clock has passed nextRetryTime.
        /// </summary>
        protected internal virtual void ReconnectIfDue()
        {
            if (reconnecting)
            {
                return;
            }
            if ((GetMaxRetryCount() <= 0) || (retryCount < GetMaxRetryCount()))
            {
                if (Clock2.Now2() >= nextRetryTime)
                {
                    try
                    {
                        reconnecting = true;
                        TryReconnect();
                        // Reached after TryReconnect returns, which covers a successful reconnect,
                        // Lr() already true and a cancel.
                        retryCount = 0;
                        return;
                    }
                    catch (System.Exception ex)
                    {
                        retryCount++;
                        if (!(ex is ProtocolException))
                        {
                            return;
                        }
                        if (((ProtocolException)ex).m() == 301)
                        {
                            reconnectEnabled = false;
                            retryCount = 0;
                        }
                        return;
                    }
                    finally
                    {
                        // The finally block runs on every path. With MaxRetryCount 2 and
                        // RetryInterval 5, the first failure makes retryCount 1 and schedules now
                        // + 5000; the second makes it 2, reaches the limit, disables reconnection
                        // and raises 1037 unless Lr() is true.
                        if (reconnectEnabled && (GetMaxRetryCount() > 0) && (retryCount >= GetMaxRetryCount()))
                        {
                            reconnectEnabled = false;
                            if (!Lr())
                            {
                                RaiseError(1037, "Reconnection attempts stopped. MaxRetryCount reached.");
                            }
                        }
                        nextRetryTime = Clock2.Now2() + (GetRetryInterval() * 1000);
                        reconnecting = false;
                    }
                }
            }
        }


        /// <summary>
        /// Wraps the base wait handling. When automatic reconnection applies (not already
        /// reconnecting, reconnectEnabled set, AutoReconnect above 0), a base error is reported as
        /// an event, ek() is called and a reconnect is tried instead of throwing. Otherwise the
        /// base error is rethrown as a ProtocolException.
        /// </summary>
        internal override void HandleWaitError(int timeout)
        {
            System.Exception error = null;
            try
            {
                base.HandleWaitError(timeout);
            }
            catch (System.Exception ex)
            {
                error = ex;
            }
            if (!reconnecting && reconnectEnabled && (GetAutoReconnect() > 0))
            {
                if (error != null)
                {
                    RaiseError(ProtocolException.X(error), ProtocolException.K(error));
                    ek();
                }
                // ReconnectIfDue is called here even when the base wait raised no error; it does
                // nothing until nextRetryTime has passed.
                lock (((Buffers)this).s)
                {
                    this.ReconnectIfDue();
                }
            }
            else if (error != null)
            {
                throw new ProtocolException(error);
            }
        }

        /// <summary>
        /// Dispatches on the option name tested with option.pa. When option.pM() is true the
        /// current value is returned as text; otherwise the value is read with pe, pq, pc or ph and
        /// stored, and the method returns an empty string. Names not handled here go to
        /// base.ApplyOption.
        /// </summary>
        protected internal override string ApplyOption(ArgumentReader option)
        {
            if (option.pa("UseNone"))
            {
                if (option.pM())
                {
                    return useNone.ToString() ?? "";
                }
                this.useNone = option.pe();
            }
            else if (option.pa("AcceptAnyServerCert")
                     || option.pa("SSHAcceptAnyServerHostKey"))
            {
                if (option.pM())
                {
                    return GetAcceptAnyServerCert().ToString() ?? "";
                }
                SetAcceptAnyServerCert(option.pe());
            }
            else if (option.pa("SSHAcceptServerHostKeyFingerPrint"))
            {
                if (option.pM())
                {
                    return this.acceptedFingerprints;
                }
                // Stored as given; it is split on commas only when a host key is verified, so a
                // malformed list shows up at connect time and not here.
                this.acceptedFingerprints = option.pq();
            }
            else if (option.pa("SSHAcceptServerCAKey"))
            {
                if (option.pM())
                {
                    return GetServerCaKey();
                }
                // Writes go through SetServerCaKey so the host key algorithm order is rebuilt, not
                // just the field.
                SetServerCaKey(option.pq());
            }
            else if (option.pa("DoNotRepeatAuthMethods"))
            {
                if (option.pM())
                {
                    return doNotRepeatAuthMethods.ToString() ?? "";
                }
                this.doNotRepeatAuthMethods = option.pe();
            }
            else if (option.pa("ClientSSHVersion") || option.pa("ClientSSHVersionString"))
            {
                if (option.pM())
                {
                    return Su();
                }
                vH(option.pq());
            }
            else if ((option.pa("ServerSSHVersion") || option.pa("ServerSSHVersionString")) && option.pM())
            {
                return GetRemoteSshVersion();
            }
            else if (option.pa("KerberosRealm"))
            {
                if (option.pM())
                {
                    return kerberosRealm;
                }
                this.kerberosRealm = option.pc();
            }
            else if (option.pa("KerberosDelegation"))
            {
                if (option.pM())
                {
                    return kerberosDelegation.ToString() ?? "";
                }
                this.kerberosDelegation = option.pe();
            }
            else if (option.pa("GSSAPIMechanisms"))
            {
                if (option.pM())
                {
                    return GetGssapiMechanisms().ToString();
                }
                SetGssapiMechanisms(option.ph());
            }
            else if (option.pa("PreferredDHGroupBits"))
            {
                if (option.pM())
                {
                    return glk.ToString();
                }
                // The numbers for PreferredDHGroupBits and MaxDHGroupBits pass through
                // KexAlgorithms.wS and KexAlgorithms.wm before they are stored in glk and glm,
                // which SendDhGroupKeyExchangeInit later sends.
                this.glk = KexAlgorithms.wS(option.ph());
            }
            else if (option.pa("MaxDHGroupBits"))
            {
                if (option.pM())
                {
                    return this.glm.ToString();
                }
                this.glm = KexAlgorithms.wm(option.ph());
            }
            else if (option.pa("AllowRejectedSignature"))
            {
                if (option.pM())
                {
                    return allowRejectedSignature.ToString() ?? "";
                }
                this.allowRejectedSignature = option.pe();
            }
            else if (option.pa("UpdateTerminalSize") && !option.pM())
            {
                // Write-only. The value must split into exactly four comma-separated parts: the
                // channel given by uu(parts[0]), width, height, and a fourth part where usePixels
                // is y(parts[3], "true") == 0. "3,80,24,false" passes uu("3"), 80 and 24. Any
                // other part count is ignored without an error.
                string[] parts = StringHelper.SS(option.pq(), ",");
                if (parts.Length == 4)
                {
                    ChangeTerminalSize(uu(parts[0]), (int)StringHelper.WX(parts[1]), (int)StringHelper.WX(parts[2]), y(parts[3], "true") == 0);
                }
            }
            else if (option.pa("SignedSSHCert"))
            {
                if (option.pM())
                {
                    return signedSshCert ?? "";
                }
                this.signedSshCert = option.pq();
            }
            else if (option.pa("SSHPubKeyAuthSigAlgorithms"))
            {
                if (option.pM())
                {
                    return base.m();
                }
                // The signature algorithm list is read back through base.m() and written through
                // W, the same list that SelectSignatureAlgorithm reads.
                W(option.pq());
            }
            else if (option.pa("PasswordPrompt"))
            {
                if (option.pM())
                {
                    return passwordPrompt;
                }
                this.passwordPrompt = option.pq();
            }
            else if (option.pa("AutoReconnect"))
            {
                if (option.pM())
                {
                    return autoReconnect.ToString();
                }
                this.autoReconnect = option.ph();
            }
            else if (option.pa("MaxRetryCount"))
            {
                if (option.pM())
                {
                    return this.maxRetryCount.ToString();
                }
                this.maxRetryCount = option.ph();
            }
            else if (option.pa("RetryInterval"))
            {
                if (option.pM())
                {
                    return GetRetryInterval().ToString();
                }
                this.retryInterval = option.ph();
            }
            else if (option.pa("SSHFingerprintHashAlgorithm"))
            {
                if (option.pM())
                {
                    return GetFingerprintHashAlgorithm();
                }
                this.SetFingerprintHashAlgorithm(option.pq());
            }
            else if (option.pa("EnablePageantAuth"))
            {
                if (option.pM())
                {
                    return this.pageantAuth.ToString();
                }
                // Nonzero values are refused with error 702 when Buffers.N() is false; ph() is
                // called twice, once for this check and once for the stored value.
                if (!Buffers.N() && (option.ph() != 0))
                {
                    throw new ProtocolException(702, "EnablePageantAuth is not supported on this operating system.");
                }
                this.pageantAuth = option.ph();
            }
            else if (option.pa("FallbackKeyboardAuth"))
            {
                if (option.pM())
                {
                    return this.fallbackKeyboardAuth.ToString() ?? "";
                }
                this.fallbackKeyboardAuth = option.pe();
            }
            else if (option.pa("FallbackPasswordAuth"))
            {
                if (option.pM())
                {
                    return this.fallbackPasswordAuth.ToString() ?? "";
                }
                this.fallbackPasswordAuth = option.pe();
            }
            else if (option.pa("WaitForServerDisconnect"))
            {
                if (option.pM())
                {
                    return this.waitForServerDisconnect.ToString() ?? "";
                }
                this.waitForServerDisconnect = option.pe();
            }
            else if (option.pa("WaitForChannelClose"))
            {
                if (option.pM())
                {
                    return this.waitForChannelClose.ToString() ?? "";
                }
                this.waitForChannelClose = option.pe();
            }
            else if (option.pa("TryAllAvailableAuthMethods"))
            {
                if (option.pM())
                {
                    return this.tryAllAuthMethods.ToString() ?? "";
                }
                this.tryAllAuthMethods = option.pe();
            }
            else if (option.pa("SSHFingerPrintMD5") && option.pM())
            {
                // A fingerprint is returned only while currentHostKey is set, that is, from inside
                // OnVerifyHostKey; at any other time the branch falls through to the empty-string
                // return.
                if (currentHostKey != null)
                {
                    return currentHostKey.Z("MD5");
                }
            }
            else if (option.pa("SSHFingerPrintSHA1") && option.pM())
            {
                if (currentHostKey != null)
                {
                    return currentHostKey.Z("SHA1");
                }
            }
            else if (option.pa("SSHFingerPrintSHA256") && option.pM())
            {
                if (currentHostKey != null)
                {
                    return currentHostKey.Z("SHA256");
                }
            }
            else if (option.pa("SendExtInfoC"))
            {
                if (option.pM())
                {
                    return this.YL.ToString() ?? "";
                }
                // Reads and writes the inherited YL flag directly.
                this.YL = option.pe();
            }
            else
            {
                return base.ApplyOption(option);
            }
            return "";
        }

        /// <summary>
        /// Sets the host through R and the port through P, then connects under the lock. The
        /// finally block also runs when the connect throws, so with AutoReconnect 2 reconnection is
        /// enabled even after a failed first attempt and HandleWaitError can retry later; es() is
        /// called on both paths.
        /// </summary>
        public virtual void ConnectAndRun(string host, int port)
        {
            lock (((Buffers)this).s)
            {
                try
                {
                    R(host);
                    P(port);
                    SetConnectionState(true);
                }
                finally
                {
                    if (GetAutoReconnect() == 2)
                    {
                        reconnectEnabled = true;
                    }
                    es();
                }
            }
        }

        public override void SetConnectionState(bool connect)
        {
            lock (((Buffers)this).s)
            {
                if (connect)
                {
                    // A second connect while Lr() is true is refused with error 104 and leaves the
                    // existing session as it is.
                    if (Lr())
                    {
                        string message = "Already connected. If you want to reconnect, close the current connection first.";
                        throw new ProtocolException(104, message);
                    }
                    try
                    {
                        OpenSession();
                        // Reconnection is enabled only after OpenSession, including
                        // authentication, has returned without error.
                        reconnectEnabled = true;
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure first closes the base connection. A ProtocolException with
                        // m() equal to 1200 then starts a fresh connect through this same method,
                        // and each further 1200 repeats that. Other ProtocolExceptions are
                        // rethrown wrapped, and non-protocol errors become error 1036 with the
                        // original text appended.
                        base.SetConnectionState(false);
                        if (ex is ProtocolException)
                        {
                            if (connect && (((ProtocolException)ex).m() == 1200))
                            {
                                SetConnectionState(true);
                            }
                            else
                            {
                                throw new ProtocolException(ex);
                            }
                        }
                        else
                        {
                            string message = "SSH connection failed: " + ProtocolException.K(ex);
                            throw new ProtocolException(ex, 1036, message);
                        }
                    }
                }
                else
                {
                    // Disconnecting does nothing unless Lr() is true. Reconnection is turned off
                    // first so that HandleWaitError cannot bring the session back while it is
                    // being closed.
                    if (Lr())
                    {
                        reconnectEnabled = false;
                        loggingOff = true;
                        try
                        {
                            Hashtable channels = SD();
                            IEnumerator keys = CollectionHelper.H(channels);
                            {
                                // Each channel is asked to close through xt(); an error from one
                                // channel is ignored so the rest are still closed.
                                while (keys.MoveNext())
                                {
                                    string key = (string)keys.Current;
                                    try
                                    {
                                        ((SshChannel)CollectionHelper.i(channels, key)).xt();
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                            m(11, "logoff");
                            // waitForClose needs brp as well as one of the wait flags; only then
                            // are d() called before waiting and es() after it.
                            bool waitForClose = brp && (this.waitForChannelClose || this.waitForServerDisconnect);
                            try
                            {
                                if (waitForClose)
                                {
                                    this.d();
                                }
                                if (this.waitForChannelClose)
                                {
                                    // With waitForChannelClose set, ha() is called repeatedly
                                    // until the channel table is empty or Lr() turns false.
                                    while (Lr() && (CollectionHelper.o(channels) > 0))
                                    {
                                        ha();
                                    }
                                }
                            }
                            finally
                            {
                                // The channel table is always cleared. With
                                // waitForServerDisconnect set, the code keeps calling ha() until
                                // Lr() is false instead of closing the base connection itself.
                                channels.Clear();
                                if (this.waitForServerDisconnect)
                                {
                                    while (Lr())
                                    {
                                        ha();
                                    }
                                }
                                else
                                {
                                    base.SetConnectionState(false);
                                }
                                if (waitForClose)
                                {
                                    es();
                                }
                            }
                        }
                        finally
                        {
                            loggingOff = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here. serverHostKey is cleared first so the first key exchange of this
        /// session runs the full acceptance check in VerifyDhKeyExchangeReply rather than the
        /// renegotiation comparison. Authentication follows base.OpenSession, and any exception
        /// reaches SetConnectionState, which closes the base connection.
        /// </summary>
        protected internal override void OpenSession()
        {
            ek();
            serverHostKey = null;
            Ws(Buffers.h);

            Hp(true);
            base.d(true, true);
            base.OpenSession();
            AuthenticateUser("ssh-connection");
            es();
        }

        public virtual void Disconnect()
        {
            SetConnectionState(false);
        }

        /// <summary>
        /// Port 22 is the standard SSH port.
        /// </summary>
        protected internal override void UseDefaultPort()
        {
            Wi(22);
        }

        /// <summary>
        /// Algorithm choice is left entirely to SessionRequest.wm with the client list first.
        /// </summary>
        protected internal override string NegotiateAlgorithm(string[] clientAlgorithms, string[] serverAlgorithms)
        {
            return SessionRequest.wm(clientAlgorithms, serverAlgorithms);
        }

        /// <summary>
        /// These setters store key-exchange values in inherited fields: base.D and gli for numeric
        /// values, gmm and gml for raw bytes. ComputeSharedSecret and the init senders read them.
        /// </summary>
        public override void SetLocalDhKey(DhNumber key)
        {
            base.D = key;
        }
        public override void SetRemoteDhKey(DhNumber key)
        {
            this.gli = key;
        }

        public override void SetLocalPublicKeyBytes(byte[] key)
        {
            this.gmm = key;
        }
        public override void SetRemoteDhKeyBytes(byte[] key)
        {
            this.gml = key;
        }

        /// <summary>
        /// Used instead of ComputeSharedSecret when Buffers.hdr is set. For KexAlgorithms.S(gkx)
        /// the secret comes from the local curve key gmk and the remote bytes gml placed on gmk's
        /// curve (bjj), and a failure is reported through RaiseError with code 1038. Any other
        /// algorithm uses DhCalculator.D over gli, base.D, this.h, glf and glg, and its failure is
        /// thrown as 1038.
        /// </summary>
        void ComputeSharedSecretFallback()
        {
            if (KexAlgorithms.S(gkx))
            {
                byte[] secret = null;
                CurveKey remoteKey = new CurveKey(gmk.bjj, gml);
                try
                {
                    secret = RandomBytes.Iv(gmk, remoteKey);
                }
                catch (System.Exception ex)
                {
                    RaiseError(1038, ProtocolException.K(ex));
                }
                glh = new DhNumber(1, secret);
            }
            else
            {
                try
                {
                    glh = new DhNumber(1, DhCalculator.D(gli, base.D, this.h, glf, glg));
                }
                catch (System.Exception ex)
                {
                    throw new ProtocolException(1038, "Diffie Hellman failed. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Unlike the fallback, the curve path here also covers KexAlgorithms.m(gkx), and the
        /// non-curve path computes gli.R(this.h, glf) in place of DhCalculator.D.
        /// </summary>
        public override void ComputeSharedSecret()
        {
            if (Buffers.hdr)
            {
                this.ComputeSharedSecretFallback();
                return;
            }

            if (KexAlgorithms.S(gkx) || KexAlgorithms.m(gkx))
            {
                byte[] secret = null;
                CurveKey remoteKey = new CurveKey(gmk.bjj, gml);
                try
                {
                    secret = RandomBytes.Iv(gmk, remoteKey);
                }
                catch (System.Exception ex)
                {
                    RaiseError(1038, ProtocolException.K(ex));
                }
                glh = new DhNumber(1, secret);
            }
            else
            {
                glh = this.gli.R(this.h, glf);
            }
        }

        /// <summary>
        /// Store the version strings and the raw key-exchange-init payloads of both sides in
        /// inherited fields (glq, glr, gls, glt); GetRemoteSshVersion returns the server's version,
        /// and ApplyOption reads it for ServerSSHVersion.
        /// </summary>
        public override void SetLocalSshVersion(string version)
        {
            glq = version;
        }
        public override void SetRemoteSshVersion(string version)
        {
            glr = version;
        }
        public override string GetRemoteSshVersion()
        {
            return glr;
        }
        public override void SetClientKexInit(byte[] data)
        {
            gls = data;
        }
        public override void SetServerKexInit(byte[] data)
        {
            glt = data;
        }

        /// <summary>
        /// After the base send, the follow-up packet depends on the algorithm family.
        /// KexAlgorithms.R(gkx) sends the group-exchange request, S(gkx) sends the ECDH init, and
        /// g(gkx) sends one type-30 packet with gssToken and then a public value. Anything else
        /// sends a type-30 packet with SV().H() after Sl().
        /// </summary>
        protected internal override void SendKeyExchangeInit(AmqpBuffer packet)
        {
            base.SendKeyExchangeInit(packet);
            if (KexAlgorithms.R(gkx))
            {
                SendDhGroupKeyExchangeInit();
            }
            else if (KexAlgorithms.S(gkx))
            {
                this.SendEcdhKeyExchangeInit();
            }
            else if (KexAlgorithms.g(gkx))
            {
                byte[] publicKey = Buffers.Empty2;
                // For the GSS family the public value is gmm when KexAlgorithms.m(gkx) holds,
                // after ECDH setup. SendEcdhKeyExchangeInit sends nothing itself when g(gkx) is
                // true, so only the combined packet below goes out.
                if (KexAlgorithms.m(gkx))
                {
                    this.SendEcdhKeyExchangeInit();
                    publicKey = gmm;
                }
                else
                {
                    this.Sl();
                    publicKey = this.SV().H();
                }
                packet = SessionRequest.vo(30);
                packet.SK(gssToken);
                packet.SK(publicKey);
                S(packet, true);
            }
            else
            {
                this.Sl();
                uC("Sending Diffie-Hellman key exchange initialization request.");
                packet = SessionRequest.vo(30);
                packet.SK(SV().H());
                S(packet, true);
            }
        }

        /// <summary>
        /// Writes three values via Sp in this order: 1024, glk and glm, which match the minimum,
        /// preferred and maximum size fields of the SSH group-exchange request. With the default
        /// glk the request reads 1024, 2048, glm.
        /// </summary>
        protected internal void SendDhGroupKeyExchangeInit()
        {
            uC("Sending Diffie-Hellman Group key exchange initialization request.");
            // Only checked when Buffers.hdr is set: a preferred size above 4096 bits is refused
            // with 1034 before anything is sent.
            if (Buffers.hdr && glk > 4096)
            {
                throw new ProtocolException(1034, "The DH key size should less than or equal to 4096 bits.");
            }
            AmqpBuffer packet = SessionRequest.vo(34);
            packet.Sp(1024);
            packet.Sp(glk);
            packet.Sp(glm);
            S(packet, true);
        }

        /// <summary>
        /// Creates an ECDH key through RandomBytes and chooses curve index and exchange hash from
        /// gkx: index 0 with SHA256 for nistp256 or KexAlgorithms.C, 1 with SHA384 for nistp384, 2
        /// with SHA512 for nistp521, and 5 with SHA256 for the curve25519 names or KexAlgorithms.h.
        /// </summary>
        protected internal void SendEcdhKeyExchangeInit()
        {
            uC("Sending ECDH key exchange initialization request.");
            try
            {
                AmqpBuffer packet = SessionRequest.vo(30);
                AsymmetricAlgorithm ecdh = RandomBytes.Nh("ecdh");
                if (gkx.Equals("ecdh-sha2-nistp256") ||
                    gkx.Equals(KexAlgorithms.C))
                {
                    RandomBytes.Ix(ecdh, 0);
                    gln = RandomBytes.NM("SHA256");
                }
                else if (gkx.Equals("ecdh-sha2-nistp384"))
                {
                    RandomBytes.Ix(ecdh, 1);
                    gln = RandomBytes.NM("SHA384");
                }
                else if (gkx.Equals("ecdh-sha2-nistp521"))
                {
                    RandomBytes.Ix(ecdh, 2);
                    gln = RandomBytes.NM("SHA512");
                }
                else if (gkx.Equals("curve25519-sha256")
                    || gkx.Equals("curve25519-sha256@libssh.org")
                    || gkx.Equals(KexAlgorithms.h))
                {
                    RandomBytes.Ix(ecdh, 5);
                    gln = RandomBytes.NM("SHA256");
                }
                gmk = (CurveKey)RandomBytes.IY(ecdh, true);

                // Curve25519 public keys are sent as gmk.v, while NIST curves use gmk.S(false).
                // The value is always stored through SetLocalPublicKeyBytes so the GSS path can
                // reuse it from gmm.
                byte[] publicKey = null;
                if (gkx.Equals("curve25519-sha256") ||
                    gkx.Equals("curve25519-sha256@libssh.org") ||
                    gkx.Equals(KexAlgorithms.h))
                {
                    publicKey = gmk.v;
                }
                else
                {
                    publicKey = gmk.S(false);
                }
                SetLocalPublicKeyBytes(publicKey);
                // For GSS exchanges the packet is built but not sent here; SendKeyExchangeInit
                // sends the combined GSS packet instead.
                if (!KexAlgorithms.g(gkx))
                {
                    packet.SK(publicKey);
                    S(packet, true);
                }
            }
            catch (CryptographicException e)
            {
                throw new ProtocolException(1038, ProtocolException.K(e));
            }
        }

        /// <summary>
        /// Reads two multiprecision values into glf and glg, and takes bits from glf.m(), which the
        /// log message reports as the size of the server's prime. The exchange hash is SHA256 when
        /// gkx equals KexAlgorithms.gpp and SHA1 otherwise.
        /// </summary>
        protected internal void HandleDhGroup(AmqpBuffer packet)
        {
            glf = new DhNumber(1, packet.SS());
            glg = new DhNumber(1, packet.SS());
            int bits = glf.m();
            try
            {
                if (gkx.Equals(KexAlgorithms.gpp))
                {
                    gln = RandomBytes.NM("SHA256");
                }
                else
                {
                    gln = RandomBytes.NM("SHA1");
                }
            }
            catch (CryptographicException e)
            {
                string message = "Cannot set diffie-hellman group: " + ProtocolException.K(e);
                throw new ProtocolException(1034, message);
            }
            // The local random value is bits / 8 bytes from RandomBytes.Nj, so a 2048-bit group
            // gives 256 bytes, handed to vL. The type-32 packet then carries base.D.H(), read
            // after vL has run.
            vL(new DhNumber(1, RandomBytes.Nj(bits / 8)));
            uC("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + bits + " bits.");
            packet = SessionRequest.vo(32);
            packet.SK(base.D.H());
            S(packet, true);
        }

        /// <summary>
        /// Reads the server's reply in its fixed field order: host key blob, remote key-exchange
        /// value, then signature. Each read moves the reply forward, so these reads must stay in
        /// this order.
        /// </summary>
        protected internal void VerifyDhKeyExchangeReply(AmqpBuffer reply)
        {
            uC("Verifying server's Diffie-Hellman key exchange response.");
            byte[] hostKeyBlob = reply.SS();
            vJ(hostKeyBlob);
            byte[] caKey = Buffers.Empty2;
            bool signedKeyValid = false;
            string certSubject = "";
            string certIssuer = "";
            Envelope hostKey;
            // The key is built in one of three ways from the negotiated name base.V. RSA
            // certificates go through ValidateSignedHostKey and keep its CA key and validity
            // result. Names for which SessionRequest.uQ is true are parsed as certificates with
            // subject and issuer. All other names become a plain key Envelope of type 10.
            if (StringHelper.SQ(base.V, "ssh-rsa-cert-v01@openssh.com"))
            {
                Hashtable signedKey = ValidateSignedHostKey(hostKeyBlob);
                hostKey = new Envelope(10, (byte[])CollectionHelper.i(signedKey, "HostKey"), "", "");
                caKey = (byte[])CollectionHelper.i(signedKey, "CAKey");
                signedKeyValid = StringHelper.SQ("true", (string)CollectionHelper.i(signedKey, "Result"));
            }
            else if (SessionRequest.uQ(base.V))
            {
                hostKey = new Envelope(hostKeyBlob);
                certSubject = hostKey.If();
                certIssuer = hostKey.IU();
            }
            else
            {
                hostKey = new Envelope(10, hostKeyBlob, "", "");
            }
            // The first key exchange of a session runs the full acceptance check; every later
            // exchange (renegotiation) only compares identities with the stored key.
            if (serverHostKey == null)
            {
                serverHostKey = hostKey;
                // The decision starts from acceptAnyServerCert. When trustedHostKey is set and
                // both identities are available, their comparison replaces that starting value in
                // either direction, so a mismatch rejects even with AcceptAnyServerCert on.
                bool[] accept = new bool[] { acceptAnyServerCert };
                if (trustedHostKey != null)
                {
                    HostKeyIdentity trustedIdentity = trustedHostKey.xv();
                    HostKeyIdentity serverIdentity = serverHostKey.xv();
                    if ((trustedIdentity != null) && (serverIdentity != null))
                    {
                        accept[0] = trustedIdentity.Equals(serverIdentity);
                    }
                }
                // The fingerprint is computed even without pinning because OnVerifyHostKey
                // receives it.
                string fingerprint = serverHostKey.Z(GetFingerprintHashAlgorithm());
                if (((acceptedFingerprints != null) && (acceptedFingerprints.Length > 0)))
                {
                    string[] fingerprints = StringHelper.X(acceptedFingerprints, ",", true, false);
                    if (fingerprints != null && fingerprints.Length != 0)
                    {
                        // Pinned fingerprints can only turn acceptance on. The configured hash is
                        // tried first, then the others of SHA256, SHA1 and MD5 in that order. With
                        // SHA256 configured and only an MD5 fingerprint listed, the SHA256 and
                        // SHA1 passes fail and the MD5 pass accepts and breaks out of the loop.
                        for (int i = 0; !accept[0] && (i < fingerprints.Length); i++)
                        {
                            accept[0] |= StringHelper.SQ(fingerprint, fingerprints[i]);
                        }
                        if (!accept[0])
                        {
                            string[] hashAlgorithms = new string[] { "SHA256", "SHA1", "MD5" };
                            for (int i = 0; i < hashAlgorithms.Length; i++)
                            {
                                if (!StringHelper.SQ(hashAlgorithms[i], GetFingerprintHashAlgorithm()))
                                {
                                    string otherFingerprint = serverHostKey.Z(hashAlgorithms[i]);
                                    for (int j = 0; !accept[0] && (j < fingerprints.Length); j++)
                                    {
                                        accept[0] |= StringHelper.SQ(otherFingerprint, fingerprints[j]);
                                    }
                                    if (accept[0])
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // A signed host key is accepted by its CA only when nothing else accepted it,
                // ValidateSignedHostKey reported it valid, its CA key is non-empty and a server CA
                // key is configured; the bytes are compared through StringHelper.o against the
                // parsed serverCaKey.
                if (!accept[0] & signedKeyValid)
                {
                    if ((caKey.Length != 0) && !StringHelper.ia(serverCaKey) && StringHelper.o(caKey, ParseSignedSshCert(serverCaKey, null)))
                    {
                        accept[0] = true;
                    }
                }
                string certError = "";
                // For certificate algorithms the result of CertificateHelper.J replaces every
                // earlier decision: 0 accepts, and any other value or an exception rejects. The
                // first error text is passed to the callback as its status.
                if (SessionRequest.uQ(base.V))
                {
                    string[] status = new string[1];
                    string[] errors = new string[1];
                    uint result = 0;
                    try
                    {
                        result = CertificateHelper.J(serverHostKey, new ObjectList2(), "", "", 0, "", "", status, errors);
                    }
                    catch (Exception)
                    {
                        result = 1;
                    }
                    accept[0] = (result == 0);
                    if (!StringHelper.ia(errors[0]))
                    {
                        certError = errors[0];
                    }
                }
                // currentHostKey is set only for the callback, so fingerprint option reads work
                // inside it. The callback may change accept[0], and a final false aborts with
                // 1030.
                currentHostKey = serverHostKey;
                OnVerifyHostKey(hostKeyBlob, fingerprint, base.V, certSubject, certIssuer, certError, accept);
                currentHostKey = null;
                if (!accept[0])
                {
                    throw new ProtocolException(1030, "Server's host key has been rejected by user.");
                }
            }
            else
            {
                // Renegotiation: the new key's identity must equal the original's, and a missing
                // identity on either side counts as a mismatch (1030).
                uC("Verifying that server's host key matches original.");
                HostKeyIdentity newIdentity = hostKey.xv();
                HostKeyIdentity originalIdentity = serverHostKey.xv();
                bool matches = false;
                if ((newIdentity != null) && (originalIdentity != null))
                {
                    matches = newIdentity.Equals(originalIdentity);
                }
                if (!matches)
                {
                    throw new ProtocolException(1030, "Server's host key was different during key renegotiation.");
                }
                uC("Verified server's host key matched original.");
            }
            // The remote key-exchange value comes after the host key: raw bytes for the
            // KexAlgorithms.S family and a DhNumber for the others.
            if (KexAlgorithms.S(gkx))
            {
                SetRemoteDhKeyBytes(reply.SS());
            }
            else
            {
                SetRemoteDhKey(new DhNumber(1, reply.SS()));
            }
            // The signature is checked against serverHostKey with the data from pu() after ph()
            // has run. For RSA certificates the signature is checked as "ssh-rsa", because the
            // stored key is the plain RSA key that ValidateSignedHostKey extracted.
            byte[] signature = reply.SS();
            ph();
            string signatureAlgorithm = base.V;
            if (signatureAlgorithm.Equals("ssh-rsa-cert-v01@openssh.com"))
            {
                signatureAlgorithm = "ssh-rsa";
            }
            if (!S(serverHostKey, signatureAlgorithm, signature, pu()))
            {
                throw new ProtocolException(1031, "Cannot verify server host key.");
            }
            uC("Diffie-Hellman key exchange complete. Calculating key sets.");
            // pK() runs after verification; the new-keys packet is sent here only when Y is false.
            pK();
            if (!Y)
            {
                SendNewKeys();
            }
        }

        /// <summary>
        /// Sends a bare type-21 packet and only then passes the client-side values glx, glz, gly,
        /// gma, gmb and gme to H.
        /// </summary>
        protected internal override void SendNewKeys()
        {
            uC("Sending new key packet to server. Setting client keys.");
            S(SessionRequest.vo(21), true);
            H(glx, glz, gly, gma, gmb, gme);
        }

        /// <summary>
        /// Passes the server-side values gmf, gmh, gmg, gmi, gmj and gmn to Q when the server's
        /// type-21 packet arrives.
        /// </summary>
        protected internal override void ReceiveNewKeys()
        {
            uC("Received new key packet from server. Setting server keys.");
            Q(gmf, gmh, gmg, gmi, gmj, gmn);
        }

        /// <summary>
        /// Chooses the public key signature name from the configured list (base.m()) and the key
        /// type px(), optionally checked against the server's list goc. When nothing is configured,
        /// the StringHelper.ia(configured) tests make the first name that fits the key type win.
        /// </summary>
        private string SelectSignatureAlgorithm()
        {
            string algorithmList = ",";
            string configured = base.m();
            if (configured != null)
            {
                algorithmList = configured + algorithmList;
            }
            string[] clientAlgorithms = StringHelper.X(algorithmList, ",", true, true);
            string[] serverAlgorithms = (goc.Length > 0) ? StringHelper.X(goc, ",", true, true) : null;
            for (int i = 0; i < clientAlgorithms.Length; i++)
            {
                string algorithm = clientAlgorithms[i].Trim();
                if (px() == 1)
                {
                    if (serverAlgorithms != null)
                    {
                        // For px() 1 with a server list present, rsa-sha2-256 is chosen whenever
                        // both lists contain it, otherwise rsa-sha2-512, whatever the loop
                        // position. Configured "rsa-sha2-512,rsa-sha2-256" with goc
                        // "rsa-sha2-256,rsa-sha2-512" returns rsa-sha2-256 on the first pass.
                        if (StringHelper.Sk(clientAlgorithms, "rsa-sha2-256") && StringHelper.Sk(serverAlgorithms, "rsa-sha2-256"))
                        {
                            return "rsa-sha2-256";
                        }
                        if (StringHelper.Sk(clientAlgorithms, "rsa-sha2-512") && StringHelper.Sk(serverAlgorithms, "rsa-sha2-512"))
                        {
                            return "rsa-sha2-512";
                        }
                    }
                    if (StringHelper.ia(configured) || StringHelper.SQ(algorithm, "ssh-rsa"))
                    {
                        return "ssh-rsa";
                    }
                    if (StringHelper.SQ(algorithm, "rsa-sha2-256"))
                    {
                        return "rsa-sha2-256";
                    }
                    if (StringHelper.SQ(algorithm, "rsa-sha2-512"))
                    {
                        return "rsa-sha2-512";
                    }
                    if (StringHelper.SQ(algorithm, "rsa-sha2-256-cert-v01@openssh.com"))
                    {
                        return "rsa-sha2-256-cert-v01@openssh.com";
                    }
                    if (StringHelper.SQ(algorithm, "rsa-sha2-512-cert-v01@openssh.com"))
                    {
                        return "rsa-sha2-512-cert-v01@openssh.com";
                    }
                }
                if (px() == 2)
                {
                    if (StringHelper.ia(configured) || StringHelper.SQ(algorithm, "ssh-dss"))
                    {
                        return "ssh-dss";
                    }
                }
                if (px() == 3)
                {
                    // For px() 3 the returned name is the first field read by Sr() from the blob
                    // vz(this.Sh()), so the curve name comes from the key itself and not from the
                    // configured list.
                    if (StringHelper.ia(configured) || StringHelper.SQ(algorithm, "ecdsa-sha2-nistp256") || StringHelper.SQ(algorithm, "ecdsa-sha2-nistp384") || StringHelper.SQ(algorithm, "ecdsa-sha2-nistp521"))
                    {
                        AmqpBuffer publicKey = new AmqpBuffer(vz(this.Sh()));
                        return publicKey.Sr();
                    }
                }
                // For px() 4 ssh-ed448 is tested before ssh-ed25519 on each pass.
                if (px() == 4)
                {
                    if (StringHelper.ia(configured) || StringHelper.SQ(algorithm, "ssh-ed448"))
                    {
                        return "ssh-ed448";
                    }
                }
                if (px() == 4)
                {
                    if (StringHelper.ia(configured) || StringHelper.SQ(algorithm, "ssh-ed25519"))
                    {
                        return "ssh-ed25519";
                    }
                }
                // The x509v3 names are matched only when Sh().xm() is false and only when listed
                // explicitly; they have no fallback for an empty configuration.
                if (px() == 1)
                {
                    if (!this.Sh().xm())
                    {
                        if (StringHelper.SQ(algorithm, "x509v3-sign-rsa"))
                        {
                            return "x509v3-sign-rsa";
                        }
                    }
                }
                if (px() == 2)
                {
                    if (!this.Sh().xm())
                    {
                        if (StringHelper.SQ(algorithm, "x509v3-sign-dss"))
                        {
                            return "x509v3-sign-dss";
                        }
                    }
                }
            }
            // The error text differs: without a configured list it reports that no algorithm was
            // found, and with one it names the configured list.
            if (StringHelper.ia(configured))
            {
                string message = "Cannot find a valid client signing algorithm.";
                throw new ProtocolException(1032, message);
            }
            string notAvailable = "The client signing algorithm is not available: " + configured;
            throw new ProtocolException(1032, notAvailable);
        }

        /// <summary>
        /// Runs the user-authentication exchange for a service. After the opening request it loops,
        /// trying one method per pass, until a reply of type 52 arrives, and then sets gnp. Failure
        /// replies (51) supply the updated method list and decide between trying another method and
        /// throwing 1032.
        /// </summary>
        protected internal void AuthenticateUser(string service)
        {
            // uf("ssh-userauth") is called before the first userauth request is built.
            uf("ssh-userauth");
            uC("Authenticating user for service \"" + service + "\".");
            AmqpBuffer request = SessionRequest.vo(50);
            request.t(userName, "UTF-8");
            request.t(service, "US-ASCII");
            if (useNone)
            {
                request.t("none", "US-ASCII");
            }
            else
            {
                request.SD("");
                request.m(false);
            }
            uC("Requesting user's authentication mechanism list from SSH host.");
            // Only reply types 52 and 51 are awaited. A 52 here skips the method loop entirely;
            // otherwise the method list is read from the reply.
            AmqpBuffer response = Z(request, new byte[] { 52, 51 });
            string methodList = "";
            if (SessionRequest.uI(response) != 52)
            {
                methodList = response.Sr();
            }
            // Indices used below: 2 password, 3 publickey, 4 keyboard-interactive, 5
            // gssapi-with-mic, 7 gssapi-keyex. Index 0 is set for the initial none request.
            bool[] tried = new bool[8];
            tried[0] = true;
            bool promptPassword = false;
            // The Pageant window is looked up once per authentication, and only when pageantAuth
            // is nonzero; a zero handle means Pageant is not used unless pageantAuth is 2.
            IntPtr pageantWindow = IntPtr.Zero;
            if (this.pageantAuth != 0)
            {
                pageantWindow = FindWindow("Pageant", "Pageant");
            }
            // Branches are tried in fixed priority: custom mode 6, publickey, gssapi-keyex,
            // gssapi-with-mic, password, keyboard-interactive. When none applies, error 1032 lists
            // the methods the server offers.
            while (SessionRequest.uI(response) != 52)
            {
                string[] methods = StringHelper.SS(methodList, ",");
                string methodName = "Anonymous";
                request = SessionRequest.vo(50);
                request.t(userName, "UTF-8");
                request.t(service, "US-ASCII");
                if (GetAuthMode() == 6)
                {
                    uC("Attempting custom authentication.");
                    // Custom mode passes the last reply's bytes, turned into text by va, to
                    // OnCustomAuthPrompt, and sends the answer converted by ve in a packet built
                    // from Sp(0) and i(0). This repeats until the reply is 52 or 51.
                    do
                    {
                        string[] customData = new string[] { va(response.W()) };
                        OnCustomAuthPrompt(customData);
                        request = new AmqpBuffer();
                        request.Sp(0);
                        request.i(0);
                        request.C(ve(customData[0]));
                        response = Z(request, Buffers.Empty2);
                        if (SessionRequest.uI(response) == 52)
                        {
                            break;
                        }
                    } while (SessionRequest.uI(response) != 51);
                }
                else if (StringHelper.Sk(methods, "publickey") && (px() != 0 || this.pageantAuth == 2 || pageantWindow != IntPtr.Zero) && !tried[3])
                {
                    methodName = "Public key";
                    uC("Attempting public key authentication.");
                    if (this.pageantAuth == 2 || (px() == 0 && pageantWindow != IntPtr.Zero))
                    {
                        uC("PageantAuth is enabled, attempting Pageant authentication.");
                        try
                        {
                            response = this.AuthenticateWithPageant(service, response);
                            uC("Pageant authentication succeeded.");
                        }
                        catch (System.Exception ex)
                        {
                            uC("Pageant authentication falied: " + ex.Message);
                            if (this.pageantAuth == 2)
                            {
                                throw ex;
                            }
                            else if (this.pageantAuth == 1)
                            {
                                tried[3] = true;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        byte[] publicKey = Buffers.Empty2;
                        string signatureAlgorithm = "";
                        int keyType = 0;
                        string hashAlgorithm = "";
                        AgentSigner signer = null;
                        // An agent signer is used when Sh() reports xw(). Its key type from xI()
                        // decides the name: 1 ssh-rsa, 2 ssh-dss, 3 an ECDSA name and hash chosen
                        // by curve index 0, 1 or 2, and 4 ssh-ed25519 or ssh-ed448 for curve 3 or
                        // 4.
                        if (Sh() != null && Sh().xw())
                        {
                            try
                            {
                                signer = new AgentSigner(null, ((Buffers)this).s);
                                signer.C(Sh());
                                keyType = Sh().xI();
                                if (keyType == 1)
                                {
                                    signatureAlgorithm = "ssh-rsa";
                                }
                                else if (keyType == 2)
                                {
                                    signatureAlgorithm = "ssh-dss";
                                }
                                else if (keyType == 3)
                                {
                                    int curve = ((CurveKey)(CertificateHelper.R(Sh()))).bjj;
                                    if (curve == 0)
                                    {
                                        hashAlgorithm = "SHA256";
                                        signatureAlgorithm = "ecdsa-sha2-nistp256";
                                    }
                                    else if (curve == 1)
                                    {
                                        hashAlgorithm = "SHA384";
                                        signatureAlgorithm = "ecdsa-sha2-nistp384";
                                    }
                                    else if (curve == 2)
                                    {
                                        hashAlgorithm = "SHA512";
                                        signatureAlgorithm = "ecdsa-sha2-nistp521";
                                    }
                                }
                                else if (keyType == 4)
                                {
                                    int curve = ((CurveKey)(CertificateHelper.j(Sh()))).bjj;
                                    if (curve == 3)
                                    {
                                        signatureAlgorithm = "ssh-ed25519";
                                    }
                                    else if (curve == 4)
                                    {
                                        signatureAlgorithm = "ssh-ed448";
                                    }
                                }
                                publicKey = vz(Sh());
                            }
                            catch (System.Exception)
                            {
                                if (signer.S())
                                {
                                    signer.E();
                                }
                                signer.B();
                                signer = null;
                            }
                        }
                        if (signer == null)
                        {
                            // Without a signer, a configured SignedSSHCert takes precedence: its
                            // first part is the algorithm and its middle part the public key. A
                            // parse failure is only logged, and the request then goes out with an
                            // empty key.
                            if (!StringHelper.ia(signedSshCert))
                            {
                                string[] certAlgorithm = new string[1];
                                publicKey = ParseSignedSshCert(signedSshCert, certAlgorithm);
                                signatureAlgorithm = certAlgorithm[0];
                                if (publicKey.Length == 0)
                                {
                                    uC("Failed to parse 'SignedSSHCert': \"" + signedSshCert + "\".");
                                }
                            }
                            else
                            {
                                signatureAlgorithm = SelectSignatureAlgorithm();
                                publicKey = um(signatureAlgorithm);
                                if (ew() >= 2)
                                {
                                    wT(2, "Selected public key signature algorithm: " + signatureAlgorithm);
                                }
                            }

                        }
                        // The first publickey request carries the flag false and no signature,
                        // asking the server whether it accepts the key; only a 60 reply leads to
                        // the signed request.
                        request.t("publickey", "US-ASCII");
                        request.m(false);
                        request.SD(signatureAlgorithm);
                        request.SK(publicKey);
                        response = Z(request, new byte[] { 60, 51, 52 });
                        if (SessionRequest.uI(response) == 60)
                        {
                            request = SessionRequest.vo(50);
                            request.t(userName, "UTF-8");
                            request.t(service, "US-ASCII");
                            request.t("publickey", "US-ASCII");
                            request.m(true);
                            request.SD(signatureAlgorithm);
                            request.SK(publicKey);
                            // The data to sign is pD() written with SK, followed by the bytes from
                            // request.t(5) of the request built just above, so the signed request
                            // and the one sent carry the same fields.
                            AmqpBuffer signedData = new AmqpBuffer();
                            signedData.SK(pD());
                            signedData.C(request.t(5));
                            if (signer != null)
                            {
                                try
                                {
                                    byte[] signature = null;
                                    // RSA keys give the whole data to the agent signer with j(6).
                                    // ECDSA keys hash it first with the curve's hash and use
                                    // j(4161). Other key types go straight to NN() without the
                                    // data.
                                    if (keyType == 1)
                                    {
                                        signer.j(6);
                                        signer.W(signedData.W());
                                    }
                                    else if (keyType == 3)
                                    {
                                        byte[] digest = RandomBytes.NM(hashAlgorithm).ComputeHash(signedData.W());
                                        signer.j(4161);
                                        signer.W(digest);
                                    }
                                    signer.NN();
                                    signature = signer.j();
                                    // ECDSA output is split into two equal halves, each written as
                                    // its own field after RandomBytes.NT; a 64-byte result gives
                                    // two 32-byte parts.
                                    if (keyType == 3)
                                    {
                                        AmqpBuffer ecdsaSignature = new AmqpBuffer();
                                        int half = signature.Length / 2;
                                        ecdsaSignature.SK(RandomBytes.NT(StringHelper.FD(signature, 0, half)));
                                        ecdsaSignature.SK(RandomBytes.NT(StringHelper.FD(signature, half, half)));
                                        signature = ecdsaSignature.W();
                                    }
                                    // The outer length is the algorithm name length plus the
                                    // signature length plus 8; ssh-rsa with a 256-byte signature
                                    // gives 7 + 256 + 8 = 271.
                                    request.Sp(signatureAlgorithm.Length + signature.Length + 8);
                                    request.SD(signatureAlgorithm);
                                    request.SK(signature);
                                }
                                finally
                                {
                                    // The signer is always released after signing, whether or not
                                    // it succeeded.
                                    if (signer.S())
                                    {
                                        signer.E();
                                    }
                                    signer.B();
                                    signer = null;
                                }
                            }
                            else
                            {
                                v(request, signedData.W(), signatureAlgorithm);
                            }
                            response = Z(request, new byte[] { 52, 51 });
                            if (SessionRequest.uI(response) == 51)
                            {
                                // With allowRejectedSignature set, a 51 reply whose byte at
                                // response.S() - 1 is zero is replaced by a bare type-52 packet,
                                // which the loop treats as success.
                                if (allowRejectedSignature)
                                {
                                    if (response.u(response.S() - 1) == 0)
                                    {
                                        response = SessionRequest.vo(52);
                                    }
                                }
                            }
                        }
                    }
                    if (doNotRepeatAuthMethods)
                    {
                        tried[3] = true;
                    }
                }
                else if (Buffers.hdq && StringHelper.Sk(methods, "gssapi-keyex") && KexAlgorithms.g(gkx) && (!tried[7]) && Buffers.N())
                {
                    methodName = "GSS-API KeyExchange";
                    uC("Attempting GSS-API KeyExchange authentication.");
                    request.t("gssapi-keyex", "US-ASCII");
                    AmqpBuffer micData = new AmqpBuffer();
                    micData.SK(pD());
                    micData.l((byte)50);
                    micData.t(userName, "UTF-8");
                    micData.t(service, "US-ASCII");
                    micData.SD("gssapi-keyex");
                    byte[] mic = GetGssapiMic(micData.W());
                    request.SK(mic);
                    response = Z(request, new byte[] { 52, 51, 64 });
                    if (doNotRepeatAuthMethods)
                    {
                        tried[7] = true;
                    }
                }
                else if (Buffers.hdq && (StringHelper.Sk(methods, "gssapi-with-mic")) && (GetAuthMode() == 5) && (!tried[5]) && Buffers.N())
                {
                    methodName = "GSS-API with MIC";
                    uC("Attempting GSS-API with MIC authentication.");
                    request.t("gssapi-with-mic", "US-ASCII");
                    if (doNotRepeatAuthMethods)
                    {
                        tried[5] = true;
                    }
                }
                else if (StringHelper.Sk(methods, "password") && (this.fallbackPasswordAuth || (password != null && password.Length > 0)) && !tried[2])
                {
                    methodName = "Password";
                    uC("Attempting password authentication.");
                    if (promptPassword || this.fallbackPasswordAuth)
                    {
                        string[] answer = new string[] { "" };
                        OnPromptUser("", "Please enter the password.", "Password: ", answer, true);
                        password = answer[0] == null ? "" : answer[0];
                    }
                    request.t("password", "US-ASCII");
                    request.m(false);
                    request.t(password, "UTF-8");
                    response = Z(request, new byte[] { 52, 51, 60 });
                    // A 60 reply here asks for a password change. The old and new passwords go in
                    // one request with the flag true, and the stored password takes the new value
                    // unless that request gets a 51 reply.
                    if (SessionRequest.uI(response) == 60)
                    {
                        uC("SSHHost has requested that the user change their password.");
                        string[] newPassword = new string[] { "" };
                        OnPromptUser("", "Please enter a new password.", "New password: ", newPassword, true);
                        if (newPassword[0] == null)
                        {
                            newPassword[0] = "";
                        }
                        uC("Requesting new user password.");
                        request = SessionRequest.vo(50);
                        request.t(userName, "UTF-8");
                        request.t(service, "US-ASCII");
                        request.t("password", "US-ASCII");
                        request.m(true);
                        request.t(password, "UTF-8");
                        request.t(newPassword[0], "UTF-8");
                        response = Z(request, new byte[] { 52, 51 });
                        if (SessionRequest.uI(response) != 51)
                        {
                            password = newPassword[0];
                        }
                    }
                    if (doNotRepeatAuthMethods)
                    {
                        tried[2] = true;
                    }
                }
                else if (StringHelper.Sk(methods, "keyboard-interactive") && !tried[4])
                {
                    methodName = "Keyboard-Interactive";
                    uC("Attempting keyboard-interactive authentication.");
                    // The two empty strings fill the request's remaining fields. Each 60 reply
                    // carries a name, an instruction, a skipped string and a prompt count, and the
                    // loop runs until a 52 or 51 reply.
                    request.t("keyboard-interactive", "US-ASCII");
                    request.SD("");
                    request.SD("");
                    response = Z(request, new byte[] { 52, 60, 51 });
                    while (SessionRequest.uI(response) == 60)
                    {
                        string name = response.Sr();
                        string instruction = response.Sr();
                        response.Sr();

                        int promptCount = response.l();
                        string[] answer = new string[] { "" };
                        request = SessionRequest.vo(61);
                        request.Sp(promptCount);
                        // A round with zero prompts still calls OnPromptUser once, with an empty
                        // prompt, and answers with a count of 0.
                        if (promptCount == 0)
                        {
                            OnPromptUser(name, instruction, "", answer, false);
                        }
                        else
                        {
                            for (int i = 0; i < promptCount; i++)
                            {
                                string prompt = response.Sr();
                                bool echo = response.o();

                                // When a prompt matches passwordPrompt, the stored password is
                                // offered as the default answer. answer is reset after each prompt
                                // so one answer is never reused for the next.
                                if (TextMatcher.N(prompt.ToLower(CultureInfo.InvariantCulture).Trim(), passwordPrompt.ToLower(CultureInfo.InvariantCulture)))
                                {
                                    answer[0] = password;
                                }
                                OnPromptUser(name, instruction, prompt, answer, echo);
                                if (answer[0] == null)
                                {
                                    answer[0] = "";
                                }
                                request.SD(answer[0]);
                                answer[0] = "";
                            }
                        }
                        response = Z(request, new byte[] { 52, 60, 51 });
                    }
                    if (doNotRepeatAuthMethods)
                    {
                        tried[4] = true;
                    }
                }
                else
                {
                    string message = "Cannot authenticate with provided credentials. The following authentication methods are available for this user: " + methodList + ".";
                    throw new ProtocolException(1032, message);
                }

                // On a 51 reply the method list is refreshed. A true partial-success flag from
                // response.o() continues the loop with the new list, and a false one goes through
                // the fallback rules below.
                if (SessionRequest.uI(response) == 51)
                {
                    methodList = response.Sr();
                    if (!response.o())
                    {
                        // With fallbackKeyboardAuth set and password already tried, one retry of
                        // password with a prompt is allowed, and promptPassword keeps this from
                        // happening twice.
                        if (this.fallbackKeyboardAuth && StringHelper.Sk(methods, "password") && tried[2] && !promptPassword)
                        {
                            tried[2] = false;
                            promptPassword = true;
                            continue;
                        }
                        if (this.fallbackKeyboardAuth && StringHelper.Sk(methods, "keyboard-interactive") && !tried[4])
                        {
                            uC(methodName + " authentication failed. Attemping keyboard-interactive authentication.");
                            continue;
                        }
                        if (this.fallbackPasswordAuth && StringHelper.Sk(methods, "password") && !tried[2])
                        {
                            uC(methodName + " authentication failed. Attemping Password authentication.");
                            continue;
                        }

                        // With tryAllAuthMethods set, the loop continues while any offered method
                        // is untried and usable: password needs a stored password, publickey a key
                        // or Pageant, gssapi-with-mic hdq and mode 5, keyboard-interactive nothing
                        // further.
                        if (tryAllAuthMethods)
                        {
                            if (!((!StringHelper.Sk(methods, "password") || tried[2] || password == null || password.Length <= 0)
                                && (!StringHelper.Sk(methods, "publickey") || tried[3] || (px() == 0 && this.pageantAuth != 2 && !(pageantWindow != IntPtr.Zero)))
                                && (!StringHelper.Sk(methods, "gssapi-with-mic") || tried[5] || !Buffers.hdq || GetAuthMode() != 5)
                                && (!StringHelper.Sk(methods, "keyboard-interactive") || tried[4])))
                            {
                                uC(methodName + " authentication failed.");
                                continue;
                            }
                        }
                        string reason = "";

                        // When publickey failed and the server sent a list, the error notes a
                        // possible cause if no configured signature name appears in goc.
                        if (methodName.Equals("Public key") && goc.Length > 0)
                        {
                            bool found = false;
                            string[] clientAlgorithms = StringHelper.X(base.m(), ",", true, true);
                            string[] serverAlgorithms = StringHelper.X(goc, ",", true, true);
                            for (int i = 0; i < clientAlgorithms.Length; i++)
                            {
                                string algorithm = clientAlgorithms[i].Trim();
                                if (StringHelper.Sk(serverAlgorithms, algorithm))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                reason = "no mutually supported public key signature algorithms (client: " + StringHelper.Sa(",", clientAlgorithms) + " server: " + goc + ")";
                            }
                        }
                        string error = methodName + " authentication failed. The following authentication methods are available for this user: " + methodList + ".";
                        if (reason.Length > 0)
                        {
                            error = error + " Possible reason: " + reason;
                        }
                        uC(error);
                        throw new ProtocolException(1032, error);
                    }
                }
                uC(methodName + " authentication succeeded.");
            }
            if (gmn.Equals("zlib@openssh.com"))
            {
                pe();
            }
            uC("Successfully authenticated user for service \"" + service + "\".");
            gnp = true;
        }

        /// <summary>
        /// Sends a "pty-req" channel request that asks for a reply. Size is given either as columns
        /// and rows or as pixels, with the other pair zero: 80×24 characters gives 80, 24, 0, 0,
        /// and 640×480 pixels gives 0, 0, 640, 480. A 100 reply throws 1033.
        /// </summary>
        protected internal void OpenPseudoTerminal(SshChannel channel, String terminalType, int width, int height, bool usePixels, string modes)
        {
            int channelId = channel.u();
            uC("Attempting to open " + terminalType + " terminal for channel [" + channelId + "].");
            AmqpBuffer request = SessionRequest.vo(98);
            request.Sp(channel.xS());
            request.SD("pty-req");
            request.m(true);
            request.SD(terminalType);
            request.Sp(usePixels ? 0 : width);
            request.Sp(usePixels ? 0 : height);
            request.Sp(usePixels ? width : 0);
            request.Sp(usePixels ? height : 0);
            request.SK(StringHelper.WT(modes));
            if (SessionRequest.uI(Z(request, new byte[] { 99, 100 })) == 100)
            {
                string message = "Could not open " + terminalType + " terminal for channel [" + channelId + "].";
                throw new ProtocolException(1033, message);
            }
            uC("Successfully opened " + terminalType + " terminal for channel [" + channelId + "].");
        }

        /// <summary>
        /// Sends "window-change" with the same size layout but without asking for a reply, through
        /// vC instead of Z, so nothing waits for the server or checks failure.
        /// </summary>
        protected internal void ChangeTerminalSize(SshChannel channel, int width, int height, bool usePixels)
        {
            int channelId = channel.u();
            uC("Attempting to update terminal size for channel [" + channelId + "].");
            AmqpBuffer request = SessionRequest.vo(98);
            request.Sp(channel.xS());
            request.SD("window-change");
            request.m(false);
            request.Sp(usePixels ? 0 : width);
            request.Sp(usePixels ? 0 : height);
            request.Sp(usePixels ? width : 0);
            request.Sp(usePixels ? height : 0);
            vC(request);
            uC("Successfully update terminal size for channel [" + channelId + "].");
        }

        /// <summary>
        /// For "subsystem" the parameter goes in front of the name in log and error text, so
        /// service "subsystem" with "sftp" reads "sftp subsystem". For other services the parameter
        /// is sent, encoded with IG(), but left out of the description.
        /// </summary>
        protected internal void StartChannelService(SshChannel channel, string service, string parameter)
        {
            string description = "";
            if (StringHelper.SQ(service, "subsystem"))
            {
                if (parameter != null && parameter.Length > 0)
                {
                    description = description + parameter + " ";
                }
            }
            description += service;
            int channelId = channel.u();
            uC("Attempting to start service \"" + description + "\" on channel [" + channelId + "].");
            AmqpBuffer request = SessionRequest.vo(98);
            request.Sp(channel.xS());
            request.SD(service);
            request.m(true);
            if (parameter != null && parameter.Length > 0)
            {
                request.t(parameter, IG());
            }
            if (SessionRequest.uI(Z(request, new byte[] { 99, 100 })) == 100)
            {
                string message = "Channel request failed: could not start \"" + description + "\".";
                throw new ProtocolException(1033, message);
            }
            uC("Successfully started service \"" + description + "\" on channel [" + channelId + "].");
        }

        /// <summary>
        /// Until base.q is 4, every packet goes to the key-exchange handler. Afterwards banners
        /// (53) are only logged, 64 is raised as error 1032 with two numbers and a text, "(a.b)
        /// text", and other types go to the base.
        /// </summary>
        protected internal override bool HandleUserAuthMessage(AmqpBuffer message)
        {
            if (base.q != 4)
            {
                return HandleKeyExchangeMessage(message);
            }
            int messageType = SessionRequest.uI(message);
            if (messageType == 53)
            {
                uC("Userauth banner: " + message.SW("UTF-8"));
            }
            else if (messageType == 64)
            {
                string error = "(" + message.l() + "." + message.l() + ") " + message.SW("UTF-8");
                RaiseError(1032, error);
            }
            else
            {
                return base.HandleUserAuthMessage(message);
            }
            return true;
        }

        /// <summary>
        /// Expects exactly three space-separated parts, such as algorithm, encoded key and comment.
        /// The first part goes to algorithm[0] when that array is given, and the middle part is
        /// turned into bytes by StringHelper.l. Empty input, any other part count or any exception
        /// returns Buffers.Empty2.
        /// </summary>
        protected internal byte[] ParseSignedSshCert(string certificate, string[] algorithm)
        {
            try
            {
                if (StringHelper.ia(certificate))
                {
                    return Buffers.Empty2;
                }
                string[] parts = StringHelper.X(certificate, " ", true, false);
                if (parts.Length != 3)
                {
                    return Buffers.Empty2;
                }
                if (algorithm != null && algorithm.Length != 0)
                {
                    algorithm[0] = parts[0];
                }
                return StringHelper.l(parts[1]);
            }
            catch (System.Exception)
            {
                return Buffers.Empty2;
            }
        }

        byte[] GetGssapiMic(byte[] data)
        {
            return null;
        }

        /// <summary>
        /// Talks to Pageant in two rounds through a fresh 8192-byte mapping with a random name. It
        /// first lists the agent's keys and queries the server with each until one gets a 60 reply,
        /// then has Pageant sign the request and sends it. It returns the 52 reply and throws in
        /// all other cases.
        /// </summary>
        private AmqpBuffer AuthenticateWithPageant(string service, AmqpBuffer response)
        {
            string keyAlgorithm = "";
            byte[] keyBlob = null;
            byte[] publicKey = null;
            IntPtr mapping = IntPtr.Zero;
            IntPtr readView = IntPtr.Zero;
            IntPtr pageantWindow = FindWindow("Pageant", "Pageant");
            if (pageantWindow == IntPtr.Zero)
            {
                throw new ProtocolException("Pageant is not running");
            }
            try
            {
                string mapName = Path.GetRandomFileName();
                // The handle -1 asks for a mapping backed by the paging file. The same name is
                // sent to Pageant so it can open the mapping and write its reply into it.
                mapping = CreateFileMapping(new IntPtr(-1), 0u, 4u, 0u, 8192u, mapName);
                if (mapping == IntPtr.Zero)
                {
                    throw new ProtocolException("Failed to CreateFileMapping.");
                }
                IntPtr writeView = IntPtr.Zero;
                try
                {
                    writeView = MapViewOfFile(mapping, 2u, 0u, 0u, 8192u);
                    if (writeView == IntPtr.Zero)
                    {
                        throw new ProtocolException("Failed to MapViewOfFile for hWrite.");
                    }
                    // The request header is a big-endian 32-bit field at offset 0 and the code
                    // byte 11 at offset 4. NetworkToHostOrder is used only to reverse the byte
                    // order for this write.
                    Marshal.WriteInt32(writeView, 0, IPAddress.NetworkToHostOrder(8188));
                    Marshal.WriteByte(writeView, 4, (byte)11);
                }
                finally
                {
                    if (writeView != IntPtr.Zero)
                    {
                        UnmapViewOfFile(writeView);
                        writeView = IntPtr.Zero;
                    }
                }
                CopyDataStruct copyData = new CopyDataStruct();
                // The same 32-bit id is stored in either pointer size; the 64-bit branch uses its
                // non-negative form, -2142351174 + 2^32 = 2152616122, so it is not sign-extended.
                if (IntPtr.Size == 4)
                {
                    copyData.s = new IntPtr(-2142351174);
                }
                else
                {
                    copyData.s = new IntPtr(2152616122L);
                }
                // The length counts the terminating zero that StringToCoTaskMemAnsi adds; the
                // buffer is freed in finally whatever SendMessage did.
                copyData.H = mapName.Length + 1;
                try
                {
                    copyData.W = Marshal.StringToCoTaskMemAnsi(mapName);
                    SendMessage(pageantWindow, 74, IntPtr.Zero, ref copyData);
                }
                finally
                {
                    if (copyData.W != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(copyData.W);
                        copyData.W = IntPtr.Zero;
                    }
                }
                readView = MapViewOfFile(mapping, 4u, 0u, 0u, 8192u);
                if (readView == IntPtr.Zero)
                {
                    throw new ProtocolException("Failed to MapViewOfFile for hRead.");
                }
                // The reply is read from the same mapping: code 12 at offset 4 is required, and
                // the key count is the big-endian integer at offset 5.
                if (Marshal.ReadByte(readView, 4) != 12)
                {
                    throw new ProtocolException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
                }
                int keyCount = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, 5));
                if (keyCount == 0)
                {
                    throw new ProtocolException("No keys are available from Pageant.");
                }
                // Entries start at offset 9, each a length-prefixed key blob followed by a
                // length-prefixed comment. A first blob of 279 bytes has its length at 9, data
                // from 13 to 291 and the comment length at 292.
                int offset = 9;
                for (int k = 0; k < keyCount; k++)
                {
                    int blobLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, offset));
                    offset += 4;
                    keyBlob = new byte[blobLength];
                    for (int i = 0; i < blobLength; i++)
                    {
                        keyBlob[i] = Marshal.ReadByte(readView, offset + i);
                    }
                    offset += blobLength;

                    int commentLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, offset));
                    offset += 4;
                    byte[] comment = new byte[commentLength];
                    for (int i = 0; i < commentLength; i++)
                    {
                        comment[i] = Marshal.ReadByte(readView, offset + i);
                    }
                    offset += commentLength;

                    // The comment is decoded but not used; the algorithm name is the first string
                    // inside the key blob.
                    StringHelper.DecodeUtf8(comment);
                    AmqpBuffer packet = new AmqpBuffer(keyBlob);
                    keyAlgorithm = packet.Sr();
                    Envelope key = new Envelope(10, keyBlob, "", "");
                    publicKey = vz(key);

                    packet = SessionRequest.vo(50);
                    packet.t(userName, "UTF-8");
                    packet.t(service, "US-ASCII");
                    packet.t("publickey", "US-ASCII");
                    packet.m(false);
                    packet.SD(keyAlgorithm);
                    packet.SK(publicKey);
                    // Each key is offered to the server without a signature, and the first one
                    // that gets a 60 reply stops the loop with keyBlob, keyAlgorithm and publicKey
                    // left set for the signing round.
                    response = Z(packet, new byte[] { 60, 51, 52 });
                    if (SessionRequest.uI(response) == 60)
                    {
                        break;
                    }
                }
            }
            finally
            {
                if (readView != IntPtr.Zero)
                {
                    UnmapViewOfFile(readView);
                    readView = IntPtr.Zero;
                }
                if (mapping != IntPtr.Zero)
                {
                    CloseHandle(mapping);
                    mapping = IntPtr.Zero;
                }
            }
            // The signing round reuses the two-step transport with code 13, the key blob at offset
            // 9 and the data to sign at 13 + blob length, each with a big-endian length in front.
            // The reply must carry code 14, with the signature length at 5 and the bytes from 9.
            if (response != null && SessionRequest.uI(response) == 60)
            {
                AmqpBuffer signRequest = SessionRequest.vo(50);
                signRequest.t(userName, "UTF-8");
                signRequest.t(service, "US-ASCII");
                signRequest.t("publickey", "US-ASCII");
                signRequest.m(true);
                signRequest.SD(keyAlgorithm);
                signRequest.SK(publicKey);

                AmqpBuffer signedData = new AmqpBuffer();
                signedData.SK(pD());
                signedData.C(signRequest.t(5));
                byte[] dataToSign = signedData.W();

                try
                {
                    string mapName = Path.GetRandomFileName();
                    mapping = CreateFileMapping(new IntPtr(-1), 0u, 4u, 0u, 8192u, mapName);
                    if (mapping == IntPtr.Zero)
                    {
                        throw new ProtocolException("Failed to CreateFileMapping.");
                    }
                    IntPtr writeView = IntPtr.Zero;
                    try
                    {
                        writeView = MapViewOfFile(mapping, 2u, 0u, 0u, 8192u);
                        if (writeView == IntPtr.Zero)
                        {
                            throw new ProtocolException("Failed to MapViewOfFile for hWrite.");
                        }
                        Marshal.WriteInt32(writeView, 0, IPAddress.NetworkToHostOrder(8188));
                        Marshal.WriteByte(writeView, 4, (byte)13);
                        Marshal.WriteInt32(writeView, 5, IPAddress.NetworkToHostOrder(keyBlob.Length));
                        for (int i = 0; i < keyBlob.Length; i++)
                        {
                            Marshal.WriteByte(writeView, 9 + i, keyBlob[i]);
                        }
                        Marshal.WriteInt32(writeView, 9 + keyBlob.Length, IPAddress.NetworkToHostOrder(dataToSign.Length));
                        for (int i = 0; i < dataToSign.Length; i++)
                        {
                            Marshal.WriteByte(writeView, 13 + keyBlob.Length + i, dataToSign[i]);
                        }
                    }
                    finally
                    {
                        if (writeView != IntPtr.Zero)
                        {
                            UnmapViewOfFile(writeView);
                            writeView = IntPtr.Zero;
                        }
                    }
                    CopyDataStruct copyData = new CopyDataStruct();
                    if (IntPtr.Size == 4)
                    {
                        copyData.s = new IntPtr(-2142351174);
                    }
                    else
                    {
                        copyData.s = new IntPtr(2152616122L);
                    }
                    copyData.H = mapName.Length + 1;
                    try
                    {
                        copyData.W = Marshal.StringToCoTaskMemAnsi(mapName);
                        SendMessage(pageantWindow, 74, IntPtr.Zero, ref copyData);
                    }
                    finally
                    {
                        if (copyData.W != IntPtr.Zero)
                        {
                            Marshal.FreeCoTaskMem(copyData.W);
                            copyData.W = IntPtr.Zero;
                        }
                    }
                    readView = MapViewOfFile(mapping, 4u, 0u, 0u, 8192u);
                    if (readView == IntPtr.Zero)
                    {
                        throw new ProtocolException("Failed to MapViewOfFile for hRead.");
                    }
                    if (Marshal.ReadByte(readView, 4) != 14)
                    {
                        throw new ProtocolException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
                    }
                    int signatureLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, 5));
                    byte[] signature = new byte[signatureLength];
                    for (int i = 0; i < signatureLength; i++)
                    {
                        signature[i] = Marshal.ReadByte(readView, 9 + i);
                    }
                    // The signature from Pageant is appended as it arrives, without re-encoding,
                    // and only a 52 reply counts as success.
                    signRequest.SK(signature);

                    AmqpBuffer result = Z(signRequest, new byte[] { 52, 51 });
                    if (SessionRequest.uI(result) == 52)
                    {
                        return result;
                    }
                    else
                    {
                        throw new ProtocolException("Sign get response SSH_MSG_USERAUTH_FAILURE.");
                    }
                }
                finally
                {
                    if (readView != IntPtr.Zero)
                    {
                        UnmapViewOfFile(readView);
                        readView = IntPtr.Zero;
                    }
                    if (mapping != IntPtr.Zero)
                    {
                        CloseHandle(mapping);
                        mapping = IntPtr.Zero;
                    }
                }
            }
            // Reached when no listed key got a 60 reply from the server.
            throw new ProtocolException("Pageant does not contain the required key.");
        }

        /// <summary>
        /// Turns Unix seconds into "yyyy-MM-dd HH:mm:ss" by offsetting a 1970 UTC base date; the
        /// value is cast to int before the offset, and the result is used only in log text.
        /// </summary>
        string FormatUnixTime(long seconds)
        {
            DateFormatter baseTime = new DateFormatter("19700101000000+00:00");
            DateFormatter date = baseTime.d((int)seconds);
            return date.S("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Parses an RSA host certificate in its fixed field order and checks its validity window
        /// and CA signature. The defaults (raw certificate as HostKey, empty CAKey, Result "True")
        /// are returned unchanged only when the first field fails to parse. A parse error later on
        /// sets Result to "False" and keeps the raw certificate.
        /// </summary>
        protected internal Hashtable ValidateSignedHostKey(byte[] certificate)
        {
            Hashtable result = new Hashtable();
            CollectionHelper.d(result, "HostKey", certificate);
            CollectionHelper.d(result, "CAKey", Buffers.Empty2);
            CollectionHelper.d(result, "Result", "True");
            try
            {
                AmqpBuffer reader = new AmqpBuffer(certificate);
                reader.Sr();

                // Nonce
                reader.SS();
                // E
                byte[] exponent = reader.SS();
                // N
                byte[] modulus = reader.SS();
                // Serial
                reader.Se(8);
                // type
                reader.l();
                // key id
                reader.Sr();

                // principals
                reader.SS();

                // valid after
                long validAfter = reader.Z();
                // valid before
                long validBefore = reader.Z();

                // critical options
                reader.SS();
                // extensions
                reader.SS();
                // reserved
                reader.SS();
                // CA public key
                byte[] caKey = reader.SS();

                // Only an RSA CA key is handled: its exponent and modulus are read directly after
                // the key name.
                AmqpBuffer caReader = new AmqpBuffer(caKey);
                caReader.Sr();
                byte[] caExponent = caReader.SS();
                byte[] caModulus = caReader.SS();

                long now = StringHelper.i();
                // Outside the window the signature is not checked and Result becomes "False". A
                // certificate valid from 1000 to 2000 fails at a current time of 2500.
                if ((now < validAfter) || (now > validBefore))
                {
                    uC("The server host key is expired.(valid after: " + FormatUnixTime(validAfter) + "  valid before: " + FormatUnixTime(validBefore) + ").");
                    CollectionHelper.d(result, "Result", "False");
                }
                else
                {
                    // The signed portion is the first reader.u() bytes of the certificate, taken
                    // after reader.K(); the signature is checked against it with the CA's RSA key
                    // using SHA1.
                    int signedLength = reader.u();
                    reader.K();
                    byte[] signedData = reader.Se(signedLength);
                    AmqpBuffer signatureReader = new AmqpBuffer(reader.SS());
                    signatureReader.Sr();
                    byte[] signature = signatureReader.SS();
                    if (!RandomBytes.X(new RSAParameters() { Exponent = caExponent, Modulus = caModulus }, signature, signedData, "SHA1"))
                    {
                        uC("Failed to verify signed host key.");
                        CollectionHelper.d(result, "Result", "False");
                    }
                }
                // Whenever parsing reaches this point the certificate is replaced by a plain
                // ssh-rsa blob of exponent and modulus, even if the date or signature check
                // failed, so the caller fingerprints and verifies with the bare key.
                AmqpBuffer hostKey = new AmqpBuffer();
                hostKey.SD("ssh-rsa");
                hostKey.SK(exponent);
                hostKey.SK(modulus);
                CollectionHelper.d(result, "HostKey", hostKey.W());
                CollectionHelper.d(result, "CAKey", caKey);
            }
            catch (System.Exception ex)
            {
                uC("Failed to parse signed host key: " + ProtocolException.K(ex));
                CollectionHelper.d(result, "Result", "False");
            }
            return result;
        }

        /// <summary>
        /// Key-exchange state machine over base.q. For group exchange a 31 reply is accepted only
        /// at state 1 and moves to 2, and a 33 reply only at state 2 and moves to 3. For plain
        /// exchange a 31 reply goes from 1 straight to 3, and out-of-order packets raise 13003.
        /// </summary>
        bool HandleKeyExchangeMessage(AmqpBuffer message)
        {
            if (KexAlgorithms.R(gkx))
            {
                switch (SessionRequest.uI(message))
                {
                    case 31:
                        if (base.q != 1)
                        {
                            string error = "Received unexpected message SSH_MSG_KEX_DH_GEX_GROUP from server.";
                            throw new ProtocolException(13003, error);
                        }
                        HandleDhGroup(message);
                        base.q = 2;
                        break;
                    case 33:
                        if (base.q != 2)
                        {
                            string error = "Received unexpected message SSH_MSG_KEX_DH_GEX_REPLY from server.";
                            throw new ProtocolException(13003, error);
                        }
                        this.VerifyDhKeyExchangeReply(message);
                        base.q = 3;
                        break;
                    default:
                        return base.HandleUserAuthMessage(message);
                }
            }
            else if (KexAlgorithms.g(gkx))
            {
                // GSS exchange: a 31 packet stores the server token and answers with gssToken, and
                // a 33 packet stores glu. A 32 packet reads the remote value and, when its flag is
                // true, the final token, then completes the exchange without
                // VerifyDhKeyExchangeReply. A 34 packet is turned into error 13003 with the
                // server's text.
                switch (SessionRequest.uI(message))
                {
                    case 31:
                        gssServerToken = message.SS();
                        message = SessionRequest.vo(31);
                        message.SK(gssToken);
                        S(message, true);
                        break;
                    case 33:
                        glu = message.SS();
                        break;
                    case 32:
                        if (KexAlgorithms.m(gkx))
                        {
                            SetRemoteDhKeyBytes(message.SS());
                        }
                        else
                        {
                            SetRemoteDhKey(new DhNumber(1, message.SS()));
                        }
                        message.Sr();
                        if (message.o())
                        {
                            gssServerToken = message.SS();
                            base.q = 3;
                            pK();
                            if (!Y)
                            {
                                SendNewKeys();
                            }
                        }
                        break;
                    case 34:
                        message.l();
                        message.l();
                        string error = message.Sr();
                        message.Sr();
                        throw new ProtocolException(13003, "GSS Key exchange error: " + error);
                    default:
                        return base.HandleUserAuthMessage(message);
                }
            }
            else
            {
                if (SessionRequest.uI(message) == 31)
                {
                    if (base.q != 1)
                    {
                        string error = "Received unexpected message SSH_MSG_KEXDH_REPLY from server.";
                        throw new ProtocolException(13003, error);
                    }
                    this.VerifyDhKeyExchangeReply(message);
                    base.q = 3;
                }
                else
                {
                    return base.HandleUserAuthMessage(message);
                }
            }
            return true;
        }

        /// <summary>
        /// Empty hook for subclasses, called by TryReconnect before each attempt with host, port,
        /// the 1-based attempt number and the remaining count; setting cancel[0] stops
        /// reconnection.
        /// </summary>
        protected internal virtual void OnReconnecting(string host, int port, int attempt, int remaining, int maxRetryCount, int retryInterval, int reserved1, int reserved2, bool[] cancel)
        {
        }

        public override void OnServerStatus(int code, string description)
        {
            base.OnServerStatus(code, description);
            if (this.connectionEvents != null)
            {
                connectionEvents.eV(code, description);
            }
        }

        /// <summary>
        /// Forwards host, port and description only; the extra argument is dropped and the base
        /// method is not called.
        /// </summary>
        public override void OnHostKeyInfo(string host, int port, string description, string extra)
        {
            if (this.connectionEvents != null)
            {
                connectionEvents.Fc(host, port, description);
            }
        }

        /// <summary>
        /// After the base and sink have been notified, gnp is cleared and every channel entry is
        /// removed, so IsUserAuthenticated is false and no channel survives into a later connect.
        /// </summary>
        public override void OnDisconnected(int code, string description)
        {
            base.OnDisconnected(code, description);
            if (this.connectionEvents != null)
            {
                connectionEvents.eU(code, description);
            }
            gnp = false;
            Hashtable channels = SD();
            IEnumerator keys = CollectionHelper.H(channels);
            {
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current;
                    channels.Remove(key);
                }
            }
        }

        /// <summary>
        /// Only notifies the connection sink and never throws; with no sink the error is dropped,
        /// which is why callers that must stop throw their own ProtocolException.
        /// </summary>
        public override void RaiseError(int code, string description)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.eG(code, description);
            }
        }

        /// <summary>
        /// Open, close and end-of-file events send the channel's u() value as a string, while data,
        /// request, message and ready events send channel.B().
        /// </summary>
        protected internal override void OnChannelOpened(SshChannel channel)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.xM(channel.u() + "");
            }
        }

        protected internal override void OnChannelClosed(SshChannel channel)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.xF(channel.u() + "");
            }
        }

        protected internal override void OnChannelEof(SshChannel channel)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.xq(channel.u() + "");
            }
        }

        /// <summary>
        /// Data events pass the value read by data.SS(), whereas request and message events pass
        /// the whole buffer from data.W().
        /// </summary>
        protected internal override void OnChannelData(SshChannel channel, AmqpBuffer data)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.eb(channel.B(), data.SS());
            }
        }

        /// <summary>
        /// The success array is shared with the sink, so the sink's answer becomes visible to the
        /// caller once this returns; with no sink it stays as the caller set it.
        /// </summary>
        protected internal override void OnChannelRequest(SshChannel channel, string requestType, AmqpBuffer data, bool[] success)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.Gb(channel.B(), requestType, data.W(), success);
            }
        }

        protected internal override void OnChannelMessage(SshChannel channel, string messageType, AmqpBuffer data)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.Fe(channel.B(), messageType, data.W());
            }
        }

        protected internal override void OnChannelReady(SshChannel channel)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.xJ(channel.B());
            }
        }


        protected internal virtual void OnCustomAuthPrompt(string[] data)
        {
            if (this.authEvents != null)
            {
                this.authEvents.xL(data);
            }
        }

        /// <summary>
        /// The accept array is shared with the sink, and VerifyDhKeyExchangeReply uses its first
        /// element after this returns, so the sink has the final say on accepting the host key.
        /// </summary>
        protected internal virtual void OnVerifyHostKey(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (this.authEvents != null)
            {
                this.authEvents.p(hostKey, fingerprint, keyAlgorithm, certSubject, certIssuer, status, accept);
            }
        }

        protected internal override void OnAuthBanner(string banner)
        {
            if (authEvents != null)
            {
                authEvents.xh(banner);
            }
        }

        public override void OnAuthError(int code, string description, string detail)
        {
            if (authEvents != null)
            {
                authEvents.FL(code, description, detail);
            }
        }

        /// <summary>
        /// The response array is shared with the sink. AuthenticateUser treats a null left in it as
        /// an empty answer, and without a sink it keeps any pre-filled value such as a matched
        /// password.
        /// </summary>
        protected internal virtual void OnPromptUser(string name, string instruction, string prompt, string[] response, bool echo)
        {
            if (authEvents != null)
            {
                authEvents.rI(name, instruction, prompt, response, echo);
            }
        }

        /// <summary>
        /// As with channel requests, the sink writes its decision into success, which the caller
        /// reads afterwards.
        /// </summary>
        protected internal override void OnGlobalRequest(string requestType, string channelId, byte[] data, bool[] success)
        {
            if (this.connectionEvents != null)
            {
                this.connectionEvents.GG(requestType, channelId, data, success);
            }
        }
    }
}
