/*
 * Main ribbon window over a SourceSelectionVM. It hides BandeauOscillant when it opens. Each key
 * release is checked against _Sequence, and the band is shown again when the sequence is complete.
 * A close button closes the window.
 */
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Composants;
using System.Windows;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour MainRibbonWindow.xaml
    /// </summary>
    internal sealed partial class MainRibbonWindow : MyRibbonWindow
    {
        /// <summary>
        /// Keeps the typed view model so the key handler can reach BuilderDC without casting
        /// DataContext.
        /// </summary>
        private readonly SourceSelectionVM rtpDc;

        public MainRibbonWindow(SourceSelectionVM dataContext)
        {
            this.DataContext = dataContext;
            rtpDc = dataContext;
            InitializeComponent();
            // Runs after InitializeComponent, so the band always starts hidden when this window is
            // created.
            rtpDc.BuilderDC.ManagerConfigurationBuilderVM.BandeauOscillant.EstVisible = false;
        }

        public override string NomUniquePourSizeForm
        {
            get { return "MyRtpExport"; }
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RibbonWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Nothing in this window hides the band again once the sequence has shown it.
            if (_Sequence.IsCompletedBy(e.Key))
            {
                rtpDc.BuilderDC.ManagerConfigurationBuilderVM.BandeauOscillant.EstVisible = true;
            }
        }
    }
}
