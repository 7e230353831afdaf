/*
 * KPI trend swatch listing trend colours, then palette colours, at opacity 100 only under the base
 * default. Complementary and independent identifiers count as zero here, so looking them up
 * throws.
 */
using System.Collections.Generic;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	public sealed class NuancierTendanceKPI : NuancierBase
	{
		#region Champs

		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Tendance,
			EnumTypeCouleur.Palette
		};

		#endregion

		#region Constructeurs


		public NuancierTendanceKPI(IThemeDashboard theme) : base(theme) { }

		#endregion

		#region Inherited

		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		#endregion
	}
}
