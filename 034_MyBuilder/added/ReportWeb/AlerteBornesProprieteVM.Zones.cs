using System.Linq;
using MyKernel.RUI.VueModele;

internal sealed partial class AlerteBornesProprieteVM
{
    /// <summary>
    /// The zones offered follow the workbook's zones while the dialog is open.
    /// </summary>
    private void OnElementsChanged(object sender, ElementsTableurEventArgs e)
    {
        if (!e.IsZonesChanged)
            return;
        _Zones.Clear();
        _Zones.AddRange(_VmParent.GetElementsTableur().Zones.Select(x => x.CreerNommableCategorieValeur(false)));
        ZonesSuperieur?.Refresh();
        ZonesInferieur?.Refresh();
    }
}
