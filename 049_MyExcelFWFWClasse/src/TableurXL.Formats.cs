/*
 * Uses Excel Interop to write a block of cell values, number formats (masks), sparklines, copied
 * formats and cell styling onto a worksheet, driven by a tableau of cells and an anchor range.
 * AffecterValeurs writes the whole block in one assignment, then falls back to row-by-row and then
 * cell-by-cell writes when a larger write throws. FormaterRange sorts the target cell identifiers
 * into four groups by their pair of border flags. Each non-empty group is resolved to one Range,
 * then given alignment, font and fill by ApplyCellFormat and borders by ApplyBorders, which calls
 * ApplyBorderEdge for each edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace MyExcel.FW.FW.Classe;

public sealed partial class TableurXL : TableurBase
{
    #region Methods

    /// <summary>
    /// Finds the anchor's column and row numbers from its address and groups the tableau's masks by
    /// equal string value. Each group key is used as the number format for the ranges that
    /// ResolveRanges builds on the anchor's sheet from the group's list.
    /// </summary>
    protected override void AffecterMasque(IMyRange cellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule)
    {
        var adresse = cellule.Adresse;
        var numeroColonne = TableurHelper.GetNumeroColonne(TableurHelper.GetLettreColonne(adresse));
        var numeroLigne = TableurHelper.GetNumeroLigne(adresse);
        var valeurs = TableurHelper.GrouperDansTableau(tableauDeCellule.GetMasques(), numeroColonne, numeroLigne, EqualityComparer<string>.Default, true);

        var worksheet = cellule.Parent;

        foreach (var kvp in valeurs)
        {
            // Groups with an empty list are skipped, so ResolveRanges is never called with nothing
            // to resolve here.
            if (kvp.Value.Any())
            {
                SetNumberFormat(ResolveRanges(worksheet, kvp.Value), kvp.Key);
            }
        }
    }

    /// <summary>
    /// Writes a Largeur by Hauteur block whose top-left corner is the given cell, after applying
    /// validation and unhiding rows.
    /// </summary>
    protected override void AffecterValeurs(ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule, IMyRange cellule)
    {
        var largeurTableau = tableauDeCellule.Largeur;
        var hauteurTableau = tableauDeCellule.Hauteur;

        var rangeCellule = GroupSites.GetRange(((ExcelRange)cellule).GetRange(), largeurTableau, hauteurTableau);

        // Only the top-left element's validation zone is checked, and it is applied to that single
        // top-left cell, not to the whole block.
        if (tableauDeCellule[0, 0].ReadOnlyZoneValidation != null)
        {
            ApplyZoneValidation(GroupSites.GetRange(rangeCellule, 1, 1), tableauDeCellule[0, 0].ReadOnlyZoneValidation!, $"{tableauDeCellule[0, 0].ValeursZoneValidation}");
        }

        Range? collonesVisiblesSurMaListe = null;

        try
        {
            // S'il y a moins qu'une cellule de visible
            // alors xlCellTypeVisible renvoie une erreur
            collonesVisiblesSurMaListe = rangeCellule.SpecialCells(XlCellType.xlCellTypeVisible);
        }
        catch (COMException)
        {
        }

        // If SpecialCells threw, the visible range is null, so the comparison of a null count with
        // the block's row count is true and all rows are unhidden. A lower visible count does the
        // same, so values are written into visible rows only.
        if (collonesVisiblesSurMaListe?.Rows.Count != rangeCellule.Rows.Count)
        {
            foreach (Range ligne in rangeCellule.Rows)
            {
                ligne.Hidden = false;
            }
        }

        // The whole block is first assigned in one Value2 call. If that throws, each row is
        // written separately, and any row that fails is written one cell at a time. Failures of
        // single cells are swallowed, so one bad value never stops the rest of the block.
        try
        {
            var valeur = tableauDeCellule.GetValeurs();
            rangeCellule.Value2 = valeur;
            ReleaseComObject(ref rangeCellule);
        }
        catch
        {
            var rangeWorksheet = ((ExcelRange)cellule).GetRange();
            for (var x = 0; x < hauteurTableau; x++)
            {
                try
                {
                    // The row offset is x, and the range is Largeur columns wide and one row high.
                    // For example, x = 2 targets the third row of the block.
                    var rangeLigne = GroupSites.GetRange(GroupSites.GetOffset(rangeWorksheet, 0, x), largeurTableau, 1);
                    var valeurs = tableauDeCellule.GetValeursColonne(x);
                    rangeLigne.Value2 = valeurs;
                    ReleaseComObject(ref rangeLigne);
                }
                catch
                {
                    for (var y = 0; y < largeurTableau; y++)
                    {
                        try
                        {
                            var rangeCelluleAAffecter = GroupSites.GetOffset(rangeWorksheet, y, x);

                            // Here the indexer takes the column index y first and the row index x
                            // second, the same order GetOffset uses just above.
                            var valeurAAffecter = tableauDeCellule[y, x].Valeur;

                            // A TimeSpan is written as its string form, for example 1 h 30 min
                            // becomes "01:30:00", and is not passed to Value2 as is.
                            if (valeurAAffecter is TimeSpan valeurence)
                            {
                                valeurAAffecter = valeurence.ToString();
                            }

                            rangeCelluleAAffecter.Value2 = valeurAAffecter;
                            ReleaseComObject(ref rangeCelluleAAffecter);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans the tableau row by row, with the indexer taking [column, row]. The scan stops once
    /// both a vertical sparkline block (NbSparklineColonne) and a horizontal one (NbSparklineLigne)
    /// have been seen, or when the tableau ends. Each element that asks for a sparkline adds one
    /// SparklineGroup at its offset from the anchor.
    /// </summary>
    protected override void GererSparkline(IMyRange currentCellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule, IProprieteSparkline? sparklineProperties)
    {
        var largeurTableau = tableauDeCellule.Largeur;
        var hauteurTableau = tableauDeCellule.Hauteur;
        var celluleCible = currentCellule.Adresse;

        var colonne = TableurHelper.GetNumeroColonne(TableurHelper.GetLettreColonne(celluleCible));
        var ligne = TableurHelper.GetNumeroLigne(celluleCible);

        var colonneTrouvee = false;
        var ligneTrouvee = false;

        for (var y = 0; y < hauteurTableau && (!colonneTrouvee || !ligneTrouvee); y++)
        {
            for (var x = 0; x < largeurTableau && (!colonneTrouvee || !ligneTrouvee); x++)
            {
                var celluleCourante = tableauDeCellule[x, y];

                // Null elements are skipped and never count toward either stop flag.
                if (celluleCourante == null)
                {
                    continue;
                }

                var cellule1 = string.Empty;
                var cellule2 = string.Empty;
                var celluleDep1 = string.Empty;
                var celluleDep2 = string.Empty;
                var creer = false;

                // Vertical case: the sparklines occupy NbSparklineColonne rows in one column, and
                // the data starts NbValeursSparklineASauter columns to the right. Example: anchor
                // column 2, row 5, x = y = 0, 3 sparklines, skip 1, 4 values gives sparkline cells
                // column 2 rows 5 to 7, and data from column 3 row 5 to column 7 row 7.
                if (celluleCourante.NbSparklineColonne > 0)
                {
                    cellule1 = $"{TableurHelper.GetLettreDuNumero(colonne + x)}{ligne + y}";
                    cellule2 = $"{TableurHelper.GetLettreDuNumero(colonne + x)}{ligne + y + celluleCourante.NbSparklineColonne - 1}";
                    celluleDep1 = $"{TableurHelper.GetLettreDuNumero(colonne + x + celluleCourante.NbValeursSparklineASauter)}{ligne + y}";
                    celluleDep2 = $"{TableurHelper.GetLettreDuNumero(colonne + x + celluleCourante.NbValeursSparklineASauter + celluleCourante.NbValeursSparkline)}{ligne + y + celluleCourante.NbSparklineColonne - 1}";
                    creer = true;
                    colonneTrouvee = true;
                }

                // Horizontal case, the same idea with rows and columns swapped. If an element has
                // both counts set, these addresses replace the vertical ones, and both stop flags
                // become true.
                if (celluleCourante.NbSparklineLigne > 0)
                {
                    cellule1 = $"{TableurHelper.GetLettreDuNumero(colonne + x)}{ligne + y}";
                    cellule2 = $"{TableurHelper.GetLettreDuNumero(colonne + x + celluleCourante.NbSparklineLigne - 1)}{ligne + y}";
                    celluleDep1 = $"{TableurHelper.GetLettreDuNumero(colonne + x)}{ligne + y + celluleCourante.NbValeursSparklineASauter}";
                    celluleDep2 = $"{TableurHelper.GetLettreDuNumero(colonne + x + celluleCourante.NbSparklineLigne - 1)}{ligne + y + celluleCourante.NbValeursSparklineASauter + celluleCourante.NbValeursSparkline}";
                    creer = true;
                    ligneTrouvee = true;
                }

                if (!creer)
                {
                    continue;
                }

                string cible;
                // With a skip above zero the data reference is written Dep1:Dep2. Otherwise the
                // two corners are given in reverse order.
                if (celluleCourante.NbValeursSparklineASauter > 0)
                {
                    cible = $"{celluleDep1}:{celluleDep2}";
                }
                else
                {
                    cible = $"{celluleDep2}:{celluleDep1}";
                }

                // Identical corner addresses mean a single sparkline cell, so the one-argument
                // Range overload is used; otherwise the two-corner overload builds the block.
                var sparklineGroup = cellule1.Equals(cellule2, StringComparison.Ordinal) ? excelApplication.Range[cellule1].SparklineGroups.Add(XlSparkType.xlSparkLine, cible) : excelApplication.Range[cellule1, cellule2].SparklineGroups.Add(XlSparkType.xlSparkLine, cible);

                // Extra properties are applied only when the given object is the Excel-specific
                // SparklineProperties; any other implementation is ignored.
                if (sparklineProperties is SparklineProperties sparklineXl)
                {
                    sparklineXl.SetSparklinePropertyFromXL(sparklineGroup);
                }
            }
        }
    }

    /// <summary>
    /// Copies the source through the clipboard and pastes formats only, so values and formulas at
    /// the destination are kept.
    /// </summary>
    protected override void CopierFormat(IMyRange rangeACopier, IMyRange rangeAFormater)
    {
        var source = (ExcelRange)rangeACopier;
        var destination = (ExcelRange)rangeAFormater;
        source.GetRange().Copy();
        destination.GetRange().PasteSpecial(XlPasteType.xlPasteFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone);
        excelApplication.CutCopyMode = XlCutCopyMode.xlCopy;
    }

    /// <summary>
    /// BorderEnum pairs each identifier with two flags. The four filters cover every combination of
    /// the flags, so each identifier lands in exactly one group. Each group is formatted as one
    /// merged range, and the flags decide whether inside horizontal or inside vertical borders are
    /// drawn for it.
    /// </summary>
    protected override void FormaterRange(IMyRange reference, IReadOnlyList<string> identifiantsCellule, IReadOnlyFormat format)
    {
        var collectionCellule = identifiantsCellule.Select(BorderEnum).ToList();

        var rangeToFormatAll = collectionCellule.Where(x => x.Item2.Item1 && x.Item2.Item2).Select(x => x.Item1).ToReadOnlyList();
        var rangeToFormatH = collectionCellule.Where(x => x.Item2.Item1 && !x.Item2.Item2).Select(x => x.Item1).ToReadOnlyList();
        var rangeToFormatV = collectionCellule.Where(x => !x.Item2.Item1 && x.Item2.Item2).Select(x => x.Item1).ToReadOnlyList();
        var rangeToFormat = collectionCellule.Where(x => !x.Item2.Item1 && !x.Item2.Item2).Select(x => x.Item1).ToReadOnlyList();

        ApplyFormatToRange(reference, rangeToFormatAll, format, new ValueTuple<bool, bool>(true, true));
        ApplyFormatToRange(reference, rangeToFormatH, format, new ValueTuple<bool, bool>(true, false));
        ApplyFormatToRange(reference, rangeToFormatV, format, new ValueTuple<bool, bool>(false, true));
        ApplyFormatToRange(reference, rangeToFormat, format, new ValueTuple<bool, bool>(false, false));
    }

    /// <summary>
    /// The first flag is passed to ApplyBorders as hideH and the second as hideV. An empty list
    /// does nothing.
    /// </summary>
    private void ApplyFormatToRange(IMyRange range, IReadOnlyList<string> cellulesCibles, IReadOnlyFormat format, ValueTuple<bool,bool> bordour)
    {
        if (cellulesCibles.Any())
        {
            var rangeToFormat = ResolveRanges(range.Parent, cellulesCibles);
            ApplyCellFormat(rangeToFormat, format);
            ApplyBorders(rangeToFormat.Borders, format, bordour.Item1, bordour.Item2);
        }
    }

    /// <summary>
    /// A null alignment leaves the range's existing alignment in place. Enum values without a
    /// matching case leave it in place too.
    /// </summary>
    private static void ApplyCellFormat(Range range, IReadOnlyFormat format)
    {
        if (format.Horz != null)
        {
            switch (format.Horz!)
            {
                case EnumAlignementHorizontal.Standard:
                    range.HorizontalAlignment = XlHAlign.xlHAlignGeneral;
                    break;
                case EnumAlignementHorizontal.Left:
                    range.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                    break;
                case EnumAlignementHorizontal.Center:
                    range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    break;
                case EnumAlignementHorizontal.Right:
                    range.HorizontalAlignment = XlHAlign.xlHAlignRight;
                    break;
            }
        }

        if (format.Vert != null)
        {
            switch (format.Vert!)
            {
                case EnumAlignementVertical.Top:
                    range.VerticalAlignment = XlVAlign.xlVAlignTop;
                    break;
                case EnumAlignementVertical.Center:
                    range.VerticalAlignment = XlVAlign.xlVAlignCenter;
                    break;
                case EnumAlignementVertical.Bottom:
                    range.VerticalAlignment = XlVAlign.xlVAlignBottom;
                    break;
            }
        }


        // Orientation, wrap and font name are assigned on every call, unlike the nullable
        // properties below, which are only set when they have a value.
        range.Orientation = format.Degre;
        range.WrapText = format.RenvoiL;
        var font = range.Font;
        font.Name = format.FontName;

        if (format.Size is not null)
        {
            font.Size = format.Size;
        }

        if (format.IsGras != null)
        {
            font.Bold = format.IsGras;
        }

        if (format.IsItalic != null)
        {
            font.Italic = format.IsItalic;
        }

        if (format.IsSouligne != null)
        {
            if (format.IsSouligne.Value)
            {
                font.Underline = XlUnderlineStyle.xlUnderlineStyleSingle;
            }
            else
            {
                font.Underline = XlUnderlineStyle.xlUnderlineStyleNone;
            }
        }

        if (format.IsBarre != null)
        {
            font.Strikethrough = format.IsBarre.Value;
        }

        if (format.BackColor is not null)
        {
            var interior = range.Interior;
            // Transparent clears both the pattern and the color index. Any other color gives a
            // solid fill using the OLE form of the color.
            if (format.BackColor == Color.Transparent)
            {
                interior.Pattern = XlPattern.xlPatternNone;
                interior.ColorIndex = XlColorIndex.xlColorIndexNone;
            }
            else
            {
                interior.Pattern = XlPattern.xlPatternSolid;
                interior.Color = ColorTranslator.ToOle(format.BackColor.Value);
            }
        }

        if (format.ForeColor is not null)
        {
            // Black is mapped to Excel's automatic font color, not an explicit RGB value. The
            // return only skips the explicit color assignment below.
            if (format.ForeColor == Color.Black)
            {
                font.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
                return;
            }

            font.Color = ColorTranslator.ToOle(format.ForeColor.Value);
        }
    }

    /// <summary>
    /// Returns true only if every edge it touched read back with the requested style and weight.
    /// Inside horizontal and inside vertical borders are skipped when hideH or hideV is set, and
    /// outer edges are always considered.
    /// </summary>
    private static bool ApplyBorders(Borders borders, IReadOnlyFormat format, bool hideH, bool hideV)
    {
        var color = XlColorIndex.xlColorIndexNone;

        // The color index starts as none and becomes automatic only when all six edge settings
        // equal None.
        if (new[] { format.BordB, format.BordD, format.BordG, format.BordH, format.BordIH, format.BordIV }.All(x => x == EnumEpaisseurBordure.None))
        {
            color = XlColorIndex.xlColorIndexAutomatic;
        }


        int? colorOle = null;
        if (format.BorderColor.HasValue)
        {
            colorOle = ColorTranslator.ToOle(format.BorderColor.Value);
        }

        var bordo = true;

        if(!hideH)
        {
            if (format.BordIH != null && format.BordIH != EnumEpaisseurBordure.None)
            {
                // Edges whose setting is null or None are left untouched, so existing borders
                // there survive.
                bordo &= ApplyBorderEdge(borders[XlBordersIndex.xlInsideHorizontal], format.BordIH!.Value, colorOle, color);
            }
        }

        if (!hideV)
        {
            if (format.BordIV != null && format.BordIV != EnumEpaisseurBordure.None)
            {
                bordo &= ApplyBorderEdge(borders[XlBordersIndex.xlInsideVertical], format.BordIV!.Value, colorOle, color);
            }
        }

        if (format.BordH != null && format.BordH != EnumEpaisseurBordure.None)
        {
            bordo &= ApplyBorderEdge(borders[XlBordersIndex.xlEdgeTop], format.BordH!.Value, colorOle, color);
        }

        if (format.BordB != null && format.BordB != EnumEpaisseurBordure.None)
        {
            bordo &= ApplyBorderEdge(borders[XlBordersIndex.xlEdgeBottom], format.BordB!.Value, colorOle, color);
        }

        if (format.BordG != null && format.BordG != EnumEpaisseurBordure.None)
        {
            bordo &= ApplyBorderEdge(borders[XlBordersIndex.xlEdgeLeft], format.BordG!.Value, colorOle, color);
        }

        if (format.BordD != null && format.BordD != EnumEpaisseurBordure.None)
        {
            bordo &= ApplyBorderEdge(borders[XlBordersIndex.xlEdgeRight], format.BordD!.Value, colorOle, color);
        }

        return bordo;
    }

    /// <summary>
    /// Sets the color index first, then the explicit OLE color when one is given, so an explicit
    /// color replaces the index. The line style is written only if it differs from the current one.
    /// </summary>
    private static bool ApplyBorderEdge(Border border, EnumEpaisseurBordure borderStyle, int? colorOle, XlColorIndex color)
    {
        border.ColorIndex = color;

        if (colorOle.HasValue)
        {
            border.Color = colorOle.Value;
        }

        var lineStyle = ToLineStyle(borderStyle);
        var weight = ConvertBorderWeight(borderStyle);

        var styleExistant = (XlLineStyle)border.LineStyle;
        var modified = styleExistant != lineStyle;
        if (modified)
        {
            border.LineStyle = lineStyle;
        }

        // The weight is only ever raised, never lowered. It is set when the edge had no line, when
        // a thin edge gets any other weight, or when a thin or medium edge gets thick. Example: an
        // existing medium edge asked for thin keeps medium.
        var memeMargeSuperieur = styleExistant == XlLineStyle.xlLineStyleNone;

        if (!memeMargeSuperieur)
        {
            var poidsExistant = (XlBorderWeight)border.Weight;
            memeMargeSuperieur = poidsExistant == XlBorderWeight.xlThin && weight != XlBorderWeight.xlThin ||
                                 poidsExistant.IsIn(XlBorderWeight.xlThin, XlBorderWeight.xlMedium) && weight == XlBorderWeight.xlThick;
        }

        if (memeMargeSuperieur)
        {
            border.Weight = weight;
        }


        // Reads back each property that was written. A mismatch makes the method return false and
        // no exception is thrown.
        if (modified)
        {
            if ((XlLineStyle)border.LineStyle != lineStyle)
            {
                return false;
            }
        }

        if (memeMargeSuperieur)
        {
            if ((XlBorderWeight)border.Weight != weight)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Maps the border setting to a line pattern only; several settings share a pattern and differ
    /// only in the weight that ConvertBorderWeight gives. None and any other unlisted value throw,
    /// so callers filter out None before calling.
    /// </summary>
    private static XlLineStyle ToLineStyle(EnumEpaisseurBordure borderStyle)
    {
        switch (borderStyle)
        {
            case EnumEpaisseurBordure.Line1:
            case EnumEpaisseurBordure.Line2:
            case EnumEpaisseurBordure.Line3:
                return XlLineStyle.xlContinuous;
            case EnumEpaisseurBordure.DashLine1:
            case EnumEpaisseurBordure.DashLine2:
                return XlLineStyle.xlDash;
            case EnumEpaisseurBordure.DotLine:
                return XlLineStyle.xlDot;
            case EnumEpaisseurBordure.DashDotLine1:
            case EnumEpaisseurBordure.DashDotLine2:
                return XlLineStyle.xlDashDot;
            case EnumEpaisseurBordure.DashDotDotLine1:
            case EnumEpaisseurBordure.DashDotDotLine2:
                return XlLineStyle.xlDashDotDot;
            case EnumEpaisseurBordure.DoubleLine:
                return XlLineStyle.xlDouble;
            default:
                throw new ArgumentOutOfRangeException("erreur.style_de_bordure_non_trouve", borderStyle, null);
        }
    }

    #endregion
}
