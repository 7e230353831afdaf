using VelmeRex.BI.Classe;
using MyPage.RUI.VueModele;

internal sealed partial class EditConditionUndoRedo
{
    /// <summary>
    /// The edited condition takes the place of the one it replaces: in the dashboard's conditions,
    /// in its tile and in the reports it filters; undo also gives back the replaced condition's
    /// details.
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
        // Undo gives the restored condition its details back.
        if (!isDo)
        {
            foreach ((ReportCenter report, ReportCenter maitre) in _oldMaitreDetailss)
            {
                maitre.AjouterReportAssocie(report);
            }
        }
        ConditionVM conditionVM = _reportCenterTuile.ItemVM;
        _reportCenterTuile.SetItemVM(new ConditionVM(remplacant, conditionVM.Selecteur, conditionVM.ConstructionDashboardVM, _reportCenterTuile));
    }
}
