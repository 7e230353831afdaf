/*
 * Backs the ETL tab of an extension export with a flat list instead of a tree. Liste maps each
 * ProgrammeEtl in _ListeBindedItems to an ExportableETLVM. PopulateEtlItems fills Liste and copies
 * it into ListeItemVM, and the selection count and dependency queries all read Liste directly.
 */
using MyAdministrator.RUI.RPC;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ExportExtensionETLVM : ExportExtensionBaseVM<ExportableETLVM, ProgrammeEtl>
    {
        internal ExportExtensionETLVM(List<ProgrammeEtl> listeItem, ExportExtensionDC exportExtensionDC, GestionUtilisateurs gestionUtilisateurs, SourceProjetClient projetServiceClient)
            : base(listeItem, exportExtensionDC, gestionUtilisateurs, projetServiceClient)
        {
            // The factory passes this view model to every ExportableETLVM it creates.
            Liste = new MappedCollection<ExportableETLVM, ProgrammeEtl>(_ListeBindedItems, exportable => new ExportableETLVM(exportable, this));
        }

        internal void PopulateEtlItems()
        {
            // PeuplerCollection must run first, because ListeItemVM receives whatever Liste holds
            // at the next line. The property notification then lets bindings re-read the
            // select-all state once items exist.
            Liste.PeuplerCollection();

            ListeItemVM.AddRange(Liste);
            OnPropertyChanged(_IsSelectionnerToutEnabledName);
        }

        /// <summary>
        /// Ends with a non-breaking space (U+00A0).
        /// </summary>
        public override string Titre1 => Traduction.rs_Modelisation + "\u00A0";

        public override string Titre2 => Traduction.rs_ETL;

        public override int NombreSelected => Liste.Count(i => i.IsSelected);

        /// <summary>
        /// Distinct removes a group reached from several selected programs, using default equality.
        /// </summary>
        internal IEnumerable<ExportableUtilisateurGroupeVM> GetEtlUserGroups()
            => Liste.Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableUtilisateurGroupeVM>().Distinct();

        internal IEnumerable<ExportableProgrammationVM> GetEtlProgrammations()
            => Liste.Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableProgrammationVM>().Distinct();
    }
}
