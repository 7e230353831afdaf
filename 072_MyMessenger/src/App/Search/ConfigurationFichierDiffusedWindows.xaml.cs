/*
 * Builds the settings window for one diffused-file configuration: the constructor loads the XAML
 * layout through the generated InitializeComponent, then makes the given view model the binding
 * source of the whole window.
 */
using MyMessenger.RUI.VueModele;

namespace App.Search
{
    /// <summary>
    /// Logique d'interaction pour ConfigurationFichierDiffusedWindows.xaml
    /// </summary>
    internal sealed partial class ConfigurationFichierDiffusedWindow : GalroVik.RUI.Vue.Fenetres.MyWindow
    {
        internal ConfigurationFichierDiffusedWindow(ConfigurationFichierDiffusedBaseVM configurationFichierDiffused)
        {
            InitializeComponent();
            DataContext = configurationFichierDiffused;
        }

        public override string NomUniquePourSizeForm => nameof(ConfigurationFichierDiffusedWindow);
    }
}
