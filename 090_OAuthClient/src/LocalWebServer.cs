// The local web server that catches the browser's redirect for OAuthAuthorizer.cs: LocalWebServer is 088's HttpGetHandler,
// ListeningWebServer the part of 088's SecureServer/TcpListenerBase it uses (a TCP listener, TLS when secure, connections by
// id, a line handed on as it ends, bytes written to a connection, a connection closed), and ResponseWaiter 088's BatchWriter.
// The listener is pumped on the caller's thread (vO), as OAuthAuthorizer pumps it while it waits for the browser.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;

namespace OAuthClient {
  internal abstract class ListeningWebServer {
    private sealed class Connection {
      public TcpClient Client;
      public Stream Stream;
      public MemoryStream Line = new MemoryStream();
    }

    private TcpListener listener;
    private readonly Dictionary<string, Connection> connections = new Dictionary<string, Connection>();
    private int nextId;
    private int port;
    private string localHost = "";
    private bool secure;
    private IProgressHandler certificate;

    // 088's TcpListenerBase.Listening: whether the listener is open
    public bool k() { return listener != null; }

    // 088's ChannelBase.Lc/nD: whether the server speaks TLS
    public bool xV() { return secure; }

    public void PV(bool value) { secure = value; }

    // 088's ChannelBase.GetIdleTimeout/em: the local port (the one taken once listening, when 0 was asked)
    public int sI() { return port; }

    public void Rh(int value) { port = value; }

    // 088's ChannelBase.GetConnectionTimeout: the host the listener is bound to
    public string sp() { return localHost.Length > 0 ? localHost : "localhost"; }

    // 088's ChannelBase.nZ: the server's certificate for TLS
    public void Pb(IProgressHandler value) { certificate = value; }

    // 088's TcpListenerBase start: listens on the host (the loopback address when empty) and port
    protected void Listen(string host) {
      localHost = host ?? "";
      IPAddress address = IPAddress.Loopback;
      if (localHost.Length > 0 && !IPAddress.TryParse(localHost, out address)) {
        address = localHost.Equals("localhost", StringComparison.OrdinalIgnoreCase) ? IPAddress.Loopback : Dns.GetHostAddresses(localHost)[0];
      }
      try {
        listener = new TcpListener(address, port);
        listener.Start();
      } catch (SocketException ex) {
        listener = null;
        throw new CryptoException(ex, 106, "Could not start the web server on port " + port + ": " + ex.Message);
      }
      port = ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    // 088's TcpListenerBase.Stop: the listener closed (open connections stay until closed)
    public void F() {
      if (listener != null) {
        listener.Stop();
        listener = null;
      }
    }

    // the listener and every connection closed
    protected void CloseAll() {
      F();
      foreach (string id in new List<string>(connections.Keys)) {
        D(id);
      }
    }

    // 088's SecureServer.WriteBytes
    public void u(string connectionId, byte[] data) {
      if (connections.TryGetValue(connectionId, out Connection connection)) {
        connection.Stream.Write(data, 0, data.Length);
        connection.Stream.Flush();
      }
    }

    // 088's SecureServer.Disconnect
    public void D(string connectionId) {
      if (connections.TryGetValue(connectionId, out Connection connection)) {
        connections.Remove(connectionId);
        try {
          connection.Stream.Dispose();
          connection.Client.Dispose();
        } catch (Exception) {
        }
      }
    }

    // one pass of the server: new connections taken (TLS negotiated when secure), what came in read and handed on line by line
    public void vO() {
      while (listener != null && listener.Pending()) {
        TcpClient client = listener.AcceptTcpClient();
        Stream stream = client.GetStream();
        if (secure) {
          SslStream tls = new SslStream(stream, false);
          tls.AuthenticateAsServer(certificate.Certificate());
          stream = tls;
        }
        connections[(++nextId).ToString()] = new Connection { Client = client, Stream = stream };
      }
      foreach (KeyValuePair<string, Connection> entry in new List<KeyValuePair<string, Connection>>(connections)) {
        Connection connection = entry.Value;
        if (connection.Client.Available <= 0) {
          continue;
        }
        byte[] buffer = new byte[connection.Client.Available];
        int count = connection.Stream.Read(buffer, 0, buffer.Length);
        for (int i = 0; i < count && connections.ContainsKey(entry.Key); i++) {
          connection.Line.WriteByte(buffer[i]);
          if (buffer[i] == '\n') {
            byte[] line = connection.Line.ToArray();
            connection.Line.SetLength(0);
            OnDataIn(entry.Key, line, true);
          }
        }
      }
    }

    // 088's SecureServer.OnDataSent: a line that came in on a connection
    protected abstract void OnDataIn(string connectionId, byte[] data, bool endOfLine);
  }

  internal sealed class LocalWebServer : ListeningWebServer {
    private readonly OAuthAuthorizer authorizer;
    private bool enabled;

    public LocalWebServer(OAuthAuthorizer owner, object context) {
      authorizer = owner;
    }

    // 088's HttpGetHandler.SetEnabled/IsEnabled
    public void x(bool value) { enabled = value; }

    public bool j() { return enabled; }

    // 088's HttpGetHandler.Start: any earlier listener stopped first, then listening on the host and port
    public void c(string localHost, int port) {
      k();
      Rh(port);
      Listen(localHost);
    }

    // 088's HttpGetHandler.Shutdown: disabled, the listener and its connections closed, a last pass of the authorizer's wait
    public new void k() {
      enabled = false;
      CloseAll();
      authorizer.ProcessWaitMessages(20);
    }

    // 088's HttpGetHandler.OnDataSent: a GET request line's path handed to the authorizer; other lines are dropped
    protected override void OnDataIn(string connectionId, byte[] data, bool endOfLine) {
      if (!enabled || data.Length == 0) {
        return;
      }
      string line = StringUtil.bY(data).TrimEnd('\r', '\n');
      if (line.StartsWith("GET ", StringComparison.Ordinal) && line.Length > 5) {
        int end = line.LastIndexOf(' ');
        if (end > 4) {
          authorizer.HandleRedirect(connectionId, line.Substring(4, end - 4));
        }
      }
    }
  }

  // 088's BatchWriter: redirects queued by another thread and replayed later under the shared lock, in arrival order
  internal sealed class ResponseWaiter {
    private readonly OAuthAuthorizer authorizer;
    private readonly object gwt;
    private int state;
    private readonly List<string> connectionIds = new List<string>();
    private readonly List<string> requests = new List<string>();

    public ResponseWaiter(OAuthAuthorizer owner, object context) {
      authorizer = owner;
      gwt = owner.gwt;
    }

    // 088's BatchWriter.Flush
    public void D() {
      lock (gwt) {
        int pending = state;
        state = 0;
        if (pending == 1) {
          for (int index = 0; index < requests.Count; index++) {
            authorizer.HandleRedirect(connectionIds[index], requests[index]);
          }
          requests.Clear();
          connectionIds.Clear();
        }
        ArrayHelper.S(gwt);
      }
    }

    // 088's BatchWriter.IsEmpty
    public bool u() { return state == 0; }

    // 088's BatchWriter.Enqueue (the caller holds the lock)
    public void x(string connectionId, string request) {
      state = 1;
      connectionIds.Add(connectionId);
      requests.Add(request);
    }
  }
}
