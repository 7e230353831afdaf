using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using App.Views;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyTranslation.FW;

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

    /// <summary>
    /// The report's indicators that the sort does not read yet.
    /// </summary>
    private List<ChampReportVM> GetIndicateursDisponibles() => _reportVM.ListeChampsIndicateurs.Where(c => Indicateurs.All(i => i.Indicateur != c)).ToList();

    private bool IsItemEditable() => GetIndicateursDisponibles().Count > 0;

    /// <summary>
    /// The indicator chosen among those left is added at the end of the sort, ascending.
    /// </summary>
    private void AjouterIndicateur()
    {
        List<ChampReportVM> disponibles = GetIndicateursDisponibles();
        if (Prompt.ShowSelectionBox(out ChampReportVM choix, Traduction.rs_SelectionnezIndicateurAAjouterAuTri, Traduction.rs_Indicateur, null, 300, c => c.Nom, disponibles[0], disponibles.ToArray()) == EnumDialogResult.Ok && choix != null)
        {
            Indicateurs.Add(new SortIndicatorVM(new ItemTriIndicateur(choix.ObjetBinded) { IsTriCroissant = true }, choix, _selection));
            _collectionView?.Refresh();
        }
    }
}
