namespace MyCore.FW.Helper
{
    public static partial class StringHelper
    {
        /// <summary>
        /// The text with its {0}, {1}, ... placeholders replaced by the given values (string.Format).
        /// </summary>
        public static string FormatV(this string texte, params object[] valeurs) => string.Format(texte, valeurs);
    }
}
