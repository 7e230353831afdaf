// The events of XmppAgent. IXmppListener is what the agent
// raises on its owner, 088's IXmppEvents (added/WrapperListeners.cs) member for member in the same order, under the agent's
// calls' names; XmppAgentWrapper (now partial) is that owner and tells each to its sink, IXmppListener2, by its own handler.
// The wrapper's handlers stand in the alphabetical order of the component's events (BuddyUpdate, Connected, ConnectionStatus,
// Disconnected, EndTransfer, Error, IQ, Message, PITrail, Presence, ReadyToSend, SSLServerAuthentication, SSLStatus,
// StartTransfer, SubscriptionRequest, Sync, Transfer), which the handlers of unique parameter lists bear out.
namespace ODataProvider {
    internal interface IXmppListener {
        // 088's IXmppEvents.Lr: a roster entry changed (its index)
        void Ib(int index);

        // 088's IXmppEvents.tP: the connection's status
        void Uz(string host, int code, string message);

        // 088's IXmppEvents.Qr: connected
        void Fh(int code, string description);

        // 088's IXmppEvents.Qv: disconnected
        void FL(int code, string description);

        // 088's IXmppEvents.sc: ready to send
        void YT();

        // 088's IXmppEvents.Qe: an error
        void FI(int code, string description);

        // 088's IXmppEvents.Q: a message
        void F(string id, string node, string domain, string resource, int messageType, string subject, string thread, string body, string html, string other);

        // 088's IXmppEvents.Qu: a protocol line sent (0) or received (1), or a status (2)
        void FY(int direction, string message);

        // 088's IXmppEvents.XL: an iq stanza
        void OI(string iq, string id, string from, string type, bool[] handled);

        // 088's IXmppEvents.sL: the roster received
        void Yw();

        // 088's IXmppEvents.Xc: a presence
        void OL(string node, string domain, string resource, int code, string status);

        // 088's IXmppEvents.td: a subscription request
        void Ga(string node, string domain, bool[] accept);

        // 088's IXmppEvents.y: a file transfer starts
        void V(int direction, string sessionId, string node, string domain, string resource, string[] fileName, string date, long size, bool[] accept);

        // 088's IXmppEvents.W: a block of a file transfer
        void h(int direction, string sessionId, string fileName, long bytesTransferred, int percentDone, byte[] data, bool[] cancel);

        // 088's IXmppEvents.NG: a file transfer ended
        void rn(int direction, string sessionId, string fileName, bool success);
    }

    // The wrapper's sink, as XmppAgentWrapper calls it (one member per event, the SSL ones included)
    internal interface IXmppListener2 {
        void U(int code);
        void M(int code, string text);
        void Y(string jid, int status, string name);
        void a(int code, string text);
        void G(int code, string user, string message, bool success);
        void Y(int code, string text);
        void M(string from, string to, string type, string text, bool[] accept);
        void P(string from, string to, string id, string type, int status, string subject, string body, string html, string thread, string other);
        void C(int code, string description);
        void N(string from, string to, string id, int type, string body);
        void A();
        void p(byte[] data, string from, string to, string id, bool[] handled);
        void v(string version);
        void t(int id, string from, string to, string name, string description, string[] options, string mimeType, long size, bool[] accept);
        void I(string host, string reason, bool[] accept);
        void G();
        void K(int id, string from, string name, long offset, int length, byte[] data, bool[] cancel);
    }

    internal partial class XmppAgentWrapper {
        void IXmppListener.Ib(int index) => OnStatusCode(index);
        void IXmppListener.Fh(int code, string description) => OnTextReceived(code, description);
        void IXmppListener.Uz(string host, int code, string message) => OnRosterItem(host, code, message);
        void IXmppListener.FL(int code, string description) => OnPresence(code, description);
        void IXmppListener.rn(int direction, string sessionId, string fileName, bool success) => OnAuthResult(direction, sessionId, fileName, success);
        void IXmppListener.FI(int code, string description) => OnIqReceived(code, description);
        void IXmppListener.OI(string iq, string id, string from, string type, bool[] handled) => OnSubscription(iq, id, from, type, handled);
        void IXmppListener.F(string id, string node, string domain, string resource, int messageType, string subject, string thread, string body, string html, string other) => OnRawPacket(id, node, domain, resource, messageType, subject, thread, body, html, other);
        void IXmppListener.FY(int direction, string message) => OnErrorReceived(direction, message);
        void IXmppListener.OL(string node, string domain, string resource, int code, string status) => OnChatReceived(node, domain, resource, code, status);
        void IXmppListener.YT() => OnSessionStarted();
        void IXmppListener.V(int direction, string sessionId, string node, string domain, string resource, string[] fileName, string date, long size, bool[] accept) => OnFileReceived(direction, sessionId, node, domain, resource, fileName, date, size, accept);
        void IXmppListener.Ga(string node, string domain, bool[] accept) => OnSecureState(node, domain, accept);
        void IXmppListener.Yw() => OnSessionEnded();
        void IXmppListener.h(int direction, string sessionId, string fileName, long bytesTransferred, int percentDone, byte[] data, bool[] cancel) => OnDataChunk(direction, sessionId, fileName, bytesTransferred, percentDone, data, cancel);
    }
}
