namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Types de masque d'affichage posés sur une cellule (appelant : la cellule en erreur).
	/// </summary>
	public enum EnumTypeMasque
	{
		Erreur,
	}

	/// <summary>
	/// Étiquette d'un type de masque.
	/// </summary>
	public static class EnumTypeMasqueHelper
	{
		/// <summary>
		/// L'étiquette est le nom du type de masque.
		/// </summary>
		public static string GetTag(this EnumTypeMasque typeMasque) => typeMasque.ToString();
	}
}
