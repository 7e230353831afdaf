namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Tableau produit pour une valeur de rupture.
	/// </summary>
	public partial interface ITableauRupture
	{
	}
}
