/*
 * Queues byte chunks as segments in a NodeList2 and hands them back first-in first-out. Write
 * appends one segment per call, Read drains from the head, and bufferedLength tracks the unread
 * total across both.
 */
namespace DataAccess {
  internal sealed class ByteBuffer4 {
    private NodeList2 segments = new NodeList2();
    private ByteBuilder builder = new ByteBuilder();
    public int GetBufferedLength() {
      return bufferedLength;
    }
    private int bufferedLength;

    /// <summary>
    /// Reads up to count bytes, and fewer when less is buffered. A segment is removed only once it
    /// is fully consumed, so a partly read segment stays at the head with its offset advanced for
    /// the next call.
    /// </summary>
    public byte[] Read(int count) {
      int size = count;
      builder.R();
      NodeList2.Node node = segments.GetHead();
      while(size > 0 && node != null) {
        ByteBuffer4.Segment segment = (ByteBuffer4.Segment) node.value;
        int take = System.Math.Min(segment.data.Length - segment.offset, size);

        builder.S(segment.data, segment.offset, segment.offset + take);
        segment.offset += take;
        size -= take;
        if (segment.offset != segment.data.Length) {
          break;
        }

        NodeList2.Node consumed = node;
        node = node.next;
        segments.RemoveNode(consumed);
      }

      bufferedLength -= builder.U();
      if (builder.q().Length == count) {
        return builder.q();
      }
      return builder.g();
    }

    public void Write(byte[] buffer, int offset, int count) {
      ByteBuffer4.Segment segment = new ByteBuffer4.Segment();
      segment.data = new byte[count];
      ArrayUtil.C(buffer, offset, segment.data, 0, count);
      segments.AddLast(segment);
      bufferedLength += count;
    }

    internal sealed class Segment {
      public byte[] data;
      public int offset;
    }
  }
}
