using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	/// <summary>
	/// Chart swatch whose palette can follow a variation of the report palette.
	/// </summary>
	public sealed partial class NuancierGraphique : NuancierBase
	{
		#region Champs

		private EnumVariationPalette? _variation;

		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Complementaire,
			EnumTypeCouleur.Palette,
			EnumTypeCouleur.Tendance
		};

		#endregion

		#region Constructuers

		public NuancierGraphique(IThemeDashboard theme, EnumVariationPalette? variation, IEnumerable<CouleurTheme> couleursComplementaires) : base(theme, couleursComplementaires)
		{
			_variation = variation;
		}

		#endregion

		#region Inherited

		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		/// <summary>
		/// The variation is only applied when the theme's selected palette is a PaletteTelbeZa;
		/// otherwise the theme colours are used.
		/// </summary>
		public override IEnumerable<CouleurTheme> GetCouleursPaletteSources()
		{
#if AUTRE_VERSION_VARIATION // PaletteTelbeZa.GetCouleursVariation: variations of another version (out)
			if (_variation.HasValue && isPaletteTelbeZa())
			{
				return PaletteTelbeZa.GetCouleursVariation(_variation.Value).ToList();
			}
#endif

			return _Theme.GetCouleurs().ToList();
		}

		/// <summary>
		/// The cached swatch in the base is not rebuilt, but its lazy queries call this method
		/// again when enumerated.
		/// </summary>
		public void MettreAJourVariation(EnumVariationPalette variation)
		{
			_variation = variation;
		}

		#endregion
	}
}
