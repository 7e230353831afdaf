/*
 * States whether a query is supported completely, partially or not at all.
 */
namespace EvdeFen.Sql
{
    public enum ResultInfo {
        Complete,
        None,
        Partial
    }
}
