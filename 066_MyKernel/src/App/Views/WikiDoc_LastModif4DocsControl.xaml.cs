/*
 * WPF user control code-behind whose constructor only loads its XAML layout.
 */
namespace App.Views;

using System.Windows.Controls;

internal sealed partial class ExpanderView : UserControl
{
    public ExpanderView()
    {
        InitializeComponent();
    }
}
