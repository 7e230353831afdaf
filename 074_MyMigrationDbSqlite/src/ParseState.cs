/// <summary>
/// Holds a position and a completion flag, both starting at their default values.
/// </summary>
internal sealed class ParseState {
    private int position;
    private bool completed;

    public ParseState() {
    }
}
