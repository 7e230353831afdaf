namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Taille et décalages d'un report par rapport à sa cellule de commentaire.
	/// </summary>
	public partial interface IReportDeTableur
	{
		int NombreColonne { get; }

		int NombreLigne { get; }

		int DecalageLigne { get; }

		int DecalageColonne { get; }

		int DecalageTitre { get; }

		string NomZone { get; }

		List<string> NomsZonesListing { get; }
	}
}
