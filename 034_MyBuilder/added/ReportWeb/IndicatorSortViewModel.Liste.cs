using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using App.Views;

internal sealed partial class IndicatorSortViewModel
{
    /// <summary>
    /// The sort's indicators, in their order, each shown with the report field that it reads.
    /// </summary>
    private void InternalInit()
    {
        _itemTriIndicateurDC.Clear();
        _itemTriIndicateurDC.AddRange(_triSurIndicateur.Indicateurs
            .Select(item => (item, champ: _reportVM.GetChampsReport(true, true, false).FirstOrDefault(c => c.ObjetBinded == item.Indicateur)))
            .Where(x => x.champ != null)
            .Select(x => new SortIndicatorVM(x.item, x.champ, _selection)));
        Indicateurs = new ObservableCollection<SortIndicatorVM>(_itemTriIndicateurDC);
        _collectionView = CollectionViewSource.GetDefaultView(Indicateurs);
    }

    private bool IsSelectedItemMontable() => _selection.SelectedItem != null && Indicateurs.IndexOf(_selection.SelectedItem) > 0;

    private bool IsSelectedItemDescendable() => _selection.SelectedItem != null && Indicateurs.IndexOf(_selection.SelectedItem) < Indicateurs.Count - 1;

    private void Monter()
    {
        int index = Indicateurs.IndexOf(_selection.SelectedItem);
        Indicateurs.Move(index, index - 1);
        _collectionView?.Refresh();
    }

    private void Descendre()
    {
        int index = Indicateurs.IndexOf(_selection.SelectedItem);
        Indicateurs.Move(index, index + 1);
        _collectionView?.Refresh();
    }

    /// <summary>
    /// The row's remove button hands its indicator.
    /// </summary>
    private void Supprimer(object element)
    {
        Indicateurs.Remove((SortIndicatorVM)element);
        _collectionView?.Refresh();
    }
}
