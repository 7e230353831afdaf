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
		Droite
	}
}
