using System.IO;

namespace GalroVik.FW.Helper
{
    public static class InsureSeparatorFinalHelper
    {
        /// <summary>
        /// chemin ending with separateur (the folder separator by default); null gives the
        /// separator alone.
        /// </summary>
        public static string InsureSeparatorFinal(this string chemin, string separateur = null)
        {
            separateur ??= Path.DirectorySeparatorChar.ToString();
            chemin ??= string.Empty;
            return chemin.EndsWith(separateur) ? chemin : chemin + separateur;
        }
    }
}
