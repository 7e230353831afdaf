/*
 * Implements the Excel Interop side of a spreadsheet abstraction. It formats cells, sets list
 * validation, names and clears report zones, and combines ranges through Application.Union. It
 * also creates and lists worksheets, saves or exports the workbook, finds chart shapes by name and
 * shuts Excel down. The IMyRange and IMyWorksheet arguments are cast back to ExcelRange and
 * ExcelWorksheetWrapper to reach the Interop objects, so callers must pass objects built by this
 * Excel implementation. Most members share the workbook and excelApplication fields. Fermer closes
 * the workbook and quits Excel, so it belongs at the end of a session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Excel;

using MyCore.FW.Classe;

using MyException.FW.Helper;

using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Win;

using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;

using System.Drawing;

using Application = Microsoft.Office.Interop.Excel.Application;
using Font = Microsoft.Office.Interop.Excel.Font;
using Point = System.Drawing.Point;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace MyExcel.FW.FW.Classe;

/// <summary>
/// Classe des methodes écrites avec les références de Excel Interop
/// </summary>
public sealed partial class TableurXL : TableurBase
{
    /// <summary>
    /// Sets only the properties that have a value, so a null setting leaves the cell's current
    /// state alone. The cell is reached through dynamic, so any COM object that exposes Interior
    /// and Font works here.
    /// </summary>
    private static void ApplyCellFormat(object cell, IReadOnlyFormat readerFormat)
    {
        Interior iirn = ((dynamic)cell).Interior;
        Font iii = ((dynamic)cell).Font;
        if (readerFormat.BackColor.HasValue)
        {
            // Transparent is not converted through ToOle; it becomes no fill, with no pattern and
            // no color index.
            if (readerFormat.BackColor == Color.Transparent)
            {
                iirn.Pattern = XlPattern.xlPatternNone;
                iirn.ColorIndex = XlColorIndex.xlColorIndexNone;
            }
            else
            {
                iirn.Pattern = XlPattern.xlPatternSolid;
                // ToOle packs the color as red | green << 8 | blue << 16, so RGB(255, 0, 0)
                // becomes 255.
                iirn.Color = ColorTranslator.ToOle(readerFormat.BackColor.Value);
            }
        }      
        
        if (readerFormat.IsGras.HasValue)
        {
            iii.Bold = readerFormat.IsGras;
        }
        if (readerFormat.IsItalic.HasValue)
        {
            iii.Italic = readerFormat.IsItalic;
        }
        if (readerFormat.IsSouligne.HasValue)
        {
            // A bool maps onto Excel's underline enum: true gives a single underline and false
            // gives none.
            iii.Underline = readerFormat.IsSouligne.Value ? XlUnderlineStyle.xlUnderlineStyleSingle : XlUnderlineStyle.xlUnderlineStyleNone;
        }
        if (readerFormat.IsBarre.HasValue)
        {
            iii.Strikethrough = readerFormat.IsBarre;
        }

        if (readerFormat.ForeColor.HasValue)
        {
            // The equality uses System.Drawing.Color, which also compares the known-color name.
            // Color.Black gets the automatic font color, while Color.FromArgb(0, 0, 0) takes the
            // else branch and is written as explicit OLE color 0.
            if (readerFormat.ForeColor == Color.Black)
            {
                iii.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            }
            else
            {
                iii.Color = ColorTranslator.ToOle(readerFormat.ForeColor.Value);
            }
        }
    }

    /// <summary>
    /// Replaces any existing rule on range with a stop-style list validation whose source is
    /// formula1, then copies the titles and messages from validation.
    /// </summary>
    private static void ApplyZoneValidation(Range range, IReadOnlyZoneValidation validation, string formula1)
    {
        // Deleting first means Add always starts from a range with no validation rules.
        range.Validation.Delete();
        range.Validation.Add(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, formula1, Type.Missing);

        var v = range.Validation;
        v.ErrorTitle = validation.TitreMessageErreur;
        v.ErrorMessage = validation.MessageErreur;
        v.InputTitle = validation.TitreMessageSaisie;
        v.InputMessage = validation.MessageSaisie;
        // Blank cells pass validation; the dropdown, the input prompt and the error alert are all
        // switched on.
        v.IgnoreBlank = true;
        v.InCellDropdown = true;
        v.ShowInput = true;
        v.ShowError = true;
    }

    /// <summary>
    /// Any exception raised while setting the format string is swallowed, so a format Excel rejects
    /// does not stop the caller.
    /// </summary>
    private static void SetNumberFormat(Range range, string format)
    {
        try
        {
            range.NumberFormat = format;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Names a workbook zone over the range. Because &amp; binds tighter than ||, the size is
    /// recalculated when isHorodate is true, or when both !hasZoneNomChamp and
    /// isAfficheLibelleListing hold.
    /// </summary>
    public override void AffecterZone(IMyRange range, string nomZone, bool hasZoneNomChamp, bool isHorodate, bool isAfficheLibelleListing)
    {
        ExcelRange myRange = (ExcelRange)range;
        Range rangeObject = myRange.GetRange();
        if (isHorodate || !hasZoneNomChamp & isAfficheLibelleListing)
        {
            int oH;
            // Example: a 5x10 range with isHorodate true, hasZoneNomChamp false and
            // isAfficheLibelleListing true gives w=5, h=8, oH=1.
            int w = rangeObject.Columns.Count, h = rangeObject.Rows.Count; oH = 0;
            if (isHorodate)
            {
                // The timestamp row is dropped by shrinking the height only, with no offset.
                h--;
            }

            if (!hasZoneNomChamp & isAfficheLibelleListing)
            {
                // The label row is dropped by shrinking the height and moving the start one row
                // down.
                oH = 1;
                h--;
            }

            // The zone keeps its column offset of 0 and starts oH rows below the original range.
            myRange = (ExcelRange)GetRange(myRange, w, h, 0, oH);
        }

        // Only the name and its RefersTo range are given; the other optional Names.Add arguments
        // are left as Type.Missing.
        workbook.Names.Add(nomZone, myRange.GetRange(), Type.Missing,
            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
    }

    protected override bool IsExcel2013OuSuperieur()
    {
        // The version text is parsed with the invariant culture, so "15.0" or "16.0" returns true
        // and unparsable text returns false.
        if (double.TryParse(excelApplication.Version, NumberStyles.Any, CultureInfo.InvariantCulture, out var version))
        {
            return version >= 15;
        }

        return false;
    }

    public override double GetVersionTableur()
    {
        // Returns 0 when the version text cannot be parsed.
        if (double.TryParse(excelApplication.Version, NumberStyles.Any, CultureInfo.InvariantCulture, out var version))
        {
            return version;
        }

        return 0;
    }

    public override string GetLibelleTableur()
    {
        return "Excel";
    }

    /// <summary>
    /// Retourne la plage formée depuis une liste de noms de plages
    /// </summary>
    private Range ResolveRanges(IMyWorksheet sheet, IReadOnlyList<string> rangeNames)
    {
        // Names are joined with the range separator into groups of at most twelve, and each group
        // is resolved with one Range[] call. For example, 30 names give (30+11)/12 = 3 groups of
        // 12, 12 and 6.
        var xlSheet = ((ExcelWorksheetWrapper)sheet).GetExcelWorksheet();

        try
        {
            // This is integer ceiling division. An empty list gives 0 groups, so UnionRanges
            // receives an empty array and returns null.
            var numberIteration = (rangeNames.Count  + 12 - 1) / 12;

            var ranges = new Range?[numberIteration];

            string separator = GetSeparatorRange();
            for (int i = 0; i < numberIteration; i++)
            {
                var number = Math.Min(12, rangeNames.Count - i * 12);
                if (number > 0)
                {
                    var name = rangeNames[i * 12];
                    for (int j = 1; j < number; j++)
                    {
                        name += separator + rangeNames[i * 12 + j];
                    }

                    ranges[i] = xlSheet.Range[name];
                }
            }

            // A single group needs no union.
            if (ranges.Length == 1)
            {
                return ranges[0]!;
            }

            return UnionRanges(excelApplication, ranges!)!;
        }
        catch
        {
            // If any combined address fails, each name is resolved on its own and all of them are
            // unioned. A name that cannot be resolved even alone then throws to the caller.
            var ranges = new List<Range>(rangeNames.Count);
            foreach (string nomPlage in rangeNames)
            {
                ranges.Add(xlSheet.Range[nomPlage]);
            }

            if (ranges.Count == 1)
            {
                return ranges[0]!;
            }

            return UnionRanges(excelApplication, ranges)!;
        }
    }

    /// <summary>
    /// A single range is returned as is, an empty list gives null, and lists of up to twelve go to
    /// a single Application.Union call.
    /// </summary>
    internal static Range? UnionRanges(Application application, IReadOnlyList<Range?> ranges)
    {
        if (ranges.Count == 1)
        {
            return ranges[0];
        }
        if (ranges.Count == 0)
        {
            return null;
        }

        if (ranges.Count <= 12)
        {
            // Slots past the last range are filled with Type.Missing so Union sees them as omitted
            // arguments.
            var r12 = new object[12];

            for (var i = 0; i < r12.Length; i++)
            {
                if (i < ranges.Count)
                {
                    r12[i] = ranges[i]!;
                }
                else
                {
                    r12[i] = Type.Missing;
                }
            }

            // Union declares its first two parameters as Range and the rest as object. Only r12[0]
            // and r12[1] are cast, and with two to twelve entries both always hold real ranges.
            return application.Union((Range)r12[0], (Range)r12[1], r12[2], r12[3], r12[4], r12[5],
                r12[6], r12[7], r12[8], r12[9], r12[10], r12[11],
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        var subRanges = new List<Range>();

        // Each page is unioned recursively, then the partial results are unioned again. A long
        // list shrinks level by level until one call covers it.
        foreach (var page in ranges.AsEnumerablePage(12))
        {
            subRanges.Add(UnionRanges(application, page.Elements)!);
        }

        return UnionRanges(application,subRanges);
    }

    protected override void ViderFormat(IMyRange range)
    {
        var rge = ((ExcelRange)range).GetRange();
        // Removes formatting only; values and formulas stay.
        rge.ClearFormats();
    }

    public override IMyRange GetRange(IMyRange range, int largeur, int hauteur, int offsetLargeur, int offsetHauteur)
    {
        // The arguments go to CalculOffset with the offsets first and the size second. The result
        // is cast, so a non-Excel range fails with InvalidCastException.
        return (ExcelRange)range.CalculOffset(offsetLargeur, offsetHauteur, largeur, hauteur);
    }

    public override Point GetPointCentralDuTableur()
    {
        var centerX = excelApplication.Left + excelApplication.Width / 2D;
        var centerY = excelApplication.Top + excelApplication.Height / 2D;

        // Excel reports position and size in points, and 96/72 turns them into pixels at 96 DPI.
        // For example, Left 0 and Width 1440 give a centre of 720 pt, which is 960 px.
        var x = centerX * 96 / 72;
        var y = centerY * 96 / 72;

        return new Point((int)x, (int)y);
    }

    protected override void Autofit(IMyRange range)
    {
        var rg = (ExcelRange)range;
        var rge = rg.GetRange();
        // The whole columns are autofitted, so cells outside the range in those columns also
        // affect the width.
        rge.EntireColumn.AutoFit();
    }

    /// <summary>
    /// Lazily walks the sheets of the application. Every sheet is processed when nomfeuille is
    /// empty; otherwise only sheets whose name differs from nomfeuille are processed.
    /// </summary>
    protected override IEnumerable<Tuple<IMyRange, string>> InterneEnumererCommentaires(string? nomfeuille = null, Func<string, bool>? comparateurFunc = null)
    {
        foreach (Worksheet sheet in excelApplication.Sheets)
        {
            if (string.IsNullOrEmpty(nomfeuille) || sheet.Name != nomfeuille)
            {
                var commentaires = sheet.Comments;
                foreach (Comment commentaire in commentaires)
                {
                    // Each non-empty comment text that passes comparateurFunc is yielded, or every
                    // one when comparateurFunc is null.
                    var c = commentaire.Text(Type.Missing, Type.Missing, Type.Missing);
                    if (!string.IsNullOrEmpty(c) && (comparateurFunc == null || comparateurFunc(c)))
                    {
                        // Range["A1"] on a Range is relative, so this is the top-left cell of the
                        // range that holds the comment.
                        yield return new Tuple<IMyRange, string>(new ExcelRange(((Range)commentaire.Parent).Range["A1"], null), c);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the area of a previous report and returns its sparkline settings, or null. A range
    /// flagged for a standalone chart, or a report with zero rows or columns, is left untouched.
    /// </summary>
    public override IProprieteSparkline? NettoyageRangeTableau(IMyRange range, IReportDeTableur report, bool isViderFormat, bool isUnMerge, bool hasReportTitre, bool hasDrill)
    {
        if (range.IsPourGraphAutonome)
        {
            return null;
        }

        SparklineProperties? sparkLoc = null;
        if (report.NombreLigne > 0 && report.NombreColonne > 0)
        {
            var rg = (ExcelRange)range;
            var rge = rg.GetRange();

            // The report area has NombreColonne x NombreLigne cells and is shifted from range by
            // the negated DecalageColonne and DecalageLigne.
            ExcelRange reportPlgXl = (ExcelRange)GetRange(range, report.NombreColonne, report.NombreLigne, -report.DecalageColonne, -report.DecalageLigne);
            var xlreportplg = reportPlgXl.GetRange();

            Range rangeASupprimer;
            if (hasReportTitre)
            {
                // The title row sits DecalageTitre rows further up and is one row tall and
                // NombreColonne wide; it is unioned with the report area so both are cleared
                // together.
                var xlreporttitreplg = rge.OffsetRange(-report.DecalageLigne - report.DecalageTitre, -report.DecalageColonne)
                                          .AddressRange(1, report.NombreColonne);
                rangeASupprimer = UnionRanges(excelApplication, new List<Range> { xlreportplg, xlreporttitreplg })!;
            }
            else
            {
                rangeASupprimer = xlreportplg;
            }

            if (IsSupportSparklines && xlreportplg.SparklineGroups.Count > 0) // avec les sparklines il y en a toujours une seule dans le tableau
            {
                // COM collections are 1-based, so index 1 is the first sparkline group. It is
                // captured before ViderRange clears the area.
                sparkLoc = new SparklineProperties(xlreportplg.SparklineGroups[1]);
            }

            ViderRange(new ExcelRange(rangeASupprimer, null), isViderFormat, isUnMerge, hasDrill);

            if (isViderFormat)
            {
                // With isViderFormat the whole area is cleared, contents and formats; otherwise
                // only the comment on the anchor range is removed.
                rangeASupprimer.Clear();
            }
            else
            {
                rge.Comment?.Delete();
            }

            if (!string.IsNullOrEmpty(report.NomZone))
            {
                try
                {
                    // Names.Item throws when the name is missing; the empty catch ignores that and
                    // cleanup goes on.
                    workbook.Names.Item(report.NomZone, Type.Missing, Type.Missing)?.Delete();
                }
                catch
                {
                }
            }

            // Each non-empty listing zone name is deleted the same way, one at a time, so a
            // missing name does not stop the rest.
            foreach (var name in report.NomsZonesListing)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    try
                    {
                        workbook.Names.Item(name, Type.Missing, Type.Missing)?.Delete();
                    }
                    catch
                    {
                    }
                }
            }

            // Conditional formats and validation are removed only from the anchor range, not from
            // the whole report area.
            rge.FormatConditions?.Delete();
            rge.Validation.Delete();
        }
        return sparkLoc;
    }

    public override void Calculate()
    {
        excelApplication.Calculate();
    }

    public override bool IsFeuilleExiste(string feuille)
    {
        return workbook.Worksheets.Cast<Worksheet>().Any(p => p.Name == feuille);
    }

    public override string CreerFeuille(string feuille, string feuilleprecedente)
    {
        Worksheet sheetTableur;

        // With no Before or After argument, Excel inserts the new sheet before the active sheet.
        if (string.IsNullOrEmpty(feuilleprecedente))
        {
            sheetTableur = workbook.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }
        else
        {
            object feuilleprec = (_Worksheet)workbook.Worksheets[feuilleprecedente];
            // Passing the previous sheet as After places the new sheet directly behind it.
            sheetTableur = workbook.Worksheets.Add(Type.Missing, feuilleprec, Type.Missing, Type.Missing);
        }

        if (!string.IsNullOrEmpty(feuille))
        {
            sheetTableur.Name = feuille;
        }

        // Returns the name Excel actually holds, which is its default name when feuille is empty.
        return sheetTableur.Name;
    }

    public override void SetFocus()
    {
        excelApplication.Visible = true;
        excelApplication.Application.ActiveWindow.Activate();
    }

    /// <summary>
    /// Each step has its own empty catch, so a failed Close still lets Quit run.
    /// </summary>
    public override void Fermer(bool isSauvegarder)
    {
        ConsoleHelper.WriteLine("MyTableur.FW.FW.Classe - Fermer excel avec isSauvegarder=" + isSauvegarder);
        try
        {
            if (workbook != null)
            {
                try
                {
                    // SaveChanges follows isSauvegarder. The loop then releases the runtime
                    // callable wrapper until its reference count reaches zero.
                    workbook.Close(isSauvegarder, Type.Missing, Type.Missing);
                    
                    while (Marshal.ReleaseComObject(workbook) != 0) { };
                }
                catch
                {

                }
            }

            if (excelApplication != null)
            {
                try
                {
                    // The application is released the same way after Quit.
                    excelApplication.Quit();

                    while (Marshal.ReleaseComObject(excelApplication) != 0) { };
                }
                catch
                {

                }
            }
        }
        catch (Exception e)
        {
            ConsoleHelper.WriteLine("MyTableur.FW.FW.Classe - Erreur pendant la destruction du tableur : " + ExceptionHelper.GetMessage(e, true));
        }
        
        ReleaseComObject(ref excelApplication);
        ConsoleHelper.WriteLine("MyTableur.FW.FW.Classe - Quitter excel");
    }

    public override string NomClasseur => workbook.Name;
    public override string CheminClasseur => workbook.FullName;

    public override IEnumerable<string> CheminsClasseurs
    {
        get
        {
            // Yields exactly one path, that of the single workbook.
            yield return workbook.FullName;
        }
    }

    /// <summary>
    /// Normal takes its file format from the destination path, WebPage saves HTML, Pdf exports and
    /// Texte saves CSV. An unknown format throws InterneException, which the catch logs and
    /// rethrows.
    /// </summary>
    public override void EnregistrerSous(string cheminDestination, EnumFormat format, OptionsCSV options)
    {
        ConsoleHelper.WriteLine("MyTableur.FW.FW.Classe - Enregistrer sous : " + cheminDestination + " / setting format=" + format.ToString());
        try
        {
            switch (format)
            {
                case EnumFormat.Normal:

                    // The last SaveAs argument, Local set to true, saves using Excel's language
                    // settings, which for CSV means the regional list separator. Read-only
                    // recommendation and backup are both off.
                    workbook.SaveAs(cheminDestination, ChartTypeMapper.GetXlFileFormat(cheminDestination), Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, true);
                    break;

                case EnumFormat.WebPage:

                    workbook.SaveAs(cheminDestination, XlFileFormat.xlHtml, Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, true);
                    break;

                case EnumFormat.Pdf:

                    // The PDF includes document properties, honours print areas and is not opened
                    // after publishing.
                    workbook.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, cheminDestination, XlFixedFormatQuality.xlQualityStandard,
                    true, false, Type.Missing, Type.Missing, false, Type.Missing);
                    break;

                case EnumFormat.Texte:

                    workbook.SaveAs(cheminDestination, XlFileFormat.xlCSV, Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, true);
                    break;

                default:
                    throw new InterneException("Enregistrement unconnu : " + format.ToString());
            }
        }
        catch (Exception e)
        {
            ConsoleHelper.WriteLine("MyTableur.FW.FW.Classe - Erreur pendant l'affectation du classeur : " + ExceptionHelper.GetMessage(e, true));
            throw;
        }

        ConsoleHelper.WriteLine("MyTableur.FW.FW.Classe - Fin de enregistrersous");
    }

    public override void EnregistrerCopieSous(string cheminDestination)
    {
        // Writes a copy to cheminDestination while the open workbook keeps its current path.
        workbook.SaveCopyAs(cheminDestination);
    }

    public override void Enregistrer()
    {
        workbook.Save();
    }

    /// <summary>
    /// Finds the COM add-in by its key and calls RefreshOutilsOutlook through late binding. Any
    /// failure, such as a missing add-in or method, is ignored.
    /// </summary>
    public override void MettreAJourIconeBarreOutil()
    {
        try
        {
            var comAddIns = excelApplication.COMAddIns;
            object key = MyFile.Base.FichierResourceFramework.MODULE_PW_CSHARP_ACCES_WORD;
            var com = comAddIns?.Item(ref key);
            object? addin = com?.Object;
            if (addin != null)
            {
                ((dynamic)addin).RefreshOutilsOutlook();
            }

            // The three COM references are released on the success path.
            ReleaseComObject(ref addin);
            ReleaseComObject(ref com);
            ReleaseComObject(ref comAddIns);
        }
        catch (Exception)
        { }
    }

    /// <summary>
    /// Uses the same add-in lookup as MettreAJourIconeBarreOutil but calls EndUsingOfficeApp.
    /// Errors are ignored.
    /// </summary>
    public override void LibererTableurApresAction()
    {
        try
        {
            var comAddIns = excelApplication.COMAddIns;
            object key = MyFile.Base.FichierResourceFramework.MODULE_PW_CSHARP_ACCES_WORD;
            var com = comAddIns?.Item(ref key);
            object? addin = com?.Object;
            if (addin != null)
            {
                ((dynamic)addin).EndUsingOfficeApp();
            }

            ReleaseComObject(ref addin);
            ReleaseComObject(ref com);
            ReleaseComObject(ref comAddIns);
        }
        catch
        {
        }
    }

    public override List<string> GetFeuilles(bool inclureFeuilleCached, bool inclureFeuillesVides)
    {
        var r = new List<string>();
        foreach (Worksheet sheet in workbook.Worksheets)
        {
            // Hidden and very hidden sheets are kept only when inclureFeuilleCached is true.
            if (inclureFeuilleCached || sheet.Visible == XlSheetVisibility.xlSheetVisible)
            {
                // A sheet is treated as non-empty when UsedRange spans several cells or its single cell holds a value.
                if (inclureFeuillesVides || sheet.UsedRange.Cells.Count > 1 || sheet.UsedRange.Value2 is not null)
                {
                    r.Add(sheet.Name);
                }
            }
        }

        return r;
    }

    public override void RestaurerTableurSiMinimized()
    {
        // Hwnd is the handle of Excel's main window.
        var hwndCible = new IntPtr(excelApplication.Hwnd);

        // The window is restored only when minimized, so a maximized window keeps its state.
        if (excelApplication.WindowState == XlWindowState.xlMinimized)
        {
            MethodesNatives.ShowWindow(hwndCible, MethodesNatives.EnumSwCommand.SwRestore);
        }
    }

    public override void AfficherTableur()
    {
        var hwndCible = new IntPtr(excelApplication.Hwnd);

        // The window is brought to the foreground first, then restored if minimized, then given
        // keyboard focus.
        MethodesNatives.SetForegroundWindow(hwndCible); // donne le focus a l’utilisateurr

        RestaurerTableurSiMinimized();

        MethodesNatives.SetFocus(new HandleRef(null, hwndCible));
    }

    /// <summary>
    /// Retourne le graphique nommé "identifiant"
    /// </summary>
    public override IMyGraphe? GetGraphique(string identifiant, IMyRange rangeReport)
    {
        // Returns a wrapper around the first matching shape, or null when none is found.
        var graph = FindShape(identifiant, rangeReport);

        if (graph != null)
        {
            return new ExcelShapeWrapper(graph);
        }

        return null;
    }

    /// <summary>
    /// Lazily yields every shape in every worksheet of the application whose name matches exactly,
    /// case included.
    /// </summary>
    public override IEnumerable<IMyGraphe> GetGraphiques(string identifiant)
    {
        foreach (Worksheet sheet in excelApplication.Worksheets)
        {
            foreach (Shape shp in sheet.Shapes)
            {
                if (shp.Name == identifiant)
                {
                    var graph = new ExcelShapeWrapper(shp);
                    yield return graph;
                }
            }
        }
    }

    /// <summary>
    /// Searches the report's own sheet first, then every other worksheet of the workbook, and
    /// returns the first match. An empty name returns null.
    /// </summary>
    private Shape? FindShape(string name, IMyRange? rangeReport)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        var nomFeuille = rangeReport?.NomFeuille;
        if (!string.IsNullOrEmpty(nomFeuille))
        {
            var mySheet = GetFeuille(nomFeuille);
            var sheet = ((ExcelWorksheetWrapper)mySheet).GetExcelWorksheet();
            if (sheet != null)
            {
                var shp = FindShapeInSheet(name, sheet, rangeReport);
                if (shp != null)
                {
                    return shp;
                }
            }
        }

        // When nomFeuille is null, every sheet name differs from it, so all worksheets are
        // searched.
        foreach (Worksheet sheet in workbook.Sheets.OfType<Worksheet>())
        {
            if (sheet.Name != nomFeuille)
            {
                var shp = FindShapeInSheet(name, sheet, rangeReport);
                if (shp != null)
                {
                    return shp;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Names are compared ignoring case. Without rangeReport, or for a waterfall chart, the first
    /// shape with that name wins; otherwise the range the shape covers must intersect rangeReport.
    /// </summary>
    private Shape? FindShapeInSheet(string name, _Worksheet sheet, IMyRange? rangeReport)
    {
        var shpList = sheet.Shapes;
        if (shpList.Count == 0)
        {
            return null;
        }

        foreach (Shape shape in shpList)
        {
            try
            {
                if (!string.Equals(shape.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Chart is read only when rangeReport is set. Any exception from a shape, such as
                // reading Chart, sends the loop on to the next shape.
                if (rangeReport == null || shape.Chart.ChartType == XlChartType.xlWaterfall)
                {
                    return shape;
                }

                var shapeRangeIntersecte = GetShapeRange(shape);
                // A shape with no covered range cannot be matched by position and is skipped.
                if (shapeRangeIntersecte == null)
                {
                    continue;
                }

                if (IsIntersecte(rangeReport, shapeRangeIntersecte, false, true))
                {
                    return shape;
                }
            }
            catch
            {
            }
        }

        return null;
    }
}
