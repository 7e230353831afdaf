namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Position d'un graphique par rapport au report (valeurs reprises des appelants).
	/// </summary>
	public enum EnumPositionGraphique
	{
		AuMilieu,
		Droite,
		Bas,
		DroiteEtBas
	}
}
