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
		// The names under which the Builder's chart ribbon reads these values.
		NePasAfficher = Aucune,
		Haut = Top,
		Droite,
		PointeHaut,
		PointeDroite,
		PointeBas,
		PointeGauche
	}
}
