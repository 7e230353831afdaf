/*
 * Backs the dashboard tab of an extension export. The base class keeps the raw DashboardBase items
 * in _ListeBindedItems, and ReplaceItems swaps them out in one step. The two query methods walk
 * the selected nodes of GetDashboardTree and collect the user groups and project items those
 * dashboards depend on, so callers can add them to the export as well.
 */
using MyAdministrator.RUI.RPC;
using VelmeRex.BI.Classe;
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
    public sealed partial class ExportExtensionDashboardsVM : ExportExtensionBaseVM<ExportableDashboardVM, DashboardBase>
    {
        private IEnumerable<ExportableArbreBaseVM<DashboardBase>> _Dashboards = new List<ExportableArbreBaseVM<DashboardBase>>();

        internal ExportExtensionDashboardsVM(List<DashboardBase> listeItem, ExportExtensionDC exportExtensionDC, GestionUtilisateurs gestionUtilisateurs, SourceProjetClient projetServiceClient)
            : base(listeItem, exportExtensionDC, gestionUtilisateurs, projetServiceClient)
        {
            // Liste is built over a fresh empty list and receives this view model as its owner.
            Liste = new DashboardImportableBindingList(new List<DashboardBase>(), this);
        }

        internal void ReplaceItems(List<DashboardBase> listeItem)
        {
            _ListeBindedItems.Clear();
            _ListeBindedItems.AddRange(listeItem);
        }

        public override string Titre2 => Traduction.rs_TableauxDeBord;

        /// <summary>
        /// The query is deferred, so selection is read only when the result is enumerated. No
        /// Distinct is applied here, so a group reached from two selected dashboards is yielded
        /// once for each of them.
        /// </summary>
        internal IEnumerable<ExportableUtilisateurGroupeVM> GetDashboardUserGroups()
            => GetDashboardTree().Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableUtilisateurGroupeVM>();

        internal IEnumerable<ExportableItemProjetVM> GetDashboardProjectItems()
            => GetDashboardTree().Where(ii => ii.IsSelected).SelectMany(i => i.ImpactsEtDependances).OfType<ExportableItemProjetVM>();
    }
}
