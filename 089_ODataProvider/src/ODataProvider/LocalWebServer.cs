// LocalWebServer, the local listener on which OAuthClient catches the browser's sign-in
// redirect, like its readable twin 088's HttpGetHandler (a SecureServer there; here the built TcpServerBase, 089's listener):
// a connection's request line "GET <path> HTTP/1.1" hands the path to OAuthClient.HandleRedirect while the server is enabled
// (B), and OAuthClient writes its answer (m) and closes the connection (A). y/C start and shut it down (088's Start and
// Shutdown), TG/He whether it serves HTTPS (088's Lc/nD; then the certificate Hr, 088's nZ, is required), ha one wait cycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ODataProvider {
    internal sealed class LocalWebServer : TcpServerBase {
        private readonly OAuthClient client;
        private bool enabled;
        private bool secure;
        private int nextId;
        private readonly Dictionary<string, Stream> connections = new Dictionary<string, Stream>();

        // 088's HttpGetHandler(owner, lock)
        public LocalWebServer(OAuthClient owner, object context) : base(owner, context) {
            client = owner;
        }

        // 088's HttpGetHandler.SetEnabled: while enabled, a GET's path goes to the client
        public void B(bool value) { enabled = value; }

        // 088's ChannelBase.Lc/nD: whether the server is an HTTPS one
        public bool TG() { return secure; }

        public void He(bool value) { secure = value; }

        // 088's ChannelBase.nZ: the server's certificate
        public void Hr(Envelope certificate) { NN(certificate); }

        // 088's HttpGetHandler.Start(localHost, port): any earlier listener stopped, then listening on the host (if given) and port
        public void y(string localHost, int port) {
            C();
            if (!StringHelper.ia(localHost)) cY(localHost);
            cn(port);
            TW(secure ? 1 : 3);
            SetListening(true);
        }

        // 088's HttpGetHandler.Shutdown: disabled, the listener stopped and the connections closed
        public void C() {
            enabled = false;
            Stop();
            lock (s) {
                foreach (Stream stream in connections.Values) stream.Dispose();
                connections.Clear();
            }
        }

        // 088's ChannelBase.uA: one wait cycle, the lock given up for up to 20 ms
        public void ha() {
            lock (s) {
                Monitor.Wait(s, 20);
            }
        }

        // 088's SecureServer.WriteBytes and Disconnect: the answer written to a connection, the connection closed
        public void m(string connectionId, byte[] data) {
            Stream stream;
            lock (s) {
                connections.TryGetValue(connectionId, out stream);
            }
            if (stream == null) throw new ProtocolException(126, "Invalid connectionID.");
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        public void A(string connectionId) {
            Stream stream;
            lock (s) {
                if (connections.TryGetValue(connectionId, out stream)) connections.Remove(connectionId);
            }
            if (stream != null) stream.Dispose();
        }

        // 088's HttpGetHandler.HasFreeSlot: a slot is always free, every connection is accepted
        protected internal override bool HasFreeConnectionSlot() { return true; }

        // 088's SecureServer accepting a connection: it is read on its own thread (TLS first when the server is secure)
        protected internal override bool HandleConnection(Socket socket) {
            string id = (++nextId).ToString();
            Thread reader = new Thread(() => Serve(id, socket)) { IsBackground = true, Name = "LocalWebServer " + id };
            reader.Start();
            return true;
        }

        // 088's HttpGetHandler.OnDataSent: lines gathered until one ends; a "GET <path> HTTP/..." line gives the path to the
        // client; other lines are dropped
        private void Serve(string id, Socket socket) {
            Stream stream = new NetworkStream(socket, true);
            try {
                if (secure) {
                    SslStream tls = new SslStream(stream, false);
                    tls.AuthenticateAsServer(NN().Certificate());
                    stream = tls;
                }
                lock (s) {
                    connections[id] = stream;
                }
                StringBuilder line = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) >= 0) {
                    if (b != '\n') {
                        if (b != '\r') line.Append((char)b);
                        continue;
                    }
                    string text = line.ToString();
                    line.Clear();
                    if (enabled && text.StartsWith("GET ", StringComparison.Ordinal) && text.Length > 5 && text.IndexOf(' ', 5) >= 0) {
                        client.HandleRedirect(id, text.Substring(4, text.IndexOf(' ', 5) - 4));
                    }
                    lock (s) {
                        if (!connections.ContainsKey(id)) return;
                        Monitor.PulseAll(s);
                    }
                }
            } catch (Exception error) when (error is IOException || error is ObjectDisposedException || error is System.Security.Authentication.AuthenticationException) {
            } finally {
                A(id);
            }
        }
    }

    internal sealed partial class Envelope {
        // the X.509 certificate (the local HTTPS server presents it)
        internal System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate() { return certificate; }
    }
}
