namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Position de la légende d'un graphique (valeurs reprises des appelants).
	/// </summary>
	public enum EnumPositionLegendeGraphique
	{
		Top,
		Bottom,
		Inconnue,
		Aucune,
		// The names under which the Excel driver (049) reads these values.
		Masquer = Aucune,
		// The positions of the Builder's chart ribbon that the others do not hold: right, and the pointed
		// legends on each side.
		Droite,
		PointeHaut,
		PointeDroite,
		PointeBas,
		PointeGauche
	}
}
