using VelmeRex.BI.Classe;
using MyPage.RUI.VueModele;

internal sealed partial class EditConditionUndoRedo
{
    /// <summary>
    /// The edited condition takes the place of the one it replaces: in the dashboard's conditions,
    /// in its tile, in the reports it filters and as the master of its details.
    /// </summary>
    private void InternalUnDo(ReportCenter remplace, ReportCenter remplacant)
    {
        bool isDo = remplace == _executableReportCenter;
        int index = _dashboard.Conditions.IndexOf(remplace);
        if (index >= 0)
        {
            _dashboard.Conditions[index] = remplacant;
        }
        Dashboard.RetirerReportAssocies(isDo ? _oldConditions : _newConditions);
        Dashboard.AjouterReportAssocies(isDo ? _newConditions : _oldConditions);
        // Each pair holds a detail and its master, the condition.
        foreach ((ReportCenter report, ReportCenter maitre) in _oldMaitreDetailss)
        {
            report.Maitre = remplacant;
        }
        ConditionVM conditionVM = _reportCenterTuile.ItemVM;
        _reportCenterTuile.SetItemVM(new ConditionVM(remplacant, conditionVM.Selecteur, conditionVM.ConstructionDashboardVM, _reportCenterTuile));
    }
}
