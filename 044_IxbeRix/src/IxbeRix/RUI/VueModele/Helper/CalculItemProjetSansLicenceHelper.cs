/*
 * Applies commercial license checks to a project's items, then spreads license invalidity from
 * each invalid model to every model that uses it, directly or through other models. Errors from
 * the check are shown to the user, and the spreading then runs on the ModeleExecutionETLVM items.
 */
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using System.Collections.Generic;
using MyException.FW.Interface;
using MyKernel.BI.BI.Interface;

namespace IxbeRix.RUI.VueModele.Helper
{
    public static class CalculItemProjetSansLicenceHelper
    {
         public static void InitialiserElementsSansLicence(Projet projet, ConfigurationServeur config, IReadOnlyList<IItemExtensionVM> itemProjet)
        {
            var retour = MyKernel.RUI.Helper.LicenceCommercialeRUIHelper.TraiteElementsSousLicenceCommerciale(config, itemProjet, projet.Nom);
            if (retour.Resultat != MyException.FW.Classe.EnumRetour.Succes)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreurEtWarning(retour);
            }

            TraiteModelesSansLicence(projet, itemProjet.OfType<ModeleExecutionETLVM>().ToList());
        }
        /// <summary>
        /// Runs a worklist of invalid models. Example: A is invalid, B uses A and C uses B. B is
        /// marked invalid with A as its cause and queued, then C is marked with B as its cause.
        /// Skipping dependents that are already invalid means each model is queued at most once, so
        /// the loop ends even with cycles.
        /// </summary>
        private static void TraiteModelesSansLicence(Projet projet, IReadOnlyList<ModeleExecutionETLVM> modelesVM)
        {
             List<ModeleExecutionETLVM> modelesAExaminer = modelesVM.Where(x => x.ItemExtensionVM.IsLicenceCommercialeInvalide).ToList();

            while (modelesAExaminer.Count > 0)
            {
                ModeleExecutionETLVM  modeleVM = modelesAExaminer.Last();

                // If the project is not an IProjet<Modele>, no dependents are found.
                IEnumerable<Modele> enfant = (projet as IProjet<Modele>)?.GetModelesUtlisant(modeleVM.ObjetBinded) ?? Enumerable.Empty<Modele>();

                foreach (Modele modeleEnfant in enfant)
                {
                    ModeleExecutionETLVM  modeleEnfantVM = modelesVM.FirstOrDefault(x => x.ObjetBinded == modeleEnfant);
                    if (modeleEnfantVM == null || modeleEnfantVM.ItemExtensionVM.IsLicenceCommercialeInvalide) continue;
                    ((ExtensionLicenceVM)modeleEnfantVM.ItemExtensionVM).SetLicenceCommercialeInvalide(modeleVM.ObjetBinded);
                    modelesAExaminer.Add(modeleEnfantVM);
                }

                modelesAExaminer.Remove(modeleVM);
            }
        }
    }
}
