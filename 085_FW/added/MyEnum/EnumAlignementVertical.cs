namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Alignement vertical (valeurs reprises des appelants).
	/// </summary>
	public enum EnumAlignementVertical
	{
		Haut,
		Centre,
		Bas,
		// The names under which the Excel driver (049) reads these values.
		Top = Haut,
		Center = Centre,
		Bottom = Bas
	}
}
