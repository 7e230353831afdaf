/// <summary>
/// Internal static class that declares no members.
/// </summary>
internal static class ParserCallbacks {
}
