using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.DTO;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The folders of dashboards sent to the Center, and the default value of a condition.</summary>
    public class DossierEtConditionDTOTests
    {
        [Fact]
        public void DossierAvecSousDossierEtTableauxDeBordSeRelit()
        {
            var dossier = new DossierCenterDTO { Name = "Direction", Id = "G1", IsFavori = true };
            dossier.DossiersCenter.Add(new DossierCenterDTO { Name = "Ventes", Id = "G2" });
            dossier.DossiersCenter[0].Dashboards.Add(new DashboardDTO { Name = "CA", Id = "D1" });

            var relu = new DossierCenterDTO(dossier.Enregistrer(EnumEnregistrerArgs.Defaut));

            Assert.Equal(("Direction", "G1", true), (relu.Name, relu.Id, relu.IsFavori));
            DossierCenterDTO sousDossier = Assert.Single(relu.DossiersCenter);
            Assert.Equal("Ventes", sousDossier.Name);
            Assert.Equal("D1", Assert.Single(sousDossier.Dashboards).Id);
        }

        [Fact]
        public void LaValeurParDefautDUneConditionSeRelitDansSonType()
        {
            var condition = new ResultEngineConditionValeurParDefautDTO(new ResultEngineChampDTO(), "R7", new DateTime(2026, 12, 13), true);
            var groupe = new GroupePersistantDico(condition.Cle);
            condition.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var relue = new ResultEngineConditionValeurParDefautDTO();

            Assert.True(relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);

            Assert.Equal(("R7", true), (relue.RequestId, relue.IsDynamic));
            Assert.Equal(new DateTime(2026, 12, 13), Assert.IsType<DateTime>(relue.ValeurParDefaut));
        }
    }
}
