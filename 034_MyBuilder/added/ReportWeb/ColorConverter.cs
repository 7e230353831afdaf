using GalroVik.RUI.Helper;
using MyBuilder.BI.BI.Interface;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using DrawingColor = System.Drawing.Color;

/// <summary>
/// The undo step of a chart's or gauge's format: its fill colours (the second one only with a gradient), border,
/// total, rise and fall colours and rounded corners go to the chart or gauge properties, and back on undo.
/// </summary>
internal sealed class ColorConverter : UndoRedoBase
{
    private readonly IProprieteGraphe _propriete;
    private readonly (DrawingColor? fond1, DrawingColor? fond2, DrawingColor? bordure, DrawingColor? total, DrawingColor? positif, DrawingColor? negatif, EnumEpaisseurBordure epaisseur, bool isCoinsArrondi) _avant, _apres;

    internal ColorConverter(FormatGraphiqueDC format, IProprieteGraphe propriete)
    {
        _propriete = propriete;
        _avant = (propriete.BackColor1, propriete.BackColor2, propriete.BorderColor, propriete.TotalColor, propriete.PositiveColor, propriete.NegativeColor, propriete.Border, propriete.IsCoinsArrondi);
        _apres = (format.BackColor1.ToDrawingColor(), (format.IsDegrade ? format.BackColor2 : format.BackColor1).ToDrawingColor(), format.BorderColor.ToDrawingColor(),
            format.TotalColor.ToDrawingColor(), format.PositiveColor.ToDrawingColor(), format.NegativeColor.ToDrawingColor(), format.Border, format.IsCoinsArrondi);
    }

    protected override void InternalDo() => Appliquer(_apres);

    protected override void InternalUnDo() => Appliquer(_avant);

    private void Appliquer((DrawingColor? fond1, DrawingColor? fond2, DrawingColor? bordure, DrawingColor? total, DrawingColor? positif, DrawingColor? negatif, EnumEpaisseurBordure epaisseur, bool isCoinsArrondi) valeurs)
    {
        _propriete.BackColor1 = valeurs.fond1;
        _propriete.BackColor2 = valeurs.fond2;
        _propriete.BorderColor = valeurs.bordure;
        _propriete.TotalColor = valeurs.total;
        _propriete.PositiveColor = valeurs.positif;
        _propriete.NegativeColor = valeurs.negatif;
        _propriete.Border = valeurs.epaisseur;
        _propriete.IsCoinsArrondi = valeurs.isCoinsArrondi;
    }

    protected override bool InternalIsUtile() => _avant != _apres;

    public override string GetLibelle() => Traduction.rs_Couleur;
}
