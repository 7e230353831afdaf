/*
 * Yields the alert palette's complementary colours: a transparent one only when IsAlerteFond is
 * set, then pure white and three greys, numbered upward from the count of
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
    ///     Classe représentant un nuancier Alerte
    /// </summary>
    public sealed class NuancierAlerte : NuancierBase
    {
        /// <summary>
        /// Permet d'obtenir les couleurs de la palette Alerte nécessaires
        /// </summary>
        protected override IEnumerable<CouleurTheme> GetCouleursThemes()
        {
            // With 2 existing complementary colours, the indices run from 2 to 6 when IsAlerteFond
            // is true and from 2 to 5 when it is false.
            int index = _CouleursComplementaires.Count();
            if (IsAlerteFond)
                yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index++, CouleursTheme.Transparent);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index++, CouleursTheme.BlancPur);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index++, CouleursTheme.Gris5);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index++, CouleursTheme.Gris4);
            // The index is not incremented here, since no colour follows.
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index, CouleursTheme.Gris3);
        }
    }
}
