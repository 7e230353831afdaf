namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Graphique posé dans un tableur.
	/// </summary>
	public partial interface IMyGraphe
	{
		void Selectionner();
	}
}
