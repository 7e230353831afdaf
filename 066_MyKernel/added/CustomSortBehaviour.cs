using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.ProprietesAttacheds;

/// <summary>
/// A grid column's own sorter (CustomSorter): a sort on the column orders the grid's rows with it, ascending first,
/// then the other way on each new sort.
/// </summary>
public static class CustomSortBehaviour
{
    public static readonly DependencyProperty CustomSorterProperty = DependencyProperty.RegisterAttached("CustomSorter", typeof(ICustomSorter), typeof(CustomSortBehaviour));

    public static ICustomSorter GetCustomSorter(DataGridColumn column) => (ICustomSorter)column.GetValue(CustomSorterProperty);

    public static void SetCustomSorter(DataGridColumn column, ICustomSorter sorter) => column.SetValue(CustomSorterProperty, sorter);

    public static void HandleCustomSorting(DataGrid grid, DataGridSortingEventArgs e)
    {
        ICustomSorter sorter = GetCustomSorter(e.Column);
        if (sorter == null || grid.ItemsSource == null || CollectionViewSource.GetDefaultView(grid.ItemsSource) is not ListCollectionView vue)
            return;
        e.Handled = true;
        ListSortDirection direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
        foreach (DataGridColumn colonne in grid.Columns)
            colonne.SortDirection = null;
        e.Column.SortDirection = direction;
        sorter.SetSortDirection(direction);
        vue.CustomSort = sorter;
    }
}
