using GalroVik.FW.Win;
using MyBuilder.Engine.Client.ExportPourOffice;
using MyExcel.FW.FW.Classe;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MyBuilder.Engine.Client.Tests;

public class MajPourOfficeTests
{
    [Fact]
    public async Task MiseAJourWord_StopsOnAWorkbookThatExcelCannotOpen_AndLeavesTheDocumentAsItWas()
    {
        // The host's part: Word runs on a document holding a report pasted from a workbook that no Excel has open.
        var word = new Word.Application();
        var image = word.ActiveDocument.InlineShapes.AddPicture("rapport.png");
        image.AlternativeText = "<Liens><LiaisonOffice Chemin=\"Rapports.xlsx\" NomFeuille=\"Ventes\" Adresse=\"A1:C4\" IsGraphe=\"false\" /></Liens>";
        MethodesNatives.CLSIDFromProgID("Word.Application", out var clsid);
        MethodesNatives.RegisterActiveObject(word, ref clsid);
        TableurXL.Initialiser(true);
        var isAffiche = false;

        var retour = await MajPourOffice.MiseAJourWord(true, null, (tableur, ids, rendu) => { isAffiche = true; return Task.CompletedTask; });

        Assert.False(retour.IsOperationReussie);
        Assert.False(isAffiche);
        Assert.Equal("rapport.png", Assert.Single(word.ActiveDocument.InlineShapes.Cast<Word.InlineShape>()).Picture);
        Assert.Equal(Word.WdAlertLevel.wdAlertsAll, word.DisplayAlerts);
    }
}
