using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur;
using MyTranslation.FW.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class CalculateurFiltreTests
    {
        [Fact]
        public void UnChampSQLNommeParLeFiltreEnMemoireGardeSaValeur()
        {
            // Un champ lu en SQL, filtré en mémoire (le filtre where, seuls les champs internes recalculés).
            var modele = new Modele();
            var ville = new Champ("ville", "Ville", "Ville", null, modele) { Type = EnumChamp.Texte, Calcul = EnumCalcul.SQL };
            modele.ChampDestinations.Add(ville);
            var interpretation = Interpreteur.Interpreter("[ville] = \"Lyon\"", EnumLangue.Sql, false, new ContainerGenerateurIdentifiantChamp(modele), null);
            Assert.True(interpretation.IsOperationReussie, interpretation.MessageErreur);
            var filtre = new Filtre();
            ((IFormuleOnlyBI)filtre).FormuleTelbeZa = interpretation.Retour;
            var groupe = new FiltreGroupe();
            groupe.Add(filtre);
            var enregistrements = new[] { "Lyon", "Nice" }.Select(v => new RetourAvecListErreur<Enregistrement>(new Enregistrement(new object[] { v })));

            var conserves = new Calculateur(false, "where").CalculerEtFiltrer(enregistrements, new[] { new ChampCalculateur(new ChampFormuleExecutionBI<Champ>(ville, null, EnumAgregation.Aucune, EnumCalcul.SQL), ville, true, "Ville") }, groupe, true, false).ToList();

            Assert.Equal("Lyon", Assert.Single(conserves).Retour[0]);
        }
    }
}
