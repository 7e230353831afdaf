/*
 * Extends RequestBase for the file operations, with three modes chosen by the constructor. The
 * context-only mode uses the base behavior. Callback mode builds an HttpTransport and passes this
 * request to it through WriteValue. Sink mode writes each response chunk to an IDataStream through
 * a StreamingTransport. PrepareRequest configures the builder Q for each URL, adding a Bearer
 * token from the token input and forcing a new connection for Negotiate or Kerberos.
 */
using System;
using MelmeTro;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class SharePointRequest : RequestBase {
  bool writeToSink = false;
  IDataStream sink = null;
  bool notifyCallback = false;
  public SharePointRequest () : base () {}
  public SharePointRequest (MIRORELContext context) : base (context) {}
  public SharePointRequest (MIRORELContext context, bool callback) : base () {
    this .A = context;
    this .notifyCallback = callback;
    // CreateTransport reads notifyCallback, so the flag is set before this call.
    hiv = this .CreateTransport ();
  }
  public SharePointRequest (MIRORELContext context, IDataStream target) : base () {
    this .A = context;
    this .writeToSink = true;
    this .sink = target;
    // CreateTransport reads writeToSink and sink, so both are set before this call.
    hiv = this .CreateTransport ();
  }
  public override void PrepareRequest (string url) {
    // The builder is created once and then reused; Initialize runs again on every call.
    if (Q == null) Q = new WebRequestBuilder ();
    Q .Initialize (A .GetInputItem (), ProviderUtilities .GetLogger (A));
    Q .SetUrl (url);
    Q .SetEncodeSensitivePostData (true);
    this .OK ();
    if (!StringUtil2 .Tk (A .GetInput ("token"))) Q .SetAuthorization ("Bearer " + A .GetInput ("token"));
    if (StringUtil2 .kC (A .GetInput ("AuthScheme"), "Negotiate") || StringUtil2 .kC (A .GetInput ("AuthScheme"), "Kerberos")) Q .SetForceNewConnection (true);
  }
  public override CsvOperationBase2 CreateTransport () {
    if (this .writeToSink) return new StreamingTransport (this .A, this .sink);
    HttpTransport transport = new HttpTransport (this .A, true);
    if (this .notifyCallback) transport .WriteValue (this );
    return transport;
  }
  /// <summary>
  /// In sink mode each chunk is written whole to the sink, and hix also gets the chunk while its
  /// length is below u(). An exception in this step is stored in hiw rather than thrown. Outside
  /// sink mode the base handler processes the chunk.
  /// </summary>
  public override void OnChunkReceived (int kind, long offset, int length, byte[] data) {
    if (this .writeToSink) try {
      if (this .hix .GetLength () < this .u ()) this .hix .AppendBytes (data);
      ((StreamingTransport) this .hiv) .WriteChunk (data, 0, data .Length);
    } catch (Exception ex) {
      this .hiw = ex;
    } else base .OnChunkReceived (kind, offset, length, data);
  }
  sealed class StreamingTransport : StreamTransportBase {
    IDataStream sink;
    public StreamingTransport (MIRORELContext context, IDataStream target) : base (context) {
      this .D (false);
      this .sink = target;
    }
    public void WriteChunk (byte[] data, int offset, int count) {
      this .sink .Km (data, offset, count);
    }
  }
}
}
