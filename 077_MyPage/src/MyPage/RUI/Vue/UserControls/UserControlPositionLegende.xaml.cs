/*
 * Code-behind for a WPF user control whose only behaviour is loading its XAML-declared content in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using MyBuilder.BI.Classe.Report.Element.DescrReport;
using MyPage.RUI.VueModele;

namespace MyPage.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlPositionLegende.xaml
/// </summary>
public partial class UserControlPositionLegende
{
    public UserControlPositionLegende()
    {
        InitializeComponent();
    }
}
