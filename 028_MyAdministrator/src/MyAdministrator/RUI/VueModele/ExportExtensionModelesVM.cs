/*
 * Backs the models tab of an extension export and carries its validation rules. The constructor
 * wraps two checks as RegleLambda rules, registers them in base.Regles and verifies them at once,
 * then builds Liste as an ExportableItemCollection over _ListeBindedItems. The Get methods read
 * the selected nodes of GetModelTree and collect the ETL programs, project items and user groups
 * they depend on. ReplaceModelItems empties every collection and rebuilds them from a new item
 * list.
 */
using MyAdministrator.RUI.RPC;
using MyException.FW.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ExportExtensionModelesVM : ExportExtensionBaseVM<ExportableItemProjetVM, ItemProjetBase>
    {
        private readonly RegleBase _RegleModelesEtablissementSeulementPossibleAvecServeurLocal;
        private readonly RegleBase _ReglePersonnalisationsVerifierSiModelePresent;
        private IEnumerable<ExportableArbreBaseVM<ItemProjetBase>> _Modeles = new List<ExportableArbreBaseVM<ItemProjetBase>>();

        internal ExportExtensionModelesVM(List<ItemProjetBase> listeItem, ExportExtensionDC exportExtensionDC, GestionUtilisateurs gestionUtilisateurs, SourceProjetClient projetServiceClient)
            : base(listeItem, exportExtensionDC, gestionUtilisateurs, projetServiceClient)
        {
            // Each rule field must be assigned before its getter is added to base.Regles, because
            // the getters return the fields. Reversing the order would add null.
            _RegleModelesEtablissementSeulementPossibleAvecServeurLocal = new RegleLambda(RegleModelesEtablissementSeulementPossibleAvecServeurLocal);
            base.Regles.Add(GetModelRule());
            _ReglePersonnalisationsVerifierSiModelePresent = new RegleLambda(RegleReglePersonnalisationsVerifierSiModelePresent);
            base.Regles.Add(GetModelValidationRule());
            // Verification runs once both rules are registered and before Liste is created.
            RegleHelper.Verifier(base.Regles);

            Liste = new ExportableItemCollection(_ListeBindedItems, ExportExtensionDC, this, _GestionUtilisateurs, SourceProjet);
        }

        internal RegleBase GetModelRule() => _RegleModelesEtablissementSeulementPossibleAvecServeurLocal;

        internal RegleBase GetModelValidationRule() => _ReglePersonnalisationsVerifierSiModelePresent;

        public override string Titre1 => Traduction.rs_Modelisation + "\u00A0";

        public override string Titre2 => Traduction.rs_Modeles;

        /// <summary>
        /// Each of these queries is deferred and uses Distinct, so repeats are dropped by default
        /// equality when enumerated.
        /// </summary>
        internal IEnumerable<ExportableETLVM> GetModelEtls()
            => GetModelTree().Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableETLVM>().Distinct();

        internal IEnumerable<ExportableItemProjetVM> GetModelProjectItems()
            => GetModelTree().Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableItemProjetVM>().Distinct();

        internal IEnumerable<ExportableUtilisateurGroupeVM> GetModelUserGroups()
            => GetModelTree().Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableUtilisateurGroupeVM>().Distinct();

        internal void VerifyModelRule()
        {
            // Re-evaluates only the personalisations rule and leaves the local-server rule
            // untouched.
            GetModelValidationRule().Verifier();
        }

        internal void ReplaceModelItems(List<ItemProjetBase> listeItem)
        {
            _Modeles.ToList().Clear();
            // Clears the view-model list, the raw items and Liste so nothing from the previous set
            // remains. NotifySelectionChanged then runs while all of them are empty, before
            // listeItem is added and PopulateModelItems rebuilds the view models.
            ListeItemVM.Clear();
            _ListeBindedItems.Clear();
            Liste.Clear();

            NotifySelectionChanged();
            _ListeBindedItems.AddRange(listeItem);
            PopulateModelItems();
        }
    }
}
