using System.Collections.Generic;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Grille indexée [x, y] : x la colonne, y la ligne.
	/// </summary>
	public partial interface ITableau<out T>
	{
		T this[int x, int y] { get; }

		int Largeur { get; }

		int Hauteur { get; }

		IEnumerable<T> Enumerer();
	}
}
