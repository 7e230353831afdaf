/*
 * Collects written bytes in an in-memory sink and passes any write exception to HandleError rather
 * than letting it escape; Size, ToArray and Reset report or clear what has accumulated.
 */
using System;

namespace OAuthClient {

  /// <summary>
  /// Writes bytes into an in-memory sink.
  /// </summary>
  internal class ByteStreamWriter : WriterBase {
    private ByteSink sink;

    public ByteStreamWriter() {
      sink = new ByteSink();
    }

    public override void Write(byte[] data, int offset, int count) {
      try {
        sink.Write(data, offset, count);
      } catch (Exception ex) {
        HandleError(ex);
      }
    }

    public override int Size() {
      return (int)sink.Length();
    }

    public override byte[] ToArray() {
      return sink.ToArray();
    }

    public override void Reset() {
      sink.Clear();
    }
  }
}
