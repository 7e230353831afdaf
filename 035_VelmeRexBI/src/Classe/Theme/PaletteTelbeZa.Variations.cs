using System.Collections.Generic;
using System.Drawing;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyKernel.BI.Attribut;
using MyKernel.BI.Resources;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// Variations de la palette DefautTelbeZa (utilisée au niveau de l'application)
    /// </summary>
#if AUTRE_VERSION_PALETTE
    [ClasseAutomatizedAttribute(Cle = "PaletteTelbeZa", HasPostCharger = true)]
#endif
    public sealed partial class PaletteTelbeZa : IPalette
    {
        #region IPalette

        /// <summary>
        /// Variations des couleurs
        /// </summary>
        public IEnumerable<CouleurTheme> VariationCouleurs(EnumTypeCouleur type, EnumTypedeVariation typedeVariation, int nombreCouleurs)
        {
            // The arguments are ignored here too, so asking for eight colours still yields only
            // these three trend colours in this fixed order.
            yield return TendancePositive;
            yield return TendanceNeutre;
            yield return TendanceNegative;
        }

        #endregion

#if AUTRE_VERSION_PALETTE
        /// <summary>
        /// Couleurs de la palette selon la variation
        /// </summary>
        public static IEnumerable<CouleurTheme> VariationPalette(EnumVariationPalette couleurs)
        {
            // Every case yields indexes 0 to 7 in order; only which of the eight base colours
            // lands on each index changes, so all three variations cover the same eight colours
            // once each.
            switch (couleurs)
            {
                case EnumVariationPalette.Defaut:
                // Any value not matched below, including one added to the enum later, falls back
                // to the default order rather than yielding nothing.
                default:
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 0, CouleursTheme.DefaultCouleurPaletteTelbeZa1);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 1, CouleursTheme.DefaultCouleurPaletteTelbeZa2);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 2, CouleursTheme.DefaultCouleurPaletteTelbeZa3);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 3, CouleursTheme.DefaultCouleurPaletteTelbeZa4);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 4, CouleursTheme.DefaultCouleurPaletteTelbeZa5);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 5, CouleursTheme.DefaultCouleurPaletteTelbeZa6);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 6, CouleursTheme.DefaultCouleurPaletteTelbeZa7);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 7, CouleursTheme.DefaultCouleurPaletteTelbeZa8);
                    // Without this yield break the iterator would not stop here; C# forbids
                    // falling through into the next case.
                    yield break;
                case EnumVariationPalette.Chaud:
                    // Warm order: base colours 2, 6, 4, 8, 1, 5, 7, 3 go to indexes 0 to 7.
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 0, CouleursTheme.DefaultCouleurPaletteTelbeZa2);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 1, CouleursTheme.DefaultCouleurPaletteTelbeZa6);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 2, CouleursTheme.DefaultCouleurPaletteTelbeZa4);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 3, CouleursTheme.DefaultCouleurPaletteTelbeZa8);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 4, CouleursTheme.DefaultCouleurPaletteTelbeZa1);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 5, CouleursTheme.DefaultCouleurPaletteTelbeZa5);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 6, CouleursTheme.DefaultCouleurPaletteTelbeZa7);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 7, CouleursTheme.DefaultCouleurPaletteTelbeZa3);
                    yield break;
                case EnumVariationPalette.Froid:
                    // Cool order: base colours 3, 7, 5, 1, 8, 4, 6, 2 go to indexes 0 to 7.
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 0, CouleursTheme.DefaultCouleurPaletteTelbeZa3);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 1, CouleursTheme.DefaultCouleurPaletteTelbeZa7);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 2, CouleursTheme.DefaultCouleurPaletteTelbeZa5);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 3, CouleursTheme.DefaultCouleurPaletteTelbeZa1);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 4, CouleursTheme.DefaultCouleurPaletteTelbeZa8);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 5, CouleursTheme.DefaultCouleurPaletteTelbeZa4);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 6, CouleursTheme.DefaultCouleurPaletteTelbeZa6);
                    yield return new CouleurTheme(EnumTypeCouleur.Palette, 7, CouleursTheme.DefaultCouleurPaletteTelbeZa2);
                    yield break;
            }            
        }
#endif
    }

    /// <summary>
    /// Variation utilisée pour TelbeZa V5
    /// </summary>
    public static partial class PaletteTelbeZaV5
    {
        /// <summary>
        /// Couleurs complètes avec les couleurs spécifiques à la division
        /// </summary>
        public static IEnumerable<Color> CouleursInitialesComplete
        {
            // Yields six colours, all fully opaque: the division colour first, then five report
            // colours.
            get
            {
                //couleur de la division
                yield return Color.FromArgb(255, 0, 118, 188);

                //couleurs TelbeZa
                yield return Color.FromArgb(255, 83, 96, 110);
                // Each property get builds a new iterator, so every enumeration yields the same
                // sequence again.
                yield return Color.FromArgb(255, 0, 167, 171);
                // The same ARGB value also appears as the third trend colour.
                yield return Color.FromArgb(255, 254, 165, 67);
                yield return Color.FromArgb(255, 228, 29, 116);
                yield return Color.FromArgb(255, 203, 202, 200);
            }
        }

        /// <summary>
        /// Couleurs pour le tendances
        /// </summary>
        public static IEnumerable<Color> CouleursTendances
        {
            // Three trend colours, to be read by position: positive (green), then negative (red),
            // then orange. This differs from the positive, neutral, negative order of the palettes
            // above.
            get
            {               
                yield return Color.FromArgb(255, 92, 184, 92);
                yield return Color.FromArgb(255, 217, 83, 79);                
                // This is the same value as the fourth colour of CouleursInitialesComplete.
                yield return Color.FromArgb(255, 254, 165, 67);
            }
        }
    }
}
