namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Tableau croisé dynamique à créer dans un tableur.
	/// </summary>
	public partial interface ITableauCroiseDynamique
	{
	}
}
