/*
 * Wraps a ZipComponentWriter engine and forwards its callbacks to an optional mhQ listener. The
 * constructor creates the engine with this relay as its callback target, applies a fixed series of
 * initial settings, and swallows any ProtocolException raised during that setup. ReadArray passes
 * a name lookup to the engine and rethrows ProtocolException as ErrorCodeException. Each On or
 * Execute method hands its arguments unchanged to a listener method and does nothing while no
 * listener is set.
 */
using System;
using System.Runtime.Versioning;

namespace ODataProvider {
  internal class ArrayEventRelay : ICommand, ICommandBase, IDisposable {
    private ZipComponentWriter engine;
    private mhQ listener;
    public ArrayEventRelay() : this(null) {
    }

    public ArrayEventRelay(mhQ sink) : this(sink, null) {
    }

    /// <summary>
    /// When owner is null the relay itself is passed as the owner, so the engine is always given a
    /// non-null owner object.
    /// </summary>
    public ArrayEventRelay(mhQ sink, object owner) {
      listener = sink;
      try {
        engine = new ZipComponentWriter(this, owner == null ? this : owner);
        engine.xw("");
        engine.xz(4);
        engine.o(0);
        engine.S(0);
        ((ZipComponent)engine).N("");
        engine.m("");
        engine.P(true);
        engine.d("");
        ((ZipComponent)engine).A(true);
        engine.N("");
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

    public string ReadArray(string name) {
      try {
        return engine.FL(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public virtual void OnBooleanArray(int index, bool[] values) {
      if (listener != null) {
        listener.J(index, values);
      }
    }

    public virtual void OnIndex(int index) {
      if (listener != null) {
        listener.J(index);
      }
    }

    /// <summary>
    /// The cancel array is passed by reference, so a value the listener writes into it is visible
    /// to whoever raised the event.
    /// </summary>
    public virtual void OnRecordReceived(string name, int offset, int length, string value, bool[] cancel) {
      if (listener != null) {
        listener.J(name, offset, length, value, cancel);
      }
    }

    public virtual void OnListReceived(string[] items, bool[] cancel) {
      if (listener != null) {
        listener.T(items, cancel);
      }
    }

    public virtual void Execute(int code, string[] args) {
      if (listener != null) {
        listener.N(code, args);
      }
    }

    public virtual void OnPayloadReceived(byte[] data, string name, long offset, int length) {
      if (listener != null) {
        listener.J(data, name, offset, length);
      }
    }
  }
}
