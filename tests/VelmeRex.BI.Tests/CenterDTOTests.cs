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
