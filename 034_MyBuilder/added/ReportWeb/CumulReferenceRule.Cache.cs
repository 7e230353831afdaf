using App.Views;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;

sealed partial class CumulReferenceRule
{
    private sealed partial class CumulReferenceRuleCache
    {
        public ChampReportVM GetChamp(SortOrderItemVM item) => item.Valeur;

        /// <summary>
        /// The last sort field is the last one that sorts.
        /// </summary>
        public bool IsLastCandidate(ChampReportVM champ) => champ.TypeTri != EnumTri.Aucun;

        /// <summary>
        /// The listing fields computed on a reference line: running total, difference, variation, percentage or rank.
        /// </summary>
        public bool IsReportField(ChampReportVM champ) => champ.ObjetBinded.IsCumul || champ.ObjetBinded.IsDifference || champ.ObjetBinded.IsVariation || champ.ObjetBinded.IsPourcentage || champ.ObjetBinded.IsRang;
    }
}
