using System;

namespace MyTableur.FW.FW.MyEnum
{
	public static partial class EnumCategorieAlerteAvanceeHelper
	{
		/// <summary>
		/// Catégorie d'une alerte avancée, suivant les listes de EnumAlerteAvancedHelper : surbrillances
		/// (SurbrillanceDouble à part), barres, icônes, divers (valeurs) et nuances de deux couleurs ; les règles des
		/// alertes du Center (TypeGreater à TypeConteint, qui colorent fond et texte) sont des surbrillances et
		/// BarresDeDonnees, le type par défaut d'une alerte, une barre.
		/// Lève ArgumentOutOfRangeException pour une valeur hors de ces listes.
		/// </summary>
		public static EnumCategorieAlerteAvancee GetCategorie(this EnumAlerteAvanced alerte)
		{
			if (alerte == EnumAlerteAvanced.SurbrillanceDouble)
			{
				return EnumCategorieAlerteAvancee.SubrillanceDouble;
			}

			foreach (var (valeurs, categorie) in new[]
			         {
				         (EnumAlerteAvancedHelper.GetToutesValeurs(), EnumCategorieAlerteAvancee.Subrillance),
				         (System.Linq.Enumerable.Append(EnumAlerteAvancedHelper.GetBarres(), EnumAlerteAvanced.BarresDeDonnees), EnumCategorieAlerteAvancee.Barre),
				         (new[] { EnumAlerteAvanced.TypeGreater, EnumAlerteAvanced.TypeGreaterOrEqual, EnumAlerteAvanced.TypeLess, EnumAlerteAvanced.TypeLessOrEqual, EnumAlerteAvanced.TypeBetween, EnumAlerteAvanced.TypeNotBetween, EnumAlerteAvanced.TypeEqual, EnumAlerteAvanced.TypeNotEqual, EnumAlerteAvanced.TypeConteint }, EnumCategorieAlerteAvancee.Subrillance),
				         (EnumAlerteAvancedHelper.GetIcones(), EnumCategorieAlerteAvancee.Icone),
				         (EnumAlerteAvancedHelper.GetDivers(), EnumCategorieAlerteAvancee.Valeur),
				         (EnumAlerteAvancedHelper.GetNuances(), EnumCategorieAlerteAvancee.Nuance2Couleurs)
			         })
			{
				if (System.Linq.Enumerable.Contains(valeurs, alerte))
				{
					return categorie;
				}
			}

			throw new ArgumentOutOfRangeException(nameof(alerte), alerte, null);
		}
	}
}
