// The base of the stream stages (CopyStage, GzipTransform, DeflateCompressor); 088's twin base,
// StreamOperation (of AlternateStreamCopy/ConditionalStreamCopy/PlainStreamCopy), is held by no part.
using System.Collections.Generic;
using System.IO.Compression;

namespace ODataProvider {
    internal abstract class TransformStage {
        private readonly List<IInputStream> inputs = new List<IInputStream>();
        private readonly List<IWritableStream> outputs = new List<IWritableStream>();

        // the stage's kind, as each subclass passes it (CopyStage 0, GzipTransform 262408, DeflateCompressor 262658); no member reads it
        protected TransformStage(long kind) {
            Kind = kind;
        }

        public long Kind { get; }

        // the stage's work: its inputs read into its outputs (each subclass overrides it)
        public abstract void Process();

        // how a stage is given its streams: no file of the first commit gives them, so they are added in order
        public void AddInput(IInputStream input) { inputs.Add(input); }

        public void AddOutput(IWritableStream output) { outputs.Add(output); }

        // the input at index (the stages read input 0; 088's StreamOperation.Y)
        protected IInputStream d(int index) { return inputs[index]; }

        // the output at index (the stages write output 0; 088's StreamOperation.V)
        protected IWritableStream C(int index) { return outputs[index]; }
    }

    // GzipTransform's decompressor, the reverse of its compressor (the raw deflate DeflateStream writes; 088's AlternateStreamCopy
    // reads its FilterStreamBase's output with a DecompressionDecoder at the same place): rJ reads inflated bytes (0 at the end),
    // hV closes the input
    internal sealed class BlockDecompressor {
        private readonly ByteSink input;
        private readonly System.IO.Compression.DeflateStream inflater;

        public BlockDecompressor(ByteSink input) {
            this.input = input;
            inflater = new System.IO.Compression.DeflateStream(new ByteSinkAdapter(input), CompressionMode.Decompress, true);
        }

        public int rJ(byte[] data, int offset, int count) { return inflater.Read(data, offset, count); }

        public void hV() {
            inflater.Dispose();
            input.Close();
        }
    }
}
