using VelmeRex.BI.Interface.BI;
using VelmeRex.BI.MyEnum.Theme;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Resources;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
    /// <summary>
    ///     Classe représentant un nuancier de couleur de fond de report texte unicolor
    /// </summary>
    public sealed class NuancierCouleurDeFondReportTexte : NuancierBase
    {
        /// <summary>
        /// Permet d'obtenir les couleurs de la palette de couleur de fond de report texte nécessaires
        /// </summary>
        protected override IEnumerable<CouleurTheme> GetCouleursThemes()
        {
            // The white swatch is placed right after the existing complementary colours, so with
            // none its index is 0.
            int index = _CouleursComplementaires.Count();
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index, CouleursTheme.BlancPur);
        }
    }
}
