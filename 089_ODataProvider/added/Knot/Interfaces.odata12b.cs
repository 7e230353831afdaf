// Written on 2026-12-14 (odata12b) for the connection knot: the types that ODataProvider.8.cs's interfaces name in their
// signatures and no part holds, declared bare: no file of the knot calls a member on them (IStreamController.SetFilter,
// IRecordWriter.WriteRecords, ICommand's and IChainedHandler's bases); the files that would (JarFile's IStreamFilter
// entries "META-INF/", the archive engine's IBlockWriter2 and ICommandBase: ZipWriter, ArchiveExtractor,
// CompressedFileExtractor, ArrayEventRelay, BinaryEventRelay) are out of the build with the archive engine.
namespace ODataProvider {
    internal class IStreamFilter { }

    internal class ColumnSpec2 { }

    internal partial interface ICommandBase { }

    internal interface IBlockWriter2 { }
}
