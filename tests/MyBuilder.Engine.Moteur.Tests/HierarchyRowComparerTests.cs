using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using GalroVik.FW.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    public class HierarchyRowComparerTests
    {
        [Fact]
        public void Lignes_TrieesSelonLOrdreFixeDeLArbre_PuisSelonCeluiDeLeurParent()
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            var region = report.CreerChampReport(new Champ("C1", "REGION", "Region", null, null), EnumFonction.Ligne);
            var ville = report.CreerChampReport(new Champ("C2", "VILLE", "Ville", null, null), EnumFonction.Ligne);
            var tri = new TriFixerHierarchique(true);
            var sud = new NoeudFixer(tri, "Sud");
            var nord = new NoeudFixer(tri, "Nord");
            tri.Enfants.AddRange(new[] { sud, nord });
            nord.Enfants.AddRange(new[] { new NoeudFixer(nord, "Lille"), new NoeudFixer(nord, "Amiens") });
            var champs = new List<IReadOnlyChampTriHierarchique> { region, ville }.EnumererAvecIndex().ToList();
            var comparer = new HierarchyRowComparer(new ReadOnlyTriFixerHierarchiqueExecution(tri), 2, champs);

            var lignes = new List<object[]> { new object[] { "Nord", "Amiens" }, new object[] { "Sud", "Nice" }, new object[] { "Nord", "Lille" } };
            lignes.Sort(comparer);

            Assert.Equal(new[] { "Sud/Nice", "Nord/Lille", "Nord/Amiens" }, lignes.Select(l => l[0] + "/" + l[1]));
        }
    }
}
