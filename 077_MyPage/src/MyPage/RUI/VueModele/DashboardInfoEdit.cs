/*
 * Edits a dashboard's description and publication start and end dates as one undoable step. The
 * constructor takes the new values from the edit view model and the old values from the bound
 * dashboard. Do and Undo then only assign one set or the other. Because of this, the action must
 * be built before the bound object changes, or the old and new values would match. A name change
 * is handled as a separate rename sub-action inside the same step.
 */
namespace MyPage.RUI.VueModele;

using System;

using VelmeRex.BI.Classe;

using MyKernel.RUI.UndoRedo;

using MyPage.RUI.VueModele.MyDashboardVM;

internal sealed class DashboardInfoEdit : UndoRedoBase
{
    #region Constructors

    public DashboardInfoEdit(DashboardEditVM pvDashboard, DashboardVM dashboardVM, ProjetPageDC projetPage)
    {
        _dashboardVM = dashboardVM;

        _new_description         = pvDashboard.Description;
        _new_debutPublication    = pvDashboard.DebutPublication;
        _new_finPublication      = pvDashboard.FinPublication;

        _old_description         = _dashboardVM.ObjetBinded.Description;
        _old_debutPublication    = _dashboardVM.ObjetBinded.DebutPublication;
        _old_finPublication      = _dashboardVM.ObjetBinded.FinPublication;

        // The rename sub-action is added only when the edited name differs from the current name.
        // An unchanged name adds nothing.
        if (pvDashboard.Nom != _dashboardVM.Nom)
        {
            AddSousAction(new RenameDashboardUndoAction(_dashboardVM, pvDashboard.Nom, projetPage, true, false));
        }
    }
    #endregion Constructors

    #region Properties

    private readonly DashboardVM       _dashboardVM;

    private readonly string            _old_description;
    private readonly DateTime?         _old_debutPublication;
    private readonly DateTime?         _old_finPublication;
    private readonly string            _new_description;
    private readonly DateTime?         _new_debutPublication;
    private readonly DateTime?         _new_finPublication;

    #endregion Properties
    #region Methods

    /// <inheritdoc />
    protected override void InternalDo()
    {
        _dashboardVM.ObjetBinded.Description      = _new_description;
        _dashboardVM.ObjetBinded.DebutPublication = _new_debutPublication;
        _dashboardVM.ObjetBinded.FinPublication   = _new_finPublication;
    }

    /// <inheritdoc />
    protected override void InternalUnDo()
    {
        _dashboardVM.ObjetBinded.Description      = _old_description;
        _dashboardVM.ObjetBinded.DebutPublication = _old_debutPublication;
        _dashboardVM.ObjetBinded.FinPublication   = _old_finPublication;
    }

    /// <inheritdoc />
    protected override bool InternalIsUtile()
    {
        // The step always counts as useful, so it is recorded even when every value is unchanged.
        return true;
    }

    /// <inheritdoc />
    public override string GetLibelle()
    {
        // The label is built from the dashboard view model's name at the moment it is requested.
        return string.Format(MyTranslation.FW.Traduction.rs_ModificationTableauBordX, _dashboardVM.Nom);
    }
    #endregion Methods
}
