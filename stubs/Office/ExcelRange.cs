// Stand-in for Excel's Range (Microsoft.Office.Interop.Excel): one or more rectangles of a sheet,
// reading and writing the sheet's cell store.
using System.Globalization;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>What a range answers under its own type name: a range taken from it (Range["A1"] is its first cell).</summary>
    public abstract class _RangeBase
    {
        public RangeIndexer Range => new RangeIndexer(() => ((Range)this).Worksheet, (Range)this);
    }

    public class Range : _RangeBase, System.Collections.IEnumerable
    {
        internal readonly List<Zone> AreaList;

        internal Range(Worksheet sheet, Zone zone) : this(sheet, new List<Zone> { zone }) { }

        internal Range(Worksheet sheet, List<Zone> zones)
        {
            Worksheet = sheet;
            AreaList = zones;
        }

        private Zone First => AreaList[0];

        public Worksheet Worksheet { get; }
        public object Parent => Worksheet;
        public Application Application => Worksheet.Application;
        public int Row => First.R1;
        public int Column => First.C1;
        public int Count => _lines ? LineCount : AreaList.Sum(z => (z.R2 - z.R1 + 1) * (z.C2 - z.C1 + 1));
        public long CountLarge => Count;

        public Areas Areas => new Areas(AreaList.Select(z => new Range(Worksheet, z)).ToList());

        /// <summary>The rows of the first area, each a range.</summary>
        public Range Rows => new Range(Worksheet, AreaList) { _lines = true, _byRows = true };
        public Range Columns => new Range(Worksheet, AreaList) { _lines = true, _byRows = false };
        private bool _lines;
        private bool _byRows;

        public Range Cells => this;

        /// <summary>The cell at that row and column from the first area's corner (or the row/column when taken from Rows/Columns).</summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Range this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                int i = Convert.ToInt32(RowIndex);
                if (ColumnIndex == null || ColumnIndex == Type.Missing)
                {
                    if (_lines && _byRows) return new Range(Worksheet, new Zone(First.R1 + i - 1, First.C1, First.R1 + i - 1, First.C2));
                    if (_lines) return new Range(Worksheet, new Zone(First.R1, First.C1 + i - 1, First.R2, First.C1 + i - 1));
                    int width = First.C2 - First.C1 + 1;
                    return new Range(Worksheet, new Zone(First.R1 + (i - 1) / width, First.C1 + (i - 1) % width, First.R1 + (i - 1) / width, First.C1 + (i - 1) % width));
                }
                int r = First.R1 + i - 1, c = First.C1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Worksheet, new Zone(r, c, r, c));
            }
        }

        public Range Item(object RowIndex, object ColumnIndex = null) => this[RowIndex, ColumnIndex];

        internal IEnumerable<Range> CellsList()
        {
            foreach (var z in AreaList)
                for (int r = z.R1; r <= LastRow(z); r++)
                    for (int c = z.C1; c <= LastColumn(z); c++)
                        yield return new Range(Worksheet, new Zone(r, c, r, c));
        }

        /// <summary>The last row (column) of the zone, or of what the sheet uses when the zone takes whole columns (rows).</summary>
        private int LastRow(Zone z) => z.R2 < _Worksheet.MaxRows ? z.R2 : Math.Max(z.R1, LastUsedRow());
        private int LastColumn(Zone z) => z.C2 < _Worksheet.MaxColumns ? z.C2 : Math.Max(z.C1, LastUsedColumn());

        private int LastUsedRow() => Worksheet.Store.Keys.Select(k => k.Item1).DefaultIfEmpty(1).Max();
        private int LastUsedColumn() => Worksheet.Store.Keys.Select(k => k.Item2).DefaultIfEmpty(1).Max();

        /// <summary>Cells, or rows and columns when taken from Rows or Columns.</summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (_lines)
            {
                int n = _byRows ? First.R2 - First.R1 + 1 : First.C2 - First.C1 + 1;
                return Enumerable.Range(1, n).Select(i => this[i]).ToList().GetEnumerator();
            }
            return CellsList().ToList().GetEnumerator();
        }

        // Count of Rows/Columns is the number of lines.
        internal int LineCount => _byRows ? First.R2 - First.R1 + 1 : First.C2 - First.C1 + 1;

        public Range EntireRow => new Range(Worksheet, AreaList.Select(z => new Zone(z.R1, 1, z.R2, _Worksheet.MaxColumns)).ToList());
        public Range EntireColumn => new Range(Worksheet, AreaList.Select(z => new Zone(1, z.C1, _Worksheet.MaxRows, z.C2)).ToList());

        public Range get_Offset(object RowOffset = null, object ColumnOffset = null)
        {
            int dr = RowOffset is null || RowOffset == Type.Missing ? 0 : Convert.ToInt32(RowOffset);
            int dc = ColumnOffset is null || ColumnOffset == Type.Missing ? 0 : Convert.ToInt32(ColumnOffset);
            return new Range(Worksheet, new Zone(First.R1 + dr, First.C1 + dc, First.R2 + dr, First.C2 + dc));
        }

        public Range get_Resize(object RowSize = null, object ColumnSize = null)
        {
            int h = RowSize is null || RowSize == Type.Missing ? First.R2 - First.R1 + 1 : Convert.ToInt32(RowSize);
            int w = ColumnSize is null || ColumnSize == Type.Missing ? First.C2 - First.C1 + 1 : Convert.ToInt32(ColumnSize);
            return new Range(Worksheet, new Zone(First.R1, First.C1, First.R1 + h - 1, First.C1 + w - 1));
        }

        public Range get_Range(object Cell1, object Cell2 = null) => new RangeIndexer(() => Worksheet)[Cell1, Cell2];

        #region Values

        /// <summary>A single cell's value, or a 1-based array of the first area's values.</summary>
        public object Value
        {
            get => Read(c => c?.Value);
            set => Write(value, (cell, v) => { cell.Value = v is string s && s.StartsWith('=') ? null : v; cell.Formula = v is string f && f.StartsWith('=') ? f : null; });
        }

        public object Value2
        {
            get => Read(c => c?.Value is DateTime d ? d.ToOADate() : c?.Value);
            set => Value = value;
        }

        public dynamic get_Value(object RangeValueDataType = null) => Value;
        public void set_Value(object RangeValueDataType, object value) => Value = value;

        public object Formula
        {
            get => Read(c => c?.Formula ?? Convert.ToString(c?.Value, CultureInfo.InvariantCulture) ?? string.Empty);
            set => Value = value;
        }

        public dynamic FormulaLocal { get => Formula; set => Formula = value; }
        public dynamic FormulaR1C1 { get => Formula; set => Formula = value; }
        public dynamic FormulaArray { get => Formula; set => Formula = value; }
        public bool HasFormula => CellsList().Any(c => Worksheet.Cell(c.Row, c.Column, false)?.Formula != null);

        public object NumberFormat
        {
            get => Read(c => c?.NumberFormat ?? "General", scalarIfSame: true);
            set => Write(value, (cell, v) => cell.NumberFormat = v);
        }

        public dynamic NumberFormatLocal { get => NumberFormat; set => NumberFormat = value; }

        /// <summary>The first cell's value as text.</summary>
        public string Text
        {
            get
            {
                var value = Worksheet.GetValue(Row, Column);
                return value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : Convert.ToString(value) ?? string.Empty;
            }
        }

        private object Read(Func<Cellule, object> read, bool scalarIfSame = false)
        {
            var z = First;
            if (z.R1 == z.R2 && z.C1 == z.C2) return read(Worksheet.Cell(z.R1, z.C1, false));
            int rows = LastRow(z) - z.R1 + 1;
            int cols = LastColumn(z) - z.C1 + 1;
            var array = (object[,])Array.CreateInstance(typeof(object), new[] { rows, cols }, new[] { 1, 1 });
            for (int r = 1; r <= rows; r++)
                for (int c = 1; c <= cols; c++)
                    array[r, c] = read(Worksheet.Cell(z.R1 + r - 1, z.C1 + c - 1, false));
            if (scalarIfSame)
            {
                var values = array.Cast<object>().Distinct().ToList();
                return values.Count == 1 ? values[0] : null;
            }
            return array;
        }

        private void Write(object value, Action<Cellule, object> write)
        {
            foreach (var z in AreaList)
            {
                if (value is Array array && array.Rank == 2)
                {
                    int lr = array.GetLowerBound(0), lc = array.GetLowerBound(1);
                    for (int r = 0; r < array.GetLength(0) && z.R1 + r <= z.R2; r++)
                        for (int c = 0; c < array.GetLength(1) && z.C1 + c <= z.C2; c++)
                            write(Worksheet.Cell(z.R1 + r, z.C1 + c, true), array.GetValue(lr + r, lc + c));
                }
                else
                {
                    var v = value == Type.Missing ? null : value;
                    for (int r = z.R1; r <= LastRow(z); r++)
                        for (int c = z.C1; c <= LastColumn(z); c++)
                            write(Worksheet.Cell(r, c, true), v);
                }
            }
        }

        public dynamic ClearContents()
        {
            foreach (var c in CellsList()) { var cell = Worksheet.Cell(c.Row, c.Column, false); if (cell != null) { cell.Value = null; cell.Formula = null; } }
            return true;
        }

        public dynamic ClearFormats()
        {
            foreach (var c in CellsList()) { var cell = Worksheet.Cell(c.Row, c.Column, false); if (cell != null) { cell.Format = new CellFormat(); cell.NumberFormat = "General"; } }
            FormatConditions.Delete();
            return true;
        }

        public dynamic Clear()
        {
            ClearContents();
            ClearFormats();
            ClearComments();
            return true;
        }

        public void ClearComments()
        {
            foreach (var c in CellsList()) { var cell = Worksheet.Cell(c.Row, c.Column, false); if (cell != null) cell.Comment = null; }
        }

        public Comment Comment => Worksheet.Cell(Row, Column, false)?.Comment;

        public Comment AddComment(object Text = null)
        {
            var cell = Worksheet.Cell(Row, Column, true);
            if (cell.Comment != null) throw new System.Runtime.InteropServices.COMException("The cell already has a comment.", unchecked((int)0x800A03EC));
            cell.Comment = new Comment(Convert.ToString(Text)) { Owner = new Range(Worksheet, new Zone(Row, Column, Row, Column)) };
            return cell.Comment;
        }

        #endregion

        #region Address

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
        {
            bool rAbs = RowAbsolute is not false, cAbs = ColumnAbsolute is not false;
            string Cell(int r, int c, bool full)
                => (cAbs ? "$" : "") + _Worksheet.ColumnName(c) + (rAbs ? "$" : "") + r;
            string Area(Zone z)
            {
                if (z.R1 == 1 && z.R2 == _Worksheet.MaxRows) return (cAbs ? "$" : "") + _Worksheet.ColumnName(z.C1) + ":" + (cAbs ? "$" : "") + _Worksheet.ColumnName(z.C2);
                if (z.C1 == 1 && z.C2 == _Worksheet.MaxColumns) return (rAbs ? "$" : "") + z.R1 + ":" + (rAbs ? "$" : "") + z.R2;
                return z.R1 == z.R2 && z.C1 == z.C2 ? Cell(z.R1, z.C1, true) : Cell(z.R1, z.C1, true) + ":" + Cell(z.R2, z.C2, true);
            }
            var address = string.Join(",", AreaList.Select(Area));
            return External is true ? "'" + Worksheet.Name + "'!" + address : address;
        }

        public string Address => get_Address();
        public string get_AddressLocal(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
            => get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);

        /// <summary>The workbook name whose range is exactly this one, if any.</summary>
        public dynamic Name
        {
            get
            {
                var address = get_Address();
                return Worksheet.Parent.AllNames.FirstOrDefault(n => n.RefersToRange.Worksheet == Worksheet && n.RefersToRange.get_Address() == address);
            }
            set => Worksheet.Parent.Names.Add(value, this);
        }

        #endregion

        #region Merges

        public dynamic MergeCells
        {
            get => Worksheet.MergeAt(Row, Column) is Zone z && AreaList.All(a => z.Intersects(a));
            set { if (value is true) Merge(); else UnMerge(); }
        }

        public Range MergeArea => Worksheet.MergeAt(Row, Column) is Zone z ? new Range(Worksheet, z) : new Range(Worksheet, new Zone(Row, Column, Row, Column));

        public void Merge(object Across = null)
        {
            foreach (var z in AreaList)
            {
                Worksheet.Merges.RemoveAll(m => m.Intersects(z));
                Worksheet.Merges.Add(z);
                // Excel keeps only the top-left value of a merged area.
                foreach (var key in Worksheet.Store.Keys.Where(k => z.Contains(k.Item1, k.Item2) && k != (z.R1, z.C1)).ToList())
                    Worksheet.Store[key].Value = null;
            }
        }

        public void UnMerge()
        {
            foreach (var z in AreaList) Worksheet.Merges.RemoveAll(m => m.Intersects(z));
        }

        #endregion

        #region Rows and columns

        public dynamic Insert(object Shift = null, object CopyOrigin = null)
        {
            var z = First;
            bool rows = Shift is XlInsertShiftDirection.xlShiftDown || (Shift is null or System.Reflection.Missing && z.C1 == 1 && z.C2 == _Worksheet.MaxColumns);
            Worksheet.Shift(rows, rows ? z.R1 : z.C1, rows ? z.R2 - z.R1 + 1 : z.C2 - z.C1 + 1);
            return true;
        }

        public dynamic Delete(object Shift = null)
        {
            var z = First;
            bool rows = Shift is XlDeleteShiftDirection.xlShiftUp || (Shift is null or System.Reflection.Missing && z.C1 == 1 && z.C2 == _Worksheet.MaxColumns);
            Worksheet.Shift(rows, rows ? z.R1 : z.C1, -(rows ? z.R2 - z.R1 + 1 : z.C2 - z.C1 + 1));
            return true;
        }

        public object RowHeight
        {
            get => Worksheet.RowHeight(Row);
            set { for (int r = First.R1; r <= Math.Min(First.R2, 100000); r++) Worksheet.RowHeights[r] = Convert.ToDouble(value); }
        }

        public object ColumnWidth
        {
            get => Worksheet.ColumnWidth(Column);
            set { for (int c = First.C1; c <= First.C2; c++) Worksheet.ColumnWidths[c] = Convert.ToDouble(value); }
        }

        /// <summary>Column widths are in characters of about 5.25 points.</summary>
        public dynamic Width => Enumerable.Range(First.C1, First.C2 - First.C1 + 1).Sum(c => Worksheet.ColumnWidth(c) * 5.25);
        public dynamic Height => Enumerable.Range(First.R1, Math.Min(First.R2, 100000) - First.R1 + 1).Sum(r => Worksheet.RowHeight(r));
        public dynamic Left => Enumerable.Range(1, First.C1 - 1).Sum(c => Worksheet.ColumnWidth(c) * 5.25);
        public dynamic Top => Enumerable.Range(1, First.R1 - 1).Sum(r => Worksheet.RowHeight(r));

        public dynamic AutoFit()
        {
            foreach (var z in AreaList)
                for (int c = z.C1; c <= Math.Min(z.C2, LastUsedColumn()); c++)
                {
                    var longest = Worksheet.Store.Where(kv => kv.Key.Item2 == c && z.Contains(kv.Key.Item1, c)).Select(kv => Convert.ToString(kv.Value.Value)?.Length ?? 0).DefaultIfEmpty(0).Max();
                    Worksheet.ColumnWidths[c] = Math.Max(_Worksheet.StandardWidth, longest + 1);
                }
            return true;
        }

        public dynamic Group(object Start = null, object End = null, object By = null, object Periods = null)
        {
            var z = First;
            bool rows = _lines ? _byRows : z.C1 == 1 && z.C2 == _Worksheet.MaxColumns;
            var levels = rows ? Worksheet.RowLevels : Worksheet.ColumnLevels;
            for (int i = rows ? z.R1 : z.C1; i <= (rows ? z.R2 : z.C2); i++) levels[i] = levels.GetValueOrDefault(i) + 1;
            return true;
        }

        public dynamic ClearOutline()
        {
            foreach (var z in AreaList)
            {
                for (int r = z.R1; r <= Math.Min(z.R2, 100000); r++) Worksheet.RowLevels.Remove(r);
                for (int c = z.C1; c <= z.C2; c++) Worksheet.ColumnLevels.Remove(c);
            }
            return true;
        }

        public dynamic OutlineLevel => _lines && !_byRows ? Worksheet.ColumnLevels.GetValueOrDefault(Column) + 1 : Worksheet.RowLevels.GetValueOrDefault(Row) + 1;

        public dynamic Hidden { get; set; } = false;

        #endregion

        #region Selection and clipboard

        public dynamic Select()
        {
            Worksheet.Parent.ActiveWindow.Select(this);
            return true;
        }

        public dynamic Activate() => Select();

        public dynamic CopyPicture(XlPictureAppearance Appearance = XlPictureAppearance.xlScreen, XlCopyPictureFormat Format = XlCopyPictureFormat.xlPicture)
        {
            Application.PictureClipboard = this;
            return true;
        }

        internal static Range Clipboard;

        public dynamic Copy(object Destination = null)
        {
            if (Destination is Range target) { Clipboard = this; target.PasteSpecial(XlPasteType.xlPasteAll); }
            else Clipboard = this;
            return true;
        }

        /// <summary>Pastes the copied cells' values, formats or both at this range's corner.</summary>
        public dynamic PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteAll, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone, object SkipBlanks = null, object Transpose = null)
        {
            var source = Clipboard ?? throw new System.Runtime.InteropServices.COMException("Nothing was copied.");
            var z = source.AreaList[0];
            for (int r = z.R1; r <= z.R2 && r <= z.R1 + 100000; r++)
                for (int c = z.C1; c <= z.C2; c++)
                {
                    var from = source.Worksheet.Cell(r, c, false);
                    var target = Worksheet.Cell(Row + r - z.R1, Column + c - z.C1, from != null);
                    if (from == null || target == null) continue;
                    if (Paste != XlPasteType.xlPasteFormats) { target.Value = from.Value; target.Formula = from.Formula; }
                    if (Paste != XlPasteType.xlPasteValues) { target.Format = from.Format.Copy(); target.NumberFormat = from.NumberFormat; }
                }
            return true;
        }

        #endregion

        #region Sheet objects

        public Validation Validation => Worksheet.Validations.TryGetValue(First, out var v) ? v : Worksheet.Validations[First] = new Validation();

        public SparklineGroups SparklineGroups => new SparklineGroups(this, Worksheet.Sparklines);

        /// <summary>The pivot table whose cells hold this range's first cell, or null.</summary>
        public PivotTable PivotTable => ((PivotTables)Worksheet.PivotTables()).FirstOrDefault(p => p.TableRange2.AreaList[0].Contains(Row, Column));

        /// <summary>The visible cells: rows and columns are never hidden here, so the range itself.</summary>
        public Range SpecialCells(XlCellType Type, object Value = null) => this;

        public dynamic AutoFilter(object Field = null, object Criteria1 = null, XlAutoFilterOperator Operator = XlAutoFilterOperator.xlAnd, object Criteria2 = null, object VisibleDropDown = null)
        {
            Worksheet.AutoFilter = new AutoFilter(this);
            return true;
        }

        #endregion

        #region Formats

        public Interior Interior => new Interior(this);
        public Font Font => new Font(this);
        public Borders Borders => new Borders(this);
        public FormatConditions FormatConditions => new FormatConditions(this);

        internal IEnumerable<Cellule> FormatCells() => AreaList.SelectMany(z =>
            Enumerable.Range(z.R1, LastRow(z) - z.R1 + 1).SelectMany(r =>
                Enumerable.Range(z.C1, LastColumn(z) - z.C1 + 1).Select(c => Worksheet.Cell(r, c, true)))).ToList();

        internal object GetFormat(Func<CellFormat, Dictionary<string, object>> part, string key, object defaut)
            => part(Worksheet.Cell(Row, Column, false)?.Format ?? new CellFormat()).TryGetValue(key, out var v) ? v : defaut;

        internal void SetFormat(Func<CellFormat, Dictionary<string, object>> part, string key, object value)
        {
            foreach (var cell in FormatCells()) part(cell.Format)[key] = value;
        }

        public dynamic HorizontalAlignment { get => GetFormat(f => f.Alignment, nameof(HorizontalAlignment), XlHAlign.xlHAlignGeneral); set => SetFormat(f => f.Alignment, nameof(HorizontalAlignment), (object)value); }
        public dynamic VerticalAlignment { get => GetFormat(f => f.Alignment, nameof(VerticalAlignment), XlVAlign.xlVAlignBottom); set => SetFormat(f => f.Alignment, nameof(VerticalAlignment), (object)value); }
        public dynamic WrapText { get => GetFormat(f => f.Alignment, nameof(WrapText), false); set => SetFormat(f => f.Alignment, nameof(WrapText), (object)value); }
        public dynamic IndentLevel { get => GetFormat(f => f.Alignment, nameof(IndentLevel), 0); set => SetFormat(f => f.Alignment, nameof(IndentLevel), (object)value); }
        public dynamic Orientation { get => GetFormat(f => f.Alignment, nameof(Orientation), 0); set => SetFormat(f => f.Alignment, nameof(Orientation), (object)value); }
        public dynamic ShrinkToFit { get => GetFormat(f => f.Alignment, nameof(ShrinkToFit), false); set => SetFormat(f => f.Alignment, nameof(ShrinkToFit), (object)value); }

        #endregion
    }

    public class Areas : IEnumerable<Range>
    {
        private readonly List<Range> _items;
        internal Areas(List<Range> items) { _items = items; }
        public int Count => _items.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Range this[int index] => _items[index - 1];
        public Range Item(int index) => this[index];
        public IEnumerator<Range> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Format parts kept per cell, read from the first cell.</summary>
    public abstract class FormatPart
    {
        private protected readonly Range _range;
        private protected FormatPart(Range range) { _range = range; }
        private protected abstract Dictionary<string, object> Part(CellFormat format);
        private protected object Get(string key, object defaut) => _range.GetFormat(Part, key, defaut);
        private protected void Set(string key, object value) => _range.SetFormat(Part, key, value);
    }

    public class Interior : FormatPart
    {
        internal Interior(Range range) : base(range) { }
        private protected override Dictionary<string, object> Part(CellFormat format) => format.Interior;
        public dynamic Color { get => Get(nameof(Color), 16777215d); set => Set(nameof(Color), (object)value); }
        public dynamic ColorIndex { get => Get(nameof(ColorIndex), (int)XlColorIndex.xlColorIndexNone); set => Set(nameof(ColorIndex), (object)value); }
        public dynamic Pattern { get => Get(nameof(Pattern), XlPattern.xlPatternNone); set => Set(nameof(Pattern), (object)value); }
        public dynamic PatternColorIndex { get => Get(nameof(PatternColorIndex), XlColorIndex.xlColorIndexAutomatic); set => Set(nameof(PatternColorIndex), (object)value); }
        public dynamic TintAndShade { get => Get(nameof(TintAndShade), 0d); set => Set(nameof(TintAndShade), (object)value); }
        public dynamic ThemeColor { get => Get(nameof(ThemeColor), 0); set => Set(nameof(ThemeColor), (object)value); }
    }

    public class Font : FormatPart
    {
        internal Font(Range range) : base(range) { }
        private protected override Dictionary<string, object> Part(CellFormat format) => format.Font;
        public dynamic Bold { get => Get(nameof(Bold), false); set => Set(nameof(Bold), (object)value); }
        public dynamic Italic { get => Get(nameof(Italic), false); set => Set(nameof(Italic), (object)value); }
        public dynamic Underline { get => Get(nameof(Underline), XlUnderlineStyle.xlUnderlineStyleNone); set => Set(nameof(Underline), (object)value); }
        public dynamic Strikethrough { get => Get(nameof(Strikethrough), false); set => Set(nameof(Strikethrough), (object)value); }
        public dynamic Color { get => Get(nameof(Color), 0d); set => Set(nameof(Color), (object)value); }
        public dynamic ColorIndex { get => Get(nameof(ColorIndex), XlColorIndex.xlColorIndexAutomatic); set => Set(nameof(ColorIndex), (object)value); }
        public dynamic Size { get => Get(nameof(Size), 11d); set => Set(nameof(Size), (object)value); }
        public dynamic Name { get => Get(nameof(Name), "Calibri"); set => Set(nameof(Name), (object)value); }
        public dynamic ThemeColor { get => Get(nameof(ThemeColor), 0); set => Set(nameof(ThemeColor), (object)value); }
        public dynamic TintAndShade { get => Get(nameof(TintAndShade), 0d); set => Set(nameof(TintAndShade), (object)value); }
    }

    public class Borders : System.Collections.IEnumerable
    {
        private readonly Range _range;
        internal Borders(Range range) { _range = range; }
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Border this[XlBordersIndex Index] => new Border(_range, Index);
        public Border Item(XlBordersIndex Index) => this[Index];
        public dynamic LineStyle { set { foreach (var i in All) this[i].LineStyle = value; } get => this[XlBordersIndex.xlEdgeTop].LineStyle; }
        public dynamic Weight { set { foreach (var i in All) this[i].Weight = value; } get => this[XlBordersIndex.xlEdgeTop].Weight; }
        public dynamic Color { set { foreach (var i in All) this[i].Color = value; } get => this[XlBordersIndex.xlEdgeTop].Color; }
        public dynamic ColorIndex { set { foreach (var i in All) this[i].ColorIndex = value; } get => this[XlBordersIndex.xlEdgeTop].ColorIndex; }
        private static readonly XlBordersIndex[] All = { XlBordersIndex.xlEdgeLeft, XlBordersIndex.xlEdgeTop, XlBordersIndex.xlEdgeBottom, XlBordersIndex.xlEdgeRight, XlBordersIndex.xlInsideHorizontal, XlBordersIndex.xlInsideVertical };
        public System.Collections.IEnumerator GetEnumerator() => All.Select(i => this[i]).GetEnumerator();
    }

    public class Border
    {
        private readonly Range _range;
        private readonly XlBordersIndex _index;
        internal Border(Range range, XlBordersIndex index) { _range = range; _index = index; }
        private object Get(string key, object defaut) => _range.Worksheet.Cell(_range.Row, _range.Column, false)?.Format.Borders.TryGetValue((_index, key), out var v) == true ? v : defaut;
        private void Set(string key, object value) { foreach (var cell in _range.FormatCells()) cell.Format.Borders[(_index, key)] = value; }
        public dynamic LineStyle { get => Get(nameof(LineStyle), XlLineStyle.xlLineStyleNone); set => Set(nameof(LineStyle), (object)value); }
        public dynamic Weight { get => Get(nameof(Weight), XlBorderWeight.xlThin); set => Set(nameof(Weight), (object)value); }
        public dynamic Color { get => Get(nameof(Color), 0d); set => Set(nameof(Color), (object)value); }
        public dynamic ColorIndex { get => Get(nameof(ColorIndex), XlColorIndex.xlColorIndexAutomatic); set => Set(nameof(ColorIndex), (object)value); }
        public dynamic TintAndShade { get => Get(nameof(TintAndShade), 0d); set => Set(nameof(TintAndShade), (object)value); }
    }
}
