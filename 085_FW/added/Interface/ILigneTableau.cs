namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Ligne d'un tableau.
	/// </summary>
	public partial interface ILigneTableau<T>
	{
		T[] Cellules { get; }

		T this[int index] { get; set; }
	}
}
