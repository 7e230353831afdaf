/*
 * Window that shows a LanguageSelectionVM passed in by the caller, set as DataContext right after
 * InitializeComponent.
 */
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ProjetConfigurationWindow.xaml
    /// </summary>
    internal partial class ProjetConfigurationWindow : MyWindow
    {
        internal ProjetConfigurationWindow(LanguageSelectionVM viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        public override string NomUniquePourSizeForm { get => "ProjetConfigurationWindow"; }
    }
}
