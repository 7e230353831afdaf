using System.Collections.Generic;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Tableau de cellules tel que TableurBase l'écrit.
	/// </summary>
	public partial interface ITableauTableurSimple<out T> : ITableau<T>
	{
		/// <summary>
		/// Copie transposée : la cellule (m, n) passe en (n, m).
		/// </summary>
		ITableauTableurSimple<T> Intervertir();

		/// <summary>
		/// Redimensionne le tableau d'après les tailles de fusion lues dans le tableur.
		/// </summary>
		void ResetTableau(bool isEnLigne, IReadOnlyList<int> tailles);

		object[,] GetValeurs();

		object[,] GetValeursColonne(int indexColonne);
	}
}
