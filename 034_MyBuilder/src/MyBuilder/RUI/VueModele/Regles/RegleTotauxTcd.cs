/*
 * Rejects, for a pivot table (TCD), a total whose general aggregation is Hasard or MoyInterv.
 * Outside a pivot table every aggregation passes. The check lives in an internal static method, so
 * code in this assembly can run it without creating the rule. InternalVerifier copies its success
 * flag and message into the rule.
 */
using MyBuilder.Engine.Interface;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles
{
  public sealed class RegleTotauxTcd : RegleBase
  {
    private readonly TotalVM _TotalVm;
    /// <summary>
    /// Tells whether the report is a pivot table. It is fixed at construction, so the rule does not
    /// notice a later change.
    /// </summary>
    private readonly bool _IsTcd;

    internal RegleTotauxTcd(TotalVM totalVm, bool isTcd)
    {
      _TotalVm = totalVm;
      _IsTcd = isTcd;
      // Verifier is called only after both fields are assigned, because the check reads them.
      Verifier();
    }

    protected override void InternalVerifier()
    {
      var retour = CheckAggregationForTcd(_IsTcd, _TotalVm.total);
      IsRespected = retour.IsOperationReussie;
      Description = retour.MessageErreur;
    }

    internal static RetourAvecErreur CheckAggregationForTcd(bool isTcd, IReadOnlyTotal readOnlyTotalAgregation)
    {
      // The result defaults to success. Only the pivot-table branch with a forbidden aggregation
      // replaces it.
      var retourAvecErreurBase = RetourAvecErreur.OperationReussie;

      if (isTcd)
      {
        if (readOnlyTotalAgregation.AgregationGenerale.IsIn(EnumAgregation.Hasard, EnumAgregation.MoyInterv))
        {
          // The message names both forbidden aggregations through their display labels.
          retourAvecErreurBase = new RetourAvecErreur(false, string.Format(Traduction.rs_TotauxAgregEnTCD, EnumAgregation.Hasard.GetLibelle(), EnumAgregation.MoyInterv.GetLibelle()));
        }
      }

      return retourAvecErreurBase;
    }
  }
}
