/*
 * Dashboard node of the export tree. A dashboard group builds child nodes for its dashboards
 * recursively and starts checked. A single dashboard is selected through SelectionDashboard, which
 * also carries the choice to dependent project items and impacted user groups and tells the owning
 * export that the selection changed.
 */
using VelmeRex.BI.Classe;
using MyTranslation.FW;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ExportableDashboardVM : ExportableArbreBaseVM<DashboardBase>
    {
        private readonly ExportExtensionDashboardsVM _parentExport;

        public ExportableDashboardVM(DashboardBase dashboard, ExportableDashboardVM parent, ExportExtensionDashboardsVM exportDashboardVM) : base(dashboard, parent)
        {
            _parentExport = exportDashboardVM;
            // Groups start checked, and through the inherited setter that value reaches the
            // enabled children built just before.
            if (dashboard is DashboardGroupe groupeDashboard)
            {
                Liste.AddRange(groupeDashboard.Liste.Select(e => new ExportableDashboardVM(e, this, _parentExport)));
                IsChecked = true;
            }
            else
                SelectionDashboard(true);
        }

        /// <summary>
        /// DANS LA MAJORITÉ DES CAS, END PROGRAMMATION NE GÈRE PAS LE CHECK POUR LES ENREGISTREMENTS
        /// On utilise directement la méthode
        /// </summary>
        public override bool? IsChecked => _IsChecked;

        public override string ToString()
        {
            return Nom + " [" + Traduction.rs_TableauDeBord + "]";
        }

        /// <summary>
        /// Sets this node first, then notifies the owning export, then applies the same value to
        /// each dependent project item and each impacted user group.
        /// </summary>
        public void SelectionDashboard(bool isChecked)
        {
            IsChecked = isChecked;
            _parentExport.NotifySelectionChanged();
            foreach (ExportableItemProjetVM modele in Interaction.ItemsDependents.OfType<ExportableItemProjetVM>())
                modele.ApplyCheckState(isChecked, false);
            foreach (ExportableUtilisateurGroupeVM groupe in Interaction.ItemsImpacteds.OfType<ExportableUtilisateurGroupeVM>())
                groupe.SelectionGroupe(isChecked);
        }

        private void EvenementChecked_IsChanged(ExportableDashboardVM arbre)
        {
            arbre.SelectionDashboard((bool)IsChecked);
        }
    }
}
