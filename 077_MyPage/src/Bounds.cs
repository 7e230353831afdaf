internal readonly partial struct Bounds
{
    private readonly int m_gauche;
    private readonly int m_haut;
    private readonly int m_droite;
    private readonly int m_bas;

    /// <summary>
    /// Stores the four edges exactly as given, with no check that gauche ≤ droite or haut ≤ bas.
    /// </summary>
    internal Bounds(int gauche, int haut, int droite, int bas)
    {
        m_gauche = gauche;
        m_haut = haut;
        m_droite = droite;
        m_bas = bas;
    }
}
