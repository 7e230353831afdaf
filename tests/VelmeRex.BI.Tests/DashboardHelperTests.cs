using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Helper;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The reports of a saved tab read back (DashboardHelper.GetReportFromTabPersistantError): a report that fails to
    /// load is left out and its error kept, while the others load; a tab without the list gives nothing.
    /// </summary>
    public class DashboardHelperTests
    {
        [Fact]
        public void RapportIlisibleEcarteEtSonErreurGardee()
        {
            var onglet = new GroupePersistantDico("Tab");
            GroupePersistantList liste = onglet.AjouterGroupeList("Reports");
            liste.AjouterIEnregistrable(EnumEnregistrerArgs.Defaut, new CenterReportChartDTO { Id = "G1" });
            liste.AjouterGroupe("RapportInconnu");
            var reports = new List<CenterReportBaseDTO>();

            var retour = reports.GetReportFromTabPersistantError(onglet, "Reports", EnumEnregistrerArgs.Defaut);

            Assert.Equal("G1", Assert.IsType<CenterReportChartDTO>(Assert.Single(reports)).Id);
            Assert.Contains("RapportInconnu", Assert.Single(retour.Erreurs).MessageErreur);
            Assert.False(onglet.Contains("Reports"));
        }

        [Fact]
        public void OngletSansListeNeDonneRien()
        {
            var reports = new List<CenterReportBaseDTO>();

            var retour = reports.GetReportFromTabPersistantError(new GroupePersistantDico("Tab"), "Reports", EnumEnregistrerArgs.Defaut);

            Assert.True(retour.IsOperationReussie);
            Assert.Empty(reports);
        }
    }
}
