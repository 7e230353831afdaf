using MyKernel.BI.BI.MyEnum;
using System.Collections;
using System.Collections.Generic;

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

        /// <summary>
        /// The places a file source can be read from: a local or network path, or a drive.
        /// </summary>
        public static IEnumerable<EnumSourceFichier> GetAll()
        {
            yield return EnumSourceFichier.Local;
            yield return EnumSourceFichier.OneDrive;
        }
    }
}
