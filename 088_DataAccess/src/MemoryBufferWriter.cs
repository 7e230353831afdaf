/*
 * Collects written bytes in a GrowableBuffer behind the PacketWriter interface. WriteRaw appends a
 * slice of the caller's array, ToArray returns the buffer's bytes, and any write failure is passed
 * to ThrowWriteError.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace DataAccess {
  class MemoryBufferWriter : PacketWriter {
    private GrowableBuffer buffer;

    public MemoryBufferWriter() {
      buffer = new GrowableBuffer();
    }

    public override void WriteRaw(byte[] data, int offset, int count) {
      try {
        buffer.Write(data, offset, count);
      } catch (Exception e) {
        ThrowWriteError(e);
      }
    }

    public override int GetWrittenCount() {
      return (int)buffer.IsSeekable();
    }

    public override byte[] ToArray() {
      return buffer.GetBytes();
    }

    public override void Flush() {
      buffer.Reset();
    }
  }
}
