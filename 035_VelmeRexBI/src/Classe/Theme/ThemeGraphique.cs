using KellermanSoftware.CompareNetObjects;
using VelmeRex.BI.Attribut.Enregistrement;
using VelmeRex.BI.BI;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using e = VelmeRex.BI.Resources.Erreurs;

namespace VelmeRex.BI.Classe.Theme
{
	[ClasseAutomatized(Cle = "Theme")]
	public partial class ThemeGraphique
		: ICopyable,
		  IEnregistrable
	{
		public ThemeGraphique()
		{
			Initialiser();
		}

		private List<CouleurTheme> m_couleursComplementaires;

		private List<IdentifiantCouleur> m_ordre = new List<IdentifiantCouleur>();

		private EnumVariationPalette? m_variationPalette;

		[ProprieteAutomatized(Cle = "AdditionalColors", ValeurParDefaut = "$_ => new CouleurTheme(EnumTypeCouleur.Complementaire, CouleursComplementaires.Count, CouleursTheme.DefaultCouleurPalette)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<CouleurTheme> CouleursComplementaires
		{
			get { return m_couleursComplementaires; }
			set { m_couleursComplementaires = value; }
		}

		[ProprieteAutomatized(Cle = "PaletteOrder", ValeurParDefaut = "$_ => new IdentifiantCouleur(EnumTypeCouleur.Palette, 0)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<IdentifiantCouleur> Ordre
		{
			get { return m_ordre; }
			set { m_ordre = value; }
		}

		[ProprieteAutomatized(Cle = "VariationPaletteTelbeZa", ValeurParDefaut = null)]
		public EnumVariationPalette? VariationPalette
		{
			get { return m_variationPalette; }
			set { m_variationPalette = value; }
		}

		/// <summary>
		/// Colours come from the fixed variation of the report palette only when a variation is set
		/// and the shade chart has custom source colours; otherwise the shade chart's own source
		/// colours are used.
		/// </summary>
		public IEnumerable<CouleurTheme> GetCouleursGraphique(NuancierGraphique nuancierGraphique)
		{
			List<CouleurTheme> couleurPalette;
			if (VariationPalette != null && nuancierGraphique.HasCouleursPaletteSourcesCustom())
			{
				couleurPalette = PaletteTelbeZa.GetCouleursVariation(VariationPalette.Value).ToList();
			}
			else
			{
				couleurPalette = nuancierGraphique.GetCouleursPaletteSources().ToList();
			}

			// as no sequence
			if (!Ordre.Any())
			{
				return couleurPalette;
			}

			// Each identifier in the order list is resolved through the shade chart, so the result
			// has exactly as many colours as the order list, duplicates included.
			return Ordre.Select(order => nuancierGraphique.GetCouleur(order));
		}


		/// <summary>
		/// Moves the old custom colour map into the order list and removes it from the group, so it
		/// is not read twice.
		/// </summary>
#if MIGRATION_COULEURS_V5 // reads the V5 colours through GetCouleurThemeFromRGBProprietes and MigrationCouleursHelper, in no part
		public void MigrerCouleursV5VersV6(GroupePersistantDico groupe)
		{
			var listCustomColorMap = groupe.GetGroupeListAndRemove("ListCustomColorMap");
			if (listCustomColorMap == null)
			{
				return;
			}

			// Entries that are not groups, or that give no colour, are skipped without error.
			foreach (var customColorMapElement in listCustomColorMap)
			{
				if (customColorMapElement is GroupePersistantDico customColorMap)
				{
					CouleurNuancier couleur = customColorMap.GetCouleurThemeFromRGBProprietes(null, MigrationCouleursHelper.GetIdentifiantCouleurComplementaire);
					if (couleur != null)
					{
						Ordre.Add(couleur.Identifiant);
						// A complementary colour needs the complementary list to hold white at
						// index 0 and black at index 1; adding only if absent keeps one pair
						// however many entries refer to them.
						if (couleur.TypeCouleur == EnumTypeCouleur.Complementaire)
						{
							EnumerableHelper.AddIfNotContains(CouleursComplementaires, new CouleurTheme(EnumTypeCouleur.Complementaire, 0, Color.White));
							EnumerableHelper.AddIfNotContains(CouleursComplementaires, new CouleurTheme(EnumTypeCouleur.Complementaire, 1, Color.Black));
						}
					}
				}
			}
		}
#endif
	}
}
