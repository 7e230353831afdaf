/*
 * Keeps NuancierBase's defaults except for the colour-type order, which is complementary, palette,
 * then trend, with no independent entry, unlike NuancierValeurCible.
 */
using System.Collections.Generic;

using VelmeRex.BI.Anomalies;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
    public sealed class NuancierWaterfall : NuancierBase
    {
        private readonly IEnumerable<EnumTypeCouleur> _OrderTypeCouleur = new List<EnumTypeCouleur> { EnumTypeCouleur.Complementaire, EnumTypeCouleur.Palette, EnumTypeCouleur.Tendance };

        public NuancierWaterfall(IThemeDashboard theme) : base(theme, null) { }

        protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _OrderTypeCouleur;
    }
}
