using System;
using System.Windows;
using System.Windows.Media;
using GalroVik.RUI.Helper;
using MyTableur.FW.FW.MyEnum;
using Format = MyBuilder.BI.BI.Classe.Format;

namespace MyBuilder.RUI.VueModele;

public sealed partial class FormatVM
{
    /// <summary>
    /// Alignement horizontal de la zone, sous la forme que le format du tableur garde.
    /// </summary>
    internal EnumAlignementHorizontal AlignementHorizontalTableur => AlignementHorizontal switch
    {
        HorizontalAlignment.Center => EnumAlignementHorizontal.Centre,
        HorizontalAlignment.Right => EnumAlignementHorizontal.Droite,
        _ => EnumAlignementHorizontal.Gauche
    };

    internal EnumAlignementVertical AlignementVerticalTableur => AlignementVertical switch
    {
        VerticalAlignment.Top => EnumAlignementVertical.Haut,
        VerticalAlignment.Bottom => EnumAlignementVertical.Bas,
        _ => EnumAlignementVertical.Centre
    };

    /// <summary>
    /// Montre les valeurs de la zone : celles de son format, chacune qui manque prise du format du tableur ; une fois
    /// la zone modifiée (thème choisi, réinitialisation), celles du seul format du tableur.
    /// </summary>
    private void GetResult(Format formatTableur)
    {
        T Valeur<T>(Func<Format, T?> get) where T : struct => formatModified ? ResolveFromFormat(formatTableur, get) ?? default : GetResultFormat(formatTableur, get);
        string police = formatModified ? ResolveFromFormat(formatTableur, f => f.FontName) : GetResultFormat(formatTableur, f => f.FontName);
        ForeColor = Valeur(f => f.ForeColor).ToMediaColor();
        BackColor = Valeur(f => f.BackColor).ToMediaColor();
        Font = string.IsNullOrEmpty(police) ? null : new FontFamily(police);
        Size = Valeur(f => f.Size);
        IsBold = Valeur(f => f.IsGras);
        IsSouligne = Valeur(f => f.IsSouligne);
        IsBarre = Valeur(f => f.IsBarre);
        IsItalic = Valeur(f => f.IsItalic);
        var horizontal = Valeur(f => f.Horz);
        IsAlignedLeft(horizontal is EnumAlignementHorizontal.Gauche or EnumAlignementHorizontal.Standard);
        IsAlignedCenter(horizontal is EnumAlignementHorizontal.Centre or EnumAlignementHorizontal.Centre_continu);
        IsAlignedRight(horizontal == EnumAlignementHorizontal.Droite);
        var vertical = Valeur(f => f.Vert);
        IsAlignedTop(vertical == EnumAlignementVertical.Haut);
        IsAlignedMiddle(vertical == EnumAlignementVertical.Centre);
        IsAlignedBottom(vertical == EnumAlignementVertical.Bas);
        IsDecorationLocked(Valeur(f => f.RenvoiL));
        Rotation = Valeur(f => f.Degre);
        BorderColor = Valeur(f => f.BorderColor).ToMediaColor();
        BordH = Valeur(f => f.BordH);
        BordB = Valeur(f => f.BordB);
        BordG = Valeur(f => f.BordG);
        BordD = Valeur(f => f.BordD);
        BordIV = Valeur(f => f.BordIV);
        BordIH = Valeur(f => f.BordIH);
        TotalColor = Valeur(f => f.TotalColor).ToMediaColor();
        PositiveColor = Valeur(f => f.PositiveColor).ToMediaColor();
        NegativeColor = Valeur(f => f.NegativeColor).ToMediaColor();
    }

    /// <summary>
    /// Vrai quand la zone ne montre plus les valeurs que son format par défaut seul lui donne.
    /// </summary>
    internal bool IsModifie() =>
        formatParDefaut != null && !Valeurs().Equals(new FormatVM(null, disposition, formatParDefaut, true, null, Ligne, Colonne, EtendueColonne, EtendueLigne).Valeurs());

    private object Valeurs() => (ForeColor, BackColor, Font?.Source, Size, IsBold, IsSouligne, IsBarre, IsItalic, AlignementHorizontal, AlignementVertical, IsDecorationLocked(),
        Rotation, BorderColor, BordH, BordB, BordG, BordD, BordIV, BordIH, TotalColor, PositiveColor, NegativeColor);
}
