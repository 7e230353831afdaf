/*
 * Code-behind for a WPF user control; the constructor only loads the XAML-defined content and sets
 * no data context of its own.
 */
using System.Windows.Controls;

namespace App.Search;

/// <summary>
/// Logique d'interaction pour ExplorateurUtilisateurView.xaml
/// </summary>
internal sealed partial class MultipleSelectionTreeControl : UserControl
{
    #region Constructeurs

    public MultipleSelectionTreeControl()
    {
        InitializeComponent();
    }

    #endregion Constructeurs

}
