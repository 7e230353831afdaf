using MyBuilder.Engine.Interface;

namespace MyBuilder.Engine.Moteur;

/// <summary>
/// A field that the totalled report still groups on, with its index in the full report's record:
/// a cell of the full report finds its recomputed total by the values at these indexes.
/// </summary>
internal sealed class SortChamp(int indexChamp)
{
    public int IndexChamp { get; } = indexChamp;

    internal static IReadOnlyList<SortChamp> GetSortChamps(IReportTotal report, IReportTotal rapportTotalise)
    {
        var champs = report.GetChampsReport(true, true, true).Select(champ => champ.Nom).ToList();
        return rapportTotalise.GetChampsReport(true, true, true).Where(champ => champ is not IChampIndicateurSousTotal)
            .Select(champ => champs.IndexOf(champ.Nom)).Where(index => index >= 0).Select(index => new SortChamp(index)).ToList();
    }
}
