/*
 * Drives Excel pivot tables, slicers and range export through COM interop for the TableurXL
 * spreadsheet class. Static helpers turn the numeric codes in the pivot settings into Excel
 * values: aggregation function, subtotal flags, subtotal location and position offsets.
 * ConfigurePivotField uses them to give an indicator field its function, format and show-values-as
 * calculation. The public overrides find pivot tables by name across worksheets, then count, move,
 * refresh or clear them, delete a matching slicer, or export a range as a PNG by pasting its
 * picture into a temporary chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;

namespace MyExcel.FW.FW.Classe;

public sealed partial class TableurXL : TableurBase
{
    /// <summary>
    /// Finds the field at position fieldNumber, matches its SourceName against the indicator fields
    /// of parametre, and if one matches sets function, format and at most one calculation, checked
    /// in the order rank, percentage, running total, difference, variation. parametre is
    /// dereferenced without a null check. The field is released at the end whether or not a match
    /// was found.
    /// </summary>
    private static void ConfigurePivotField(Microsoft.Office.Interop.Excel.PivotTable question, ITableauCroiseDynamique? parametre, Microsoft.Office.Interop.Excel.PivotFields prevFields, int fieldIndex, int fieldNumber)
    {
        Microsoft.Office.Interop.Excel.PivotField field = prevFields.Item(fieldNumber);
        string prevNamefield= field.SourceName;
        // The default string Equals is ordinal and case-sensitive, and only the first matching
        // indicator is used.
        var champ = parametre!.ChampsIndicateur.FirstOrDefault(x => x.Nom.Equals(prevNamefield));
        if (champ != null)
        {
            field.Function = ToConsolidationFunction(champ.Agregation);
            field.NumberFormat = champ.Masque;
            // Stays null unless a pivot field among the first fieldIndex positions has a caption
            // equal to the reference field's name; it then becomes the BaseField for rank, running
            // total, difference and variation.
            string? prevNameField = null;
        if (champ.CalculChampReference != null)
        {
            // Pivot field indexes start at 1, so the loop covers positions 1 to fieldIndex
            // inclusive; a fieldIndex of 0 probes nothing.
            for (int i = 1; i <= fieldIndex; i++)
            {
                Microsoft.Office.Interop.Excel.PivotField fields2 = question.PivotFields(i);
                if (fields2.Caption.Equals(champ.CalculChampReference.Nom, StringComparison.Ordinal))
                {
                    prevNameField= fields2.Caption;
                }

                // Each probed field is released on every pass, whether or not it matched.
                ReleaseComObject<Microsoft.Office.Interop.Excel.PivotField>(ref fields2);
            }
        }

            if (champ.IsRang)
            {
                // IsRangParLeBas selects ascending rank; otherwise the rank is descending.
                field.Calculation = champ.IsRangParLeBas ? Microsoft.Office.Interop.Excel.XlPivotFieldCalculation.xlRankAscending : Microsoft.Office.Interop.Excel.XlPivotFieldCalculation.xlRankDescending;
                field.BaseField = prevNameField;
                field.NumberFormat = champ.Masque;
            }
            else if (champ.IsPourcentage)
            {
                // The percentage calculations set no BaseField, so prevNameField is not used on
                // this path.
                field.Calculation = champ.IsPourcentageLigne ? Microsoft.Office.Interop.Excel.XlPivotFieldCalculation.xlPercentOfParentRow : Microsoft.Office.Interop.Excel.XlPivotFieldCalculation.xlPercentOfParentColumn;
            }
            else if (champ.IsCumul)
            {
                field.Calculation = Microsoft.Office.Interop.Excel.XlPivotFieldCalculation.xlRunningTotal;
                field.BaseField = prevNameField;
                field.NumberFormat = champ.Masque;
            }
            else if (champ.IsDifference)
            {
                field.Calculation = Microsoft.Office.Interop.Excel.XlPivotFieldCalculation.xlDifferenceFrom;
                field.BaseField = prevNameField;
                // BaseItem takes one of two Traduction resource strings, chosen by
                // IsDifVarPrecedent.
                field.BaseItem = champ.IsDifVarPrecedent ? Traduction.rs_PrecedentInteropTcd : Traduction.rs_SuivantInteropTcd;
                field.NumberFormat = champ.Masque;
            }
            else if (champ.IsVariantion)
            {
                field.Calculation = Microsoft.Office.Interop.Excel.XlPivotFieldCalculation.xlPercentDifferenceFrom;
                field.BaseField = prevNameField;
                field.BaseItem = champ.IsDifVarPrecedent ? Traduction.rs_PrecedentInteropTcd : Traduction.rs_SuivantInteropTcd;
                field.NumberFormat = champ.Masque;
            }
        }
        ReleaseComObject<Microsoft.Office.Interop.Excel.PivotField>(ref field);
    }

    /// <summary>
    /// The first element gets offset 1; later ones get one past the current row in row mode, or the
    /// current column otherwise. Example: enLigne true, premier false, ligne 3 gives 4; enLigne
    /// false, colonne 2 gives 3.
    /// </summary>
    private static int ComputeOffset(bool enLigne, bool premier, int ligne, int colonne)
    {
        if (enLigne)
            return premier ? 1 : ligne + 1;

        return premier ? 1 : colonne + 1;
    }

    private static int GetPositionIndex(bool enLigne) => enLigne ? 1 : 2;

    /// <summary>
    /// Only an explicit false puts subtotals at the bottom; both null and true put them at the top.
    /// </summary>
    private static Microsoft.Office.Interop.Excel.XlSubtototalLocationType GetSubtotalLocation(bool? enHaut)
    {
        if (enHaut == false)
            return Microsoft.Office.Interop.Excel.XlSubtototalLocationType.xlAtBottom;

        return Microsoft.Office.Interop.Excel.XlSubtototalLocationType.xlAtTop;
    }

    /// <summary>
    /// Codes 1 to 6 map to sum, average, max, min, count and count numbers; any other code, 0
    /// included, throws.
    /// </summary>
    private static Microsoft.Office.Interop.Excel.XlConsolidationFunction ToConsolidationFunction(int agregation)
    {
        switch (agregation)
        {
            case 1:
                return Microsoft.Office.Interop.Excel.XlConsolidationFunction.xlSum;
            case 2:
                return Microsoft.Office.Interop.Excel.XlConsolidationFunction.xlAverage;
            case 3:
                return Microsoft.Office.Interop.Excel.XlConsolidationFunction.xlMax;
            case 4:
                return Microsoft.Office.Interop.Excel.XlConsolidationFunction.xlMin;
            case 5:
                return Microsoft.Office.Interop.Excel.XlConsolidationFunction.xlCount;
            case 6:
                return Microsoft.Office.Interop.Excel.XlConsolidationFunction.xlCountNums;
            default:
                throw new Exception("Agrégation non gérée");
        }
    }

    /// <summary>
    /// Builds the 12-slot Subtotals array Excel expects, in the order automatic, sum, count,
    /// average, max, min, product, count nums, stdev, stdevp, var, varp. Only slots 0, 1, 3, 4 and
    /// 5 can be set, and codes other than 1 to 4 and 7 are ignored. Code 7 means automatic when it
    /// is the only entry and sum otherwise: [7] gives automatic only, [7,2] gives sum and average.
    /// </summary>
    private static object[] BuildPivotFlags(List<int> sousTotaux)
    {
        var automatique = false;
        var somme = false;
        var moyenne = false;
        var maximum = false;
        var minimum = false;
        foreach (var sousTotal in sousTotaux)
        {
            switch (sousTotal)
            {
                case 1:
                    somme = true;
                    break;
                case 2:
                    moyenne = true;
                    break;
                case 3:
                    maximum = true;
                    break;
                case 4:
                    minimum = true;
                    break;
                case 7:
                    if (sousTotaux.Count > 1)
                        somme = true;
                    else
                        automatique = true;
                    break;
            }
        }

        // Automatic is cleared whenever any explicit function flag is also set.
        if (automatique && (somme || moyenne || maximum || minimum))
            automatique = false;

        return new object[] { automatique, somme, false, moyenne, maximum, minimum, false, false, false, false, false, false };
    }

    /// <summary>
    /// Finds the pivot table by name on the sheet named feuilleOrigine and moves it by setting
    /// Location to the target cell's absolute address; nouvelleCellule is used without a null
    /// check.
    /// </summary>
    public override void DeplacerTcd(string identifiantTcd, IMyRange? nouvelleCellule, string feuilleOrigine)
    {
        var collectionFeuilles = (Microsoft.Office.Interop.Excel._Worksheet)this.workbook.Worksheets[feuilleOrigine];
        collectionFeuilles.PivotTables(Type.Missing).Item(identifiantTcd).Location = nouvelleCellule.AdresseAbsolue;
    }

    /// <summary>
    /// Any exception on a sheet is swallowed, so a failing pivot table stops the refresh of the
    /// rest of that sheet but not of later sheets.
    /// </summary>
    public override void RafraichirTcd()
    {
        foreach (Microsoft.Office.Interop.Excel._Worksheet worksheet in this.GetWorksheets(false))
        {
            try
            {
                foreach (Microsoft.Office.Interop.Excel.PivotTable pivotTable in worksheet.PivotTables(Type.Missing))
                    pivotTable.RefreshTable();
            }
            catch
            {
                // ignored
            }
        }
    }

    /// <summary>
    /// Scans worksheets in order and keeps the last pivot table on each sheet whose name matches
    /// nomTcd, ignoring case under the current culture. It checks that table's SourceData against
    /// zoneSource and, on success, activates the sheet and returns the table's range. Returns null
    /// when no sheet qualifies.
    /// </summary>
    public override IMyRange? TcdExiste(string nomTcd, string zoneSource)
    {
        foreach (Microsoft.Office.Interop.Excel._Worksheet worksheet in this.workbook.Worksheets)
        {
            Microsoft.Office.Interop.Excel.PivotTables pivotTables = worksheet.PivotTables(Type.Missing);
            Microsoft.Office.Interop.Excel.PivotTable pivotTable; pivotTable = null!;
            foreach (Microsoft.Office.Interop.Excel.PivotTable pivotTableItem in pivotTables)
            {
                if (pivotTableItem.Name.Equals(nomTcd, StringComparison.CurrentCultureIgnoreCase))
                    pivotTable = pivotTableItem;
            }

            if (pivotTable != null && pivotTable.SourceData == zoneSource)
            {
                var ws = new ExcelWorksheetWrapper(worksheet);
                if ((object)ws != this.GetFeuilleActive())
                    this.ActiverFeuille(ws);

                // The table is fetched again by name through the sheet's collection before its
                // range is wrapped.
                return WrapPivotTableRange(pivotTables.Item(nomTcd));
            }
        }

        return null;
    }

    /// <summary>
    /// Counts, across all worksheets, the pivot tables whose name starts with prefixe,
    /// case-sensitive ordinal; an empty prefix counts every pivot table.
    /// </summary>
    public override int NombreDeTcd(string prefixe)
    {
        Microsoft.Office.Interop.Excel.Sheets worksheets = this.workbook.Worksheets;
        var num = 0;
        foreach (Microsoft.Office.Interop.Excel.Worksheet worksheet in worksheets)
        {
            foreach (Microsoft.Office.Interop.Excel.PivotTable pivotTable in ((Microsoft.Office.Interop.Excel._Worksheet)worksheet).PivotTables(Type.Missing))
            {
                if (pivotTable.Name.StartsWith(prefixe, StringComparison.Ordinal))
                    ++num;
            }
        }

        return num;
    }

    /// <summary>
    /// Looks the table up on ActiveSheet, which depends on TcdExiste having just activated the
    /// sheet that holds it. The table's range is cleared; no pivot object is deleted.
    /// </summary>
    public override void SupprimerTcd(string identifiantTcd, string zoneSource)
    {
        if (this.TcdExiste(identifiantTcd, zoneSource) != null)
        {
            var collectionFeuilles = (Microsoft.Office.Interop.Excel._Worksheet)workbook.ActiveSheet;
            Microsoft.Office.Interop.Excel.PivotTable range = collectionFeuilles.PivotTables(Type.Missing).Item(identifiantTcd);
            ((ExcelRange)WrapPivotTableRange(range)).GetRange().Clear();
        }
    }

    /// <summary>
    /// TableRange1 is the pivot table's range without its page field area.
    /// </summary>
    private static IMyRange WrapPivotTableRange(Microsoft.Office.Interop.Excel.PivotTable pivotTable)
    {
        return new ExcelRange(pivotTable.TableRange1, null);
    }

    /// <summary>
    /// Deletes the first slicer, across all slicer caches, whose name starts with identifiantTCD
    /// ignoring case, and returns the cell under its top-left corner; null when none match. Only
    /// one slicer is removed per call, and the trouve flag breaks the outer loop too.
    /// </summary>
    public override IMyRange? SupprimerSlicers(string identifiantTCD)
    {
        Microsoft.Office.Interop.Excel.Slicer? slicerParametre = null;
        var trouve = false;
        foreach (Microsoft.Office.Interop.Excel.SlicerCache slicerCache in this.workbook.SlicerCaches)
        {
            foreach (Microsoft.Office.Interop.Excel.Slicer slicer in slicerCache.Slicers)
            {
                if (slicer.Name.StartsWith(identifiantTCD, StringComparison.OrdinalIgnoreCase))
                {
                    slicerParametre = slicer;
                    trouve = true;
                    break;
                }
            }

            if (trouve)
                break;
        }

        if (slicerParametre == null)
            return null;

        // The top-left cell is captured before Delete, because the slicer's shape is gone
        // afterwards.
        var retour = new ExcelRange(slicerParametre.Shape.TopLeftCell, null);
        slicerParametre.Delete();
        ReleaseComObject<Microsoft.Office.Interop.Excel.Slicer>(ref slicerParametre);

        return retour;
    }

    /// <summary>
    /// Copies the range as a screen picture and creates a chart object with the range's position
    /// and size on its sheet. The picture is pasted into the chart, which is then exported to PNG.
    /// Errors inside try come back in the result rather than being thrown, and the chart object is
    /// deleted in finally on both paths. Failures before try, such as CopyPicture, still propagate.
    /// </summary>
    public override RetourAvecErreurDisposable<FichierTemporaire> ExporterLaRange(IMyRange range)
    {
        Microsoft.Office.Interop.Excel.Range rangeXl = ((ExcelRange)range).GetRange();
        rangeXl.CopyPicture(Microsoft.Office.Interop.Excel.XlPictureAppearance.xlScreen, Microsoft.Office.Interop.Excel.XlCopyPictureFormat.xlPicture);
        Microsoft.Office.Interop.Excel.Worksheet sheet = ((ExcelRange)range).GetRange().Worksheet;
        Microsoft.Office.Interop.Excel.ChartObject chartObject = sheet.ChartObjects(Type.Missing).Add(rangeXl.Left, rangeXl.Top, rangeXl.Width, rangeXl.Height);
        try
        {
            chartObject.Activate();
            var chart = (Microsoft.Office.Interop.Excel._Chart)chartObject.Chart;
            chart.Paste();

            return ExportChartToFile(chart);
        }
        catch (Exception erreur)
        {
            return new RetourAvecErreurDisposable<FichierTemporaire>(erreur);
        }
        finally
        {
            chartObject.Delete();
        }
    }
    
    private static RetourAvecErreurDisposable<FichierTemporaire> ExportChartToFile(Microsoft.Office.Interop.Excel._Chart chart)
    {
        // A new GUID name in the temporary folder makes each export file unique. The
        // FichierTemporaire wrapping it is handed to the caller inside the disposable result.
        var nomFichierTemporaire = PathHelper.Combiner(PathHelper.GetDossierTemporaire(), Guid.NewGuid() + ".png");
        chart.Export(nomFichierTemporaire, "png");

        return new RetourAvecErreurDisposable<FichierTemporaire>(new FichierTemporaire(nomFichierTemporaire));
    }

    public override void SetMaximized() => this.excelApplication.WindowState =Microsoft.Office.Interop.Excel.XlWindowState.xlMaximized;

    /// <summary>
    /// Sets the zoom on the application's active window, whichever workbook it shows.
    /// </summary>
    public override void SetZoom(int zoom) => this.excelApplication.ActiveWindow.Zoom = zoom;
}
