/*
 * Ascending or descending direction for a sort key.
 */
namespace EvdeFen.Sql {
    public enum SortOrder
    {
        Asc,
        Desc
    }
}
