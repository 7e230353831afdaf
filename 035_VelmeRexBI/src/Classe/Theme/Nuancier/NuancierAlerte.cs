/*
 * Alert swatch offering complementary, independent, palette and trend colours, each at the five
 * Opacites20 levels. The only independent source is the theme's action-button colour. The
 * complementary colours are the five hex values below, because the base constructor receives no
 * supplied list.
 */
using System.Collections.Generic;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyTranslation.FW;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	public sealed class NuancierAlerte : NuancierBase
	{
		#region Nested

		public enum EnumTypeNuancierAlerte
		{
			Fond,
			Texte
		}

		#endregion

		#region Champs

		/// <summary>
		/// Read only by IsAlerteFond; it does not change which colours the swatch builds.
		/// </summary>
		private readonly EnumTypeNuancierAlerte _typeAlerte;

		private readonly IEnumerable<CouleurTheme> _couleurIndependantes;

		/// <summary>
		/// The base walks this list in order to build one dictionary entry per type.
		/// </summary>
		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Complementaire,
			EnumTypeCouleur.Independante,
			EnumTypeCouleur.Palette,
			EnumTypeCouleur.Tendance
		};

		#endregion

		#region Constructeurs

		public NuancierAlerte(IThemeDashboard theme, EnumTypeNuancierAlerte typeAlerte) : base(theme)
		{
			_typeAlerte = typeAlerte;
			_couleurIndependantes = new List<CouleurTheme>
			{
				_Theme.CouleurBoutonAction
			};
		}



		#endregion

		#region Get

		private EnumTypeNuancierAlerte getTypeAlert()
		{
			return _typeAlerte;
		}


		#endregion

		#region Inherited

		protected override IEnumerable<CouleurTheme> GetDefaultCouleursComplementaires()
		{
			string[] listeCouleurs = 
				{
					@"#F44336",
						@"#F44336",
						@"#F44336",
					   @"#F44336",
					   @"#F44336",
				};

			CouleurTheme[] couleurs = new CouleurTheme[listeCouleurs.Length];

			for (int i = 0; i < listeCouleurs.Length; i++)
			{
				// Labels use the zero-based loop index, so the first colour is formatted with 0,
				// and complementary numbers wrap modulo 5.
				couleurs[i] = new CouleurTheme(listeCouleurs[i], string.Format(Traduction.rs_Color1Num, i));
			}

			return couleurs;
		}

		public bool IsAlerteFond => getTypeAlert() == EnumTypeNuancierAlerte.Fond;

		protected override IEnumerable<CouleurTheme> GetCouleursIndependantesSources()
		{
			return _couleurIndependantes;
		}

		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		protected override IEnumerable<int> GetOpacites() => Opacites20;

		#endregion
	}
}
