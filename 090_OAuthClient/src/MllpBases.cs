// What MllpClient, MllpConnection and MllpServer call on their bases, like their readable twins in 088: DataConnectionBase
// is 088's ChannelBase (089's ProtocolEngine), SessionBase2 is 088's SecureConnection, OftpSessionBase is 088's SecureServer.
// Only what the three call: the settings hook, the reset, the timer hooks, the connection events (no-ops in the base, as
// 088's chain ends), a send over the component's socket and the server's table of connections.
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace OAuthClient {
  internal abstract class DataConnectionBase {
    protected internal object owner;

    // 088's ChannelBase.syncRoot: the component's lock (the owner's, when it gives one)
    public readonly object SyncRoot;

    // 088's ChannelBase's socket: null until the component is connected (a server connection is made with its socket)
    protected internal Socket socket;

    // 088's ChannelBase(userref, parentLock)
    protected DataConnectionBase(object owner, object syncRoot) {
      this.owner = owner;
      this.SyncRoot = syncRoot ?? new object();
    }

    // 088's ChannelBase.ConfigureParameter: the base handles no setting of its own
    protected internal virtual string ApplySetting(SettingReader setting) { return ""; }

    // 088's ChannelBase.ResetState: the component back to its first state; the base keeps nothing to reset
    public virtual void ResetState() { }

    // 088's ChannelBase.CheckReceiveTimeout: the timer hook of a wait cycle; the base has no timer
    internal virtual void CheckTimeout(int ticks) { }

    // 088's ChannelBase.OnDataReceived: data the component's socket received
    public virtual void OnDataReceived(byte[] data, bool isLast) { }

    // 088's ChannelBase.OnRemoteConnected: the connect result
    public virtual void OnConnected(int code, string description) { }

    // 088's ConnectionBase.OnTransferEvent: an event of the remote side
    public virtual void OnConnectionEvent(string connectionId, int code, string message, string detail) { }

    // 088's ConnectionBase.OnError: an error of the protocol told to the owner
    public virtual void OnError(int code, string message) { }

    // 088's ChannelBase.OnRemoteDisconnected: the connection closed
    public virtual void OnDisconnected(int code, string message) { }

    // 088's ChannelBase.OnLog: a log line
    public virtual void OnLog(int level, string message, string levelName) { }

    // 088's ChannelBase.HandleException: an error caught in a receive callback is told as the error event, not thrown
    public void HandleException(Exception error) {
      OnError(CryptoException.g(error), CryptoException.H(error));
    }

    // 088's ChannelBase.WH (BufferedSocketConnection.Send): the bytes sent over the component's socket
    public void Send(byte[] data) {
      Socket s = socket;
      if (s == null || !s.Connected) {
        throw new CryptoException(1117, "Action impossible while not connected.");
      }
      s.Send(data, 0, data.Length, SocketFlags.None);
    }
  }

  // 088's SecureConnection: one accepted connection of a server, made with its server, socket, lock and id
  internal abstract class SessionBase2 : DataConnectionBase {
    protected internal readonly OftpSessionBase server;
    private readonly string connectionId;

    protected SessionBase2(OftpSessionBase server, Socket socket, object syncRoot, string connectionId) : base(server, syncRoot) {
      this.server = server;
      this.socket = socket;
      this.connectionId = connectionId;
    }

    // 088's SecureConnection.GetConnectionId (the server's key of the connection)
    public string GetConnectionId() { return connectionId; }

    // 088's SecureConnection.process: reads the socket until the peer closes it, each chunk as OnDataReceived, then the
    // socket is closed, told as OnDisconnected (0, or the socket error) and the connection leaves the server
    internal void ReceiveLoop() {
      byte[] chunk = new byte[8192];
      int code = 0;
      string message = "";
      try {
        int count;
        while ((count = socket.Receive(chunk)) > 0) {
          byte[] data = new byte[count];
          Array.Copy(chunk, data, count);
          OnDataReceived(data, false);
        }
      }
      catch (SocketException e) {
        code = e.ErrorCode;
        message = e.Message;
      }
      catch (ObjectDisposedException) {
      }
      socket.Close();
      OnDisconnected(code, message);
      server.RemoveConnection(connectionId, code, message);
    }
  }

  // 088's SecureServer: the server component, which keeps its accepted connections by id
  internal abstract class OftpSessionBase : DataConnectionBase {
    private readonly Hashtable connections = new Hashtable();

    protected OftpSessionBase(object owner, object syncRoot) : base(owner, syncRoot) { }

    // 088's SecureServer.CreateConnection: the connection object of an accepted socket
    protected internal abstract DataConnectionBase CreateConnection(Socket socket, string connectionId);

    // 088's SecureServer.GetConnections: the connections by id
    public Hashtable GetConnections() { return connections; }

    // 088's SecureServer.CheckReceiveTimeouts: the timer hook of a wait cycle; the base has no timer
    internal virtual void CheckTimeouts(int ticks) { }

    // 088's SecureServer.OnClosing, which 088's MllpServer tells as FireConnected: a connection accepted and registered
    protected internal virtual void OnConnected(string connectionId, int port, string address) { }

    // 088's SecureServer.OnAccepting: whether to keep a connection, which the handler can overturn in the array
    protected internal virtual void OnCommit(string connectionId, int port, bool[] commit) { }

    // 088's SecureServer.OnDisconnected
    protected internal virtual void OnDisconnected(string connectionId, int code, string message) { }

    // 088's SecureServer.HandleAccepted: an accepted socket is offered to OnCommit, made a connection under the socket's hash
    // and the time, registered, told as connected and read on its own task
    protected internal bool HandleAccepted(Socket accepted) {
      IPEndPoint remote = (IPEndPoint)accepted.RemoteEndPoint;
      string connectionId = accepted.GetHashCode() + "" + BufferCopier.CurrentTimeMillis();
      bool[] accept = new bool[] { true };
      OnCommit(connectionId, remote.Port, accept);
      if (!accept[0]) {
        accepted.Close();
        return false;
      }
      DataConnectionBase connection = CreateConnection(accepted, connectionId);
      lock (SyncRoot) {
        connections[connectionId] = connection;
      }
      OnConnected(connectionId, remote.Port, remote.Address.ToString());
      SessionBase2 session = connection as SessionBase2;
      if (session != null) {
        System.Threading.Tasks.Task.Run(session.ReceiveLoop);
      }
      return true;
    }

    // 088's SecureServer.RemoveConnection: the connection leaves the table and is told as disconnected
    public void RemoveConnection(string connectionId, int code, string message) {
      lock (SyncRoot) {
        connections.Remove(connectionId);
      }
      OnDisconnected(connectionId, code, message);
    }
  }

  // 088's MllpClientComponent (089's ReceiverEvents): the owner MllpClient raises its events on
  internal interface IClientListener {
    // FireConnected
    void OnConnected(int code, string message);
    // FireError
    void OnConnectionEvent(string connectionId, int code, string message);
    // FireWarning
    void OnError(int code, string message);
    // FireDisconnected
    void OnDisconnected(int code, string message);
    // FireLog
    void OnLog(int level, string message, string levelName);
    // FireAcknowledgement
    void OnHeader(bool positive);
    // FireCommit
    void OnCommit(bool[] commit);
    // FireStartTransfer
    void OnUnknownData();
    // FireTransfer
    void OnBlock(long totalBytes, byte[] data);
    // FireEndTransfer
    void OnBlockEnd();
  }

  // 088's MllpServer's owner (IServerEvents with the MLLP events): the owner MllpServer raises its events on
  internal interface IServerListener {
    void OnConnected(string connectionId, int port, string address);
    // FireConnectionRequest
    void OnCommit(string connectionId, int port, bool[] accept);
    void OnDisconnected(string connectionId, int code, string message);
    // FireEndTransfer
    void OnUnframedData(string connectionId);
    // FireStartTransfer
    void OnEolReceived(string connectionId);
    // FireTransfer
    void OnBlockData(string connectionId, long totalBytes, byte[] data);
    // FireLog
    void OnConnectionEvent(string connectionId, int level, string message, string levelName);
    // FireWarning
    void OnError(string connectionId, int code, string message);
    // FireAcknowledgement
    void OnHeaderDetected(string connectionId, bool positive);
    // FireCommit
    void OnCommitResult(string connectionId, bool[] commit);
  }
}
