/*
 * Yields the podium palette's complementary colours: a transparent one only when
 * IsPodiumRemplissage is set, then pure white and one grey, numbered upward from the count of
 * _CouleursComplementaires.
 */
using VelmeRex.BI.Interface.BI;
using VelmeRex.BI.MyEnum.Theme;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Resources;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
    /// <summary>
    ///     Classe représentant un nuancier Podium
    /// </summary>
    public sealed class NuancierPodium : NuancierBase
    {
        /// <summary>
        /// Permet d'obtenir les couleurs de la palette Podium nécessaires
        /// </summary>
        protected override IEnumerable<CouleurTheme> GetCouleursThemes()
        {
            // With 3 existing complementary colours, the indices are 3, 4 and 5 when
            // IsPodiumRemplissage is true, or 3 and 4 when it is false.
            int index = _CouleursComplementaires.Count();
            if (IsPodiumRemplissage)
                yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index++, CouleursTheme.Transparent);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index++, CouleursTheme.BlancPur);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index, CouleursTheme.Gris5);
        }
    }
}
