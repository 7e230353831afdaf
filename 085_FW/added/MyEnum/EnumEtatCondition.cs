namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// État des mises en forme conditionnelles d'une plage (valeurs reprises des appelants).
	/// </summary>
	public enum EnumEtatCondition
	{
		SansCondition,
		OK,
		None,
		AlerteActive,
		AlerteInactive,
		KO,
		Rien
	}
}
