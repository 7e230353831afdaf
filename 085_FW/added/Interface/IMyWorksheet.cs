namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Feuille d'un tableur.
	/// </summary>
	public partial interface IMyWorksheet
	{
		string Nom { get; set; }

		IMyRange GetRange(int colonne, int ligne);

		IMyRange GetUsedRange();

		bool HasShapes();
	}
}
