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
		DroiteEtBas,
		// The names under which the Excel driver (049) reads these values.
		HorizontalAuBas = Bas,
		VerticalADroite = Droite,
		ADroiteEtAuBas = DroiteEtBas
	}
}
