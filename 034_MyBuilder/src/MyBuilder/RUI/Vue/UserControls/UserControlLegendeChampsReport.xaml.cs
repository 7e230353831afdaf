/*
 * Code-behind for a legend control that only loads its XAML and has no state or handlers of its
 * own.
 */
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace MyBuilder.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlLegendeChampsReport.xaml
/// </summary>
[SuppressMessage("Interoperability", "CA1416:Valider la compatibilité de la plateforme", Justification = "<En attente>")]
public partial class UserControlLegendeChampsReport : UserControl
{
    public UserControlLegendeChampsReport()
    {
        InitializeComponent();
    }
}
