namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Sens de fusion d'une cellule (valeurs reprises des appelants).
	/// </summary>
	public enum EnumSensFusion
	{
		TotalSsTotal,
		Intermediaire,
		Ligne,
		Colonne,
		Vertical,
		Horizontal,
		Aucun
	}
}
