namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Orientation (valeurs reprises des appelants : Format de 030 lit l'ancienne valeur "Vertical", 034 prend Horizontale par défaut).
	/// </summary>
	public enum EnumOrientation
	{
		Horizontale,
		Vertical
	}
}
