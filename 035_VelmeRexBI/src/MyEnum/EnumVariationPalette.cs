/*
 * Lists the three palette variations in order and gives each one a translated label.
 */
using MyTranslation.FW;

namespace VelmeRex.BI.MyEnum;

public enum EnumVariationPalette
{
    /// <summary>
    /// Froid at -1, Defaut at 0 and Chaud at 1 form the contiguous range that GetVariations walks.
    /// </summary>
    Defaut = 0,
    Froid = -1,
    Chaud = 1
}

public static partial class EnumVariationPaletteHelper
{
    public static IEnumerable<EnumVariationPalette> GetVariations()
    {
        // Yields Froid, then Defaut, then Chaud, counting from -1 to 1, so a member given a value
        // outside that range would not be listed.
        for (int i = (int)EnumVariationPalette.Froid; i <= (int)EnumVariationPalette.Chaud; i++)
        {
            yield return (EnumVariationPalette)i;
        }
    }

    public static string GetLibelle( this EnumVariationPalette enumVariationPalette)
    {
        switch (enumVariationPalette)
        {
            case EnumVariationPalette.Defaut:
                return Traduction.rs_Defaut;
            case EnumVariationPalette.Froid:
                return Traduction.rs_Froid;
            case EnumVariationPalette.Chaud:
                return Traduction.rs_Chaud;
            default:
                throw new ArgumentOutOfRangeException(nameof(enumVariationPalette), enumVariationPalette, null);
        }
    }
}
