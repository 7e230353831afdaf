/*
 * Wraps a UzB engine and relays its Push, Pop and Notify callbacks to an optional mhT listener.
 * The constructor creates the engine with this relay as the callback target and applies fixed
 * initial settings, ignoring any ProtocolException. ReadBytes maps engine ProtocolException to
 * ErrorCodeException.
 */
using System;
using System.Runtime.Versioning;

namespace ODataProvider {
  internal class ByteEventRelay : IPushBuffer, IDisposable {
    private UzB engine;
    private mhT listener;
    public ByteEventRelay() : this(null) {
    }

    public ByteEventRelay(mhT sink) : this(sink, null) {
    }

    public ByteEventRelay(mhT sink, object owner) {
      listener = sink;
      try {
        engine = new UzB(this, owner == null ? this : owner);
        engine.y(true);
        engine.S(4);
        engine.f(new byte[0]);
        engine.j(0);
      }
      catch (ProtocolException) {
      }
    }

    public void Dispose() {
      if (engine != null) {
        engine.Dispose();
        engine = null;
      }
    }

    public string ReadBytes(string name) {
      try {
        return engine.FL(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    /// <summary>
    /// The byte array is forwarded as the same reference and is not copied.
    /// </summary>
    public virtual void Push(byte[] data) {
      if (listener != null) {
        listener.J(data);
      }
    }

    public virtual void Pop(byte[] data) {
      if (listener != null) {
        listener.T(data);
      }
    }

    public virtual void Notify(int code, string text) {
      if (listener != null) {
        listener.J(code, text);
      }
    }
  }
}
