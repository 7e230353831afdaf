using Microsoft.Office.Interop.Excel;

/// <summary>Gives a new sparkline group the formatting read from another one.</summary>
internal sealed partial class SparklineProperties
{
    internal void SetSparklinePropertyFromXL(SparklineGroup sparklineGroup)
    {
        sparklineGroup.SeriesColor.Color = _SeriesColor.Color;
        sparklineGroup.Type = _Type;
        sparklineGroup.LineWeight = _LineWeight;
        sparklineGroup.DisplayHidden = _DisplayHidden;
        sparklineGroup.DisplayBlanksAs = _DisplayBlanksAs;
        Appliquer(sparklineGroup.Points.Negative, _Point_NegtiveColor, _Point_NegtiveColor_TintAndShade, _Point_Negtive_Visible);
        Appliquer(sparklineGroup.Points.Markers, _Point_MarkersColor, _Point_MarkersColor_TintAndShade, _Point_Markers_Visible);
        Appliquer(sparklineGroup.Points.Highpoint, _Point_HighpointColor, _Point_HighpointColor_TintAndShade, _Point_Highpoint_Visible);
        Appliquer(sparklineGroup.Points.Lowpoint, _Point_LowpointColor, _Point_LowpointColor_TintAndShade, _Point_Lowpoint_Visible);
        Appliquer(sparklineGroup.Points.Firstpoint, _Point_FirstpointColor, _Point_FirstpointColor_TintAndShade, _Point_Firstpoint_Visible);
        Appliquer(sparklineGroup.Points.Lastpoint, _Point_LastpointColor, _Point_LastpointColor_TintAndShade, _Point_Lastpoint_Visible);
    }

    private static void Appliquer(SparkColor point, object couleur, object tintAndShade, bool isVisible)
    {
        point.Color.Color = couleur;
        point.Color.TintAndShade = tintAndShade;
        point.Visible = isVisible;
    }
}
