// ConnectionBase as one accepted connection of a server (MllpConnectionReceiver), like its readable twins 088's
// SecureConnection (over ChannelBase, 089's ProtocolEngine) and 090's SessionBase2 (src/MllpBases.cs): made with
// its server, socket, the server's lock and its id; the socket read until the peer closes it, and sends over it.
using System;
using System.Net.Sockets;

namespace ODataProvider {
    internal abstract partial class ConnectionBase {
        private readonly ServerBase server;
        private readonly string connectionId = "";

        // 088's SecureConnection(server, socket, lock, id): the connection shares its server's lock
        protected ConnectionBase(ServerBase server, Socket socket, object syncRoot, string connectionId) : base(server, server, syncRoot) {
            this.server = server;
            this.connectionId = connectionId;
            BlockingPolicy = new AcceptedSocket(socket);
        }

        // 088's SecureConnection.GetConnectionId: the server's key of the connection
        public string f() { return connectionId; }

        // 088's SecureConnection.process: tells the connect (OnConnected 0, 088's yF), reads the socket until the peer closes it, each chunk as OnDataReceived; then the
        // socket is closed, told as OnDisconnected (0, or the socket error) and the connection leaves the server
        internal void ReceiveLoop() {
            Socket socket = ((AcceptedSocket)BlockingPolicy).Socket;
            byte[] chunk = new byte[8192];
            int code = 0;
            string message = "";
            OnConnected(0, "");
            try {
                int count;
                while ((count = socket.Receive(chunk, 0, ReadCount(chunk.Length), SocketFlags.None)) > 0) {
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

    // An accepted socket as the engine's IConnection (TcpConnection is the full one): 088's
    // BufferedSocketConnection.SendRange, the bytes sent whole; the local host is the socket's own
    internal sealed class AcceptedSocket : IConnection {
        public readonly Socket Socket;

        public AcceptedSocket(Socket socket) { Socket = socket; }

        public void SetLocalHost(string host) { }

        // 088's TcpSocket blocking state: sends are written through
        public bool nO() { return true; }

        public void SendData(byte[] buffer, int offset, int length, int mode, bool blocking) {
            if (!Socket.Connected) {
                throw new ProtocolException(1117, "Action impossible while not connected.");
            }
            Socket.Send(buffer, offset, length, SocketFlags.None);
        }
    }

    internal abstract partial class ProtocolEngine {
        // 088's ChannelBase(userref, parentLock) with the lock given (a server's connection shares its server's)
        internal ProtocolEngine(object owner, object context, object syncRoot) : base(context, syncRoot) {
            this.owner = owner;
        }
    }

    internal partial class Buffers {
        // 088's EmptyBytes(context) with the component's lock given (none: its own)
        public Buffers(object context, object syncRoot) : this(context) {
            if (syncRoot != null) {
                s = syncRoot;
            }
        }
    }
}
