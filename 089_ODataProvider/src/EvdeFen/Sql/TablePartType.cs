using ODataProvider;

namespace EvdeFen.Sql {
    //
    // Describes the kind of protoTables within the Normalizd table's joins;
    // The other types within SimpleTable includes Table and StoredproCederName
    // 
    public enum TablePartType
    {
        /// <summary>
        /// NestedJoin is 0, so default(TablePartType) is NestedJoin. ITableMatch methods receive
        /// these values.
        /// </summary>
        NestedJoin,
        NestedQuery,  //not considering exists as a separate type
        SimpleTable,//actual table - informational only;used for type based processing only
        JoinPart, //is used informationally
        CrossApply,
        Pivot,
        TVF
    }
}
