namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Catégorie d'une alerte avancée (valeurs reprises des appelants).
	/// </summary>
	public enum EnumCategorieAlerteAvancee
	{
		Icone,
		SubrillanceDouble,
		Subrillance,
		Valeur,
		Barre,
		Nuance2Couleurs,
		Nuance3Couleurs
	}
}
