using MyKernel.BI.BI.MyEnum;
using System.Collections;

namespace MyKernel.RUI.VueModele.MyEnum
{
    /// <summary>
    /// Helper sourcefichier
    /// </summary>
    public static class SourceFichierHelper
    {
        /// <summary>
        /// Enumerateur sur la valeur source fichier
        /// </summary>
        /// <returns>Retourne l'énumérateur</returns>
        public static IEnumerable<EnumSourceFichier> EnumererSource()
        {
            // Local is listed first, then server.
            yield return EnumSourceFichier.Local;
            yield return EnumSourceFichier.Serveur;
        }
    }
}
