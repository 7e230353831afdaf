using System.Drawing;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using MyTableur.FW.FW.Interface;

internal sealed partial class CellRangeWrapper
{
    internal CellRange GetRangeDevEx() => range;

    /// <summary>Moves the wrapper onto other cells (RangeRegistry, after rows or columns are inserted or deleted).</summary>
    internal void SetRangeDevEx(CellRange nouvelle) => range = nouvelle;

    /// <summary>The areas of the range, each as a range of its own.</summary>
    public List<IMyRange> SousRanges => range.Areas.Select(area => (IMyRange)RangeRegistry.Get(area, null)).ToList();

    /// <summary>The cells of the range, row by row.</summary>
    public IEnumerable<List<IMyRange>> GetRanges()
    {
        for (var r = 0; r < range.RowCount; r++)
        {
            var ligne = new List<IMyRange>(range.ColumnCount);
            for (var c = 0; c < range.ColumnCount; c++)
                ligne.Add(RangeRegistry.Get(range[r, c], null));
            yield return ligne;
        }
    }

    /// <summary>The engine has no selection.</summary>
    public void Selectionner()
    {
    }

    /// <summary>Heights of the range's rows (vertical) or widths of its columns.</summary>
    public List<double> RecupererDimension(bool vertical)
    {
        var worksheet = range.Worksheet;
        return vertical
            ? Enumerable.Range(range.TopRowIndex, range.RowCount).Select(i => worksheet.Rows[i].Height).ToList()
            : Enumerable.Range(range.LeftColumnIndex, range.ColumnCount).Select(i => worksheet.Columns[i].Width).ToList();
    }

    /// <summary>Gives the range's rows (vertical) or columns the sizes listed, in order.</summary>
    public void Redimensionner(List<double> largeurs, bool vertical)
    {
        var worksheet = range.Worksheet;
        for (var i = 0; i < largeurs.Count; i++)
        {
            if (vertical)
                worksheet.Rows[range.TopRowIndex + i].Height = largeurs[i];
            else
                worksheet.Columns[range.LeftColumnIndex + i].Width = largeurs[i];
        }
    }

    /// <summary>Gives every column of the range the same width.</summary>
    public void Dimensionner(double largeur)
    {
        for (var i = 0; i < range.ColumnCount; i++)
            range.Worksheet.Columns[range.LeftColumnIndex + i].Width = largeur;
    }

    public void Coloriser(int coulR, int coulG, int coulB)
    {
        range.Fill.BackgroundColor = Color.FromArgb(coulR, coulG, coulB);
    }

    /// <summary>
    /// The range of nbLignes rows and nbColonnes columns that starts ligneOffset rows and colonneOffset columns
    /// after the one-based cell (colonne, ligne) of the range's sheet.
    /// </summary>
    private static CellRange OffsetRange(CellRange range, int ligneOffset, int colonneOffset, int colonne, int ligne, int nbColonnes, int nbLignes)
    {
        var haut = ligne - 1 + ligneOffset;
        var gauche = colonne - 1 + colonneOffset;
        return range.Worksheet.Range.FromLTRB(gauche, haut, gauche + Math.Max(nbColonnes, 1) - 1, haut + Math.Max(nbLignes, 1) - 1);
    }
}

internal sealed partial class WorksheetWrapper
{
    internal Worksheet GetWorksheetDevEx() => item;
}

internal sealed partial class ChartGraph
{
    internal Chart GetChartDevEx() => chart;

    /// <summary>Points the graph at the chart found again after a change (a model graph follows its chart).</summary>
    internal void SetChartDevEx(Chart graph) => chart = graph;
}

internal sealed partial class SparklineProperties
{
    /// <summary>Gives a new sparkline group the style read from the one it replaces.</summary>
    internal void SetStyleSparklineGroup(SparklineGroup group)
    {
        group.SeriesColor = couleur;
        group.Type = type;
        group.LineWeight = epaisseur;
        group.ShowHidden = showHidden;
        group.DisplayBlanksAs = blanksAs;
    }
}

/// <summary>
/// The live range wrappers, so that rows or columns inserted or deleted through one of them move the others
/// onto the same cells, as the spreadsheet's own ranges move.
/// </summary>
internal static partial class RangeRegistry
{
    internal static CellRangeWrapper Get(CellRange range, Chart chart)
    {
        if (range == null)
            return null;
        var wrapper = new CellRangeWrapper(range, chart);
        lock (syncRoot)
        {
            references.RemoveAll(reference => !reference.TryGetTarget(out _));
            references.Add(new WeakReference<CellRangeWrapper>(wrapper));
        }
        return wrapper;
    }

    /// <summary>A range of the workbook, as the engine hands it to its callers.</summary>
    internal static CellRangeWrapper WorkbookMyRange(CellRange range, Chart chart) => Get(range, chart);

    /// <summary>Inserts taille rows above the range (parLigne) or taille columns left of it.</summary>
    internal static void Insert(CellRangeWrapper wrapper, int taille, bool parLigne)
    {
        var range = wrapper.GetRangeDevEx();
        var debut = parLigne ? range.TopRowIndex : range.LeftColumnIndex;
        if (parLigne)
            range.Worksheet.Rows.Insert(debut, taille);
        else
            range.Worksheet.Columns.Insert(debut, taille);
        Decaler(range.Worksheet, debut, taille, parLigne);
    }

    /// <summary>Deletes taille rows from the range's top row (parLigne) or taille columns from its left column.</summary>
    internal static void Delete(CellRangeWrapper wrapper, int taille, bool parLigne)
    {
        var range = wrapper.GetRangeDevEx();
        var debut = parLigne ? range.TopRowIndex : range.LeftColumnIndex;
        if (parLigne)
            range.Worksheet.Rows.Remove(debut, taille);
        else
            range.Worksheet.Columns.Remove(debut, taille);
        Decaler(range.Worksheet, debut + taille, -taille, parLigne);
    }

    /// <summary>Moves by decalage the live ranges of the sheet that start at or after debut.</summary>
    private static void Decaler(Worksheet worksheet, int debut, int decalage, bool parLigne)
    {
        lock (syncRoot)
        {
            foreach (var reference in references)
            {
                if (!reference.TryGetTarget(out var autre))
                    continue;
                var range = autre.GetRangeDevEx();
                if (range.Worksheet != worksheet || (parLigne ? range.TopRowIndex : range.LeftColumnIndex) < debut)
                    continue;
                autre.SetRangeDevEx(parLigne
                    ? worksheet.Range.FromLTRB(range.LeftColumnIndex, range.TopRowIndex + decalage, range.RightColumnIndex, range.BottomRowIndex + decalage)
                    : worksheet.Range.FromLTRB(range.LeftColumnIndex + decalage, range.TopRowIndex, range.RightColumnIndex + decalage, range.BottomRowIndex));
            }
        }
    }
}
