using System.IO;

namespace DataAccess {
// Stream that collects data in memory and hands it to the connection when closed.
// This class is only used internally by the server
internal sealed class MemoryBufferStream : DataStream {
  // Reference to the connection
  private ResponseSink2 session;

  // The output stream that receives the data.
  private MemoryOutputStream buffer;

  /// <summary>
  /// When b is true, the buffer starts with the session's preamble bytes, and an empty or null
  /// preamble is skipped.
  /// </summary>
  public MemoryBufferStream(ResponseSink2 a, bool b) {
    session = a;
    // Create the buffer.
    buffer = new MemoryOutputStream();

    // Optionally start with the connection's preamble bytes.
    if (b == true) {
      byte[] j = a.Y();

      if (j != null && j.Length != 0) {
        buffer.Nu(j, 0, j.Length);
      }
    }
  }

  public override void WriteByte(int a) {
    Write(new byte[]{(byte)(a & 0xff)}, 0, 1);
  }

  public override void Write(byte[] a, int b, int d) {
    if (buffer == null) {
      throw new IOException("The stream is closed.");
    }
    buffer.Nu(a, b, d);
  }

  /// <summary>
  /// The collected bytes go to the session exactly once. A second Close does nothing, and writes
  /// after Close throw.
  /// </summary>
  public override void Close() {
    if (buffer != null) {
      buffer.LB();
      session.g(buffer.T());
      buffer.uZ();
      buffer = null;
    }
  }
}

}
