namespace MyKernel.BI.BI.Interface;

/// <summary>
/// Portée de la copie entre deux objets.
/// </summary>
/// <param name="isAvecIdentifiant">Indique si la copie conserve l'identifiant de l'objet source.</param>
/// <param name="isAvecChamp">Indique si la copie inclut les champs.</param>
/// <param name="isVide">Indique si la copie produit un objet vide.</param>
public readonly struct CopyArgs(bool isAvecIdentifiant = true, bool isAvecChamp = true, bool isVide = false)
{
    /// <summary>
    /// Fields mirror the primary constructor parameters so the struct stays readonly and the
    /// parameters are not captured as mutable state.
    /// </summary>
    private readonly bool isAvecIdentifiant = isAvecIdentifiant;
    private readonly bool isAvecChamp = isAvecChamp;
    private readonly bool isVide = isVide;

    /// <summary>
    /// Same values as the parameterless defaults, so Defaut and new CopyArgs(...) with no arguments
    /// are equivalent.
    /// </summary>
    private static readonly CopyArgs defaut = new(true, true, false);

    /// <summary>
    /// Indique si la copie conserve l'identifiant de l'objet source.
    /// </summary>
    public bool IsAvecIdentifiant => isAvecIdentifiant;

    /// <summary>
    /// Indique si la copie inclut les champs.
    /// </summary>
    public bool IsAvecChamp => isAvecChamp;

    /// <summary>
    /// Indique si la copie produit un objet vide.
    /// </summary>
    public bool IsVide => isVide;

    /// <summary>
    /// Portée de copie par défaut : complète avec identifiant et champs.
    /// </summary>
    public static CopyArgs Defaut => defaut;

}
