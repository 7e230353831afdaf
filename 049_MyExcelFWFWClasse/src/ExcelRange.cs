/*
 * Wraps an Excel interop Range, optionally paired with a chart Shape, behind IMyRange and turns
 * each interface call into interop work on cells, merges, outlines, comments, sizes and colours.
 * Most members act on the wrapped _rg directly, while the navigation members return new ExcelRange
 * wrappers over ranges derived through the OffsetRange and AddressRange helpers. The Parent
 * worksheet wrapper is built on first access and then cached. When a Shape is supplied, comment
 * reads and writes go to the shape's alternative text instead of a cell comment. The finalizer
 * releases the COM reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using MyCore.FW.Data;
using MyException.FW.Processor;
using MyException.FW.Processor.Generator;
using MyExcel.FW.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Diagnostics;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.ObjetTechnique;
using MyTranslation.FW;
using Shape = Microsoft.Office.Interop.Excel.Shape;

internal sealed partial class ExcelRange : IMyRange
{
    #region Membres privés

    /// <summary>
    /// Wrapped COM range; the finalizer sets it to null once it has been released.
    /// </summary>
    private Range _rg;

    /// <summary>
    /// When non-null, this wrapper stands for a standalone chart, and Commentaire and
    /// SupprimerCommentaire use the shape's AlternativeText.
    /// </summary>
    private readonly Shape? _shape;

    /// <summary>
    /// Cache for Parent, filled the first time Parent is read.
    /// </summary>
    private IMyWorksheet _ws;

    private List<IMyRange> _fusion;

    #endregion Membres privés

    #region Constructeurs

    internal ExcelRange(Range rg, Shape? shape = null)
    {
        _rg = rg;
        _shape = shape;
    }

    #endregion Constructeurs

    #region Destructeur

    /// <summary>
    /// Copies the field to a local and nulls the field before the release, so _rg no longer holds
    /// the reference handed by ref to ReleaseComObject.
    /// </summary>
    ~ExcelRange()
    {
        if (_rg != null)
        {
            var rg = _rg;
            _rg = null;
            TableurXL.ReleaseComObject(ref rg);
        }
    }

    #endregion Destructeur

    #region Implementation IMyRange

    public bool IsPourGraphAutonome => _shape != null;

    public IMyWorksheet Parent => _ws ?? (_ws = new ExcelWorksheetWrapper(_rg.Worksheet));

    public object? Valeur => _rg.ValueOrDefault();

    public string Texte => _rg.Text;

    public string AdresseFixe => _rg.AddressFixed();

    public string AdresseAbsolue => _rg.AddressAbsolute();

    public string Adresse => _rg.AddressRange();

    /// <summary>
    /// Alerts are switched off only if they were on, and the finally block restores them even when
    /// Merge throws; displayAlert stays null when alerts were already off, so nothing is restored
    /// then.
    /// </summary>
    public void Merge()
    {
        bool? displayAlert = null;

        try
        {
            if (_rg.Application.DisplayAlerts)
            {
                displayAlert = _rg.Application.DisplayAlerts;
                _rg.Application.DisplayAlerts = false;
            }

            _rg.Merge();
        }
        finally
        {
            if (displayAlert != null)
                _rg.Application.DisplayAlerts = displayAlert.Value;
        }
    }

    /// <summary>
    /// When vertical is true, builds a block of 1 row by taille columns from the range and inserts
    /// those entire columns, shifting right; otherwise builds taille rows by 1 column and inserts
    /// those entire rows, shifting down.
    /// </summary>
    public void Insert(int taille, bool vertical)
    {
        if (vertical)
        {
            var first = _rg.AddressRange(1, taille);

            first.EntireColumn.Insert(XlInsertShiftDirection.xlShiftToRight);
        }
        else
        {
            var first = _rg.AddressRange(taille, 1);

            first.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown);
        }
    }

    /// <summary>
    /// Mirror of Insert: removes taille entire columns (shifting left) or taille entire rows
    /// (shifting up), using the same block sizes.
    /// </summary>
    public void Delete(int taille, bool vertical)
    {
        if (vertical)
        {
            var first = _rg.AddressRange(1, taille);

            first.EntireColumn.Delete(XlDeleteShiftDirection.xlShiftToLeft);
        }
        else
        {
            var first = _rg.AddressRange(taille, 1);

            first.EntireRow.Delete(XlDeleteShiftDirection.xlShiftUp);
        }
    }

    /// <summary>
    /// Arguments are in column-first order, and the loops clamp the target so it never starts
    /// before column 1 or row 1, shrinking the size by the same amount so the far edge stays put;
    /// e.g. Colonne 2, offsetColumn -3, width 5 ends at offset -1, width 3, covering columns 1 to
    /// 3.
    /// </summary>
    public IMyRange CalculOffset(int offsetColumn, int offsetRow, int width, int height)
    {
        while (Colonne + offsetColumn <= 0)
        {
            offsetColumn++;
            width--;
        }

        while (Ligne + offsetRow <= 0)
        {
            offsetRow++;
            height--;
        }

        var rg = _rg
            .OffsetRange(offsetRow, offsetColumn)
            .AddressRange(height, width);

        return new ExcelRange(rg);
    }

    /// <summary>
    /// Any exception from the interop call is swallowed, so the range is simply left as it was.
    /// </summary>
    public void UnMerge()
    {
        try
        {
            _rg.UnMerge();
        }
        catch
        {
        }
    }

    /// <summary>
    /// ShowLevels(0, 1) collapses only column outlines to level 1, since 0 leaves rows untouched,
    /// and ShowLevels(1) then collapses row outlines; both calls act on the whole sheet's outline.
    /// </summary>
    public void FermerDrill()
    {
        var oln = _rg.Worksheet.Outline;

        oln.ShowLevels(0, 1);
        oln.ShowLevels(1);
    }

    public void Drill(bool vertical)
    {
        if (vertical)
            _rg.Rows.Group();
        else
            _rg.Columns.Group();
    }

    /// <summary>
    /// Exceptions are swallowed, so calling this on a range with no outline does nothing.
    /// </summary>
    public void UnDrill()
    {
        try
        {
            _rg.ClearOutline();
        }
        catch
        {
            //Do nothing
        }
    }

    /// <summary>
    /// x is a row offset and y a column offset, each reduced by the merge span minus one; e.g. a
    /// cell merged over 3 rows with x = 5 gives a row offset of 3, while 0 always stays 0. The
    /// result keeps the current row and column counts.
    /// </summary>
    public IMyRange GetRange(int x, int y)
    {
        var tailleX = x == 0
            ? 0
            : x - GetTailleMerge(false) + 1;

        var tailleY = y == 0
            ? 0
            : y - GetTailleMerge(true) + 1;

        return CalculOffset(tailleY, tailleX, GetNbColonne(), GetNbLigne());
    }

    /// <summary>
    /// Swaps the arguments into CalculOffset's column-first order: x is the row offset, y the
    /// column offset.
    /// </summary>
    public IMyRange GetRange(int x, int y, int hauteur, int largeur) => CalculOffset(y, x, largeur, hauteur);

    /// <summary>
    /// Converts zero-based x and y to the 1-based indexes of Range.Item, relative to the range's
    /// top-left cell, with no merge adjustment.
    /// </summary>
    public IMyRange GetRangeWithoutFusion(int x, int y) => new ExcelRange(_rg[x + 1, y + 1]);

    /// <summary>
    /// If the first cell lies in a merged area, returns that area's top-left cell, which is the one
    /// holding the merged value.
    /// </summary>
    public IMyRange GetRangePremiereCellule()
    {
        var first = _rg.AddressRange(1, 1);

        if (!first.MergeCells)
            return new ExcelRange(first);
        return new ExcelRange(first.MergeArea[1, 1]);
    }

    public int Colonne => _rg.Column;

    public int Ligne => _rg.Row;

    public string NomFeuille => _rg.WorksheetName();

    public IEnumerable<List<IMyRange>> GetRanges() => _rg.Ranges();

    public int GetNbLigne() => _rg.Rows.Count;

    public int GetNbColonne() => _rg.Columns.Count;

    public object[,]? GetValeurs(bool fusion, bool alldata, Action<int, int> step)
    {
        // With alldata, the range is first clipped to the sheet's UsedRange and then read again
        // with alldata false; when they do not overlap, an empty 0×0 array is returned.
        if (alldata)
        {
            var intersect = _rg.Worksheet.Application.Intersect(_rg, _rg.Worksheet.UsedRange);

            if (intersect == null)
                return new object[0, 0];

            return new ExcelRange(intersect).GetValeurs(fusion, false, step);
        }

        ChronometreManager.Lancer(this, "Recup Simple");

        object[,]? arr;

        try
        {
            arr = _rg.Value as object[,];
        }
        catch
        {
            arr = _rg.Value2 as object[,];
        }

        // A single-cell range yields a scalar rather than an array, so it is wrapped in a 1×1
        // array.
        if (arr == null)
            return new object[,] { { _rg.Value } };

        ChronometreManager.Arreter(this, "Recup Simple");

        var nbligne = arr.GetLength(0);
        var nbcol = arr.GetLength(1);

        #region Recuperation data

        // Total cell count, passed to step as the denominator; actby is the 1-based position in
        // row-major order, e.g. with 3 columns, cell (2,1) reports 4 of the total.
        var nombranche = nbligne * nbcol;

        for (var dimX = 1; dimX <= nbligne; dimX++)
            for (var dimY = 1; dimY <= nbcol; dimY++)
            {
                if (step != null)
                {
                    var actby = ((dimX - 1) * nbcol) + dimY;

                    step(actby, nombranche);
                }

                // With fusion, an empty cell inside a merged area takes the value of the area's
                // top-left cell, so every cell of a merge reports the merged value; each such cell
                // costs extra interop calls.
                if (fusion && arr[dimX, dimY] == null)
                {
                    Range rrg = _rg[dimX, dimY];

                    if (rrg.MergeCells)
                        arr[dimX, dimY] = rrg.MergeArea[1, 1].Value;
                }
            }

        #endregion Recuperation data

        // The interop array is 1-based, so its contents are copied into a 0-based array of the
        // same shape.
        var reponse = new object[nbligne, nbcol];

        for (var dimX = 0; dimX < nbligne; dimX++)
        {
            for (var dimY = 0; dimY < nbcol; dimY++)
            {
                reponse[dimX, dimY] = arr[dimX + 1, dimY + 1];
            }
        }

        return reponse;
    }

    public int Count()
    {
        return _rg.Count;
    }

    public void Selectionner()
    {
        _rg.Worksheet.Select();
        _rg.Select();
    }

    /// <summary>
    /// For vertical false this returns the merge area's row count, and for true its column count;
    /// an unmerged cell gives 1.
    /// </summary>
    public int GetTailleMerge(bool vertical)
    {
        if (!vertical)
            return _rg.MergeArea.Rows.Count;
        return _rg.MergeArea.Columns.Count;
    }

    public IMyRange Resize(int x, int y) => new ExcelRange(_rg.AddressRange(x, y));

    /// <summary>
    /// Returns true at once if any fusion range's text normalizes to an #N/A marker. Otherwise it
    /// counts non-empty cells with COUNTA and treats the range as empty when that count is zero or
    /// when all of them fall within the overlap with the fusion ranges; e.g. 4 non-empty cells with
    /// 4 of them in the overlap gives true, while 5 against 4 gives false.
    /// </summary>
    public bool IsSansValeur(List<IMyRange>? fusions)
    {
        var app = _rg.Application;
        var wsf = app.WorksheetFunction;

        if (fusions != null && fusions.Any(f => f.Texte.NormalizeMyExcel().NormalizeString() is "#N/A" or "#NA"))
            return true;

        var cnt1 = (int)wsf.CountA(_rg);

        Range? fusionrg = null;

        if (fusions != null && fusions.Count > 0)
        {
            fusionrg = TableurXL.UnionRanges(app, fusions.Select(t => ((ExcelRange)t).GetRange()).ToList());
        }

        // Fusions on a different sheet cannot intersect this range, so only the plain count
        // decides.
        if (fusionrg == null || fusionrg.WorksheetName() != NomFeuille)
            return cnt1 == 0;

        var intersectrg = app.Intersect(fusionrg, _rg);

        if (intersectrg != null)
        {
            var cnt2 = (int)wsf.CountA(intersectrg);

            TableurXL.ReleaseComObject(ref intersectrg);

            return cnt1 <= cnt2;
        }

        return cnt1 == 0;
    }

    /// <summary>
    /// Checks cell by cell: returns None if no cell has any format condition, KO as soon as one
    /// cell-value condition matches its cell, and OK otherwise. Matching is done by building
    /// formula text from invariant-culture strings and having Excel evaluate it; e.g. a value of 12
    /// against a Formula1 of 10 with xlGreater evaluates "12&gt;10".
    /// </summary>
    public EnumEtatCondition HasAlerteActive()
    {
        var app = _rg.Application;

        var haveOne = false;

        var rows = _rg.Rows;
        var columns = _rg.Columns;

        for (var dimX = 1; dimX <= rows.Count; dimX++)
        for (var dimY = 1; dimY <= columns.Count; dimY++)
        {
            var act = _rg.AddressRange(1, 1).OffsetRange(dimX - 1, dimY - 1);

            var targets = act.FormatConditions;

            if (targets.Count == 0)
                continue;

            haveOne = true;

            foreach (object item in targets)
            {
                // Only cell-value conditions are evaluated; all others are skipped.
                if (item is not FormatCondition fc || fc.Type != (int)XlFormatConditionType.xlCellValue)
                    continue;

                var don = false;

                // Formula1 is evaluated before the cell value is checked; cells whose Value2 is
                // not IConvertible, such as empty ones, then skip the condition.
                var ctsf1 = ((IConvertible)app.Evaluate(fc.Formula1)).ToString(CultureInfo.InvariantCulture);

                if (act.Value2 is not IConvertible ctck3)
                    continue;

                var ctsk = ctck3.ToString(CultureInfo.InvariantCulture);

                switch (fc.Operator)
                {
                    case (int)XlFormatConditionOperator.xlBetween:
                        var ctsf2 = ((IConvertible)app.Evaluate(fc.Formula2)).ToString(CultureInfo.InvariantCulture);

                        // Between includes both bounds, while NotBetween below uses strict
                        // comparisons.
                        don = app.Evaluate($"{ctsk}>={ctsf1}") is true
                              && app.Evaluate($"{ctsk}<={ctsf2}") is true;
                        break;

                    case (int)XlFormatConditionOperator.xlNotBetween:
                        var ctsf3 = ((IConvertible)app.Evaluate(fc.Formula2)).ToString(CultureInfo.InvariantCulture);

                        don = app.Evaluate($"{ctsk}<{ctsf1}") is true
                              || app.Evaluate($"{ctsk}>{ctsf3}") is true;
                        break;

                    case (int)XlFormatConditionOperator.xlEqual:
                        don = app.Evaluate($"{ctsk}={ctsf1}") is true;
                        break;

                    case (int)XlFormatConditionOperator.xlNotEqual:
                        don = app.Evaluate($"{ctsk}<>{ctsf1}") is true;
                        break;

                    case (int)XlFormatConditionOperator.xlGreater:
                        don = app.Evaluate($"{ctsk}>{ctsf1}") is true;
                        break;

                    case (int)XlFormatConditionOperator.xlLess:
                        don = app.Evaluate($"{ctsk}<{ctsf1}") is true;
                        break;

                    case (int)XlFormatConditionOperator.xlGreaterEqual:
                        don = app.Evaluate($"{ctsk}>={ctsf1}") is true;
                        break;

                    case (int)XlFormatConditionOperator.xlLessEqual:
                        don = app.Evaluate($"{ctsk}<={ctsf1}") is true;
                        break;

                    // Operators not handled here move on to the next condition.
                    default:
                        continue;
                }

                if (don)
                    return EnumEtatCondition.KO;
            }
        }

        return haveOne ? EnumEtatCondition.OK : EnumEtatCondition.None;
    }

    public string? Commentaire
    {
        get => _shape != null ? _shape.AlternativeText : _rg.Comment?.Text();
        // The setter clears any existing cell comment before AddComment, so the new text replaces
        // it; with a shape, it overwrites the alternative text.
        set
        {
            if (_shape != null)
                _shape.AlternativeText = value;
            else
            {
                if (_rg.Comment != null)
                    _rg.ClearComments();

                _rg.AddComment(value);
            }
        }
    }

    /// <summary>
    /// True for a multi-area selection such as "A1:B2,D4".
    /// </summary>
    public bool IsMultiRange => _rg.Areas.Count > 1;

    public void NettoyerContenu()
    {
        _rg.ClearContents();
    }

    public void SupprimerCommentaire()
    {
        if (_shape != null)
            _shape.AlternativeText = string.Empty;
        else
            _rg.ClearComments();
    }

    /// <summary>
    /// Returns one entry per row (Height) or per column (Width), in order, in the units that Excel
    /// reports.
    /// </summary>
    public List<double> RecupererDimension(bool vertical)
    {
        var reponse = new List<double>();

        if (vertical)
        {
            foreach (var act in _rg.Rows.OfType<Range>())
                reponse.Add((double)act.Height);
        }
        else
        {
            foreach (var act in _rg.Columns.OfType<Range>())
                reponse.Add((double)act.Width);
        }

        return reponse;
    }

    /// <summary>
    /// largeurs holds target sizes in the units of RecupererDimension, one per row or column,
    /// indexed by cnt, so it needs at least that many entries. Each target is scaled by the ratio
    /// of the set unit to the measured unit and capped at 255; e.g. ColumnWidth 10, Width 55 and a
    /// target of 110 give 20.
    /// </summary>
    public void Redimensionner(List<double> largeurs, bool vertical)
    {
        var cnt = 0;

        if (vertical)
        {
            foreach (var act in _rg.Rows.OfType<Range>())
            {
                const double largeur = 255;

                var taillevoulue = largeurs[cnt] * (double)act.RowHeight;

                act.RowHeight = Math.Min(largeur,
                        taillevoulue / (double)act.Height);

                cnt++;
            }
            
            return;
        }

        foreach (var act in _rg.Columns.OfType<Range>())
        {
            const double largeur = 255;

            var taillevoulue = largeurs[cnt] * (double)act.ColumnWidth;

            act.ColumnWidth = Math.Min(largeur,
                    taillevoulue / (double)act.Width);

            cnt++;
        }
    }

    /// <summary>
    /// Delegates to the helper, which decides from the address text alone.
    /// </summary>
    public Tuple<bool, bool> IsRangeInfini() => TableurHelper.IsRangeInfini(Adresse);

    public void Dimensionner(double largeur)
    {
        _rg.ColumnWidth = largeur;
    }

    /// <summary>
    /// Interior.Color takes an OLE colour value, which ToOle produces from the RGB components;
    /// FromArgb throws if any component is outside 0–255.
    /// </summary>
    public void Coloriser(int coulR, int coulG, int coulB)
    {
        _rg.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(coulR, coulG, coulB));
    }

    #endregion Implementation IMyRange
}
