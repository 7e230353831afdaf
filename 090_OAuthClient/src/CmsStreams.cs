namespace OAuthClient
{
  internal abstract partial class DataStream {
    // 088's DataStream.ReadByte (MicVerifyingStream.cs's name of ReadNextByte)
    public virtual int ReadByte() { return ReadNextByte(); }

    // 088's DataStream.Read (MicVerifyingStream.cs's name of ReadBuffer)
    public virtual int Read(byte[] data) { return ReadBuffer(data); }

    // 088's DataStream.ReadRange (MicVerifyingStream.cs's name of ReadBlock)
    public virtual int ReadRange(byte[] data, int offset, int count) { return ReadBlock(data, offset, count); }

    // 088's DataStream.Available: the bytes readable without waiting; the base knows none
    public virtual int Available() { return 0; }
  }
}

namespace OAuthClient
{
  internal sealed partial class MicVerifyingStream {
    // 088's MicCalculatingStream: the reads under ByteBufferStream's names; it only reads
    public override int ReadNextByte() { return ReadByte(); }
    public override int ReadBuffer(byte[] data) { return Read(data); }
    public override int ReadBlock(byte[] data, int offset, int count) { return ReadRange(data, offset, count); }
    public override void WriteAll(byte[] data) { throw new System.NotSupportedException(); }
    public override void AppendBytes(byte[] data, int offset, int count) { throw new System.NotSupportedException(); }
  }

  internal sealed partial class CrLfNormalizingStream {
    // 088's line-end stream: the reads under ByteBufferStream's names; it only reads
    public override int ReadNextByte() { return ReadByte(); }
    public override int ReadBuffer(byte[] data) { return Read(data); }
    public override int ReadBlock(byte[] data, int offset, int count) { return ReadRange(data, offset, count); }
    public override void WriteAll(byte[] data) { throw new System.NotSupportedException(); }
    public override void AppendBytes(byte[] data, int offset, int count) { throw new System.NotSupportedException(); }
  }
}
