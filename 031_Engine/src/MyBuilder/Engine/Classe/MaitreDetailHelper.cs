/*
 * Finds the master-detail links of a report that involve a given report field: either the link the
 * field itself names, or every link whose detail rows reference that field.
 */
#region

using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;

#endregion

namespace MyBuilder.Engine.Classe;

public static partial class MaitreDetailHelper
{
    public static IEnumerable<Liaison> GetLiaisonMaitreDetail(ReportExecutableBase report, ChampReport champReport)
    {
        if (champReport.IsChampLiaison)
        {
            // May yield null when no link has that name.
            var liaison = report.ProprieteMultiReport.Liaisons.FirstOrDefault(l => l.Nom == champReport.Nom);
            yield return liaison;
        }
        else
        {
            foreach (var liaison in report.ProprieteMultiReport.Liaisons)
            {
                if (liaison.LiaisonDetails.Any(ld => ld.Champ?.Nom == champReport.Nom))
                {
                    yield return liaison;
                }
            }
        }
    }
}
