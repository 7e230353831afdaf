// Stand-in for PowerPoint (Microsoft.Office.Interop.PowerPoint): an in-memory application, its
// presentations, slides and tagged shapes, keeping what is written to them.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Application
    {
        public Application()
        {
            Presentations = new Presentations(this);
            ActiveWindow = new DocumentWindow(this);
        }

        public Presentations Presentations { get; }
        public Presentation ActivePresentation => Presentations.Count == 0 ? null : Presentations[Presentations.Count];
        public DocumentWindow ActiveWindow { get; }
        public int HWND { get; set; }
    }

    public class Presentations : IEnumerable<Presentation>
    {
        private readonly Application _application;
        private readonly List<Presentation> _items = new List<Presentation>();

        internal Presentations(Application application) { _application = application; }

        public int Count => _items.Count;
        public Presentation this[int index] => _items[index - 1];

        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var presentation = new Presentation(_application);
            _items.Add(presentation);
            return presentation;
        }

        public IEnumerator<Presentation> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Presentation
    {
        internal Presentation(Application application)
        {
            Slides = new Slides(application);
        }

        public Slides Slides { get; }
    }

    public class Slides : IEnumerable<Slide>
    {
        private readonly Application _application;
        private readonly List<Slide> _items = new List<Slide>();

        internal Slides(Application application) { _application = application; }

        public int Count => _items.Count;
        public Slide this[int index] => _items[index - 1];
        public Slide _Index(int index) => _items[index - 1];

        public Slide Add(int Index, PpSlideLayout Layout)
        {
            var slide = new Slide(_application, "Slide" + (_items.Count + 1)) { SlideIndex = Index };
            _items.Insert(Index - 1, slide);
            return slide;
        }

        public IEnumerator<Slide> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class _Slide
    {
        internal _Slide(Application application, string name)
        {
            Application = application;
            Name = name;
            Shapes = new Shapes(this);
        }

        public Application Application { get; }
        public string Name { get; set; }
        public int SlideIndex { get; set; }
        public Shapes Shapes { get; }
    }

    public class Slide : _Slide
    {
        internal Slide(Application application, string name) : base(application, name) { }
    }

    public class Shapes : IEnumerable<Shape>
    {
        private readonly _Slide _slide;
        internal readonly List<Shape> Items = new List<Shape>();

        internal Shapes(_Slide slide) { _slide = slide; }

        public int Count => Items.Count;
        public Shape this[int index] => Items[index - 1];

        /// <summary>Adds a picture of the file's content; a size of -1 keeps the default size.</summary>
        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1)
        {
            var shape = new Shape(this)
            {
                Picture = FileName,
                Left = Left,
                Top = Top,
                Width = Width < 0 ? 100 : Width,
                Height = Height < 0 ? 100 : Height
            };
            Items.Add(shape);
            return shape;
        }

        public IEnumerator<Shape> GetEnumerator() => Items.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Shape
    {
        private readonly Shapes _shapes;

        internal Shape(Shapes shapes) { _shapes = shapes; }

        /// <summary>The file the picture was made from.</summary>
        public string Picture { get; set; }
        public Tags Tags { get; } = new Tags();
        public float Top { get; set; }
        public float Left { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public MsoTriState LockAspectRatio { get; set; } = MsoTriState.msoTrue;

        public void Delete() => _shapes.Items.Remove(this);
    }

    /// <summary>Named texts kept on a shape.</summary>
    public class Tags
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public int Count => _values.Count;
        public string this[string Name] => _values.TryGetValue(Name, out var value) ? value : string.Empty;
        public void Add(string Name, string Value) => _values[Name] = Value;
    }

    public class DocumentWindow
    {
        private readonly Application _application;

        internal DocumentWindow(Application application)
        {
            _application = application;
            View = new View(application);
            Selection = new Selection();
        }

        public View View { get; }
        public Selection Selection { get; }
        public Panes Panes { get; } = new Panes();
        public void Activate() { }
    }

    public class View
    {
        private readonly Application _application;
        internal View(Application application) { _application = application; }

        /// <summary>The slide shown: the one the selection is on, in the active presentation.</summary>
        public Slide Slide => _application.ActivePresentation.Slides[_application.ActiveWindow.Selection.SlideRange.SlideIndex];
    }

    public class Panes
    {
        public Pane this[int index] => new Pane();
    }

    public class Pane
    {
        public void Activate() { }
    }

    /// <summary>What the user selected: a slide, and a shape or a text on it (null when none).</summary>
    public class Selection
    {
        public SlideRange SlideRange { get; } = new SlideRange();
        public ShapeRange ShapeRange { get; set; }
        public TextRange TextRange { get; set; }
        public TextRange2 TextRange2 { get; set; }
    }

    public class SlideRange
    {
        public int SlideIndex { get; set; } = 1;
    }

    public class ShapeRange
    {
        private readonly Shape _shape;

        public ShapeRange(Shape shape) { _shape = shape; }

        public Shape this[int index] => _shape;
        public float Top => _shape.Top;
        public float Left => _shape.Left;
        public float Width => _shape.Width;
        public float Height => _shape.Height;
        public Tags Tags => _shape.Tags;
    }

    public class TextRange
    {
        public float BoundTop { get; set; }
        public float BoundLeft { get; set; }
        public float BoundWidth { get; set; }
        public float BoundHeight { get; set; }
    }

    public class TextRange2 : TextRange
    {
    }

    public enum PpSlideLayout { ppLayoutBlank = 12 }
}
