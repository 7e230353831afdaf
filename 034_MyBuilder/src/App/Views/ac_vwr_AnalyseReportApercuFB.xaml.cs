/*
 * Window bound to a ReportsFilterVM. After its content has rendered, it loads the reports
 * asynchronously through ChargerReports.
 */
namespace App.Views {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using GalroVik.RUI.Vue.Fenetres;
    using GalroVik.RUI.VueModele;

    /// <summary>
    /// Logique d'interaction pour ac_vwr_AnalyseReportApercuFB.xaml
    /// </summary>
    internal sealed partial class FilterWindow : MyWindow
    {
        public override string NomUniquePourSizeForm => ResourceStrings.diy(-1113808656);

        private readonly ReportsFilterVM filtre;

        internal FilterWindow(ReportsFilterVM pFiltre)
        {
            InitializeComponent();
            filtre = pFiltre;
            DataContext = pFiltre;
        }

        protected override async void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Loading starts only after the first render, so the window is already shown while the
            // reports load; control returns to WPF at this await.
            await filtre.ChargerReports();
        }
    }
}
