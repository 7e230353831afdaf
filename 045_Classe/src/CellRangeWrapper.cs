/*
 * Presents a DevExpress cell range, or a standalone chart, through the IMyRange interface: values,
 * addresses, comments, merging, row and column grouping and conditional-format state. Ranges
 * derived from this one, such as offsets, single cells and data-area intersections, are wrapped
 * through RangeRegistry.Get, and Insert and Delete are handed to RangeRegistry with this wrapper.
 * When a chart is given, the comment members read and write the chart's alternative text instead
 * of cell comments. The comment text is cached in a field that the getter fills on first read, the
 * setter overwrites and SupprimerCommentaire resets.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using GalroVik.FW.Helper;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using ConditionalFormat = DevExpress.Spreadsheet.ConditionalFormatting;

internal sealed partial class CellRangeWrapper : IMyRange
{
    /// <summary>
    /// The wrapped DevExpress range that most members read from or act on.
    /// </summary>
    private CellRange range;

    /// <summary>
    /// Non-null only when the wrapper stands for a standalone chart; Commentaire and
    /// SupprimerCommentaire then work on its alternative text.
    /// </summary>
    private readonly Chart chart;

    /// <summary>
    /// Empty string means not yet read; after a read that finds no cell comment it holds null, so
    /// the lookup is not repeated.
    /// </summary>
    private string comment = string.Empty;
    private IMyWorksheet _Parent;

    internal CellRangeWrapper(CellRange range, Chart graph = null)
    {
        this.range = range;
        chart = graph;
    }
    public IMyWorksheet Parent
    {
        // Built on first access from the range's worksheet and reused afterwards.
        get { return _Parent ?? (_Parent = new WorksheetWrapper(range.Worksheet)); }
    }

    /// <summary>
    ///     Valeur de la cellule
    /// </summary>
    public object Valeur
    {
        get
        {
            // An error value gives null here, whereas GetValeurs returns the error's name.
            if (range.Value.IsError)
            {
                return null;
            }

            return range.Value.ToObject();
        }
    }

    public string Texte
    {
        get
        {
            if (range.Value == null)
            {
                return null;
            }

            return range.Value.TextValue;
        }
    }
    /// <summary>
    /// Both row and column are absolute, for example $B$3.
    /// </summary>
    public string AdresseFixe { get { return range.GetReferenceA1(ReferenceElement.ColumnAbsolute | ReferenceElement.RowAbsolute); } }
    /// <summary>
    /// The sheet name is always quoted, so sheet Data and cell B3 give 'Data'!$B$3.
    /// </summary>
    public string AdresseAbsolue { get { return "'" + NomFeuille + "'!" + AdresseFixe; } }
    /// <summary>
    /// Every $ is stripped, so a reference such as $B$3:$D$5 becomes B3:D5.
    /// </summary>
    public string Adresse { get { return range.GetReferenceA1().Replace("$", string.Empty); } }

    public bool IsPourGraphAutonome { get { return chart != null; } }

    public string Commentaire
    {
        get
        {
            if (chart != null)
            {
                return chart.AlternativeText;
            }
            // Cached only in memory; the setter keeps the cache in step with what it writes, and
            // SupprimerCommentaire clears it.
            if (comment == string.Empty)
            {
                // Only the first comment attached to the range is read.
                var df = range.Worksheet.Comments.GetComments(range).FirstOrDefault();
                comment = df != null ? df.Text : null;
            }

            return comment;
        }
        set
        {
            if (chart != null)
            {
                chart.AlternativeText = value;
                return;
            }
            var comments = range.Worksheet.Comments;
            var lst = comments.GetComments(range);

            // The first existing comment is overwritten; otherwise a new one is added with an
            // empty author.
            if (lst.Count > 0)
            {
                lst.First().Text = value;
            }
            else
            {
                comments.Add(range, string.Empty, value);
            }
            // Keeps the cache equal to what was written, so the next read needs no lookup.
            comment = value;
        }
    }

    /// <summary>
    ///     Affect une merge sur la plage
    /// </summary>
    public void Merge()
    {
        var cell = range[0];

        // When the top-left cell is empty, the first non-empty cell's value is copied into it
        // before merging. Example: A1 empty, A2 = 5, A3 = 7 gives A1 = 5, then the merge.
        if (string.IsNullOrEmpty(cell.Value.TextValue))
        {
            foreach (var c in range)
            {
                if (!string.IsNullOrEmpty(c.Value.TextValue))
                {
                    cell.Value = c.Value;
                    break;
                }
            }
        }
        range.Merge();
    }

    public void Insert(int shiftType, bool parLigne)
    {
        RangeRegistry.Insert(this, shiftType, parLigne);
    }

    public void Delete(int shiftType, bool parLigne)
    {
        RangeRegistry.Delete(this, shiftType, parLigne);
    }

    /// <summary>
    ///     Affect une unmerge sur la plage
    /// </summary>
    public void UnMerge()
    {
        var range = this.range;
        // Does nothing when no range is held.
        if (range == null)
        {
            return;
        }

        range.UnMerge();
    }

    /// <summary>
    ///     Affect une drill sur la plage
    /// </summary>
    /// <param name="horizontal"></param>
    public void Drill(bool horizontal)
    {
        // Horizontal means grouping rows; otherwise columns are grouped.
        if (horizontal)
        {
            range.GroupRows(true);
        }
        else
        {
            range.GroupColumns(true);
        }
    }

    /// <summary>
    ///     Affect une undrill sur la plage
    /// </summary>
    public void UnDrill()
    {
        foreach (var area in range.Areas)
        {
            // Each row is ungrouped once per outline level, so nested groups are fully removed: a
            // row at GroupLevel 3 gets three calls, a row at level 0 still gets one.
            for (var j = area.TopRowIndex; j < area.TopRowIndex + area.RowCount; j++)
            {
                var row = area.Worksheet.Rows[j];
                var groupLevel = row.GroupLevel;
                if (groupLevel == 0)
                {
                    row.UnGroupRows(true);
                }
                else
                {
                    for (var g = 0; g < groupLevel; g++)
                    {
                        row.UnGroupRows(true);
                    }
                }
            }

            // Columns are handled the same way as rows, one ungroup call per outline level.
            for (var j = area.LeftColumnIndex; j < area.LeftColumnIndex + area.ColumnCount; j++)
            {
                var column = area.Worksheet.Columns[j];
                var groupLevel = column.GroupLevel;
                if (groupLevel == 0)
                {
                    column.UnGroupColumns(true);
                }
                else
                {
                    for (var g = 0; g < groupLevel; g++)
                    {
                        column.UnGroupColumns(true);
                    }
                }
            }
        }
    }

    public void FermerDrill()
    {
    }
    /// <summary>
    ///     Retourne une cellule a l'emplacement Ligne Colonne
    /// </summary>
    /// <param name="column"></param>
    /// <param name="row"></param>
    /// <returns></returns>
    public IMyRange GetRange(int column, int row)
    {
        // Arguments are swapped into CalculOffset's (column, row) order: callers give the row
        // offset first. Size defaults to this range's own size.
        return CalculOffset(row, column, GetNbColonne(), GetNbLigne());
    }

    /// <summary>
    ///     Retourne la range demandée (NOTE : doit garder la notion d'offset)
    /// </summary>
    /// <param name="column">Colonne de départ</param>
    /// <param name="row">Ligne de départ</param>
    /// <param name="nbLines">Nb Lignes</param>
    /// <param name="nbColumns">Nb Colonnes</param>
    /// <returns></returns>
    public IMyRange GetRange(int column, int row, int nbLines, int nbColumns)
    {
        // As in the two-argument overload, the parameter named column becomes the row offset and
        // row becomes the column offset; the size is given as lines, then columns.
        return CalculOffset(row, column, nbColumns, nbLines);
    }

    public IMyRange GetRangeWithoutFusion(int column, int row)
    {
        // Indexes the cell directly, zero-based from this range's top-left with no offset
        // computation; the DevExpress indexer takes the row first.
        return RangeRegistry.Get(range[column, row], null);
    }

    public IMyRange GetRangePremiereCellule()
    {
        // DevExpress indexing is zero-based, so [0, 0] is the top-left cell of the range.
        var cell = range[0, 0];
        return RangeRegistry.Get(cell, null);
    }

    /// <summary>
    /// One-based, so a range starting at C5 gives Colonne 3 and Ligne 5.
    /// </summary>
    public int Colonne { get { return range.LeftColumnIndex + 1; } }
    public int Ligne { get { return range.TopRowIndex + 1; } }
    public string NomFeuille { get { return range.Worksheet.Name; } }

    public int GetNbLigne()
    {
        return range.RowCount;
    }

    public int GetNbColonne()
    {
        return range.ColumnCount;
    }

    public object[,] GetValeurs(bool isFusionUseOrigin, bool isLimiteRange, Action<int, int> action)
    {
        if (isLimiteRange)
        {
            // Restricted to the sheet's data area so a whole-column selection does not allocate
            // millions of cells; the recursive call passes false to avoid looping. A range outside
            // that area gives no values.
            var intersection = range.Intersect(range.Worksheet.GetDataRange());
            if (intersection == null)
                return new object[0, 0];
            return RangeRegistry.Get(intersection, null).GetValeurs(isFusionUseOrigin,
                false, action);
        }
        object[,] values;
        // A very large range can make the allocation fail; the error is logged and rethrown as a
        // translated message naming the absolute address.
        try
        {
            values = new object[range.RowCount, range.ColumnCount];
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            throw new Exception(string.Format(MyTranslation.FW.Traduction.rs_TropValeursRemonteesSelectionX, AdresseAbsolue));
        }

        var nbLignes = values.GetLength(0);
        var nbColonnes = values.GetLength(1);
        // Total cell count passed to the progress callback.
        var total = nbLignes * nbColonnes;
        for (var r = 0; r < values.GetLength(0); r++)
        {
            for (var c = 0; c < values.GetLength(1); c++)
            {
                var cell = range[r, c];
                object value;
                // Error cells give the error's name rather than null.
                if (cell.Value.Type != CellValueType.Error)
                {
                    value = cell.Value.ToObject();
                }
                else
                {
                    value = cell.Value.ErrorValue.Name;
                }
                // Compteur pour affichage et arret en cours de calcul
                if (action != null)
                {
                    // Zero-based linear position, reported before the cell is stored. Example:
                    // with 3 columns, r = 1 and c = 2 give n = 5.
                    var n = r * nbColonnes + c;
                    action(n, total);
                }
                values[r, c] = value;
                // A blank cell inside a merge takes the value of the merged area it belongs to.
                if (isFusionUseOrigin && value == null && cell.IsMerged)
                {
                    values[r, c] = cell.GetMergedRanges().First().Value.ToObject();
                }
            }
        }

        return values;
    }

    public int Count()
    {
        return range.Count();
    }

    public int GetTailleMerge(bool horizontal)
    {
        // Adds up the widths or heights of the merged areas in the range. Example: two merges of 2
        // and 3 columns give 5; with no merge the range's own size is returned.
        var taille = range.GetMergedRanges().Sum(merge => (horizontal ? merge.ColumnCount : merge.RowCount));
        if (taille == 0)
        {
            return horizontal ? range.ColumnCount : range.RowCount;
        }
        return taille;
    }

    public IMyRange Resize(int ligne, int colonne)
    {
        // Keeps the same origin, zero offset, and applies the new size.
        return GetRange(0, 0, ligne, colonne);
    }

    public bool IsSansValeur(List<IMyRange> ranges)
    {
        // Returns true whatever list is passed.
        return true;
    }

    public EnumEtatCondition HasAlerteActive()
    {
        var worksheet = range.Worksheet;
        var conds = new List<ConditionalFormat>();
        // Keeps only the six listed kinds of conditional format whose range overlaps this range.
        for (var j = 0; j < worksheet.ConditionalFormattings.Count; j++)
        {
            var cond = worksheet.ConditionalFormattings[j];
            if (cond is ExpressionConditionalFormatting
                || cond is TimePeriodConditionalFormatting
                || cond is FormulaExpressionConditionalFormatting
                || cond is SpecialConditionalFormatting
                || cond is RangeConditionalFormatting
                || cond is TextConditionalFormatting)
            {
                if (range.IsIntersecting(cond.Range))
                {
                    conds.Add(cond);
                }
            }
        }
        // Rien means no conditional format of those kinds touches the range.
        if (conds.Count <= 0)
        {
            return MyTableur.FW.FW.MyEnum.EnumEtatCondition.Rien;
        }
        try
        {
            // AlerteActive is returned for the first kept format with a cell overlapping this
            // range; if none matches, AlerteInactive.
            foreach (var cond in conds)
            {
                var condition = cond as ExpressionConditionalFormatting;
                if (condition != null)
                {
                    if (condition.Range.Any(f => this.range.IsIntersecting(f)))
                    {
                        return MyTableur.FW.FW.MyEnum.EnumEtatCondition.AlerteActive;
                    }
                    continue;
                }
                var condition2 = cond as RangeConditionalFormatting;
                if (condition2 != null)
                {
                    if (condition2.Range.Any(f => this.range.IsIntersecting(f)))
                    {
                        return MyTableur.FW.FW.MyEnum.EnumEtatCondition.AlerteActive;
                    }
                    continue;
                }
                var condition3 = cond as TextConditionalFormatting;
                if (condition3 != null)
                {
                    if (condition3.Range.Any(f => this.range.IsIntersecting(f)))
                    {
                        return MyTableur.FW.FW.MyEnum.EnumEtatCondition.AlerteActive;
                    }
                    continue;
                }
                var condition4 = cond as TimePeriodConditionalFormatting;
                if (condition4 != null)
                {
                    if (condition4.Range.Any(f => this.range.IsIntersecting(f)))
                    {
                        return MyTableur.FW.FW.MyEnum.EnumEtatCondition.AlerteActive;
                    }
                    continue;
                }
                var condition5 = cond as FormulaExpressionConditionalFormatting;
                if (condition5 != null)
                {
                    if (condition5.Range.Any(f => this.range.IsIntersecting(f)))
                    {
                        return MyTableur.FW.FW.MyEnum.EnumEtatCondition.AlerteActive;
                    }
                    continue;
                }
                var condition6 = cond as SpecialConditionalFormatting;
                if (condition6 != null)
                {
                    if (condition6.Range.Any(f => this.range.IsIntersecting(f)))
                    {
                        return MyTableur.FW.FW.MyEnum.EnumEtatCondition.AlerteActive;
                    }
                }
            }
            return MyTableur.FW.FW.MyEnum.EnumEtatCondition.AlerteInactive;
        }
        catch (Exception e)
        {
            // Any failure while checking is logged and reported as AlerteInactive.
            Journal.EcrireException(e);
            return MyTableur.FW.FW.MyEnum.EnumEtatCondition.AlerteInactive;
        }
    }

    public bool IsMultiRange { get { return false; } }

    public void NettoyerContenu()
    {
        range.ClearContents();
    }

    public void SupprimerCommentaire()
    {
        if (chart != null)
        {
            chart.AlternativeText = string.Empty;
            return;
        }
        // Resetting the cache to empty forces the next read to look the comment up again.
        comment = string.Empty;
        range.ClearComments();
    }

    /// <summary>
    ///     retourne si la range est infinie
    /// </summary>
    /// <returns></returns>
    public Tuple<bool, bool> IsRangeInfini()
    {
        // Worked out from the address string without $ markers.
        return TableurHelper.IsRangeInfini(Adresse);
    }

    public IMyRange CalculOffset(int colonneOffset, int ligneOffset, int nbColonnes, int nbLignes)
    {
        // The current one-based Colonne and Ligne are passed as the origin, along with the offsets
        // and size; the resulting range is wrapped through the registry.
        return RangeRegistry.Get(OffsetRange(range, ligneOffset, colonneOffset, Colonne, Ligne, nbColonnes, nbLignes), null);
    }
}
