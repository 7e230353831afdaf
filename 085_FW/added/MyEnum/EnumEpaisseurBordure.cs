namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Épaisseur de bordure (valeurs reprises des appelants).
	/// </summary>
	public enum EnumEpaisseurBordure
	{
		Mince,
		Fine,
		None,
		Ligne,
		AucuneBordure,
		BordureEpaisse,
		BordureFine,
		BordureFinePointillee,
		BordureMoyenne,
		BordureMoyennePointillee,
		DoubleLigne,
		Point,
		Tireté,
		TiretéFinPointillé,
		TiretéMoyen,
		TiretéMoyenPointillé
	}
}
