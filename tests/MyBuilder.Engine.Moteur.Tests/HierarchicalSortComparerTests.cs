using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    public class HierarchicalSortComparerTests
    {
        [Fact]
        public void LaPremiereColonneQuiDiffere_DecideDeLOrdre()
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            ChampReport Champ(string nom, EnumChamp type, EnumTri tri)
            {
                var champ = report.CreerChampReport(new Champ(nom, nom, nom, null, null) { Type = type }, EnumFonction.Ligne);
                champ.Tri = new TriAlphaNumerique(tri);
                return champ;
            }
            var comparateur = new HierarchicalSortComparer(new IMyIndex<IReadOnlyChampTriHierarchique>[]
            {
                new MyIndexItem<IReadOnlyChampTriHierarchique>(Champ("REGION", EnumChamp.Texte, EnumTri.Decroissant), 0),
                new MyIndexItem<IReadOnlyChampTriHierarchique>(Champ("MONTANT", EnumChamp.Decimal, EnumTri.Croissant), 2),
            });
            var lignes = new List<IReadOnlyList<object>>
            {
                new object[] { "Est", "a", 10m },
                new object[] { "Ouest", "b", 5m },
                new object[] { "Est", "c", 3m },
            };

            Assert.Equal(new[] { "b", "c", "a" }, lignes.OrderBy(x => x, comparateur).Select(x => (string)x[1]));
        }
    }
}
