using System.Collections.Generic;
using MyKernel.BI.Execution.Classe;
using MyTableur.FW.FW.Classe;

/// <summary>
/// Enregistrements des totaux
/// </summary>
/// <typeparam name="TCellule">Type de la cellule totale</typeparam>
internal interface ICrossTabTotals<out TCellule>
{
	/// <summary>
	/// Indique si on prend le total en cours
	/// </summary>
	bool IsSparadrapProfondeurTableauCroisePrendTotal { get; }

	/// <summary>
	/// Celulle total
	/// </summary>
	TCellule CelluleTotale { get; }

	/// <summary>
	/// Valeur de rupture
	/// </summary>
	ValeurRupture ValeurRupture { get; }

	/// <summary>
	/// Retourne tous les enregistrements
	/// </summary>
	/// <returns>Tous les enregistrements</returns>
	IEnumerable<Enregistrement> GetTousLesEnregistrements();
}
