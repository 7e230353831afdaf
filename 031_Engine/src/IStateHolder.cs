/// <summary>
/// Porteur d'un etat
/// </summary>
internal interface IStateHolder
{
	/// <summary>
	/// Indique si l'etat est actif
	/// </summary>
	/// <returns>Vrai si actif</returns>
	bool IsActive();

	/// <summary>
	/// Retourne l'etat
	/// </summary>
	/// <returns>Etat</returns>
	object GetState();

	/// <summary>
	/// Reinitialise l'etat
	/// </summary>
	void Reset();
}
