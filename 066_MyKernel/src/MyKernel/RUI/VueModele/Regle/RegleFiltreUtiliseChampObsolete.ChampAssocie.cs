using GalroVik.RUI.VueModele.Action;
using GalroVik.RUI.VueModele.Resource;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.RUI.VueModele.Interface;
using System.Collections;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Permet de gérer la règle formule a le droit de faire référence uniquement a des champs qui ne sont pas en statut obsolete
    /// </summary>
    public sealed partial class RegleFiltreUtiliseChampObsolete : RegleUtiliseChampObsoleteDansFormuleBase
    {
        /// <summary>
        /// Enumère sur les champs associés à la règle
        /// </summary>
        /// <returns>Retourne l'énumérateur sur les champs associés</returns>
        public override IEnumerable<Champ> EnumererChampAssocie()
        {
            // An inactive filter reports no obsolete fields at all, not even its bound field.
            if (!filtre.IsActif)
            {
                yield break;
            }
            // The bound field is checked apart from the formula, so it can appear twice if the
            // formula also refers to it.
            if (filtre.ObjetBinded.Champ?.Obsolescence.IsObsolete == true)
            {
                yield return filtre.ObjetBinded.Champ;
            }
            var objetFiltre = filtre.ObjetBinded;
            var texteFormule = objetFiltre.TexteFormuleTelbeZa;
            // The formula is reinterpreted on every enumeration, using the owner to resolve field
            // identifiers.
            var result = Interpreteur.Interpreter(texteFormule, false, new ContainerGenerateurIdentifiantChamp(objetFiltre.Owner), objetFiltre.Owner, null, null, null);
            // A formula that fails to interpret adds nothing, so only the bound field can be
            // reported.
            if (result.IsOperationReussie)
            {
                foreach (var item in result.Retour.EnumererFormulesChamp().Where(a => a.Champ?.Obsolescence.IsObsolete == true))
                {
                    yield return item.Champ;
                }
            }
        }
    }
}
