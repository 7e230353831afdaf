/*
 * Report text background swatch of complementary and palette colours at the five Opacites20
 * levels. The complementary entries are exactly the six defaults below, since no persisted list
 * reaches the base.
 */
using System.Collections.Generic;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyTranslation.FW;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	public sealed class NuancierCouleurDeFondReportTexte : NuancierBase
	{
		#region Champs

		/// <summary>
		/// Attention l'odre de chaque type est très important carré contient des dépendence d'index.
		/// </summary>
		/// <remarks>
		/// Dépendence exemple GetLibelle()
		/// </remarks>
		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Complementaire,
			EnumTypeCouleur.Palette
		};



		#endregion

		#region Constructeurs


		public NuancierCouleurDeFondReportTexte(IThemeDashboard theme) : base(theme) { }

		#endregion

		#region Inherited

		protected override IEnumerable<CouleurTheme> GetDefaultCouleursComplementaires()
		{
			string[] listeCouleurs =
				{
					@"#FFFFFF",
					@"#D2D2D2",
					@"#A6A6A6",
					@"#797979",
					@"#404040",
					@"#000000",
				};

			// A new array is built on every call. The base calls this each time it builds the
			// swatch, counts complementary colours or looks one up.
			CouleurTheme[] couleurs = new CouleurTheme[listeCouleurs.Length];
			for (int i = 0; i < listeCouleurs.Length; i++)
			{
				couleurs[i] = new CouleurTheme(listeCouleurs[i], string.Format(Traduction.rs_Color1Num, i));
			}
			return couleurs;
		}



		/// <summary>
		/// Any type outside this list counts as zero, so looking up an identifier of that type
		/// throws.
		/// </summary>
		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		protected override IEnumerable<int> GetOpacites() => Opacites20;

		#endregion
	}
}
