// What DigestAuthenticator.cs's SmtpSession calls on MailConnectionBase (088's StreamConnection) besides XmppAgent's
// members, like 090's FtpConnectionBase (FtpConnectionBase.cs and SmtpBase.cs) and 088's StreamConnection: the hooks
// under SmtpSession's names, the reply line read into J over ProtocolEngine's wait cycle (ha), the sends to the server or a
// queue stream, the message body from a file or a stream, the progress trackers and the CRAM-MD5 response.
using System;
using System.IO;

namespace ODataProvider {
    internal partial class MailConnectionBase {
        private readonly ByteBuffer input = new ByteBuffer();
        private byte[] terminator = Buffers.h;

        // 088's ChannelBase's default port (090's cgo)
        protected internal int cep;

        // 088's ChannelBase.ckf: set with the Kerberos mechanism (6)
        protected internal bool cez;

        // 088's StreamConnection.expectedLength: the auth mechanism (0 LOGIN, 1 CRAM-MD5, 2 NTLM, 4 PLAIN, 6 GSSAPI, 7 XOAUTH2)
        protected internal int cem;

        // 088's StreamConnection.sourceStream: the stream a message body is read from
        protected internal ByteSink ceh;

        // 088's StreamConnection.sourcePath: the file a message body is read from
        protected internal string T = "";

        // 088's StreamConnection.bytesSent
        protected internal long cen;

        // 088's StreamConnection.progressTrackers: one for each direction
        protected internal TransferProgress[] ceo = new TransferProgress[] { new TransferProgress(), new TransferProgress() };

        // 088's ChannelBase.vr (ResetOnStart) under SmtpSession's name
        public virtual void ResetSession() { }

        // 088's ChannelBase.ReadProperty (GetOrSetOption) under SmtpSession's name
        protected internal virtual string ReadOrWriteProperty(ArgumentReader option) { return base.SetOption(option); }

        // 088's ChannelBase.Connect (vB(true))
        public virtual void Connect() { SetConnectedState(true); }

        // 088's ChannelBase.SetConnectionModeState under SmtpSession's name
        internal virtual void SetDefaultMode() { }

        internal override void OnSslChanged() { SetDefaultMode(); }

        // 088's ChannelBase.EnsureIdle (Z) under SmtpSession's name
        internal virtual void ResetBase() { Z(); }

        // 088's StreamConnection.SetAuthMechanism under SmtpSession's name (090's OnStatusChange)
        public virtual void OnStageChanged(int mechanism) { cem = mechanism; }

        // 088's ChannelBase.Xj (ReportWarning) under SmtpSession's name: the connection's status (host, code, message, extra)
        public virtual void OnServerResponse(string host, int code, string message, string extra) { }

        // 088's StreamConnection.OnStarted: a transfer starts
        public virtual void OnMessageStart(int direction) { }

        // 088's StreamConnection.OnChunkReceived: bytes sent (d raises it)
        public virtual void OnReceivedData(int direction, long transferred, byte[] data) { }

        // 088's StreamConnection.OnFinished: a transfer ends
        public virtual void OnMessageEnd(int direction) { }

        // 088's ChannelBase.OnError: a coded message; nothing in the base raises it
        public virtual void OnStatusText(int code, string text) { }

        // 088's StreamConnection.OnStatus under SmtpSession's name: a line sent (0), received (1), or a status (2)
        public virtual void OnStatusMessage(int level, string message) { }

        // 088's ChannelBase.WK: the line terminator
        public void Ws(byte[] value) { terminator = value; }

        // 088's ChannelBase.SetBufferSize: the socket's receive buffer, from the next connect (ProtocolEngine.d)
        public void qa(int size) { receiveBufferSize = size; }

        // 088's StreamConnection.FinishTransfer with ChannelBase.U(true, true): the connection opened, nothing left unread
        public void LL() {
            if (!Lr()) {
                d(true, true);
            }
            input.i();
        }

        // 088's ChannelBase.vB (SetConnected)
        public void qr(bool connected) { SetConnectedState(connected); }

        // 088's ChannelBase.uI: the wait ends as interrupted
        public void ep() { YT(new ProtocolException(301, "Interrupted.")); }

        // the bytes received are kept until a line is read (XmppAgent reads its stanzas in its own override)
        public override void OnDataReceived(byte[] data, bool complete) { input.H(data); }

        // 088's StreamConnection.SendCommandLine: the command and its ending sent (none for null), then the reply line read into J
        public void N(string command, string ending) {
            if (command != null) {
                Wo(ResponseDecoder.f(command + ending));
            }
            J = ReadLine();
        }

        // 088's StreamConnection.WaitForResponse: the next reply line into J
        public void Le() { J = ReadLine(); }

        // one line of input without its terminator, waited for cycle by cycle (ha: the timeout and interruptions)
        private string ReadLine() {
            while (true) {
                int end = input.H(terminator, 0);
                if (end >= 0) {
                    byte[] all = input.K();
                    input.K(0, end + terminator.Length);
                    return ResponseDecoder.l(StringHelper.FD(all, 0, end));
                }
                if (!Lr()) {
                    throw new ProtocolException(1117, "Action impossible while not connected.");
                }
                ha();
            }
        }

        // 088's StreamConnection.SendStringTo: text in the charset to the queue stream, or to the server
        public void S(string text, ByteSink queue) { d(ResponseDecoder.f(text), 1, queue); }

        // 088's StreamConnection.SendBytesTo: to the queue stream (error 304), or to the server; a mode other than 1 counts the bytes sent
        public void d(byte[] data, int mode, ByteSink queue) {
            if (queue != null) {
                try {
                    queue.qb(data);
                }
                catch (IOException ex) {
                    throw new ProtocolException(304, ex.Message);
                }
            }
            else {
                Wo(data);
            }
            if (mode != 1) {
                cen += data.Length;
                OnReceivedData(0, cen, data);
            }
        }

        // 088's StreamConnection.GetSourceLength: the length of the body file (303 when it is missing), 0 without one
        public new long o() {
            if (T.Length == 0) {
                return 0;
            }
            if (!File.Exists(T)) {
                throw new ProtocolException(303, "Specified file does not exist.");
            }
            return new FileInfo(T).Length;
        }

        // 088's StreamConnection.TransferFrom: the file sent, with SMTP's dot doubling for encoding 1
        public void C(string path, int mode, int encoding, bool sendLine, ByteSink queue) {
            FileStream file;
            try {
                file = new FileStream(path, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
                throw new ProtocolException(303, "Cannot open file \"" + path + "\".");
            }
            using (file) {
                Pump(file.Read, mode, encoding == 1, queue);
            }
        }

        // 088's StreamConnection.TransferStream: the stream sent, with SMTP's dot doubling for encoding 1
        public void f(ByteSink source, int mode, int encoding, bool sendLine, ByteSink queue) {
            Pump(source.Read, mode, encoding == 1, queue);
        }

        // 088's StreamConnection.pumpData: blocks read and sent until the end; a '.' starting a line sent twice when stuffing
        // (MimeBuilder.Stuff, KK's doubling carried across blocks)
        private void Pump(Func<byte[], int, int, int> read, int mode, bool stuff, ByteSink queue) {
            byte[] block = new byte[8192];
            bool lineStart = true;
            int n;
            while ((n = read(block, 0, block.Length)) > 0) {
                d(stuff ? MimeBuilder.Stuff(block, 0, n, ref lineStart) : block.AsSpan(0, n).ToArray(), mode, queue);
            }
        }

        // 088's StreamConnection.ExtractHeaders: the text up to its first blank line, ending with CRLF ("" for none)
        protected internal static string m(string text) {
            if (text == null || text.Length == 0) {
                return "";
            }
            string all = text.EndsWith("\r", StringComparison.Ordinal) ? text + "\n\r\n" : text + "\r\n\r\n";
            return all.Substring(0, all.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 2);
        }

        // 088's StreamConnection.ComputeCramMd5Response: the base64 challenge's HMAC-MD5 under the password, "user hex" in base64
        public byte[] X(byte[] challenge, string user, string password) {
            byte[] digest = System.Security.Cryptography.HMACMD5.HashData(StringHelper.WM(password), StringHelper.l(StringHelper.Wj(challenge)));
            return StringHelper.WM(Convert.ToBase64String(StringHelper.WM(user + " " + Convert.ToHexString(digest).ToLowerInvariant())));
        }
    }

    internal abstract partial class ProtocolEngine {
        // 088's ChannelBase.bufferSize: the receive buffer given to a new connection (0 keeps the system's)
        protected internal int receiveBufferSize;
    }

    // 088's ProgressTracker (090's): the bytes a transfer will take and its percent done
    internal sealed class TransferProgress {
        // 088's ProgressTracker.totalBytes
        internal long P;
        private int percent = -1;

        // 088's ProgressTracker.UpdatePercent
        internal int C(long done) {
            if (P > 0 && done > 0) {
                percent = (int)(100 * done / P);
            }
            return percent;
        }
    }
}
