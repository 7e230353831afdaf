namespace MyTableur.FW.FW.Classe
{
	/// <summary>
	/// Grille en lecture seule indexée (x, y).
	/// </summary>
	public partial interface IReadOnlyTableauBiDimension<out T>
	{
		T GetValeur(int x, int y);

		int CountX { get; }

		int CountY { get; }
	}
}
