// CrcTables.hes, the table that MatchFinder hashes the first bytes of a match with: the LZMA binary-tree
// match finder takes the CRC-32 table (reflected polynomial 0xEDB88320) for this hash.
namespace ODataProvider {
    internal static class CrcTables {
        public static readonly uint[] hes = Build();

        private static uint[] Build() {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++) {
                uint r = i;
                for (int j = 0; j < 8; j++) r = (r & 1) != 0 ? (r >> 1) ^ 0xEDB88320u : r >> 1;
                table[i] = r;
            }
            return table;
        }
    }
}
