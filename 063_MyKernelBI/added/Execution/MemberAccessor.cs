using System;

/// <summary>
/// Accès à un membre (champ, propriété) d'une instance ; le genre d'accès est donné à la construction.
/// </summary>
internal abstract class MemberAccessor
{
    private readonly int genre;

    protected MemberAccessor(int genre)
    {
        this.genre = genre;
    }

    /// <summary>
    /// Genre d'accès.
    /// </summary>
    internal int Genre => genre;

    /// <summary>
    /// Refuse une référence nulle.
    /// </summary>
    protected static void EnsureNotNull(object valeur)
    {
        if (valeur == null)
        {
            throw new ArgumentNullException(nameof(valeur));
        }
    }
}
