// Stand-in of the string hider of the Cyritia screens: c.cl(int) returns the separators that the project-name rule
// lists invalid characters and reserved names with, under numbers that can't be read off the code; it returns ""
// (see README, hidden strings).
internal static class c
{
    internal static string cl(int id) => string.Empty;
}
