namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Tableau de cellules avec la lecture de ses valeurs.
	/// </summary>
	public partial interface ITableauTableur<out T> : ITableauTableurSimple<T>
	{
		object[,] GetValeursColonne(int indexColonne);
	}
}
