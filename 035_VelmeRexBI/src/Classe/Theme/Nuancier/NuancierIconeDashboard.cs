/*
 * Dashboard icon swatch of palette and independent types at opacity 100 only. The independent
 * sources are not overridden, so the swatch holds no independent entries, though ButtonCapacity
 * lookups still resolve through the theme.
 */
using System.Collections.Generic;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	public sealed class NuancierIconeDashboard : NuancierBase
	{
		#region Champs

		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Palette,
			EnumTypeCouleur.Independante,
		};

		#endregion

		#region Constructeurs


		public NuancierIconeDashboard(IThemeDashboard theme) : base(theme) { }

		#endregion

		#region Inherited

		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		#endregion
	}
}
