namespace MyFile.Data.FWLanguage.TranslationObject
{
    /// <summary>
    ///     Clés des textes de MyTranslation.FW, cachées derrière des entiers.
    ///     The hider's decoding is not part of this snapshot and is not rebuilt: each member has only its called
    ///     signature and returns an empty key, so the texts it names stay unreadable (see README).
    /// </summary>
    public static partial class StateHolder
    {
        public static string iih(int id) => string.Empty;

        public static string DecodeKey(int id) => string.Empty;

        public static string DecodeId(int id) => string.Empty;

        public static string GetString(int id) => string.Empty;

        public static string Resolve(int id) => string.Empty;
    }
}
