/*
 * Records adding one block to a tab, optionally replacing existing blocks, as an undoable step
 * that also links contextual reports. The report conditions in force before the addition are
 * captured in the constructor, so undo can either restore them or remove the conditions added by
 * the step. The step depends on the block, tab and dashboard view models through obsolescence
 * rules.
 */
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

internal sealed class DashboardBlocAddUndoRedo : UndoRedoBase
{
    private readonly VelmeRex.BI.Classe.Dashboard _dashboard;
    private readonly BlocVM _ajouteBlocVM;
    private readonly List<IBlocVM> _remplaceBlocsVM;
    private readonly OngletVM _ongletVM;
    private readonly SelecteurMultiple<IBlocVM> _selecteurMultipleBlocVM;
    private readonly List<(ReportCenter Report, IReadOnlyList<ReportCenter> ReportsAffecter)> _reportContextuels;
    private readonly List<(ReportCenter Report, IReadOnlyList<ReportCenter> ReportsAffecter)> _ancienReportContextuels;
    private readonly List<(ReportCenter ReportAvant, ReportCenter ReportAprès)> _donneesLiaison;
    private readonly string _libelle;

    internal DashboardBlocAddUndoRedo(
        VelmeRex.BI.Classe.Dashboard dashboard,
        BlocVM ajouteBlocVM,
        List<IBlocVM> remplaceBlocsVM,
        OngletVM ongletVM,
        SelecteurMultiple<IBlocVM> selecteurMultipleBlocVM,
        IEnumerable<(ReportCenter Report, IReadOnlyList<ReportCenter> ReportsAffecter)>? nouveauReportContextuels,
        List<(ReportCenter ReportAvant, ReportCenter ReportAprès)>? donneesLiaison,
        string libelle)
    {
        _dashboard = dashboard;
        _ajouteBlocVM = ajouteBlocVM;
        _remplaceBlocsVM = remplaceBlocsVM;
        _ongletVM = ongletVM;
        _selecteurMultipleBlocVM = selecteurMultipleBlocVM;
        // Contextual reports are optional, and without them Do leaves the report associations
        // alone.
        _reportContextuels = nouveauReportContextuels?.ToList();
        _ancienReportContextuels = [];
        if (_ajouteBlocVM.HasReport)
        {
            // The block's current conditions are read now, before Do runs, so they describe the
            // state undo must return to.
            _ancienReportContextuels = _dashboard.GetConditionsOfReport(_ajouteBlocVM.ObjetBinded.Report).ToList();
        }
        _donneesLiaison = donneesLiaison;
        _libelle = libelle;
        // When any of these three view models becomes obsolete, this step is tied to it through
        // these rules.
        AjouterRegle(ajouteBlocVM.RegleObsolescenceBlocVM);
        AjouterRegle(ongletVM.RegleObsolescenceOngletVM);
        AjouterRegle(ongletVM.ConstructionDashboardVM.DashboardVM.RegleObsolescenceDashboardVM);
    }

    protected override void InternalDo()
    {
        // The selection is cleared first so that no removed block stays selected.
        _selecteurMultipleBlocVM.Deselectionner();
        _ongletVM.Blocs.RemoveRange(_remplaceBlocsVM);
        _ongletVM.Blocs.Add(_ajouteBlocVM);
        if (_ajouteBlocVM.HasReport && _reportContextuels != null)
        {
            VelmeRex.BI.Classe.Dashboard.AjouterReportAssocies(_reportContextuels);
        }
        _donneesLiaison?.ForEach(x => x.ReportAvant.AjouterReportAssocie(x.ReportAprès));
        // The new block is selected and then initialised and refreshed once it is in the tab.
        _ajouteBlocVM.IsSelected = true;
        _ajouteBlocVM.DebutInitialising();
        _ajouteBlocVM.RafraichirTout();
    }

    protected override void InternalUnDo()
    {
        _selecteurMultipleBlocVM.Deselectionner();
        _ongletVM.Blocs.Remove(_ajouteBlocVM);
        _ongletVM.Blocs.AddRange(_remplaceBlocsVM);
        // If conditions existed before, they are reapplied; otherwise the conditions now attached
        // to the report are removed. For a block without a report the else branch runs.
        if (_ajouteBlocVM.HasReport && _ancienReportContextuels.Any())
        {
            VelmeRex.BI.Classe.Dashboard.AjouterReportAssocies(_ancienReportContextuels);
        }
        else
        {
            VelmeRex.BI.Classe.Dashboard.RetirerReportAssocies(_dashboard.GetConditionsOfReport(_ajouteBlocVM.ObjetBinded.Report));
        }
        _donneesLiaison?.ForEach(x => x.ReportAvant.RetirerReportAssocie(x.ReportAprès));
        _remplaceBlocsVM.ForEach(x => x.SynchroniserHauteurAvecBlocVM());
        // The flag is raised and then lowered again, so each restored block passes through true
        // and ends with it false.
        _remplaceBlocsVM.OfType<BlocVM>().ForEach(x => x.IsContainerInvalide = true);
        _remplaceBlocsVM.OfType<BlocVM>().ForEach(x => x.IsContainerInvalide = false);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return _libelle;
    }
}
