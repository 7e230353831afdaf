/*
 * Gathers the distinct row and column totals of a cell, leaving out text totals.
 */
#region

using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyTableur.FW.FW.Interface;

#endregion

namespace MyBuilder.Engine.Moteur;

public static partial class MoteurOperation
{
    public static IEnumerable<IReadOnlyTotal> TousTotauxLigneEtColonne(this Cellule report)
    {
        // Returns an empty sequence when both lists are null or empty, without allocating the set.
        if ((report.ReadOnlyTotauxColonne == null || report.ReadOnlyTotauxColonne.Count == 0) &&
            (report.ReadOnlyTotauxLigne == null || report.ReadOnlyTotauxLigne.Count == 0))
            yield break;

        // Duplicates across the two lists are merged using EqualityComparerTotal, so a total
        // present in both lists is yielded once.
        var totaux = new HashSet<IReadOnlyTotal>(EqualityComparerTotal.Instance);

        if (report.ReadOnlyTotauxColonne != null) totaux.AddRange(report.ReadOnlyTotauxColonne);
        if (report.ReadOnlyTotauxLigne != null) totaux.AddRange(report.ReadOnlyTotauxLigne);

        if (totaux.Count == 0)
            yield break;

        foreach (var total in totaux.Where(t => t.TypeTotal != EnumTypeTotal.Texte))
        {
            yield return total;
        }
    }
}
