using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur;
using MyTranslation.FW.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class InterpreteurTests
    {
        [Fact]
        public void FormuleInterpreteeEtEvaluee()
        {
            var interpretation = Interpreteur.Interpreter("BeginsWith(\"formule\";\"form\")", EnumLangue.Sql, false, null, null, null, null, null);

            Assert.True(interpretation.IsOperationReussie, interpretation.MessageErreur);
            var resultat = new Calculateur(false, "test").Qualite(new Enregistrement(new object[0]), interpretation.Retour);
            Assert.True(resultat.IsOperationReussie, resultat.MessageErreur);
            Assert.True(resultat.Retour);
        }

        [Fact]
        public void FormuleComparaisonEvaluee()
        {
            var interpretation = Interpreteur.Interpreter("3 > 5", EnumLangue.Sql, false, null, null, null, null, null);

            Assert.True(interpretation.IsOperationReussie, interpretation.MessageErreur);
            var resultat = new Calculateur(false, "test").Qualite(new Enregistrement(new object[0]), interpretation.Retour);
            Assert.False(resultat.Retour);
        }

        [Fact]
        public void FormuleInconnueEnErreur()
        {
            var interpretation = Interpreteur.Interpreter("FonctionInexistante(1;2)", EnumLangue.Sql, false, null, null, null, null, null);

            Assert.False(interpretation.IsOperationReussie);
            Assert.Null(interpretation.Retour);
        }
    }
}
