/*
 * Lazily yields three palette variations in a fixed order, with the default one first.
 */
namespace VelmeRex.BI.MyEnum;

public static partial class EnumVariationPaletteHelper
{
    #region Methode public
    /// <summary>
    /// Each enumeration restarts the iterator, so the sequence can be read more than once.
    /// </summary>
    public static IEnumerable<EnumVariationPalette> GetAllEnum()
    {
        yield return EnumVariationPalette.Defaut;
        yield return EnumVariationPalette.Froid;
        yield return EnumVariationPalette.Chaud;
    }
    #endregion
}
