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
    ///     Classe représentant un nuancier Titre
    /// </summary>
    public sealed class NuancierTitre : NuancierBase
    {
        /// <summary>
        /// Permet d'obtenir les couleurs de la palette Titre nécessaires
        /// </summary>
        protected override IEnumerable<CouleurTheme> GetCouleursThemes()
        {
            // The indexes are fixed at 0 to 2 and do not follow any existing complementary
            // colours, unlike the alert and podium palettes.
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, 0, CouleursTheme.Gris5);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, 1, CouleursTheme.Gris4);
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, 2, CouleursTheme.Gris3);
        }
    }
}
