/*
 * Creates a remote file with two PUTs and hands any remaining data to AppendToFileOperation. The
 * first PUT carries op=CREATE, Overwrite, BlockSize, Permission and user.name, and is sent with
 * redirects off so its Location header can be read. The first chunk of data is then PUT to that
 * location. If the stream filled the whole chunk, the still-open stream goes to
 * AppendToFileOperation through context.Call, so the rest is appended. Success reflects only
 * whether the first reply had a Location header.
 */
using MelmeTro;
using System.IO;

namespace OAuthClient {
internal class CreateFileOperation : MIRORELOperation {
  BinaryValue input = null ;
  OperationParameters parameters = new OperationParameters () ;
  public CreateFileOperation () : base () {}
  public void Exec (MIRORELContext context) {
    if (StringUtil2 .Tk (context .GetInput ("FilePath")) && StringUtil2 .Tk (context .GetInput ("Content")) && context .GetObject ("stream:Stream") == null) {
      throw new MIRORELException ("", "FilePath, Content or Stream is required when calling UploadFile procedure.");
    }
    // Scaled like AppendToFileOperation's chunk size: a kW result of 64 gives 67,108,864 bytes.
    int chunkSize = StringUtil2 .kW (context .GetInput ("ChunkSize"), 64) * 1024 * 1024;
    this .parameters .LoadFrom (context, OperationNames .OperationKind .Create);
    string[] names = { "Overwrite", "BlockSize", "Permission", "user.name" };
    string[] values = { this .parameters .GetOverwrite (), this .parameters .GetBlockSize (), this .parameters .GetPermission (), this .parameters .GetUser () };
    this .parameters .AddParameters (names, values);
    if (!StringUtil2 .Tk (this .parameters .GetFilePath ())) ((IConnection) context .GetObject ("connection")) .D (OperationKinds .DiskIoKeyword, context .GetInput ("operationName"));
    SharePointRequest request = new SharePointRequest (context);
    request .H ("", this .parameters .BuildUrl ());
    request .Q .SetFollowRedirects (0);
    try {
      request .j ("put");
    } catch (MIRORELException) {
      // Only a 307 reply is tolerated; any other failure propagates out of Exec.
      if (request .v .ka () != 307) throw;
    }
    HeaderCollection headers = request .v .i ();
    bool redirected = headers .ContainsKey ("location");
    byte[] chunk = new byte[chunkSize];
    // The field is still null on the first Exec, so a FilePath opens the local file. Otherwise a
    // "stream:Stream" object is used if present.
    if (this .input == null && this .parameters .GetFilePath () != null) {
      try {
        this .input = new BinaryInputStream (this .parameters .GetFilePath ());
      } catch (FileNotFoundException) {
        throw new MIRORELException ("", "File not found: " + this .parameters .GetFilePath ());
      }
    } else if (this .parameters .GetInputStream () != null) this .input = this .parameters .GetInputStream ();
    if (this .input != null) {
      try {
        int read = StringUtil2.B (this .input, chunk);
        // A short read means the data fits in one chunk. The chunk is trimmed to read bytes, nyK
        // is called, and the field is set to null, so no append follows. With a 64 MiB chunk and a
        // 100 MiB file, read equals chunkSize, and the remaining 36 MiB go to the append.
        if (read != chunkSize) {
          ByteBuffer2 partial = new ByteBuffer2 ();
          partial .AppendRange (chunk, 0, read);
          chunk = partial .ToArray ();
          this .input .nyK ();
          this .input = null;
        }
      } catch (IOException ex) {
        throw new MIRORELException ("", "Error reading input: " + ex .Message);
      }
    } else chunk = StringUtil2 .wk (this .parameters .GetContent ());
    // Without a Location header no data is sent, and Success ends false.
    if (redirected) {
      string location = (string) headers .k ("location");
      request = new SharePointRequest (context);
      request .H ("", location);
      request .v .q (chunk);
      request .j ("put");
    }
    // This runs only when the first chunk was full. The append operation is built around the open
    // stream, so it reads on from the bytes already sent unless its own context supplies another
    // stream.
    if (this .input != null) {
      MIRORELItem appendItem = context .CreateItem ();
      StringUtil2 .Ji (context .GetInputItem (), appendItem, false);
      context .Call ((MIRORELOperation) new AppendToFileOperation (this .input), appendItem);
    }
    context .GetOutputItem () .ClearAttrs ("*");
    context .SetOutput ("Success", StringUtil2 .Tc (redirected));
    context .PushItem ();
  }
  public string Info () {
    return "";
  }
}
}
