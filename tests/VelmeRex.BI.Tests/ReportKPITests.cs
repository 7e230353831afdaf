using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.MyEnum;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The KPI tile of a dashboard (ReportKPI), made by the report factory once the Center reports are registered: its
    /// three indicators (main, two comparisons), each with its own settings, and its alert choice are saved and read back; a comparison without a
    /// value field takes no part in the tile's reports.
    /// </summary>
    public class ReportKPITests
    {
        private static ReportKPI Creer()
        {
            ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
            return FabriqueReportAndCo.Fabriquer<ReportKPI>(EnumCategorieReport.ReportKPI, new MyBuilder.BI.Classe.ManagerProjetRemote(new List<MyKernel.BI.BI.Classe.Modele>(), null), string.Empty);
        }

        [Fact]
        public void TuileReluAvecSesTroisIndicateursEtSonChoixDAlerte()
        {
            var kpi = Creer();
            kpi.ReportSecondaire.IsDetailVide = false;
            kpi.ReportTertiaire.FormatTitre.AlignementHorizontal = EnumAlignementHorizontal.Centre;
            kpi.ChoixAlerte = EnumChoixAlerte.Comparaison1;
            var groupe = new GroupePersistantDico(kpi.Cle);

            kpi.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relu = Creer();
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            Assert.Equal((true, false), (relu.ReportPrincipal.IsDetailVide, relu.ReportSecondaire.IsDetailVide));
            Assert.Equal(EnumAlignementHorizontal.Centre, relu.ReportTertiaire.FormatTitre.AlignementHorizontal);
            Assert.Equal(EnumChoixAlerte.Comparaison1, relu.ChoixAlerte);
        }

        [Fact]
        public void ComparaisonsSansChampDeValeurHorsDeLaTuile()
        {
            var kpi = Creer();

            Assert.Equal(new ReportCenter[] { kpi.ReportPrincipal }, kpi.GetReportsDuKPI().ToArray());
            Assert.Single(kpi.GetFiltreWherePage().Liste);
        }
    }
}
