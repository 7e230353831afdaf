/// <summary>
/// ChunkBuffer that also keeps a byte processor, by default a new DefaultProcessingContext, and
/// sizes its buffer from the source just as the base constructor does.
/// </summary>
internal sealed class CodecChunkBuffer : ChunkBuffer {
    private readonly IByteProcessor processor;

    public CodecChunkBuffer(IBlockTransform source, IByteProcessor processor) {
        this.Source = source;
        this.processor = processor;
        this.Buffer = new byte[source.__n789bcba497de383cc7744574()];
        this.Position = 0;
    }

    public CodecChunkBuffer(IBlockTransform source)
      : this(source, (IByteProcessor) new DefaultProcessingContext()) {
    }
}
