using System.Collections.Generic;
using GalroVik.FW.Interface;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// Les totaux d'un tableau croisé calculés par le moteur des totaux sur les cellules du tableau.
    /// </summary>
    public class MoteurCalculTotalTests
    {
        [Fact]
        public void LeTotalDeColonneEstLaSommeDesCellulesDeLaColonne_UneColonneSansValeurLeVide()
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            var montant = report.CreerChampReport(new Champ("C1", "MONTANT", "Montant", null, null) { Type = EnumChamp.Decimal }, EnumFonction.Indicateur);
            montant.Calcul = EnumCalcul.SQL;
            var somme = new Total(EnumAgregation.Somme, true, false);

            Cellule Colonne(params object[] valeurs)
            {
                var colonne = new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new object[] { null }), 0, 1, null, null);
                foreach (var valeur in valeurs)
                    colonne.AddCell(true, new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new[] { valeur }), 1, 1, null, null));
                colonne.AddTotal(false, somme, EqualityComparerTotal.Instance);
                return colonne;
            }

            var nord = Colonne(10m, 30m);
            var vide = Colonne((object)null);
            var totale = new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new object[] { null }));
            totale.AddCell(false, nord);
            totale.AddCell(false, vide);
            var tableau = new Tableau(totale, MyTableur.FW.FW.Classe.ValeurRupture.Create());

            MoteurCalculTotal.ProcessReportTotal(report, tableau, new List<IMyIndex<IChampIndicateur>> { new MyIndexItem<IChampIndicateur>(montant, 0) },
                new List<IMyIndex<IChampSousTotal>>(), new List<IMyIndex<IChampSousTotal>>(), false, true, () => false);

            Assert.Equal(40m, nord.GetValeur(0, somme));
            Assert.Null(vide.GetValeur(0, somme));
        }

        /// <summary>
        /// La cellule d'une ligne et d'une colonne, atteinte par les deux axes sous la cellule totale, n'entre qu'une fois
        /// dans son total.
        /// </summary>
        [Fact]
        public void UneCelluleAtteinteParLesDeuxAxesNEstCompteeQuUneFois()
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            var montant = report.CreerChampReport(new Champ("C1", "MONTANT", "Montant", null, null) { Type = EnumChamp.Decimal }, EnumFonction.Indicateur);
            montant.Calcul = EnumCalcul.SQL;
            var somme = new Total(EnumAgregation.Somme, true, false);
            var detail = new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new object[] { 25m }), 1, 1, null, null);
            var ligne = new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new object[] { null }), 1, 0, null, null);
            var colonne = new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new object[] { null }), 0, 1, null, null);
            ligne.AddCell(false, detail);
            colonne.AddCell(true, detail);
            var totale = new Cellule(EnumTypeReport.TableauCroise, new Enregistrement(new object[] { null }));
            totale.AddCell(true, ligne);
            totale.AddCell(false, colonne);
            totale.AddTotal(true, somme, EqualityComparerTotal.Instance);

            MoteurCalculTotal.ProcessReportTotal(report, new Tableau(totale, MyTableur.FW.FW.Classe.ValeurRupture.Create()), new List<IMyIndex<IChampIndicateur>> { new MyIndexItem<IChampIndicateur>(montant, 0) },
                new List<IMyIndex<IChampSousTotal>>(), new List<IMyIndex<IChampSousTotal>>(), false, true, () => false);

            Assert.Equal(25m, totale.GetValeur(0, somme));
        }
    }
}
