/*
 * Wraps an XmppAgent and relays its many callbacks to an optional IXmppListener2. The constructor
 * gives the agent this wrapper as its callback target, sets defaults such as the standard XMPP
 * client port 5222 and an auth method list of *, and ignores any ProtocolException during that
 * setup. SendEnvelope builds an Envelope either from raw text or from a code and addresses and
 * hands it to the agent. Like ReadResponse, it rethrows agent ProtocolException as
 * ErrorCodeException.
 */
using System;
using System.Runtime.Versioning;

namespace ODataProvider {
  internal partial class XmppAgentWrapper : IXmppListener, IAsyncNotifier, IDisposable {
    private XmppAgent agent;
    private IXmppListener2 listener;
    public XmppAgentWrapper() : this(null) {
    }

    public XmppAgentWrapper(IXmppListener2 sink) : this(sink, null) {
    }

    public XmppAgentWrapper(IXmppListener2 sink, object owner) {
      listener = sink;
      try {
        // A null owner makes the wrapper its own owner.
        agent = new XmppAgent(this, owner == null ? this : owner);
        agent.SetUserOverride("");
        agent.SetAuthMethods("*");
        agent.SetPort(5222);
        agent.SetServer("");
        agent.SetFileSaveFolder("");
        agent.SetLocalFile("");
        agent.SetXmlBuffer("");
        agent.SetPassword("");
        // Resource starts as a fixed display string, and the other string settings except the auth
        // methods start empty.
        agent.SetResource("IPWorks XMPP Agent");
        agent.SetServerHost("");
        agent.Hu(0);
        agent.HT(3);
        agent.Jc(60);
        agent.SetUserName("");
        agent.SetServerDomain("");
      }
      catch (ProtocolException) {
      }
    }

    /// <summary>
    /// Releases the agent once and nulls the field, so later calls do nothing.
    /// </summary>
    public void Dispose() {
      if (agent != null) {
        agent.Dispose();
        agent = null;
      }
    }

    public void SendEnvelope(string text) {
      try {
        agent.ch(new Envelope(text));
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public void SendEnvelope(int code, string from, string to, string text) {
      try {
        agent.ch(new Envelope(code, from, to, text));
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public string ReadResponse(string name) {
      try {
        return agent.FL(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public virtual void OnStatusCode(int code) {
      if (listener != null) {
        listener.U(code);
      }
    }

    /// <summary>
    /// listener.M, Y and G are overloaded, and each relay picks its overload by argument types, so
    /// OnTextReceived and OnSubscription reach different M members.
    /// </summary>
    public virtual void OnTextReceived(int code, string text) {
      if (listener != null) {
        listener.M(code, text);
      }
    }

    public virtual void OnRosterItem(string jid, int status, string name) {
      if (listener != null) {
        listener.Y(jid, status, name);
      }
    }

    public virtual void OnPresence(int code, string text) {
      if (listener != null) {
        listener.a(code, text);
      }
    }

    public virtual void OnAuthResult(int code, string user, string message, bool success) {
      if (listener != null) {
        listener.G(code, user, message, success);
      }
    }

    public virtual void OnIqReceived(int code, string text) {
      if (listener != null) {
        listener.Y(code, text);
      }
    }

    /// <summary>
    /// accept is shared by reference, so the listener's answer written into it reaches the caller.
    /// </summary>
    public virtual void OnSubscription(string from, string to, string type, string text, bool[] accept) {
      if (listener != null) {
        listener.M(from, to, type, text, accept);
      }
    }

    public virtual void OnRawPacket(string from, string to, string id, string type, int status, string subject, string body, string html, string thread, string other) {
      if (listener != null) {
        listener.P(from, to, id, type, status, subject, body, html, thread, other);
      }
    }

    public virtual void OnErrorReceived(int code, string description) {
      if (listener != null) {
        listener.C(code, description);
      }
    }

    public virtual void OnChatReceived(string from, string to, string id, int type, string body) {
      if (listener != null) {
        listener.N(from, to, id, type, body);
      }
    }

    public virtual void OnSessionStarted() {
      if (listener != null) {
        listener.A();
      }
    }

    /// <summary>
    /// The data array and the handled flag are passed through as the same references, not as
    /// copies.
    /// </summary>
    public virtual void OnBinaryReceived(byte[] data, string from, string to, string id, bool[] handled) {
      if (listener != null) {
        listener.p(data, from, to, id, handled);
      }
    }

    public virtual void OnVersionReceived(string version) {
      if (listener != null) {
        listener.v(version);
      }
    }

    /// <summary>
    /// All nine file-offer arguments, including options and size, are forwarded in order, and
    /// accept works as a shared result slot.
    /// </summary>
    public virtual void OnFileReceived(int id, string from, string to, string name, string description, string[] options, string mimeType, long size, bool[] accept) {
      if (listener != null) {
        listener.t(id, from, to, name, description, options, mimeType, size, accept);
      }
    }

    public virtual void OnSecureState(string host, string reason, bool[] accept) {
      if (listener != null) {
        listener.I(host, reason, accept);
      }
    }

    public virtual void OnSessionEnded() {
      if (listener != null) {
        listener.G();
      }
    }

    /// <summary>
    /// The chunk arguments pass through unchanged, with cancel as a shared slot the listener can
    /// set.
    /// </summary>
    public virtual void OnDataChunk(int id, string from, string name, long offset, int length, byte[] data, bool[] cancel) {
      if (listener != null) {
        listener.K(id, from, name, offset, length, data, cancel);
      }
    }
  }
}
