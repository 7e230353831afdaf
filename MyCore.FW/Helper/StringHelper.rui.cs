namespace MyCore.FW.Helper
{
    public static partial class StringHelper
    {
        /// <summary>
        /// The end of a folder identifier that a model's data folder name leaves out (ConfigurationFichierLocalBaseVM).
        /// </summary>
        public const string _ExtensionASupprimerDansNomDossierData = "_Dossier";

        /// <summary>
        /// Every index at which valeur starts in texte, ignoring case (AutoCompleteBoxItem bolds each occurrence).
        /// </summary>
        public static IEnumerable<int> IndexesOf(this string texte, string valeur)
        {
            if (string.IsNullOrEmpty(texte) || string.IsNullOrEmpty(valeur))
                yield break;
            for (int index = texte.IndexOf(valeur, StringComparison.OrdinalIgnoreCase); index >= 0; index = texte.IndexOf(valeur, index + valeur.Length, StringComparison.OrdinalIgnoreCase))
                yield return index;
        }
    }
}
