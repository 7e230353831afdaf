// What MllpServer calls on its base, like its readable twins 088's SecureServer (over TcpListenerBase, 089's TcpServerBase)
// and 090's OftpSessionBase (090_OAuthClient/src/MllpBases.cs): the accepted connections kept by id, each made by
// CreateConnection and told as connected, committed and disconnected (no-ops in the base, as 088's chain ends).
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace ODataProvider {
    internal abstract class ServerBase : TcpServerBase {
        private readonly Hashtable connections = new Hashtable();

        // 088's SecureServer(userref, parentLock)
        internal ServerBase(object owner, object context) : base(owner, context) { }

        // 088's SecureServer.CreateConnection: the connection object of an accepted socket
        protected internal abstract ProtocolEngine CreateConnection(Socket socket, string connectionId);

        // 088's SecureServer.GetConnections: the connections by id
        public Hashtable TN() { return connections; }

        // 088's SecureServer.OnClosing (MllpServer's FireConnected): a connection accepted and registered
        protected internal virtual void OnConnected(string connectionId, int port, string address) { }

        // 088's SecureServer.OnAccepting: whether to keep a connection, which the handler can overturn in the array
        protected internal virtual void OnCommit(string connectionId, int port, bool[] commit) { }

        // 088's SecureServer.OnDisconnected
        protected internal virtual void OnDisconnected(string connectionId, int code, string message) { }

        // 088's SecureServer.HasFreeSlot limits the connections to its MaxConnections; nothing in 089 sets such a limit, so a
        // slot is always free
        protected internal override bool HasFreeConnectionSlot() { return true; }

        // 088's SecureServer.HandleAccepted: an accepted socket is offered to OnCommit, made a connection under the socket's
        // hash and the time, registered, told as connected and read on its own task
        protected internal override bool HandleConnection(Socket accepted) {
            IPEndPoint remote = (IPEndPoint)accepted.RemoteEndPoint;
            string connectionId = accepted.GetHashCode() + "" + Clock2.Now2();
            bool[] accept = new bool[] { true };
            OnCommit(connectionId, remote.Port, accept);
            if (!accept[0]) {
                return false;
            }
            ProtocolEngine connection = CreateConnection(accepted, connectionId);
            connections[connectionId] = connection;
            OnConnected(connectionId, remote.Port, remote.Address.ToString());
            if (connection is ConnectionBase session) {
                System.Threading.Tasks.Task.Run(session.ReceiveLoop);
            }
            return true;
        }

        // 088's SecureServer.RemoveConnection: the connection leaves the table and is told as disconnected
        public void RemoveConnection(string connectionId, int code, string message) {
            lock (s) {
                connections.Remove(connectionId);
            }
            OnDisconnected(connectionId, code, message);
        }
    }

    // 088's MllpServer's owner (IServerEvents with the MLLP events), 090's IServerListener: MllpServer raises its events on it
    internal interface ServerListener {
        // FireConnected
        void Gp(string connectionId, int port, string address);
        // FireConnectionRequest
        void GD(string connectionId, int port, bool[] accept);
        // FireDisconnected
        void Gz(string connectionId, int code, string message);
        // FireEndTransfer
        void wa(string connectionId);
        // FireStartTransfer
        void wO(string connectionId);
        // FireTransfer
        void bO(string connectionId, long totalBytes, byte[] data);
        // FireLog
        void Ur(string connectionId, int level, string message, string levelName);
        // FireError
        void ba(string connectionId, int code, string message);
        // FireAcknowledgement
        void Jx(string connectionId, bool positive);
        // FireCommit
        void Jk(string connectionId, bool[] commit);
    }

    internal static partial class CollectionHelper {
        // 088's DictionaryUtil.keys: the keys of a table, walked over a copy
        public static IEnumerator H(IDictionary table) { return new ArrayList(table.Keys).GetEnumerator(); }
    }
}
