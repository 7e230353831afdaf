using System.Collections.Generic;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Champ d'un tableau croisé dynamique (030's ChampTcd implements it, the table of 030
	/// lists its row, column and indicator fields).
	/// </summary>
	public interface IChampTcd
	{
		string Nom { get; }

		bool IsVisible { get; }

		bool IsRang { get; }

		bool IsRangParLeBas { get; }

		bool IsPourcentage { get; }

		bool IsPourcentageLigne { get; }

		bool IsCumul { get; }

		bool IsDifference { get; }

		bool IsVariantion { get; }

		bool IsDifVarPrecedent { get; }

		bool IsDrillDown { get; }

		IChampTcd CalculChampReference { get; }

		int Agregation { get; }

		List<int> AgregationSousTotaux { get; }

		bool IsTriCroissant { get; }

		string TriIndicateur { get; }

		List<string> TriFixe { get; }

		string Masque { get; }
	}
}
