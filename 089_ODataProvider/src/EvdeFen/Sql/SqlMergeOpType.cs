/*
 * Action a MERGE statement branch performs: update, insert or delete.
 */
namespace EvdeFen.Sql {
    public enum SqlMergeOpType
    {
        MERGE_UPDATE,
        MERGE_INSERT,
        MERGE_DELETE
    }
}
