/*
 * Copies a DevExpress sparkline group's settings into read-only fields when built: series colour,
 * type, line weight, hidden-data display and blank handling. These are value copies, so later
 * changes to the group are not seen.
 */
#region Using

using System.Drawing;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using MyTableur.FW.FW.Interface;

#endregion

internal sealed partial class SparklineProperties : IProprieteSparkline
{
    private readonly Color couleur;
    private readonly SparklineGroupType type;
    private readonly double epaisseur;
    private readonly bool showHidden;
    private readonly double largeurColis;
    private readonly DisplayBlanksAs blanksAs;
    internal SparklineProperties(SparklineGroup group)
    {
        couleur = group.SeriesColor;
        type = group.Type;
        epaisseur = group.LineWeight;
        showHidden = group.ShowHidden;
        // Filled from LineWeight, the same source as epaisseur.
        largeurColis = group.LineWeight;
        blanksAs = group.DisplayBlanksAs;
    }
}
