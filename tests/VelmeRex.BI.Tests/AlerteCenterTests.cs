using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>A Center alert (AlerteCenter) saved and read back with its rule, its threshold and its background colour.</summary>
    public class AlerteCenterTests
    {
        [Fact]
        public void AlerteRelueAvecSaRegleEtSaCouleur()
        {
            AlerteCenter.InitialiseFabriqueCenter();
            var alerte = FabriqueAlerte.Fabriquer<AlerteCenter>(EnumCategorieTypeAlerte.AlerteReportCenter);
            alerte.TypeAlerteAvancee = EnumAlerteAvanced.TypeGreater;
            alerte.Detail1 = "100";
            alerte.CouleurFond = new CouleurNuancier(EnumTypeCouleur.Tendance, 0, 40);
            var groupe = new GroupePersistantDico("Alerte");
            alerte.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relue = FabriqueAlerte.Fabriquer<AlerteCenter>(EnumCategorieTypeAlerte.AlerteReportCenter);
            Assert.True(relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);

            Assert.Equal((EnumAlerteAvanced.TypeGreater, "100"), (relue.TypeAlerteAvancee, relue.Detail1));
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Tendance, 0, 40), relue.CouleurFond);
        }
    }
}
