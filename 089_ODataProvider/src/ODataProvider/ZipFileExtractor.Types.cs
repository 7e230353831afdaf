// The two types ZipFileExtractor names, like its readable twin 090's ArchiveExtractor (REST_EvdeFen.cs), which holds
// them as IExtractorEvents and OutputWriter.
namespace ODataProvider {
    // 090's IExtractorEvents: the owner that hears the extractor's events, those of ArchiveProcessor's callbacks (ICommandBase)
    internal interface IExtractorEvents : ICommandBase {
    }

    // 090's OutputWriter (ArchiveExtractor.currentWriter, finished on release): the output of the file being extracted, a
    // byte sink over its stream, hV (ByteSink's) closing it
    internal sealed class OutputWriter : ByteSink {
        public OutputWriter(System.IO.Stream output) : base(output) {
        }
    }
}
