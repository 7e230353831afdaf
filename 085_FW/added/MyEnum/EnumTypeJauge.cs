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
		Horizontal = Horizontale,
		BAR_H = 2,
		BAR_H_TINY = 3,
		BAR_V = 4,
		Droite = 5,
		Gauche = 6,
		Haut = 7
	}
}
