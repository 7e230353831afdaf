using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// Les profondeurs de regroupement d'une opération d'indicateur : un axe référencé prend la position de son champ,
    /// un axe vide gagne un niveau avec le « sparadrap ».
    /// </summary>
    public class CelluleHelperTests
    {
        [Theory]
        [InlineData(true, 2, 1, 2, 1)]
        [InlineData(false, 2, 0, 2, 0)]
        public void UneOperationSurLaDeuxiemeLigneSansColonne(bool isSparadrap, int ligne, int colonne, int regroupementLigne, int regroupementColonne)
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            var region = report.CreerChampReport(new Champ("C1", "REGION", "Region", null, null), EnumFonction.Ligne);
            var ville = report.CreerChampReport(new Champ("C2", "VILLE", "Ville", null, null), EnumFonction.Ligne);
            var operation = new OperationIndicateur(() => EnumOperation.Cumul) { IsReferenceLigne = true, ReferenceLigne = ville };

            var profondeurs = CelluleHelper.CalculerNiveauRegroupementAvecProfondeurMaxAvecSparadrap(isSparadrap, operation,
                new List<IIdentifiable> { region, ville }, new List<IIdentifiable>());

            Assert.Equal((ligne, colonne, regroupementLigne, regroupementColonne), profondeurs);
        }

        [Fact]
        public void UnRegroupementSurDeuxNiveauxRendLesCellulesDeChaqueProfondeur_UnSeulNiveauLaCelluleElleMeme()
        {
            var totale = new Cellule(EnumTypeReport.TableauCroise, null);
            var nord = new Cellule(EnumTypeReport.TableauCroise, null, 1, 0, null, null);
            var lille = new Cellule(EnumTypeReport.TableauCroise, null, 2, 0, null, null);
            nord.AddCell(true, lille);
            totale.AddCell(true, nord);

            var (cellules, _, _) = Assert.Single(totale.EnumerateWithBounds((1, 0, 2, 1)));
            Assert.Equal(new[] { nord, lille }, cellules);

            var (seule, _, _) = Assert.Single(totale.EnumerateWithBounds((1, 0, 1, 1)));
            Assert.Equal(new[] { totale }, seule);
        }
    }
}
