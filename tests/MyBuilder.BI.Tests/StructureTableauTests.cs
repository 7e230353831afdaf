using MyBuilder.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class StructureTableauTests
    {
        [Fact]
        public void Structure_LueDUnAncienGroupe_PrendSonTypeSesLignesDEnteteEtSonDecalageDeTitre()
        {
            var groupe = new GroupePersistantDico("Structure");
            groupe.AjouterValeur(10, "Hauteur");
            groupe.AjouterValeur(4, "HauteurColonne");
            groupe.AjouterValeur("TypeReportColor", StructureTableau.ETAT_TYPE);
            groupe.AjouterValeur(1, "BackSpace");
            groupe.AjouterValeur(true, StructureTableau.HAS_TITRE_REPORT);

            var structure = new StructureTableau();
            var retour = structure.Charger(groupe, EnumEnregistrerArgs.Defaut, true);

            Assert.True(retour.IsOperationReussie);
            Assert.Equal(MyBuilder.Engine.MyEnum.EnumTypeReport.RColor, structure.TypeReport);
            Assert.Equal(12, structure.NombreLigne);
            Assert.Equal(6, structure.DecalageLigne);
            Assert.Equal(1, structure.DecalageTitre);
        }
    }
}
