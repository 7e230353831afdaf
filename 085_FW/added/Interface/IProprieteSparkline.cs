namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Propriétés de sparkline lues dans un tableur et reportées à l'écriture suivante.
	/// </summary>
	public partial interface IProprieteSparkline
	{
	}
}
