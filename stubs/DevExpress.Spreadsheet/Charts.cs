// Stand-in for the charts of the DevExpress spreadsheet document model (DevExpress.Spreadsheet.Charts and
// DevExpress.Spreadsheet.Drawings), which no registry serves: a chart holds its type, place, size, series and
// the look that is set on it; nothing is drawn.
using System.Collections;
using System.Drawing;
using DevExpress.Spreadsheet.Drawings;

namespace DevExpress.Spreadsheet.Drawings
{
    public enum ShapeLineDashing { Solid, Dash, Dot, DashDot, LongDash, LongDashDot, LongDashDotDot, SystemDash, SystemDot, SystemDashDot, SystemDashDotDot, RoundDot }
    public enum ShapeGradientType { Linear, Circle, Rectangle, Shape }
    public enum ShapeLineCompoundType { Single, Double, ThickThin, ThinThick, Triple }

    public class ShapeGradientFill
    {
        public ShapeGradientType Type { get; internal set; }
        public double Angle { get; set; }
    }

    public class ShapeFill
    {
        public Color Color { get; private set; } = Color.Empty;
        public bool IsEmpty { get; private set; } = true;
        public ShapeGradientFill GradientFill { get; private set; }
        public void SetNoFill() { IsEmpty = true; Color = Color.Empty; GradientFill = null; }
        public void SetSolidFill(Color couleur) { IsEmpty = false; Color = couleur; GradientFill = null; }
        public void SetGradientFill(ShapeGradientType type, Color couleur1, Color couleur2)
        {
            IsEmpty = false;
            Color = couleur1;
            GradientFill = new ShapeGradientFill { Type = type };
        }
    }

    public class ShapeOutline : ShapeFill
    {
        public double Width { get; set; }
        public ShapeLineDashing Dashing { get; set; }
        public ShapeLineCompoundType CompoundType { get; set; }
    }

    public class ShapeTextFont
    {
        public Color Color { get; set; } = Color.Empty;
        public double Size { get; set; } = 10;
        public bool Bold { get; set; }
    }
}

namespace DevExpress.Spreadsheet.Charts
{
    public enum ChartType { ColumnClustered, ColumnStacked, ColumnFullStacked, Column3DClustered, BarClustered, BarStacked, BarFullStacked, Line, LineMarker, LineStacked, Pie, Pie3D, PieExploded, Doughnut, Area, AreaStacked, AreaFullStacked, Radar, RadarFilled, ScatterMarkers, ScatterLine, Bubble, StockHighLowClose, Waterfall, Funnel }
    public enum AxisType { Category, Value, Date, Series }
    public enum AxisGroup { Primary, Secondary }
    public enum AxisTickLabelPosition { NextTo, High, Low, None }
    public enum DataLabelPosition { Default, Left, Right, Top, Bottom, Center, InsideBase, InsideEnd, OutsideEnd, BestFit }
    public enum LegendPosition { Right, Left, Top, Bottom, TopRight }

    /// <summary>Values of a series: a range of cells, or values given in the series itself.</summary>
    public class ChartData
    {
        private ChartData(CellRange range, CellValue[] valeurs, string reference = null) { RangeValue = range; ArrayValue = valeurs; Reference = reference ?? range?.GetReferenceA1(ReferenceElement.IncludeSheetName); }

        /// <summary>The reference the values come from, as written.</summary>
        public string Reference { get; }

        public CellRange RangeValue { get; }

        /// <summary>The values: given ones, or those of the range's cells.</summary>
        public CellValue[] ArrayValue { get; }

        public bool IsRange => RangeValue != null;

        public static ChartData FromRange(CellRange range) => new ChartData(range, range.Select(c => c.Value).ToArray());
        public static ChartData FromArray(CellValue[] valeurs) => new ChartData(null, valeurs);

        public static implicit operator ChartData(CellValue[] valeurs) => FromArray(valeurs);
        public static explicit operator ChartData(CellRange range) => FromRange(range);

        /// <summary>Values referred to by an address text; the stand-in keeps the text and reads no cell.</summary>
        public static explicit operator ChartData(string reference) => new ChartData(null, Array.Empty<CellValue>(), reference);
    }

    public class ChartText
    {
        public string PlainText { get; private set; } = string.Empty;
        public void SetValue(string texte) => PlainText = texte ?? string.Empty;
    }

    public class ChartTitle : ChartText
    {
        public bool Visible { get; set; } = true;
    }

    public class Legend
    {
        public bool Visible { get; set; } = true;
        public LegendPosition Position { get; set; }
    }

    public class ChartNumberFormat
    {
        public string FormatCode { get; set; } = "General";
        public bool IsSourceLinked { get; set; } = true;
    }

    public class AxisScaling
    {
        public bool AutoMin { get; set; } = true;
        public bool AutoMax { get; set; } = true;
        public double Min { get; set; }
        public double Max { get; set; }
    }

    public class DisplayUnitOptions
    {
        public bool ShowLabel { get; set; }
    }

    public class ChartLineOptions
    {
        public bool Visible { get; set; } = true;
    }

    public class Axis
    {
        internal Axis(AxisType type) { AxisType = type; }
        public AxisType AxisType { get; }
        public bool Visible { get; set; } = true;
        public ChartLineOptions MajorGridlines { get; } = new ChartLineOptions();
        public ShapeOutline Outline { get; } = new ShapeOutline();
        public ShapeTextFont Font { get; } = new ShapeTextFont();
        public ChartNumberFormat NumberFormat { get; } = new ChartNumberFormat();
        public AxisScaling Scaling { get; } = new AxisScaling();
        public DisplayUnitOptions DisplayUnits { get; } = new DisplayUnitOptions();
        public AxisTickLabelPosition TickLabelPosition { get; set; }
    }

    /// <summary>The category axis then the value axis of a group.</summary>
    public class AxisCollection : IEnumerable<Axis>
    {
        private readonly List<Axis> _axes = new List<Axis> { new Axis(AxisType.Category), new Axis(AxisType.Value) };
        public Axis this[int index] => _axes[index];
        public int Count => _axes.Count;
        public IEnumerator<Axis> GetEnumerator() => _axes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DataPoint
    {
        internal DataPoint(int index) { Index = index; }
        public int Index { get; }
        public ShapeFill Fill { get; } = new ShapeFill();
        public ShapeOutline Outline { get; } = new ShapeOutline();
    }

    public class DataPointCollection : IEnumerable<DataPoint>
    {
        private readonly List<DataPoint> _points = new List<DataPoint>();
        public int Count => _points.Count;
        public DataPoint Add(int index)
        {
            var point = new DataPoint(index);
            _points.Add(point);
            return point;
        }
        public IEnumerator<DataPoint> GetEnumerator() => _points.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DataLabelLayout
    {
        public bool IsAuto { get; private set; } = true;
        public void ResetToAuto() => IsAuto = true;
    }

    public class DataLabel
    {
        internal DataLabel(int index) { Index = index; }
        public int Index { get; }
        public ChartText Text { get; } = new ChartText();
        public ShapeTextFont Font { get; } = new ShapeTextFont();
        public ChartNumberFormat NumberFormat { get; } = new ChartNumberFormat();
        public DataLabelPosition LabelPosition { get; set; }
        public DataLabelLayout Layout { get; } = new DataLabelLayout();
    }

    public class DataLabelCollection : IEnumerable<DataLabel>
    {
        private readonly List<DataLabel> _labels = new List<DataLabel>();
        public ChartLineOptions LeaderLines { get; } = new ChartLineOptions();
        public DataLabel Add(int index)
        {
            var label = new DataLabel(index);
            _labels.Add(label);
            return label;
        }
        public IEnumerator<DataLabel> GetEnumerator() => _labels.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WaterfallSeriesOptions
    {
        public List<int> SubtotalDataPoints { get; } = new List<int>();
    }

    public class SeriesLayoutOptions
    {
        public WaterfallSeriesOptions Waterfall { get; } = new WaterfallSeriesOptions();
    }

    public class Series
    {
        internal Series(ChartType type, ChartData arguments, ChartData values) { SeriesType = type; Arguments = arguments; Values = values; }
        public ChartType SeriesType { get; private set; }
        public ChartText SeriesName { get; } = new ChartText();
        public ChartData Arguments { get; set; }
        public ChartData Values { get; set; }
        public AxisGroup AxisGroup { get; set; }
        public ShapeFill Fill { get; } = new ShapeFill();
        public ShapeOutline Outline { get; } = new ShapeOutline();
        public DataPointCollection CustomDataPoints { get; } = new DataPointCollection();
        public DataLabelCollection CustomDataLabels { get; } = new DataLabelCollection();
        public bool UseCustomDataLabels { get; set; }
        public SeriesLayoutOptions LayoutOptions { get; } = new SeriesLayoutOptions();
        public void ChangeType(ChartType type) => SeriesType = type;
    }

    public class SeriesCollection : IEnumerable<Series>
    {
        private readonly Chart _chart;
        private readonly List<Series> _series = new List<Series>();
        internal SeriesCollection(Chart chart) { _chart = chart; }

        public int Count => _series.Count;
        public Series this[int index] => _series[index];

        public Series Add(ChartData arguments, ChartData values)
        {
            var serie = new Series(_chart.ChartType, arguments, values);
            _series.Add(serie);
            return serie;
        }

        public Series Add(CellRange arguments, CellRange values) => Add(ChartData.FromRange(arguments), ChartData.FromRange(values));

        /// <summary>A series named after the content of a cell.</summary>
        public Series Add(CellRange name, ChartData arguments, ChartData values)
        {
            var serie = Add(arguments, values);
            serie.SeriesName.SetValue(name?.Value.TextValue);
            return serie;
        }

        /// <summary>A series named by the text of a reference.</summary>
        public Series Add(string name, ChartData arguments, ChartData values)
        {
            var serie = Add(arguments, values);
            serie.SeriesName.SetValue(name);
            return serie;
        }

        public void Remove(Series serie) => _series.Remove(serie);
        public void Clear() => _series.Clear();
        public IEnumerator<Series> GetEnumerator() => _series.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PlotArea
    {
        public ShapeFill Fill { get; } = new ShapeFill();
    }

    public class ChartOptions
    {
        public bool RoundedCorners { get; set; }
    }

    public class ChartView
    {
        public int FirstSliceAngle { get; set; }
        public int HoleSize { get; set; }
    }

    public class Chart
    {
        private readonly ChartCollection _collection;

        internal Chart(ChartCollection collection, Worksheet worksheet, ChartType type)
        {
            _collection = collection;
            Worksheet = worksheet;
            ChartType = type;
            Series = new SeriesCollection(this);
            TopLeftCell = worksheet.Cells[0, 0];
        }

        public Worksheet Worksheet { get; }
        public ChartType ChartType { get; private set; }
        public string Name { get; set; } = string.Empty;
        public string AlternativeText { get; set; } = string.Empty;
        public Cell TopLeftCell { get; set; }
        public Cell BottomRightCell { get; set; }
        public float Width { get; set; } = 480;
        public float Height { get; set; } = 288;
        public SeriesCollection Series { get; }
        public ChartTitle Title { get; } = new ChartTitle();
        public Legend Legend { get; } = new Legend();
        public AxisCollection PrimaryAxes { get; } = new AxisCollection();
        public AxisCollection SecondaryAxes { get; } = new AxisCollection();
        public PlotArea PlotArea { get; } = new PlotArea();
        public ShapeFill Fill { get; } = new ShapeFill();
        public ShapeOutline Outline { get; } = new ShapeOutline();
        public ChartOptions Options { get; } = new ChartOptions();
        public IList<ChartView> Views { get; } = new List<ChartView> { new ChartView() };

        /// <summary>Changes the type of the chart and of its series.</summary>
        public void ChangeType(ChartType type)
        {
            ChartType = type;
            foreach (var serie in Series)
                serie.ChangeType(type);
        }

        public void Delete() => _collection.Remove(this);
    }

    public class ChartCollection : IEnumerable<Chart>
    {
        private readonly Worksheet _worksheet;
        private readonly List<Chart> _charts = new List<Chart>();
        internal ChartCollection(Worksheet worksheet) { _worksheet = worksheet; }

        public int Count => _charts.Count;
        public Chart this[int index] => _charts[index];

        public Chart Add(ChartType type)
        {
            var chart = new Chart(this, _worksheet, type) { Name = "Chart " + (_charts.Count + 1) };
            _charts.Add(chart);
            return chart;
        }

        internal void Remove(Chart chart) => _charts.Remove(chart);
        public IEnumerator<Chart> GetEnumerator() => _charts.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
