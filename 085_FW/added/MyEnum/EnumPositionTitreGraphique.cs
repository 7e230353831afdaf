namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Position du titre d'un graphique (valeurs reprises des appelants).
	/// </summary>
	public enum EnumPositionTitreGraphique
	{
		Rien,
		ToutEnHaut,
		Haut,
		Gauche,
		Aucun,
		// The title states of the Builder's chart and gauge ribbons that the others do not hold: shown as set
		// (Auto), forced on once a title is typed (Forcer in the gauge dialog, DEFAUT in the gauge ribbon),
		// no title once it is emptied (PAS_DE_TITRE).
		Auto,
		Forcer,
		PAS_DE_TITRE,
		DEFAUT
	}
}
