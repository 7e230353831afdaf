namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Surcharge d'une série de graphique.
	/// </summary>
	public partial interface ISurchargeSerie
	{
	}
}
