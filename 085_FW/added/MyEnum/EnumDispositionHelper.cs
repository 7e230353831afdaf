namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Tests sur la disposition d'une cellule.
	/// </summary>
	public static class EnumDispositionHelper
	{
		/// <summary>
		/// Vrai quand la cellule a cette disposition (une cellule n'en porte qu'une).
		/// </summary>
		public static bool Has(this EnumDisposition disposition, EnumDisposition valeur) => disposition == valeur;
	}
}
