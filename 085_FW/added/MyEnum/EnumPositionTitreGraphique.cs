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
		Aucun
	}
}
