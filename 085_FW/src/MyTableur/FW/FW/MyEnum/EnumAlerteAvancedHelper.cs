using System.Collections.Generic;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.MyEnum;

/// <summary>
///     Helper permettant l'accès au type d'alert par nombre
/// </summary>
public static class EnumAlerteAvancedHelper
{
	/// <summary>
	///     Get les différents alertes avancée pour un tableur
	/// </summary>
	public static IEnumerable<EnumAlerteAvanced> Values()
	{
		// This list is ordered for display to the user; keep the order when adding a value.
		yield return EnumAlerteAvanced.SurbrillanceSup;
		yield return EnumAlerteAvanced.SurbrillanceSupOuEgal;
		yield return EnumAlerteAvanced.SurbrillanceInf;
		yield return EnumAlerteAvanced.SurbrillanceInfOuEgal;
		yield return EnumAlerteAvanced.SurbrillanceEntre;
		yield return EnumAlerteAvanced.SurbrillanceEgal;
		yield return EnumAlerteAvanced.SurbrillanceDifferentDe;
		yield return EnumAlerteAvanced.SurbrillanceNonEntre;
		yield return EnumAlerteAvanced.SurbrillanceCelluleVide;
		yield return EnumAlerteAvanced.SurbrillanceCelluleNonVide;
		yield return EnumAlerteAvanced.SurbrillanceTexte;
	}

	/// <summary>
	///     Les alertes de surbrillance qu'une condition de diffusion peut tester : celles de Values.
	/// </summary>
	public static IEnumerable<EnumAlerteAvanced> GetAlertesSurbrillanceCondition() => Values();

	/// <summary>
	///     Get les différents alertes avancée pour un tableur
	/// </summary>
	public static IEnumerable<EnumAlerteAvanced> GetBarres()
	{
		yield return EnumAlerteAvanced.BarreBleuFonce;
		yield return EnumAlerteAvanced.BarreVert;
		yield return EnumAlerteAvanced.BarreRouge;
		yield return EnumAlerteAvanced.BarreJaune;
		yield return EnumAlerteAvanced.BarreBleuClair;
		yield return EnumAlerteAvanced.BarreRose;
	}

	/// <summary>
	///     Get les différents alertes avancée pour un tableur
	/// </summary>
	public static IEnumerable<EnumAlerteAvanced> GetValeurs(bool isRestreint)
	{
		// The restricted list drops the date, numeric and empty or non-empty cell rules while
		// keeping the others in the same relative order.
		yield return EnumAlerteAvanced.SurbrillanceSup;
		yield return EnumAlerteAvanced.SurbrillanceSupOuEgal;
		yield return EnumAlerteAvanced.SurbrillanceInf;
		yield return EnumAlerteAvanced.SurbrillanceInfOuEgal;
		yield return EnumAlerteAvanced.SurbrillanceEntre;
		yield return EnumAlerteAvanced.SurbrillanceEgal;
		yield return EnumAlerteAvanced.SurbrillanceTexte;
		// Date and numeric rules are inserted in the middle, so indexes of later entries shift
		// with the flag.
		if (!isRestreint)
		{
			yield return EnumAlerteAvanced.SurbrillanceDate;
			yield return EnumAlerteAvanced.SurbrillanceDouble;
		}

		yield return EnumAlerteAvanced.SurbrillanceDifferentDe;
		yield return EnumAlerteAvanced.SurbrillanceNonEntre;
		// Empty and non-empty cell rules are offered only when the list is not restricted.
		if (!isRestreint)
		{
			yield return EnumAlerteAvanced.SurbrillanceCelluleVide;
			yield return EnumAlerteAvanced.SurbrillanceCelluleNonVide;
		}
	}

	/// <summary>
	///     Get toutes les alertes de surbrillance pour un tableur
	/// </summary>
	public static IEnumerable<EnumAlerteAvanced> GetToutesValeurs()
	{
		// This ordering differs from the one in Values, so a position in one list does not map to
		// the same value in the other.
		yield return EnumAlerteAvanced.SurbrillanceSup;
		yield return EnumAlerteAvanced.SurbrillanceSupOuEgal;
		yield return EnumAlerteAvanced.SurbrillanceInf;
		yield return EnumAlerteAvanced.SurbrillanceInfOuEgal;
		yield return EnumAlerteAvanced.SurbrillanceEntre;
		yield return EnumAlerteAvanced.SurbrillanceNonEntre;
		yield return EnumAlerteAvanced.SurbrillanceEgal;
		yield return EnumAlerteAvanced.SurbrillanceDifferentDe;
		yield return EnumAlerteAvanced.SurbrillanceTexte;
		yield return EnumAlerteAvanced.SurbrillanceDate;
		yield return EnumAlerteAvanced.SurbrillanceDouble;
		yield return EnumAlerteAvanced.SurbrillanceCelluleVide;
		yield return EnumAlerteAvanced.SurbrillanceCelluleNonVide;
	}

	/// <summary>
	///     Get les différents alertes icones pour un tableur
	/// </summary>
	public static IEnumerable<EnumAlerteAvanced> GetIcones()
	{
		// Numéro 1 à 17
		yield return EnumAlerteAvanced.Icone1;
		// Icons are listed in display order, not by their number; all 17 appear exactly once.
		yield return EnumAlerteAvanced.Icone5;
		yield return EnumAlerteAvanced.Icone16;
		yield return EnumAlerteAvanced.Icone10;
		yield return EnumAlerteAvanced.Icone14;
		yield return EnumAlerteAvanced.Icone8;
		yield return EnumAlerteAvanced.Icone11;
		yield return EnumAlerteAvanced.Icone12;
		yield return EnumAlerteAvanced.Icone6;
		yield return EnumAlerteAvanced.Icone3;
		yield return EnumAlerteAvanced.Icone7;
		yield return EnumAlerteAvanced.Icone4;
		yield return EnumAlerteAvanced.Icone2;
		yield return EnumAlerteAvanced.Icone13;
		yield return EnumAlerteAvanced.Icone9;
		yield return EnumAlerteAvanced.Icone15;
		yield return EnumAlerteAvanced.Icone17;
	}

	/// <summary>
	///     Get les différents alertes divers pour un tableur
	/// </summary>
	public static IEnumerable<EnumAlerteAvanced> GetDivers()
	{
		// Value and percent variants alternate, top first then bottom, followed by the
		// above-average and below-average rules.
		yield return EnumAlerteAvanced.ValeurPlus;
		yield return EnumAlerteAvanced.PourcentPlus;
		yield return EnumAlerteAvanced.ValeurMoins;
		yield return EnumAlerteAvanced.PourcentMoins;
		yield return EnumAlerteAvanced.ValeurMoySup;
		yield return EnumAlerteAvanced.ValeurMoyInf;
	}

	/// <summary>
	///     Number of icons of an icon-set alert: Icone1 to Icone8 have 3, Icone9 to Icone13 have 4, Icone14 to Icone17 have 5
	/// </summary>
	public static int GetNbElement(EnumAlerteAvanced alerte) => alerte switch
	{
		EnumAlerteAvanced.Icone1 or EnumAlerteAvanced.Icone2 or EnumAlerteAvanced.Icone3 or EnumAlerteAvanced.Icone4 or EnumAlerteAvanced.Icone5 or EnumAlerteAvanced.Icone6 or EnumAlerteAvanced.Icone7 or EnumAlerteAvanced.Icone8 => 3,
		EnumAlerteAvanced.Icone9 or EnumAlerteAvanced.Icone10 or EnumAlerteAvanced.Icone11 or EnumAlerteAvanced.Icone12 or EnumAlerteAvanced.Icone13 => 4,
		EnumAlerteAvanced.Icone14 or EnumAlerteAvanced.Icone15 or EnumAlerteAvanced.Icone16 or EnumAlerteAvanced.Icone17 => 5,
		_ => 0
	};

	/// <summary>
	///     Get les différents alertes de nuances pour un tableur
	/// </summary>
	public static IEnumerable<EnumAlerteAvanced> GetNuances()
	{
		// Colour scales come in pairs, each followed by its reverse.
		yield return EnumAlerteAvanced.NuanceVertRouge;
		yield return EnumAlerteAvanced.NuanceRougeVert;
		yield return EnumAlerteAvanced.NuanceBleuRouge;
		yield return EnumAlerteAvanced.NuanceRougeBleu;
		yield return EnumAlerteAvanced.NuanceJauneRouge;
		yield return EnumAlerteAvanced.NuanceRougeJaune;
		yield return EnumAlerteAvanced.NuanceVertJaune;
		yield return EnumAlerteAvanced.NuanceJauneVert;
	}
}
