internal sealed partial class ChampListingOrderDC
{
    private bool UpChampInclus() => _SelecteurChampListingUnique.SelectedItem != null && ChampListingListOrdonne.IndexOf(_SelecteurChampListingUnique.SelectedItem) > 0;

    private bool DownChampInclus() => _SelecteurChampListingUnique.SelectedItem != null && ChampListingListOrdonne.IndexOf(_SelecteurChampListingUnique.SelectedItem) < ChampListingListOrdonne.Count - 1;

    private void UpChamp() => Deplacer(-1);

    private void DownChamp() => Deplacer(1);

    /// <summary>
    /// The selected field moves one place, and the rules on the references of the listing's operations are checked
    /// against the new order.
    /// </summary>
    private void Deplacer(int decalage)
    {
        int index = ChampListingListOrdonne.IndexOf(_SelecteurChampListingUnique.SelectedItem);
        ChampListingListOrdonne.Move(index, index + decalage);
        RenumeroterChampsListing();
        _ReglesOperationsListingListing.Verifier();
    }

    /// <summary>
    /// The order shown is the list's order, which the undo step numbers from 1 when it is applied.
    /// </summary>
    private void RenumeroterChampsListing()
    {
        _ChampsListSortedView.Refresh();
    }

    private static bool AllowDragChampListing(App.Views.SortOrderItemVM champ) => champ != null;
}
