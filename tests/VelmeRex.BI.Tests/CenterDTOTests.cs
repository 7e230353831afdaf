using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The Center DTOs sent to the dashboards, and the error-code results of the Center.</summary>
    public class CenterDTOTests
    {
        [Fact]
        public void ChampDeGraphiqueEnvoyeAuCenterSeRelitALIdentique()
        {
            var champ = new CenterChampChartDTO
            {
                Nom = "Chiffre d'affaires",
                Identifiant = "C12",
                PositionIndicateurGraphique = MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique.Secondaire,
                IsDrill = true
            };
            var groupe = new GroupePersistantDico(champ.Cle);
            champ.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            string xml = ConvertisseurToXML.ToStringXML(groupe);
            GroupePersistantDico relu = ConvertisseurFromXML.GroupeFromXML(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), null, false);
            var champRelu = new CenterChampChartDTO();

            Assert.True(champRelu.Charger(relu, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            Assert.Equal("Chiffre d'affaires", champRelu.Nom);
            Assert.Equal("C12", champRelu.Identifiant);
            Assert.Equal(MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique.Secondaire, champRelu.PositionIndicateurGraphique);
            Assert.True(champRelu.IsDrill);
        }

        [Fact]
        public void ResultatDeKpiEnvoyeAuCenterSeRelitAvecSesValeursTypees()
        {
            var kpi = new ResultEngineKPIDTO("R1", "Chiffre d'affaires")
            {
                ValeurPrincipale = new ResultValueDTO { Valeur = 120.5m, Type = MyKernel.BI.BI.MyEnum.EnumChamp.Decimal, Masque = "# ##0.00" },
                Comparaison1Valeur = new ResultValueDTO { Valeur = 100, Type = MyKernel.BI.BI.MyEnum.EnumChamp.Entier, Masque = "0" },
                Comparaison1Variation = new ResultValueDTO { Valeur = 0.205d, Type = MyKernel.BI.BI.MyEnum.EnumChamp.Decimal, Masque = "0.0 %" }
            };
            var groupe = new GroupePersistantDico(kpi.Cle);
            kpi.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            string xml = ConvertisseurToXML.ToStringXML(groupe);
            GroupePersistantDico relu = ConvertisseurFromXML.GroupeFromXML(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), null, false);
            var kpiRelu = new ResultEngineKPIDTO();

            Assert.True(kpiRelu.Charger(relu, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            Assert.Equal("R1", kpiRelu.RequestId);
            Assert.Equal("Chiffre d'affaires", kpiRelu.Titre);
            Assert.Equal(120.5m, kpiRelu.ValeurPrincipale.Valeur);
            Assert.Equal("# ##0.00", kpiRelu.ValeurPrincipale.Masque);
            Assert.Equal(100, kpiRelu.Comparaison1Valeur.Valeur);
            Assert.Equal(0.205d, kpiRelu.Comparaison1Variation.Valeur);
            Assert.Null(kpiRelu.Comparaison2Valeur);
            Assert.Null(kpiRelu.TendanceSymbole);
        }

        [Fact]
        public void ChampDeTableauCroiseEstEnregistreSousLaCleDeSaClasse()
        {
            var tableau = new CenterReportTableauCroiseDTO();
            tableau.ChampsLigne.Add(new CenterChampTableauCroiseDTO { Nom = "Région" });
            var groupe = new GroupePersistantDico(tableau.Cle);
            tableau.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            Assert.Contains("\"CenterChampTableauCroise\"", ConvertisseurToXML.ToStringXML(groupe));
        }

        [Fact]
        public void CopieDUnChampDUnAutreGenreEstRefusee()
        {
            var champ = new CenterChampChartDTO();

            Assert.Throws<InterneException>(() => champ.Copy(new CenterChampKPIDTO(), default));
        }

        [Fact]
        public void ExceptionDevientUnRetourEnErreurAvecLeCodeParDefaut()
        {
            var retour = new RetourAvecCodeErreur<int>(new InvalidOperationException("calcul perdu"), true);

            Assert.False(retour.IsOperationReussie);
            Assert.Equal(CodeErreur.OperationEnErreurCode, retour.CodeErreur);
            Assert.True(retour.IsException);
            Assert.False(string.IsNullOrEmpty(retour.PileAppel));
            Assert.False(retour.TryGetRetour(out int _));
        }
    }
}
