namespace App.Views {
    using GalroVik.RUI.Helper;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour ac_uc_AnalyseReportRuleUtilisation.xaml
    /// </summary>
    internal sealed partial class ExpanderView : UserControl
    {

        /// <summary>
        /// Constructeur
        /// </summary>
        public ExpanderView()
        {
            // Code-behind only loads the XAML; behaviour comes from its bindings.
            InitializeComponent();
        }
    }
}
