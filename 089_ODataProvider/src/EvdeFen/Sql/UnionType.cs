/*
 * Set operators combining two queries: union, union all, except and intersect.
 */
namespace EvdeFen.Sql {
    public enum UnionType
    {
        UNION,
        UNION_ALL,
        EXCEPT,
        INTERSECT
    }
}
