using System.Collections.Generic;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.Engine.Interface;

/// <summary>
/// Dimension d'un report possédant des totaux.
/// </summary>
public interface IChampSousTotal : IChampTriAvecCalcul, INom, IActivable, IReadOnlyActivable
{
    /// <summary>
    /// Holds only the totals handled by the engine, not subtotals added in the presentation table.
    /// </summary>
    IEnumerable<IReadOnlyTotal> ReadOnlyTotauxMoteur { get; }

    /// <summary> Retourne <c>true</c>  s'il le usbtotal est géré par le moteur, << false >> si c'est un sous total ajouté au niveau du tableauPresentation. </summary>        
    bool IsSousTotalMoteur { get; }

    /// <summary>
    /// Tells whether this dimension is aggregated.
    /// </summary>
    bool IsAgrege { get; }
}
