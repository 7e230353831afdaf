namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Format d'une tranche de podium (par le haut, par le bas, autre) ; ses callers ne l'appellent qu'au travers de IReadOnlyFormat.
	/// </summary>
	public partial interface IReadOnlyFormatPodium
	{
	}
}
