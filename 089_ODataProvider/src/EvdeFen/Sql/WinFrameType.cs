/*
 * Window frame unit: counted in rows or by value range.
 */
namespace EvdeFen.Sql {
    public enum WinFrameType
    {
        ROWS,
        RANGE
    }
}
