using VelmeRex.BI.Interface.BI;
using VelmeRex.BI.MyEnum.Theme;
using System.Collections.Generic;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Resources;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
    /// <summary>
    ///     Classe représentant un nuancier Valeur cible
    /// </summary>
    public sealed class NuancierValeurCible : NuancierBase
    {
        /// <summary>
        /// Permet d'obtenir les couleurs de la palette Valeur cible nécessaires
        /// </summary>
        protected override IEnumerable<CouleurTheme> GetCouleursThemes()
        {
            // Counting starts at 0, not after the complementary colours, so the indexes are always
            // 0, 1 and 2.
            int index = 0;
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index++, CouleursTheme.Gris5);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index++, CouleursTheme.Gris4);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index, CouleursTheme.Gris3);
        }
    }
}
