/*
 * Window that displays a ReportFieldSubTotalVM, which becomes its data context right after the
 * XAML loads.
 */
namespace App.Views {

    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour ac_uc_AnalyseReportTabGeneral.xaml
    /// </summary>
    internal sealed partial class ContextWindow4 : GalroVik.RUI.Vue.Fenetres.MyWindow
    {
        public override string NomUniquePourSizeForm => ResourceStrings.diy(-1113805602);

        public ContextWindow4(ReportFieldSubTotalVM data)
        {
            InitializeComponent();
            DataContext = data;
        }
    }
}
