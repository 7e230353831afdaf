namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Format d'enregistrement d'un classeur (valeurs reprises des appelants).
	/// </summary>
	public enum EnumFormat
	{
		Resultat,
		Classeur,
		Texte,
		Csv,
		Pdf,
		Xps,
		Html,
		CSV,
		PDF,
		xlHtml,
		xlWorkbookDefault,
		OpenOffice,
		// The names under which the Excel driver (049) reads these values.
		Normal = Classeur,
		WebPage = Html,
		// The Open XML workbook (.xlsx) that the default workbook format writes.
		XlOpenXmlWorkbook = xlWorkbookDefault
	}
}
