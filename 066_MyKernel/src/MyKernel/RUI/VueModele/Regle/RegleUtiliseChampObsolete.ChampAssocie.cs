using GalroVik.RUI.VueModele.Action;
using MyKernel.BI.BI.Classe;
using System.Collections;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Permet de vérifier si le champ est obsolete
    /// </summary>
    public sealed partial class RegleUtiliseChampObsolete : RegleUtiliseChampObsoleteDansFormuleBase
    {
        /// <summary>
        /// Enumère sur les champs associés à la règle
        /// </summary>
        /// <returns>Retourne l'énumérateur sur les champs associés</returns>
        public override IEnumerable<Champ> EnumererChampAssocie()
        {
            // An obsolete source field is reported on its own, and in that case the formula is not
            // inspected.
            if (champ.ChampSource != null && champ.ChampSource.Obsolescence.IsObsolete)
            {
                yield return champ.ChampSource;
            }
            else
            {
                // The formula is inspected only when there is no source field or the source field
                // is not obsolete.
                foreach (var item in base.EnumererChampDansFormuleAssocie())
                {
                    yield return item;
                }
            }
        }
    }
}
