using MyTableur.FW.FW.Interface;

/// <summary>
/// Ligne de tableau.
/// </summary>
/// <typeparam name="T">Type des éléments de la ligne.</typeparam>
internal sealed class TableRow<T> : ILigneTableau<T>
{
  /// <summary>
  /// The size is fixed when the row is built. An index outside 0..nbColonnes-1 throws
  /// IndexOutOfRangeException.
  /// </summary>
  private readonly T[] _cellules;

  /// <summary>
  /// Constructeur.
  /// </summary>
  /// <param name="nbColonnes">Nombre de colonnes.</param>
  internal TableRow(int nbColonnes)
  {
    // Cells start at default(T), which is null for reference types.
    this._cellules = new T[nbColonnes];
  }

  /// <inheritdoc />
  public T[] Cellules => this._cellules;

  /// <inheritdoc />
  public T this[int index]
  {
    get
    {
      return this.Cellules[index];
    }
    set
    {
      this.Cellules[index] = value;
    }
  }
}
