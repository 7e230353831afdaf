/*
 * Builds a swatch for the colour types a subclass lists, pairing every source colour with every
 * opacity, and caches the result. It also resolves a swatch entry back to a theme colour.
 * Subclasses choose the types, the opacities and the complementary and independent sources through
 * the virtual members, while palette and trend colours come from the theme. Entries are numbered
 * by position within each type's source list, and lookups wrap numbers modulo that list's size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GalroVik.FW.Helper;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{

	/// <summary>
	/// Permet de temporairement gérer les couleurs des thèmes de manière standardisée pour les Dashboards.
	/// </summary>
	public abstract class NuancierBase
	{
		#region Champs

		protected readonly IThemeDashboard _Theme;

		private readonly IEnumerable<CouleurTheme> _couleursComplementaires;

		/// <summary>
		/// Built on the first call to GetCouleursNuanciersParTypeCouleur and never rebuilt
		/// afterwards.
		/// </summary>
		private Dictionary<EnumTypeCouleur, IEnumerable<CouleurNuancier>> _dicoCouleurNuancierComposées;

		/// <summary>
		/// Default list: every EnumTypeCouleur value, in Enum.GetValues order.
		/// </summary>
		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = Enum.GetValues(typeof(EnumTypeCouleur)).Cast<EnumTypeCouleur>().ToList();

		private readonly IEnumerable<int> _opaciteMaxUniquement = new List<int> { 100 };

		private readonly IEnumerable<int> _opacites20 = new List<int> { 100, 80, 60, 40, 20 };

		#endregion

		#region Constructeurs

		protected NuancierBase(IThemeDashboard theme, IEnumerable<CouleurTheme> couleursComplementaires = null)
		{
			_Theme = theme;
			// The supplied colours are copied into a new list, so later changes to the caller's
			// sequence are not seen; null gives an empty list.
			_couleursComplementaires = null == couleursComplementaires ? new List<CouleurTheme>() : new List<CouleurTheme>(couleursComplementaires);
		}

		protected IEnumerable<CouleurTheme> _CouleursComplementaires => _couleursComplementaires;

		#endregion

		#region Méthodes touchant le nuancier

		public IEnumerable<CouleurNuancier> GetCouleursNuanciers()
		{
			foreach(KeyValuePair<EnumTypeCouleur, IEnumerable<CouleurNuancier>> pair in GetCouleursNuanciersParTypeCouleur())
			{
				foreach(CouleurNuancier couleurNuancier in pair.Value)
				{
					yield return couleurNuancier;
				}
			}

		}

		public IReadOnlyDictionary<EnumTypeCouleur, IEnumerable<CouleurNuancier>> GetCouleursNuanciersParTypeCouleur()
		{
			if (_dicoCouleurNuancierComposées != null)
			{
				return _dicoCouleurNuancierComposées;
			}

			_dicoCouleurNuancierComposées = new Dictionary<EnumTypeCouleur, IEnumerable<CouleurNuancier>>();

			foreach (EnumTypeCouleur typeCouleur in TypesCouleursOrdonned)
			{
				IEnumerable<CouleurTheme> couleursSources = getCouleursSourcesWithTypeCouleur(typeCouleur);

				// Entries are ordered by opacity first. With opacities 100 and 80 and three
				// sources, they run (0,100), (1,100), (2,100), (0,80), (1,80), (2,80). The sources
				// and opacities are fetched once here, but the stored value is a deferred query,
				// so each enumeration walks those same sequences again.
				IEnumerable<CouleurNuancier> couleursNuancier = GetOpacites().SelectMany(x =>
				{
					return couleursSources.Select((couleur, num) => new CouleurNuancier(new IdentifiantCouleur(typeCouleur, num), x));
				});

				_dicoCouleurNuancierComposées[typeCouleur] = couleursNuancier;
			}
			return _dicoCouleurNuancierComposées;
		}

		protected virtual IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		public Color GetCouleur(CouleurNuancier couleurNuancier)
		{
			// The opacity plays no part in finding the base colour; the helper applies it together
			// with the base colour's complement.
			Color source = GetCouleur(couleurNuancier.Identifiant).Couleur;

			return TraitementCouleursHelper.GetNuanceCouleur(source, couleurNuancier.Opacite, TraitementCouleursHelper.GetCouleurComplementaire(source));
		}

		#endregion

		#region Méthodes touchant la palette / identifiant

		internal bool isPaletteTelbeZa()
		{
			return _Theme.GetPaletteSelectionned()?.IsPaletteTelbeZa == true;
		}

		private int getNombreCouleurWithType(EnumTypeCouleur typeCouleur)
		{
			if(!TypesCouleursOrdonned.Contains(typeCouleur))
			{
				return 0;
			}

			// Independante always counts as one, whatever GetCouleursIndependantesSources returns.
			// The other types count their sources, and a count of zero makes
			// GetWithNumberMaxParType throw.
			return typeCouleur switch
			{
				EnumTypeCouleur.Complementaire => GetCouleursComplementairesSources().Count(),
				EnumTypeCouleur.Palette => GetCouleursPaletteSources().Count(),
				EnumTypeCouleur.Tendance => GetCouleursTendancesSources().Count(),
				EnumTypeCouleur.Independante => 1,

				_ => 0,
			};
		}


		#endregion

		#region Inherited

		protected virtual IEnumerable<int> GetOpacites()
		{
			return OpaciteMaxUniquement;
		}

		protected IEnumerable<int> OpaciteMaxUniquement => _opaciteMaxUniquement;
		protected IEnumerable<int> Opacites20 => _opacites20;

		private IEnumerable<CouleurTheme > getCouleursSourcesWithTypeCouleur(EnumTypeCouleur typeCouleur)
		{
			return typeCouleur switch
			{
				EnumTypeCouleur.Complementaire => GetCouleursComplementairesSources(),
				EnumTypeCouleur.Palette => GetCouleursPaletteSources(),
				EnumTypeCouleur.Tendance => GetCouleursTendancesSources(),
				EnumTypeCouleur.Independante => GetCouleursIndependantesSources(),
				_ => throw new ArgumentOutOfRangeException(@"Couleur-TypeCouleur", typeCouleur, default),
			};
		}

		public IdentifiantCouleur GetIdentifiantCouleurSafe(IdentifiantCouleur identifiantCouleur)
		{
			// A null identifier matches no property pattern and is returned as is. Independent
			// identifiers are not wrapped, because their number is an enum index.
			return identifiantCouleur switch
			{
				{ TypeCouleur: var typeCouleur } when typeCouleur != EnumTypeCouleur.Independante => identifiantCouleur.GetWithNumberMaxParType(getNombreCouleurWithType(identifiantCouleur.TypeCouleur)),
				_ => identifiantCouleur,
			};
		}

		internal CouleurTheme GetCouleur(IdentifiantCouleur identifiantCouleurs)
		{
			IdentifiantCouleur identifiantCouleur = GetIdentifiantCouleurSafe(identifiantCouleurs);
			if (identifiantCouleur.TypeCouleur == EnumTypeCouleur.Independante)
			{
				// Only ButtonCapacity resolves, to the theme's action-button colour; any other
				// index throws.
				return identifiantCouleur.GetEnumIndexCouleursIndependantes() switch
				{
					EnumIndexCouleursIndependantes.ButtonCapacity => _Theme.CouleurBoutonAction,
					_ => throw new NotImplementedException(@"EnumIndexCouleursIndependantes non gérée dans le cas actuelle"),
				};
			}

			// Matches each source by its own Numero, whereas the swatch numbers entries by
			// position. First throws when no source carries the wrapped number.
			return getCouleursSourcesWithTypeCouleur(identifiantCouleur.TypeCouleur).First(x => identifiantCouleur == new IdentifiantCouleur(identifiantCouleur.TypeCouleur, x.Numero));
		}



		protected virtual IEnumerable<CouleurTheme> GetCouleursTendancesSources()
		{
			return _Theme.GetCouleursTendances();
		}

		public virtual IEnumerable<CouleurTheme> GetCouleursPaletteSources()
		{
			return _Theme.GetCouleurs();
		}

		protected virtual IEnumerable<CouleurTheme> GetCouleursIndependantesSources()
		{
			return new List<CouleurTheme>();
		}

		protected virtual IEnumerable<CouleurTheme> GetDefaultCouleursComplementaires()
		{
			return new List<CouleurTheme>();
		}

		/// <summary>
		/// Supplied colours come first, then the defaults: with two supplied and six defaults,
		/// numbers 0–1 are supplied and 2–7 are defaults. Every call builds the defaults again.
		/// </summary>
		protected IEnumerable<CouleurTheme> GetCouleursComplementairesSources() => _CouleursComplementaires.Concat(GetDefaultCouleursComplementaires());

		#endregion
	}
}
