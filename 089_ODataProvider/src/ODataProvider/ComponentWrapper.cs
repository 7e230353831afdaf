/*
 * Wraps an XmlDocumentReader engine behind named members and relays its events to an optional
 * IXmlSink. The setters and the Input, lookup and reset calls go straight to the engine and turn
 * its ProtocolException into ErrorCodeException; the read-only getters call the engine without
 * that translation. Three engine collections, returned by TL, Ta and TC, are exposed as a count
 * plus index-based accessors that cast each entry to its element type. The listener can be
 * replaced at any time, and each On method drops its event while the listener is null.
 */
using System;
using System.Runtime.Versioning;

namespace ODataProvider {
  internal partial class ComponentWrapper : IAuthEvents, IDisposable {
    private XmlDocumentReader engine;
    private IXmlSink listener;
    public ComponentWrapper() : this(null) {
    }

    public ComponentWrapper(IXmlSink sink) : this(sink, null) {
    }

    /// <summary>
    /// The engine receives this wrapper as its callback target, plus the owner, or the wrapper
    /// itself when owner is null. A ProtocolException raised by the initial settings is swallowed
    /// here.
    /// </summary>
    public ComponentWrapper(IXmlSink sink, object owner) {
      listener = sink;
      try {
        engine = new XmlDocumentReader(this, owner == null ? this : owner);
        engine.mm(true);
        engine.mJ(true);
        engine.mE(true);
        engine.mY("");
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

    /// <summary>
    /// Passing null stops event forwarding without affecting the engine.
    /// </summary>
    public void SetListener(IXmlSink sink) {
      listener = sink;
    }

    /// <summary>
    /// Writes the same engine setting that the constructor initialises to true.
    /// </summary>
    public void SetBlocking(bool value) {
      try {
        engine.mm(value);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public int GetLogCount() {
      return engine.TL().Count;
    }

    /// <summary>
    /// The index is into the TL collection and should be below GetLogCount; the entry is cast to
    /// XmlElement.
    /// </summary>
    public string GetLogLevel(int index) {
      return ((XmlElement)engine.TL()[index]).B();
    }

    public string GetLogMessage(int index) {
      return ((XmlElement)engine.TL()[index]).j();
    }

    public void SetFlagEnabled(bool value) {
      try {
        engine.mE(value);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public int GetHeaderCount() {
      return engine.Ta().Count;
    }

    /// <summary>
    /// The four header accessors read different members of the same XmlAttributeInfo entry, so one
    /// index below GetHeaderCount addresses one item across all of them.
    /// </summary>
    public string GetHeaderName(int index) {
      return ((XmlAttributeInfo)engine.Ta()[index]).A();
    }

    public string GetHeaderValue(int index) {
      return ((XmlAttributeInfo)engine.Ta()[index]).Q();
    }

    public string GetHeaderPrefix(int index) {
      return ((XmlAttributeInfo)engine.Ta()[index]).t();
    }

    public string GetHeaderOwner(int index) {
      return ((XmlAttributeInfo)engine.Ta()[index]).u();
    }

    public int GetFieldCount() {
      return engine.TC().Count;
    }

    /// <summary>
    /// The field accessors follow the same pattern over TC, casting each entry to XmlNode.
    /// </summary>
    public string GetFieldName(int index) {
      return ((XmlNode)engine.TC()[index]).K();
    }

    public string GetFieldValue(int index) {
      return ((XmlNode)engine.TC()[index]).g();
    }

    public string GetFieldType(int index) {
      return ((XmlNode)engine.TC()[index]).W();
    }

    public string GetFieldSize(int index) {
      return ((XmlNode)engine.TC()[index]).Sr();
    }

    public string GetText() {
      return engine.TW();
    }

    public string GetLocalAddress() {
      return engine.TG();
    }

    public string GetPath() {
      return engine.TS();
    }

    public string GetHostName() {
      return engine.TV();
    }

    public void SetEndpoint(string value) {
      try {
        engine.mY(value);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public string GetCurrentName() {
      return engine.Tb();
    }

    public string GetDisplayName() {
      return engine.TO();
    }

    public string GetServerName() {
      return engine.TF();
    }

    /// <summary>
    /// Hands the engine the part of buffer selected by offset and count; nothing is copied here.
    /// </summary>
    public void Input(char[] buffer, int offset, int count) {
      try {
        engine.m(buffer, offset, count);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public string ResolveValue(string name) {
      try {
        return engine.JE(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public string FindValue(string name) {
      try {
        return engine.FL(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public bool TryParseValue(string name) {
      try {
        return engine.JP(name);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public void SetValue(string value) {
      try {
        engine.hw(value);
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    public void ResetState() {
      try {
        engine.Ye();
      }
      catch (ProtocolException e) {
        throw new ErrorCodeException(e);
      }
    }

    /// <summary>
    /// The event handlers below are virtual, so a subclass can override them instead of supplying a
    /// listener.
    /// </summary>
    public virtual void OnStatusChanged(string text) {
      if (listener != null) {
        listener.Gz(text);
      }
    }

    public virtual void OnDataReceived(string text) {
      if (listener != null) {
        listener.pn(text);
      }
    }

    /// <summary>
    /// Both transfer events pass the namespace, local name, qualified name and empty flag in the
    /// same order, to Gn and to GT.
    /// </summary>
    public virtual void OnTransferProgress(string ns, string name, string qualifiedName, bool empty) {
      if (listener != null) {
        listener.Gn(ns, name, qualifiedName, empty);
      }
    }

    public virtual void OnHeaderReceived(string text) {
      if (listener != null) {
        listener.pT(text);
      }
    }

    public virtual void OnLogMessage(int level, string message) {
      if (listener != null) {
        listener.Oz(level, message);
      }
    }

    public virtual void OnFieldsReady(string name, string[] values) {
      if (listener != null) {
        listener.hx(name, values);
      }
    }

    public virtual void OnCompleted(string text) {
      if (listener != null) {
        listener.br(text);
      }
    }

    public virtual void OnErrorRaised(string text) {
      if (listener != null) {
        listener.pw(text);
      }
    }

    public virtual void OnConnected(string text) {
      if (listener != null) {
        listener.ps(text);
      }
    }

    public virtual void OnAuthenticated(string name, string value) {
      if (listener != null) {
        listener.hk(name, value);
      }
    }

    public virtual void OnTransferComplete(string ns, string name, string qualifiedName, bool empty) {
      if (listener != null) {
        listener.GT(ns, name, qualifiedName, empty);
      }
    }

    public virtual void OnMessageReceived(string name, string value) {
      if (listener != null) {
        listener.hp(name, value);
      }
    }
  }
}
