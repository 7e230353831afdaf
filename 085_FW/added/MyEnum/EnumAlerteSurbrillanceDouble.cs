namespace MyTableur.FW.FW.MyEnum
{
	/// <summary>
	/// Choix d'une alerte de doublons : surligner les valeurs en double ou les valeurs uniques ; la valeur est le code que
	/// l'alerte garde dans son premier détail.
	/// </summary>
	public enum EnumAlerteSurbrillanceDouble
	{
		Doublon,
		Unique
	}
}
