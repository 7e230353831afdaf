namespace MyBuilder.BI.BI.MyEnum
{
	/// <summary>
	/// Kind of total: whole listing, row, column or subtotal.
	/// </summary>
	public enum EnumTypeTotal
	{
		Listing,
		Ligne,
		Colonne,
		SousTotal,
		TotalTableauCroisePleinColonne,
		TotalTableauCroisePleinLigne
	}
}
