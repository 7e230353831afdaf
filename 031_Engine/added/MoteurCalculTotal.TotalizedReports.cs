using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.Engine.Moteur;

public static partial class MoteurCalculTotal
{
    /// <summary>
    /// A listing recomputes its totals through the listing clones, every other kind through the cross-table clones.
    /// </summary>
    private static IEnumerable<Tuple<AgregationTotalContainer, IReportTotal, IReadOnlyList<SortChamp>>> GetRapportsTotalises(IReportTotal x)
        => x.TypeReport is EnumTypeReport.Listing or EnumTypeReport.ListingGroupe ? GetRapportsTotauxListing(x) : GetRapportsTotauxCroises(x);

    /// <summary>
    /// The indexes, in the report's record, of its active indicators.
    /// </summary>
    private static IReadOnlyList<int> GetListeDesIndexDestinationDeLaLigne(IReportTotal x)
    {
        var champs = x.GetChampsReport(true, true, true);
        return Enumerable.Range(0, champs.Count).Where(index => champs[index] is IChampIndicateurSousTotal).ToList();
    }

    private static class Constantes
    {
        /// <summary>
        /// The placeholder of a total's label that takes the group value.
        /// </summary>
        internal const string TOTAL_AGREGATION_MASQUE = "{cle($$Valeurs)}";
    }
}

internal static class CellTraversal
{
    /// <summary>
    /// The cells under x that have no child cell, through the row cells and, when asked, the column cells; each once,
    /// a cross table's cell being reached through both axes.
    /// </summary>
    internal static IEnumerable<Cellule> GetCellulesFeuilles(Cellule x, bool avecColonnes)
    {
        var enfants = (x.CelluleLigne ?? []).Concat(avecColonnes ? x.CelluleColonne ?? [] : []).ToList();
        return enfants.Count == 0 ? [x] : enfants.SelectMany(enfant => GetCellulesFeuilles(enfant, avecColonnes)).Distinct(ReferenceEqualityComparer.Instance).Cast<Cellule>();
    }
}

internal static class TotalMoteurExtensions
{
    extension(IReadOnlyTotal total)
    {
        /// <summary>
        /// A total that applies one aggregation to every indicator instead of each indicator's own.
        /// </summary>
        internal bool IsTotalIndicateur => total.AgregationGenerale != EnumAgregation.Aucune;

        /// <summary>
        /// A total of subtotals: one grouped on another field.
        /// </summary>
        internal bool IsTotalSsTotaux => total.RegroupementSur != null;
    }

    internal static bool HasTotal(this IChampListingSousTotal champ) => champ.ReadOnlyTotauxMoteur.Any();

    internal static bool IsSsTotalAvecAucuneAgregation(this IChampListingSousTotal champ) => champ.IsSousTotalMoteur && champ.Agregation == EnumAgregation.Aucune;
}
