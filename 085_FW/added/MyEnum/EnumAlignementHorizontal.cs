namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Alignement horizontal (valeurs reprises des appelants).
	/// </summary>
	public enum EnumAlignementHorizontal
	{
		Centre_continu,
		Gauche,
		Standard,
		Centre,
		Droite,
		// The names under which the Excel driver (049) reads these values.
		Left = Gauche,
		Center = Centre,
		Right = Droite
	}
}
