using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// Les valeurs d'une cellule du tableau calculé : celle d'un total est lue dans l'enregistrement de ce total, que la
    /// première écriture crée en copie de l'enregistrement de la cellule.
    /// </summary>
    public class CelluleTests
    {
        [Fact]
        public void UnTotalEcritLitSaCopie_LaCelluleGardeSaValeur_UnTotalAgregeSansEnregistrementNaPasDeValeur()
        {
            var cellule = new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new object[] { 10m, "Nord" }));
            var somme = new Total(EnumAgregation.Somme, true, false);

            cellule.SetValueForTotal(0, 99m, somme);

            Assert.Equal(99m, cellule.GetValeur(0, somme));
            Assert.Equal("Nord", cellule.GetValeur(1, somme));
            Assert.Equal(10m, cellule.GetValeur(0));
            Assert.Null(cellule.GetValeur(0, new Total(EnumAgregation.Moyenne, true, false)));
            Assert.Equal(10m, cellule.GetValeur(0, new Total(EnumAgregation.Aucune, true, false)));
        }

        [Fact]
        public void LesEnregistrementsDuTableauSontCeuxDeSesCellulesDeDetail()
        {
            Enregistrement Agrege(params Enregistrement[] details)
            {
                var enregistrement = new Enregistrement(new object[] { null });
                enregistrement.SetDetailsAgregation(details);
                return enregistrement;
            }
            Enregistrement lille = new(new object[] { "Lille" }), amiens = new(new object[] { "Amiens" }), nice = new(new object[] { "Nice" });
            var totale = new Cellule(EnumTypeReport.TableauCroise, Agrege(lille, amiens, nice));
            totale.AddCell(true, new Cellule(EnumTypeReport.TableauCroise, Agrege(lille, amiens), 1, 0, null, null));
            totale.AddCell(true, new Cellule(EnumTypeReport.TableauCroise, Agrege(nice), 1, 0, null, null));

            var tableau = new Tableau(totale, MyTableur.FW.FW.Classe.ValeurRupture.Create());

            Assert.Equal(new[] { "Lille", "Amiens", "Nice" }, tableau.GetTousLesEnregistrements().Select(e => e[0]));
        }

        [Fact]
        public void UneValeurPourUnTotalQueLaCelluleNaPasEstIgnoree_PourTousLesTotauxElleVaPartout()
        {
            var cellule = new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new object[] { 10m }));
            var somme = new Total(EnumAgregation.Somme, true, false);
            var moyenne = new Total(EnumAgregation.Moyenne, true, false);
            cellule.SetValueForTotal(0, 20m, somme);

            cellule.SetValueIfTotalExists(0, 30m, moyenne);
            Assert.Null(cellule.GetValeur(0, moyenne));
            Assert.Equal(20m, cellule.GetValeur(0, somme));

            cellule.SetValueForAllTotals(0, 40m);
            Assert.Equal(40m, cellule.GetValeur(0));
            Assert.Equal(40m, cellule.GetValeur(0, somme));
        }
    }
}
