using System.Collections.Generic;
using System.Linq;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.Helpers;
using MyIdentity.BI.MyEditeur.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>
    /// The items to remove with an extension (ExtensionSupprimerHelper): by its product key alone, every dashboard of
    /// the administrator's project that carries the key; from an exported extension, only those that also stand in the
    /// extension (same identifier), so a dashboard of the same product made apart from the extension stays.
    /// </summary>
    public class ExtensionSupprimerHelperTests
    {
        private static Dashboard Dashboard(string nom, string cleProduit)
        {
            var palettes = new PalettesManager();
            var dashboard = new Dashboard(nom, null, null, palettes, new ThemeProjet(palettes));
            dashboard.InfoExtension.CleProduit = cleProduit;
            return dashboard;
        }

        [Fact]
        public void LesTableauxDeBordDeLExtensionSontASupprimer()
        {
            var projet = new ProjetAdministrator(EnumProduit.Administrator);
            var ventes = Dashboard("Ventes", "EXT-1");
            var stocks = Dashboard("Stocks", "EXT-1");
            var autre = Dashboard("RH", "EXT-2");
            projet.ProjetPage.Dashboards.AddRange([ventes, stocks, autre]);

            var parCle = new ExtensionASupprimer();
            parCle.RecupererElementsASupprimer(projet, "EXT-1");
            Assert.Equal(new[] { ventes, stocks }, parCle.ListeDashboardASupprimed);

            var extension = new ProjetExtension { CleProduit = "EXT-1", ListeDashboards = new List<DashboardBase> { Dashboard("Ventes", "EXT-1") } };
            extension.ListeDashboards[0].SetIdentifiant(ventes.Identifiant);
            var parExtension = new ExtensionASupprimer();
            parExtension.RecupererElementsASupprimer(projet, extension);
            Assert.Equal(new[] { ventes }, parExtension.ListeDashboardASupprimed);
        }
    }
}
