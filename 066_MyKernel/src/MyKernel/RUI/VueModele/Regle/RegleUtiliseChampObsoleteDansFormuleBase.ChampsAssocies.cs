using GalroVik.BI.BI.MyEnum;
using GalroVik.RUI.VueModele.Action;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.RPC.Client.Interface;
using System.Collections;
using System.Numerics;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Regle permetant de vérifier les bind DC
    /// </summary>
    public abstract partial class RegleUtiliseChampObsoleteDansFormuleBase : RegleBase
    {
        /// <summary>
        /// Fields of the rule that are obsolete; by default those that the formula reads.
        /// </summary>
        public virtual IEnumerable<Champ> EnumererChampAssocie() => EnumererChampDansFormuleAssocie();

        /// <summary>
        /// Permet d'énumerer les champs associées ayant un statut obsolete
        /// </summary>
        /// <returns>Retourne l'énumérateur sur les champs</returns>
        public IEnumerable<Champ> EnumererChampDansFormuleAssocie()
        {
            var texteFormule = formuleText;
            // The text is parsed again on each call; the result depends on the owner's current
            // fields.
            var result = Interpreteur.Interpreter(texteFormule, false, new ContainerGenerateurIdentifiantChamp(champOwner), champOwner, null, null, null);
            // A failed interpretation yields no fields rather than an error.
            if (result.IsOperationReussie)
            {
                // Fields with no resolved field are dropped by the null-safe test; a field used
                // several times is yielded each time.
                foreach (var item in result.Retour.EnumererFormulesChamp().Where(a => a.Champ?.Obsolescence.IsObsolete == true))
                {
                    yield return item.Champ;
                }
            }
        }
    }
}
