namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Format prédéfini d'une alerte avancée (IAlerte.FormatAvanced), dans l'ordre des codes que lisent les tableurs :
	/// texte rouge sur fond rouge, jaune, vert, fond rouge seul, texte rouge seul, bordure rouge.
	/// </summary>
	public enum EnumFormatPredefinie
	{
		RougeClair,
		JauneClair,
		VertClair,
		ImpressionAvecCouleur,
		Autre,
		ImpressionAvecBordure
	}
}
