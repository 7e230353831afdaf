using MyBuilder.Engine.MyEnum;

namespace MyBuilder.Engine.Interface;

/// <summary> Dimension d'un report représentant un Podium. </summary>
public interface IChampPodium : IChampSousTotal
{
    /// <summary>
    /// The function gives the role this dimension plays in the report, such as line, column or
    /// listing.
    /// </summary>
    EnumFonction Fonction { get; }

    bool IsPodium { get; }

    /// <summary> Retourne le Podium. </summary>
    /// <returns> Le Podium. </returns>
    IReadOnlyPodium GetPodium();
}
