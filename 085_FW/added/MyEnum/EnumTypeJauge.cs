namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Type de jauge (valeurs reprises des appelants).
	/// </summary>
	public enum EnumTypeJauge
	{
		Compteur,
		Horizontale,
		// The names under which the Excel driver (049) reads these values.
		Horizontal = Horizontale
	}
}
