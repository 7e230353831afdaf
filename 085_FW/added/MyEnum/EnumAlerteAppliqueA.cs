namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Cible d'une alerte dans le tableau (valeurs reprises des appelants).
	/// </summary>
	public enum EnumAlerteAppliqueA
	{
		Colonnes,
		Lignes,
		Zone,
		ColonneEnTete,
		LigneEnTete,
		Valeur,
		Rangs,
		RangsVersus,
		Valeurs,
		SousTotaux,
		Totaux,
		Ligne,
		Colonne,
		ReportFocus,
		ReportTotal,
		// The names under which the Excel driver (049) reads these values.
		LigneEntiereSaufEntete,
		Collone = Colonne,
		LigneEnCours = Ligne
	}
}
