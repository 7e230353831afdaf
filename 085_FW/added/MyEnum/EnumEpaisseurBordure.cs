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
		TiretéMoyenPointillé,
		// The names under which the Excel driver (049) reads these values.
		Fine_3cotes,
		Droite,
		Gauche,
		Bas,
		Tres_dttes,
		Moyennedroite,
		Moyennebas,
		Moyennehaut,
		Line1,
		Line2,
		Line3,
		DashLine1,
		DashLine2,
		DashDotLine1,
		DashDotLine2,
		DashDotDotLine1,
		DashDotDotLine2,
		UnpointSolid,
		TroispointSolid,
		CincopointSolid,
		UnPointDash,
		TroisPointDash,
		UnPointSquareDot,
		UnPointDashDot,
		TroisPointDashDot,
		UnPointDashDotDot,
		TroisPointDashDotDot,
		DoubleSolidLines,
		Aucun = AucuneBordure,
		Epaisse = BordureEpaisse,
		Moyenne = BordureMoyenne,
		DoubleLine = DoubleLigne,
		DotLine = Point
	}
}
