/// <summary>
/// Projection d'une valeur
/// </summary>
/// <typeparam name="TSource">Type source</typeparam>
/// <typeparam name="TResult">Type resultat</typeparam>
internal interface IValueProjector<in TSource, out TResult>
{
	/// <summary>
	/// Projette la valeur
	/// </summary>
	/// <param name="source">Source</param>
	/// <param name="index">Index</param>
	/// <returns>Resultat</returns>
	TResult Project(TSource source, int index);
}
