internal readonly partial struct GridPosition
{
    private readonly int _ligne;
    private readonly int _colonne;

    /// <summary>
    /// Keeps row and column as given, with no range check.
    /// </summary>
    internal GridPosition(int ligne, int colonne)
    {
        this._ligne = ligne;
        this._colonne = colonne;
    }
}
