/*
 * Defines set operators for combining query results, join kinds, and window frame bounds and
 * units. Every member has an explicit integer, so its number does not depend on where it sits in
 * the declaration.
 */
namespace EvdeFen.Sql
{
    public enum UnionType {
        UNION=0,
        UNION_ALL=1,
        EXCEPT=2,
        INTERSECT=3
    }

    public enum JoinType {
        LEFT=0, 
        RIGHT=1, 
        FULL=2, 
        INNER=3, 
        CROSS=4, 
        NATURAL=5,
        COMMA=6, //For normalization only
        LEFT_SEMI=7,
        LEFT_ANTI=8,
        NONE=9
    }

    public enum WinFrameOptionType {
        UNBOUNDED_PRECEDING=0,
        UNBOUNDED_FOLLOWING=1,
        CURRENT_ROW=2,
        PRECEDING=3,
        FOLLOWING=4
    }

    public enum WinFrameType {
        ROWS=0,
        RANGE=1
    }
}
