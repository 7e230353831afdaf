namespace MyTableur.FW.FW.Struct
{
	public partial struct Zone
	{
		/// <summary>
		/// A whole sheet listed among a workbook's zones: it refers to no cells of its own.
		/// </summary>
		public bool IsFeuille => string.IsNullOrEmpty(Reference);

		/// <summary>The cells the zone refers to ("Feuille!A1:B2").</summary>
		public string Range => Reference;
	}
}
