using System.IO;
using MyIdentity.BI.MyEditeur.MyEnum;
using VelmeRex.BI.Classe;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The project of dashboards (ProjetPage): a dashboard of its tree, in a folder or not, is found by its identifier,
    /// else by its full name (its folders, then its name); an unknown one is not found.
    /// </summary>
    public class ProjetPageTests
    {
        [Fact]
        public void UnTableauDeBordSeRetrouveParSonIdentifiantOuSonNomComplet()
        {
            var projet = ProjetPageHelper.Fabriquer(EnumProduit.Page);
            var dossier = new DashboardGroupe("2024", null);
            var ventes = new Dashboard("Ventes", dossier, null, projet.PalettesManager, projet.Theme);
            dossier.Liste.Add(ventes);
            var stocks = new Dashboard("Stocks", null, null, projet.PalettesManager, projet.Theme);
            projet.Dashboards.AddRange([dossier, stocks]);

            Assert.Same(ventes, projet.GetByIdentifiantOuNomComplet(ventes.Identifiant));
            Assert.Same(ventes, projet.GetByIdentifiantOuNomComplet(Path.Combine("2024", "Ventes")));
            Assert.Same(stocks, projet.GetByIdentifiantOuNomComplet("Stocks"));
            Assert.Null(projet.GetByIdentifiantOuNomComplet("Inconnu"));
        }
    }
}
