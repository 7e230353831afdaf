/*
 * Test window that creates its own Window1DC and binds it as the DataContext.
 */
using System.Windows;

namespace MyPage.RUI.Vue.Fenetres.TestIHM;

/// <summary>
/// Logique d'interaction pour FormTestOngletGaucheConstructionDashboard.xaml
/// </summary>
public partial class FormTestOngletGaucheConstructionDashboard : Window
{
   private readonly Window1DC _testVM;

   public FormTestOngletGaucheConstructionDashboard()
   {
      InitializeComponent();
      _testVM = new Window1DC();
      DataContext = _testVM;
   }
}
