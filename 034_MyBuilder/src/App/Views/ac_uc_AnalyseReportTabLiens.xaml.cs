/*
 * Code-behind for a user control whose constructor only loads its XAML.
 */
namespace App.Views {

    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour ac_uc_AnalyseReportTabLiens.xaml
    /// </summary>
    internal sealed partial class PlaceholderView2 : UserControl
    {

        public PlaceholderView2()
        {
            InitializeComponent();
        }
    }
}
