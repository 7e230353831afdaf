namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Épaisseur de bordure (valeurs reprises des appelants).
	/// </summary>
	public enum EnumEpaisseurBordure
	{
		Mince,
		Fine,
		None,
		Ligne
	}
}
