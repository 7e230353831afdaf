/*
 * Removes a page tab as one undoable step. The constructor records the tab's position and, for
 * each ReportCenter in its blocks, the condition associations the dashboard holds for it. Do
 * deselects and removes the tab, then detaches each recorded report from its associated reports.
 * Undo clears the selection, reinserts the tab at its old position, reattaches the associations
 * and selects the tab.
 */
namespace MyPage.RUI.VueModele;

using System.Collections.Generic;
using System.Linq;

using VelmeRex.BI.Classe;

using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class PageRemovalUndo : UndoRedoBase
{
    #region Fields

    private readonly MyObservableOngletsCollection _ongletsCollection;
    private readonly OngletVM _ongletVM;
    private readonly SelecteurUnique<OngletVM> _selecteur;
    private readonly int _index;
    private readonly List<(ReportCenter Report, IReadOnlyList<ReportCenter> ReportsAssocies)> _reportsCenterAssocies;
    #endregion Fields

    internal PageRemovalUndo(MyObservableOngletsCollection ongletsCollection,
        OngletVM ongletVM,
        SelecteurUnique<OngletVM> selecteur,
        Dashboard dashboard)
    {
        _ongletsCollection = ongletsCollection;
        _ongletVM = ongletVM;
        _selecteur = selecteur;
        // The position is taken when the action is built, so the tab must still be in the
        // collection at that point.
        _index     = ongletsCollection.IndexOf(ongletVM);
        _reportsCenterAssocies = [];
        // OfType keeps only ReportCenter instances, so blocks with a null or other kind of report
        // add no associations.
        foreach (var report in ongletVM.ObjetBinded.Blocs.Select(x => x.Report).OfType<ReportCenter>())
        {
            // Associations are gathered from every report on the page into one flat list.
            _reportsCenterAssocies.AddRange(dashboard.GetConditionsOfReport(report).ToList());
        }

        AjouterRegle(ongletVM.ConstructionDashboardVM.DashboardVM.RegleObsolescenceDashboardVM);
    }

    #region Methods

    /// <inheritdoc />
    protected override void InternalDo()
    {
        // The tab is deselected before removal, so the selection state does not point at a tab
        // that is no longer listed.
        _ongletVM.IsSelected = false;
        _ongletsCollection.Remove(_ongletVM);
        foreach (var reportAssocie in _reportsCenterAssocies)
        {
            foreach (var report in reportAssocie.ReportsAssocies)
            {
                report.RetirerReportAssocie(reportAssocie.Report);
            }
        }
    }

    /// <inheritdoc />
    protected override void InternalUnDo()
    {
        // Everything is deselected first, so the restored tab is the only one selected once Undo
        // sets its IsSelected.
        _selecteur.Deselectionner(true);
        _ongletsCollection.Insert(_index, _ongletVM);
        foreach (var reportAssocie in _reportsCenterAssocies)
        {
            foreach (var report in reportAssocie.ReportsAssocies)
            {
                report.AjouterReportAssocie(reportAssocie.Report);
            }
        }

        _ongletVM.IsSelected = true;
    }

    /// <inheritdoc />
    protected override bool InternalIsUtile()
    {
        // The step always counts as useful, so every removal is recorded.
        return true;
    }

    /// <inheritdoc />
    public override string GetLibelle()
    {
        return string.Format(MyTranslation.FW.Traduction.rs_SuppressionPageX, _ongletVM.Nom);
    }
    #endregion Methods
}
