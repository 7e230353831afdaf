// FtpConnectionBase: what Pop3Client calls on its base (SmtpBase.cs adds SmtpSession's), like 088's StreamConnection over ChannelBase (its short-name pieces: the line
// reply, the error kept and raised, the output file, the progress trackers, the TLS start, the SASL tokens). 088 reads the
// socket on its own thread into OnDataReceived; here the reads are made by the waiting caller (k reads the reply line,
// vO the next line for OnDataReceived), which is the order in which Pop3Client waits for them.
using System;
using System.Buffers;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace OAuthClient {
  internal abstract partial class FtpConnectionBase : DataConnectionBase {
    private TcpClient client;
    private Stream stream;
    private byte[] input = new byte[16384];
    private int inputStart, inputEnd;
    private byte[] terminator = ConfigBase.b;
    private string remoteHost = "";
    private int remotePort;
    private int sslStartMode;
    private CryptoException interrupting;
    private FileStream outputFile;
    private NegotiateAuthentication saslContext;

    // 088's StreamConnection.pendingLine: the last reply line
    protected internal string w;
    // 088's StreamConnection.expectedLength: the auth mechanism (0 USER/PASS, 1 CRAM-MD5, 2 NTLM, 3 APOP, 4 PLAIN, 5 DIGEST-MD5, 6 GSSAPI, 7 XOAUTH2)
    protected internal int cgm;
    // the component's default port (088's ChannelBase keeps it with the remote port)
    protected internal int cgo;
    // 088's ChannelBase.clz: the connection's mode state (Pop3Client sets 3 before a connect)
    protected internal int ciy;
    // 088's ChannelBase.ckf: set with the Kerberos mechanism
    protected internal bool T;
    // 088's ChannelBase.O: the error kept for the end of the action
    protected internal CryptoException gwp;
    // 088's StreamConnection.targetPath: the file a retrieved message is written to
    protected internal string C = "";
    // 088's StreamConnection.progressTrackers: one for each direction
    protected internal ProgressTracker[] h = new ProgressTracker[] { new ProgressTracker(), new ProgressTracker() };
    // 088's ConnectionBase.TextEncoder: the charset of the text sent and received
    protected internal readonly TextCodec j = new TextCodec();

    // 088's StreamConnection(userref, parentLock)
    protected FtpConnectionBase(object owner, object syncRoot) : base(owner, syncRoot) { }

    // 088's ChannelBase.syncRoot under Pop3Client's name
    protected internal object gwt { get { return SyncRoot; } }

    // 088's ChannelBase.connection with its sF (HasData): the input still unread
    protected internal FtpConnectionBase cgw { get { return this; } }

    // 088's TcpSocket.sF: whether read bytes are waiting, or the socket has more
    public bool Gd() { return inputEnd > inputStart || (client != null && client.Available > 0); }

    // 088's ChannelBase.WK: the line terminator
    public void na(byte[] value) { terminator = value; }

    // 088's ChannelBase.VO: the line terminator
    public byte[] CQ() { return terminator; }

    // 088's ChannelBase.SetRemotePort
    public void nq(int port) { remotePort = port; }

    // 088's ChannelBase.VX (GetRemotePort)
    public int CD() { return remotePort; }

    // 088's ChannelBase.vX (SetRemoteHost)
    public void TO(string host) { remoteHost = host ?? ""; }

    // 088's ChannelBase.cm (GetRemoteHost)
    public string se() { return remoteHost; }

    // 088's ChannelBase.LP (GetSslStartMode): 0 automatic, 1 implicit, 2 explicit, 3 none
    public int xo() { return sslStartMode; }

    // 088's ChannelBase.cs: the Kerberos service principal; empty, the callers make it
    public string sX() { return ""; }

    // 088's ChannelBase.Wd: whether connected
    public bool sQ() { return client != null && client.Connected; }

    // 088's ChannelBase.vB (SetConnected)
    public void Km(bool value) { W(value, true); }

    // 088's ChannelBase.U(open, wait): connects to the remote host and port, or closes
    public void W(bool open, bool wait) {
      if (!open) {
        bool was = client != null;
        if (stream != null) { stream.Dispose(); }
        if (client != null) { client.Dispose(); }
        stream = null; client = null; socket = null;
        inputStart = inputEnd = 0;
        if (was) { OnDisconnected(0, ""); }
        return;
      }
      interrupting = null;
      MarkClosed();
      try {
        client = new TcpClient();
        client.ReceiveTimeout = 60000;
        ApplyBufferSize(client);
        client.Connect(remoteHost, remotePort);
      } catch (SocketException ex) {
        client.Dispose();
        client = null;
        OnConnected((int)ex.SocketErrorCode, ex.Message);
        throw new CryptoException(ex);
      }
      socket = client.Client;
      stream = client.GetStream();
      inputStart = inputEnd = 0;
      OnConnected(0, "");
    }

    // 088's StreamConnection.FinishTransfer with ChannelBase.U(true, true): the connection opened, nothing left unread
    public void sv() {
      if (!sQ()) { W(true, true); }
      inputStart = inputEnd = 0;
    }

    // 088's ChannelBase.Kf: TLS over the connection, the server's name checked by the system
    public void xL() {
      if (!sQ()) { throw new CryptoException(1117, "Action impossible while not connected."); }
      SslStream ssl = new SslStream(stream, false);
      try {
        ssl.AuthenticateAsClient(remoteHost);
      } catch (Exception ex) when (ex is IOException || ex is System.Security.Authentication.AuthenticationException) {
        throw new CryptoException(ex);
      }
      stream = ssl;
    }

    // 088's ChannelBase.SetConnectionModeState: the hook before a connect
    internal virtual void MarkClosed() { SetDisconnectedState(); }

    // 088's ChannelBase.EnsureIdle: the last action's errors forgotten
    internal virtual void ResetSession() { gwp = null; interrupting = null; }

    // 088's ChannelBase.vQ: the error kept for the end of the action
    public void Ky(Exception error) { gwp = error == null ? null : error as CryptoException ?? new CryptoException(error); }

    // 088's ChannelBase.sF: the wait ends with the error
    public void GX(CryptoException error) { interrupting = error; }

    // 088's ChannelBase.J: the kept error thrown
    public void P() {
      CryptoException error = gwp;
      if (error != null) { gwp = null; throw error; }
    }

    // 088's ChannelBase.us: the action's wait ended
    public void vX() { interrupting = null; }

    // 088's ChannelBase.uI: the wait ends as interrupted
    public void vI() { interrupting = new CryptoException(301, "Interrupted."); }

    // 088's ChannelBase.Abort
    public virtual void Cancel() { vI(); }

    // 088's ChannelBase.eF: whether received lines go to OnDataReceived; here they do while vO reads them
    public void RX(bool value) { }

    // 088's ChannelBase.uA (doEvents): the next line read and given to OnDataReceived
    public void vO() {
      CryptoException error = interrupting;
      if (error != null) { interrupting = null; throw error; }
      byte[] line = ReadLine();
      if (line == null) { throw new CryptoException(32000, "Connection closed."); }
      OnDataReceived(line, true);
    }

    // 088's StreamConnection.SendCommandLine: the command and its ending sent (none for null), then the reply line read into w
    public void k(string command, string ending) {
      if (command != null) {
        byte[] data = j.S(command + ending);
        stream.Write(data, 0, data.Length);
      }
      byte[] line = ReadLine();
      if (line == null) { throw new CryptoException(32000, "Connection closed."); }
      w = StringUtil.bW(line);
    }

    // one line of input without its terminator; null when the connection has closed
    private byte[] ReadLine() {
      if (stream == null) { throw new CryptoException(1117, "Action impossible while not connected."); }
      while (true) {
        int end = new ReadOnlySpan<byte>(input, inputStart, inputEnd - inputStart).IndexOf(terminator);
        if (end >= 0) {
          byte[] line = new ReadOnlySpan<byte>(input, inputStart, end).ToArray();
          inputStart += end + terminator.Length;
          return line;
        }
        if (inputStart > 0) {
          Array.Copy(input, inputStart, input, 0, inputEnd - inputStart);
          inputEnd -= inputStart;
          inputStart = 0;
        }
        if (inputEnd == input.Length) { Array.Resize(ref input, input.Length * 2); }
        int n;
        try {
          n = stream.Read(input, inputEnd, input.Length - inputEnd);
        } catch (IOException ex) {
          if (ex.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut) {
            throw new CryptoException(201, "Timeout.");
          }
          throw new CryptoException(ex);
        }
        if (n <= 0) { return null; }
        inputEnd += n;
      }
    }

    // 088's StreamConnection.OpenTargetFile: the output file opened at the offset (a new file at 0)
    public void E(long offset) {
      try {
        if (offset == 0 && File.Exists(C)) { File.Delete(C); }
        outputFile = new FileStream(C, FileMode.OpenOrCreate, FileAccess.Write);
        outputFile.SetLength(offset);
        outputFile.Seek(offset, SeekOrigin.Begin);
      } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
        throw new CryptoException(ex, 304, "Cannot open/write file \"" + C + "\".");
      }
    }

    // 088's StreamConnection's write to the local file: the data and its ending, when a file is open
    public void r(byte[] data, byte[] ending) {
      if (outputFile == null) { return; }
      try {
        outputFile.Write(data, 0, data.Length);
        outputFile.Write(ending, 0, ending.Length);
      } catch (IOException ex) {
        throw new CryptoException(ex, 304, "Cannot open/write file \"" + C + "\".");
      }
    }

    // 088's StreamConnection.CloseStreams: the output file closed
    public void i() {
      if (outputFile != null) { outputFile.Dispose(); outputFile = null; }
    }

    // 088's StreamConnection.ComputeCramMd5Response: the base64 challenge's HMAC-MD5 under the password, "user hex" in base64
    public byte[] W(byte[] challenge, string user, string password) {
      byte[] digest = HMACMD5.HashData(StringUtil.aC(password), Convert.FromBase64String(StringUtil.bY(challenge)));
      return StringUtil.aC(Convert.ToBase64String(StringUtil.aC(user + " " + Convert.ToHexString(digest).ToLowerInvariant())));
    }

    // 088's ChannelBase.b: the next base64 token of an NTLM or Kerberos sign-in; an empty challenge starts it
    public string k(string mechanism, string user, string password, string target, string challenge) {
      challenge = (challenge ?? "").Trim();
      if (challenge.Length == 0 || saslContext == null) {
        saslContext?.Dispose();
        saslContext = new NegotiateAuthentication(new NegotiateAuthenticationClientOptions {
          Package = mechanism,
          TargetName = target,
          Credential = string.IsNullOrEmpty(user) ? CredentialCache.DefaultNetworkCredentials : new NetworkCredential(user, password),
        });
      }
      string token = saslContext.GetOutgoingBlob(challenge.Length == 0 ? null : challenge, out NegotiateAuthenticationStatusCode status);
      if (status != NegotiateAuthenticationStatusCode.Completed && status != NegotiateAuthenticationStatusCode.ContinueNeeded) {
        throw new CryptoException(607, mechanism + " authentication failed: " + status + ".");
      }
      return token ?? "";
    }

    // 088's ChannelBase.V: GSSAPI's last step (RFC 4752 3.1), no security layer, the user as authorization identity
    public string o(string challenge, string user) {
      if (saslContext == null) { throw new CryptoException(607, "GSSAPI authentication failed: no security context."); }
      ArrayBufferWriter<byte> offer = new ArrayBufferWriter<byte>();
      NegotiateAuthenticationStatusCode status = saslContext.Unwrap(Convert.FromBase64String((challenge ?? "").Trim()), offer, out bool wasEncrypted);
      if (status != NegotiateAuthenticationStatusCode.Completed || offer.WrittenCount < 4) {
        throw new CryptoException(607, "GSSAPI authentication failed: " + status + ".");
      }
      byte[] identity = System.Text.Encoding.UTF8.GetBytes(user ?? "");
      byte[] answer = new byte[4 + identity.Length];
      answer[0] = 1;
      Array.Copy(identity, 0, answer, 4, identity.Length);
      ArrayBufferWriter<byte> wrapped = new ArrayBufferWriter<byte>();
      status = saslContext.Wrap(answer, wrapped, false, out bool isEncrypted);
      if (status != NegotiateAuthenticationStatusCode.Completed) {
        throw new CryptoException(607, "GSSAPI authentication failed: " + status + ".");
      }
      return Convert.ToBase64String(wrapped.WrittenSpan);
    }

    // 088's ChannelBase.vO (SetOwner): the listener of the events
    public virtual void AttachListener(object listener) { owner = listener; }

    // 088's StreamConnection.SetExpectedLength: the auth mechanism
    public virtual void HandleOption(int option) { cgm = option; }

    // 088's ChannelBase.GetSetting: the base's settings
    protected internal virtual string GetSetProperty(SettingReader setting) { return ApplySetting(setting); }

    // 088's ChannelBase.Reset (vr, ResetState)
    public virtual void Reset() { ResetState(); }

    // the sign-in and sign-out actions; the base has none
    public virtual void Login() { }

    public virtual void Logout() { }

    // 088's ChannelBase's events, raised by the subclass; nothing in the base
    public virtual void OnLineReceived(string host, int port, string text, string ssl) { }

    // 088's StreamConnection.OnStarted
    public virtual void OnStateChanged(int state) { }

    // 088's StreamConnection.OnChunkReceived
    public virtual void OnPartData(int part, long position, byte[] data) { }

    // 088's StreamConnection.OnFinished
    public virtual void NotifyComplete(int part) { }

    // 088's ChannelBase.OnError (a coded message)
    public virtual void OnProgress(int part, string message) { }

    // 088's StreamConnection.OnStatus
    public virtual void OnLog(int level, string message) { }
  }

  // 088's ProgressTracker: the size of a transfer and its percent done
  internal sealed class ProgressTracker {
    // 088's ProgressTracker.totalBytes
    internal long h;
    private int percent = -1;

    // 088's ProgressTracker.UpdatePercent
    internal int a(long done) {
      if (h > 0 && done > 0) { percent = (int)(100 * done / h); }
      return percent;
    }
  }
}
