using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class FormuleXParametreTests
    {
        [Theory]
        [InlineData(3, 5, true)]
        [InlineData(3, 3, false)]
        public void DifferentDeDeuxEntiers(int valeur1, int valeur2, bool attendu)
        {
            var formule = new FormuleXParametre(EnumFormule.NotEquals, new FormuleEntier(valeur1), new FormuleEntier(valeur2));

            var resultat = new Calculateur(false, "test").Qualite(new Enregistrement(new object[0]), formule);

            Assert.True(resultat.IsOperationReussie, resultat.MessageErreur);
            Assert.Equal(attendu, resultat.Retour);
        }
    }
}
