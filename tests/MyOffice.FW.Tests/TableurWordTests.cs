using GalroVik.FW.Win;
using MyOffice.FW.FW.Classe;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MyOffice.FW.Tests;

public class TableurWordTests
{
    private const string Lien = "<Liens><LiaisonOffice Chemin=\"Rapports.xlsx\" NomFeuille=\"Ventes\" Adresse=\"A1:C4\" IsGraphe=\"false\" IsRedimensionnerDansExcel=\"true\" /></Liens>";

    [Fact]
    public void SeConnecter_NeedsARunningWord_ThenPastesAReportAndReadsItBack()
    {
        using (var absent = TableurWord.SeConnecter())
        {
            Assert.False(absent.IsOperationReussie);
        }

        // The host's part: Word registers itself as the running Word when it starts.
        var word = new Word.Application();
        MethodesNatives.CLSIDFromProgID("Word.Application", out var clsid);
        MethodesNatives.RegisterActiveObject(word, ref clsid);

        using (var connexion = TableurWord.SeConnecter())
        {
            Assert.True(connexion.IsOperationReussie);
            Assert.Equal(Word.WdAlertLevel.wdAlertsNone, word.DisplayAlerts);
            Assert.False(word.ScreenUpdating);

            Assert.True(connexion.Retour.CollerDepuisExcel(Lien, true, null, "rapport.png").IsOperationReussie);
            Assert.Equal(1, word.ActiveDocument.InlineShapes.Count);
            Assert.Equal("rapport.png", word.ActiveDocument.InlineShapes[1].Picture);

            var reports = connexion.Retour.GetReports(true);
            Assert.True(reports.IsOperationReussie);
            var groupe = Assert.Single(reports.Retour);
            Assert.Equal("Rapports.xlsx", groupe.Key);
            var shape = Assert.Single(groupe);
            Assert.Equal("Ventes", shape.NomFeuille);
            Assert.Equal("A1:C4", shape.Adresse);
            Assert.False(shape.IsGraphique);

            // Only the selected shapes are refreshed when the update is not complete.
            var selection = connexion.Retour.GetReports(false);
            Assert.Empty(selection.Retour);
        }

        Assert.Equal(Word.WdAlertLevel.wdAlertsAll, word.DisplayAlerts);
        Assert.True(word.ScreenUpdating);
    }

    [Fact]
    public void ParserLien_ReadsTheLinkOfAPastedReport_AndRefusesOtherText()
    {
        Assert.True(TableurExportBase.ParserLien(Lien, out var chemin, out var feuille, out var adresse, out var isGraphe, out var isRedim));
        Assert.Equal(("Rapports.xlsx", "Ventes", "A1:C4", false, true), (chemin, feuille, adresse, isGraphe, isRedim));

        Assert.True(TableurExportBase.ParserLien(Lien.Replace("IsGraphe=\"false\"", "IsGraphe=\"true\""), out _, out feuille, out _, out isGraphe, out _));
        Assert.True(isGraphe);
        Assert.Null(feuille);

        Assert.False(TableurExportBase.ParserLien("texte libre", out chemin, out _, out _, out _, out _));
        Assert.Equal(string.Empty, chemin);
    }
}
