/*
 * Records one change of a cell format as a reversible step. The constructor takes two snapshots of
 * 22 properties: the target values from a FormatVM view model and the current values from the
 * Format object. InternalDo copies the target snapshot onto that same Format, and InternalUnDo
 * copies the saved snapshot back. InternalIsUtile tells the undo machinery whether the step
 * changes anything by comparing each pair. Because the old values are read when the object is
 * built, it must be created before the Format is modified; otherwise undo would restore values
 * that are already new.
 */
using MyTableur.FW.FW.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using System.Drawing;
using GalroVik.RUI.Helper;
using MyKernel.RUI.UndoRedo;

/// <summary>
/// Classe qui implement l'annulation de la mise à jour de format
/// </summary>
internal sealed class FormatUndoRedo : UndoRedoBase
{
    #region CTS

    /// <summary>
    /// Target of every write in Do and UnDo. The snapshot fields below are fixed at construction,
    /// so each replay overwrites whatever the Format holds at that moment.
    /// </summary>
    private readonly Format Format;

    /// <summary>
    /// Values applied on Do, read from the view model; a null here is written back to the Format as
    /// null.
    /// </summary>
    private readonly Color? NBackColor;
    private readonly Color? NForeColor;
    private readonly string NPolicy;
    private readonly int? NSize;
    private readonly bool? NUnderline;
    private readonly bool? NItalic;
    private readonly bool? NStrikeout;
    private readonly bool? NBold;
    private readonly EnumAlignementHorizontal? NAlignH;
    private readonly EnumAlignementVertical? NAlignV;
    private readonly bool? NMulti;
    private readonly int? NDegre;
    private readonly Color? NBordColor;
    private readonly EnumEpaisseurBordure? NBordH;
    private readonly EnumEpaisseurBordure? NBordB;
    private readonly EnumEpaisseurBordure? NBordG;
    private readonly EnumEpaisseurBordure? NBordD;
    private readonly EnumEpaisseurBordure? NBordIH;
    private readonly EnumEpaisseurBordure? NBordIV;
    private readonly Color? NTotalisationBackColor;
    private readonly Color? NTotalisationValueTrueColor;
    private readonly Color? NTotalisationValueFalseColor;

    /// <summary>
    /// Values restored on UnDo, read from the Format before any change; they pair field by field
    /// with the N fields above.
    /// </summary>
    private readonly Color? AncBackColor;
    private readonly Color? AncForeColor;
    private readonly string AncPolicy;
    private readonly int? AncSize;
    private readonly bool? AncUnderline;
    private readonly bool? AncItalic;
    private readonly bool? AncStrikeout;
    private readonly bool? AncBold;
    private readonly EnumAlignementHorizontal? AncAlignH;
    private readonly EnumAlignementVertical? AncAlignV;
    private readonly bool? AncMulti;
    private readonly int? AncDegre;
    private readonly Color? AncBordColor;
    private readonly EnumEpaisseurBordure? AncBordH;
    private readonly EnumEpaisseurBordure? AncBordB;
    private readonly EnumEpaisseurBordure? AncBordG;
    private readonly EnumEpaisseurBordure? AncBordD;
    private readonly EnumEpaisseurBordure? AncBordIH;
    private readonly EnumEpaisseurBordure? AncBordIV;
    private readonly Color? AncTotalisationBackColor;
    private readonly Color? AncTotalisationValueTrueColor;
    private readonly Color? AncTotalisationValueFalseColor;

    //Used to undo all format properties
    internal FormatUndoRedo(FormatVM FV, Format pF)
    {
        // Assigned first because every old value in this constructor is read through this field.
        this.Format = pF;

        //Calcul des nouvelles valeurs
        NBackColor = FV.BackColor.ToDrawingColor();
        NForeColor = FV.ForeColor.ToDrawingColor();
        // The view model holds the font as a family and the format stores its name; both sides must
        // stay the same kind of value for the equality check in InternalIsUtile to mean anything.
        NPolicy = FV.Font?.Source;
        NSize = FV.Size;
        NUnderline = FV.IsSouligne;
        NItalic = FV.IsItalic;
        NStrikeout = FV.IsBarre;
        NBold = FV.IsBold;
        NAlignH = FV.AlignementHorizontalTableur;
        NAlignV = FV.AlignementVerticalTableur;
        // The new value comes from IsDecorationLocked() and the old value from RenvoiL, so both
        // sides of the NMulti/AncMulti pair refer to the Format's RenvoiL.
        NMulti = FV.IsDecorationLocked();
        NDegre = FV.Rotation;
        NBordColor = FV.BorderColor.ToDrawingColor();
        NBordH = FV.BordH;
        NBordB = FV.BordB;
        NBordG = FV.BordG;
        NBordD = FV.BordD;
        NBordIH = FV.BordIH;
        NBordIV = FV.BordIV;
        NTotalisationBackColor = FV.TotalColor.ToDrawingColor();
        NTotalisationValueTrueColor = FV.PositiveColor.ToDrawingColor();
        NTotalisationValueFalseColor = FV.NegativeColor.ToDrawingColor();

        //Valeurs à restorer lors des undo
        AncBackColor = this.Format.BackColor;
        AncForeColor = this.Format.ForeColor;
        AncPolicy = this.Format.FontName;
        AncSize = this.Format.Size;
        AncUnderline = this.Format.IsSouligne;
        AncItalic = this.Format.IsItalic;
        AncStrikeout = this.Format.IsBarre;
        AncBold = this.Format.IsGras;
        AncAlignH = this.Format.Horz;
        AncAlignV = this.Format.Vert;
        AncMulti = this.Format.RenvoiL;
        AncDegre = this.Format.Degre;
        AncBordColor = this.Format.BorderColor;
        AncBordH = this.Format.BordH;
        AncBordB = this.Format.BordB;
        AncBordG = this.Format.BordG;
        AncBordD = this.Format.BordD;
        AncBordIH = this.Format.BordIH;
        AncBordIV = this.Format.BordIV;
        AncTotalisationBackColor = this.Format.TotalColor;
        AncTotalisationValueTrueColor = this.Format.PositiveColor;
        AncTotalisationValueFalseColor = this.Format.NegativeColor;
    }

    #endregion

    #region Méthodes Génériques

    /// <summary>
    /// Writes all 22 new values, nulls included, without consulting InternalIsUtile, so properties
    /// that did not change are rewritten with the same value.
    /// </summary>
    protected override void InternalDo()
    {
        Format.ForeColor = NForeColor;
        Format.BackColor = NBackColor;
        Format.FontName = NPolicy;
        Format.Size = NSize;
        Format.IsGras = NBold;
        Format.IsSouligne = NUnderline;
        Format.IsBarre = NStrikeout;
        Format.IsItalic = NItalic;
        Format.Horz = NAlignH;
        Format.Vert = NAlignV;
        Format.RenvoiL = NMulti;
        Format.Degre = NDegre;
        Format.BorderColor = NBordColor;
        Format.BordH = NBordH;
        Format.BordG = NBordG;
        Format.BordB = NBordB;
        Format.BordD = NBordD;
        Format.BordIV = NBordIV;
        Format.BordIH = NBordIH;
        Format.TotalColor = NTotalisationBackColor;
        Format.PositiveColor = NTotalisationValueTrueColor;
        Format.NegativeColor = NTotalisationValueFalseColor;
    }

    /// <summary>
    /// Mirrors InternalDo with the saved values, in the same order. After UnDo, each property holds
    /// its value from when the step was built, even if other code changed the Format after Do.
    /// </summary>
    protected override void InternalUnDo()
    {
        Format.ForeColor = AncForeColor;
        Format.BackColor = AncBackColor;
        Format.FontName = AncPolicy;
        Format.Size = AncSize;
        Format.IsGras = AncBold;
        Format.IsSouligne = AncUnderline;
        Format.IsBarre = AncStrikeout;
        Format.IsItalic = AncItalic;
        Format.Horz = AncAlignH;
        Format.Vert = AncAlignV;
        Format.RenvoiL = AncMulti;
        Format.Degre = AncDegre;
        Format.BorderColor = AncBordColor;
        Format.BordH = AncBordH;
        Format.BordG = AncBordG;
        Format.BordB = AncBordB;
        Format.BordD = AncBordD;
        Format.BordIV = AncBordIV;
        Format.BordIH = AncBordIH;
        Format.TotalColor = AncTotalisationBackColor;
        Format.PositiveColor = AncTotalisationValueTrueColor;
        Format.NegativeColor = AncTotalisationValueFalseColor;
    }

    /// <summary>
    /// Returns true as soon as any of the 22 pairs differs, and false only when all are equal. The
    /// comparisons use lifted nullable operators: two nulls are equal, and null against a value
    /// counts as a change, so AncSize null with NSize 10 returns true. Color values use Color
    /// equality, which also compares the color name, so a named color and an unnamed color with the
    /// same ARGB count as different.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if ((AncForeColor != NForeColor) || (AncBackColor != NBackColor) || (AncPolicy != NPolicy))
            return true;
        if ((AncSize != NSize) || (AncBold != NBold) || (AncUnderline != NUnderline))
            return true;
        if ((AncStrikeout != NStrikeout) || (AncItalic != NItalic) || (AncAlignH != NAlignH))
            return true;
        if ((AncAlignV != NAlignV) || (AncMulti != NMulti) || (AncDegre != NDegre))
            return true;
        if ((AncBordColor != NBordColor) || (AncBordB != NBordB) || (AncBordD != NBordD))
            return true;
        if ((AncBordG != NBordG) || (AncBordH != NBordH) || (AncBordIH != NBordIH))
            return true;
        if ((AncBordIV != NBordIV) || (AncTotalisationBackColor != NTotalisationBackColor))
            return true;
        if ((AncTotalisationValueTrueColor != NTotalisationValueTrueColor))
            return true;
        if ((AncTotalisationValueFalseColor != NTotalisationValueFalseColor))
            return true;
        return false;
    }

    /// <summary>
    /// RaZ du libelle
    /// </summary>
    public override string GetLibelle()
    {
        // This step gives no label text; callers receive an empty string.
        return string.Empty;
    }

    #endregion
}
