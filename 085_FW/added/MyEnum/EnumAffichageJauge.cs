namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Affichage d'une jauge (valeurs reprises des appelants).
	/// </summary>
	public enum EnumAffichageJauge
	{
		ValeursTranches,
		Pourcentage
	}
}
