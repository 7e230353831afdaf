using System.Linq;
using MyKernel.RUI.VueModele;

internal sealed partial class AdvancedAlerteVM
{
    /// <summary>
    /// The zones offered follow the workbook's zones while the dialog is open.
    /// </summary>
    private void alerte_ElementsChanged(object sender, ElementsTableurEventArgs e)
    {
        if (!e.IsZonesChanged)
            return;
        _zones.Clear();
        _zones.AddRange(_alerte.GetElementsTableur().Zones.Select(x => x.CreerNommableCategorieValeur(false)));
        Zones1?.Refresh();
        Zones2?.Refresh();
        Zones3?.Refresh();
        Zones4?.Refresh();
    }
}
