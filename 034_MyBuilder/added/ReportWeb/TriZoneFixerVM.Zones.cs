using MyTableur.FW.FW.Struct;
using MyKernel.RUI.VueModele;

internal sealed partial class TriZoneFixerVM
{
    /// <summary>
    /// The workbook's zones are the values offered to sort the field by; the zone selected stays selected, by name,
    /// when the list is read again.
    /// </summary>
    private void LoadProprietes()
    {
        string selection = Proprietes.SelecteurValeur.SelectedItem?.Nom;
        Proprietes.Valeurs.Clear();
        foreach (Zone zone in _elementsTableur.Zones)
        {
            Proprietes.Valeurs.Add(new ValeurTexteModifiableVM(zone.Nom, Proprietes.SelecteurValeur) { IsSelected = zone.Nom == selection });
        }
    }

    private void ElementsTableurElementsChanged(object sender, ElementsTableurEventArgs e)
    {
        if (e.IsZonesChanged)
        {
            LoadProprietes();
        }
    }

    /// <summary>
    /// Closing the sort editor stops following the workbook's zones.
    /// </summary>
    internal void Fermer()
    {
        _elementsTableur.ElementsChanged -= ElementsTableurElementsChanged;
    }
}
