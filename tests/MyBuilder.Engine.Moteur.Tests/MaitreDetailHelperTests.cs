using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    public class MaitreDetailHelperTests
    {
        [Fact]
        public void GetLiaisonMaitreDetail_UnChampOrdinaire_DonneLesLiaisonsDontUnDetailPorteSonNom()
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            var client = report.CreerChampReport(new Champ("C1", "CLIENT", "Client", null, null), EnumFonction.Ligne);
            var produit = report.CreerChampReport(new Champ("C2", "PRODUIT", "Produit", null, null), EnumFonction.Ligne);
            var liaison = new Liaison(report, report.Modele) { Nom = "Lien" };
            liaison.LiaisonDetails.Add(new LiaisonDetail(report, client));
            report.ProprieteMultiReport.Liaisons.Add(liaison);

            Assert.Same(liaison, MaitreDetailHelper.GetLiaisonMaitreDetail(report, client).Single());
            Assert.Empty(MaitreDetailHelper.GetLiaisonMaitreDetail(report, produit));
        }
    }
}
