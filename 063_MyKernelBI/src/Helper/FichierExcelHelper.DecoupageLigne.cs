#region Using(s)
using MyCore.FW.Helper;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace MyKernel.BI.Helper
{
    /// <summary>
    ///      Classe statique permettant de gérer le fichier .xlsx
    /// </summary>
    public static partial class FichierExcelHelper
    {
        #region Méthode(s)
        /// <summary>
        ///     Itérateur découpant une ligne en listes de textes
        /// </summary>
        /// <param name="ligne">La ligne à traiter</param>
        /// <returns>
        ///     <para>La prochaine liste de textes</para>
        /// </returns>
        public static IEnumerable<List<string>> IterationBytesEnListString(string ligne)
        {

            // Empty pieces are kept, so "a;;b" yields three entries, the middle one empty, and the
            // positions stay aligned with the source columns.
            string[] tableauTexte = ligne.Split(';', StringSplitOptions.None);

            foreach (string texte in tableauTexte)
            {
                // Pieces that pass this test are split again and unquoted; the others become a
                // single quoted value.
                if (texte.IsContient2Points())
                {

                    yield return texte.Split(new string[] { StringResources.arw(-2049141762) }, StringSplitOptions.None).Select(p => p.SupprimerGuillemets()).ToList();
                }
                else
                {

                    // A piece that is not split is wrapped in quotes, the opposite of the
                    // unquoting applied to split pieces.
                    yield return new List<string>() { $"{texte.AjouterGuillemets()}" };
                }

            }
        }
        #endregion
    }
}
