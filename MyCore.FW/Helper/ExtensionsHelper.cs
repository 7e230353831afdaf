using System.Runtime.CompilerServices;

namespace MyCore.FW.Helper
{
    /// <summary>
    ///     Extensions générales.
    /// </summary>
    public static partial class ExtensionsHelper
    {
        /// <summary>
        ///     Vrai si la valeur est l'une des valeurs données.
        /// </summary>
        public static bool IsIn<T>(this T valeur, params T[] valeurs) => valeurs != null && valeurs.Contains(valeur);

        public static bool IsIn<T>(this T valeur, IEnumerable<T> valeurs) => valeurs != null && valeurs.Contains(valeur);

        /// <summary>
        ///     Nom unique de l'appelant : nom de son fichier source suivi du membre appelant ("FormAttente.NomUniquePourSizeForm").
        /// </summary>
        public static string AutoToString([CallerFilePath] string fichierAppelant = "", [CallerMemberName] string membreAppelant = "")
        {
            string nomFichier = fichierAppelant.Replace('\\', '/');
            nomFichier = nomFichier.Substring(nomFichier.LastIndexOf('/') + 1);
            int point = nomFichier.IndexOf('.');
            if (point > 0)
                nomFichier = nomFichier.Substring(0, point);
            return nomFichier + "." + membreAppelant;
        }
    }
}
