namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// The string hider that Dashboard.cs reads its keys and messages through (n.gb(int)): no part holds it, and its
    /// texts are not decoded; it has its called signature only and gives an empty string, so the dashboard's own keys
    /// (its class key, the saved properties, the older preferences' paths) and its copy and error messages are unreadable.
    /// </summary>
    internal static class n
    {
        internal static string gb(int i) => string.Empty;
    }
}
