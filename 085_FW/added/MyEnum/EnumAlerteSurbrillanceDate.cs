namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Période relative d'une alerte de date ; la valeur est le code ("0" à "9") que l'alerte garde dans son premier détail
	/// et que les tableurs lisent.
	/// </summary>
	public enum EnumAlerteSurbrillanceDate
	{
		Hier,
		Aujourdhui,
		Demain,
		SeptDerniersJours,
		SemaineDerniere,
		CetteSemaine,
		SemaineProchaine,
		MoisDernier,
		CeMois,
		MoisProchain
	}
}
