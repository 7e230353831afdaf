using MyException.FW;
using GalroVik.FW.Extension;
using GalroVik.RUI.VueModele.Action;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.RPC.Client.Interface;
using MyKernel.RPC.Client.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.VueModele.Resource;
using System.Collections;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Modèle de vue pour la gestion d'un filtre sur les données lecture seul
    /// </summary>
    public partial class FiltreVM : FiltreBaseVM<Filtre>, IActivable, IReadOnlyActivable, IElementObsoleteRemplacable
    {
        /// <summary>
        /// Enummere les règles utilisées
        /// </summary>
        /// <returns>Retourne l'enumérateur sur les règles</returns>
        public override IEnumerable<RegleBase> EnumererRegle()
        {
            // The two fixed rules always come first; the obsolescence rule is added last and only
            // when its provider is set.
            yield return RegleFiltreVM;
            yield return RegleFiltreUtiliseChampObsolete;
            if (getObsolescenceAVerifier != null)
            {
                // The provider is called on every enumeration, so each pass may return a fresh
                // rule.
                yield return getObsolescenceAVerifier();
            }
        }
    }
}
