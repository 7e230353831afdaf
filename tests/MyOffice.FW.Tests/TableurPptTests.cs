using GalroVik.FW.Win;
using MyExcel.FW.FW.Classe;
using MyOffice.FW.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using static Microsoft.Office.Core.MsoTriState;

namespace MyOffice.FW.Tests;

/// <summary>
/// One test, because PowerPoint's registration as the running one is process-wide: it is checked absent first.
/// </summary>
public class TableurPptTests
{
    private const string Lien = "<Liens><LiaisonOffice Chemin=\"Rapports.xlsx\" NomFeuille=\"Ventes\" Adresse=\"A1:C4\" IsGraphe=\"false\" IsRedimensionnerDansExcel=\"false\" /></Liens>";

    [Fact]
    public void SeConnecter_NeedsARunningPowerPoint_ThenPastesAReportOnTheSlide_AndRefreshesItFromExcel()
    {
        using (var absent = TableurPpt.SeConnecter())
        {
            Assert.False(absent.IsOperationReussie);
        }

        // The host's part: the user runs Excel on the report's workbook and PowerPoint on its second slide.
        var excel = new Excel.Application();
        Excel.Worksheet feuille = excel.Workbooks.Add().ActiveSheet;
        feuille.Name = "Ventes";
        feuille.Range["A1:C4"].Value = new object[,] { { "Région", "2023", "2024" }, { "Nord", 1d, 2d }, { "Sud", 3d, 4d }, { "Est", 5d, 6d } };
        MethodesNatives.CLSIDFromProgID("Excel.Application", out var clsidExcel);
        MethodesNatives.RegisterActiveObject(excel, ref clsidExcel);
        var powerPoint = new PowerPoint.Application();
        var presentation = powerPoint.Presentations.Add();
        presentation.Slides.Add(1, PowerPoint.PpSlideLayout.ppLayoutBlank);
        var slide = presentation.Slides.Add(2, PowerPoint.PpSlideLayout.ppLayoutBlank);
        powerPoint.ActiveWindow.Selection.SlideRange.SlideIndex = 2;
        MethodesNatives.CLSIDFromProgID(TableurPpt.EditeurLancableParCode, out var clsid);
        MethodesNatives.RegisterActiveObject(powerPoint, ref clsid);

        using var connexion = TableurPpt.SeConnecter();
        Assert.True(connexion.IsOperationReussie);

        // Paste: the user selected a frame on the slide; the report takes its place and size, tagged with its link.
        var cadre = slide.Shapes.AddPicture("cadre.png", msoFalse, msoTrue, 30, 40, 200, 120);
        powerPoint.ActiveWindow.Selection.ShapeRange = new PowerPoint.ShapeRange(cadre);
        var position = connexion.Retour.TrouverPosition(true);
        Assert.True(position.IsPositionTrouved);
        Assert.True(connexion.Retour.CollerDepuisExcel(Lien, true, position, "rapport.png").IsOperationReussie);

        Assert.Equal(2, slide.Shapes.Count);
        var image = slide.Shapes[2];
        Assert.Equal("rapport.png", image.Picture);
        Assert.Equal((40f, 30f, 200f, 120f), (image.Top, image.Left, image.Width, image.Height));
        Assert.Equal(msoTrue, image.LockAspectRatio);

        var groupe = Assert.Single(connexion.Retour.GetReports(false).Retour);
        Assert.Equal(slide.Name, groupe.Key);
        var shape = Assert.Single(groupe);
        Assert.Equal(("Ventes", "A1:C4", false), (shape.NomFeuille, shape.Adresse, shape.IsGraphique));

        // Refresh: the range exported from Excel replaces the picture in its place, still linked; the frame is kept.
        TableurXL.Initialiser(false);
        using var tableur = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false);
        Assert.True(tableur.IsOperationReussie, tableur.MessageErreur);
        Assert.True(connexion.Retour.ActualiserShapes(tableur.Retour, groupe).IsOperationReussie);

        Assert.Equal(2, slide.Shapes.Count);
        var nouvelle = slide.Shapes.Single(s => s.Tags.Count > 0);
        Assert.NotEqual("rapport.png", nouvelle.Picture);
        Assert.EndsWith(".png", nouvelle.Picture);
        Assert.Equal((40f, 30f, 200f, 120f), (nouvelle.Top, nouvelle.Left, nouvelle.Width, nouvelle.Height));
        Assert.Equal(Lien, nouvelle.Tags[TableurExportBase.TagLiaisonOffice]);
        Assert.Equal(0, feuille.ChartObjects().Count);

        // A report whose sheet the workbook no longer has is reported, and its picture stays.
        feuille.Name = "Archives";
        var retour = connexion.Retour.ActualiserShapes(tableur.Retour, Assert.Single(connexion.Retour.GetReports(true).Retour));
        Assert.False(retour.IsOperationReussie);
        Assert.Same(nouvelle, slide.Shapes.Single(s => s.Tags.Count > 0));
    }
}
