namespace MyTableur.FW.FW.Struct
{
	/// <summary>
	/// Options d'export CSV ; un délimiteur de texte à 0 laisse le moteur choisir.
	/// </summary>
	public sealed partial class OptionsCSV
	{
		public string OptRegionaleSeparateurDecimale { get; set; }

		public string OptRegionaleSeparateurMillier { get; set; }

		public string OptRegionaleSeparateurDate { get; set; }

		public string OptRegionaleFormatDate { get; set; }

		public char DelimiteurTexte { get; set; }

		public char DelimiteurCsv { get; set; }

		public bool AvecBom { get; set; }
	}
}
