// Stand-in of the licence server's string hider: StringTable.uc(int) returns texts (the licensing web service's
// address and an error format) under numbers that can't be read off the code; it returns "" (see README, hidden strings).
internal static class StringTable
{
    internal static string uc(int id) => string.Empty;
}
