/*
 * Tells a pivot clause apart from an unpivot clause.
 */
namespace EvdeFen.Sql {
    public enum PIVOTType
    {
        PIVOT,
        UNPIVOT
    }
}
