/// <summary>
/// Holds a byte buffer sized by the source's reported length, a position starting at zero and a
/// data flag; the public constructor throws ArgumentNullException for a null source.
/// </summary>
internal class ChunkBuffer : BinaryCodecBase {
    internal byte[] Buffer;
    internal int Position;
    internal bool HasData;
    internal IBlockTransform Source;

    protected ChunkBuffer() {
    }

    public ChunkBuffer(IBlockTransform source) {
        if (source == null) {
          throw new System.ArgumentNullException(ResourceStrings.agc(1156370208));
        }
        this.Source = source;
        this.Buffer = new byte[source.__n789bcba497de383cc7744574()];
        this.Position = 0;
    }
}
