/*
 * Checks a listing report's computed fields against its sort order. It finds the field of the last
 * active sort item that passes the last-candidate filter. It then walks the report's active fields
 * that pass the report-field filter. A field breaks the rule when its cumulative, difference or
 * variation, percentage or rank computation references a line field that is unsorted or is that
 * last sort field. Each such field marks the rule as not respected and adds text to the
 * description. It also queues one ChampSousTotalResetUndo action, whose flags say which
 * computations to reset.
 */
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Regles;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Linq;
using MyKernel.BI.MyPreference;

sealed partial class CumulReferenceRule : ReglesOperationsListingBase
{
    private readonly MyObservableCollectionSimple<SortOrderItemVM> _sortItems;
    private ChampReportVM _lastChamp;
    public CumulReferenceRule(ReportVM report, MyObservableCollectionSimple<SortOrderItemVM> sortItems, PreferenceBase preference)
      : base(report, preference)
    {
      _sortItems = sortItems;
    }
    protected override void InternalVerifier()
    {
      // Reset the actions, status and description on every check, so results from an earlier run
      // never carry over.
      _ListeActions.Clear();
      base.IsRespected = true;
      base.Description = string.Empty;
      // The selector and filter delegates are bound to the cache instance on first use and reused
      // afterwards. When no sort field qualifies, _lastChamp is null, and the rule stays respected
      // with no actions.
      _lastChamp = _sortItems.Select(CumulReferenceRuleCache.ChampSelector ?? (CumulReferenceRuleCache.ChampSelector = CumulReferenceRuleCache.Instance.GetChamp)).GetActifs().LastOrDefault(CumulReferenceRuleCache.LastActiveFilter ?? (CumulReferenceRuleCache.LastActiveFilter = CumulReferenceRuleCache.Instance.IsLastCandidate));
      if (_lastChamp != null)
      {
        // ToList takes a snapshot of the filtered active fields before the loop starts.
        foreach (ChampReportVM current in _Report.ListeChampsListing.GetActifs().Where(CumulReferenceRuleCache.ReportFieldFilter ?? (CumulReferenceRuleCache.ReportFieldFilter = CumulReferenceRuleCache.Instance.IsReportField)).ToList())
        {
          // The four flags stand for cumulative, difference or variation, percentage and rank, in
          // that order. They are passed to the reset action in the same order.
          bool flag = false;
          bool flag2 = false;
          bool flag3 = false;
          bool flag4 = false;
          // A reference fails when its sort type is EnumTri.Aucun or when its identifier matches
          // the last sort field's identifier by ordinal, case-sensitive comparison.
          if (current.ObjetBinded.IsCumul && current.ObjetBinded.Cumul.ReferenceLigne != null && (current.ObjetBinded.Cumul.ReferenceLigne.TypeTri == EnumTri.Aucun || current.ObjetBinded.Cumul.ReferenceLigne.Identifiant.Equals(_lastChamp.Identifiant, StringComparison.Ordinal)))
          {
            base.IsRespected = false;
            flag = true;
            MiseAJourDescription(Traduction.rs_DuCumul, current.Nom, current.ObjetBinded.Cumul.ReferenceLigne.Nom);
          }
          // Difference and variation share one reference and one flag.
          if ((current.ObjetBinded.IsDifference || current.ObjetBinded.IsVariation) && current.ObjetBinded.VariationDifference.ReferenceLigne != null && (current.ObjetBinded.VariationDifference.ReferenceLigne.TypeTri == EnumTri.Aucun || current.ObjetBinded.VariationDifference.ReferenceLigne.Identifiant.Equals(_lastChamp.Identifiant, StringComparison.Ordinal)))
          {
            base.IsRespected = false;
            flag2 = true;
            // Only the description wording changes between difference and variation.
            MiseAJourDescription(current.ObjetBinded.IsDifference ? Traduction.rs_DeLaDifference : Traduction.rs_DeLaVariation, current.Nom, current.ObjetBinded.VariationDifference.ReferenceLigne.Nom);
          }
          if (current.ObjetBinded.IsPourcentage && current.ObjetBinded.Pourcentage.ReferenceLigne != null && (current.ObjetBinded.Pourcentage.ReferenceLigne.TypeTri == EnumTri.Aucun || current.ObjetBinded.Pourcentage.ReferenceLigne.Identifiant.Equals(_lastChamp.Identifiant, StringComparison.Ordinal)))
          {
            base.IsRespected = false;
            flag3 = true;
            MiseAJourDescription(Traduction.rs_DuPourcentage, current.Nom, current.ObjetBinded.Pourcentage.ReferenceLigne.Nom);
          }
          if (current.ObjetBinded.IsRang && current.ObjetBinded.Rang.ReferenceLigne != null && (current.ObjetBinded.Rang.ReferenceLigne.TypeTri == EnumTri.Aucun || current.ObjetBinded.Rang.ReferenceLigne.Identifiant.Equals(_lastChamp.Identifiant, StringComparison.Ordinal)))
          {
            base.IsRespected = false;
            flag4 = true;
            MiseAJourDescription(Traduction.rs_DuRang, current.Nom, current.ObjetBinded.Rang.ReferenceLigne.Nom);
          }
          // Each failing field gets exactly one action, covering every computation flagged for it.
          if (flag || flag2 || flag3 || flag4)
          {
            _ListeActions.Add(new ChampSousTotalResetUndo(current, flag, flag2, flag3, flag4));
          }
        }
      }
    }
    [Serializable]
    private sealed partial class CumulReferenceRuleCache
    {
      /// <summary>
      /// These static fields hold the delegates created lazily through ?? in InternalVerifier.
      /// </summary>
      public static Func<SortOrderItemVM, ChampReportVM> ChampSelector;
      public static Func<ChampReportVM, bool> LastActiveFilter;
      public static Func<ChampReportVM, bool> ReportFieldFilter;
      public static readonly CumulReferenceRuleCache Instance = new CumulReferenceRuleCache();
    }
}
