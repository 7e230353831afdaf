using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;

namespace Launcher
{
    /// <summary>The project sources of MyPage's servers: builder sources, so that the dashboards' reports find their published folders and models.</summary>
    internal static class ServeurProjetClientSelectionBoxHelper
    {
        internal static SourceProjetClient InstancierClient(ServeurProjet serveur) => new SourceProjetBuilder(EditeurRUI.Produit, serveur);

        internal static SourceProjetClient InstancierClient(ServeurProjet serveur, string nomProjet) => new SourceProjetBuilder(EditeurRUI.Produit, serveur, nomProjet);
    }
}
