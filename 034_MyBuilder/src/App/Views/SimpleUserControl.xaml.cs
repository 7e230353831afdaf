/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace App.Views;

sealed partial class SimpleUserControl : UserControl
{
    public SimpleUserControl()
    {
        InitializeComponent();
    }
}
