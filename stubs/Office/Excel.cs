// Stand-in for Excel (Microsoft.Office.Interop.Excel): an in-memory application, its workbooks,
// sheets and cells, keeping what is written to them and raising the events the add-in follows.
namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);

    /// <summary>What every Excel object answers: the application it belongs to.</summary>
    public abstract class _Application
    {
        public Application Application => (Application)this;
    }

    public class Application : _Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public Chart ActiveChart { get; set; }
        public CommandBars CommandBars { get; } = new CommandBars();
        public COMAddIns COMAddIns { get; } = new COMAddIns();
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;

        public bool Visible { get; set; }
        public bool Interactive { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        public bool ScreenUpdating { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        public AutoRecover AutoRecover { get; } = new AutoRecover();
        public XlWindowState WindowState { get; set; }
        public string Version { get; set; } = "16.0";
        public bool UseSystemSeparators { get; set; } = true;
        public bool PrintCommunication { get; set; } = true;
        public string DecimalSeparator { get; set; } = ".";
        public string ThousandsSeparator { get; set; } = ",";
        public int Hwnd { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Width { get; set; } = 1024;
        public double Height { get; set; } = 768;
        public XlCutCopyMode CutCopyMode { get; set; }
        public WorksheetFunction WorksheetFunction => new WorksheetFunction();

        /// <summary>The picture last copied (CopyPicture), pasted by a chart.</summary>
        internal Range PictureClipboard { get; set; }

        public Window ActiveWindow => ActiveWorkbook?.Windows[1];
        public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheet;
        public Range ActiveCell => ActiveWorkbook?.ActiveWindow.ActiveCell;
        public dynamic Selection => ActiveWorkbook?.ActiveWindow.Selection;
        public Sheets Sheets => ActiveWorkbook?.Sheets;
        public Sheets Worksheets => ActiveWorkbook?.Worksheets;

        /// <summary>A range of the active sheet, by its address.</summary>
        public RangeIndexer Range => new RangeIndexer(() => ((Worksheet)ActiveSheet));

        public dynamic get_International(object Index) => Index is XlApplicationInternational.xlGeneralFormatName ? "General" : null;

        public Range Union(Range Arg1, Range Arg2, params object[] others)
        {
            var areas = Arg1.AreaList.Concat(Arg2.AreaList).Concat(others.OfType<Range>().SelectMany(r => r.AreaList)).ToList();
            return new Range(Arg1.Worksheet, areas);
        }

        /// <summary>The cells common to both ranges, or null when they share none.</summary>
        public Range Intersect(Range Arg1, Range Arg2, params object[] others)
        {
            if (Arg1 == null || Arg2 == null || Arg1.Worksheet != Arg2.Worksheet) return null;
            var areas = new List<Zone>();
            foreach (var a in Arg1.AreaList)
                foreach (var b in Arg2.AreaList)
                {
                    var z = new Zone(Math.Max(a.R1, b.R1), Math.Max(a.C1, b.C1), Math.Min(a.R2, b.R2), Math.Min(a.C2, b.C2));
                    if (z.R1 <= z.R2 && z.C1 <= z.C2) areas.Add(z);
                }
            return areas.Count == 0 ? null : new Range(Arg1.Worksheet, areas);
        }

        /// <summary>Evaluates a number, or a comparison of two numbers ("12>=5"); anything else is an error value.</summary>
        public dynamic Evaluate(object Name)
        {
            var text = Convert.ToString(Name, System.Globalization.CultureInfo.InvariantCulture).Trim().TrimStart('=');
            foreach (var op in new[] { ">=", "<=", "<>", ">", "<", "=" })
            {
                var i = text.IndexOf(op, StringComparison.Ordinal);
                if (i > 0)
                {
                    if (Evaluate(text.Substring(0, i)) is double l && Evaluate(text.Substring(i + op.Length)) is double r)
                        return op switch { ">=" => l >= r, "<=" => l <= r, "<>" => l != r, ">" => l > r, "<" => l < r, _ => l == r };
                    return -2146826273;
                }
            }
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : -2146826273;
        }

        public void Calculate() { }

        public void Quit()
        {
            foreach (var wb in Workbooks.ToList()) Workbooks.Remove(wb);
        }

        internal void RaiseWorkbookOpen(Workbook wb) => WorkbookOpen?.Invoke(wb);

        internal bool RaiseWorkbookBeforeClose(Workbook wb)
        {
            bool cancel = false;
            WorkbookBeforeClose?.Invoke(wb, ref cancel);
            return cancel;
        }
    }

    /// <summary>Gives Range["A1"] and Range["A1", "B2"] on a sheet.</summary>
    public partial class RangeIndexer
    {
        private readonly Func<Worksheet> _sheet;
        private readonly Range _origine;
        internal RangeIndexer(Func<Worksheet> sheet, Range origine = null) { _sheet = sheet; _origine = origine; }

        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                var sheet = _sheet();
                var first = Cell1 as Range ?? sheet.ParseRange(Convert.ToString(Cell1));
                if (Cell2 == null || Cell2 == Type.Missing) return Relative(first);
                var last = Cell2 as Range ?? sheet.ParseRange(Convert.ToString(Cell2));
                var a = first.AreaList[0];
                var b = last.AreaList[^1];
                return Relative(new Range(first.Worksheet, new Zone(Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2))));
            }
        }
    }

    public partial class RangeIndexer
    {
        /// <summary>Taken from a range, an address counts from the range's first cell ("A1" is that cell).</summary>
        private Range Relative(Range range)
        {
            if (_origine == null) return range;
            return new Range(range.Worksheet, range.AreaList.Select(z => new Zone(z.R1 + _origine.Row - 1, z.C1 + _origine.Column - 1, z.R2 + _origine.Row - 1, z.C2 + _origine.Column - 1)).ToList());
        }
    }

    public class AutoRecover
    {
        public bool Enabled { get; set; } = true;
    }

    public class WorksheetFunction
    {
        /// <summary>The number of non-empty cells of the ranges.</summary>
        public double CountA(object Arg1, params object[] others)
        {
            return new[] { Arg1 }.Concat(others).OfType<Range>().SelectMany(r => r.CellsList()).Count(c => c.Worksheet.GetValue(c.Row, c.Column) is not (null or ""));
        }
    }

    public class Workbooks : IEnumerable<Workbook>
    {
        private readonly Application _application;
        private readonly List<Workbook> _items = new List<Workbook>();

        internal Workbooks(Application application) { _application = application; }

        public int Count => _items.Count;
        public Workbook this[object index] => index is string n ? _items.First(w => w.Name == n) : _items[Convert.ToInt32(index) - 1];

        public Workbook Add(object Template = null)
        {
            var wb = new Workbook(_application, "Classeur" + (_items.Count + 1), null);
            _items.Add(wb);
            _application.ActiveWorkbook = wb;
            return wb;
        }

        /// <summary>Opens the workbook of that path and raises WorkbookOpen: a file saved by this stand-in gets its sheets and cells back.</summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null, object Editable = null,
            object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var wb = new Workbook(_application, System.IO.Path.GetFileName(Filename), Filename);
            WorkbookFile.Load(wb, Filename);
            _items.Add(wb);
            _application.ActiveWorkbook = wb;
            _application.RaiseWorkbookOpen(wb);
            return wb;
        }

        internal void Remove(Workbook wb)
        {
            _items.Remove(wb);
            if (_application.ActiveWorkbook == wb)
            {
                _application.ActiveWorkbook = _items.LastOrDefault();
            }
        }

        public IEnumerator<Workbook> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class _Workbook
    {
        internal _Workbook(Application application, string name, string fullName)
        {
            Application = application;
            Name = name;
            FullName = fullName ?? name;
            Worksheets = new Sheets((Workbook)this);
            Names = new Names((Workbook)this, null);
            Windows = new Windows((Workbook)this);
            Worksheets.Add();
        }

        public Application Application { get; }
        public string Name { get; private set; }
        public string FullName { get; private set; }
        public string Path => System.IO.Path.GetDirectoryName(FullName) ?? string.Empty;
        public Sheets Worksheets { get; }
        public Sheets Sheets => Worksheets;
        public Names Names { get; }
        internal readonly List<Name> AllNames = new List<Name>();
        public Windows Windows { get; }
        public Window ActiveWindow => Windows[1];
        public dynamic ActiveSheet { get; internal set; }
        public Chart ActiveChart { get; set; }
        public dynamic ActiveSlicer { get; set; }
        public bool Saved { get; set; }
        public DocumentProperties CustomDocumentProperties { get; } = new DocumentProperties();
        public SlicerCaches SlicerCaches { get; } = new SlicerCaches();
        public IconSets IconSets { get; } = new IconSets();
        private readonly PivotCaches _pivotCaches = new PivotCaches();
        public PivotCaches PivotCaches() => _pivotCaches;

        public void Activate() => Application.ActiveWorkbook = (Workbook)this;

        /// <summary>Raises WorkbookBeforeClose; a handler may cancel the closing.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (!Application.RaiseWorkbookBeforeClose((Workbook)this))
            {
                if (SaveChanges is true) Save();
                Application.Workbooks.Remove((Workbook)this);
            }
        }

        public void Save()
        {
            WorkbookFile.Save((Workbook)this, FullName);
            Saved = true;
        }

        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            FullName = Convert.ToString(Filename);
            Name = System.IO.Path.GetFileName(FullName);
            Save();
        }

        public void SaveCopyAs(object Filename) => WorkbookFile.Save((Workbook)this, Convert.ToString(Filename));

        /// <summary>Writes the cells in the stand-in's own text form: no drawing.</summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null, object FixedFormatExtStrOrCl = null)
            => WorkbookFile.Save((Workbook)this, Convert.ToString(Filename));
    }

    public class Workbook : _Workbook
    {
        internal Workbook(Application application, string name, string fullName) : base(application, name, fullName) { }
    }

    public class Windows
    {
        private readonly Window _window;
        internal Windows(Workbook workbook) { _window = new Window(workbook); }
        public Window this[object index] => _window;
        public int Count => 1;
    }

    /// <summary>The workbook's window: what is selected and shown.</summary>
    public class Window
    {
        private readonly Workbook _workbook;
        internal Window(Workbook workbook) { _workbook = workbook; }

        private readonly Dictionary<Worksheet, Range> _selections = new Dictionary<Worksheet, Range>();
        internal object ChartSelection { get; set; }

        public Range ActiveCell => Selection is Range r ? r.Cells[1, 1] : null;
        public object Selection
        {
            get
            {
                if (ChartSelection != null) return ChartSelection;
                if (_workbook.ActiveSheet is not Worksheet sheet) return null;
                return _selections.TryGetValue(sheet, out var r) ? r : sheet.Cells[1, 1];
            }
        }
        public Range RangeSelection => Selection as Range;
        internal void Select(Range range) { ChartSelection = null; _selections[range.Worksheet] = range; }

        public double Zoom { get; set; } = 100;
        public bool FreezePanes { get; set; }
        public int SplitRow { get; set; }
        public int SplitColumn { get; set; }
        public int ScrollRow { get; set; } = 1;
        public int ScrollColumn { get; set; } = 1;
        public bool DisplayGridlines { get; set; } = true;
        public XlWindowState WindowState { get; set; }
        public double UsableWidth { get; set; } = 1024;
        public double UsableHeight { get; set; } = 768;
        public void Activate() => _workbook.Activate();
        public int PointsToScreenPixelsX(int Points) => Points * 4 / 3;
        public int PointsToScreenPixelsY(int Points) => Points * 4 / 3;
    }

    public class DocumentProperties : System.Collections.IEnumerable
    {
        private readonly List<DocumentProperty> _items = new List<DocumentProperty>();
        public int Count => _items.Count;
        public DocumentProperty this[object index] => index is string n ? _items.First(p => p.Name == n) : _items[Convert.ToInt32(index) - 1];
        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            var p = new DocumentProperty(this) { Name = Name, Value = Value };
            _items.Add(p);
            return p;
        }
        internal void Remove(DocumentProperty p) => _items.Remove(p);
        public System.Collections.IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class DocumentProperty
    {
        private readonly DocumentProperties _owner;
        internal DocumentProperty(DocumentProperties owner) { _owner = owner; }
        public string Name { get; set; }
        public dynamic Value { get; set; }
        public void Delete() => _owner.Remove(this);
    }

    /// <summary>Keeps the commands run by their identifier.</summary>
    public class CommandBars
    {
        public List<string> ExecutedMso { get; } = new List<string>();
        public void ExecuteMso(string idMso) => ExecutedMso.Add(idMso);
    }

    public class COMAddIn
    {
        public string ProgId { get; set; }
        public object Object { get; set; }
    }

    public class COMAddIns : IEnumerable<COMAddIn>
    {
        private readonly List<COMAddIn> _items = new List<COMAddIn>();
        public COMAddIn Item(ref object Index) { var key = Index as string; return _items.FirstOrDefault(a => a.ProgId == key); }
        public void Add(COMAddIn addIn) => _items.Add(addIn);
        public IEnumerator<COMAddIn> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
