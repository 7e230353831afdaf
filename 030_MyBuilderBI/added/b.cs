/// <summary>
/// String hider that FiltreReport imports (`using static b;`). Only its called signature stands here:
/// dx(int) gives an empty string, so the filter's persistence keys and formula separators that it hides stay
/// unreadable (see README "Hidden strings left unreadable").
/// </summary>
internal static class b
{
    internal static string dx(int index) => string.Empty;
}
