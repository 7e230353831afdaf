using System.Collections.Generic;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// Palette générique permettant facilement la variation
    /// pour un nombre variable de couleurs
    /// </summary>
    public sealed partial class Palette : IPalette, IHeritable
    {
        #region IPalette

        /// <summary>
        /// Variations des couleurs
        /// </summary>
        public IEnumerable<CouleurTheme> VariationCouleurs(EnumTypeCouleur type, EnumTypedeVariation typedeVariation, int nombreCouleurs)
        {
            // The arguments are never read: every call yields the same three trend colours,
            // positive then neutral then negative, whatever type, variation or count is asked for.
            yield return TendancePositive;
            yield return TendanceNeutre;
            yield return TendanceNegative;
        }

        #endregion
    }
}
