// Stand-in for Excel's drawn and computed objects (Microsoft.Office.Interop.Excel): conditional
// formats, shapes and charts, pivot tables and slicers, sparklines and validation, kept as written.
// Nothing is drawn or computed: a chart exports the cells pasted in it, or its series, as text.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    #region Conditional formats

    /// <summary>The conditional formats of a sheet that touch a range; those added here apply to the range.</summary>
    public class FormatConditions : System.Collections.IEnumerable
    {
        private readonly Range _range;
        internal FormatConditions(Range range) { _range = range; }
        private List<FormatCondition> Items => _range.Worksheet.Conditions.Where(f => f.AppliesTo.AreaList.Any(a => _range.AreaList.Any(a.Intersects))).ToList();
        public int Count => Items.Count;
        public FormatCondition this[int index] => Items[index - 1];
        public void Delete() { foreach (var f in Items) _range.Worksheet.Conditions.Remove(f); }
        public System.Collections.IEnumerator GetEnumerator() => Items.GetEnumerator();

        private T Ajouter<T>(T condition) where T : FormatCondition
        {
            condition.AppliesTo = _range;
            _range.Worksheet.Conditions.Add(condition);
            return condition;
        }

        public dynamic Add(XlFormatConditionType Type, object Operator = null, object Formula1 = null, object Formula2 = null, object String = null,
            object TextOperator = null, object DateOperator = null, object ScopeType = null)
            => Ajouter(new FormatCondition
            {
                Type = (int)Type,
                Operator = Operator is null or System.Reflection.Missing ? 0 : Convert.ToInt32(Operator),
                Formula1 = Formula1 is null or System.Reflection.Missing ? Convert.ToString(String ?? DateOperator) : Convert.ToString(Formula1),
                Formula2 = Formula2 is null or System.Reflection.Missing ? null : Convert.ToString(Formula2),
            });

        public dynamic AddAboveAverage() => Ajouter(new AboveAverage { Type = 12 });
        public dynamic AddTop10() => Ajouter(new Top10 { Type = 5 });
        public dynamic AddUniqueValues() => Ajouter(new UniqueValues { Type = 8 });
        public dynamic AddDatabar() => Ajouter(new Databar { Type = 4 });
        public dynamic AddIconSetCondition() => Ajouter(new IconSetCondition { Type = 6 });
        public dynamic AddColorScale(int ColorScaleType) => Ajouter(new ColorScale(ColorScaleType) { Type = 3 });
    }

    /// <summary>A conditional format: its rule and the format it gives.</summary>
    public class FormatCondition
    {
        internal Range AppliesTo;
        private readonly Range _format = new Worksheet(null, "format").Cells[1, 1];
        public int Type { get; set; }
        public int Operator { get; set; }
        public string Formula1 { get; set; }
        public string Formula2 { get; set; }
        public int Priority { get; set; } = 1;
        public bool StopIfTrue { get; set; }
        public Range AppliesToRange => AppliesTo;
        public Interior Interior => _format.Interior;
        public Font Font => _format.Font;
        public Borders Borders => _format.Borders;
        public dynamic NumberFormat { get => _format.NumberFormat; set => _format.NumberFormat = value; }
        public void SetFirstPriority()
        {
            foreach (var f in AppliesTo.Worksheet.Conditions) f.Priority++;
            Priority = 1;
        }
        public void ModifyAppliesToRange(Range Range) => AppliesTo = Range;
        public void Delete() => AppliesTo.Worksheet.Conditions.Remove(this);
    }

    public class AboveAverage : FormatCondition
    {
        public XlAboveBelow AboveBelow { get; set; }
        public int NumStdDev { get; set; }
    }

    public class Top10 : FormatCondition
    {
        public XlTopBottom TopBottom { get; set; }
        public int Rank { get; set; } = 10;
        public bool Percent { get; set; }
    }

    public class UniqueValues : FormatCondition
    {
        public XlDupeUnique DupeUnique { get; set; }
    }

    public class Databar : FormatCondition
    {
        public ConditionValue MinPoint { get; } = new ConditionValue();
        public ConditionValue MaxPoint { get; } = new ConditionValue();
        public dynamic BarColor { get; } = new FormatColor();
        public bool ShowValue { get; set; } = true;
    }

    public class ConditionValue
    {
        public XlConditionValueTypes Type { get; private set; }
        public dynamic Value { get; private set; }
        public void Modify(XlConditionValueTypes newtype, object newvalue = null) { Type = newtype; Value = newvalue; }
    }

    public class ColorScale : FormatCondition
    {
        internal ColorScale(int nombre) { ColorScaleCriteria = new ColorScaleCriteria(nombre); }
        public ColorScaleCriteria ColorScaleCriteria { get; }
    }

    public class ColorScaleCriteria
    {
        private readonly List<ColorScaleCriterion> _items;
        internal ColorScaleCriteria(int nombre) { _items = Enumerable.Range(0, nombre).Select(_ => new ColorScaleCriterion()).ToList(); }
        public int Count => _items.Count;
        public ColorScaleCriterion this[object Index] => _items[Convert.ToInt32(Index) - 1];
    }

    public class ColorScaleCriterion
    {
        public XlConditionValueTypes Type { get; set; }
        public dynamic Value { get; set; }
        public FormatColor FormatColor { get; } = new FormatColor();
    }

    public class IconSetCondition : FormatCondition
    {
        public IconSet IconSet { get; set; }
        public bool ReverseOrder { get; set; }
        public bool ShowIconOnly { get; set; }
        public IconCriteria IconCriteria { get; } = new IconCriteria();
    }

    public class IconSets
    {
        public IconSet this[XlIconSet Index] => new IconSet(Index);
    }

    public class IconSet
    {
        internal IconSet(XlIconSet id) { ID = id; }
        public XlIconSet ID { get; }
        public int Count => ID switch { >= XlIconSet.xl5Arrows => 5, >= XlIconSet.xl4Arrows => 4, _ => 3 };
    }

    public class IconCriteria
    {
        private readonly Dictionary<int, IconCriterion> _items = new Dictionary<int, IconCriterion>();
        public IconCriterion this[object Index] => _items.TryGetValue(Convert.ToInt32(Index), out var c) ? c : _items[Convert.ToInt32(Index)] = new IconCriterion();
    }

    public class IconCriterion
    {
        public XlConditionValueTypes Type { get; set; }
        public dynamic Value { get; set; }
        public int Operator { get; set; }
    }

    /// <summary>A colour as Excel gives it: a BGR number, or a theme colour with its tint.</summary>
    public class FormatColor
    {
        public dynamic Color { get; set; } = 0;
        public int ThemeColor { get; set; }
        public dynamic TintAndShade { get; set; } = 0d;
        public int ColorIndex { get; set; }
    }

    #endregion

    #region Shapes and charts

    public class Shapes : System.Collections.IEnumerable
    {
        private readonly Worksheet _sheet;
        internal readonly List<Shape> Items = new List<Shape>();
        internal Shapes(Worksheet sheet) { _sheet = sheet; }
        public int Count => Items.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Shape this[object Index] => Index is string n ? Items.First(s => s.Name == n) : Items[Convert.ToInt32(Index) - 1];
        public Shape Item(object Index) => this[Index];

        /// <summary>Adds a chart of that type at the given place (the active cell's when none).</summary>
        public Shape AddChart(object Type = null, object Left = null, object Top = null, object Width = null, object Height = null)
        {
            var type = Type is XlChartType t ? t : Type is int i && i > 0 ? (XlChartType)i : XlChartType.xlColumnClustered;
            if (Left is XlChartType l) type = l;
            var shape = new Shape(this) { Name = "Graphique " + (Items.Count + 1), HasChart = MsoTriState.msoTrue, Width = 360, Height = 216 };
            shape.Chart = new Chart { ChartType = type, Parent = shape };
            Items.Add(shape);
            return shape;
        }

        public Shape AddChart2(object Style = null, object XlChartType = null, object Left = null, object Top = null, object Width = null, object Height = null, object NewLayout = null)
            => AddChart(XlChartType);

        internal Worksheet Worksheet => _sheet;
        public System.Collections.IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class Shape
    {
        private readonly Shapes _shapes;
        internal Shape(Shapes shapes) { _shapes = shapes; }
        public string Name { get; set; }
        public string AlternativeText { get; set; } = string.Empty;
        public MsoTriState HasChart { get; set; } = MsoTriState.msoFalse;
        public Chart Chart { get; internal set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public FillFormat Fill { get; } = new FillFormat();
        public LineFormat Line { get; } = new LineFormat();
        public XlPlacement Placement { get; set; }
        public Worksheet Parent => _shapes.Worksheet;

        /// <summary>The cell under the shape's top-left (or bottom-right) corner.</summary>
        public Range TopLeftCell => CellAt(Left, Top);
        public Range BottomRightCell => CellAt(Left + Width, Top + Height);

        private Range CellAt(double x, double y)
        {
            var sheet = _shapes.Worksheet;
            int c = 1, r = 1;
            for (double left = 0; c < _Worksheet.MaxColumns && left + sheet.ColumnWidth(c) * 5.25 <= x; c++) left += sheet.ColumnWidth(c) * 5.25;
            for (double top = 0; r < _Worksheet.MaxRows && top + sheet.RowHeight(r) <= y; r++) top += sheet.RowHeight(r);
            return sheet.Cells[r, c];
        }

        public void Select(object Replace = null) => _shapes.Worksheet.Parent.ActiveWindow.ChartSelection = Chart != null ? Chart : this;
        public void Delete() => _shapes.Items.Remove(this);
    }

    public class FillFormat
    {
        public ColorFormat ForeColor { get; } = new ColorFormat();
        public ColorFormat BackColor { get; } = new ColorFormat();
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public float Transparency { get; set; }
        public void Solid() => Visible = MsoTriState.msoTrue;
    }

    public class LineFormat
    {
        public ColorFormat ForeColor { get; } = new ColorFormat();
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public MsoLineDashStyle DashStyle { get; set; } = MsoLineDashStyle.msoLineSolid;
        public MsoLineStyle Style { get; set; } = MsoLineStyle.msoLineSingle;
        public float Weight { get; set; } = 0.75f;
        public float Transparency { get; set; }
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
        public int ObjectThemeColor { get; set; }
        public float TintAndShade { get; set; }
        public float Brightness { get; set; }
    }

    public class ChartFormat
    {
        public FillFormat Fill { get; } = new FillFormat();
        public LineFormat Line { get; } = new LineFormat();
        public TextFrame2 TextFrame2 { get; } = new TextFrame2();
    }

    public class TextFrame2
    {
        public MsoTriState WordWrap { get; set; } = MsoTriState.msoTrue;
    }

    public class ChartObjects
    {
        private readonly Worksheet _sheet;
        private readonly List<ChartObject> _items;
        internal ChartObjects(Worksheet sheet, List<ChartObject> items) { _sheet = sheet; _items = items; }
        public int Count => _items.Count;

        public ChartObject Add(double Left, double Top, double Width, double Height)
        {
            var chartObject = new ChartObject(_items) { Left = Left, Top = Top, Width = Width, Height = Height };
            chartObject.Chart = new Chart { Parent = chartObject, Application = _sheet.Application };
            _items.Add(chartObject);
            return chartObject;
        }
    }

    public class ChartObject
    {
        private readonly List<ChartObject> _owner;
        internal ChartObject(List<ChartObject> owner) { _owner = owner; }
        public Chart Chart { get; internal set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public dynamic Activate() => true;
        public dynamic Delete() => _owner.Remove(this);
    }

    public class _Chart
    {
        private readonly SeriesCollection _series = new SeriesCollection();
        internal Range Pasted;
        internal Application Application;
        public XlChartType ChartType { get; set; }
        public string Name { get; set; }
        public object Parent { get; internal set; }
        public bool HasTitle { get; set; }
        public bool HasLegend { get; set; } = true;
        public ChartTitle ChartTitle { get; } = new ChartTitle();
        public ChartArea ChartArea { get; } = new ChartArea();
        public Legend Legend { get; } = new Legend();
        private readonly Dictionary<(XlAxisType, XlAxisGroup), Axis> _axes = new Dictionary<(XlAxisType, XlAxisGroup), Axis>();

        public dynamic SeriesCollection(object Index = null) => Index is null or System.Reflection.Missing ? _series : _series.Item(Index);

        public dynamic Axes(object Type = null, XlAxisGroup AxisGroup = XlAxisGroup.xlPrimary)
        {
            var key = ((XlAxisType)Convert.ToInt32(Type ?? XlAxisType.xlValue), AxisGroup);
            return _axes.TryGetValue(key, out var axis) ? axis : _axes[key] = new Axis();
        }

        public void Refresh() { }

        private readonly Dictionary<int, ChartGroup> _groups = new Dictionary<int, ChartGroup>();
        public dynamic ChartGroups(object Index = null) => _groups.TryGetValue(Convert.ToInt32(Index ?? 1), out var g) ? g : _groups[Convert.ToInt32(Index ?? 1)] = new ChartGroup();

        public List<MsoChartElementType> Elements { get; } = new List<MsoChartElementType>();
        public void SetElement(MsoChartElementType Element) => Elements.Add(Element);

        /// <summary>Takes the picture copied last (CopyPicture): the copied cells.</summary>
        public void Paste(object Type = null)
        {
            Pasted = (Application ?? (Parent as Shape)?.Parent.Application)?.PictureClipboard
                ?? throw new System.Runtime.InteropServices.COMException("Nothing to paste.");
        }

        /// <summary>
        /// Writes the chart to the file: there is no drawing, so the file holds the pasted cells, or else the series, as
        /// tab-separated text.
        /// </summary>
        public bool Export(string Filename, object FilterName = null, object Interactive = null)
        {
            var lines = new List<string>();
            if (Pasted != null)
            {
                var z = Pasted.AreaList[0];
                for (int r = z.R1; r <= z.R2; r++)
                    lines.Add(string.Join("\t", Enumerable.Range(z.C1, z.C2 - z.C1 + 1).Select(c => Convert.ToString(Pasted.Worksheet.GetValue(r, c), System.Globalization.CultureInfo.InvariantCulture))));
            }
            else
            {
                foreach (Series s in _series)
                    lines.Add(string.Join("\t", new[] { s.Name }.Concat(((IEnumerable<object>)ToList(s.Values)).Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))));
            }
            System.IO.File.WriteAllLines(Filename, lines);
            return true;
        }

        private static List<object> ToList(object values) => values switch
        {
            Range r => r.CellsList().Select(c => c.Worksheet.GetValue(c.Row, c.Column)).ToList(),
            System.Collections.IEnumerable e when values is not string => e.Cast<object>().ToList(),
            null => new List<object>(),
            _ => new List<object> { values },
        };
    }

    public class Chart : _Chart
    {
    }

    public class ChartTitle
    {
        public string Text { get; set; }
        public dynamic Position { get; set; }
        public Font Font => null;
    }

    public class ChartArea
    {
        public bool RoundedCorners { get; set; }
        public ChartFormat Format { get; } = new ChartFormat();
    }

    public class Legend
    {
        private readonly Dictionary<int, LegendEntry> _entries = new Dictionary<int, LegendEntry>();
        public dynamic Position { get; set; }
        public bool Deleted { get; private set; }
        public dynamic LegendEntries(object Index = null) => _entries.TryGetValue(Convert.ToInt32(Index ?? 1), out var e) ? e : _entries[Convert.ToInt32(Index ?? 1)] = new LegendEntry();
        public dynamic Delete() => Deleted = true;
    }

    public class LegendEntry
    {
        public ChartFormat Format { get; } = new ChartFormat();
    }

    public class ChartGroup
    {
        public int DoughnutHoleSize { get; set; } = 50;
        public int GapDepth { get; set; } = 150;
        public int GapWidth { get; set; } = 150;
        public int FirstSliceAngle { get; set; }
        public int Overlap { get; set; }
    }

    public class Axis
    {
        public dynamic MinimumScale { get; set; }
        public dynamic MaximumScale { get; set; }
        public XlDisplayUnit DisplayUnit { get; set; }
        public bool HasDisplayUnitLabel { get; set; }
        public TickLabels TickLabels { get; } = new TickLabels();
        public bool Deleted { get; private set; }
        public dynamic Delete() => Deleted = true;
    }

    public class TickLabels
    {
        public ChartFormat Format { get; } = new ChartFormat();
        public DataLabelFont Font { get; } = new DataLabelFont();
        public bool NumberFormatLinked { get; set; } = true;
        public string NumberFormat { get; set; } = "General";
    }

    public class SeriesCollection : System.Collections.IEnumerable
    {
        internal readonly List<Series> Items = new List<Series>();
        public int Count => Items.Count;
        public Series Item(object Index) => Index is string n ? Items.First(s => s.Name == n) : Items[Convert.ToInt32(Index) - 1];
        public Series NewSeries()
        {
            var series = new Series(this) { Name = "Série" + (Items.Count + 1) };
            Items.Add(series);
            return series;
        }
        public System.Collections.IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class Series
    {
        private readonly SeriesCollection _owner;
        private readonly Dictionary<int, Point> _points = new Dictionary<int, Point>();
        internal Series(SeriesCollection owner) { _owner = owner; }
        public string Name { get; set; }
        public dynamic Values { get; set; }
        public dynamic XValues { get; set; }
        public string Formula { get; set; }
        public XlChartType ChartType { get; set; }
        public XlAxisGroup AxisGroup { get; set; }
        public bool HasLeaderLines { get; set; }
        public ChartFormat Format { get; } = new ChartFormat();

        public dynamic Points(object Index = null)
        {
            var points = new Points(this);
            return Index is null or System.Reflection.Missing ? points : points.Item(Convert.ToInt32(Index));
        }

        internal int NombreValeurs => Values switch { Range r => r.Count, System.Collections.ICollection c => c.Count, string t when t.StartsWith("{") => t.Split(',').Length, null => 0, _ => 1 };
        internal Point Point(int index) => _points.TryGetValue(index, out var p) ? p : _points[index] = new Point();
        public dynamic DataLabels(object Index = null) => new DataLabels();
        public dynamic ClearFormats() => true;
        public dynamic Delete() => _owner.Items.Remove(this);
        public dynamic ApplyDataLabels(object Type = null, object LegendKey = null, object AutoText = null, object HasLeaderLines = null, object ShowSeriesName = null,
            object ShowCategoryName = null, object ShowValue = null, object ShowPercentage = null, object ShowBubbleSize = null, object Separator = null) => true;
    }

    public class Points
    {
        private readonly Series _series;
        internal Points(Series series) { _series = series; }
        public Point Item(int Index) => _series.Point(Index);
        public int Count => _series.NombreValeurs;
    }

    public class Point
    {
        public ChartFormat Format { get; } = new ChartFormat();
        public DataLabel DataLabel { get; } = new DataLabel();
        public bool HasDataLabel { get; set; }
        public bool IsTotal { get; set; }
        public dynamic ApplyDataLabels(object Type = null, object LegendKey = null, object AutoText = null, object HasLeaderLines = null, object ShowSeriesName = null,
            object ShowCategoryName = null, object ShowValue = null, object ShowPercentage = null, object ShowBubbleSize = null, object Separator = null)
        {
            HasDataLabel = true;
            return true;
        }
    }

    public class DataLabel
    {
        public string Text { get; set; }
        public DataLabelFont Font { get; } = new DataLabelFont();
        public ChartFormat Format { get; } = new ChartFormat();
        public dynamic Position { get; set; }
    }

    public class DataLabelFont
    {
        public dynamic Size { get; set; }
        public dynamic Bold { get; set; }
        public dynamic Color { get; set; }
    }

    public class DataLabels
    {
        public dynamic Position { get; set; }
        public bool ShowValue { get; set; }
        public string NumberFormat { get; set; }
        public DataLabelFont Font { get; } = new DataLabelFont();
        public ChartFormat Format { get; } = new ChartFormat();
    }

    #endregion

    #region Pivot tables and slicers

    public class PivotTables : IEnumerable<PivotTable>
    {
        private readonly Worksheet _sheet;
        private readonly List<PivotTable> _items;
        internal PivotTables(Worksheet sheet, List<PivotTable> items) { _sheet = sheet; _items = items; }
        public int Count => _items.Count;
        public PivotTable Item(object Index) => Index is string n ? _items.First(p => p.Name == n) : _items[Convert.ToInt32(Index) - 1];
        internal void Add(PivotTable table) => _items.Add(table);
        public IEnumerator<PivotTable> GetEnumerator() => _items.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PivotCaches
    {
        public PivotCache Create(XlPivotTableSourceType SourceType, object SourceData = null, object Version = null) => new PivotCache { SourceData = Convert.ToString(SourceData) };
    }

    public class PivotCache
    {
        public string SourceData { get; internal set; }

        /// <summary>Creates the table at its destination: its fields are the header row of the source range.</summary>
        public PivotTable CreatePivotTable(object TableDestination, object TableName = null, object ReadData = null, object DefaultVersion = null)
        {
            var destination = TableDestination as Range ?? throw new System.Runtime.InteropServices.COMException("The destination is a range.");
            var table = new PivotTable(destination, this) { Name = Convert.ToString(TableName) };
            ((PivotTables)destination.Worksheet.PivotTables()).Add(table);
            return table;
        }
    }

    public class PivotTable
    {
        private readonly Range _destination;
        private PivotCache _cache;
        internal readonly List<PivotField> Fields = new List<PivotField>();

        internal PivotTable(Range destination, PivotCache cache)
        {
            _destination = destination;
            _cache = cache;
            DataPivotField = new PivotField(this) { Name = "Values" };
            LireChamps();
        }

        private void LireChamps()
        {
            Fields.Clear();
            var source = _destination.Worksheet.Parent.Worksheets.Items.Select(s => { try { return s.ParseRange(_cache.SourceData); } catch { return null; } }).FirstOrDefault(r => r != null);
            if (source == null) return;
            var z = source.AreaList[0];
            for (int c = z.C1; c <= z.C2 && c <= z.C1 + 1000; c++)
            {
                var nom = Convert.ToString(source.Worksheet.GetValue(z.R1, c));
                if (!string.IsNullOrEmpty(nom)) Fields.Add(new PivotField(this) { Name = nom, SourceName = nom, Caption = nom });
            }
        }

        public string Name { get; set; }
        public string SourceData => _cache.SourceData;
        public PivotField DataPivotField { get; }
        public bool ColumnGrand { get; set; } = true;
        public bool RowGrand { get; set; } = true;
        public XlSubtototalLocationType SubtotalLocation(XlSubtototalLocationType Location) => Location;
        public XlLayoutRowType Layout { get; private set; }
        public void RowAxisLayout(XlLayoutRowType Layout) => this.Layout = Layout;

        /// <summary>The table's cells: its destination, one row per field in rows and one column per field in columns and data.</summary>
        public Range TableRange1 => _destination.get_Resize(Math.Max(1, Fields.Count(f => f.Orientation == XlPivotFieldOrientation.xlRowField)) + 1, Math.Max(1, Fields.Count(f => f.Orientation != XlPivotFieldOrientation.xlRowField)));
        public Range TableRange2 => TableRange1;
        public dynamic Location { get => _destination.get_Address(); set { } }

        public dynamic PivotFields(object Index = null)
        {
            var fields = new PivotFields(Fields);
            return Index is null or System.Reflection.Missing ? fields : fields.Item(Index);
        }

        public dynamic get_RowFields(object Index = null) => new PivotFields(Fields.Where(f => f.Orientation == XlPivotFieldOrientation.xlRowField).ToList());
        public dynamic get_ColumnFields(object Index = null) => new PivotFields(Fields.Where(f => f.Orientation == XlPivotFieldOrientation.xlColumnField).ToList());
        public dynamic get_DataFields(object Index = null) => new PivotFields(Fields.Where(f => f.Orientation == XlPivotFieldOrientation.xlDataField).ToList());

        public PivotField AddDataField(object Field, object Caption = null, object Function = null)
        {
            var source = (PivotField)Field;
            var field = new PivotField(this) { Name = Convert.ToString(Caption ?? source.Name), SourceName = source.SourceName, Orientation = XlPivotFieldOrientation.xlDataField };
            if (Function is XlConsolidationFunction f) field.Function = f;
            Fields.Add(field);
            return field;
        }

        public dynamic RefreshTable() { LireChamps(); return true; }
        public void ChangePivotCache(object PivotCache) { _cache = (PivotCache)PivotCache; LireChamps(); }
        public void ClearTable() => Fields.Clear();
    }

    public class PivotFields : System.Collections.IEnumerable
    {
        private readonly List<PivotField> _items;
        internal PivotFields(List<PivotField> items) { _items = items; }
        public int Count => _items.Count;
        public dynamic Item(object Index) => Index is string n ? _items.First(f => f.Name == n || f.SourceName == n) : _items[Convert.ToInt32(Index) - 1];
        public System.Collections.IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class PivotField
    {
        private readonly PivotTable _table;
        private readonly Dictionary<object, object> _subtotals = new Dictionary<object, object>();
        internal PivotField(PivotTable table) { _table = table; }
        public string Name { get; set; }
        public string SourceName { get; set; }
        public string Caption { get; set; }
        public dynamic NumberFormat { get; set; }
        public XlPivotFieldOrientation Orientation { get; set; }
        public dynamic Position { get; set; }
        public XlConsolidationFunction Function { get; set; } = XlConsolidationFunction.xlSum;
        public XlPivotFieldCalculation Calculation { get; set; }
        public dynamic BaseField { get; set; }
        public dynamic BaseItem { get; set; }

        /// <summary>The subtotals shown for the field.</summary>
        public dynamic this[object Index] { get => _subtotals.TryGetValue(Index ?? string.Empty, out var v) ? v : null; set => _subtotals[Index ?? string.Empty] = value; }

        public void AutoSort(int Order, string Field, object PivotLine = null, object CustomSubtotal = null) { SortOrder = Order; SortField = Field; }
        internal int SortOrder;
        internal string SortField;

        private readonly Dictionary<string, PivotItem> _items = new Dictionary<string, PivotItem>();
        public dynamic PivotItems(object Index = null) => _items.TryGetValue(Convert.ToString(Index) ?? string.Empty, out var i) ? i : _items[Convert.ToString(Index) ?? string.Empty] = new PivotItem();
    }

    public class PivotItem
    {
        public dynamic Position { get; set; }
        public bool ShowDetail { get; set; } = true;
    }

    public class SlicerCaches : IEnumerable<SlicerCache>
    {
        private readonly List<SlicerCache> _items = new List<SlicerCache>();
        public int Count => _items.Count;
        public SlicerCache Add(object Source, object SourceField, object Name = null, object SlicerCacheType = null)
        {
            var cache = new SlicerCache(this) { Name = Convert.ToString(Name ?? SourceField), SourceName = Convert.ToString(SourceField) };
            cache.PivotTables.Add((PivotTable)Source);
            _items.Add(cache);
            return cache;
        }
        public SlicerCache Add2(object Source, object SourceField, object Name = null, object SlicerCacheType = null) => Add(Source, SourceField, Name, SlicerCacheType);
        internal void Remove(SlicerCache cache) => _items.Remove(cache);
        public IEnumerator<SlicerCache> GetEnumerator() => _items.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SlicerCache
    {
        private readonly SlicerCaches _owner;
        internal SlicerCache(SlicerCaches owner) { _owner = owner; Slicers = new Slicers(this); }
        public string Name { get; set; }
        public string SourceName { get; set; }
        public Slicers Slicers { get; }
        public SlicerPivotTables PivotTables { get; } = new SlicerPivotTables();
        public SlicerItems SlicerItems { get; } = new SlicerItems();
        public void Delete() => _owner.Remove(this);
    }

    public class SlicerItems
    {
        public int Count { get; set; }
    }

    public class SlicerPivotTables : IEnumerable<PivotTable>
    {
        private readonly List<PivotTable> _items = new List<PivotTable>();
        public int Count => _items.Count;
        public void AddPivotTable(PivotTable PivotTable) => _items.Add(PivotTable);
        internal void Add(PivotTable table) => _items.Add(table);
        public IEnumerator<PivotTable> GetEnumerator() => _items.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Slicers : IEnumerable<Slicer>
    {
        private readonly SlicerCache _cache;
        private readonly List<Slicer> _items = new List<Slicer>();
        internal Slicers(SlicerCache cache) { _cache = cache; }
        public int Count => _items.Count;
        public Slicer this[object Index] => Index is string n ? _items.First(s => s.Name == n) : _items[Convert.ToInt32(Index) - 1];

        /// <summary>Places a slicer on the sheet: a shape of its size.</summary>
        public Slicer Add(object SlicerDestination, object Level = null, object Name = null, object Caption = null, object Top = null, object Left = null, object Width = null, object Height = null)
        {
            var sheet = (Worksheet)SlicerDestination;
            var shape = new Shape(sheet.Shapes) { Name = Convert.ToString(Name ?? _cache.Name), Top = Convert.ToSingle(Top ?? 0), Left = Convert.ToSingle(Left ?? 0), Width = Convert.ToSingle(Width ?? 144), Height = Convert.ToSingle(Height ?? 200) };
            sheet.Shapes.Items.Add(shape);
            var slicer = new Slicer(this, shape) { Name = shape.Name };
            _items.Add(slicer);
            return slicer;
        }

        internal void Remove(Slicer slicer) => _items.Remove(slicer);
        internal SlicerCache Cache => _cache;
        public IEnumerator<Slicer> GetEnumerator() => _items.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Slicer
    {
        private readonly Slicers _owner;
        internal Slicer(Slicers owner, Shape shape) { _owner = owner; Shape = shape; }
        public string Name { get; set; }
        public Shape Shape { get; }
        public SlicerCache SlicerCache => _owner.Cache;
        public double Height { get => Shape.Height; set => Shape.Height = (float)value; }
        public double Width { get => Shape.Width; set => Shape.Width = (float)value; }
        public double RowHeight { get; set; } = 15;
        public void Delete()
        {
            _owner.Remove(this);
            Shape.Delete();
        }
    }

    #endregion

    #region Sparklines and validation

    /// <summary>The sparkline groups of the sheet placed in a range.</summary>
    public class SparklineGroups
    {
        private readonly Range _range;
        private readonly List<SparklineGroup> _all;
        internal SparklineGroups(Range range, List<SparklineGroup> all) { _range = range; _all = all; }
        private List<SparklineGroup> Items => _all.Where(g => g.Location.AreaList.Any(a => _range.AreaList.Any(a.Intersects))).ToList();
        public int Count => Items.Count;
        public SparklineGroup this[object Index] => Items[Convert.ToInt32(Index) - 1];
        public SparklineGroup Add(XlSparkType Type, string SourceData)
        {
            var group = new SparklineGroup { Type = Type, SourceData = SourceData, Location = _range };
            _all.Add(group);
            return group;
        }
        public void Clear() { foreach (var g in Items) _all.Remove(g); }
    }

    public class SparklineGroup
    {
        public XlSparkType Type { get; set; }
        public string SourceData { get; set; }
        public Range Location { get; set; }
        public FormatColor SeriesColor { get; } = new FormatColor();
        public dynamic LineWeight { get; set; } = 0.75;
        public bool DisplayHidden { get; set; }
        public XlDisplayBlanksAs DisplayBlanksAs { get; set; }
        public SparkPoints Points { get; } = new SparkPoints();
    }

    public class SparkPoints
    {
        public SparkColor Negative { get; } = new SparkColor();
        public SparkColor Markers { get; } = new SparkColor();
        public SparkColor Highpoint { get; } = new SparkColor();
        public SparkColor Lowpoint { get; } = new SparkColor();
        public SparkColor Firstpoint { get; } = new SparkColor();
        public SparkColor Lastpoint { get; } = new SparkColor();
    }

    public class SparkColor
    {
        public FormatColor Color { get; } = new FormatColor();
        public bool Visible { get; set; }
    }

    /// <summary>The list of values allowed in a range.</summary>
    public class Validation
    {
        public string ErrorTitle { get; set; }
        public string ErrorMessage { get; set; }
        public string InputTitle { get; set; }
        public string InputMessage { get; set; }
        public bool IgnoreBlank { get; set; } = true;
        public bool InCellDropdown { get; set; } = true;
        public bool ShowInput { get; set; } = true;
        public bool ShowError { get; set; } = true;
        public XlDVType? Type { get; private set; }
        public string Formula1 { get; private set; }
        public void Add(XlDVType Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null)
        {
            this.Type = Type;
            this.Formula1 = Convert.ToString(Formula1);
        }
        public void Delete() { Type = null; Formula1 = null; }
    }

    #endregion
}
