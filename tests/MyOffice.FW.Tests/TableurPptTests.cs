using GalroVik.FW.Win;
using MyOffice.FW.FW.Classe;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace MyOffice.FW.Tests;

public class TableurPptTests
{
    private const string Lien = "<Liens><LiaisonOffice Chemin=\"Rapports.xlsx\" NomFeuille=\"Ventes\" Adresse=\"A1:C4\" IsGraphe=\"false\" IsRedimensionnerDansExcel=\"true\" /></Liens>";

    [Fact]
    public void SeConnecter_NeedsARunningPowerPoint_ThenPastesAReportOnTheSlideAndReadsItBack()
    {
        using (var absent = TableurPpt.SeConnecter())
        {
            Assert.False(absent.IsOperationReussie);
        }

        // The host's part: PowerPoint registers itself when it starts; the user shows the second slide.
        var powerPoint = new PowerPoint.Application();
        var presentation = powerPoint.Presentations.Add();
        presentation.Slides.Add(1, PowerPoint.PpSlideLayout.ppLayoutBlank);
        var slide = presentation.Slides.Add(2, PowerPoint.PpSlideLayout.ppLayoutBlank);
        powerPoint.ActiveWindow.Selection.SlideRange.SlideIndex = 2;
        MethodesNatives.CLSIDFromProgID(TableurPpt.EditeurLancableParCode, out var clsid);
        MethodesNatives.RegisterActiveObject(powerPoint, ref clsid);

        using var connexion = TableurPpt.SeConnecter();
        Assert.True(connexion.IsOperationReussie);

        // The user selected a frame on the slide: the report takes its place and size.
        var cadre = slide.Shapes.AddPicture("cadre.png", Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 30, 40, 200, 120);
        powerPoint.ActiveWindow.Selection.ShapeRange = new PowerPoint.ShapeRange(cadre);
        var position = connexion.Retour.TrouverPosition(true);
        Assert.True(position.IsPositionTrouved);
        Assert.True(connexion.Retour.CollerDepuisExcel(Lien, true, position, "rapport.png").IsOperationReussie);

        Assert.Equal(2, slide.Shapes.Count);
        var image = slide.Shapes[2];
        Assert.Equal("rapport.png", image.Picture);
        Assert.Equal((40f, 30f, 200f, 120f), (image.Top, image.Left, image.Width, image.Height));
        Assert.Equal(Microsoft.Office.Core.MsoTriState.msoTrue, image.LockAspectRatio);

        var reports = connexion.Retour.GetReports(false);
        Assert.True(reports.IsOperationReussie);
        var groupe = Assert.Single(reports.Retour);
        Assert.Equal(slide.Name, groupe.Key);
        var shape = Assert.Single(groupe);
        Assert.Equal(("Ventes", "A1:C4", false), (shape.NomFeuille, shape.Adresse, shape.IsGraphique));
    }
}
