/*
 * Translates each of the four colour kinds used by themes into its label and throws on unknown
 * values.
 */
using MyTranslation.FW;

namespace VelmeRex.BI.MyEnum.Theme;

public enum EnumTypeCouleur
{
    Complementaire,
    Palette,
    Tendance,
    Independante
}

public static partial class EnumTypeCouleurHelper
{
    /// <summary>
    /// The discard arm catches integers cast to this enum that match no member.
    /// </summary>
    public static string Traduire(this EnumTypeCouleur couleur) => couleur switch
    {
        EnumTypeCouleur.Complementaire => Traduction.rs_CouleurComplementaire,
        EnumTypeCouleur.Palette => Traduction.rs_CouleurDeLaPalette,
        EnumTypeCouleur.Tendance => Traduction.rs_CouleurDeLaTendance,
        EnumTypeCouleur.Independante => Traduction.rs_CouleurIndependante,
        _ => throw new ArgumentOutOfRangeException(nameof(couleur), couleur, null)
    };
}
