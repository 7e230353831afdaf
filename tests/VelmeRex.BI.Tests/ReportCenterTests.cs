using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Helper;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// A report of a dashboard (ReportCenter), made by the report factory for its category: its title format, its
    /// empty-detail choice and its condition settings are saved and read back (a listing saves no chart settings);
    /// a report with neither source, published folder nor model is in error.
    /// </summary>
    public class ReportCenterTests
    {
        private static ReportCenter Creer(EnumTypeReport type)
        {
            ReportCenter.InitialiserFabriqueCenter();
            var report = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, new MyBuilder.BI.Classe.ManagerProjetRemote(new List<MyKernel.BI.BI.Classe.Modele>(), null), string.Empty);
            report.TypeReport = type;
            return report;
        }

        [Fact]
        public void RapportReluAvecSonTitreEtSonDetail()
        {
            var report = Creer(EnumTypeReport.Listing);
            report.FormatTitre.AlignementHorizontal = EnumAlignementHorizontal.Centre;
            report.IsDetailVide = false;
            report.ProprieteConditionCenter.NbOccurencesVisibles = 7;
            var groupe = new GroupePersistantDico(report.Cle);

            report.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            Assert.False(groupe.Contains(report.ProprieteGraphiqueCenter.Cle));

            var relu = Creer(EnumTypeReport.Listing);
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            Assert.Equal(EnumAlignementHorizontal.Centre, relu.FormatTitre.AlignementHorizontal);
            Assert.False(relu.IsDetailVide);
            Assert.Equal(7, relu.ProprieteConditionCenter.NbOccurencesVisibles);
        }

        [Fact]
        public void RapportSansSourceNiModeleEstEnErreur()
        {
            Assert.True(Creer(EnumTypeReport.TableauCroise).IsEnErreurModele);
        }

        [Fact]
        public void RapportsDUnKpiEnregistrentLeurTendance()
        {
            var principal = Creer(EnumTypeReport.Listing);
            var comparaison = Creer(EnumTypeReport.Listing);
            principal.TendanceKPI.IsVariation = true;

            ReportCenterHelper.InitReportKpiList((SourceReportBase)null!, null!, null!, principal, comparaison);
            var groupe = new GroupePersistantDico(principal.Cle);
            principal.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            Assert.Equal((EnumTypeReport.KPI, EnumTypeReport.KPI), (principal.TypeReport, comparaison.TypeReport));
            Assert.True(groupe.Contains("Trend"));
            Assert.False(groupe.Contains(principal.ProprieteListingCenter.Cle));
        }
    }
}
