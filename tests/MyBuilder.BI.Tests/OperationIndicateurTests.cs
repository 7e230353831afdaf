using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyBuilder.BI.Tests
{
    /// <summary>
    /// The save and reload of an indicator's operation (OperationIndicateur.Enregistrer, then Charger).
    /// </summary>
    public class OperationIndicateurTests
    {
        private static OperationIndicateur Relire(EnumOperation operation, bool isLigne, bool isColonne)
        {
            var source = new OperationIndicateur(() => operation) { IsReferenceLigne = isLigne, IsReferenceColonne = isColonne };
            var groupe = new GroupePersistantDico("IndicatorOperation");
            source.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var relue = new OperationIndicateur(() => operation);
            var retour = relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false);
            Assert.True(retour.IsOperationReussie);
            return relue;
        }

        [Theory]
        [InlineData(EnumOperation.Cumul, true, false)]
        [InlineData(EnumOperation.Difference, false, true)]
        public void LesReferencesDeLOperationSeRelisent(EnumOperation operation, bool isLigne, bool isColonne)
        {
            var relue = Relire(operation, isLigne, isColonne);

            Assert.Equal(isLigne, relue.IsReferenceLigne);
            Assert.Equal(isColonne, relue.IsReferenceColonne);
        }
    }
}
