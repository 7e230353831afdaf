// Stand-in for Word (Microsoft.Office.Interop.Word): an in-memory application, its document and
// the inline shapes pasted into it, keeping what is written to them.
namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        public Application()
        {
            ActiveDocument = new Document();
            ActiveWindow = new Window(this);
        }

        public WdAlertLevel DisplayAlerts { get; set; } = WdAlertLevel.wdAlertsAll;
        public bool ScreenUpdating { get; set; } = true;
        public Document ActiveDocument { get; }
        public Window ActiveWindow { get; }
        public Selection Selection => ActiveWindow.Selection;
    }

    public class Document
    {
        public InlineShapes InlineShapes { get; } = new InlineShapes();
    }

    public class Window
    {
        internal Window(Application application) { Selection = new Selection(application); }

        public Selection Selection { get; }
        public void Activate() { }
    }

    /// <summary>The selected inline shapes of the document.</summary>
    public class Selection
    {
        private readonly Application _application;
        internal Selection(Application application) { _application = application; }

        public InlineShapes InlineShapes
        {
            get
            {
                var selection = new InlineShapes();
                selection.Items.AddRange(_application.ActiveDocument.InlineShapes.Items.Where(s => s.IsSelected));
                return selection;
            }
        }

        /// <summary>Where the selection stands: at its first selected shape, else where the last one deleted stood.</summary>
        public Range Range => new Range { Start = _application.ActiveDocument.InlineShapes.Curseur };
    }

    /// <summary>A place in the document: the index of the inline shape that it stands before.</summary>
    public class Range
    {
        internal int Start;
    }

    public class InlineShapes : System.Collections.IEnumerable
    {
        internal readonly List<InlineShape> Items = new List<InlineShape>();
        internal int Curseur;

        public int Count => Items.Count;
        public InlineShape this[int index] => Items[index - 1];

        public InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null)
        {
            var shape = new InlineShape(this) { Picture = FileName, Width = 100, Height = 100 };
            if (Range is Range place)
                Items.Insert(Math.Min(place.Start, Items.Count), shape);
            else
                Items.Add(shape);
            return shape;
        }

        public System.Collections.IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class InlineShape
    {
        private readonly InlineShapes _shapes;
        internal InlineShape(InlineShapes shapes) { _shapes = shapes; }

        internal bool IsSelected;
        public string Picture { get; set; }
        public string AlternativeText { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public void Select()
        {
            IsSelected = true;
            _shapes.Curseur = _shapes.Items.IndexOf(this);
        }

        public void Delete() => _shapes.Items.Remove(this);
    }
}
