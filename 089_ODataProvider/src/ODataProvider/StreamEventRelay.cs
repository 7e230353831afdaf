/*
 * Wraps a StreamEngine and forwards its line, block, flag and text callbacks to an optional
 * IStreamListener. The constructor creates the engine with this relay as the callback target, sets
 * one initial flag, and ignores any ProtocolException during setup. ReadValue turns engine
 * ProtocolException into ErrorCodeException. Dispose releases the engine and nulls it, so repeat
 * calls do nothing.
 */
using System;
using System.Runtime.Versioning;

namespace ODataProvider {
  internal class StreamEventRelay : StreamBase, IDisposable {
    private StreamEngine engine;
    private IStreamListener listener;
    public StreamEventRelay() : this(null) {
    }

    public StreamEventRelay(IStreamListener sink) : this(sink, null) {
    }

    public StreamEventRelay(IStreamListener sink, object owner) {
      listener = sink;
      try {
        engine = new StreamEngine(this, owner == null ? this : owner);
        engine.H(false);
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

    public string ReadValue(string name) {
      try {
        return engine.FL(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public virtual void OnLineReceived(int code, string text) {
      if (listener != null) {
        listener.I(code, text);
      }
    }

    /// <summary>
    /// The listener can write into cancel, and because the array is shared the caller sees that
    /// value.
    /// </summary>
    public virtual void OnBlockReceived(long position, int offset, int length, bool[] cancel) {
      if (listener != null) {
        listener.u(position, offset, length, cancel);
      }
    }

    public virtual void OnFlagChanged(string name, bool value) {
      if (listener != null) {
        listener.p(name, value);
      }
    }

    public virtual void OnTextReceived(string text) {
      if (listener != null) {
        listener.t(text);
      }
    }
  }
}
