using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Helper;
using MyTranslation.FW.MyEnum;
using Xunit;

namespace MyKernel.Engine.Tests
{
    /// <summary>
    /// Les valeurs d'attribut de l'utilisateur placées dans les formules d'un modèle avant son exécution, comme le
    /// lancement d'un ETL le fait : un test sur un attribut est refait sur l'autre membre et l'attribut, qui porte ses
    /// valeurs ; un attribut que l'utilisateur n'a pas n'en reçoit aucune.
    /// </summary>
    public class RecuperateurValeursAttributsUtilisationTests
    {
        private static Champ ChampTestantAttribut(string attribut)
        {
            var autre = Interpreteur.Interpreter("\"Nord\"", EnumLangue.Sql, false, null, null).Retour;
            return new Champ("region", "Region", "Region", null, null) { FormuleTelbeZa = new FormuleTest(new FormuleAttribut(EnumFormule.AttributString, attribut), autre, EnumOperateur.EgalA) };
        }

        [Fact]
        public void UnTestSurUnAttributPrendLesValeursDeLUtilisateur()
        {
            var recuperateur = new RecuperateurValeurs();
            recuperateur.AjouterAttribut("region", [new AttributExecution([new ValeurAttribut("Nord"), new ValeurAttribut("Sud")], false, string.Empty)]);
            Champ champ = ChampTestantAttribut("region");

            recuperateur.AffecterValeursAttributs(null, null, new[] { champ });

            var test = Assert.IsType<FormuleTest>(champ.FormuleTelbeZa);
            Assert.Equal(EnumOperateur.EgalA, test.Operateur);
            var attribut = Assert.IsType<FormuleAttribut>(test.Parametre2);
            Assert.Equal(new[] { "Nord", "Sud" }, attribut.Valeurs.Single().Valeurs.Select(v => v.Valeur));
        }

        [Fact]
        public void UnAttributQueLUtilisateurNAPasNePrendAucuneValeur()
        {
            Champ champ = ChampTestantAttribut("pays");

            new RecuperateurValeurs().AffecterValeursAttributs(null, null, new[] { champ });

            var attribut = Assert.IsType<FormuleAttribut>(((FormuleTest)champ.FormuleTelbeZa).Parametre2);
            Assert.Empty(attribut.Valeurs.Single().Valeurs);
        }

        [Fact]
        public void UnAttributCompleteSurLaCopieNeChangePasLOriginal()
        {
            var original = new RecuperateurValeurs();
            original.AjouterAttribut("region", [new AttributExecution([new ValeurAttribut("Nord")], false, string.Empty)]);
            var copie = new RecuperateurValeurs();
            copie.Copy(original, MyKernel.BI.BI.Interface.CopyArgs.Defaut);

            copie.AjouterAttribut("region", [new AttributExecution([new ValeurAttribut("Sud")], false, string.Empty)]);

            Assert.Single(original.GetAttribut("region"));
            Assert.Equal(2, copie.GetAttribut("region").Count);
        }
    }
}
