/*
 * Carries one table's cached begin and end xids for CdcReaderBase; CdcMarker has no members.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class CdcXidRange {
        public string Schema;
        public string Table;
        public string BeginXid;
        public string EndXid;
    }

    internal class CdcMarker {
    }
}
