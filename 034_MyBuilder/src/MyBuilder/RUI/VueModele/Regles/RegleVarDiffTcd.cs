/*
 * Limits variation/difference calculations in a pivot table (TCD). A calculated field that has
 * been transformed is refused. Otherwise rank, percentage and cumulative options cannot be
 * combined with the calculation. A variation along lines or columns then needs at most one field
 * on that axis. Outside a pivot table, or without a variation/difference, the rule passes.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles
{
  public sealed class RegleVarDiffTcd : RegleBase
  {
    private readonly ProprieteCalculDC _ProprieteCalculVm;
    private readonly ReportExecutableBase _ReportExecutableBase;
    private readonly int _NbChampLigne;
    private readonly int _NbChampColonne;

    internal RegleVarDiffTcd(ProprieteCalculDC proprieteCalculVm, ReportExecutableBase report)
    {
      _ProprieteCalculVm = proprieteCalculVm;
      _ReportExecutableBase = report;
      // The line and column counts are taken once, at construction. Fields added to the report
      // later do not change this rule's result.
      _NbChampLigne = report.ChampLignes.Count;
      _NbChampColonne = report.ChampColonnes.Count;
      Verifier();
    }

    protected override void InternalVerifier()
    {
      IsRespected = true;

      if (_ReportExecutableBase.ProprieteGenerale.IsTcd && _ProprieteCalculVm.IsVariationDifference)
      {
        if (!_ProprieteCalculVm.GetChampReportVm().IsTransformed)
        {
          // Any one of rank, percentage or cumulative makes the calculation invalid.
          IsRespected = !_ProprieteCalculVm.IsRang && !_ProprieteCalculVm.IsPourcentage && !_ProprieteCalculVm.IsCumul;

          if (IsRespected)
          {
            // The line check comes first. Because of the else-if, a report that fails on lines is
            // never checked on columns. For example, a line variation with two line fields fails
            // here.
            if (_ProprieteCalculVm.IsVariationDifferenceLigne && _NbChampLigne > 1)
            {
              IsRespected = false;
              Description = Traduction.rs_TCDDifferenceVariationCalculDifferent;
            }
            else if (_ProprieteCalculVm.IsVariationDifferenceColonne && _NbChampColonne > 1)
            {
              IsRespected = false;
              Description = Traduction.rs_TCDDifferenceVariationCalculDifferent;
            }
          }
          else
          {
            // This message covers a variation/difference combined with another calculation type.
            Description = Traduction.rs_EnTCDUnTypeDeCalcul;
          }
        }
        else
        {
          IsRespected = false;
          Description = Traduction.rs_TCDChampCalculeDifferenceVariationInterdit;
        }
      }
      // A respected rule always ends with an empty description, whichever branch was taken.
      if (IsRespected)
      {
        Description = string.Empty;
      }
    }
  }
}
