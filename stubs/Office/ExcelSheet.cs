// Stand-in for Excel's sheets, names and cell store (Microsoft.Office.Interop.Excel): each sheet keeps
// its cells' values, formulas, formats, comments, merges, sizes and conditional formats in memory.
using System.Globalization;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A rectangle of cells, rows and columns from 1.</summary>
    internal readonly record struct Zone(int R1, int C1, int R2, int C2)
    {
        public bool Contains(int r, int c) => r >= R1 && r <= R2 && c >= C1 && c <= C2;
        public bool Intersects(Zone z) => z.R1 <= R2 && z.R2 >= R1 && z.C1 <= C2 && z.C2 >= C1;
    }

    public class Sheets : IEnumerable<object>
    {
        private readonly Workbook _workbook;
        internal readonly List<Worksheet> Items = new List<Worksheet>();

        internal Sheets(Workbook workbook) { _workbook = workbook; }

        public int Count => Items.Count;

        /// <summary>A sheet by its name or its position from 1.</summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public dynamic this[object index] => index is string n
            ? Items.FirstOrDefault(s => string.Equals(s.Name, n, StringComparison.OrdinalIgnoreCase)) ?? throw new System.Runtime.InteropServices.COMException("Invalid index", unchecked((int)0x8002000B))
            : Items[Convert.ToInt32(index) - 1];

        public dynamic Item(object index) => this[index];

        /// <summary>Adds a sheet before or after the given one (at the start when neither) and makes it active.</summary>
        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            int n = 1;
            while (Items.Any(s => s.Name == "Feuil" + n)) n++;
            var sheet = new Worksheet(_workbook, "Feuil" + n);
            int position = After is Worksheet a ? Items.IndexOf(a) + 1 : Before is Worksheet b ? Items.IndexOf(b) : Items.Count == 0 ? 0 : Items.IndexOf(_workbook.ActiveSheet as Worksheet);
            Items.Insert(Math.Max(0, position), sheet);
            _workbook.ActiveSheet = sheet;
            return sheet;
        }

        internal void Remove(Worksheet sheet)
        {
            if (Items.Count == 1) throw new System.Runtime.InteropServices.COMException("A workbook must keep one visible sheet.");
            Items.Remove(sheet);
            if (_workbook.ActiveSheet == sheet) _workbook.ActiveSheet = Items[0];
        }

        internal void Move(Worksheet sheet, Worksheet before, Worksheet after)
        {
            Items.Remove(sheet);
            Items.Insert(after != null ? Items.IndexOf(after) + 1 : before != null ? Items.IndexOf(before) : Items.Count, sheet);
        }

        public IEnumerator<object> GetEnumerator() => Items.Cast<object>().ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>What a cell holds besides its place.</summary>
    internal sealed class Cellule
    {
        public object Value;
        public string Formula;
        public dynamic NumberFormat = "General";
        public Comment Comment;
        public CellFormat Format = new CellFormat();
    }

    internal sealed class CellFormat
    {
        public readonly Dictionary<string, object> Interior = new Dictionary<string, object>();
        public readonly Dictionary<string, object> Font = new Dictionary<string, object>();
        public readonly Dictionary<(XlBordersIndex, string), object> Borders = new Dictionary<(XlBordersIndex, string), object>();
        public readonly Dictionary<string, object> Alignment = new Dictionary<string, object>();

        public CellFormat Copy()
        {
            var copy = new CellFormat();
            foreach (var kv in Interior) copy.Interior[kv.Key] = kv.Value;
            foreach (var kv in Font) copy.Font[kv.Key] = kv.Value;
            foreach (var kv in Borders) copy.Borders[kv.Key] = kv.Value;
            foreach (var kv in Alignment) copy.Alignment[kv.Key] = kv.Value;
            return copy;
        }
    }

    public class _Worksheet
    {
        internal readonly Dictionary<(int, int), Cellule> Store = new Dictionary<(int, int), Cellule>();
        internal readonly List<Zone> Merges = new List<Zone>();
        internal readonly Dictionary<int, double> RowHeights = new Dictionary<int, double>();
        internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
        internal readonly List<FormatCondition> Conditions = new List<FormatCondition>();
        internal readonly Dictionary<int, int> RowLevels = new Dictionary<int, int>();
        internal readonly Dictionary<int, int> ColumnLevels = new Dictionary<int, int>();
        internal readonly Dictionary<Zone, Validation> Validations = new Dictionary<Zone, Validation>();
        internal readonly List<SparklineGroup> Sparklines = new List<SparklineGroup>();
        public const int MaxRows = 1048576;
        public const int MaxColumns = 16384;
        public const double StandardHeight = 15;
        public const double StandardWidth = 8.43;

        internal _Worksheet(Workbook workbook, string name)
        {
            Parent = workbook;
            Name = name;
            Names = new Names(workbook, (Worksheet)this);
            Shapes = new Shapes((Worksheet)this);
            Outline = new Outline((Worksheet)this);
            AutoFilter = null;
        }

        public Workbook Parent { get; }
        public Application Application => Parent.Application;
        public string Name { get; set; }
        public string CodeName => Name;
        public int Index => Parent.Worksheets.Items.IndexOf((Worksheet)this) + 1;
        public XlSheetVisibility Visible { get; set; } = XlSheetVisibility.xlSheetVisible;
        public XlSheetType Type { get; set; }
        public Names Names { get; }
        public Shapes Shapes { get; }
        public Outline Outline { get; }
        public AutoFilter AutoFilter { get; internal set; }
        public bool AutoFilterMode { get => AutoFilter != null; set { if (!value) AutoFilter = null; } }
        public Comments Comments => new Comments(Store.Where(kv => kv.Value.Comment != null).OrderBy(kv => kv.Key).Select(kv => kv.Value.Comment).ToList());

        public Range Cells => new Range((Worksheet)this, new Zone(1, 1, MaxRows, MaxColumns));
        public Range Rows => Cells.Rows;
        public Range Columns => Cells.Columns;
        public RangeIndexer Range => new RangeIndexer(() => (Worksheet)this);

        /// <summary>From the first to the last cell that holds something (A1 when none does).</summary>
        public Range UsedRange
        {
            get
            {
                var used = Store.Where(kv => kv.Value.Value != null || kv.Value.Formula != null).Select(kv => kv.Key).ToList();
                if (used.Count == 0) return new Range((Worksheet)this, new Zone(1, 1, 1, 1));
                return new Range((Worksheet)this, new Zone(used.Min(k => k.Item1), used.Min(k => k.Item2), used.Max(k => k.Item1), used.Max(k => k.Item2)));
            }
        }

        private readonly List<ChartObject> _chartObjects = new List<ChartObject>();
        public ChartObjects ChartObjects(object Index = null) => new ChartObjects((Worksheet)this, _chartObjects);
        private readonly List<PivotTable> _pivotTables = new List<PivotTable>();
        public dynamic PivotTables(object Index = null)
        {
            var tables = new PivotTables((Worksheet)this, _pivotTables);
            if (Index == null || Index == System.Type.Missing) return tables;
            return tables.Item(Index);
        }

        public void Activate() => Parent.ActiveSheet = this;
        public void Select(object Replace = null) => Activate();
        public void Delete() => Parent.Worksheets.Remove((Worksheet)this);
        public void Calculate() { }
        public void Move(object Before = null, object After = null) => Parent.Worksheets.Move((Worksheet)this, Before as Worksheet, After as Worksheet);

        internal Cellule Cell(int r, int c, bool create)
        {
            if (Store.TryGetValue((r, c), out var cell)) return cell;
            if (!create) return null;
            cell = new Cellule();
            Store[(r, c)] = cell;
            return cell;
        }

        internal object GetValue(int r, int c) => Cell(r, c, false)?.Value;

        internal Zone? MergeAt(int r, int c) => Merges.Cast<Zone?>().FirstOrDefault(z => z.Value.Contains(r, c));

        internal double RowHeight(int r) => RowHeights.TryGetValue(r, out var h) ? h : StandardHeight;
        internal double ColumnWidth(int c) => ColumnWidths.TryGetValue(c, out var w) ? w : StandardWidth;

        /// <summary>An address such as "A1", "$B$2:C4", "A:B", "3:5", "Feuil1!A1" or "A1,C3" on this sheet (or the sheet it names).</summary>
        internal Range ParseRange(string address)
        {
            var zones = new List<Zone>();
            Worksheet sheet = (Worksheet)this;
            foreach (var part in SplitAreas(address))
            {
                var text = part;
                var bang = text.LastIndexOf('!');
                if (bang >= 0)
                {
                    var name = text.Substring(0, bang).Trim('\'').TrimStart('=');
                    sheet = (Worksheet)Parent.Worksheets[name];
                    text = text.Substring(bang + 1);
                }
                zones.Add(ParseZone(text.TrimStart('=')));
            }
            return new Range(sheet, zones);
        }

        private static IEnumerable<string> SplitAreas(string address)
        {
            var parts = new List<string>();
            var current = new System.Text.StringBuilder();
            bool quoted = false;
            foreach (var ch in address)
            {
                if (ch == '\'') quoted = !quoted;
                if ((ch == ',' || ch == ';') && !quoted) { parts.Add(current.ToString()); current.Clear(); }
                else current.Append(ch);
            }
            parts.Add(current.ToString());
            return parts.Select(p => p.Trim()).Where(p => p.Length > 0);
        }

        private static readonly Regex _cellule = new Regex(@"^\$?([A-Za-z]{0,3})\$?(\d*)$");

        internal static Zone ParseZone(string text)
        {
            var ends = text.Split(':');
            var first = ParseEnd(ends[0]);
            var last = ends.Length > 1 ? ParseEnd(ends[1]) : first;
            int r1 = first.r ?? 1, r2 = last.r ?? MaxRows, c1 = first.c ?? 1, c2 = last.c ?? MaxColumns;
            if (ends.Length == 1) { r2 = first.r ?? MaxRows; c2 = first.c ?? MaxColumns; }
            return new Zone(Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
        }

        private static (int? r, int? c) ParseEnd(string text)
        {
            var m = _cellule.Match(text.Trim());
            if (!m.Success || (m.Groups[1].Length == 0 && m.Groups[2].Length == 0))
                throw new System.Runtime.InteropServices.COMException("Invalid address: " + text, unchecked((int)0x800A03EC));
            int? c = m.Groups[1].Length == 0 ? null : m.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            int? r = m.Groups[2].Length == 0 ? null : int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            return (r, c);
        }

        internal static string ColumnName(int c)
        {
            var name = string.Empty;
            for (; c > 0; c = (c - 1) / 26) name = (char)('A' + (c - 1) % 26) + name;
            return name;
        }

        /// <summary>Moves the cells at or after the given row (or column) by the count, as Insert and Delete do.</summary>
        internal void Shift(bool rows, int from, int count)
        {
            var moved = Store.ToList();
            Store.Clear();
            foreach (var kv in moved)
            {
                var (r, c) = kv.Key;
                int key = rows ? r : c;
                if (count < 0 && key >= from && key < from - count) continue;
                if (key >= from) { if (rows) r += count; else c += count; }
                Store[(r, c)] = kv.Value;
            }
        }
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(Workbook workbook, string name) : base(workbook, name) { }
    }

    public class Outline
    {
        private readonly Worksheet _sheet;
        internal Outline(Worksheet sheet) { _sheet = sheet; }
        public int ShownRowLevels { get; private set; }
        public int ShownColumnLevels { get; private set; }
        public bool SummaryRow { get; set; }
        public bool SummaryColumn { get; set; }
        public void ShowLevels(object RowLevels = null, object ColumnLevels = null)
        {
            if (RowLevels is int r) ShownRowLevels = r;
            if (ColumnLevels is int c) ShownColumnLevels = c;
        }
    }

    public class AutoFilter
    {
        internal AutoFilter(Range range) { Range = range; }
        public Range Range { get; }
    }

    public class Comment
    {
        private string _text;
        internal Comment(string text) { _text = text; }
        public string Text(object Text = null, object Start = null, object Overwrite = null)
        {
            if (Text is string t) _text = t;
            return _text;
        }
        internal Range Owner { get; set; }
        public Range Parent => Owner;
        public bool Visible { get; set; }
        public Shape Shape => null;
        public void Delete() => Owner?.ClearComments();
    }

    public class Comments : IEnumerable<Comment>
    {
        private readonly List<Comment> _items;
        internal Comments(List<Comment> items) { _items = items; }
        public int Count => _items.Count;
        public Comment this[int index] => _items[index - 1];
        public IEnumerator<Comment> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The names of a workbook, or those local to one sheet.</summary>
    public class Names : IEnumerable<Name>
    {
        private readonly Workbook _workbook;
        private readonly Worksheet _sheet;

        internal Names(Workbook workbook, Worksheet sheet) { _workbook = workbook; _sheet = sheet; }

        private List<Name> All => _workbook.AllNames;
        private IEnumerable<Name> Items => _sheet == null ? All : All.Where(n => n.Parent == _sheet);

        public int Count => Items.Count();

        public Name Add(object Name = null, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null,
            object Category = null, object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null, object RefersToR1C1 = null, object RefersToR1C1Local = null)
        {
            var name = Convert.ToString(Name ?? NameLocal);
            All.RemoveAll(n => n.ShortName == name && n.Parent == (_sheet == null ? (object)_workbook : _sheet));
            var refersTo = RefersTo ?? RefersToLocal;
            var item = new Name(this, name, _sheet == null ? _workbook : _sheet, refersTo is Range r ? r : ((Worksheet)_workbook.ActiveSheet).ParseRange(Convert.ToString(refersTo)))
            {
                Visible = Visible is not false
            };
            All.Add(item);
            return item;
        }

        /// <summary>The name of that text or position; throws when there is none, as Excel does.</summary>
        public Name Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            var key = Index is string s ? s : IndexLocal as string;
            Name found = key != null ? Items.FirstOrDefault(n => string.Equals(n.ShortName, key, StringComparison.OrdinalIgnoreCase) || string.Equals(n.NameLocal, key, StringComparison.OrdinalIgnoreCase))
                : Index is int i ? Items.ElementAtOrDefault(i - 1) : null;
            return found ?? throw new System.Runtime.InteropServices.COMException("No such name", unchecked((int)0x800A03EC));
        }

        internal void Remove(Name name) => All.Remove(name);

        public IEnumerator<Name> GetEnumerator() => Items.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class _Name
    {
        internal string ShortName { get; set; }
        public abstract string NameLocal { get; }
        public string Name { get => NameLocal; set { } }
    }

    public class Name : _Name
    {
        private readonly Names _owner;
        private Range _range;

        internal Name(Names owner, string name, object parent, Range range)
        {
            _owner = owner;
            _range = range;
            Parent = parent;
            _nameLocal = parent is Worksheet sheet ? sheet.Name + "!" + name : name;
            ShortName = name;
        }

        private readonly string _nameLocal;
        public override string NameLocal => _nameLocal;
        public object Parent { get; }
        public bool Visible { get; set; }
        public XlXLMMacroType MacroType { get; set; } = XlXLMMacroType.xlNotXLM;
        public string Value => (string)RefersTo;
        public Range RefersToRange => _range;
        public object RefersTo { get => "=" + _range.get_Address(true, true, XlReferenceStyle.xlA1, true); set => _range = _range.Worksheet.ParseRange(Convert.ToString(value)); }
        public string RefersToLocal => (string)RefersTo;
        public void Delete() => _owner.Remove(this);
    }
}
