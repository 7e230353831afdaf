namespace App.Views {

    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour ac_uc_AnalyseReportTabBase.xaml
    /// </summary>
    internal sealed partial class BlankView : UserControl
    {

        /// <summary>
        /// Constructeur
        /// </summary>
        public BlankView()
        {
            // Only loads the XAML; this view has no code-behind logic.
            InitializeComponent();
        }
    }
}
