/*
 * Maps each of the three axis-label orientations to its translated label through a switch and
 * throws for any other value.
 */
using MyTranslation.FW;

namespace VelmeRex.BI.MyEnum;

public enum EnumOrientationLabelsAxeGraphique
{
    Horizontale,
    Quinconce,
    Verticale
}

public static class EnumOrientationLabelsAxeGraphiqueHelper
{
    public static string GetLibelle(this EnumOrientationLabelsAxeGraphique orientation)
    {
        switch (orientation)
        {
            case EnumOrientationLabelsAxeGraphique.Horizontale:
                return Traduction.rs_Horizontale;
            case EnumOrientationLabelsAxeGraphique.Quinconce:
                return Traduction.rs_Quinconce;
            case EnumOrientationLabelsAxeGraphique.Verticale:
                return Traduction.rs_Verticale;
            default:
                // Only a value cast from an integer outside the three members can reach this
                // branch, for example (EnumOrientationLabelsAxeGraphique)5, and it raises
                // ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException(nameof(orientation), orientation, null);
        }
    }
}
