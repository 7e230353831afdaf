using System;
using System.Collections;
using System.Net.Sockets;

namespace SqlFunctions {
internal sealed class MessageDispatcher : SessionBase, IDataSink {
    private void SetConnection(bool b)
    {
        connection.Mg(60);
        connection.my(b);
        connection.Mg(connectionInfo.u());
    }

    private void AccumulatePacket(byte[] data, string host, int port)
    {
        // Queues are keyed by "host:port", so each remote endpoint gets its own reassembly buffer
        // and interleaved data from different endpoints never mixes.
        string hostPort = host + ":" + port;
        ParameterSet2 q = null;

        if (queues.ContainsKey(hostPort)) {
            q = (ParameterSet2)(ArrayUtility.s(queues, hostPort));
        } else {
            //Adds a new queue for the key (hostPort).
            q = new ParameterSet2();
            ArrayUtility.H(queues, hostPort, q);
        }
        q.k(data);

        //See if we have a complete packet to send to the listener.
        // The count is compared against payload plus prefix before each frame is handed on and
        // its bytes are removed from the queue.
        while (q.k() >= 4) {
            int packetLength = ByteUtility.G(q.e(), 0, 4);
            if (q.k() < packetLength + 4) {
                break;
            }
            connectionInfo.yh(q.cp(4), host, port);
            // This removes the prefix and the payload together, so the next frame's prefix moves
            // to offset 0.
            q.L(0, packetLength + 4);
        }
    }

    #region Methods

    //Class constructor.
    public MessageDispatcher(object sink, object owner, IConnectionInfo info) {
        connectionInfo = info;
        if (sink is ILogSink) {
            logSink = (ILogSink)sink;
        }
        connection = new ConnectionHost(this, owner);
    }

    public bool IsActive() {
        return active;
    }

    public void SetActive(bool b) {
        if(IsActive() && b) {
            throw new CngException(104, "Control is already Active.");
        }

        active = b;
        // Each activation or deactivation drops every partial frame still being reassembled.
        queues = new Hashtable();
        if(!b) {
            SetConnection(false);
        }
    }

    //Called when data is sent.
    public void ProcessData(byte[] aa, int ab) {
        // Null or zero-length sends are dropped, so no empty frame with a zero prefix is ever
        // written.
        if (aa == null || ab == 0) {
            return;
        }

        // A 4-byte length prefix goes in front of the payload, and the byte count grows to match.
        // AccumulatePacket on the receiving side depends on this framing.
        aa = ByteUtility.Qw(ByteUtility.vc(ab), aa);                //length prefix.
        ab += 4;

        string host = connectionInfo.IM();
        int port = connectionInfo.IS();
        connection.MW(0);
        // An open connection is reused only if it still points at the current remote host and
        // port. Otherwise it is closed and reopened on the new target.
        if (connection.Db()) {
            //check if the remote host and port are the same as ones previously set
            if (!connection.DP().Equals(host) || connection.DG() != port) {
                //If the previous remote host and port are not the same,
                // close the old one, and then open a new data connection.
                SetConnection(false);

                connection.WH(host);
                connection.WZ(port);
                SetConnection(true);
            }
        } else {
            // Local host and port are only set before a connection is first opened. A reconnect to
            // a new remote keeps the earlier local binding.
            connection.SetLocalHost(connectionInfo.IB());
            connection.SetLocalPort(connectionInfo.IT());
            connection.WH(host);
            connection.WZ(port);
            SetConnection(true);
        }
        connection.m(aa, 0, ab);
    }

    public void Flush() {
        ((JsonReaderBase)connection).b();
    }


    //Called when an exception occurs while sending data.
    public void OnError(System.Exception error) {
        connection.f(error);
    }

    public void Finish() {
        connection.DF();
    }
    #endregion

    #region Events

    public void OnBegin(int xp0, string xp1) {
    }

    public void OnHeader(string xp0, int xp1, string xp2) {

    }

    //Called when data is ready to be returned.
    public void OnData(byte[] xp0, bool xp1) {
        // Incoming data is credited to the endpoint the connection currently points at.
        AccumulatePacket(xp0, connection.DP(), connection.DG());
    }

    public void OnEnd(int xp0, string xp1) {

    }

    public void OnLogEvent(int xp0, string xp1) {
        NotifyLog(xp0, xp1);
    }

    public void NotifyLog(int xp0, string xp1) {
        if (logSink != null) {
            logSink.J(xp0, xp1);
        }
    }

    #endregion

    #region Internal Use

    public void OnFlush() {

    }

    private IConnectionInfo connectionInfo;
    private ILogSink logSink;
    private ConnectionHost connection;
    private Hashtable queues = new Hashtable();

    private bool active;

    #endregion

    #region Interface implementations

    public void OnWarning(string server) { }

    public void OnPart(byte[] data, string remoteHost, string remoteHostIP, string remoteHostPort, bool[] connectedIPVersions) { }

    #endregion
}
}
