/*
 * Wraps a TextEngine, giving it the CRLF and tab strings plus one empty string at construction,
 * and forwards its log callback to an optional ITextListener. ReadText maps engine
 * ProtocolException to ErrorCodeException, and Dispose releases the engine only once.
 */
using System;
using System.Runtime.Versioning;

namespace ODataProvider {
  internal class TextDelimiterWrapper : TextBase, IDisposable {
    private TextEngine engine;
    private ITextListener listener;
    public TextDelimiterWrapper() : this(null) {
    }

    public TextDelimiterWrapper(ITextListener sink) : this(sink, null) {
    }

    public TextDelimiterWrapper(ITextListener sink, object owner) {
      listener = sink;
      try {
        engine = new TextEngine(this, owner == null ? this : owner);
        engine.d("\r\n");
        engine.C("\t");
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

    public string ReadText(string name) {
      try {
        return engine.FL(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    /// <summary>
    /// The level and message go to listener.B unchanged; nothing happens without a listener.
    /// </summary>
    public virtual void OnLogMessage(int level, string message) {
      if (listener != null) {
        listener.B(level, message);
      }
    }
  }
}
