using GalroVik.FW.Win;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Processus;
using MyExcel.FW.FW.Classe;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// La suppression des reports de la sélection (AppHelper.SupprimerReports) : la table du report sélectionné est
    /// vidée sur la taille que donne la structure de son commentaire, puis le commentaire est retiré.
    /// </summary>
    [Collection("Excel")]
    public sealed class ProcessusBuilderSuppressionTests
    {
        [Fact]
        public void LeReportSelectionnePerdSaTableEtSonCommentaire()
        {
            var excel = new Excel.Application();
            excel.Workbooks.Add();
            MethodesNatives.CLSIDFromProgID("Excel.Application", out var clsid);
            MethodesNatives.RegisterActiveObject(excel, ref clsid);
            TableurXL.Initialiser(false);
            var tableur = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false).Retour;
            var feuille = tableur.GetFeuilleActive().Nom;
            var tableau = new TableauTableur(3, 3);
            for (var ligne = 0; ligne < 3; ligne++)
                for (var colonne = 0; colonne < 3; colonne++)
                    tableau[colonne, ligne] = new CelluleTableur(null, "v" + ligne + colonne, null, null, false);
            tableur.Ecrire(tableur.GetRange(feuille, "B2"), tableau, false, false, false, null, 0,
                false, false, false, null, false, false, false, false, false, null);
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(MyBuilder.BI.BI.MyEnum.EnumCategorieReport.ReportBuilder, null, null);
            var cellule = tableur.GetRange(feuille, "B2");
            cellule.Commentaire = new MyBuilder.BI.Persistance.Classe.PersistanceReport().Enregistrer(new StructureTableau { NombreLigne = 3, NombreColonne = 2 }, report);
            cellule.Selectionner();

            var retour = ProcessusBuilder.SupprimerReportsSelectionActives(tableur);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.All(new[] { "B2", "C2", "B4", "C4" }, a => Assert.Null(tableur.GetRange(feuille, a).Valeur));
            Assert.Equal("v02", tableur.GetRange(feuille, "D2").Valeur);
            Assert.True(string.IsNullOrEmpty(tableur.GetRange(feuille, "B2").Commentaire));
        }
    }
}
