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
		LigneEnCours = Ligne,
		BORNES_DE_GROUPE = 16,
		BiProFormule = 17,
		ExDashboard = 18,
		ExMonoReport = 19,
		ExMultiReport = 20,
		Indefini = 21,
		MiseAJourReport = 22,
		ReportSansFormatage = 23,
		TOUTES_LES_LIGNES = 24,
		TOUTES_LES_LIGNES_QUI_ONT_LE_MEME_IDENTIFIANT = 25,
		TOUTES_LES_LIGNES_QUI_ONT_LE_MEME_IDENTIFIANT_QUE_LA_LIGNE_A_LAQUELLE_ELLE_EST_RATACHEE = 26,
		TOUTES_LES_LIGNES_QUI_ONT_UN_IDENTIFIANT = 27
	}
}
