namespace MyTableur.FW.FW.Interface
{
	public partial interface IAlerte
	{
		/// <summary>
		/// Étiquette identifiant l'alerte dans les cellules qui la portent.
		/// </summary>
		string Tag { get; }
	}
}
