namespace MyCore.FW.Helper
{
    /// <summary>
    ///     Textes cachés derrière des entiers. The hider's decoding is not part of this snapshot and is not
    ///     rebuilt: each member has only its called signature and returns an empty string (see README).
    /// </summary>
    public static partial class IdStringCache
    {
        public static string ahf(int id) => string.Empty;

        public static string Get(int id) => string.Empty;

        public static string GetString(int id) => string.Empty;
    }
}
