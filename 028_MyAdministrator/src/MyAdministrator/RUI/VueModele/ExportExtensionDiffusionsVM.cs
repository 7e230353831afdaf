/*
 * Backs the diffusions tab of an extension export. Raw DiffusionBase items sit in the base class's
 * _ListeBindedItems, and ReplaceItems replaces them as a whole. The Get methods walk the selected
 * nodes of GetDiffusionTree and pull out the user groups, schedules and project items each
 * selected diffusion depends on. A separate rule wraps VerifierDiffusionsContientFichierDistant
 * and is exposed through RegleDiffusionsContientFichierDistant.
 */
using DevExpress.Data;
using DevExpress.Mvvm.Native;
using MyAdministrator.RUI.RPC;
using MyException.FW.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Patterns;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.RPCInterface;
using MyMessenger.RUI.RPC;
using MyTranslation.FW;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ExportExtensionDiffusionsVM : ExportExtensionBaseVM<ExportableDiffusionVM, DiffusionBase>
    {
        private readonly RegleBase _RegleDiffusionsContientFichierDistant;
        private IEnumerable<ExportableArbreBaseVM<DiffusionBase>> _Diffusions = new List<ExportableArbreBaseVM<DiffusionBase>>();

        internal ExportExtensionDiffusionsVM(List<DiffusionBase> listeItem, ExportExtensionDC exportExtensionDC, GestionUtilisateurs gestionUtilisateurs, SourceProjetClient projetServiceClient)
            : base(listeItem, exportExtensionDC, gestionUtilisateurs, projetServiceClient)
        {
            Liste = new DiffusionDiffusionsImportableBindingList(new List<DiffusionBase>(), this);
            // The rule wraps the method as a lambda and is only created here, not added to
            // base.Regles. Callers reach it through RegleDiffusionsContientFichierDistant.
            _RegleDiffusionsContientFichierDistant = new RegleLambda(VerifierDiffusionsContientFichierDistant);
        }

        public RegleBase RegleDiffusionsContientFichierDistant => _RegleDiffusionsContientFichierDistant;

        internal void ReplaceItems(List<DiffusionBase> listeItem)
        {
            // Clearing before adding leaves the list holding exactly listeItem. An empty listeItem
            // leaves it empty.
            _ListeBindedItems.Clear();
            _ListeBindedItems.AddRange(listeItem);
        }

        public override string Titre2 => Traduction.rs_Diffusions;

        internal IEnumerable<ExportableUtilisateurGroupeVM> GetDiffusionUserGroups()
        {
            // This is deferred LINQ, so selection is read at enumeration time. Distinct drops
            // repeats by the view models' default equality, so a group shared by two selected
            // diffusions comes back once.
            return GetDiffusionTree().Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableUtilisateurGroupeVM>().Distinct();
        }

        internal IEnumerable<ExportableProgrammationVM> GetDiffusionProgrammations()
        {
            return GetDiffusionTree().Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableProgrammationVM>().Distinct();
        }

        internal IEnumerable<ExportableItemProjetVM> GetDiffusionProjectItems()
        {
            return GetDiffusionTree().Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableItemProjetVM>().Distinct();
        }
    }
}
