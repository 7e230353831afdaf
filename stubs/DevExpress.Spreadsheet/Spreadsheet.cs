// Stand-in for the DevExpress spreadsheet document model (DevExpress.Spreadsheet), which no registry serves:
// a small in-memory workbook that stores and returns what is written (values, formulas as text, number
// formats, cell formatting, defined names, comments, conditional formats, charts, sparklines, pivot tables).
// It has no formula engine: a formula is kept as its text and its cell reads as empty. Documents are saved
// and loaded in this stand-in's own text form, and as comma-separated values for DocumentFormat.Csv.
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Text;
using DevExpress.Spreadsheet.Charts;
using DevExpress.Spreadsheet.Formulas;
using DevExpress.XtraSpreadsheet.Export;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat { Undefined, Xlsx, Xls, Xlsm, Csv, Text }
    public enum CellValueType { None, Boolean, Numeric, DateTime, Text, Error }
    public enum BorderLineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair, MediumDashed, DashDot, MediumDashDot, DashDotDot, MediumDashDotDot, SlantDashDot }
    public enum ConditionalFormattingValueType { Unspecified, Number, Percent, MinMax, Formula, Percentile }
    public enum ConditionalFormattingValueOperator { GreaterOrEqual, Greater }
    public enum ConditionalFormattingTimePeriod { Today, Yesterday, Tomorrow, Last7Days, ThisWeek, LastWeek, NextWeek, ThisMonth, LastMonth, NextMonth }
    public enum ConditionalFormattingExpressionCondition { EqualTo, InequalTo, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual }
    public enum ConditionalFormattingRankCondition { TopByRank, TopByPercent, BottomByRank, BottomByPercent }
    public enum ConditionalFormattingSpecialCondition { ContainDuplicateValue, ContainUniqueValue, ContainBlanks, ContainNonBlanks }
    public enum ConditionalFormattingRangeCondition { Inside, Outside }
    public enum ConditionalFormattingAverageCondition { Above, Below, AboveOrEqual, BelowOrEqual }
    public enum ConditionalFormattingTextCondition { Contains, NotContains, BeginsWith, EndsWith }
    public enum IconSetType { None, Arrows3, ArrowsGray3, Flags3, TrafficLights13, TrafficLights23, Signs3, Symbols3, Symbols23, Arrows4, ArrowsGray4, RedToBlack4, Rating4, TrafficLights4, Arrows5, ArrowsGray5, Rating5, Quarters5 }
    public enum SparklineGroupType { Line, Column, WinLoss }
    public enum DisplayBlanksAs { Gap, Zero, Span }
    public enum PatternType { None, Solid }
    public enum UnderlineType { None, Single, Double }
    public enum SheetVisibilityType { Visible, Hidden, VeryHidden }
    public enum PivotCacheType { Worksheet, External, Consolidation }
    public enum SpreadsheetHorizontalAlignment { General, Left, Center, Right, Fill, Justify, CenterContinuous, Distributed }
    public enum SpreadsheetVerticalAlignment { Top, Center, Bottom, Justify, Distributed }

    [Flags]
    public enum PasteSpecial { All = 0, Values = 1, Formulas = 2, Formats = 4, NumberFormats = 8, Borders = 16, ColumnWidths = 32, Comments = 64 }

    [Flags]
    public enum ReferenceElement { None = 0, RowAbsolute = 1, ColumnAbsolute = 2, IncludeSheetName = 4 }

    /// <summary>Error value of a cell.</summary>
    public sealed class ErrorValueInfo
    {
        public ErrorValueInfo(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Value of a cell: nothing, a boolean, a number, a date, a text or an error.</summary>
    public sealed class CellValue
    {
        public static readonly CellValue Empty = new CellValue(CellValueType.None, null);
        private readonly object _valeur;

        private CellValue(CellValueType type, object valeur) { Type = type; _valeur = valeur; }

        public CellValueType Type { get; }
        public bool IsEmpty => Type == CellValueType.None;
        public bool IsError => Type == CellValueType.Error;
        public bool IsText => Type == CellValueType.Text;
        public bool IsNumeric => Type == CellValueType.Numeric;
        public bool IsDateTime => Type == CellValueType.DateTime;
        public bool IsBoolean => Type == CellValueType.Boolean;
        public ErrorValueInfo ErrorValue => IsError ? (ErrorValueInfo)_valeur : null;
        public double NumericValue => IsNumeric ? (double)_valeur : IsDateTime ? ((DateTime)_valeur).ToOADate() : 0d;
        public DateTime DateTimeValue => IsDateTime ? (DateTime)_valeur : IsNumeric ? DateTime.FromOADate((double)_valeur) : DateTime.MinValue;
        public bool BooleanValue => IsBoolean && (bool)_valeur;

        /// <summary>The value as text; empty for an empty cell.</summary>
        public string TextValue => Type switch
        {
            CellValueType.None => string.Empty,
            CellValueType.Text => (string)_valeur,
            CellValueType.Numeric => ((double)_valeur).ToString(CultureInfo.CurrentCulture),
            CellValueType.DateTime => ((DateTime)_valeur).ToString(CultureInfo.CurrentCulture),
            CellValueType.Boolean => (bool)_valeur ? "TRUE" : "FALSE",
            _ => ((ErrorValueInfo)_valeur).Name,
        };

        public object ToObject() => Type switch
        {
            CellValueType.None => null,
            CellValueType.Error => ((ErrorValueInfo)_valeur).Name,
            _ => _valeur,
        };

        public static CellValue FromObject(object valeur) => valeur switch
        {
            null => Empty,
            CellValue cellValue => cellValue,
            string texte => new CellValue(CellValueType.Text, texte),
            bool booleen => new CellValue(CellValueType.Boolean, booleen),
            DateTime date => new CellValue(CellValueType.DateTime, date),
            TimeSpan duree => new CellValue(CellValueType.Numeric, duree.TotalDays),
            char caractere => new CellValue(CellValueType.Text, caractere.ToString()),
            IConvertible nombre => new CellValue(CellValueType.Numeric, nombre.ToDouble(CultureInfo.InvariantCulture)),
            _ => new CellValue(CellValueType.Text, valeur.ToString()),
        };

        public static CellValue FromError(string nom) => new CellValue(CellValueType.Error, new ErrorValueInfo(nom));

        public static implicit operator CellValue(string valeur) => FromObject(valeur);
        public static implicit operator CellValue(double valeur) => FromObject(valeur);
        public static implicit operator CellValue(int valeur) => FromObject(valeur);
        public static implicit operator CellValue(bool valeur) => FromObject(valeur);
        public static implicit operator CellValue(DateTime valeur) => FromObject(valeur);

        public override string ToString() => TextValue;
    }

    #region Formatting

    public interface ISupportsFormatting
    {
        Formatting Formatting { get; }
    }

    public class Fill
    {
        public PatternType PatternType { get; set; }
        public Color BackgroundColor { get; set; } = Color.Empty;
        internal void CopyFrom(Fill autre) { PatternType = autre.PatternType; BackgroundColor = autre.BackgroundColor; }
    }

    public class SpreadsheetFont
    {
        public string Name { get; set; } = "Calibri";
        public double Size { get; set; } = 11;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Strikethrough { get; set; }
        public UnderlineType UnderlineType { get; set; }
        public Color Color { get; set; } = Color.Empty;
        internal void CopyFrom(SpreadsheetFont autre) { Name = autre.Name; Size = autre.Size; Bold = autre.Bold; Italic = autre.Italic; Strikethrough = autre.Strikethrough; UnderlineType = autre.UnderlineType; Color = autre.Color; }
    }

    public class Border
    {
        public BorderLineStyle LineStyle { get; set; }
        public Color Color { get; set; } = Color.Empty;
        internal void CopyFrom(Border autre) { LineStyle = autre.LineStyle; Color = autre.Color; }
    }

    public class Borders
    {
        public Border LeftBorder { get; } = new Border();
        public Border RightBorder { get; } = new Border();
        public Border TopBorder { get; } = new Border();
        public Border BottomBorder { get; } = new Border();
        public Border InsideHorizontalBorders { get; } = new Border();
        public Border InsideVerticalBorders { get; } = new Border();

        private IEnumerable<Border> Exterieures => new[] { LeftBorder, RightBorder, TopBorder, BottomBorder };

        public void SetOutsideBorders(Color couleur, BorderLineStyle style)
        {
            foreach (var border in Exterieures) { border.Color = couleur; border.LineStyle = style; }
        }

        public void SetAllBorders(Color couleur, BorderLineStyle style)
        {
            SetOutsideBorders(couleur, style);
            foreach (var border in new[] { InsideHorizontalBorders, InsideVerticalBorders }) { border.Color = couleur; border.LineStyle = style; }
        }

        internal void CopyFrom(Borders autre)
        {
            LeftBorder.CopyFrom(autre.LeftBorder); RightBorder.CopyFrom(autre.RightBorder); TopBorder.CopyFrom(autre.TopBorder);
            BottomBorder.CopyFrom(autre.BottomBorder); InsideHorizontalBorders.CopyFrom(autre.InsideHorizontalBorders); InsideVerticalBorders.CopyFrom(autre.InsideVerticalBorders);
        }
    }

    public class Alignment
    {
        public SpreadsheetHorizontalAlignment Horizontal { get; set; }
        public SpreadsheetVerticalAlignment Vertical { get; set; } = SpreadsheetVerticalAlignment.Bottom;
        public int RotationAngle { get; set; }
        public bool WrapText { get; set; }
        internal void CopyFrom(Alignment autre) { Horizontal = autre.Horizontal; Vertical = autre.Vertical; RotationAngle = autre.RotationAngle; WrapText = autre.WrapText; }
    }

    /// <summary>Formatting of a cell, or of a conditional format.</summary>
    public class Formatting
    {
        public Fill Fill { get; } = new Fill();
        public SpreadsheetFont Font { get; } = new SpreadsheetFont();
        public Borders Borders { get; } = new Borders();
        public Alignment Alignment { get; } = new Alignment();
        public string NumberFormat { get; set; } = string.Empty;

        internal void CopyFrom(Formatting autre, bool isAvecNombre)
        {
            Fill.CopyFrom(autre.Fill); Font.CopyFrom(autre.Font); Borders.CopyFrom(autre.Borders); Alignment.CopyFrom(autre.Alignment);
            if (isAvecNombre) NumberFormat = autre.NumberFormat;
        }
    }

    #endregion

    #region Cells and ranges

    /// <summary>What a cell holds.</summary>
    internal sealed class CellData
    {
        public CellValue Value = CellValue.Empty;
        public string Formula;
        public readonly Formatting Formatting = new Formatting();
    }

    /// <summary>
    /// A set of rectangular areas of one sheet (zero-based, inclusive indexes). A range is an address: the cells it
    /// names are read and written in the sheet.
    /// </summary>
    public class CellRange : IEnumerable<Cell>
    {
        internal readonly List<(int Top, int Left, int Bottom, int Right)> Rectangles;

        internal CellRange(Worksheet worksheet, IEnumerable<(int, int, int, int)> rectangles)
        {
            Worksheet = worksheet;
            Rectangles = rectangles.ToList();
        }

        internal CellRange(Worksheet worksheet, int top, int left, int bottom, int right)
            : this(worksheet, new[] { (Math.Min(top, bottom), Math.Min(left, right), Math.Max(top, bottom), Math.Max(left, right)) })
        {
        }

        public Worksheet Worksheet { get; }
        public int TopRowIndex => Rectangles[0].Top;
        public int LeftColumnIndex => Rectangles[0].Left;
        public int BottomRowIndex => Rectangles[0].Bottom;
        public int RightColumnIndex => Rectangles[0].Right;
        public int RowCount => BottomRowIndex - TopRowIndex + 1;
        public int ColumnCount => RightColumnIndex - LeftColumnIndex + 1;

        public IEnumerable<CellRange> Areas => Rectangles.Select(r => new CellRange(Worksheet, new[] { r }));

        /// <summary>The cell at a row and column of the first area, counted from its top-left cell.</summary>
        public Cell this[int row, int column] => Worksheet.Cells[TopRowIndex + row, LeftColumnIndex + column];

        /// <summary>The cell at a position of the first area, row by row.</summary>
        public Cell this[int index] => this[index / ColumnCount, index % ColumnCount];

        private IEnumerable<(int Row, int Column)> Positions()
        {
            foreach (var (top, left, bottom, right) in Rectangles)
                for (var r = top; r <= bottom; r++)
                    for (var c = left; c <= right; c++)
                        yield return (r, c);
        }

        public IEnumerator<Cell> GetEnumerator() => Positions().Select(p => Worksheet.Cells[p.Row, p.Column]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private CellData Premiere => Worksheet.Donnees(TopRowIndex, LeftColumnIndex);

        /// <summary>The value of the top-left cell; a value written goes to every cell.</summary>
        public CellValue Value
        {
            get => Premiere.Value;
            set { foreach (var p in Positions()) { var d = Worksheet.Donnees(p.Row, p.Column); d.Value = value ?? CellValue.Empty; d.Formula = null; } }
        }

        public void SetValue(object valeur) => Value = CellValue.FromObject(valeur);

        /// <summary>The formula of the top-left cell (invariant form); one written goes to every cell, which then reads empty.</summary>
        public string FormulaInvariant
        {
            get => Premiere.Formula;
            set { foreach (var p in Positions()) { var d = Worksheet.Donnees(p.Row, p.Column); d.Formula = value; d.Value = CellValue.Empty; } }
        }

        public string Formula { get => FormulaInvariant; set => FormulaInvariant = value; }

        public string NumberFormat
        {
            get => Premiere.Formatting.NumberFormat;
            set { foreach (var p in Positions()) Worksheet.Donnees(p.Row, p.Column).Formatting.NumberFormat = value; }
        }

        // The formatting read and changed through a range is its top-left cell's; BeginUpdateFormatting and
        // EndUpdateFormatting give it to every cell.
        public Fill Fill => Premiere.Formatting.Fill;
        public SpreadsheetFont Font => Premiere.Formatting.Font;
        public Borders Borders => Premiere.Formatting.Borders;
        public Alignment Alignment => Premiere.Formatting.Alignment;

        public Formatting BeginUpdateFormatting()
        {
            var formatting = new Formatting();
            formatting.CopyFrom(Premiere.Formatting, true);
            return formatting;
        }

        public void EndUpdateFormatting(Formatting formatting)
        {
            foreach (var p in Positions())
                Worksheet.Donnees(p.Row, p.Column).Formatting.CopyFrom(formatting, true);
        }

        public void SetInsideBorders(Color couleur, BorderLineStyle style)
        {
            foreach (var border in new[] { Borders.InsideHorizontalBorders, Borders.InsideVerticalBorders }) { border.Color = couleur; border.LineStyle = style; }
        }

        public void ClearContents() => Value = CellValue.Empty;

        public void ClearFormats()
        {
            foreach (var p in Positions())
                Worksheet.Donnees(p.Row, p.Column).Formatting.CopyFrom(new Formatting(), true);
        }

        public void ClearComments() => Worksheet.Comments.RemoveAll(this);

        /// <summary>Empties the cells: contents, formats and comments.</summary>
        public void Clear()
        {
            ClearContents();
            ClearFormats();
            ClearComments();
        }

        /// <summary>Copies the source's formats (and number formats) cell by cell onto this range.</summary>
        public void CopyFrom(CellRange source, PasteSpecial options)
        {
            for (var r = 0; r < RowCount; r++)
                for (var c = 0; c < ColumnCount; c++)
                {
                    var origine = source.Worksheet.Donnees(source.TopRowIndex + r % source.RowCount, source.LeftColumnIndex + c % source.ColumnCount);
                    var cible = Worksheet.Donnees(TopRowIndex + r, LeftColumnIndex + c);
                    if ((options & (PasteSpecial.Formats | PasteSpecial.Borders)) != 0)
                        cible.Formatting.CopyFrom(origine.Formatting, (options & PasteSpecial.NumberFormats) != 0);
                    else if ((options & PasteSpecial.NumberFormats) != 0)
                        cible.Formatting.NumberFormat = origine.Formatting.NumberFormat;
                    if (options == PasteSpecial.All || (options & PasteSpecial.Values) != 0)
                    {
                        cible.Value = origine.Value;
                        cible.Formula = origine.Formula;
                    }
                }
            if ((options & PasteSpecial.ColumnWidths) != 0)
                for (var c = 0; c < ColumnCount; c++)
                    Worksheet.Columns[LeftColumnIndex + c].Width = source.Worksheet.Columns[source.LeftColumnIndex + c % source.ColumnCount].Width;
        }

        public bool IsMerged => Worksheet.Fusions.Any(f => f.IsIntersecting(this));

        public void Merge()
        {
            Worksheet.Fusions.RemoveAll(f => f.IsIntersecting(this));
            Worksheet.Fusions.Add(new CellRange(Worksheet, TopRowIndex, LeftColumnIndex, BottomRowIndex, RightColumnIndex));
        }

        public void UnMerge() => Worksheet.Fusions.RemoveAll(f => f.IsIntersecting(this));

        public IList<CellRange> GetMergedRanges() => Worksheet.Fusions.Where(f => f.IsIntersecting(this)).ToList();

        public void GroupRows(bool isReplie)
        {
            for (var r = TopRowIndex; r <= BottomRowIndex; r++) Worksheet.Rows[r].GroupLevel++;
        }

        public void GroupColumns(bool isReplie)
        {
            for (var c = LeftColumnIndex; c <= RightColumnIndex; c++) Worksheet.Columns[c].GroupLevel++;
        }

        public void AutoFitColumns()
        {
            foreach (var (top, left, bottom, right) in Rectangles)
                for (var c = left; c <= right; c++)
                {
                    var longueur = Enumerable.Range(top, bottom - top + 1).Select(r => Worksheet.Donnees(r, c).Value.TextValue.Length).DefaultIfEmpty(0).Max();
                    Worksheet.Columns[c].Width = Math.Max(Worksheet.Columns[c].Width, longueur * 7d);
                }
        }

        public bool IsIntersecting(CellRange autre) =>
            autre != null && autre.Worksheet == Worksheet &&
            Rectangles.Any(a => autre.Rectangles.Any(b => a.Top <= b.Bottom && b.Top <= a.Bottom && a.Left <= b.Right && b.Left <= a.Right));

        public CellRange Intersect(CellRange autre)
        {
            if (autre == null || autre.Worksheet != Worksheet)
                return null;
            var rectangles = (from a in Rectangles
                              from b in autre.Rectangles
                              let top = Math.Max(a.Top, b.Top)
                              let left = Math.Max(a.Left, b.Left)
                              let bottom = Math.Min(a.Bottom, b.Bottom)
                              let right = Math.Min(a.Right, b.Right)
                              where top <= bottom && left <= right
                              select (top, left, bottom, right)).ToList();
            return rectangles.Count == 0 ? null : new CellRange(Worksheet, rectangles);
        }

        public CellRange Union(CellRange autre) => new CellRange(Worksheet, Rectangles.Concat(autre.Rectangles));

        /// <summary>The A1 address of the range, areas joined by commas; absolute parts marked with $.</summary>
        public string GetReferenceA1(ReferenceElement elements = ReferenceElement.None)
        {
            string Cellule(int r, int c) =>
                ((elements & ReferenceElement.ColumnAbsolute) != 0 ? "$" : "") + Adresses.Colonne(c) +
                ((elements & ReferenceElement.RowAbsolute) != 0 ? "$" : "") + (r + 1);
            var texte = string.Join(",", Rectangles.Select(r => r.Top == r.Bottom && r.Left == r.Right
                ? Cellule(r.Top, r.Left)
                : Cellule(r.Top, r.Left) + ":" + Cellule(r.Bottom, r.Right)));
            return (elements & ReferenceElement.IncludeSheetName) != 0 ? "'" + Worksheet.Name + "'!" + texte : texte;
        }

        public override string ToString() => GetReferenceA1();
    }

    public class Cell : CellRange
    {
        internal Cell(Worksheet worksheet, int row, int column) : base(worksheet, row, column, row, column) { }
        public int RowIndex => TopRowIndex;
        public int ColumnIndex => LeftColumnIndex;
        public double ColumnWidth { get => Worksheet.Columns[ColumnIndex].Width; set => Worksheet.Columns[ColumnIndex].Width = value; }
        public double RowHeight { get => Worksheet.Rows[RowIndex].Height; set => Worksheet.Rows[RowIndex].Height = value; }
    }

    /// <summary>A1 addresses.</summary>
    internal static class Adresses
    {
        public static string Colonne(int index)
        {
            var texte = string.Empty;
            for (var n = index + 1; n > 0; n = (n - 1) / 26)
                texte = (char)('A' + (n - 1) % 26) + texte;
            return texte;
        }

        /// <summary>Reads "B3", "$B$3", "B3:D5", "A:C" or "2:4" into zero-based inclusive indexes.</summary>
        public static (int, int, int, int) Rectangle(string adresse)
        {
            var parties = adresse.Replace("$", string.Empty).Split(':');
            var (r1, c1) = Cellule(parties[0]);
            var (r2, c2) = parties.Length > 1 ? Cellule(parties[1]) : (r1, c1);
            if (r1 < 0) { r1 = 0; r2 = Worksheet.MaxRow; }
            if (c1 < 0) { c1 = 0; c2 = Worksheet.MaxColumn; }
            return (Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
        }

        private static (int, int) Cellule(string texte)
        {
            int i = 0, colonne = 0;
            while (i < texte.Length && char.IsLetter(texte[i]))
                colonne = colonne * 26 + (char.ToUpperInvariant(texte[i++]) - 'A' + 1);
            var ligne = i < texte.Length ? int.Parse(texte.Substring(i), CultureInfo.InvariantCulture) : 0;
            return (ligne - 1, colonne - 1);
        }
    }

    #endregion

    #region Sheets

    public class Row
    {
        public double Height { get; set; } = 15;
        public int GroupLevel { get; set; }
        public bool Visible { get; set; } = true;
        public void UnGroupRows(bool isAfficher) { if (GroupLevel > 0) GroupLevel--; }
    }

    public class Column
    {
        public double Width { get; set; } = 64;
        public int GroupLevel { get; set; }
        public bool Visible { get; set; } = true;
        public void UnGroupColumns(bool isAfficher) { if (GroupLevel > 0) GroupLevel--; }
    }

    /// <summary>Rows or columns of a sheet, made on first use.</summary>
    public class LineCollection<T> where T : new()
    {
        private readonly Worksheet _worksheet;
        private readonly bool _isLignes;
        private readonly Dictionary<int, T> _lignes = new Dictionary<int, T>();

        internal LineCollection(Worksheet worksheet, bool isLignes) { _worksheet = worksheet; _isLignes = isLignes; }

        public T this[int index] => _lignes.TryGetValue(index, out var ligne) ? ligne : _lignes[index] = new T();

        /// <summary>Inserts count empty rows (or columns) at index; those after move on.</summary>
        public void Insert(int index, int count)
        {
            Decaler(index, count);
            _worksheet.Decaler(_isLignes, index, count);
        }

        /// <summary>Removes count rows (or columns) from index; those after move back.</summary>
        public void Remove(int index, int count)
        {
            for (var i = index; i < index + count; i++) _lignes.Remove(i);
            Decaler(index + count, -count);
            _worksheet.Decaler(_isLignes, index + count, -count, index);
        }

        private void Decaler(int debut, int decalage)
        {
            var deplaces = _lignes.Where(p => p.Key >= debut).OrderBy(p => decalage > 0 ? -p.Key : p.Key).ToList();
            foreach (var p in deplaces) { _lignes.Remove(p.Key); _lignes[p.Key + decalage] = p.Value; }
        }
    }

    public class CellCollection
    {
        private readonly Worksheet _worksheet;
        internal CellCollection(Worksheet worksheet) { _worksheet = worksheet; }
        public Cell this[int row, int column] => new Cell(_worksheet, row, column);
        public Cell this[string adresse] { get { var (r, c, _, _) = Adresses.Rectangle(adresse); return this[r, c]; } }
        public CellRange UsedRange => _worksheet.GetUsedRange();
    }

    public class RangeProvider
    {
        private readonly Worksheet _worksheet;
        internal RangeProvider(Worksheet worksheet) { _worksheet = worksheet; }
        public CellRange this[string adresse] => _worksheet[adresse];
        public CellRange FromLTRB(int left, int top, int right, int bottom) => new CellRange(_worksheet, top, left, bottom, right);
    }

    public class Comment
    {
        internal Comment(CellRange range, string author, string text) { Range = range; Author = author; Text = text; }
        internal CellRange Range { get; set; }
        public string Author { get; }
        public string Text { get; set; }
        public string Reference => Range.GetReferenceA1();
    }

    public class CommentCollection : IEnumerable<Comment>
    {
        private readonly List<Comment> _comments = new List<Comment>();
        public Comment Add(CellRange range, string author, string text)
        {
            var comment = new Comment(range[0, 0], author, text);
            _comments.Add(comment);
            return comment;
        }
        public IList<Comment> GetComments(CellRange range) => _comments.Where(c => c.Range.IsIntersecting(range)).ToList();
        internal void RemoveAll(CellRange range) => _comments.RemoveAll(c => c.Range.IsIntersecting(range));
        internal IEnumerable<Comment> Toutes => _comments;
        public int Count => _comments.Count;
        public IEnumerator<Comment> GetEnumerator() => _comments.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AutoFilter
    {
        public CellRange Range { get; private set; }
        public void Apply(CellRange range) => Range = range;
        public void Clear() => Range = null;
    }

    public class Worksheet
    {
        internal const int MaxRow = 1048575;
        internal const int MaxColumn = 16383;
        private readonly Dictionary<(int Row, int Column), CellData> _cellules = new Dictionary<(int, int), CellData>();
        internal readonly List<CellRange> Fusions = new List<CellRange>();

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
            Cells = new CellCollection(this);
            Range = new RangeProvider(this);
            Rows = new LineCollection<Row>(this, true);
            Columns = new LineCollection<Column>(this, false);
            ConditionalFormattings = new ConditionalFormattingCollection(this);
            Charts = new ChartCollection(this);
            SparklineGroups = new SparklineGroupCollection(this);
        }

        public Workbook Workbook { get; }
        public string Name { get; set; }
        public bool Visible { get => Visibility == SheetVisibilityType.Visible; set => Visibility = value ? SheetVisibilityType.Visible : SheetVisibilityType.Hidden; }
        public SheetVisibilityType Visibility { get; set; }
        public int DefaultColumnWidthInPixels { get; set; } = 64;
        public CellCollection Cells { get; }
        public RangeProvider Range { get; }
        public LineCollection<Row> Rows { get; }
        public LineCollection<Column> Columns { get; }
        public CommentCollection Comments { get; } = new CommentCollection();
        public DefinedNameCollection DefinedNames { get; } = new DefinedNameCollection();
        public ConditionalFormattingCollection ConditionalFormattings { get; }
        public ChartCollection Charts { get; }
        public PivotTableCollection PivotTables { get; } = new PivotTableCollection();
        public SparklineGroupCollection SparklineGroups { get; }
        public AutoFilter AutoFilter { get; } = new AutoFilter();

        /// <summary>A range by its A1 address; areas separated by commas.</summary>
        public CellRange this[string adresse] => new CellRange(this, adresse.Split(',').Select(a => Adresses.Rectangle(a.Trim())));

        internal CellData Donnees(int row, int column) =>
            _cellules.TryGetValue((row, column), out var donnees) ? donnees : _cellules[(row, column)] = new CellData();

        /// <summary>The smallest range holding every cell that has a value or a formula; null when there is none.</summary>
        public CellRange GetDataRange()
        {
            var remplies = _cellules.Where(p => !p.Value.Value.IsEmpty || p.Value.Formula != null).Select(p => p.Key).ToList();
            if (remplies.Count == 0)
                return null;
            return new CellRange(this, remplies.Min(p => p.Row), remplies.Min(p => p.Column), remplies.Max(p => p.Row), remplies.Max(p => p.Column));
        }

        internal CellRange GetUsedRange() => GetDataRange() ?? new CellRange(this, 0, 0, 0, 0);

        /// <summary>Moves the cells at or after debut by decalage rows (or columns); those from efface up to debut are dropped.</summary>
        internal void Decaler(bool isLignes, int debut, int decalage, int efface = int.MaxValue)
        {
            var cellules = _cellules.ToList();
            _cellules.Clear();
            foreach (var p in cellules)
            {
                var indice = isLignes ? p.Key.Row : p.Key.Column;
                if (indice >= efface && indice < debut)
                    continue;
                var nouvel = indice >= debut ? indice + decalage : indice;
                _cellules[isLignes ? (nouvel, p.Key.Column) : (p.Key.Row, nouvel)] = p.Value;
            }
        }

        public void MoveAfter(string nomFeuille)
        {
            var feuilles = Workbook.Worksheets;
            feuilles.Remove(this);
            feuilles.InsertSheet(feuilles.IndexOf(feuilles[nomFeuille]) + 1, this);
        }

        public void MoveTo(int index)
        {
            var feuilles = Workbook.Worksheets;
            feuilles.Remove(this);
            feuilles.InsertSheet(index, this);
        }

        internal IEnumerable<KeyValuePair<(int Row, int Column), CellData>> Contenu => _cellules.Where(p => !p.Value.Value.IsEmpty || p.Value.Formula != null);
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _feuilles = new List<Worksheet>();
        private Worksheet _active;

        internal WorksheetCollection(Workbook workbook) { _workbook = workbook; }

        public int Count => _feuilles.Count;
        public Worksheet this[int index] => _feuilles[index];
        public Worksheet this[string nom] => _feuilles.FirstOrDefault(f => string.Equals(f.Name, nom, StringComparison.OrdinalIgnoreCase));

        public Worksheet ActiveWorksheet
        {
            get => _active != null && _feuilles.Contains(_active) ? _active : _feuilles.FirstOrDefault();
            set => _active = value;
        }

        public Worksheet Add() => Add("Sheet" + (Count + 1));

        public Worksheet Add(string nom)
        {
            var feuille = new Worksheet(_workbook, nom);
            _feuilles.Add(feuille);
            return feuille;
        }

        public Worksheet Insert(int index, string nom)
        {
            var feuille = new Worksheet(_workbook, nom);
            _feuilles.Insert(index, feuille);
            return feuille;
        }

        internal void InsertSheet(int index, Worksheet feuille) => _feuilles.Insert(Math.Min(index, _feuilles.Count), feuille);

        public int IndexOf(Worksheet feuille) => _feuilles.IndexOf(feuille);
        public void Remove(Worksheet feuille) => _feuilles.Remove(feuille);
        public void RemoveAt(int index) => _feuilles.RemoveAt(index);
        internal void Clear() => _feuilles.Clear();
        public IEnumerator<Worksheet> GetEnumerator() => _feuilles.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    #endregion

    #region Names, properties, settings

    public class DefinedName
    {
        internal DefinedName(string name, string refersTo) { Name = name; RefersTo = refersTo; }
        public string Name { get; set; }
        public string RefersTo { get; set; }
        public string Comment { get; set; } = string.Empty;
        internal Workbook Workbook { get; set; }

        /// <summary>The range the name refers to: "Sheet!A1:B2" or "=Sheet!A1:B2".</summary>
        public CellRange Range
        {
            get
            {
                var reference = RefersTo?.TrimStart('=') ?? string.Empty;
                var separateur = reference.LastIndexOf('!');
                if (separateur < 0 || Workbook == null)
                    return null;
                var feuille = Workbook.Worksheets[reference.Substring(0, separateur).Trim('\'')];
                return feuille?[reference.Substring(separateur + 1)];
            }
        }
    }

    public class DefinedNameCollection : IEnumerable<DefinedName>
    {
        private readonly List<DefinedName> _noms = new List<DefinedName>();
        internal Workbook Workbook { get; set; }

        public int Count => _noms.Count;
        public DefinedName this[int index] => _noms[index];

        public DefinedName Add(string nom, string refersTo)
        {
            Remove(nom);
            var definedName = new DefinedName(nom, refersTo) { Workbook = Workbook };
            _noms.Add(definedName);
            return definedName;
        }

        public DefinedName GetDefinedName(string nom) => _noms.FirstOrDefault(n => string.Equals(n.Name, nom, StringComparison.OrdinalIgnoreCase));
        public bool Contains(string nom) => GetDefinedName(nom) != null;
        public bool Remove(string nom) => _noms.RemoveAll(n => string.Equals(n.Name, nom, StringComparison.OrdinalIgnoreCase)) > 0;
        public IEnumerator<DefinedName> GetEnumerator() => _noms.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DocumentCustomProperties
    {
        private readonly Dictionary<string, CellValue> _proprietes = new Dictionary<string, CellValue>();
        public IEnumerable<string> Names => _proprietes.Keys.ToList();
        public CellValue this[string nom]
        {
            get => _proprietes.TryGetValue(nom, out var valeur) ? valeur : CellValue.Empty;
            set => _proprietes[nom] = value;
        }
        public void Remove(string nom) => _proprietes.Remove(nom);
        public void Clear() => _proprietes.Clear();
        public int Count => _proprietes.Count;
    }

    public class DocumentProperties
    {
        public DocumentCustomProperties Custom { get; } = new DocumentCustomProperties();
    }

    public class DocumentSettings
    {
        public bool R1C1ReferenceStyle { get; set; }
    }

    public class CsvExportOptions
    {
        public TextQuotationMode QuotationMode { get; set; }
        public char TextQualifier { get; set; } = '"';
        public char ValueSeparator { get; set; } = ',';
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public Encoding Encoding { get; set; } = new UTF8Encoding(false);
        public bool WritePreamble { get; set; }
    }

    public class ExportOptions
    {
        public CsvExportOptions Csv { get; } = new CsvExportOptions();
    }

    public class WorkbookOptions
    {
        public ExportOptions Export { get; } = new ExportOptions();
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
    }

    #endregion

    #region Conditional formats

    public class ConditionalFormattingValue
    {
        internal ConditionalFormattingValue(ConditionalFormattingValueType type, string value) { ValueType = type; Value = value; }
        public ConditionalFormattingValueType ValueType { get; }
        public string Value { get; }
    }

    public class ConditionalFormattingIconSetValue : ConditionalFormattingValue
    {
        internal ConditionalFormattingIconSetValue(ConditionalFormattingValueType type, string value, ConditionalFormattingValueOperator op) : base(type, value) { ComparisonOperator = op; }
        public ConditionalFormattingValueOperator ComparisonOperator { get; }
    }

    /// <summary>A conditional format on a range. The engine does not evaluate it: it stores its rule and formatting.</summary>
    public abstract class ConditionalFormatting
    {
        protected ConditionalFormatting(CellRange range) { Range = range; }
        public CellRange Range { get; internal set; }
        public bool StopIfTrue { get; set; }
    }

    public abstract class ConditionalFormattingWithFormatting : ConditionalFormatting, ISupportsFormatting
    {
        protected ConditionalFormattingWithFormatting(CellRange range) : base(range) { }
        public Formatting Formatting { get; } = new Formatting();
    }

    public class ExpressionConditionalFormatting : ConditionalFormattingWithFormatting
    {
        internal ExpressionConditionalFormatting(CellRange range, ConditionalFormattingExpressionCondition condition, string value) : base(range) { Condition = condition; Value = value; }
        public ConditionalFormattingExpressionCondition Condition { get; }
        public string Value { get; }
    }

    public class FormulaExpressionConditionalFormatting : ConditionalFormattingWithFormatting
    {
        internal FormulaExpressionConditionalFormatting(CellRange range, string expression) : base(range) { Expression = expression; }
        public string Expression { get; }
    }

    public class TimePeriodConditionalFormatting : ConditionalFormattingWithFormatting
    {
        internal TimePeriodConditionalFormatting(CellRange range, ConditionalFormattingTimePeriod period) : base(range) { TimePeriod = period; }
        public ConditionalFormattingTimePeriod TimePeriod { get; }
    }

    public class SpecialConditionalFormatting : ConditionalFormattingWithFormatting
    {
        internal SpecialConditionalFormatting(CellRange range, ConditionalFormattingSpecialCondition condition) : base(range) { Condition = condition; }
        public ConditionalFormattingSpecialCondition Condition { get; }
    }

    public class RangeConditionalFormatting : ConditionalFormattingWithFormatting
    {
        internal RangeConditionalFormatting(CellRange range, ConditionalFormattingRangeCondition condition, string low, string high) : base(range) { Condition = condition; LowBound = low; HighBound = high; }
        public ConditionalFormattingRangeCondition Condition { get; }
        public string LowBound { get; }
        public string HighBound { get; }
    }

    public class TextConditionalFormatting : ConditionalFormattingWithFormatting
    {
        internal TextConditionalFormatting(CellRange range, ConditionalFormattingTextCondition condition, string text) : base(range) { Condition = condition; Text = text; }
        public ConditionalFormattingTextCondition Condition { get; }
        public string Text { get; }
    }

    public class AverageConditionalFormatting : ConditionalFormattingWithFormatting
    {
        internal AverageConditionalFormatting(CellRange range, ConditionalFormattingAverageCondition condition) : base(range) { Condition = condition; }
        public ConditionalFormattingAverageCondition Condition { get; }
    }

    public class RankConditionalFormatting : ConditionalFormattingWithFormatting
    {
        internal RankConditionalFormatting(CellRange range, ConditionalFormattingRankCondition condition, int rank) : base(range) { Condition = condition; Rank = rank; }
        public ConditionalFormattingRankCondition Condition { get; }
        public int Rank { get; }
    }

    public class DataBarConditionalFormatting : ConditionalFormatting
    {
        internal DataBarConditionalFormatting(CellRange range, ConditionalFormattingValue low, ConditionalFormattingValue high, Color color) : base(range) { LowBound = low; HighBound = high; Color = color; }
        public ConditionalFormattingValue LowBound { get; }
        public ConditionalFormattingValue HighBound { get; }
        public Color Color { get; set; }
        public bool ShowValue { get; set; } = true;
    }

    public class ColorScale2ConditionalFormatting : ConditionalFormatting
    {
        internal ColorScale2ConditionalFormatting(CellRange range, ConditionalFormattingValue min, Color minColor, ConditionalFormattingValue max, Color maxColor) : base(range)
        { MinPoint = min; MinPointColor = minColor; MaxPoint = max; MaxPointColor = maxColor; }
        public ConditionalFormattingValue MinPoint { get; }
        public Color MinPointColor { get; set; }
        public ConditionalFormattingValue MaxPoint { get; }
        public Color MaxPointColor { get; set; }
    }

    public class ColorScale3ConditionalFormatting : ColorScale2ConditionalFormatting
    {
        internal ColorScale3ConditionalFormatting(CellRange range, ConditionalFormattingValue min, Color minColor, ConditionalFormattingValue mid, Color midColor, ConditionalFormattingValue max, Color maxColor)
            : base(range, min, minColor, max, maxColor) { MidPoint = mid; MidPointColor = midColor; }
        public ConditionalFormattingValue MidPoint { get; }
        public Color MidPointColor { get; set; }
    }

    public class IconSetConditionalFormatting : ConditionalFormatting
    {
        internal IconSetConditionalFormatting(CellRange range, IconSetType iconSet, ConditionalFormattingIconSetValue[] points) : base(range) { IconSet = iconSet; Values = points; }
        public IconSetType IconSet { get; }
        public ConditionalFormattingIconSetValue[] Values { get; }
        public bool Reversed { get; set; }
        public bool ShowValue { get; set; } = true;
    }

    public class ConditionalFormattingCollection : IEnumerable<ConditionalFormatting>
    {
        private readonly Worksheet _worksheet;
        private readonly List<ConditionalFormatting> _formats = new List<ConditionalFormatting>();

        internal ConditionalFormattingCollection(Worksheet worksheet) { _worksheet = worksheet; }

        public int Count => _formats.Count;
        public ConditionalFormatting this[int index] => _formats[index];

        private T Ajouter<T>(T format) where T : ConditionalFormatting { _formats.Add(format); return format; }

        public ConditionalFormattingValue CreateValue(ConditionalFormattingValueType type, string value = null) => new ConditionalFormattingValue(type, value);
        public ConditionalFormattingIconSetValue CreateIconSetValue(ConditionalFormattingValueType type, string value, ConditionalFormattingValueOperator op) => new ConditionalFormattingIconSetValue(type, value, op);

        public ExpressionConditionalFormatting AddExpressionConditionalFormatting(CellRange range, ConditionalFormattingExpressionCondition condition, string value) => Ajouter(new ExpressionConditionalFormatting(range, condition, value));
        public FormulaExpressionConditionalFormatting AddFormulaExpressionConditionalFormatting(CellRange range, string expression) => Ajouter(new FormulaExpressionConditionalFormatting(range, expression));
        public TimePeriodConditionalFormatting AddTimePeriodConditionalFormatting(CellRange range, ConditionalFormattingTimePeriod period) => Ajouter(new TimePeriodConditionalFormatting(range, period));
        public SpecialConditionalFormatting AddSpecialConditionalFormatting(CellRange range, ConditionalFormattingSpecialCondition condition) => Ajouter(new SpecialConditionalFormatting(range, condition));
        public RangeConditionalFormatting AddRangeConditionalFormatting(CellRange range, ConditionalFormattingRangeCondition condition, string low, string high) => Ajouter(new RangeConditionalFormatting(range, condition, low, high));
        public TextConditionalFormatting AddTextConditionalFormatting(CellRange range, ConditionalFormattingTextCondition condition, string text) => Ajouter(new TextConditionalFormatting(range, condition, text));
        public AverageConditionalFormatting AddAverageConditionalFormatting(CellRange range, ConditionalFormattingAverageCondition condition) => Ajouter(new AverageConditionalFormatting(range, condition));
        public RankConditionalFormatting AddRankConditionalFormatting(CellRange range, ConditionalFormattingRankCondition condition, int rank) => Ajouter(new RankConditionalFormatting(range, condition, rank));
        public DataBarConditionalFormatting AddDataBarConditionalFormatting(CellRange range, ConditionalFormattingValue low, ConditionalFormattingValue high, Color color) => Ajouter(new DataBarConditionalFormatting(range, low, high, color));
        public ColorScale2ConditionalFormatting AddColorScale2ConditionalFormatting(CellRange range, ConditionalFormattingValue min, Color minColor, ConditionalFormattingValue max, Color maxColor) => Ajouter(new ColorScale2ConditionalFormatting(range, min, minColor, max, maxColor));
        public ColorScale3ConditionalFormatting AddColorScale3ConditionalFormatting(CellRange range, ConditionalFormattingValue min, Color minColor, ConditionalFormattingValue mid, Color midColor, ConditionalFormattingValue max, Color maxColor) => Ajouter(new ColorScale3ConditionalFormatting(range, min, minColor, mid, midColor, max, maxColor));
        public IconSetConditionalFormatting AddIconSetConditionalFormatting(CellRange range, IconSetType iconSet, ConditionalFormattingIconSetValue[] points) => Ajouter(new IconSetConditionalFormatting(range, iconSet, points));

        public void Remove(ConditionalFormatting format) => _formats.Remove(format);

        /// <summary>Removes the conditional formats that touch the range.</summary>
        public void Remove(CellRange range) => _formats.RemoveAll(f => f.Range.IsIntersecting(range));

        public IEnumerator<ConditionalFormatting> GetEnumerator() => _formats.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    #endregion

    #region Sparklines and pivot tables

    public class SparklineGroup
    {
        internal SparklineGroup(CellRange location, CellRange data, SparklineGroupType type) { Location = location; DataRange = data; Type = type; }
        public CellRange Location { get; }
        public CellRange DataRange { get; }
        public SparklineGroupType Type { get; set; }
        public Color SeriesColor { get; set; } = Color.Empty;
        public double LineWeight { get; set; } = 0.75;
        public bool ShowHidden { get; set; }
        public DisplayBlanksAs DisplayBlanksAs { get; set; }
    }

    public class SparklineGroupCollection : IEnumerable<SparklineGroup>
    {
        private readonly List<SparklineGroup> _groupes = new List<SparklineGroup>();
        internal SparklineGroupCollection(Worksheet worksheet) { }
        public SparklineGroup Add(CellRange location, CellRange data, SparklineGroupType type)
        {
            var groupe = new SparklineGroup(location, data, type);
            _groupes.Add(groupe);
            return groupe;
        }
        public SparklineGroup GetSparklineGroup(Cell cell) => _groupes.FirstOrDefault(g => g.Location.IsIntersecting(cell));
        public void Remove(SparklineGroup groupe) => _groupes.Remove(groupe);
        public int Count => _groupes.Count;
        public IEnumerator<SparklineGroup> GetEnumerator() => _groupes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PivotCache
    {
        public PivotCacheType CacheType { get; set; }
        public DateTime RefreshDate { get; private set; }
        public void Refresh() => RefreshDate = DateTime.Now;
    }

    public class PivotLocation
    {
        internal PivotLocation(CellRange range) { DataRange = range; }
        public CellRange DataRange { get; }
    }

    public class PivotTable
    {
        internal PivotTable(string name, CellRange location) { Name = name; Location = new PivotLocation(location); }
        public string Name { get; set; }
        public PivotCache Cache { get; } = new PivotCache();
        public PivotLocation Location { get; }
    }

    public class PivotTableCollection : IEnumerable<PivotTable>
    {
        private readonly List<PivotTable> _tables = new List<PivotTable>();
        public PivotTable this[string name] => _tables.FirstOrDefault(t => t.Name == name);
        public PivotTable this[int index] => _tables[index];
        public int Count => _tables.Count;
        public PivotTable Add(CellRange location, string name)
        {
            var table = new PivotTable(name, location);
            _tables.Add(table);
            return table;
        }
        public void Remove(PivotTable table) => _tables.Remove(table);
        public IEnumerator<PivotTable> GetEnumerator() => _tables.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    #endregion

    #region Workbook

    public class Workbook : IDisposable
    {
        public Workbook()
        {
            Worksheets = new WorksheetCollection(this);
            DefinedNames.Workbook = this;
            Worksheets.Add("Sheet1");
        }

        public WorksheetCollection Worksheets { get; }
        public DefinedNameCollection DefinedNames { get; } = new DefinedNameCollection();
        public DocumentProperties DocumentProperties { get; } = new DocumentProperties();
        public DocumentSettings DocumentSettings { get; } = new DocumentSettings();
        public WorkbookOptions Options { get; } = new WorkbookOptions();
        public FormulaEngine FormulaEngine { get; } = new FormulaEngine();
        public string Path { get; private set; } = string.Empty;

        public void BeginUpdate() { }
        public void EndUpdate() { }

        /// <summary>No formula engine: formulas keep their text and nothing is computed.</summary>
        public void Calculate() { }
        public void CalculateFull() { }

        public void LoadDocument(string chemin)
        {
            using (var stream = File.OpenRead(chemin))
                LoadDocument(stream, System.IO.Path.GetExtension(chemin).Equals(".csv", StringComparison.OrdinalIgnoreCase) ? DocumentFormat.Csv : DocumentFormat.Xlsx);
            Path = chemin;
        }

        public Task LoadDocumentAsync(string chemin, CancellationToken cancellationToken) =>
            Task.Run(() => { cancellationToken.ThrowIfCancellationRequested(); LoadDocument(chemin); }, cancellationToken);

        public void LoadDocument(Stream stream) => LoadDocument(stream, DocumentFormat.Xlsx);

        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            using var lecteur = new StreamReader(stream, Encoding.UTF8, true, 4096, true);
            if (format == DocumentFormat.Csv)
                Stockage.LireCsv(this, lecteur);
            else
                Stockage.Lire(this, lecteur);
        }

        public void SaveDocument(string chemin, DocumentFormat format)
        {
            using (var stream = File.Create(chemin))
                SaveDocument(stream, format);
            Path = chemin;
        }

        public void SaveDocument(string chemin) => SaveDocument(chemin, DocumentFormat.Xlsx);

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            if (format == DocumentFormat.Csv)
            {
                var csv = Options.Export.Csv;
                using var ecrivain = new StreamWriter(stream, new UTF8Encoding(csv.WritePreamble), 4096, true);
                Stockage.EcrireCsv(Worksheets.ActiveWorksheet, ecrivain, csv);
            }
            else
            {
                using var ecrivain = new StreamWriter(stream, new UTF8Encoding(false), 4096, true);
                Stockage.Ecrire(this, ecrivain);
            }
        }

        /// <summary>Writes the sheet as an HTML table of its cells' text.</summary>
        public void ExportToHtml(string chemin, Worksheet worksheet)
        {
            var html = new StringBuilder("<html><body><table>");
            var range = worksheet.GetDataRange();
            if (range != null)
                for (var r = range.TopRowIndex; r <= range.BottomRowIndex; r++)
                {
                    html.Append("<tr>");
                    for (var c = range.LeftColumnIndex; c <= range.RightColumnIndex; c++)
                        html.Append("<td>").Append(System.Net.WebUtility.HtmlEncode(worksheet.Cells[r, c].Value.TextValue)).Append("</td>");
                    html.Append("</tr>");
                }
            File.WriteAllText(chemin, html.Append("</table></body></html>").ToString());
        }

        /// <summary>A PDF needs a renderer, which this stand-in does not have.</summary>
        public void ExportToPdf(string chemin) => throw new NotSupportedException(nameof(ExportToPdf));

        public void Dispose() { }
    }

    /// <summary>The stand-in's own document form: one line per sheet, name or cell, tab separated.</summary>
    internal static class Stockage
    {
        public static void Ecrire(Workbook workbook, TextWriter ecrivain)
        {
            foreach (var feuille in workbook.Worksheets)
            {
                ecrivain.WriteLine("S\t" + Echapper(feuille.Name));
                foreach (var p in feuille.Contenu.OrderBy(p => p.Key.Row).ThenBy(p => p.Key.Column))
                    ecrivain.WriteLine(string.Join("\t", "C", p.Key.Row, p.Key.Column, (int)p.Value.Value.Type,
                        Echapper(Texte(p.Value.Value)), Echapper(p.Value.Formula ?? string.Empty), Echapper(p.Value.Formatting.NumberFormat)));
                foreach (var commentaire in feuille.Comments)
                    ecrivain.WriteLine(string.Join("\t", "M", commentaire.Range.TopRowIndex, commentaire.Range.LeftColumnIndex, Echapper(commentaire.Author), Echapper(commentaire.Text)));
            }
            foreach (var nom in workbook.DefinedNames)
                ecrivain.WriteLine("N\t" + Echapper(nom.Name) + "\t" + Echapper(nom.RefersTo));
            foreach (var nom in workbook.DocumentProperties.Custom.Names)
                ecrivain.WriteLine("P\t" + Echapper(nom) + "\t" + Echapper(workbook.DocumentProperties.Custom[nom].TextValue));
        }

        public static void Lire(Workbook workbook, TextReader lecteur)
        {
            workbook.Worksheets.Clear();
            Worksheet feuille = null;
            for (var ligne = lecteur.ReadLine(); ligne != null; ligne = lecteur.ReadLine())
            {
                var champs = ligne.Split('\t').Select(Restaurer).ToArray();
                switch (champs[0])
                {
                    case "S":
                        feuille = workbook.Worksheets.Add(champs[1]);
                        break;
                    case "C":
                        var donnees = feuille.Donnees(int.Parse(champs[1], CultureInfo.InvariantCulture), int.Parse(champs[2], CultureInfo.InvariantCulture));
                        donnees.Value = Valeur((CellValueType)int.Parse(champs[3], CultureInfo.InvariantCulture), champs[4]);
                        donnees.Formula = champs[5].Length == 0 ? null : champs[5];
                        donnees.Formatting.NumberFormat = champs[6];
                        break;
                    case "M":
                        feuille.Comments.Add(feuille.Cells[int.Parse(champs[1], CultureInfo.InvariantCulture), int.Parse(champs[2], CultureInfo.InvariantCulture)], champs[3], champs[4]);
                        break;
                    case "N":
                        workbook.DefinedNames.Add(champs[1], champs[2]);
                        break;
                    case "P":
                        workbook.DocumentProperties.Custom[champs[1]] = champs[2];
                        break;
                    default:
                        throw new FormatException(ligne);
                }
            }
            if (workbook.Worksheets.Count == 0)
                workbook.Worksheets.Add("Sheet1");
        }

        public static void EcrireCsv(Worksheet feuille, TextWriter ecrivain, CsvExportOptions options)
        {
            var range = feuille?.GetDataRange();
            if (range == null)
                return;
            for (var r = range.TopRowIndex; r <= range.BottomRowIndex; r++)
            {
                var valeurs = new List<string>();
                for (var c = range.LeftColumnIndex; c <= range.RightColumnIndex; c++)
                {
                    var valeur = feuille.Cells[r, c].Value;
                    var texte = valeur.IsNumeric ? valeur.NumericValue.ToString(options.Culture) : valeur.IsDateTime ? valeur.DateTimeValue.ToString(options.Culture) : valeur.TextValue;
                    var guillemets = options.QuotationMode == TextQuotationMode.Always || texte.Contains(options.ValueSeparator) || texte.Contains(options.TextQualifier);
                    valeurs.Add(guillemets && options.QuotationMode != TextQuotationMode.Never
                        ? options.TextQualifier + texte.Replace(options.TextQualifier.ToString(), new string(options.TextQualifier, 2)) + options.TextQualifier
                        : texte);
                }
                ecrivain.WriteLine(string.Join(options.ValueSeparator, valeurs));
            }
        }

        public static void LireCsv(Workbook workbook, TextReader lecteur)
        {
            var feuille = workbook.Worksheets.ActiveWorksheet;
            var r = 0;
            for (var ligne = lecteur.ReadLine(); ligne != null; ligne = lecteur.ReadLine(), r++)
            {
                var champs = ligne.Split(',');
                for (var c = 0; c < champs.Length; c++)
                    feuille.Donnees(r, c).Value = double.TryParse(champs[c], NumberStyles.Any, CultureInfo.InvariantCulture, out var nombre) ? nombre : champs[c].Trim('"');
            }
        }

        private static string Texte(CellValue valeur) => valeur.Type switch
        {
            CellValueType.Numeric => valeur.NumericValue.ToString("R", CultureInfo.InvariantCulture),
            CellValueType.DateTime => valeur.DateTimeValue.ToString("O", CultureInfo.InvariantCulture),
            CellValueType.Boolean => valeur.BooleanValue ? "1" : "0",
            _ => valeur.TextValue,
        };

        private static CellValue Valeur(CellValueType type, string texte) => type switch
        {
            CellValueType.None => CellValue.Empty,
            CellValueType.Numeric => double.Parse(texte, CultureInfo.InvariantCulture),
            CellValueType.DateTime => DateTime.Parse(texte, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
            CellValueType.Boolean => texte == "1",
            CellValueType.Error => CellValue.FromError(texte),
            _ => texte,
        };

        private static string Echapper(string texte) => (texte ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Restaurer(string texte)
        {
            var resultat = new StringBuilder(texte.Length);
            for (var i = 0; i < texte.Length; i++)
            {
                if (texte[i] == '\\' && i + 1 < texte.Length)
                {
                    var suivant = texte[++i];
                    resultat.Append(suivant == 't' ? '\t' : suivant == 'n' ? '\n' : suivant == 'r' ? '\r' : suivant);
                }
                else
                    resultat.Append(texte[i]);
            }
            return resultat.ToString();
        }
    }

    #endregion
}

namespace DevExpress.Spreadsheet.Formulas
{
    public class ExpressionContext
    {
        public CultureInfo Culture { get; set; }
    }

    /// <summary>Reads a formula's text; there is no calculation.</summary>
    public class ParsedExpression
    {
        private readonly string _texte;
        internal ParsedExpression(string texte) { _texte = texte; }
        public override string ToString() => _texte;
    }
}

namespace DevExpress.Spreadsheet
{
    public class FormulaEngine
    {
        /// <summary>The formula as written, without its leading "=" (the stand-in has no parser).</summary>
        public Formulas.ParsedExpression Parse(string formule, Formulas.ExpressionContext context) =>
            new Formulas.ParsedExpression((formule ?? string.Empty).TrimStart('='));
    }
}

namespace DevExpress.XtraSpreadsheet.Export
{
    public enum TextQuotationMode { Auto, Always, Never }
}

namespace DevExpress.Drawing
{
    /// <summary>Fonts added to the documents' rendering.</summary>
    public sealed class DXFontRepository
    {
        public static DXFontRepository Instance { get; } = new DXFontRepository();
        private readonly List<string> _fichiers = new List<string>();
        public void AddFont(string cheminFichier) => _fichiers.Add(cheminFichier);
    }
}

namespace DevExpress.Drawing.Internal
{
    /// <summary>Choice of the drawing engine; nothing is drawn here.</summary>
    public static class DXDrawingEngine
    {
        public static void ForceSkia() { }
    }
}
