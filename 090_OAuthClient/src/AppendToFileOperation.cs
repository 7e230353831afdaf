/*
 * Appends data to a remote file over HTTP, one POST pair per chunk. The data comes from a stream
 * given to the constructor, a "fileinputstream" context object, a local file named by FilePath, a
 * "stream:Stream" object, or, when none of these yields a stream, the Content text. Stream data is
 * read in ChunkSize-mebibyte pieces, and each piece goes through UploadChunk. The query holds
 * op=APPEND and user.name, built by OperationParameters. A single output item reports Success.
 * Success is true only when at least one chunk was sent, every upload got a Location header, and
 * no IOException occurred, so an empty stream reports false.
 */
using MelmeTro;
using System.IO;
using System.Xml.Schema;

namespace OAuthClient {
internal class AppendToFileOperation : MIRORELOperation {
  BinaryValue input = null ;
  OperationParameters parameters = new OperationParameters () ;
  public AppendToFileOperation () : base () {}
  public AppendToFileOperation (BinaryValue stream) : base () {
    this .input = stream;
  }
  public void Exec (MIRORELContext context) {
    // The call is refused only when StringUtil2.Tk holds for both FilePath and Content and there
    // is no "stream:Stream" object. Any one of the three lets it go on.
    if (StringUtil2 .Tk (context .GetInput ("FilePath")) && StringUtil2 .Tk (context .GetInput ("Content")) && context .GetObject ("stream:Stream") == null) {
      throw new MIRORELException ("", "FilePath, Content or Stream is required when calling AppendToFile procedure.");
    }
    // The value from StringUtil2.kW is taken as mebibytes: 64 gives 64 * 1024 * 1024 = 67,108,864
    // bytes per chunk.
    int chunkSize = StringUtil2 .kW (context .GetInput ("ChunkSize"), 64) * 1024 * 1024;
    // LoadFrom must run before AddParameters, because the op value comes from the kind recorded
    // here.
    this .parameters .LoadFrom (context, OperationNames .OperationKind .Append);
    string[] names = { "user.name" };
    string[] values = { this .parameters .GetUser () };
    this .parameters .AddParameters (names, values);
    if (!StringUtil2 .Tk (this .parameters .GetFilePath ())) ((IConnection) context .GetObject ("connection")).D (OperationKinds .DiskIoKeyword, context .GetInput ("operationName"));
    // When this object is set, it takes the place of any stream passed to the constructor.
    BinaryValue fileInput = (BinaryValue) context .GetObject ("fileinputstream");
    if (fileInput != null) this .input = fileInput;
    // A local file is opened only when no stream is held yet. Otherwise a "stream:Stream" object,
    // when present, replaces whatever stream is held, including the constructor's or the
    // "fileinputstream" one.
    if (this .input == null && this .parameters .GetFilePath () != null) {
      try {
        this .input = new BinaryInputStream (this .parameters .GetFilePath ());
      } catch (FileNotFoundException) {
        throw new MIRORELException ("", "File not found: " + this .parameters .GetFilePath ());
      }
    } else if (this .parameters .GetInputStream () != null) this .input = this .parameters .GetInputStream ();
    byte[] chunk;
    bool success = false;
    if (this .input != null) {
      int read;
      try {
        while (true) {
          // A fresh buffer on each pass keeps the array handed to UploadChunk from being
          // overwritten by the next read.
          chunk = new byte[chunkSize];
          read = this .input .j (chunk, 0, chunkSize);
          if (read > 0) {
            // A short read is copied into an array of exactly read bytes. With a 64 MiB buffer, a
            // final 10-byte read sends 10 bytes, not the whole buffer.
            if (read != chunkSize) {
              ByteBuffer2 partial = new ByteBuffer2 ();
              partial .AppendRange (chunk, 0, read);
              chunk = partial .ToArray ();
            }
            success = this .UploadChunk (context, this .parameters, chunk);
          }
          // End of input or a failed chunk ends the append: the stream is closed and the loop
          // stops.
          if (read <= 0 || !success) {
            this .input .nyK ();
            break;
          }
        }
      } catch (IOException) { success = false; }
    } else {
      // With no stream, the Content text is converted by StringUtil2.wk and sent as a single
      // chunk.
      chunk = StringUtil2 .wk (this .parameters .GetContent ());
      success = this .UploadChunk (context, this .parameters, chunk);
    }
    // Clearing every attribute first leaves only Success on the pushed item.
    context .GetOutputItem () .ClearAttrs ("*");
    // False when any chunk was not sent or the input could not be read.
    context .SetOutput ("Success", StringUtil2 .Tc (success));
    context .PushItem ();
  }
  /// <summary>
  /// The first POST goes to the built URL with redirects off, and a MIRORELException is swallowed
  /// only when the status is 307. The Location header of that reply is the target of a second POST
  /// that carries data. The method returns true only when a Location header was present; without
  /// one, no data is sent.
  /// </summary>
  bool UploadChunk (MIRORELContext context, OperationParameters operationParameters, byte[] data) {
    SharePointRequest request = new SharePointRequest (context);
    request .H ("", operationParameters .BuildUrl ());
    request .Q .SetFollowRedirects (0);
    try {
      request .j ("post");
    } catch (MIRORELException) {
      if (request .v .ka () != 307) throw;
    }
    HeaderCollection headers = request .v .i ();
    bool redirected = headers .ContainsKey ("location");
    if (redirected) {
      string location = (string) headers .k ("location");
      request = new SharePointRequest (context);
      request .H ("", location);
      request .v .q (data);
      request .j ("post");
    }
    return redirected;
  }
  public string Info () {
    return "";
  }
}
}
