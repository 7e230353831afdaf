/*
 * Reads a remote file with one GET whose query holds only op=OPEN, then delivers the body to a
 * stream or as text. A WriteToFile target is opened through StreamSourceFactory and the body is
 * streamed into it. A "stream:FileStream" object also makes the request streamed, through
 * SetFallbackBody. Otherwise the whole body is read and set as Output, converted by StringUtil2.EL
 * when Encoding is BASE64 and by StringUtil2.wq otherwise.
 */
using System;
using MelmeTro;

namespace OAuthClient {
internal class OpenFileOperation : MIRORELOperation {
  OperationParameters parameters = new OperationParameters () ;
  IDataStream output = null ;
  public OpenFileOperation () : base () {}
  public void Exec (MIRORELContext context) {
    this .parameters .LoadFrom (context, OperationNames .OperationKind .Open);
    this .parameters .AddParameters (new string[0], new string[0]);
    if (!StringUtil2 .Tk (this .parameters .GetWriteToFile ())) ((IConnection) context .GetObject ("connection")) .D (OperationKinds .DiskIoKeyword, context .GetInput ("operationName"));
    // On a fresh instance output is null, so only a WriteToFile value starts streaming here.
    bool streamed = !StringUtil2 .Tk (this .parameters .GetWriteToFile ()) || this .output != null;
    SharePointRequest request;
    if (streamed) {
      if (!StringUtil2 .Tk (this .parameters .GetWriteToFile ())) {
        try {
          this .output = StreamSourceFactory .OpenSource (this .parameters .GetWriteToFile (), true);
        } catch (Exception ex) {
          // Any failure opening the target is rethrown as a code-300 MIRORELException by
          // WrapError.
          throw ErrorTranslator .WrapError (ex);
        }
      }
      request = new SharePointRequest (context, this .output);
    } else request = new SharePointRequest (context);
    request .H ("", this .parameters .BuildUrl ());
    if (this .parameters .GetFileStream () != null) {
      request .Q .SetFallbackBody (this .parameters .GetFileStream ());
      // Marking the request streamed skips the whole-body read, so Output is never set in this
      // case.
      streamed = true;
    }
    if (streamed) request .j ("get"); else {
      byte[] data = request .a ("get");
      string text = StringUtil2 .kC (this .parameters .GetEncoding (), "BASE64") ? StringUtil2 .EL (data) : StringUtil2 .wq (data);
      context .SetOutput ("Output", text);
    }
    context .PushItem ();
  }
  public string Info () {
    return "";
  }
}
}
