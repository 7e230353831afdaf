/*
 * Podium swatch offering complementary, independent, palette and trend colours at the five
 * Opacites20 levels. The theme's action-button colour is the single independent source. The
 * complementary colours are the five defaults below, since the base receives no supplied list. The
 * fill-or-text kind is exposed only through IsPodiumRemplissage.
 */
using System.Collections.Generic;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyTranslation.FW;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	public sealed class NuancierPodium : NuancierBase
	{
		#region Nested

		public enum EnumTypeNuancierPodium
		{
			Remplissage,
			Texte
		}

		#endregion

		#region Constructeur

		public NuancierPodium(IThemeDashboard theme, EnumTypeNuancierPodium typeNuancierPodium) : base(theme)
		{
			_typeNuancierPodium = typeNuancierPodium;

			// Assigned after the base constructor has run; the base reads it only when the swatch
			// is first built.
			_couleurIndependantes = new List<CouleurTheme>
			{
				_Theme.CouleurBoutonAction
			};
		}

		#endregion

		#region Gestion nuancier

		private readonly EnumTypeNuancierPodium _typeNuancierPodium;

		private readonly IEnumerable<CouleurTheme> _couleurIndependantes;

		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Complementaire,
			EnumTypeCouleur.Independante,
			EnumTypeCouleur.Palette,
			EnumTypeCouleur.Tendance
		};

		#endregion

		#region Private

		#region Get

		private EnumTypeNuancierPodium getTypePodium()
		{
			return _typeNuancierPodium;
		}


		#endregion

		#endregion

		#region Public

		#region Get

		public bool IsPodiumRemplissage => getTypePodium() == EnumTypeNuancierPodium.Remplissage;

		#endregion

		#endregion

		#region Inherited

		protected override IEnumerable<CouleurTheme> GetDefaultCouleursComplementaires()
		{
			string[] listeCouleurs = 
				{
						@"#9595C7",
						@"#6060B6",
						@"#3434A5",
						@"#282891",
						@"#1E1E7A",
				};

			CouleurTheme[] couleurs = new CouleurTheme[listeCouleurs.Length];

			for (int i = 0; i < listeCouleurs.Length; i++)
			{
				// Labels are formatted with indexes 0 to 4, matching the complementary identifier
				// numbers.
				couleurs[i] = new CouleurTheme(listeCouleurs[i], string.Format(Traduction.rs_Color1Num, i));
			}

			return couleurs;
		}

		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		protected override IEnumerable<CouleurTheme> GetCouleursIndependantesSources()
		{
			return _couleurIndependantes;
		}

		protected override IEnumerable<int> GetOpacites() => Opacites20;

		#endregion
	}
}
