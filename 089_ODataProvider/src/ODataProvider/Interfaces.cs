// The types that ODataProvider.Interfaces.cs's interfaces name in their
// signatures and no part holds, declared bare: no file in the build calls a member on them (IStreamController.SetFilter,
// IRecordWriter.WriteRecords, ICommand's and IChainedHandler's bases); the files that would (JarFile's IStreamFilter
// entries "META-INF/", the archive engine's IBlockWriter2 and ICommandBase: ZipWriter, ArchiveExtractor,
// CompressedFileExtractor, ArrayEventRelay, BinaryEventRelay) are out of the build with the archive engine.
// IStreamFilter is partial: its members, 088's ChannelHandle, are in src/ODataProvider/ZipBases.cs,
// with which JarFile and ZipWriter build.
namespace ODataProvider {
    internal partial class IStreamFilter { }

    internal class ColumnSpec2 { }

    internal partial interface ICommandBase { }

    internal interface IBlockWriter2 { }
}
