namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Moteur de tableur (valeurs reprises des appelants).
	/// </summary>
	public enum EnumTableur
	{
		Pdf,
		MyGrid,
		Page,
		DevExpressDocServer,
		Excel,
		EPPlus,
		Spire,
		Bouchon,
		DevExpress_Spreadsheet,
		NoSet
	}
}
