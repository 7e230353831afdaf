namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// État de figeage du tableur pendant une écriture (valeurs reprises des appelants).
	/// </summary>
	public enum EnumFiger
	{
		/// <summary>Nothing is done on opening: the default value, which the spreadsheets' freezing accepts.</summary>
		NeRienFaire,
		Figer,
		Defiger,
		ValeurTextuellesEtFiger,
		/// <summary>The callers' default and "no freezing" leave the workbook as it is (the same value as NeRienFaire).</summary>
		Default = NeRienFaire,
		No = NeRienFaire,
		/// <summary>Freezing is left to a manual trigger: nothing is done on opening (the same value as NeRienFaire).</summary>
		DeclencheManuellement = NeRienFaire,
		Aucun = 6,
		Figer_Aucun = 7,
		NePasFiger = 8,
		ToutDansFormule = 9,
		XEcritureSeule = 10,
		YVisible = 11
	}
}
