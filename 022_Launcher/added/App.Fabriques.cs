using MyData.BI.Classe;
using MyData.RUI.MyPreference;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyPreference;
using MyKernel.RUI.Commun;

namespace Launcher
{
    internal sealed partial class App
    {
        /// <summary>
        /// What the Data product makes when the kernel asks: its project (ProjetData), its preferences (PreferenceData)
        /// and the client source of a server's project.
        /// </summary>
        private sealed partial class DelegateCache
        {
            internal Projet Create(EnumProduit produit) => new ProjetData(produit);

            internal PreferenceBase Create() => new PreferenceData();

            internal SourceProjetClient Create(ServeurProjet serveur) => new SourceProjetClient(EditeurRUI.Produit, serveur);

            internal SourceProjetClient Create(ServeurProjet serveur, string nomProjet) => new SourceProjetClient(EditeurRUI.Produit, serveur, nomProjet);
        }

        /// <summary>
        /// The about window, opened by the about switch instead of the editor: the splash screen closes once it shows.
        /// </summary>
        private sealed partial class AboutState
        {
            internal void OnAboutWindowLoaded(object sender, System.Windows.RoutedEventArgs e)
            {
                MyKernel.RUI.Vue.Fenetres.SplashScreenManager.Arreter();
                AboutWindow.Activate();
            }
        }
    }
}
