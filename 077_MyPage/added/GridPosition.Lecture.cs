internal readonly partial struct GridPosition
{
    internal int GetLigne() => _ligne;

    internal int GetColonne() => _colonne;
}
