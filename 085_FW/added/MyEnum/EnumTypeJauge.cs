namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Type de jauge (valeurs reprises des appelants).
	/// </summary>
	public enum EnumTypeJauge
	{
		Compteur,
		Horizontale
	}
}
