using Xunit;
using Builder.AddIn;
using Builder.AddIn.Classe;
using Builder.AddIn.MacroMessage;
using Excel = Microsoft.Office.Interop.Excel;

namespace Builder.AddIn.Tests;

public class ExcelAddInTests
{
    private static readonly Excel.Application Application = new Excel.Application();
    private static readonly Ribbon Ribbon = Demarrer();

    /// <summary>The host's part: the add-in is written once per process, so one start serves every test.</summary>
    private static Ribbon Demarrer()
    {
        var addIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(), Application);
        addIn.OnStartup();
        return AddInHost.GetRibbon().GetAddInRibbon();
    }

    [Fact]
    public void ChartButtons_ReachMacroMessages_AndSetTheActiveChartType()
    {
        var chart = new Excel.Chart { ChartType = Excel.XlChartType.xlLine };
        Application.ActiveChart = chart;

        Ribbon.barChartButton.PerformClick();
        Assert.Equal(Excel.XlChartType.xlBarStacked, chart.ChartType);

        Ribbon.columnChartButton.PerformClick();
        Assert.Equal(Excel.XlChartType.xlColumnClustered, chart.ChartType);

        Application.ActiveChart = null;
        Ribbon.pieChartButton.PerformClick();
        Assert.Equal(Excel.XlChartType.xlColumnClustered, chart.ChartType);
    }

    [Fact]
    public void Ribbon_IsStartedInTheSavedLanguage_WithUndoAndRedoOff()
    {
        Assert.NotEqual(Ribbon.frenchButton.Enabled, Ribbon.englishButton.Enabled);
        Assert.False(Ribbon.undoButton.Enabled);
        Assert.False(Ribbon.redoButton.Enabled);
        Assert.Contains(ProductPaths.GetProductName(EnumProduitAddIn.Builder, true).ToUpperInvariant(), Ribbon.reportTab.Label);
    }

    [Fact]
    public void FindProductPath_NoProductBesideTheAddIn_GivesNull()
    {
        Assert.Null(MacroMessages.FindProductPath(EnumProduitAddIn.Messenger));
        Assert.Throws<KeyNotFoundException>(() => MacroMessages.FindProductPath(EnumProduitAddIn.Center));
    }

    [Fact]
    public void FindProductPath_ProductBesideTheAddIn_IsFound_DirectPathFirst()
    {
        var dossier = AppContext.BaseDirectory;
        var collecte = Path.Combine(dossier, ProductPaths._nomDossierProduitCyritia, ProductPaths._nomDossierAppData, ProductPaths._nomDossierCollecte, ProductPaths._nomExeCyritia);
        var direct = Path.Combine(dossier, ProductPaths._nomDossierProduitCyritia, ProductPaths._nomExeCyritia);
        Directory.CreateDirectory(Path.GetDirectoryName(collecte));
        File.WriteAllText(collecte, string.Empty);
        try
        {
            Assert.Equal(collecte, MacroMessages.FindProductPath(EnumProduitAddIn.Cyritia));
            File.WriteAllText(direct, string.Empty);
            Assert.Equal(direct, MacroMessages.FindProductPath(EnumProduitAddIn.Cyritia));
        }
        finally
        {
            Directory.Delete(Path.Combine(dossier, ProductPaths._nomDossierProduitCyritia), true);
        }
    }
}
