/*
 * SQL join kinds, including left semi and left anti joins, plus NONE.
 */
namespace EvdeFen.Sql {
    public enum JoinType
    {
        LEFT,
        RIGHT,
        FULL,
        INNER,
        CROSS,
        NATURAL,
        COMMA,
        LEFT_SEMI,
        LEFT_ANTI,
        NONE
    }
}
