namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Opérateur de comparaison d'une règle d'alerte (valeurs reprises des appelants).
	/// </summary>
	public enum EnumOperateurTableur
	{
		NoEquals,
		ELE,
		EDIFF,
		SUP,
		SUPEGAL,
		INF,
		INFEGAL,
		BETWEENEXCULSIVE,
		BETWEENINCULSIVE,
		// The names under which the Excel driver (049) reads these values.
		SuperieurOuEgalA = SUPEGAL,
		Egal = 9,
		SuperieurPlage = 10,
		SuperieurOuEgal = SUPEGAL
	}
}
