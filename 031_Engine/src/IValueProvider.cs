/// <summary>
/// Fournisseur de valeurs
/// </summary>
internal interface IValueProvider
{
	/// <summary>
	/// Retourne la valeur
	/// </summary>
	/// <param name="index">Index</param>
	/// <returns>Valeur</returns>
	object GetValeur(int index);
}
