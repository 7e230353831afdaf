/*
 * Read-only cell format whose only set value is a fresh identifier for each instance; every style
 * property reports no value.
 */
using System;
using System.Drawing;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

internal sealed class ReadOnlyCellFormat : IReadOnlyFormat, IReadOnlyFormatPodium
{
    public ReadOnlyCellFormat()
    {
        // A new GUID for each instance, so two instances never share an execution identifier.
        IdentifiantPourExecution = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// These getter-only properties are never assigned, so the nullable ones are always null and
    /// the two drillable flags are always false.
    /// </summary>
    public string? FontName { get; }
    public Color? BackColor { get; }
    public Color? ForeColor { get; }
    public Color? BorderColor { get; }
    public Color? TotalColor { get; }
    public Color? PositiveColor { get; }
    public Color? NegativeColor { get; }
    public bool? IsItalic { get; }
    public bool? IsSouligne { get; }
    public bool? IsGras { get; }
    public int? Size { get; }
    public bool? IsBarre { get; }
    public EnumAlignementVertical? Vert { get; }
    public EnumAlignementHorizontal? Horz { get; }
    public int? Degre { get; }
    public bool? RenvoiL { get; }
    public EnumEpaisseurBordure? BordIH { get; }
    public EnumEpaisseurBordure? BordIV { get; }
    public EnumEpaisseurBordure? BordD { get; }
    public EnumEpaisseurBordure? BordG { get; }
    public EnumEpaisseurBordure? BordB { get; }
    public EnumEpaisseurBordure? BordH { get; }
    public bool IsDrillable { get; }
    public bool IsSecondaryDrillable { get; }
    public string IdentifiantPourExecution { get; }
}
