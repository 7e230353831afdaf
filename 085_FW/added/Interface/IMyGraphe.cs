namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Graphique posé dans un tableur.
	/// </summary>
	public interface IMyGraphe
	{
		void Selectionner();
	}
}
