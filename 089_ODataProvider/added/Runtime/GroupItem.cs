namespace ODataProvider {
    /// <summary>
    /// An item of a named group (NamedGroup keeps them with an index by name). No caller makes or
    /// reads one, so it holds nothing.
    /// </summary>
    internal sealed class GroupItem {
    }
}
