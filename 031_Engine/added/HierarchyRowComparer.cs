using System.Collections.Generic;
using GalroVik.FW.Interface;
using MyBuilder.Engine.Interface;
using MyKernel.BI.BI.Interface;

/// <summary>
/// The two members of the row comparer of a hierarchical fixed sort that Compare(object[], object[]) calls, over the
/// ranks that the constructor builds.
/// </summary>
internal sealed partial class HierarchyRowComparer
{
    /// <summary>
    /// Les champs du tri, dans l'ordre où ils départagent deux lignes : la permutation donnée au constructeur.
    /// </summary>
    private IEnumerable<IMyIndex<IReadOnlyChampTriHierarchique>> GetTriPermut() => TriPermut;

    /// <summary>
    /// Deux valeurs du niveau en cours se comparent par leur rang parmi les enfants du nœud en cours (les rangs que le
    /// constructeur range par nœud) ; une valeur qu'aucun enfant ne nomme vient après celles qui en ont un, et deux telles
    /// valeurs se comparent comme textes (ordinal).
    /// </summary>
    private int Compare(string x, string y)
    {
        var rangs = TriDynamiqueObjectRéférenceSansCalcul[ctxTrieurEncours];
        var hasX = rangs.TryGetValue(x, out var rangX);
        var hasY = rangs.TryGetValue(y, out var rangY);
        if (hasX && hasY)
        {
            return rangX.CompareTo(rangY);
        }

        if (hasX != hasY)
        {
            return hasX ? -1 : 1;
        }

        return string.CompareOrdinal(x, y);
    }
}
