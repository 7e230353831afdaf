using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    public class ReportMiseEnFormeTests
    {
        [Fact]
        public void LaVueDeMiseEnForme_GardeLesIndicateursVisiblesAvecLeurPositionEtLeurRang()
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            ChampReport Champ(string id, EnumFonction fonction) => report.CreerChampReport(new Champ(id, id, id, null, null), fonction);
            var region = Champ("REGION", EnumFonction.Ligne);
            var montant = Champ("MONTANT", EnumFonction.Indicateur);
            var cache = Champ("CACHE", EnumFonction.Indicateur);
            var quantite = Champ("QUANTITE", EnumFonction.Indicateur);
            cache.IsVisible = false;
            report.ChampLignes.Add(region);
            report.ChampIndicateurs.AddRange(new[] { montant, cache, quantite });

            var vue = new ReportMiseEnForme(report, (disposition, fusionneur) => null);

            Assert.Equal(new[] { ("MONTANT", 0, 0), ("QUANTITE", 2, 1) },
                vue.ChampsIndicateur.Select(x => (x.Nom, x.GetListingPosition(), x.GetIndicatorRank())));
            var ligne = Assert.Single(vue.ChampsLigne);
            Assert.Equal((-1, -1), (ligne.GetListingPosition(), ligne.GetIndicatorRank()));
        }
    }
}
