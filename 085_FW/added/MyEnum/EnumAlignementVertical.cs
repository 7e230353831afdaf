namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Alignement vertical (valeurs reprises des appelants).
	/// </summary>
	public enum EnumAlignementVertical
	{
		Haut,
		Centre,
		Bas
	}
}
