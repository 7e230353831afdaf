// What SmtpSession calls on FtpConnectionBase besides Pop3Client's members, like 088's StreamConnection (the sends to the
// socket or to a queue stream, the body from a file or stream) and MailSession's overrides under SmtpSession's names.
using System;
using System.IO;

namespace OAuthClient {
  internal abstract partial class FtpConnectionBase {
    private int receiveBufferSize;

    // 088's StreamConnection.sourceStream: the stream a message body is read from
    protected internal DataStream cgh;
    // 088's StreamConnection.sourcePath: the file a message body is read from
    protected internal string cgi = "";
    // 088's StreamConnection.bytesSent
    protected internal long cgn;

    // 088's ChannelBase.Connect (vB(true))
    public virtual void Connect() { Km(true); }

    // 088's ChannelBase.Disconnect (vB(false))
    public virtual void Disconnect() { Km(false); }

    // 088's StreamConnection.SetExpectedLength under SmtpSession's name: the auth mechanism
    public virtual void OnStatusChange(int status) { cgm = status; }

    // 088's ChannelBase.GetSetting under SmtpSession's name
    protected internal virtual string AccessProperty(SettingReader setting) { return ApplySetting(setting); }

    // 088's ChannelBase.SetConnectionModeState under SmtpSession's name (MarkClosed calls it)
    internal virtual void SetDisconnectedState() { }

    // 088's ChannelBase.EnsureIdle under SmtpSession's name
    internal virtual void ClearPending() { ResetSession(); }

    // 088's ChannelBase.SetBufferSize: the socket's receive buffer, from the next connect
    public void KQ(int size) { receiveBufferSize = size; }

    // the receive buffer size given to a new connection (0 keeps the system's)
    private void ApplyBufferSize(System.Net.Sockets.TcpClient tcp) {
      if (receiveBufferSize > 0) { tcp.ReceiveBufferSize = receiveBufferSize; }
    }

    // 088's StreamConnection.WaitForResponse: the next reply line into w (a multiline reply's next line)
    public void sK() { k(null, null); }

    // 088's StreamConnection.SendStringTo: text in the charset to the queue stream, or to the server
    public void E(string text, DataStream queue) { B(j.S(text), 1, queue); }

    // 088's StreamConnection.SendBytesTo: to the queue stream (error 304), or to the server; a mode other than 1 counts the bytes sent
    public void B(byte[] data, int mode, DataStream queue) {
      if (queue != null) {
        try {
          queue.AppendBytes(data, 0, data.Length);
        } catch (IOException ex) {
          throw new CryptoException(304, ex.Message);
        }
      } else {
        if (stream == null) { throw new CryptoException(1117, "Action impossible while not connected."); }
        stream.Write(data, 0, data.Length);
      }
      if (mode != 1) {
        cgn += data.Length;
        OnDataChunk(0, cgn, data);
      }
    }

    // 088's StreamConnection.GetSourceLength: the length of the body file (303 when it is missing), 0 without one
    public long S() {
      if (cgi.Length == 0) { return 0; }
      if (!File.Exists(cgi)) { throw new CryptoException(303, "Specified file does not exist."); }
      return new FileInfo(cgi).Length;
    }

    // 088's StreamConnection.TransferFrom: the file sent, with SMTP's dot doubling for encoding 1
    public void D(string path, int mode, int encoding, bool sendLine, DataStream queue) {
      FileStream file;
      try {
        file = new FileStream(path, FileMode.Open, FileAccess.Read);
      } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
        throw new CryptoException(303, "Cannot open file \"" + path + "\".");
      }
      using (file) {
        Pump(file.Read, mode, encoding == 1, queue);
      }
    }

    // 088's StreamConnection.TransferStream: the stream sent, with SMTP's dot doubling for encoding 1
    public void r(DataStream source, int mode, int encoding, bool sendLine, DataStream queue) {
      Pump(source.ReadBlock, mode, encoding == 1, queue);
    }

    // 088's StreamConnection.pumpData: blocks read and sent until the end; a '.' starting a line sent twice when stuffing
    private void Pump(Func<byte[], int, int, int> read, int mode, bool stuff, DataStream queue) {
      byte[] block = new byte[8192];
      bool lineStart = true;
      int n;
      while ((n = read(block, 0, block.Length)) > 0) {
        MemoryBuffer chunk = new MemoryBuffer();
        for (int i = 0; i < n; i++) {
          if (stuff && lineStart && block[i] == '.') { chunk.g('.'); }
          chunk.g(block[i]);
          lineStart = block[i] == '\n';
        }
        B(chunk.t(), mode, queue);
      }
    }

    // 088's StreamConnection.ExtractHeaders: the text up to its first blank line, ending with CRLF ("" for none)
    protected internal static string l(string text) {
      if (text == null || text.Length == 0) { return ""; }
      string all = text.EndsWith("\r", StringComparison.Ordinal) ? text + "\n\r\n" : text + "\r\n\r\n";
      return all.Substring(0, all.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 2);
    }

    // 088's ChannelBase's connection event under SmtpSession's name; nothing in the base raises it
    public virtual void OnConnectionInfo(string host, int port, string description, string detail) { }

    // 088's StreamConnection.OnStarted under SmtpSession's name
    public virtual void OnPhaseChanged(int direction) { }

    // 088's StreamConnection.OnChunkReceived: bytes sent (B raises it)
    public virtual void OnDataChunk(int direction, long transferred, byte[] data) { }

    // 088's StreamConnection.OnFinished under SmtpSession's name
    public virtual void OnPhaseEnd(int direction) { }

    // 088's ChannelBase.OnError (a coded message) under SmtpSession's name
    public virtual void OnCommandText(int code, string text) { }

    // 088's StreamConnection.OnStatus under SmtpSession's name
    public virtual void OnLogMessage(int level, string message) { }
  }
}
