using VelmeRex.BI.MyEnum;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
    /// <summary>
    /// The variation that the chart swatch's palette follows: the theme's own, else the report palette's.
    /// </summary>
    public sealed partial class NuancierGraphique
    {
        /// <summary>
        /// The palette colours come from a variation set on the chart theme, which applies only to the TelbeZa palette.
        /// </summary>
        public bool HasCouleursPaletteSourcesCustom() => _variation.HasValue && isPaletteTelbeZa();

        /// <summary>
        /// The variation set on the chart theme, else the TelbeZa palette's own, else the default.
        /// </summary>
        public EnumVariationPalette VariationCourante => _variation ?? (_Theme.GetPaletteSelectionned() as PaletteTelbeZa)?.Variation ?? EnumVariationPalette.Defaut;
    }
}
