using GalroVik.FW.Win;
using MyBuilder.BI.BI.Classe;
using MyExcel.FW.FW.Classe;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace MyExcel.FW.Tests;

public class TableurXLTests
{
    /// <summary>The host's part: the user starts Excel on a new workbook, and Excel registers itself as the running one.</summary>
    private static Excel.Application DemarrerExcel()
    {
        var excel = new Excel.Application();
        excel.Workbooks.Add();
        MethodesNatives.CLSIDFromProgID("Excel.Application", out var clsid);
        MethodesNatives.RegisterActiveObject(excel, ref clsid);
        return excel;
    }

    [Fact]
    public void Ecrire_PutsAReportTableWithItsFormatsMaskAndZoneIntoTheRunningWorkbook_AndReadsItBack()
    {
        var excel = DemarrerExcel();
        TableurXL.Initialiser(false);
        using var retour = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false);
        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        var tableur = retour.Retour;
        var feuille = tableur.GetFeuilleActive().Nom;

        // The builder's formats: a bold header on a grey fill.
        var entete = new Format { IsGras = true, BackColor = System.Drawing.Color.LightGray };
        var valeurs = new object[,] { { "Région", "Ventes" }, { "Nord", 12.5 }, { "Sud", 7.25 } };
        var tableau = new TableauTableur(2, 3);
        for (var ligne = 0; ligne < 3; ligne++)
            for (var colonne = 0; colonne < 2; colonne++)
                tableau[colonne, ligne] = new CelluleTableur(ligne == 0 ? entete : null, valeurs[ligne, colonne], ligne > 0 && colonne == 1 ? "0.00" : null, null, false);

        tableur.Ecrire(tableur.GetRange(feuille, "B2"), tableau, true, true, false, "Ventes", 1, false, false, false, null, false, false, false, false, false, null);

        Assert.Equal(new List<List<object>> { new() { "Région", "Ventes" }, new() { "Nord", 12.5 }, new() { "Sud", 7.25 } },
            tableur.LirePlage(new FeuillePlage(feuille, "B2:C4")));

        // What Excel holds: the header's format, the mask on the values and the zone named on the data rows.
        Excel.Worksheet sheet = excel.ActiveSheet;
        Assert.Equal(true, (bool)sheet.Range["B2:C2"].Font.Bold);
        Assert.Equal(false, (bool)sheet.Range["B3"].Font.Bold);
        Assert.Equal((double)System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightGray), System.Convert.ToDouble(sheet.Range["C2"].Interior.Color));
        Assert.Equal("0.00", (string)sheet.Range["C3:C4"].NumberFormat);
        Assert.Equal("General", (string)sheet.Range["B3"].NumberFormat);
        Assert.Equal(new List<List<object>> { new() { "Nord", 12.5 }, new() { "Sud", 7.25 } }, tableur.LirePlage(new FeuillePlage(feuille, "Ventes", true)));
    }

    [Fact]
    public void SeConnecter_RefusesAnExcelWithNoWorkbookOpen()
    {
        var excel = new Excel.Application();
        MethodesNatives.CLSIDFromProgID("Excel.Application", out var clsid);
        MethodesNatives.RegisterActiveObject(excel, ref clsid);
        TableurXL.Initialiser(false);

        using var retour = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false);

        Assert.False(retour.IsOperationReussie);
    }

    [Fact]
    public void CreerFeuille_PlacesTheSheetAfterTheOneNamed_OrFirst_AndKeepsExcelsNameWhenGivenNone()
    {
        var excel = DemarrerExcel();
        TableurXL.Initialiser(false);
        using var retour = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false);
        var tableur = retour.Retour;
        var premiere = tableur.GetFeuilleActive().Nom;

        Assert.Equal("Ventes", tableur.CreerFeuille("Ventes", premiere));
        Assert.Equal("Sommaire", tableur.CreerFeuillePremierePosition("Sommaire"));
        var sansNom = tableur.CreerFeuille(string.Empty, "Ventes");

        Assert.Equal(new List<string> { "Sommaire", premiere, "Ventes", sansNom }, tableur.GetFeuilles(true, true));
        Assert.True(tableur.IsFeuilleExiste(sansNom));
        tableur.SupprimerFeuille(tableur.GetFeuille("Ventes"));
        Assert.False(tableur.IsFeuilleExiste("Ventes"));
    }

    [Fact]
    public void Defiger_RemetLeCalculEtLaRecuperationQueFigerAvaitCoupes()
    {
        var excel = DemarrerExcel();
        excel.Visible = true;
        TableurXL.Initialiser(false);
        // As the copy for Word or PowerPoint does: connected frozen, then frozen again around its work.
        using var retour = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.Figer, true, false);
        Assert.Equal(Excel.XlCalculation.xlCalculationManual, excel.Calculation);
        retour.Retour.Figer();

        retour.Retour.Defiger();

        Assert.Equal(Excel.XlCalculation.xlCalculationAutomatic, excel.Calculation);
        Assert.True(excel.AutoRecover.Enabled);
    }

    [Fact]
    public void GetValeurs_RendUnTableauVidePourUnePlageHorsDesDonnees()
    {
        var excel = DemarrerExcel();
        TableurXL.Initialiser(false);
        using var retour = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false);
        var feuille = retour.Retour.GetFeuilleActive().Nom;
        ((Excel.Worksheet)excel.ActiveSheet).Range["B2"].Value2 = "Nord";

        Assert.Empty(retour.Retour.GetRange(feuille, "E20:F30").GetValeurs(false, true, null));
    }

    [Fact]
    public void SetAlerteSurbrillance_GivesTheLightGreenPresetAGreenFillAndDarkGreenText()
    {
        var excel = DemarrerExcel();
        TableurXL.Initialiser(false);
        using var retour = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false);
        var tableur = retour.Retour;
        Alerte.InitialiseFabrique();
        var alerte = FabriqueAlerte.Fabriquer<Alerte>(MyBuilder.BI.BI.MyEnum.EnumCategorieTypeAlerte.AlerteReport);
        alerte.TypeAlerteAvancee = EnumAlerteAvanced.Superieur;
        alerte.AppliqueA = EnumAlerteAppliqueA.Valeurs;
        alerte.FormatAvanced = (int)EnumFormatPredefinie.VertClair;
        alerte.Detail1 = "10";

        typeof(TableurXL).GetMethod("SetAlerteSurbrillance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .Invoke(tableur, new object[] { tableur.GetRange(tableur.GetFeuilleActive().Nom, "B2:B3")!, alerte });

        Excel.FormatCondition condition = ((Excel.Worksheet)excel.ActiveSheet).Range["B2"].FormatConditions[1];
        Assert.Equal(13561798, System.Convert.ToInt32(condition.Interior.Color));
        Assert.Equal(-16752384, System.Convert.ToInt32(condition.Font.Color));
    }

    [Fact]
    public void ApplyPointColors_GivesEachCategoryTheColourOfItsOwnOverride()
    {
        var excel = DemarrerExcel();
        var shape = ((Excel.Worksheet)excel.ActiveSheet).Shapes.AddChart();
        Excel.Series serie = ((Excel.SeriesCollection)shape.Chart.SeriesCollection()).NewSeries();
        serie.Values = new object[] { 12.5, 7.25 };
        serie.XValues = new object[] { "Nord", "Sud" };
        var surcharges = new List<ISurchargeSerie>
        {
            new SurchargeSerie { NomPoint = "Nord", Couleur = System.Drawing.Color.Red },
            new SurchargeSerie { NomPoint = "Sud", Couleur = System.Drawing.Color.Blue },
        };

        typeof(TableurXL).GetMethod("ApplyPointColors", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!
            .Invoke(null, new object[] { shape, serie, surcharges });

        Assert.Equal(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red), ((Excel.Point)serie.Points(1)).Format.Fill.ForeColor.RGB);
        Assert.Equal(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue), ((Excel.Point)serie.Points(2)).Format.Fill.ForeColor.RGB);
    }

    [Fact]
    public void ConfigureSeries_LeavesTheSeriesColourToSeriesLevelOverrides()
    {
        var excel = DemarrerExcel();
        var shape = ((Excel.Worksheet)excel.ActiveSheet).Shapes.AddChart();
        Excel.Series serie = ((Excel.SeriesCollection)shape.Chart.SeriesCollection()).NewSeries();
        serie.Values = new object[] { 12.5, 7.25 };
        serie.XValues = new object[] { "Nord", "Sud" };
        var surcharges = new List<ISurchargeSerie> { new SurchargeSerie { Nom = "Ventes", NomPoint = "Nord", Couleur = System.Drawing.Color.Red } };
        var proprietes = new GraphiqueProperties(null, false, false, null, default, false, null, null, false, 0, 0, default, default, default, default, false, default, default, default, default, default,
            surcharges, false, false, false, false, false, false, false, false, false, false, false, false, false, null, null, null, null, 0, null);

        typeof(TableurXL).GetMethod("ConfigureSeries", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!
            .Invoke(null, new object[] { proprietes, shape, Excel.XlChartType.xlColumnClustered, new GraphiqueSerie { Identifiant = "Ventes" }, serie });

        Assert.NotEqual(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red), serie.Format.Fill.ForeColor.RGB);
    }
}
