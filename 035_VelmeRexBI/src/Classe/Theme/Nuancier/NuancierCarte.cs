/*
 * Map swatch limited to trend and palette colours, with opacities chosen by the kind of map
 * element. Threshold colours use ListOpaciteSeuil, which defaults to a copy of the five Opacites20
 * levels. Principal and marker colours use 100 only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
	public sealed class NuancierCarte : NuancierBase
	{
		#region Enum

		public enum EnumTypeNuancierCarte
		{
			CouleurSeuil,
			CouleurPrincipale,
			CouleurMarqueur
		}

		#endregion

		#region Champs

		private readonly IEnumerable<EnumTypeCouleur> _typesCouleursOrdonned = new List<EnumTypeCouleur>
		{
			EnumTypeCouleur.Tendance,
			EnumTypeCouleur.Palette
		};

		private readonly EnumTypeNuancierCarte _typeCarte;

		#endregion

		#region Constructeurs

		public NuancierCarte(IThemeDashboard theme, EnumTypeNuancierCarte typeNuancierCarte, List<int> opaciteSeuils = null) : base(theme)
		{
			_typeCarte = typeNuancierCarte;

			// ToList gives this instance its own list, so editing it leaves the base's levels
			// unchanged.
			ListOpaciteSeuil = opaciteSeuils ?? Opacites20.ToList();
		}

		#endregion

		#region Gestion de la liste des opacités des niveaux

		private List<int> _opacites;

		/// <summary>
		/// The base reads this list when it first builds its cache. Later in-place edits show up in
		/// each enumeration of the cached entries, but assigning a new list does not.
		/// </summary>
		public List<int> ListOpaciteSeuil
		{
			get => _opacites;
			set => _opacites = value;
		}

		#endregion

		#region Get

		private EnumTypeNuancierCarte getTypeActuel()
		{
			return _typeCarte;
		}


		#endregion

		#region Inherited

		protected override IEnumerable<int> GetOpacites()
		{
			return getTypeActuel() switch
			{
				EnumTypeNuancierCarte.CouleurSeuil => ListOpaciteSeuil,
				EnumTypeNuancierCarte.CouleurPrincipale or EnumTypeNuancierCarte.CouleurMarqueur => OpaciteMaxUniquement,
				_ => throw new ArgumentOutOfRangeException($"EnumTypeNuancierCarte pas pris en compte [{getTypeActuel()}]"),
			};
		}

		protected override IEnumerable<EnumTypeCouleur> TypesCouleursOrdonned => _typesCouleursOrdonned;

		#endregion
	}
}
