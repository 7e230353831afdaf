/*
 * Wraps a BinaryEngine and relays its callbacks to an optional IBinaryListener. Construction
 * creates the engine with this relay as the callback target, sets two initial string values, and
 * ignores any ProtocolException during that setup. ReadBinary rethrows engine ProtocolException as
 * ErrorCodeException. Every On method forwards its arguments to the listener and does nothing
 * while the listener is null.
 */
using System;
using System.Runtime.Versioning;

namespace ODataProvider {
  internal class BinaryEventRelay : BinaryBase, ICommandBase, IDisposable {
    private BinaryEngine engine;
    private IBinaryListener listener;
    public BinaryEventRelay() : this(null) {
    }

    public BinaryEventRelay(IBinaryListener sink) : this(sink, null) {
    }

    public BinaryEventRelay(IBinaryListener sink, object owner) {
      listener = sink;
      try {
        engine = new BinaryEngine(this, owner == null ? this : owner);
        engine.xw("");
        engine.y("");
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

    public string ReadBinary(string name) {
      try {
        return engine.FL(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public virtual void OnBooleanArray(int index, bool[] values) {
      if (listener != null) {
        listener.V(index, values);
      }
    }

    public virtual void OnIndex(int index) {
      if (listener != null) {
        listener.J(index);
      }
    }

    /// <summary>
    /// Array arguments such as cancel are shared by reference, so the listener's writes into them
    /// reach whoever raised the event.
    /// </summary>
    public virtual void OnRecordReceived(string name, int offset, int length, string value, bool[] cancel) {
      if (listener != null) {
        listener.p(name, offset, length, value, cancel);
      }
    }

    public virtual void OnListReceived(string[] items, bool[] cancel) {
      if (listener != null) {
        listener.x(items, cancel);
      }
    }

    public virtual void OnPayloadReceived(byte[] data, string name, long offset, int length) {
      if (listener != null) {
        listener.K(data, name, offset, length);
      }
    }
  }
}
