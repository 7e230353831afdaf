/*
 * KPI background swatch of complementary and palette colours at the five Opacites20 levels. The
 * complementary numbers start with the persisted colours passed to the constructor, followed by
 * the six default hex values below.
 */
using System.Collections.Generic;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyTranslation.FW;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	public sealed class NuancierCouleurDeFondKPI : NuancierBase
	{
		#region Champs

		private readonly IEnumerable<CouleurTheme> _couleurSource;

		/// <summary>
		/// Only these two types appear in the swatch and count toward wrapping; any other type
		/// counts as zero.
		/// </summary>
		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Complementaire,
			EnumTypeCouleur.Palette
		};

		#endregion

		#region Constructeurs

		public NuancierCouleurDeFondKPI(IThemeDashboard theme, List<CouleurTheme> couleurComplementairePersisted) : base(theme, couleurComplementairePersisted)
		{
			_couleurSource = new List<CouleurTheme>
			{
				_Theme.CouleurBoutonAction
			};
		}

		#endregion

		#region Inherited

		protected override IEnumerable<CouleurTheme> GetDefaultCouleursComplementaires()
		{
			// With three persisted colours, these six defaults take numbers 3 to 8.
			string[] listeCouleurs =
				{
					@"#FFFFFF",
					@"#D2D2D2",
					@"#A6A6A6",
					@"#797979",
					@"#404040",
					@"#000000",
				};
			CouleurTheme[] couleurs = new CouleurTheme[listeCouleurs.Length];

			for (int i = 0; i < listeCouleurs.Length; i++)
			{
				couleurs[i] = new CouleurTheme(listeCouleurs[i], string.Format(Traduction.rs_Color1Num, i));
			}
			return couleurs;
		}

		protected override IEnumerable<CouleurTheme> GetCouleursIndependantesSources()
		{
			return _couleurSource;
		}

		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		protected override IEnumerable<int> GetOpacites() => Opacites20;

		#endregion
	}
}
