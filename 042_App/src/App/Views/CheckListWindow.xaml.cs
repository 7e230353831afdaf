/*
 * Window whose check boxes, on both check and uncheck, ask the SelectionChampDialogVM in its
 * DataContext to refresh its selection; nothing happens when the DataContext is null or of another
 * type.
 */
using System.Windows;

namespace App.Views;

/// <summary>
/// Logique d'interaction pour CheckListWindow.xaml
/// </summary>
internal sealed partial class CheckListWindow
{
    internal CheckListWindow()
    {
        InitializeComponent();
    }

    public override string NomUniquePourSizeForm => @"CheckListWindow";

    private SelectionChampDialogVM? GetViewModel()
    {
        return DataContext as SelectionChampDialogVM;
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetViewModel()?.MajSelection();
    }

    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetViewModel()?.MajSelection();
    }
}
