/// <summary>The first row and column of the rectangle and how many rows and columns it covers (right and bottom edges excluded).</summary>
internal readonly partial struct Bounds
{
    internal int GetLigne() => m_haut;

    internal int GetColonne() => m_gauche;

    internal int GetLigneSpan() => m_bas - m_haut;

    internal int GetColonneSpan() => m_droite - m_gauche;
}
