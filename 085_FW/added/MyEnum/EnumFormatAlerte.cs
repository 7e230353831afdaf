namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Format d'une alerte tel que l'écran des alertes le propose ; la valeur est le code rangé dans IAlerte.FormatAvanced :
	/// les six formats prédéfinis dans l'ordre d'EnumFormatPredefinie, puis le format personnalisé (code 6).
	/// </summary>
	public enum EnumFormatAlerte
	{
		RougeClair = EnumFormatPredefinie.RougeClair,
		JauneClair = EnumFormatPredefinie.JauneClair,
		VertClair = EnumFormatPredefinie.VertClair,
		ImpressionAvecCouleur = EnumFormatPredefinie.ImpressionAvecCouleur,
		Autre = EnumFormatPredefinie.Autre,
		ImpressionAvecBordure = EnumFormatPredefinie.ImpressionAvecBordure,
		Personnalise = 6
	}
}
