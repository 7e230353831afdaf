using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ManagerConfigurationBuilderVM
    {
        /// <summary>
        /// The local source of that name was modified: the report that reads it takes its fields' types again.
        /// </summary>
        private void MettreAJourProvider(string nomSource)
        {
            ReportVM reportVM = BuilderBaseDC?.ReportVM;
            if (reportVM?.ObjetBinded.Source?.GetSource()?.Nom != nomSource)
                return;
            foreach (ChampReportVM champ in reportVM.GetChampsReport(true, true, false))
                champ.ChangedVariable();
        }
    }

    internal static class ServeurSourcesHelper
    {
        extension(ISelectableProjetSourceVM serveur)
        {
            /// <summary>The address of a projects' server, the name of a local sources' server.</summary>
            public string UrlServeur => serveur switch
            {
                ServeurProjetVM serveurProjet => serveurProjet.NomServeur,
                ServeurLocalVM serveurLocal => serveurLocal.Nom,
                _ => null
            };
        }
    }
}
