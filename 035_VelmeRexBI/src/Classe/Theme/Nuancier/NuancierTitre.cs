/*
 * Title swatch of complementary, independent and palette colours, each at opacity 100 only under
 * the base default. The independent source is the theme's action-button colour, and the
 * complementary colours are the five hex values below.
 */
using System.Collections.Generic;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyTranslation.FW;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	public sealed class NuancierTitre : NuancierBase
	{
		#region Champs

		private readonly IEnumerable<CouleurTheme> _couleurIndependantes;

		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Complementaire,
			EnumTypeCouleur.Independante,
			EnumTypeCouleur.Palette,
		};

		#endregion

		#region Constructeurs

		public NuancierTitre(IThemeDashboard theme) : base(theme)
		{
			// Built after the base constructor; the base reads it only when it first builds the
			// swatch.
			_couleurIndependantes = new List<CouleurTheme>
			{
				_Theme.CouleurBoutonAction,
			};
		}



		#endregion

		#region Inherited

		protected override IEnumerable<CouleurTheme> GetDefaultCouleursComplementaires()
		{
			string[] listeCouleurs =
				{
						@"#FFFFFF",
						@"#7E7E7E",
						@"#555555",
						@"#3B3B3B",
						@"#000000",
				};

			CouleurTheme[] couleurs = new CouleurTheme[listeCouleurs.Length];

			for (int i = 0; i < listeCouleurs.Length; i++)
			{
				// The zero-based index feeds the label, so the five defaults get indexes 0 to 4,
				// matching their identifier numbers.
				couleurs[i] = new CouleurTheme(listeCouleurs[i], string.Format(Traduction.rs_Color1Num, i));
			}

			return couleurs;
		}

		protected override IEnumerable<CouleurTheme> GetCouleursIndependantesSources()
		{
			return _couleurIndependantes;
		}

		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		#endregion
	}
}
