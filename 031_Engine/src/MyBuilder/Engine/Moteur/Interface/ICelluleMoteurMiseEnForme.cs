using System.Collections.Generic;
using MyBuilder.Engine.Interface;
using MyKernel.BI.Execution.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Moteur.Interface
{
	/// <summary>
	/// Cellule du moteur pour la mise en forme
	/// </summary>
	/// <typeparam name="T">Type de cellule</typeparam>
	public interface ICelluleMoteurMiseEnForme<out T> where T : ICelluleMoteurMiseEnForme<T>
	{
		/// <summary>
		/// Profondeur en ligne
		/// </summary>
		int ProfondeurLigne { get; }

		/// <summary>
		/// Profondeur en colonne
		/// </summary>
		int ProfondeurColonne { get; }

		/// <summary>
		/// Cellules en ligne
		/// </summary>
		IReadOnlyList<T> CelluleLigne { get; }

		/// <summary>
		/// Cellules en colonne
		/// </summary>
		IReadOnlyList<T> CelluleColonne { get; }

		/// <summary>
		/// Disposition
		/// </summary>
		EnumDisposition Disposition { get; }

		/// <summary>
		/// Totaux en ligne
		/// </summary>
		IReadOnlyList<IReadOnlyTotal> ReadOnlyTotauxLigne { get; }

		/// <summary>
		/// Totaux en colonne
		/// </summary>
		IReadOnlyList<IReadOnlyTotal> ReadOnlyTotauxColonne { get; }

		/// <summary>
		/// Enregistrement
		/// </summary>
		Enregistrement Enregistrement { get; }

		/// <summary>
		/// Enregistrements d'agregation des totaux et sous totaux
		/// </summary>
		Dictionary<IReadOnlyTotal, Enregistrement> EnregistrementsAgregationTotalSsTotal { get; }

		/// <summary>
		/// Retourne le format secondaire
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns>Format secondaire</returns>
		IReadOnlyFormat GetFormatSecondaire(int index);

		/// <summary>
		/// Ajoute l'id d'un indicateur dont le premier element est cache
		/// </summary>
		/// <param name="id">Id de l'indicateur</param>
		void AjouterIdIndicateurCacherPremierElement(string id);

		/// <summary>
		/// Indique si le premier element de l'indicateur est cache
		/// </summary>
		/// <param name="id">Id de l'indicateur</param>
		/// <returns>Vrai si cache</returns>
		bool IsIndicateurCacherPremierElement(string id);

		/// <summary>
		/// Retourne la valeur
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns>Valeur</returns>
		object GetValeur(int index);

		/// <summary>
		/// Retourne la valeur pour un total
		/// </summary>
		/// <param name="index">Index</param>
		/// <param name="total">Total</param>
		/// <returns>Valeur</returns>
		object GetValeur(int index, IReadOnlyTotal total);
	}
}
