/*
 * Reads bytes sequentially from an array through a cursor holding the index of the last byte
 * consumed, so each read starts at position + 1 and limit bounds what remains; Mark saves the
 * cursor and Reset restores it once.
 */
namespace OAuthClient {

  /// <summary>
  /// Reads bytes sequentially from an underlying byte array.
  /// </summary>
  internal class ByteBufferReader : ByteReader2 {
    private byte[] buffer;
    private int position;
    private int limit;
    private int mark;

    public override void Mark() {
      mark = position;
    }

    public override void Reset() {
      if (mark > -1) {
        position = mark;
      }
      mark = -1;
    }

    public override void SetPosition(int index) {
      // Storing index - 1 makes the next ReadByte return buffer[index].
      position = index - 1;
    }

    public override int Remaining() {
      return limit - (position + 1);
    }

    public override bool HasRemaining() {
      return position + 1 < limit;
    }

    public override void Skip(int count) {
      position += count;
    }

    public override int ReadByte() {
      position++;
      return buffer[position] & 255;
    }

    public override int ReadBytes(byte[] destination, int offset, int length) {
      BufferCopy.Copy(buffer, position + 1, destination, offset, length);
      position += length;
      return length;
    }
  }
}
