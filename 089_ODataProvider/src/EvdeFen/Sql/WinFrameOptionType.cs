/*
 * Bound kinds for the start or end of a window frame.
 */
namespace EvdeFen.Sql {
    public enum WinFrameOptionType
    {
        UNBOUNDED_PRECEDING,
        UNBOUNDED_FOLLOWING,
        CURRENT_ROW,
        PRECEDING,
        FOLLOWING
    }
}
