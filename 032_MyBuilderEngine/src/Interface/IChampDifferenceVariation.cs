using GalroVik.FW.Interface;

namespace MyBuilder.Engine.Interface;

/// <summary> Champ de différence. </summary>
public interface IChampDifferenceVariation : IIdentifiable
{
    /// <summary>
    /// Both flags can be read without calling GetVariationDifference, so callers can decide up
    /// front whether a difference or variation operation applies.
    /// </summary>
    bool IsDifference { get; }

    bool IsVariation { get; }

    /// <summary> 
    /// Récupère les indicateur de différence ou de variation. 
    /// </summary>
    /// <returns> Indicateur de différence ou de variation. </returns>
    IReadOnlyOperationIndicateur GetVariationDifference();
}
