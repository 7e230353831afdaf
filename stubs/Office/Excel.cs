// Stand-in for Excel (Microsoft.Office.Interop.Excel): an in-memory application, its workbooks,
// sheets and cells, keeping what is written to them and raising the events the add-in follows.
namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);

    public class Application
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

        internal void RaiseWorkbookOpen(Workbook wb) => WorkbookOpen?.Invoke(wb);

        internal bool RaiseWorkbookBeforeClose(Workbook wb)
        {
            bool cancel = false;
            WorkbookBeforeClose?.Invoke(wb, ref cancel);
            return cancel;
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

        /// <summary>Opens the workbook of that path (kept in memory only) and raises WorkbookOpen.</summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null)
        {
            var wb = new Workbook(_application, System.IO.Path.GetFileName(Filename), Filename);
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

    public class Workbook
    {
        internal Workbook(Application application, string name, string fullName)
        {
            Application = application;
            Name = name;
            FullName = fullName ?? name;
        }

        public Application Application { get; }
        public string Name { get; private set; }
        public string FullName { get; private set; }

        /// <summary>Raises WorkbookBeforeClose; a handler may cancel the closing.</summary>
        public void Close(object SaveChanges = null)
        {
            if (!Application.RaiseWorkbookBeforeClose(this))
            {
                Application.Workbooks.Remove(this);
            }
        }
    }

    public class Chart
    {
        public XlChartType ChartType { get; set; }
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
