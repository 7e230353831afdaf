using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyData.RUI.VueModele;
using GalroVik.RUI.Vue.Helpers;

namespace MyData.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlBandeauJointures.xaml
/// </summary>
public sealed partial class UserControlBandeauJointures
{
    public UserControlBandeauJointures()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Clicking empty space in the list clears the selectable joins; a click that lands inside an
    /// item leaves the selection alone.
    /// </summary>
    private void DeselectionListViewItem(object sender, MouseButtonEventArgs e)
    {
        var depObj = e.OriginalSource as DependencyObject;
        // The click source may be a nested visual inside the item, so the item is found by walking
        // up the ancestors.
        var tv = ControlHelper.FindAncestor<ListViewItem>(depObj);
        // si on a cliqué sur le listview on désélectionne les jointures qui peuvent l'être
        if (tv == null)
        {
            ((ConstructionModeleVM)DataContext).GetSelecteurJointures().Deselectionner(true);
        }
    }
}
