namespace MyTableur.FW.FW.Interface
{
	public static partial class MyRangeHelper
	{
		/// <summary>
		/// Vrai quand le commentaire de la plage contient la chaîne ; une chaîne vide ou nulle ne
		/// trouve rien.
		/// </summary>
		public static bool AChaine(this IMyRange range, string chaine)
		{
			return !string.IsNullOrEmpty(chaine) && range.Commentaire != null && range.Commentaire.Contains(chaine);
		}
	}
}
