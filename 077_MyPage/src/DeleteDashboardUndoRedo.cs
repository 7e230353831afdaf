/*
 * Deletes a dashboard, or a dashboard folder, through the project's persistence center and removes
 * its view model from the parent list, or from the project root when it has no parent. Undo saves
 * the object again, puts the view model back, re-sorts that list and reselects it. A failed
 * persistence call shows the error and sets IsAborted.
 */
using VelmeRex.BI.Classe;
using VelmeRex.BI.Persistance.Classe;
using VelmeRex.BI.Persistance.Interface;
using GalroVik.FW.Classe;
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyTranslation.FW;

/// <summary>
/// Undo de suppression d'un dashboard
/// </summary>
internal sealed class DeleteDashboardUndoRedo : UndoRedoBase
{
    private readonly IDashboardBaseVM<DashboardBase> _dashboardVM;
    private readonly Dashboard _dashboard;
    private readonly ProjetPageDC _projetPageDC;

    #region Constructeurs

    public DeleteDashboardUndoRedo(IDashboardBaseVM<DashboardBase> dashboardVM, ProjetPageDC projetPageDc)
    {
        _dashboardVM = dashboardVM;
        _projetPageDC = projetPageDc;
        // _dashboard is null when the bound object is not a Dashboard; both methods then treat the
        // bound object as a DashboardGroupe folder.
        _dashboard = _dashboardVM.ObjetBinded as Dashboard;
    }

    #endregion

    /// <inheritdoc/>
    protected override void InternalDo()
    {
        PersistanceMySystemCenterClient persistanceMySystemCenter = _projetPageDC.GetPersistanceCenter();
        // When there is no persistence center, nothing is deleted and no list changes; IsAborted
        // is not set.
        if (persistanceMySystemCenter == null)
        {
            return;
        }
        if (_dashboard != null)
        {
            var retour = persistanceMySystemCenter.SupprimerDashboard(_dashboard);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                IsAborted = true;
            }
        }
        else
        {
            var retour = persistanceMySystemCenter.SupprimerDashboardDossier(_dashboardVM.ObjetBinded as DashboardGroupe);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                IsAborted = true;
            }
        }

        // A view model without a Parent sits at the top level, in _projetPageDC.Dashboards.
        if (_dashboardVM.Parent == null)
        {
            _projetPageDC.Dashboards.Remove(_dashboardVM);
        }
        else
        {
            _dashboardVM.Parent.Liste.Remove(_dashboardVM);
        }

        _dashboardVM.IsSelected = false;
    }

    /// <inheritdoc/>
    protected override void InternalUnDo()
    {
        PersistanceMySystemCenterClient persistanceMySystemCenter = _projetPageDC.GetPersistanceCenter();
        if (persistanceMySystemCenter == null)
        {
            return;
        }
        if (_dashboard != null)
        {
            // If the save fails, the method returns before the view model is re-added. The list is
            // therefore left unchanged and the item stays unselected.
            var retour = persistanceMySystemCenter.EnregistrerDashboard(_dashboard, true);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                IsAborted = true;
                return;
            }
        }
        else
        {
            var retour = persistanceMySystemCenter.EnregistrerDashboardDossier(_dashboardVM.ObjetBinded as DashboardGroupe);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                IsAborted = true;
                return;
            }
        }

        if (_dashboardVM.Parent == null)
        {
            _projetPageDC.Dashboards.Add(_dashboardVM);
            // Add appends at the end, so the list is sorted again to put the restored item back in
            // its ordered position.
            _projetPageDC.Dashboards.TrierDashboards();
        }
        else
        {
            _dashboardVM.Parent.Liste.Add(_dashboardVM);
            // Inside a folder, the parent's Liste is sorted in the same way.
            _dashboardVM.Parent.Liste.TrierDashboards();
        }

        _dashboardVM.IsSelected = true;
    }

    /// <inheritdoc/>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    /// <inheritdoc/>
    public override string GetLibelle()
    {
        // The label depends on the runtime type. A DashboardVM gets the dashboard text, and any
        // other view model, such as a folder, gets the folder text.
        if (_dashboardVM is DashboardVM)
        {
            return string.Format(Traduction.rs_SupprimerLeDashboardX, _dashboardVM.Nom);
        }

        return string.Format(Traduction.rs_SupprimerLeDossierX, _dashboardVM.Nom);
    }
}
