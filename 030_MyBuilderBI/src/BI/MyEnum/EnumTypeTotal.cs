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
		TotalTableauCroisePleinLigne,
		// a total that shows its label alone (no aggregation)
		Texte
	}
}
