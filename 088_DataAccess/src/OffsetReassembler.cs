/*
 * Reorders byte chunks that arrive with absolute offsets into one contiguous stream. ReceiveChunk
 * returns -1 for data lying wholly before nextOffset, 0 when new in-order bytes are ready through
 * GetAssembledData, and 1 when the chunk is parked in the offset-sorted pending list until the gap
 * before it is filled.
 */
namespace DataAccess {
  internal sealed class OffsetReassembler {
    private OrderedNodeList pending = new OrderedNodeList();
    private long nextOffset = 0;
    private byte[] assembled = null;
    public long GetNextOffset() {
      return nextOffset;
    }

    public byte[] GetAssembledData() {
      return assembled;
    }

    public int ReceiveChunk(long offset, byte[] data) {
      assembled = null;
      long start = offset;
      long length = data.Length;

      if (start + length <= nextOffset) {
        return -1;
      }

      // A partly old chunk is trimmed to its new part: with nextOffset 100 and a 30-byte chunk at
      // 90, skip is 10, length becomes 20 and start becomes 100.
      if (start < nextOffset) {
        int skip = (int) (nextOffset - start);
        length -= skip;
        data = StringUtil2.a(data, skip, (int) length);
        start = nextOffset;
      }

      if (start == nextOffset) {

        // Pending chunks that start at or before the new end must be merged, so the fast path is
        // taken only when the first pending chunk starts strictly later.
        if (pending.IsEmpty() || ((OffsetReassembler.PendingChunk) pending.GetHead().value).offset > start + length) {
          nextOffset += length;
          assembled = data;
          return 0;
        }
        ByteBuilder builder = new ByteBuilder();
        builder.C(data);
        long end = start + length;
        NodeList2.Node node = pending.GetHead();
        for(; node != null; node = node.next) {
          OffsetReassembler.PendingChunk chunk = (OffsetReassembler.PendingChunk) node.value;
          if (end < chunk.offset) {
            break;
          }

          // A pending chunk that starts at or before end and runs past it contributes its tail;
          // one that ends at or before end adds nothing. Example: end 10 and a 5-byte chunk at 10
          // give overlap 0, so all 5 bytes are appended and end becomes 15.
          if (end >= chunk.offset && end < chunk.GetEnd()) {
            int overlap = (int) (end - chunk.offset);
            builder.S(chunk.data, overlap, chunk.data.Length);
            end = chunk.GetEnd();
          }
        }

        // node is the first pending chunk beyond the merged range, so every chunk before it has
        // been consumed.
        if (node != null) {
          pending.RemoveUntilNode(node);
        }
        else {
          pending.Clear();
        }
        nextOffset = end;
        assembled = builder.g();
        return 0;
      }
      OffsetReassembler.PendingChunk pendingChunk = new OffsetReassembler.PendingChunk(start, data);
      pending.InsertSorted(start, pendingChunk);
      return 1;
    }

    public void Reset() {
      nextOffset = 0;
      pending.Clear();
      assembled = null;
    }

    private sealed class PendingChunk {
      public long offset;
      public byte[] data;
      public PendingChunk(long offset, byte[] data) {
        this.offset = offset;
        this.data = data;
      }

      public long GetEnd() {
        return offset + (data == null ? 0 : data.Length);
      }
    }
  }
}
