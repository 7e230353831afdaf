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
    ///     Classe représentant un nuancier de couleur de fond KPI unicolor
    /// </summary>
    public sealed class NuancierCouleurDeFondKPI : NuancierBase
    {
        /// <summary>
        /// Permet d'obtenir les couleurs de la palette de couleur de fond KPI nécessaires
        /// </summary>
        protected override IEnumerable<CouleurTheme> GetCouleursThemes()
        {
            // This single white swatch takes the first free index after the complementary colours,
            // for example 2 when two already exist.
            int index = _CouleursComplementaires.Count();
            yield return new CouleurTheme(EnumTypeCouleur.Complementaire, index, CouleursTheme.BlancPur);
        }
    }
}
