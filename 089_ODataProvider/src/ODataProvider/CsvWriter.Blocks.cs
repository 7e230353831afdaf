// CsvWriter.MD, the file body read in blocks by src/ODataProvider/ODataProvider_sjccb.cs: a record may run over two blocks.
namespace ODataProvider {
    internal sealed partial class CsvWriter {
        /// <summary>Reads len characters of block from start.</summary>
        public void MD(char[] block, int start, int len) {
            WriteCharRange(block, start, len);
        }
    }
}
