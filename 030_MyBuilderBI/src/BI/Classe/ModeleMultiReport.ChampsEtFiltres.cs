/*
 * Exposes a multi-report model's fields as one group per sub-report, and exposes no filters.
 */
using System.Collections.Generic;
using MyBuilder.BI.BI.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe;

public sealed partial class ModeleMultiReport : IModeleSource
{
    #region Méthodes internes et protected

    protected IEnumerable<ChampBase> GetInternalLesChamps()
    {
        foreach (var report in _Report.SousReportList)
        {
            // A new group is built on every enumeration, using the sub-report's identifier and
            // name. It holds only that sub-report's active fields.
            var champGroupe = new ChampGroupe(report.Identifiant, report.Nom, null, report);
            champGroupe.Liste.AddRange(report.GetChamps().GetActifs());
            yield return champGroupe;
        }
    }

    protected IEnumerable<Filtre> GetInternalLesFiltres()
    {
        // Empty sequence: this model contributes no filters.
        yield break;
    }
    #endregion
}
