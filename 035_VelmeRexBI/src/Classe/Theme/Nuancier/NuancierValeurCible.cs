/*
 * Supplies NuancierBase with three inputs for this swatch set: the complementary colours listed by
 * ValueTarget0.GetValues(), one independent source colour (the theme's CouleurBoutonAction), and a
 * colour-type order of complementary, independent, palette, then trend. The base is built from the
 * theme with null as its second argument.
 */
using System.Collections.Generic;

using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
    public sealed class NuancierValeurCible : NuancierBase
    {
        private readonly IEnumerable<CouleurTheme> _CouleursIndependantesSources;
        private readonly IEnumerable<EnumTypeCouleur> _OrderTypeCouleur = new List<EnumTypeCouleur> { EnumTypeCouleur.Complementaire, EnumTypeCouleur.Independante, EnumTypeCouleur.Palette, EnumTypeCouleur.Tendance };

        public NuancierValeurCible(IThemeDashboard theme) : base(theme, null)
        {
            // The base constructor runs before this body, so _Theme is already available here; the
            // list keeps the instance returned at construction.
            _CouleursIndependantesSources = new List<CouleurTheme> { _Theme.CouleurBoutonAction };
        }

        /// <summary>
        /// Iterator, so the theme is read each time the result is enumerated, unlike the
        /// independent source captured in the constructor.
        /// </summary>
        protected override IEnumerable<CouleurTheme> GetDefaultCouleursComplementaires()
        {
            foreach (EnumCouleurComplementaire couleur in EnumCouleurComplementaire.ValueTarget0.GetValues())
            {
                yield return _Theme.GetCouleurComplementaire(couleur);
            }
        }

        protected override IEnumerable<CouleurTheme> GetCouleursIndependantesSources()
        {
            return _CouleursIndependantesSources;
        }

        protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _OrderTypeCouleur;

    }
}
