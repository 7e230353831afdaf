/*
 * Captures an Excel sparkline group's formatting at one moment and keeps it in read-only fields
 * behind IProprieteSparkline. The constructor is the only place values are set. It reads the
 * series color, chart type, line weight, hidden-cell handling and blank-cell handling from the
 * group. It then walks six point kinds (negative, markers, high, low, first, last) and takes each
 * kind's color, theme color, tint and shade, and visibility.
 */
using System;
using Microsoft.Office.Interop.Excel;

using MyTableur.FW.FW.Interface;

internal sealed partial class SparklineProperties : IProprieteSparkline
{
    #region champs privée
    /// <summary>
    /// Kept as the FormatColor object itself, whereas each point color below is split into its
    /// Color, ThemeColor and TintAndShade parts.
    /// </summary>
    private readonly FormatColor _SeriesColor;
    private readonly XlSparkType _Type;
    private readonly object _LineWeight;
    private readonly bool _DisplayHidden;
    private readonly XlDisplayBlanksAs _DisplayBlanksAs;
    /// <summary>
    /// Each point kind uses four fields in the same order: color, theme color, tint and shade,
    /// visibility. Color and TintAndShade are typed object, as is LineWeight, so readers must cast
    /// them.
    /// </summary>
    private readonly object _Point_NegtiveColor;
    private readonly int _Point_NegtiveColor_ThemeColor;
    private readonly object _Point_NegtiveColor_TintAndShade;
    private readonly bool _Point_Negtive_Visible;
    private readonly object _Point_MarkersColor;
    private readonly int _Point_MarkersColor_ThemeColor;
    private readonly object _Point_MarkersColor_TintAndShade;
    private readonly bool _Point_Markers_Visible;
    private readonly object _Point_HighpointColor;
    private readonly int _Point_HighpointColor_ThemeColor;
    private readonly object _Point_HighpointColor_TintAndShade;
    private readonly bool _Point_Highpoint_Visible;
    private readonly object _Point_LowpointColor;
    private readonly int _Point_LowpointColor_ThemeColor;
    private readonly object _Point_LowpointColor_TintAndShade;
    private readonly bool _Point_Lowpoint_Visible;
    private readonly object _Point_FirstpointColor;
    private readonly int _Point_FirstpointColor_ThemeColor;
    private readonly object _Point_FirstpointColor_TintAndShade;
    private readonly bool _Point_Firstpoint_Visible;
    private readonly object _Point_LastpointColor;
    private readonly int _Point_LastpointColor_ThemeColor;
    private readonly object _Point_LastpointColor_TintAndShade;
    private readonly bool _Point_Lastpoint_Visible;
    #endregion champs privée
    #region initialisation
    /// <summary>
    /// A null group throws NullReferenceException on the first property read. Because the fields
    /// are readonly, value-typed fields such as the visibility flags keep what was read here even
    /// if the group later changes in Excel.
    /// </summary>
    internal SparklineProperties(SparklineGroup sparklineGroup)
    {
        // Every assignment is a separate interop property read, so building one instance makes
        // many calls into Excel.
        this._SeriesColor = sparklineGroup.SeriesColor;
        this._Type = sparklineGroup.Type;
        this._LineWeight = sparklineGroup.LineWeight;
        this._DisplayHidden = sparklineGroup.DisplayHidden;
        this._DisplayBlanksAs = sparklineGroup.DisplayBlanksAs;
        // Each line resolves sparklineGroup.Points and the point kind anew, so the four fields of
        // one kind come from four separate lookups.
        this._Point_NegtiveColor = sparklineGroup.Points.Negative.Color.Color;
        this._Point_NegtiveColor_ThemeColor = sparklineGroup.Points.Negative.Color.ThemeColor;
        this._Point_NegtiveColor_TintAndShade = sparklineGroup.Points.Negative.Color.TintAndShade;
        this._Point_Negtive_Visible = sparklineGroup.Points.Negative.Visible;
        this._Point_MarkersColor = sparklineGroup.Points.Markers.Color.Color;
        this._Point_MarkersColor_ThemeColor = sparklineGroup.Points.Markers.Color.ThemeColor;
        this._Point_MarkersColor_TintAndShade = sparklineGroup.Points.Markers.Color.TintAndShade;
        this._Point_Markers_Visible = sparklineGroup.Points.Markers.Visible;
        this._Point_HighpointColor = sparklineGroup.Points.Highpoint.Color.Color;
        this._Point_HighpointColor_ThemeColor = sparklineGroup.Points.Highpoint.Color.ThemeColor;
        this._Point_HighpointColor_TintAndShade = sparklineGroup.Points.Highpoint.Color.TintAndShade;
        this._Point_Highpoint_Visible = sparklineGroup.Points.Highpoint.Visible;
        this._Point_LowpointColor = sparklineGroup.Points.Lowpoint.Color.Color;
        this._Point_LowpointColor_ThemeColor = sparklineGroup.Points.Lowpoint.Color.ThemeColor;
        this._Point_LowpointColor_TintAndShade = sparklineGroup.Points.Lowpoint.Color.TintAndShade;
        this._Point_Lowpoint_Visible = sparklineGroup.Points.Lowpoint.Visible;
        this._Point_FirstpointColor = sparklineGroup.Points.Firstpoint.Color.Color;
        this._Point_FirstpointColor_ThemeColor = sparklineGroup.Points.Firstpoint.Color.ThemeColor;
        this._Point_FirstpointColor_TintAndShade = sparklineGroup.Points.Firstpoint.Color.TintAndShade;
        this._Point_Firstpoint_Visible = sparklineGroup.Points.Firstpoint.Visible;
        // Last point kind. Adding a kind means one more group of four readonly fields and four
        // matching assignments here.
        this._Point_LastpointColor = sparklineGroup.Points.Lastpoint.Color.Color;
        this._Point_LastpointColor_ThemeColor = sparklineGroup.Points.Lastpoint.Color.ThemeColor;
        this._Point_LastpointColor_TintAndShade = sparklineGroup.Points.Lastpoint.Color.TintAndShade;
        this._Point_Lastpoint_Visible = sparklineGroup.Points.Lastpoint.Visible;
    }
    #endregion initialisation
}
