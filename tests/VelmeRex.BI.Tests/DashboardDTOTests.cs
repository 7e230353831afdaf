using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.DTO;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The dashboard sent to the Center: its tabs, blocks and their reports, its conditions.</summary>
    public class DashboardDTOTests
    {
        private static DashboardDTO Relire(DashboardDTO dashboard) => new DashboardDTO(dashboard.Enregistrer(EnumEnregistrerArgs.Defaut));

        [Fact]
        public void TableauDeBordEnvoyeAuCenterSeRelitAvecSesBlocsSesRapportsEtSesConditions()
        {
            var kpi = new CenterReportKPIDTO { Id = "K1" };
            kpi.ValeurPrincipale.Nom = "Chiffre d'affaires";
            var dashboard = new DashboardDTO { Name = "Ventes", Id = "D1" };
            dashboard.Tabs.Add(new OngletDTO { Name = "Synthèse", Blocs = { new BlockDTO { Row = 2, ColumnSpan = 3, Report = kpi }, new BlockDTO { Report = new CenterReportTableauCroiseDTO { Id = "T1" } } } });
            dashboard.Conditions.Add(new CenterReportConditionDTO { Id = "C1" });

            DashboardDTO relu = Relire(dashboard);

            Assert.Equal("Ventes", relu.Name);
            OngletDTO onglet = Assert.Single(relu.Tabs);
            Assert.Equal(2, onglet.Blocs.Count);
            Assert.Equal((2, 3), (onglet.Blocs[0].Row, onglet.Blocs[0].ColumnSpan));
            var kpiRelu = Assert.IsType<CenterReportKPIDTO>(onglet.Blocs[0].Report);
            Assert.Equal(("K1", "Chiffre d'affaires"), (kpiRelu.Id, kpiRelu.ValeurPrincipale.Nom));
            Assert.Equal("T1", Assert.IsType<CenterReportTableauCroiseDTO>(onglet.Blocs[1].Report).Id);
            Assert.Equal("C1", Assert.IsType<CenterReportConditionDTO>(Assert.Single(relu.Conditions)).Id);
        }

        [Fact]
        public void TableauDeBordCopieAvecLeRapportDeSonBloc()
        {
            var kpi = new CenterReportKPIDTO { Id = "K1" };
            var dashboard = new DashboardDTO { Name = "Ventes", Id = "D1" };
            dashboard.Tabs.Add(new OngletDTO { Name = "Synthèse", Blocs = { new BlockDTO { Row = 2, Report = kpi } } });

            DashboardDTO copie = dashboard.Cloner();

            BlockDTO bloc = Assert.Single(Assert.Single(copie.Tabs).Blocs);
            Assert.Equal(2, bloc.Row);
            Assert.Equal("K1", Assert.IsType<CenterReportKPIDTO>(bloc.Report).Id);
            Assert.NotSame(kpi, bloc.Report);
        }

        [Fact]
        public void BlocSansRapportSeChargeEtRendLErreurDuRapport()
        {
            var groupe = new GroupePersistantDico("Block");
            new BlockDTO { Row = 4 }.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var bloc = new BlockDTO();

            RetourAvecListErreur retour = bloc.Charger(groupe, EnumEnregistrerArgs.Defaut, false);

            Assert.False(retour.IsOperationReussie);
            Assert.Equal(4, bloc.Row);
            Assert.Null(bloc.Report);
        }

        [Fact]
        public void CopieDUnRapportDUnAutreTypeEstRefusee()
        {
            var kpi = new CenterReportKPIDTO();

            Assert.Throws<InterneException>(() => kpi.Copy(new CenterReportListingDTO(), new CopyArgs()));
        }
    }
}
