namespace MyCore.FW.Helper
{
    public static partial class StringHelper
    {
        /// <summary>
        /// False for a null texte; otherwise whether valeur occurs in it under comparaison.
        /// </summary>
        public static bool Contains(string texte, string valeur, StringComparison comparaison) => texte != null && texte.Contains(valeur, comparaison);
    }
}
